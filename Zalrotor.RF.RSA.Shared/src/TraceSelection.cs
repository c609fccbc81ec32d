using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Identifies which trace to select if within a range of many
    /// Purpose:  Used for setting the current trace, trace detection, and trace processing
    /// </summary>
    [Serializable()]
    public enum TraceSelection
    {
        /// <summary>
        /// Implicit values 0 through 7; None is 8. Default equals Trace1, so they share value 0.
        /// </summary>
        Trace1,
        Trace2,
        Trace3,
        Trace4,
        Trace5,
        Trace6,
        Trace7,
        Trace8,

        None,
        Default = Trace1
    }
}
