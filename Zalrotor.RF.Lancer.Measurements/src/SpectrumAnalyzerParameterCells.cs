/*
 * Builds and exposes the spectrum measurement's parameter tree. Acquisition settings are not
 * created here. They live in the shared spectrum cells held by MeasurementsSharedCells, which this
 * object attaches under a non-defaultable "SharedCells" composite and forwards through its
 * properties. CreateChildren builds the local cells (graph, vertical scale, frequency display
 * scale, traces). CreateDependencies then links the vertical scale to the trace parameters. The
 * ResultCells setter must come after CreateChildren, because it writes into the vertical cells
 * that CreateChildren creates.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Parameters of the spectrum measurement. Acquisition settings (frequency, span, RBW, window,
    /// VBW, CISPR, signal path) are the shared spectrum cells, common with the spectrogram; the
    /// vertical scale, display frequency scale, traces and graph belong to this measurement.
    /// </summary>
    public class SpectrumAnalyzerParameterCells : ParameterCellsBase, ISpectrumAnalyzerParameters
    {
        /// <summary>
        /// Holds the acquisition cells shared with other measurements. It is read by
        /// CreateChildren, SetPrimaryMeasurement, Dispose and the forwarding properties, so it must
        /// be set before any of them run.
        /// </summary>
        private MeasurementsSharedCells m_sharedCells;
        private SpectrumAnalyzerResultCells m_resultCells;
        private PowerVerticalCells m_vertCells;
        private FrequencyScaleCells m_freqScaleCells;
        private GraphCells m_graphCells;
        private SpectrumAnalyzerTracesCells m_traceCells;
        private TraceParametersCollection m_traceParameters;
        private EnumCell<FrequencyControlsType> m_freqControls;
        private BooleanCell m_logFrequency;
        private BooleanCell m_markerNoiseMode;
        private IRFInputSourceSettings m_sourceSettings;

        internal SpectrumAnalyzerParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, MeasurementsSharedCells sharedCells)
            : base(db, name, analysis)
        {
            m_sharedCells = sharedCells;
            Initialize();
        }

        protected override void Initialize()
        {
            // Initialize builds nothing while m_sharedCells is still null, so any call that comes
            // before the constructor body stores it does nothing; the constructor then calls
            // Initialize itself once the shared cells are in place.
            if (m_sharedCells != null)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            // The frequency, span and RBW cells all come from this shared object; the frequency
            // display scale and the shared composite below both depend on it.
            SpectrumMeasurementsSharedParameterCells shared = m_sharedCells.SpecanParameterCells;

            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);

            m_vertCells = new PowerVerticalCells(ISDB, Analysis.ID, false);
            AddChild(m_vertCells);

            // Created before m_freqScaleCells, which takes this cell as its log-display switch.
            m_logFrequency = new BooleanCell(ISDB, "logFrequency", false, false);
            m_logFrequency.SetDisplayAttributes("Log Frequency Display");
            AddChild(m_logFrequency);

            // The display scale is built on the shared center frequency and span cells, not on
            // local copies.
            m_freqScaleCells = new FrequencyScaleCells(ISDB, "specanFreqScaling", shared.CenterFrequency, shared.Span, m_logFrequency);
            AddChild(m_freqScaleCells);

            // Defaults to center/span entry; Range limits the choice to the two listed modes.
            m_freqControls = new EnumCell<FrequencyControlsType>(ISDB, "freqControls", FrequencyControlsType.CenterFrequencySpan, FrequencyControlsType.CenterFrequencySpan);
            m_freqControls.Range = new[] { FrequencyControlsType.CenterFrequencySpan, FrequencyControlsType.StartStop };
            AddChild(m_freqControls);

            m_markerNoiseMode = new BooleanCell(ISDB, "markerNoiseMode", false, false);
            m_markerNoiseMode.SetDisplayAttributes("Marker Noise Mode");
            AddChild(m_markerNoiseMode);

            // The shared cells are attached with AddChildNotParent, so they appear in this tree
            // without this object becoming their parent. The composite is saved with the
            // application setup and is marked not defaultable.
            CompositeCell sharedCell = new CompositeCell(ISDB, "SharedCells");
            sharedCell.SaveSubsetMembership = SaveSubset.ApplicationSetup;
            sharedCell.Defaultable = false;
            AddChild(sharedCell);
            sharedCell.AddChildNotParent(shared);

            // The trace cells get this object and the shared cells. The generic trace collection
            // is built from their Traces, so it must be created after them.
            m_traceCells = new SpectrumAnalyzerTracesCells(ISDB, "specanTraceParams", this, m_sharedCells);
            AddChild(m_traceCells);
            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            AddChild(m_traceParameters);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Gives the vertical scale the trace parameters, which exist only once CreateChildren
            // has run.
            m_vertCells.ResultParameters = m_traceParameters.Traces;
            // A change in the trace cells counts as a settings change of this measurement.
            AddParameterForSettingsChange(m_traceCells);
            // The trace cells pass no change of their own children on, so each detector is listed.
            foreach (ISpectrumAnalyzerTraceParameters trace in new[] { m_traceCells.Trace1, m_traceCells.Trace2, m_traceCells.Trace3 })
            {
                AddParameterForSettingsChange(trace.Detection);
            }
        }

        public override void SetPrimaryMeasurement(bool primary)
        {
            // Primary status is kept by the shared spectrum cells; nothing in this object changes.
            m_sharedCells.SpecanParameterCells.SetPrimaryMeasurement(primary);
        }

        public override string SaveTraceFileExtension
        {
            // Save and recall use the same trace file extension, so a trace file saved here
            // matches the recall filter.
            get { return SpectrumAnalyzerTracesCells.TraceFileExtension; }
        }

        public override string RecallTraceFileExtension
        {
            get { return SpectrumAnalyzerTracesCells.TraceFileExtension; }
        }

        public override void Dispose()
        {
            base.Dispose();
            // After base disposal, reports a CISPR detector usage of false with no detector to the
            // shared spectrum cells, under this measurement's ID.
            m_sharedCells.SpecanParameterCells.CISPRDetectorUsage(SpectrumAnalyzerMeasurement.MeasId, false, null);
        }

        public SpectrumAnalyzerResultCells ResultCells
        {
            // Set-only. It needs m_vertCells from CreateChildren and a non-null value, or it
            // throws. Only traces 1 to 3 feed the vertical scale; the math trace is left out.
            set
            {
                m_resultCells = value;
                m_vertCells.Results = new IWaveformResult[] { value.Trace1, value.Trace2, value.Trace3 };
            }
        }

        /// <summary>
        /// Vertical scale parameters are served by m_vertCells.
        /// </summary>
        public INumericParameter ReferenceLevel { get { return m_vertCells.ReferenceLevelCell; } }
        public IEnumParameter<AnalysisPowerUnits> PowerUnits { get { return m_vertCells.AnalysisPowerUnitsCell; } }
        public IBooleanParameter VerticalAutoScale { get { return m_vertCells.AutoScaleCell; } }
        public IBooleanParameter VerticalResetScale { get { return m_vertCells.ResetScaleCell; } }
        public INumericParameter TopOfGraph { get { return m_vertCells.TopOfGraphCell; } }
        public INumericParameter BottomOfGraph { get { return m_vertCells.BottomOfGraphCell; } }
        public INumericParameter dBPerDiv { get { return m_vertCells.dBperDivCell; } }
        public INumericParameter VertScale { get { return m_vertCells.ScaleCell; } }
        public IAxisWindow VerticalAxisWindow { get { return m_vertCells.VerticalAxisWindow; } }
        /// <summary>
        /// These acquisition properties return the shared spectrum cells themselves, so setting
        /// them here changes them for every measurement that uses the same shared cells.
        /// </summary>
        public INumericParameter StartFrequency { get { return m_sharedCells.SpecanParameterCells.StartFrequency; } }
        public INumericParameter StopFrequency { get { return m_sharedCells.SpecanParameterCells.StopFrequency; } }
        public INumericParameter CenterFrequency { get { return m_sharedCells.SpecanParameterCells.CenterFrequency; } }
        public INumericParameterEx Span { get { return m_sharedCells.SpecanParameterCells.Span; } }
        /// <summary>
        /// Display-axis frequency parameters are served by m_freqScaleCells.
        /// </summary>
        public INumericParameter FrequencyOffset { get { return m_freqScaleCells.OffsetCell; } }
        public INumericParameterEx FrequencyScale { get { return m_freqScaleCells.ScaleCell; } }
        public INumericParameter FrequencyDisplayStart { get { return m_freqScaleCells.FrequencyDisplayStart; } }
        public INumericParameter FrequencyDisplayStop { get { return m_freqScaleCells.FrequencyDisplayStop; } }
        public IBooleanParameter FrequencyAutoScale { get { return m_freqScaleCells.ResetScaleCell; } }
        public IBooleanParameter FrequencyResetScale { get { return m_freqScaleCells.ResetScaleCell; } }
        public IBooleanParameter FrequencyZoomed { get { return m_freqScaleCells.Zoomed; } }
        public IEnumParameter<FrequencyControlsType> FrequencyAxisControlsSelection { get { return m_freqControls; } }
        public IBooleanParameter LogFrequencyDisplay { get { return m_logFrequency; } }
        public IAxisWindow LinFrequencyDisplayAxisWindow { get { return m_freqScaleCells.HorizontalAxisWindow; } }
        public IAxisWindow LogFrequencyDisplayAxisWindow { get { return m_freqScaleCells.LogFrequencyAxisWindow; } }
        public IAxisWindow FrequencyControlAxisWindow { get { return m_sharedCells.SpecanParameterCells.FrequencyControlAxisWindow; } }
        public INumericParameter StepSize { get { return m_sharedCells.SpecanParameterCells.StepSize; } }
        public IBooleanParameter SetMaxSpan { get { return m_sharedCells.SpecanParameterCells.SetMaxSpan; } }
        public INumericParameterEx ResolutionBandwidth { get { return m_sharedCells.SpecanParameterCells.ResolutionBandwidth; } }
        public INumericParameter SpanToRBWRatio { get { return m_sharedCells.SpecanParameterCells.SpanToRBWRatio; } }
        public IBooleanParameter VideoBandwidthEnable { get { return m_sharedCells.SpecanParameterCells.VideoBandwidthEnable; } }
        public INumericParameter VideoBandwidth { get { return m_sharedCells.SpecanParameterCells.VideoBandwidth; } }
        public IEnumParameter<RBW_WindowType> ResolutionBandwidthWindowType { get { return m_sharedCells.SpecanParameterCells.ResolutionBandwidthWindowType; } }
        public IBooleanParameter ResolutionBandwidthMode { get { return m_sharedCells.SpecanParameterCells.ResolutionBandwidthMode; } }
        public IEnumParameter<SignalPathSelection> SignalPath { get { return m_sharedCells.SpecanParameterCells.SignalPath; } }
        public IBooleanParameter CISPRMode { get { return m_sharedCells.SpecanParameterCells.CISPRMode; } }
        public IBooleanParameter CISPRPeakOnly { get { return m_sharedCells.SpecanParameterCells.CISPRPeakDetectorOnly; } }
        public IBooleanParameter MarkerNoiseMode { get { return m_markerNoiseMode; } }
        public IBooleanParameter DisableSpectrogramTrace { get { return m_sharedCells.SpecanParameterCells.DisableSpectrogramTrace; } }
        public IStringParameter SelectedSpectrogramTraceInformation { get { return m_sharedCells.SpecanParameterCells.SelectedSpectrogramTraceInformation; } }
        /// <summary>
        /// Traces and GenericTraces expose the same traces in two forms: the typed trace cells and
        /// the collection built from their Traces.
        /// </summary>
        public ISpectrumAnalyzerTraces Traces { get { return m_traceCells; } }
        public IGraphParameters Graph { get { return m_graphCells; } }
        public ITraceParametersCollection GenericTraces { get { return m_traceParameters; } }

        /// <summary>
        /// Plain storage; this class neither sets nor reads the source settings apart from this
        /// property.
        /// </summary>
        public IRFInputSourceSettings SourceSettings
        {
            get { return m_sourceSettings; }
            set { m_sourceSettings = value; }
        }
    }
}
