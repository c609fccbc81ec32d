namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the results for the DPSA measurement
    /// </summary>
    public interface IDPSAResults
    {
        /// <summary>
        /// Gets the Density-based Persistence result
        /// </summary>
        IDPSABitmapResult DPSAMatrix { get; }

        /// <summary>
        /// Gets the first measurement trace
        /// </summary>
        IWaveformResult Trace1 { get; }

        /// <summary>
        /// Gets the second measurement trace
        /// </summary>
        IWaveformResult Trace2 { get; }

        /// <summary>
        /// Gets the third measurement trace
        /// </summary>
        IWaveformResult Trace3 { get; }

        /// <summary>
        /// Gets the Math trace
        /// </summary>
        IWaveformResult MathTrace { get; }

        /// <summary>
        /// Gets the Max trace
        /// </summary>
        IWaveformResult MaxTrace { get; }

        /// <summary>
        /// Gets the Min trace
        /// </summary>
        IWaveformResult MinTrace { get; }

        /// <summary>
        /// Gets the Average trace
        /// </summary>
        IWaveformResult AvgTrace { get; }
    }
}
