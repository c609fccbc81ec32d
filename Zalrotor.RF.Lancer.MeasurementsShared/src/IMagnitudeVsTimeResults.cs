namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the results for the MagnitudeVsTime measurement
    /// </summary>
    public interface IMagnitudeVsTimeResults :
        ISignalVsTimeResults
    {
        /// <summary>
        /// Gets the measurement mean
        /// </summary>
        IScalarResult Average { get; }

        /// <summary>
        /// Gets the measurement trace 1
        /// </summary>
        IWaveformResult Trace1 { get; }

        /// <summary>
        /// Gets the measurement trace 2
        /// </summary>
        IWaveformResult Trace2 { get; }

        /// <summary>
        /// Gets the measurement trace 3
        /// </summary>
        IWaveformResult Trace3 { get; }

        /// <summary>
        /// Gets the measurement trace 4
        /// </summary>
        IWaveformResult Trace4 { get; }

        /// <summary>
        /// Gets the actual bandwidth being used in time domain
        /// </summary>
        IScalarResult ActualTimeDomainBandwidth { get; }
    }
}
