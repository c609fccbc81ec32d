namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.Lancer.Sources;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the parameters for Spectrum Analyzer measurement
    /// </summary>
    public interface ISpectrumAnalyzerParameters : IDefaultable
    {
        /// <summary>
        /// Gets trace reference level
        /// </summary>
        INumericParameter ReferenceLevel { get; }

        /// <summary>
        /// Gets power units
        /// </summary>
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        /// <summary>
        /// Gets trace auto-scale state
        /// </summary>
        IBooleanParameter VerticalAutoScale { get; }

        /// <summary>
        /// Gets trace reset-scale state
        /// </summary>
        IBooleanParameter VerticalResetScale { get; }

        /// <summary>
        /// Gets top of graph
        /// </summary>
        INumericParameter TopOfGraph { get; }

        /// <summary>
        /// Gets bottom of graph
        /// </summary>
        INumericParameter BottomOfGraph { get; }

        /// <summary>
        /// Gets trace db per div
        /// </summary>
        INumericParameter dBPerDiv { get; }

        /// <summary>
        /// Gets trace vertical scale
        /// </summary>
        INumericParameter VertScale { get; }

        /// <summary>
        /// Gets the window within settings for the vertical axis panel
        /// </summary>
        IAxisWindow VerticalAxisWindow { get; }

        /// <summary>
        /// Gets the start frequency
        /// </summary>
        INumericParameter StartFrequency { get; }
        
        /// <summary>
        /// Gets the stop frequency
        /// </summary>
        INumericParameter StopFrequency { get; }

        /// <summary>
        /// Gets the cenetr frequency 
        /// </summary>
        INumericParameter CenterFrequency { get; }

        /// <summary>
        /// Gets the frequency span in a range (deprecated)
        /// </summary>
        INumericParameterEx Span { get; }

        /// <summary>
        /// Gets the frequency offset
        /// </summary>
        INumericParameter FrequencyOffset { get; }

        /// <summary>
        /// Gets the frequency scale state.
        /// </summary>
        INumericParameterEx FrequencyScale { get; }

        /// <summary>
        /// Gets the frequency display start
        /// </summary>
        INumericParameter FrequencyDisplayStart { get; }

        /// <summary>
        /// Gets the frequency display stop
        /// </summary>
        INumericParameter FrequencyDisplayStop { get; }

        /// <summary>
        /// Gets the frequency auto scale 
        /// </summary>
        IBooleanParameter FrequencyAutoScale { get; }

        /// <summary>
        /// Gets the reset frequency scale setting
        /// </summary>
        IBooleanParameter FrequencyResetScale { get; }

        /// <summary>
        /// Gets the Frequency Zoomed state 
        /// </summary>
        IBooleanParameter FrequencyZoomed { get; }

        /// <summary>
        /// Gets the Frequency Axis Controls for Frequency, Span, or Start/Stop
        /// </summary>
        IEnumParameter<FrequencyControlsType> FrequencyAxisControlsSelection { get; }

        /// <summary>
        /// Gets the Frequency Display type of Linear or Log plot
        /// </summary>
        IBooleanParameter LogFrequencyDisplay { get; }

        /// <summary>
        /// Gets the window within settings for the linear horizontal axis panel
        /// </summary>
        IAxisWindow LinFrequencyDisplayAxisWindow { get; }

        /// <summary>
        /// Gets the window within settings for the log horizontal axis panel
        /// </summary>
        IAxisWindow LogFrequencyDisplayAxisWindow { get; }

        /// <summary>
        /// Gets the window within settings for the frequency axis panel
        /// </summary>
        IAxisWindow FrequencyControlAxisWindow { get; }

        /// <summary>
        /// Gets the step frequency
        /// </summary>
        INumericParameter StepSize { get; }

        /// <summary>
        /// Gets the Max Frequency SPan 
        /// </summary>
        IBooleanParameter SetMaxSpan { get; }

        /// <summary>
        /// Gets the resolution bandwitdh
        /// </summary>
        INumericParameterEx ResolutionBandwidth { get; }

        /// <summary>
        /// Gets the span to resolution bandwidth ration
        /// </summary>
        INumericParameter SpanToRBWRatio { get; }

        /// <summary>
        /// Gets a value indicating whether the video filter is enabled
        /// </summary>
        IBooleanParameter VideoBandwidthEnable { get; }

        /// <summary>
        /// Gets the video Bandwidth 
        /// </summary>
        INumericParameter VideoBandwidth { get; }

        /// <summary>
        /// Gets the resolution bandwidth window type
        /// </summary>
        IEnumParameter<RBW_WindowType> ResolutionBandwidthWindowType { get; }

        /// <summary>
        /// Gets the resolution bandwitdh mode selection
        /// </summary>
        IBooleanParameter ResolutionBandwidthMode { get; }

        /// <summary>
        /// Gets signal path trace parameter
        /// </summary>
        IEnumParameter<SignalPathSelection> SignalPath { get; }

        /// <summary>
        /// Gets a value indicating whether CISPR filters are used
        /// </summary>
        IBooleanParameter CISPRMode { get; }

        /// <summary>
        /// Gets a value indicating whether CISPR peak only mode selected is enabled
        /// </summary>
        IBooleanParameter CISPRPeakOnly { get; }

        /// <summary>
        /// Gets a value indicating whether marker noise mode is used
        /// </summary>
        IBooleanParameter MarkerNoiseMode { get; }

        /// <summary>
        /// Gets a value indicating whether to disable Spectrogram trace
        /// </summary>
        IBooleanParameter DisableSpectrogramTrace { get; }

        /// <summary>
        /// Gets the information about the selected spectrogram trace
        /// </summary>
        IStringParameter SelectedSpectrogramTraceInformation { get; }

        /// <summary>
        /// Gets the traces associated with this measurement
        /// </summary>
        ISpectrumAnalyzerTraces Traces { get; }

        #region Graph
        /// <summary>
        /// Gets the collection of Graph parameters
        /// </summary>
        IGraphParameters Graph { get; }
        #endregion
        /// <summary>
        /// Gets the collection of Spectrum Analyzer genric trace parameters
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }

        /// <summary>
        /// Gets or sets the source, which captures the inputs
        /// </summary>
        IRFInputSourceSettings SourceSettings { get; set; }
    }
}
