using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// This interface abstracts the functions of the traditional "Acquisition" object
    /// that actually controls the digitizer
    /// </summary>
    public interface IAcqSource : IAcquisitionSource
    {
        /// <summary>
        /// Returns the maximum IQ record length for the current settings
        /// </summary>
        /// <param name="cf">The cf.</param>
        /// <param name="span">The span.</param>
        /// <param name="digitizer_sf">The digitizer_sf.</param>
        /// <param name="maxDigitizerRecord">Length of the max digitizer record.</param>
        /// <returns></returns>
        int GetMaxIQRecordLength(double cf, double span, double digitizer_sf, int maxDigitizerRecord);

        /// <summary>
        /// Gets the source settings for this source
        /// </summary>
        IRFInputSourceSettingsInternal Settings { get; }

        /// <summary>
        /// Gets the data source associated with this source
        /// </summary>
        IDataSource DataSrc { get; }

        /// <summary>
        /// Sets this source up for Digital IF. This does not artificially stop
        /// the source.
        /// </summary>
        void SetupDigitalIF();

        /// <summary>
        /// Returns the data object used by this acq source
        /// </summary>
        ITimeData DataObject { get; }

        /// <summary>
        /// Gets the acq control.
        /// </summary>
        /// <value>The acq control.</value>
        IAcqControl AcqControl { get; }

        /// <summary>
        /// Gets the sample freq and span limit.
        /// </summary>
        /// <param name="desiredSpan">The desired span.</param>
        /// <param name="desiredCenterFreq">The desired center freq.</param>
        /// <param name="sampleFreq">The sample freq.</param>
        /// <param name="maxSpan">The max span.</param>
        /// <param name="maxBoardSpan">The max board span.</param>
        void GetSampleFreqAndSpanLimit(double desiredSpan, double desiredCenterFreq, out double sampleFreq, out double maxSpan, out double maxBoardSpan);

        /// <summary>
        /// Gets the max sampling info.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="maxSamplingFrequency">The max sampling frequency.</param>
        /// <param name="maxSpan">The max span.</param>
        void GetMaxSamplingInfo(double span, out double maxSamplingFrequency, out double maxSpan);
    }
}
