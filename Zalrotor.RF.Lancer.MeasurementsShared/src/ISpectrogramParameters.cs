namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the parameters for Spectrogram measurement
    /// </summary>
    public interface ISpectrogramParameters : IDefaultable
    {
        /// <summary>
        /// Gets trace start frequency state
        /// </summary>
        INumericParameter StartFrequency { get; }

        /// <summary>
        /// Gets trace stop frequency state
        /// </summary>
        INumericParameter StopFrequency { get; }

        /// <summary>
        /// Gets the center frequency
        /// </summary>
        INumericParameter CenterFrequency { get; }

        /// <summary>
        /// Gets the frequency span in a range
        /// </summary>
        INumericParameterEx Span { get; }

        /// <summary>
        /// Gets the window within settings for the frequency axis panel
        /// </summary>
        IAxisWindow FrequencyAxisWindow { get; }

        /// <summary>
        /// Gets the frequency offset
        /// </summary>
        INumericParameter FrequencyOffset { get; }

        /// <summary>
        /// Gets the frequency scale state.
        /// </summary>
        INumericParameterEx FrequencyScale { get; }

        /// <summary>
        /// Gets the frequency auto scale
        /// </summary>
        IBooleanParameter FrequencyAutoScale { get; }

        /// <summary>
        /// Gets the reset frequency scale setting
        /// </summary>
        IBooleanParameter FrequencyResetScale { get; }

        /// <summary>
        /// Gets the frequency Zoomed state
        /// </summary>
        IBooleanParameter FrequencyZoomed { get; }

        /// <summary>
        /// Gets the window within settings for the horizontal axis panel
        /// </summary>
        IAxisWindow HorizontalAxisWindow { get; }

        /// <summary>
        /// Gets the Max Frequency Span enable from UI
        /// </summary>
        IBooleanParameter SetMaxSpan { get; }

        /// <summary>
        /// Gets the step size
        /// </summary>
        INumericParameter StepSize { get; }

        /// <summary>
        /// Gets the resolution bandwitdh
        /// </summary>
        INumericParameterEx ResolutionBandwidth { get; }
        
        /// <summary>
        /// Gets the span to resolution bandwidth ration
        /// </summary>
        INumericParameter SpanToRBWRatio { get; }
        
        /// <summary>
        /// Gets the resolution bandwidth window type
        /// </summary>
        IEnumParameter<RBW_WindowType> ResolutionBandwidthWindowType { get; }
        
        /// <summary>
        /// Gets the resolution bandwitdh mode selection
        /// </summary>
        IBooleanParameter ResolutionBandwidthMode { get; }

        /// <summary>
        /// Gets a value indicating whether the video filter is enabled
        /// </summary>
        IBooleanParameter VideoBandwidthEnable { get; }

        /// <summary>
        /// Gets the Video Bandwidth 
        /// </summary>
        INumericParameter VideoBandwidth { get; }

        /// <summary>
        /// Gets signal path trace parameter
        /// </summary>
        IEnumParameter<SignalPathSelection> SignalPath { get; }

        /// <summary>
        /// Gets a value indicating whether CISPR filters are used
        /// </summary>
        IBooleanParameter CISPRMode { get; }

        /// <summary>
        /// Gets a value indicating whether the CISPR peak only mode is enabled
        /// </summary>
        IBooleanParameter CISPRPeakOnly { get; }

        /// <summary>
        /// Gets the traces associated with this measurement
        /// </summary>
        ISpectrogramTraces Traces { get; }

        #region Graph
        /// <summary>
        /// Gets the collection of Graph parameters
        /// </summary>
        IGraphParameters Graph { get; }
        #endregion
        /// <summary>
        /// Gets the collection of Spectrogram genric trace parameters
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }

        /// <summary>
        /// Gets the minimum power range
        /// </summary>
        INumericParameter ColorMappingMinY { get; }

        /// <summary>
        /// Gets the maximum power range
        /// </summary>
        INumericParameter ColorMappingMaxY { get; }

        /// <summary>
        /// Gets trace vertical scale
        /// </summary>
        INumericParameter VerticalScale { get; }

        /// <summary>
        /// Gets or sets the vertical pivot line
        /// </summary>
        long VerticalPivotLine { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the vertical pivot line is valid or not
        /// </summary>
        bool VerticalPivotLineValid { get; set; }

        /// <summary>
        /// Gets trace vertical offset
        /// </summary>
        INumericParameter VerticalOffset { get; }

        /// <summary>
        /// Gets trace auto-scale state
        /// </summary>
        IBooleanParameter VerticalAutoScale { get; }

        /// <summary>
        /// Gets the vertical zoom window at the last scale, starting line and position
        /// </summary>
        IAxisWindow VerticalZoomWindow { get; }

        /// <summary>
        /// Gets the visible vertical range that this frame contains.
        /// </summary>
        INumericParameter VerticalRange { get; }

        /// <summary>
        /// Gets a value indicating whether over lap is enabled or not
        /// </summary>
        IBooleanParameter OverlapEnable { get; }

        /// <summary>
        /// Gets the amount of overlap
        /// </summary>
        INumericParameter OverlapAmount { get; }

        /// <summary>
        /// Gets the selected line number
        /// </summary>
        INumericParameter SelectedLineNumber { get; }

        /// <summary>
        /// Gets a value indicating whether to disable Spectrogram trace
        /// </summary>
        IBooleanParameter DisableSpectrogramTrace { get; }

        /// <summary>
        /// Gets the information about the selected spectrogram trace
        /// </summary>
        IStringParameter SelectedSpectrogramTraceInformation { get; }

        /// <summary>
        /// Gets the selected Line number readout
        /// </summary>
        IStringParameter SelectedLineTime { get; }

        /// <summary>
        /// Gets the parameters of the last saved spectrogram trace
        /// </summary>
        ISavableTraceParameters SelectedSpectrogramTraceParameters { get; }

        /// <summary>
        /// Gets the number of spectrum trace points
        /// </summary>
        IEnumParameter<SpectrumTracePoints> NumberSpectrumTracePoints { get; }
    }
}
