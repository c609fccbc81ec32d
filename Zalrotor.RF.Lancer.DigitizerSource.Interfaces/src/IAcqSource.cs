namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System;

    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface for a source taking input from on-board hardware.
    /// </summary>
    public interface IAcqSource : IAcquisitionSourceInternal
    {
        /// <summary>
        /// Gets internal version of IRFInputSourceSettings
        /// </summary>
        new IRFInputSourceSettingsInternal Settings { get; }

        /// <summary>
        /// Gets a number indicating the version of data represented by Settings.
        /// This is incremented every time IRFInputSourceSettings.SettingsChanged have been sent.
        /// </summary>
        int SettingsVersion { get; }

        /// <summary>
        /// Gets the interface for controlling the acquisition system.
        /// </summary>
        IAcqControl AcqControl { get; }

        /// <summary>
        /// Gets the acquisition data interface, which is used to access data
        /// from the ITimeData from the acquisition system.
        /// </summary>
        ITimeData DataObject { get; }

        /// <summary>
        /// Gets sample frequency and span limits based on desired span
        /// </summary>
        /// <param name="desiredSpan">Desired Span</param>
        /// <param name="desiredCenterFreq">Desired Center Frequency</param>
        /// <param name="sampleFreq">Sample Frequency</param>
        /// <param name="maxSpan">Maximum Span</param>
        /// <param name="maxBoardSpan">Maximum Span in this Hardware</param>
        void GetSampleFreqAndSpanLimit(
                                      double desiredSpan,
                                      double desiredCenterFreq,
                                      out double sampleFreq,
                                      out double maxSpan,
                                      out double maxBoardSpan);

        /// <summary>
        /// Gets maximum sampling frequency and Maximum Span from the given span
        /// </summary>
        /// <param name="span">Span </param>
        /// <param name="maxSamplingFrequency">Maximum Sampling Frequency</param>
        /// <param name="maxSpan">Maximum Span</param>
        void GetMaxSamplingInfo(double span, out double maxSamplingFrequency, out double maxSpan);

        /// <summary>
        /// Gets the WaveformMemoryCapacity from Waveform Manager
        /// </summary>
        /// <returns>Record length</returns>
        int GetMaxIQRecordLength(double cf, double span, double digitizer_sf, int maxDigitizerRecord);

        /// <summary>
        /// Gets the Data Source for analysis to call GetData to get ITimeDataRecord record 
        /// </summary>
        IDataSource DataSrc { get; }

        /// <summary>
        /// Gets the current analysis object that is associated with the ITimeDataRecord
        /// within this source of data.
        /// </summary>
        IAnalysis RegisteredAnalysis { get; }

        /// <summary>
        /// Test Method only 
        /// </summary>
        void SetupDigitalIF();

        #region From interface: IAcquisitionSource
        /// <summary>
        /// Gets or sets a value indicating whether we're in the process of restoring settings
        /// </summary>
        bool Restoring { get; set; }

        /// <summary>
        /// Gets whether settings have changed on this source
        /// </summary>
        bool SettingsChanged { get; }
        #endregion
    }
}
