using System;

namespace Zalrotor.Data
{
    #region Enumerations

    /// <summary>
    /// Units
    /// </summary>
    public enum Units
    {
        /// <summary>
        /// Invalid is first so that a default, uninitialised value is never mistaken for a real
        /// unit.
        /// </summary>
        Invalid,
        None,
        Hz,
        Seconds,
        dBm,
        Watts,
        Volts,
        dB
    }

    /// <summary>
    /// Data samples type enumeration
    /// </summary>
    public enum DataSamplesType
    {
        Invalid,
        IQ,
        XY,
        Y
    }

    /// <summary>
    /// Data number format enumeration
    /// </summary>
    public enum DataNumberFormat
    {
        Invalid,
        Int32,
        Single,
        Double
    }

    /// <summary>
    /// Data number endian enumeration
    /// </summary>
    public enum DataNumberEndian
    {
        Invalid,
        Big,
        Little
    }
    #endregion
}
