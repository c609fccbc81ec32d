namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.Lancer.Sources;
    using Zalrotor.RF.RSA.Shared;
    using System;

    /// <summary>
    /// Interface to the parameters for the DPSA measurement
    /// </summary>
    public interface IDPSAParameters : IDefaultable
    {
        /// <summary>
        /// Gets the "show only trigger frames" parameter
        /// </summary>
        IBooleanParameter ShowOnlyTriggerFrames { get; }

        #region Vertical
        /// <summary>
        /// Gets the reference level trace parameter
        /// </summary>
        INumericParameter ReferenceLevel { get; }

        /// <summary>
        /// Gets the power units trace parameter
        /// </summary>
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        /// <summary>
        /// Gets the vertical auto-scale trace parameter
        /// </summary>
        IBooleanParameter VerticalAutoScale { get; }

        /// <summary>
        /// Gets the vertical reset scale trace parameter
        /// </summary>
        IBooleanParameter VerticalResetScale { get; }

        /// <summary>
        /// Gets the top of graph trace parameter
        /// </summary>
        INumericParameter TopOfGraph { get; }

        /// <summary>
        /// Gets the bottom of graph trace parameter
        /// </summary>
        INumericParameter BottomOfGraph { get; }

        /// <summary>
        /// Gets the db per div trace parameter
        /// </summary>
        INumericParameter dBPerDiv { get; }

        /// <summary>
        /// Gets the vert scale trace parameter
        /// </summary>
        INumericParameter VertScale { get; }

        /// <summary>
        /// Gets the window within settings for the vertical axis panel
        /// </summary>
        IAxisWindow VerticalAxisWindow { get; }
        #endregion Vertical
        #region Horizontal
        /// <summary>
        /// Gets trace start frequency state
        /// </summary>
        INumericParameter StartFrequency { get; }

        /// <summary>
        /// Gets trace stop frequency state
        /// </summary>
        INumericParameter StopFrequency { get; }

        /// <summary>
        /// Gets the center frequency state (only for bindings)
        /// </summary>
        INumericParameter CenterFrequency { get; }

        /// <summary>
        /// Gets the frequency span in a range (only for bindings)
        /// </summary>
        INumericParameterEx Span { get; }

        /// <summary>
        /// Gets the frequency offset state
        /// </summary>
        INumericParameter FrequencyOffset { get; }

        /// <summary>
        /// Gets the frequency scale state.
        /// </summary>
        INumericParameterEx FrequencyScale { get; }

        /// <summary>
        /// Gets the frequency auto scale state (only for bindings)
        /// </summary>
        IBooleanParameter FrequencyAutoScale { get; }

        /// <summary>
        /// Gets the reset frequency scale setting (only for bindings)
        /// </summary>
        IBooleanParameter FrequencyResetScale { get; }

        /// <summary>
        /// Gets the Frequency Zoomed state (only for bindings)
        /// </summary>
        IBooleanParameter FrequencyZoomed { get; }

        /// <summary>
        /// Gets the window within settings for the horizontal axis panel
        /// </summary>
        IAxisWindow HorizontalAxisWindow { get; }

        /// <summary>
        /// Gets the window within settings for the frequency axis panel
        /// </summary>
        IAxisWindow FrequencyAxisWindow { get; }
        #endregion Horizontal
        #region Acquisition
        /// <summary>
        /// Gets the step frequency state
        /// </summary>
        INumericParameter StepSize { get; }

        /// <summary>
        /// Gets the max frequency span state
        /// </summary>
        IBooleanParameter MaxSpan { get; }

        /// <summary>
        /// Gets the resolution bandwith state
        /// </summary>
        INumericParameter ResolutionBandwidth { get; }

        /// <summary>
        /// Gets the actual resolution bandwith state
        /// </summary>
        IReadOnlyNumericSetting ActualResolutionBandwidth { get; }

        /// <summary>
        /// Gets the resolution bandwith ratio state
        /// </summary>
        INumericParameter SpanToRBWRatio { get; }

        /// <summary>
        /// Gets the dwell time state
        /// </summary>
        INumericParameter DwellTime { get; }

        /// <summary>
        /// Gets the maximum update rate of the DPSA measurement
        /// </summary>
        INumericParameter UpdateRate { get; }

        /// <summary>
        /// Gets signal path trace parameter
        /// </summary>
        IEnumParameter<SignalPathSelection> SignalPath { get; }
        #endregion
        #region Traces

        /// <summary>
        /// Gets the collection of DPSA measurement traces
        /// </summary>
        IDPSATraces Traces { get; }
        #endregion

        #region Graph
        /// <summary>
        /// Gets the collection of Graph parameters
        /// </summary>
        IGraphParameters Graph { get; }
        #endregion

        /// <summary>
        /// Gets the collection of generic measurement trace
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }

        /// <summary>
        /// Gets the audio demodulation parameters
        /// </summary>
        IAudioDemodParameters AudioDemod { get; }

        /// <summary>
        /// Gets the DPX trace points
        /// </summary>
        IEnumParameter<DPxTracePointsType> DPxTracePoints { get; }

        /// <summary>
        /// Gets a controlling parameter which can be used
        /// by the adapter layer to tell whether IMeasurementWithDensity
        /// should be supported or not.
        /// </summary>
        IBooleanParameter ShowDensityMeasurement { get; }

        /// <summary>
        /// Gets the feature parameter used by the adapter to see if the
        /// measurement is supporting density
        /// </summary>
        IBooleanParameter SupportsDensity { get; }

        /// <summary>
        /// Gets the feature parameter used by the adapter to see if the
        /// capture buffer system is using stitching
        /// </summary>
        IBooleanParameter SupportsStitching { get; }

        /// <summary>
        /// Gets or sets the source, which captures the inputs
        /// </summary>
        IRFInputSourceSettings SourceSettings { get; set; }

        /// <summary>
        /// Gets a parameter which will be set after the source
        /// has been defined via the measurement constructor.
        /// Until that point it will start off as being false.
        /// This value can be used to see if the source has been
        /// setup or not.
        /// </summary>
        IBooleanParameter SourceSettingsProvided { get; }

        /// <summary>
        /// Configure supported trace points
        /// </summary>
        /// <param name="availableTracePointsPerPixel">
        /// Available trace point (per pixel) configurations
        /// </param>
        /// <param name="bitmapWidth">
        /// Bitmap width (pixels)
        /// </param>
        void ConfigureSupportedTracePoints(
            int[] availableTracePointsPerPixel,
            int bitmapWidth);

        /// <summary>
        /// Used to adjust the max bitmap width.  This is ultimately
        /// based on the Span and RBW settings.
        /// </summary>
        void SetMaxBitmapWidth(int maxBitmapWidth);
    }
}
