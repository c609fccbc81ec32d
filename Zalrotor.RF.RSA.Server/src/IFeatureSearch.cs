using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Used to provide firmware specific implementation which performs waveform peak search.
    /// </summary>
    public interface IFeatureSearch
    {
        /// <summary>
        /// Performs local peak search algorithm using the firmware specific implementation.
        /// </summary>
        /// <param name="wfm">Waveform from which to perform peak search algorithm.</param>
        /// <param name="position">The position within the waveform profile to find the closest peak.</param>
        /// <param name="searchWidth">The search width around position to use when finding the local peak.</param>
        /// <param name="newXPosition">The x value that corresponds to the found peak.</param>
        /// <returns>true is successful, false otherwise.</returns>
        bool LocalPeakSearch(IWaveform wfm, double position, double searchWidth, out double newXPosition);

        /// <summary>
        /// Performs peak search algorithm using the firmware specific implementation.
        /// </summary>
        /// <param name="wfm">Waveform from which to perform peak search algorithm.</param>
        /// <param name="newXPosition">The x value associated with the largest peak.</param>
        /// <returns>true is successful, false otherwise.</returns>
        bool PeakSearch(IWaveform wfm, out double newXPosition);

        /// <summary>
        /// Performs the firmware specific implementation of next peak functionality
        /// </summary>
        /// <param name="mode">The next peak search mode.</param>
        /// <param name="wfm">The waveform over which to perform the next peak search.</param>
        /// <param name="position">The current position to search from.</param>
        /// <param name="newXPosition">The x-value corresponding to the next peak.</param>
        /// <returns>true is successful, false otherwise</returns>
        bool NextPeak(Shared.MarkerNextPeakMode mode, Shared.IWaveform wfm, double position, out double newXPosition);
    }
}
