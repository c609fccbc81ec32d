namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the results for IQ vs Time measurement
    /// </summary>
    public interface IIQVsTimeResults : ISignalVsTimeResults
    {
        /// <summary>
        /// Gets the I trace
        /// </summary>
        IWaveformResult ITrace { get; }

        /// <summary>
        /// Gets the Q Trace
        /// </summary>
        IWaveformResult QTrace { get; }
    }
}
