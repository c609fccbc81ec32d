/*
 * Lists the 27 units, 0 to 26, that formatted values are tagged with. Where the unit text holds
 * characters a C# identifier cannot, such as a slash, % or °, the member spells the name out and
 * carries the shown text in a ValueDescription attribute, as dBuVPerMeter does with dBuV/m.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Defines the various measurement types
    /// Purpose:  To allow for custom formatting on displayed items - 9.5 GHz vs 0.0095 THz
    /// </summary>
    [Serializable()]
    public enum UnitsType
    {
        Hz = 0,
        W = 1,
        dBuW = 2,
        dBm = 3,
        dBW = 4,
        dBc = 5,
        dBuV = 6,
        dBmV = 7,
        dBV = 8,
        V = 9,
        A = 10,
        dBuA = 11,
        [ValueDescription("dBuV/m")]
        dBuVPerMeter = 12,
        [ValueDescription("dBuA/m")]
        dBuAPerMeter = 13,
        dB = 14,
        s = 15,
        /// <summary>
        /// deg and Percent show as ° and %.
        /// </summary>
        [ValueDescription("°")]
        deg = 16,
        [ValueDescription("%")]
        Percent = 17,
        [ValueDescription("")]
        None = 18,
        Sym = 19,
        Samples = 20,
        [ValueDescription("Samples/s")]
        SamplesPerSecord = 21,
        [ValueDescription("sec/Sample")]
        SecordsPerSample = 22,
        min = 23,
        [ValueDescription("dBc/Hz")]
        dBcPerHz = 24,
        [ValueDescription("dBm/Hz")]
        dBmPerHz =25,
        [ValueDescription("Hz/us")]
        HzPerUSec = 26
    }
}
