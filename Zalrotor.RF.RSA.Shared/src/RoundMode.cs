using System;
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Defines the various number of significant decimal places to keep when 
    ///           rounding state item values
    /// Purpose:  To allow customization of number strings          
    /// </summary>
    [Serializable()]
    public enum RoundMode
    {
        /// <summary>
        /// Example: with Significant, 954 keeps its leading digits and becomes 950.
        /// </summary>
        Significant = 0,  //Rounding to left of decimal point. 9999 --> 10000, 954 --> 950.  hi number, significant digits.
        Decimal     = 1,  //Rounding whole decimal places.  100.32 --> 100, 100.56 --> 101.  lo number, decimal places
        Fixed       = 2,  //Rounding does nothing.  Stored value kept.  It is up to the display function to supress what it wants.
        /// <summary>
        /// BaseUnits rounds to the base unit, not to a fixed digit count.
        /// </summary>
        BaseUnits   = 3,  //Rounding to nearest BaseUnit.Eg 2.4E9 --> 2.4E9 Hz.  2.43E3 --> 2.4E3 Hz. 500 --> 500 Hz.
        /// <summary>
        /// None differs from Fixed only in its value; both leave the number as stored.
        /// </summary>
        None=4
    }
}
