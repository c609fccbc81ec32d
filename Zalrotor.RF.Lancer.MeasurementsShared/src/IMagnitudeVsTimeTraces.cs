namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to a collection of trace parameters for the
    /// MagnitudeVsTime measurement
    /// </summary>
    public interface IMagnitudeVsTimeTraces
    {
        /// <summary>
        /// Trace 1
        /// </summary>
        ISignalVsTimeTraceParameters Trace1 { get; }

        /// <summary>
        /// Trace 2
        /// </summary>
        ISignalVsTimeTraceParameters Trace2 { get; }

        /// <summary>
        /// Trace 3
        /// </summary>
        ISignalVsTimeTraceParameters Trace3 { get; }

        /// <summary>
        /// Trace 4 is a Math Trace
        /// </summary>
        IMathTraceParameters Trace4 { get; }
    }
}
