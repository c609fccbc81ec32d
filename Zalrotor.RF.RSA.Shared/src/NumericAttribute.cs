using System;


namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Defines the various numeric attributes of integer/floating-point state items 
    /// Purpose:  To allow helper methods to determine a unique string ID for each attribute
    /// </summary>
    [Serializable()]
    public enum NumericAttribute
    {
        /// <summary>
        /// Values let helpers build a unique ID per attribute; keep them distinct.
        /// </summary>
        Value = 0,

        Default = 1,

        Minimum = 2,

        Maximum = 3,

        // this attribute is used to specify the fixed minimum change in value
        IncrementSize  = 4,

        // this attribut e is used to specify the increment size as a
        // proportion of the current value.
        IncrementProportion = 5
    }
}
