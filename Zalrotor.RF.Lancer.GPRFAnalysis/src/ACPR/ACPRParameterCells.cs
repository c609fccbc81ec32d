/*
 * Creates the cell tree behind the channel power, ACPR and MCPR settings. It holds the six layout
 * cells that drive ACPRChannelCollectionCells, the reference channel index, and the RBW, VBW,
 * averaging, noise, filter and trace-point settings, plus the trace, graph and scale cells.
 * Frequency, span, reference level and power units are forwarded to the analysis parameters rather
 * than held here. Children must not be built before m_multiCarrier is set, so initialization is
 * deferred to the end of the constructor. CreateDependencies then registers the
 * measurement-relevant cells, so their changes count as settings changes.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Parameters of the channel power and ACPR measurement, and of MCPR (several main channels).
    /// The center frequency, span, reference level and power units are the analysis ones.
    /// </summary>
    public class ACPRParameterCells : ParameterCellsBase, IACPRParameters, IBasicACPRParameters
    {
        bool m_multiCarrier, m_constructed;
        NumericCell m_mainCount, m_mainSpacing, m_mainBandwidth, m_pairs, m_spacing, m_bandwidth;
        ACPRChannelCollectionCells m_channels;
        NumericCell m_referenceChannel;
        NumericCell m_rbw, m_vbw, m_averages, m_rolloff, m_chipRate;
        BooleanCell m_vbwEnable, m_noiseCorrection;
        EnumCell<ACPRAverageMode> m_averageMode;
        EnumCell<ACPROptimization> m_optimization;
        EnumCell<ACPRFilterType> m_filter;
        EnumCell<ACPRTracePoints> m_tracePoints;
        ACPRTraceParametersCells m_trace;
        TraceParametersCollection m_traces;
        ACPRGraphCells m_graph;
        HorizontalScaleCells m_hScale;
        PowerVerticalCells m_vScale;

        public ACPRParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, bool multiCarrier)
            : base(db, name, analysis)
        {
            // The channel layout needs m_multiCarrier, so the base constructor's Initialize call waits for this one.
            m_multiCarrier = multiCarrier;
            // The flag must be set before calling Initialize, or the override below would skip
            // base.Initialize again and no children would be built.
            m_constructed = true;
            Initialize();
        }

        /// <summary>
        /// Runs twice: from the base constructor with m_constructed still false, where it does
        /// nothing, and from this constructor, where it runs the base initialization.
        /// </summary>
        protected override void Initialize()
        {
            if (m_constructed)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Defaults depend on the layout: MCPR starts with 2 mains and 1 pair, the
            // single-carrier layout with 1 main and 2 pairs. Both allow 1 to 12 mains and 0 to 12
            // pairs.
            m_mainCount = Numeric("mainCount", "Main Channels", m_multiCarrier ? 2 : 1, 1, 12, UnitsType.None);
            m_mainSpacing = Numeric("mainSpacing", "Main Spacing", 5e6, 0, 1e9, UnitsType.Hz);
            m_mainBandwidth = Numeric("mainBw", "Main BW", 3.84e6, 1, 1e9, UnitsType.Hz);
            m_pairs = Numeric("pairs", "Adjacent Pairs", m_multiCarrier ? 1 : 2, 0, 12, UnitsType.None);
            m_spacing = Numeric("spacing", "Channel Spacing", 5e6, 0, 1e9, UnitsType.Hz);
            m_bandwidth = Numeric("bw", "Channel BW", 3.84e6, 1, 1e9, UnitsType.Hz);
            // Needs the six layout cells above to exist first. Default single-carrier channels are
            // Main at 0, Lower1/Upper1 at ∓5 MHz and Lower2/Upper2 at ∓10 MHz. Default MCPR
            // channels are Main1/Main2 at ∓2.5 MHz and Lower1/Upper1 at ∓7.5 MHz.
            m_channels = new ACPRChannelCollectionCells(ISDB, "channels", m_mainCount, m_mainSpacing, m_mainBandwidth, m_pairs, m_spacing, m_bandwidth);
            AddChild(m_channels);
            // An index into the channel list, in which mains come first and then alternating
            // Lower/Upper pairs; 0 is the first main. Compute and IsReferenceChannel both check it
            // against the current channel count.
            m_referenceChannel = Numeric("refChannel", "Reference Channel", 0, 0, 11, UnitsType.None);

            m_rbw = Numeric("rbw", "RBW", 30e3, 1, 10e6, UnitsType.Hz);
            m_vbwEnable = new BooleanCell(ISDB, "vbwEnable", false, false);
            AddChild(m_vbwEnable);
            m_vbw = Numeric("vbw", "VBW", 300e3, 1, 10e6, UnitsType.Hz);
            m_averageMode = new EnumCell<ACPRAverageMode>(ISDB, "avgMode", ACPRAverageMode.Off, ACPRAverageMode.Off);
            AddChild(m_averageMode);
            m_averages = Numeric("averages", "Averages", 10, 1, 10000, UnitsType.None);
            m_optimization = new EnumCell<ACPROptimization>(ISDB, "optimize", ACPROptimization.OptimizeForDynamicRange, ACPROptimization.OptimizeForDynamicRange);
            AddChild(m_optimization);
            m_noiseCorrection = new BooleanCell(ISDB, "noiseCorr", false, false);
            AddChild(m_noiseCorrection);
            m_filter = new EnumCell<ACPRFilterType>(ISDB, "filter", ACPRFilterType.None, ACPRFilterType.None);
            AddChild(m_filter);
            // Read by Setup as RRCRolloff and passed to the DSP together with the channel filter
            // type and chip rate.
            m_rolloff = Numeric("rolloff", "Filter Parameter", 0.22, 0, 1, UnitsType.None);
            m_chipRate = Numeric("chipRate", "Chip Rate", 3.84e6, 1, 1e9, UnitsType.Hz);
            // Its integer value indexes the trace-point table in ACPRMeasurementBase.Setup.
            m_tracePoints = new EnumCell<ACPRTracePoints>(ISDB, "numPoints", ACPRTracePoints.Points801, ACPRTracePoints.Points801);
            AddChild(m_tracePoints);

            m_trace = new ACPRTraceParametersCells(ISDB, "trace", "Trace", TraceSelection.Trace1, true, true);
            AddChild(m_trace);
            // The single spectrum trace is also exposed as a one-element generic trace collection
            // through GenericTraces.
            m_traces = new TraceParametersCollection(ISDB, new TraceCells[] { m_trace });
            AddChild(m_traces);
            m_graph = new ACPRGraphCells(ISDB);
            AddChild(m_graph);
            m_hScale = new HorizontalScaleCells(ISDB, "freqScale", 6, UnitsType.Hz);
            AddChild(m_hScale);
            // Centers the horizontal scale on the analysis measurement frequency and bandwidth
            // cells, starting from their current values.
            m_hScale.InitializeCenter(AnalysisParameters.MeasurementFrequency as NumericCell, AnalysisParameters.MeasurementBandwidth as NumericCell,
                (decimal)AnalysisParameters.MeasurementFrequency.Value, (decimal)AnalysisParameters.MeasurementBandwidth.Value, true);
            m_vScale = new PowerVerticalCells(ISDB, Analysis.ID);
            AddChild(m_vScale);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // The vertical scale takes its result trace from m_trace. This is set here, after both
            // cells exist.
            m_vScale.ResultParameters = new ITraceParameters[] { m_trace };
            // The six layout cells are covered through m_channels, which depends on all of them.
            // The graph and scale cells are not in this list.
            foreach (Cell c in new Cell[] { m_channels, m_referenceChannel, m_rbw, m_vbwEnable, m_vbw, m_averageMode, m_averages, m_optimization,
                m_noiseCorrection, m_filter, m_rolloff, m_chipRate, m_tracePoints })
            {
                AddParameterForSettingsChange(c);
            }
        }

        /// <summary>
        /// Sets both constructor values to the default, sets the display name and units and the
        /// allowed range, and adds the cell as a child, so children keep creation order.
        /// </summary>
        NumericCell Numeric(string name, string display, double value, double min, double max, UnitsType units)
        {
            NumericCell c = new NumericCell(ISDB, name, (decimal)value, (decimal)value);
            c.SetDisplayAttributes(DisplayAttributes.GetDefault(display, units));
            c.InitRange((decimal)min, (decimal)max);
            AddChild(c);
            return c;
        }

        /// <summary>Whether this is the MCPR layout (several main channels).</summary>
        public bool MultiCarrier { get { return m_multiCarrier; } }

        public INumericParameter MainCount { get { return m_mainCount; } }
        public INumericParameter MainSpacing { get { return m_mainSpacing; } }
        public INumericParameter MainBandwidth { get { return m_mainBandwidth; } }
        public INumericParameter NumberOfPairs { get { return m_pairs; } }
        public INumericParameter ChannelSpacing { get { return m_spacing; } }
        public INumericParameter ChannelBandwidth { get { return m_bandwidth; } }

        /// <summary>
        /// These five forward to the analysis parameters, so changing them here changes the
        /// analysis-wide frequency settings.
        /// </summary>
        public INumericParameter CenterFrequency { get { return AnalysisParameters.MeasurementFrequency; } }
        public INumericParameterEx Span { get { return AnalysisParameters.MeasurementBandwidth; } }
        public INumericParameter StartFrequency { get { return AnalysisParameters.MeasurementStartFrequency; } }
        public INumericParameter StopFrequency { get { return AnalysisParameters.MeasurementStopFrequency; } }
        public INumericParameter StepSize { get { return AnalysisParameters.MeasurementFrequencyStepSize; } }
        public INumericParameter FrequencyOffset { get { return m_hScale.OffsetCell; } }
        public INumericParameterEx FrequencyScale { get { return m_hScale.ScaleCell; } }
        public IBooleanParameter FrequencyAutoScale { get { return m_hScale.ResetScaleCell; } }
        public IBooleanParameter FrequencyResetScale { get { return m_hScale.ResetScaleCell; } }
        public IBooleanParameter FrequencyZoomed { get { return m_hScale.Zoomed; } }
        public IAxisWindow HorizontalAxisWindow { get { return m_hScale.HorizontalAxisWindow; } }

        public INumericParameter RBW { get { return m_rbw; } }
        public IBooleanParameter VideoBandwidthEnable { get { return m_vbwEnable; } }
        public INumericParameter VideoBandwidth { get { return m_vbw; } }
        /// <summary>
        /// Reference level and power units are also the analysis cells, shared with the other
        /// measurements of the analysis.
        /// </summary>
        public INumericParameter ReferenceLevel { get { return AnalysisParameters.RFReferenceLevel; } }
        public IEnumParameter<AnalysisPowerUnits> PowerUnits { get { return AnalysisParameters.PowerUnits; } }

        public IBooleanParameter VerticalAutoScale { get { return m_vScale.AutoScaleCell; } }
        public IBooleanParameter VerticalResetScale { get { return m_vScale.ResetScaleCell; } }
        public INumericParameter TopOfGraph { get { return m_vScale.TopOfGraphCell; } }
        public INumericParameter BottomOfGraph { get { return m_vScale.BottomOfGraphCell; } }
        public INumericParameter dBPerDiv { get { return m_vScale.dBperDivCell; } }
        public INumericParameter VerticalScale { get { return m_vScale.ScaleCell; } }
        public IAxisWindow VerticalAxisWindow { get { return m_vScale.VerticalAxisWindow; } }

        public IACPRChannelParametersCollection ChannelParametersCollection { get { return m_channels; } }
        public INumericParameter ReferenceChannel { get { return m_referenceChannel; } }

        /// <summary>The reference channel is the one at the ReferenceChannel index of the channel list.</summary>
        public bool IsReferenceChannel(IACPRChannelParameters channel)
        {
            IACPRChannelParameters[] channels = m_channels.ChannelParameters;
            // Compares by reference. A channel object from before a rebuild never matches, and an
            // index past the end matches nothing.
            int index = (int)m_referenceChannel.Value;
            return index >= 0 && index < channels.Length && channels[index] == channel;
        }

        public IEnumParameter<ACPRAverageMode> AverageMode { get { return m_averageMode; } }
        public INumericParameter Averages { get { return m_averages; } }
        public IEnumParameter<ACPROptimization> Optimization { get { return m_optimization; } }
        public IBooleanParameter CorrectForNoiseFloor { get { return m_noiseCorrection; } }
        public IEnumParameter<ACPRFilterType> ChannelFilter { get { return m_filter; } }
        public INumericParameter RRCRolloff { get { return m_rolloff; } }
        public INumericParameter ChipRate { get { return m_chipRate; } }

        public IACPRTraceParameters SpectrumTrace { get { return m_trace; } }
        public IEnumParameter<ACPRTracePoints> NumberTracePoints { get { return m_tracePoints; } }
        public IACPRGraphParameters Graph { get { return m_graph; } }
        public ITraceParametersCollection GenericTraces { get { return m_traces; } }
    }
}
