using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>Defines Filter for Spurious Emissions.</summary>
    public enum Filter
    {
        /// <summary>Specifies RBW as type of filter</summary>
        [ValueDescription("RBW")]
        RBW,

        /// <summary>Specifies MIL BW as type of filter</summary>
        [ValueDescription("-6dB RBW (MIL)")]
        MIL6dB,

        /// <summary>Specifies CISPR as type of filter</summary>
        CISPR
    };

    /// <summary>Defines Detector for Spurious Emissions.</summary>
    public enum DetectorType
    {
        /// <summary>Average (VRMS) detector</summary>
        [ValueDescription("Avg (VRMS)")]
        Average = 0,

        /// <summary>Positive peak detector</summary>
        [ValueDescription("+Peak")]
        PlusPeak = 1,

        /// <summary>Quasi-peak detector</summary>
        [ValueDescription("CISPR QPk")]
        QuasiPeak = 6,

        /// <summary>CISPR Average detector</summary>
        [ValueDescription("CISPR Avg")]
        CISPRAvg = 7,

        /// <summary>CISPR Peak detector</summary>
        [ValueDescription("CISPR +Pk")]
        CISPRPeak = 8
    };

}
