
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Defines the various detection types for a spectrum trace; affects the x,y values of the peak trace data
    /// Purpose:  To be used by TraceInfo class to determine how a trace is created
    /// </summary>
    public enum TraceDetection
    {
        /// <summary>
        /// Descriptions are UI labels and may differ from member names.
        /// </summary>
        [ValueDescription("Avg (VRMS)")]
        Average = 0,

        [ValueDescription("+Peak")]
        PositivePeak = 1,

        [ValueDescription("-Peak")]
        NegativePeak = 2,

        [ValueDescription("+/-Peak")]
        PositiveAndNegativePeak = 3,

        /// <summary>
        /// The short label "CISPR QPk" is kept because the BeltaraUI file selector fails on "CISPR
        /// Q-Peak".
        /// </summary>
        [ValueDescription("CISPR QPk")]
        // BeltaraUI file selector would not work with the name "CISPR Q-Peak".  This is the best I can do.
        CISPRQuasiPeak = 4,

        [ValueDescription("CISPR Avg")]
        CISPRAvg = 5,

        [ValueDescription("CISPR Pk")]
        CISPRPk = 6,

        // undocumented but used for the RF Output in the SCPI test app
        Sample = 7
    }
}
