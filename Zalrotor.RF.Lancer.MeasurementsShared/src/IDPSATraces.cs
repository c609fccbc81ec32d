namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Used to obtain DPSA measurement traces
    /// </summary>
    public interface IDPSATraces
    {
        /// <summary>
        /// Gets the bitmap trace for DPSA measurement
        /// </summary>
        IDPSABitmapParameters BitmapTrace { get; }

        /// <summary>
        /// Gets the first DPSA measurement trace
        /// </summary>
        IDPSATraceParameters Trace1 { get; }

        /// <summary>
        /// Gets the second DPSA measurement trace
        /// </summary>
        IDPSATraceParameters Trace2 { get; }

        /// <summary>
        /// Gets the third DPSA measurement trace
        /// </summary>
        IDPSATraceParameters Trace3 { get; }

        /// <summary>
        /// Gets the DPSA measurement math trace
        /// </summary>
        IMathTraceParameters MathTrace { get; }

        /// <summary>
        /// Gets an indicator if independent traces are supported
        /// </summary>
        IBooleanParameter SupportsIndependentTraces { get; }

        /// <summary>
        /// Gets the maximum trace
        /// </summary>
        IDPSATraceParameters MaxTrace { get; }

        /// <summary>
        /// Gets the minimum trace
        /// </summary>
        IDPSATraceParameters MinTrace { get; }

        /// <summary>
        /// Gets the average trace
        /// </summary>
        IDPSATraceParameters AvgTrace { get; }
    }
}
