namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the results for Spectrogram measurement
    /// </summary>
    public interface ISpectrogramResults
    {
        /// <summary>
        /// Gets the Spectrogram associated with this measurement
        /// </summary>
        ISpectrogramResult Trace { get; }

        /// <summary>
        /// Gets the waveform result for the selected spectrum
        /// </summary>
        IWaveformResult SelectedLineResult { get; }

        /// <summary>
        /// Gets the actual resolution bandwidth
        /// </summary>
        IScalarResult ActualResolutionBandwidth { get; }
    }
}
