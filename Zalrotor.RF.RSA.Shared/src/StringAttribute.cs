using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Defines the various string attributes of string state items 
    /// Purpose:  To allow helper methods to determine a unique string ID for each attribute
    /// </summary>
    [Serializable()]
    public enum StringAttribute
    {
        /// <summary>
        /// Only two attributes, with the same values as the matching NumericAttribute members.
        /// </summary>
        Value = 0,
        Default = 1
    }
}
