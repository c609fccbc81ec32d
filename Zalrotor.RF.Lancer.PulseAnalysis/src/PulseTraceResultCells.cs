using System.Diagnostics;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Our power waveform cell.
    /// </summary>
    public class PulseTraceWaveformCell : PowerWaveformCell
    {
        #region Data

        private IWaveformInternal m_nonDynamicWaveform;
        private IWaveformInternal m_dynamicWaveform;
        private bool m_dynamicUnits = true;

        #endregion Data

        #region Constructors

        /// <summary>
        /// Cell constructor.
        /// </summary>
        public PulseTraceWaveformCell(
            IEnumParameter<AnalysisPowerUnits> analysisPowerUnits,
            InstrumentStateDatabase db,
            string name,
            IWaveformInternal initialValue,
            IXDomainDescription xDomain,
            ITraceParameters trace,
            ResultLimitInformation resultInfo)
            : base(analysisPowerUnits, db, name, initialValue, xDomain, trace, resultInfo)
        {
            m_dynamicUnits = true;
            // An empty waveform with seconds on the x axis is held in reserve and swapped in while
            // fixed y units are in use.
            m_nonDynamicWaveform = new ExplicitXWaveform(0, false);
            m_nonDynamicWaveform.SetXUnits(UnitsType.s);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Set the non dynamic waveform to whatever we need.
        /// </summary>
        public void SetNonDynamicUnits(UnitsType units)
        {
            // The swap happens only on the first switch to fixed units. Later calls only change
            // the y units, so the saved dynamic waveform is never overwritten by the fixed one.
            if (m_dynamicUnits)
            {
                m_dynamicWaveform = ReplaceWaveform(m_nonDynamicWaveform);
                m_dynamicUnits = false;
            }
            // The units are applied after the swap so they go onto the fixed waveform that is now
            // current.
            SetYUnits(units);
        }

        /// <summary>
        /// Put the dynamic waveform back.
        /// </summary>
        public void SetDynamicUnits()
        {
            if (!m_dynamicUnits)
            {
                // The waveform swapped out is kept as the fixed one for the next switch, and the
                // flag is set back before the units are recomputed.
                m_nonDynamicWaveform = ReplaceWaveform(m_dynamicWaveform);
                m_dynamicUnits = true;
                // Fixed-unit mode suppressed the base unit tracking, so the units are recomputed
                // once the dynamic waveform is back.
                updateUnits();
            }
        }

        /// <summary>
        /// Do not update the vertical units if we arent dynamic.
        /// </summary>
        protected override void updateUnits()
        {
            // While fixed units are active, base updates must not replace the units chosen in
            // SetNonDynamicUnits.
            if (m_dynamicUnits)
            {
                base.updateUnits();
            }
        }

        #endregion
    }

    /// <summary>
    /// A result cell to serve as a base for the pulse results.
    /// </summary>
    public class PulseResultCellsBase : ResultCellsBase
    {
        #region Data

        private PulseMeasurement m_measurement;

        #endregion Data

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PulseResultCellsBase(InstrumentStateDatabase db, string name, IAnalysis analysis, PulseMeasurement measurement)
            : base(db, name, analysis)
        {
            m_measurement = measurement;
            // Initialization waits until a measurement is given. Derived classes add their own
            // conditions by overriding Initialize.
            Initialize();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Initialize when we have enough data...
        /// </summary>
        protected override void Initialize()
        {
            // This guard also runs during the base constructor, before the field is set, so the
            // base Initialize is skipped there.
            if (m_measurement != null)
            {
                base.Initialize();
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Allow implementing classes access to the underlying measurement class.
        /// </summary>
        protected PulseMeasurement Measurement
        {
            get
            {
                return m_measurement;
            }
        }

        #endregion Properties
    }

    /// <summary>
    /// Class implementing the IPulseTraceResults interface and setting up defaults and parameters to work with the
    /// PowerWaveform cell.
    /// </summary>
    public class PulseTraceResultCells : PulseResultCellsBase, IPulseTraceResults
    {
        #region Results related

        private static int Trace1Index;
        private static ResultLimitInformation[] s_resultInfos;

        private BooleanCell m_resultsReprocessed;

        private PulseTraceWaveformCell m_trace;
        private EnumCell<PulseResultType> m_traceResultType;
        private NumericCell m_zeroBasedTracePulseNumber;
        private PulseTraceParameterCells m_paramCells;
        private NumericCell m_traceUpdateCount;

        #endregion Results related

        #region Constructors

        /// <summary>
        /// Instantiates the pulse trace result cell object stack.
        /// </summary>
        internal PulseTraceResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis,
            PulseMeasurement measurement, PulseTraceParameterCells paramCells)
            : base(db, name, analysis, measurement)
        {
            m_paramCells = paramCells;
            // The base constructor's call to Initialize happens before m_paramCells is assigned
            // and is skipped by the guard. This call is the one that builds the children.
            Initialize();
        }

        #endregion Constructors

        #region Statics

        static PulseTraceResultCells()
        {
            Trace1Index = 0;
            // There is a single trace result, so index 0 is its only slot in the limit information
            // table.
            string id = PulseMeasurement.MeasId;
            s_resultInfos = new ResultLimitInformation[1];
            s_resultInfos[Trace1Index] = new ResultLimitInformation(
               id, string.Empty, Trace1Index, new DisplayAttributes("Amplitude", UnitsType.V, MetricPrefix.None, RoundMode.Significant, 3));
        }

        internal static ResultLimitInformation[] ResultsInfo
        {
            get
            {
                return s_resultInfos;
            }
        }

        #endregion Statics

        #region Properties

        /// <summary>
        /// Pulse train results.
        /// </summary>
        public IPulseTrainResults TrainResults
        {
            get
            {
                return Measurement.Results.TrainResults;
            }
        }

        /// <summary>
        /// Results for each single pulse.
        /// </summary>
        public ISinglePulseResultCollection SinglePulseResultsArray
        {
            get
            {
                return Measurement.Results.SinglePulseResultsArray;
            }
        }

        /// <summary>
        /// Total number of pulses.
        /// </summary>
        public INumericParameter TotalNumOfPulses
        {
            get
            {
                return Measurement.Results.TotalNumOfPulses;
            }
        }

        /// <summary>
        /// used to create dependencies to services that reprocess results and want to trigger the
        /// UI to update.
        /// </summary>
        public IBooleanParameter ResultsReprocessed
        {
            get
            {
                return m_resultsReprocessed;
            }
        }

        #region Trace

        /// <summary>
        /// The result trace.
        /// </summary>
        public IWaveformResult Trace
        {
            get
            {
                return m_trace;
            }
        }

        /// <summary>
        /// The type (result name) to show on the trace chart.
        /// </summary>
        public IEnumParameter<PulseResultType> TraceResultType
        {
            get
            {
                return m_traceResultType;
            }
        }

        /// <summary>
        /// The zero based pulse number to show on the trace chart
        /// </summary>
        public INumericParameter ZeroBasedTracePulseNumber
        {
            get
            {
                return m_zeroBasedTracePulseNumber;
            }
        }

        /// <summary>
        /// The index used to force the trace waveform panel to update its chart.
        /// </summary>
        public INumericParameter TraceUpdateCount
        {
            get
            {
                return m_traceUpdateCount;
            }
        }

        #endregion Trace

        /// <summary>
        /// Trigger position result
        /// </summary>
        public IScalarResult TriggerPosition
        {
            get
            {
                return Measurement.Results.TriggerPosition;
            }
        }

        /// <summary>
        /// Selected pulse gap result
        /// </summary>
        public IBooleanParameter SelectedPulseGap
        {
            get
            {
                return Measurement.Results.SelectedPulseGap;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Initialize when we have enough data...
        /// </summary>
        protected override void Initialize()
        {
            if (m_paramCells != null)
            {
                base.Initialize();
            }
        }

        /// <summary>
        /// Creates the Result child cells, binds children to results data, associates children with
        /// result limit and other base result class information and adds the children cells to this
        /// cell.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            #region results

            // noop results...
            m_resultsReprocessed = new BooleanCell(ISDB, "resultsReprocessed", false, false);
            m_resultsReprocessed.Savable = false;
            m_resultsReprocessed.Touchable = false;
            // AlwaysChanged makes every write count as a change even when the value is the same.
            // This lets reprocessing services fire repeated UI updates.
            m_resultsReprocessed.AlwaysChanged = true;
            AddChild(m_resultsReprocessed);
            #endregion

            #region traces

            ExplicitXWaveform nullWaveform = new ExplicitXWaveform(0, false);
            // Until a result type picks fixed units, the placeholder waveform converts its y units
            // dynamically, starting from volts.
            nullWaveform.InitializeDynamicYUnits(new AmplitudeConverter(), UnitsType.V);

            m_trace = new PulseTraceWaveformCell(
                AnalysisParameters.PowerUnits,
                ISDB,
                "trace",
                nullWaveform,
                MarkerX.Time, m_paramCells.Traces.Trace,
                s_resultInfos[Trace1Index]);
            m_trace.SetXDisplayAttributes(new DisplayAttributes(string.Empty,
                UnitsType.s, MetricPrefix.None, RoundMode.Significant, 3));
            m_trace.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            // Changes to the result type reach the trace through the dependency set up in
            // CreateDependencies.
            m_trace.UpdateFunction = UpdateTrace;
            AddChild(m_trace);

            m_traceResultType = new EnumCell<PulseResultType>(
                ISDB,
                "traceResultType",
                PulseResultType.AvgON,
                PulseResultType.AvgON);
            m_traceResultType.SetDisplayAttributes("Result Name");
            AddChild(m_traceResultType);

            m_zeroBasedTracePulseNumber = new NumericCell(
                ISDB,
                "zeroBasedTracePulseNumber", 0, 0);

            m_zeroBasedTracePulseNumber.IntegerMode = true;
            // The pulse number and update count are runtime view state, so they are left out of
            // saved setups.
            m_zeroBasedTracePulseNumber.Savable = false;
            m_zeroBasedTracePulseNumber.SetDisplayAttributes("Zero Based Trace Pulse Number");
            AddChild(m_zeroBasedTracePulseNumber);

            m_traceUpdateCount = new NumericCell(
                ISDB,
                "traceUpdateCount", 0, 0);
            m_traceUpdateCount.IntegerMode = true;
            m_traceUpdateCount.Savable = false;
            AddChild(m_traceUpdateCount);

            #endregion
        }

        /// <summary>
        /// Ties our tracing to the trace type cell.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            m_trace.MakeDependentOn(m_paramCells.ResultType);
            // Called directly so the trace units match the result type already set, without
            // waiting for a change.
            UpdateMyTrace();
        }


        private void UpdateTrace(Cell _cell)
        {
            // Other update causes, such as new data, leave the units as they are.
            if (ISDB.ParameterChangeReasonIncludes(m_paramCells.ResultType, ChangeReason.ValueChanged))
            {
                UpdateMyTrace();
            }
        }

        private void UpdateMyTrace()
        {
            PulseResultType resultType = m_paramCells.ResultType.Value;
            switch (resultType)
            {
                // Frequency-type results show no fixed unit symbol. The numeric formatting comes
                // from the matching train Max result.
                case (PulseResultType.RMSFreqErr):
                case (PulseResultType.PkFreqErr):
                case (PulseResultType.FreqDev):
                    SetPhaseFreqUnits(UnitsType.Hz, resultType);
                    break;
                case (PulseResultType.RMSPhaseErr):
                case (PulseResultType.PkPhaseErr):
                case (PulseResultType.PhaseDev):
                    SetPhaseFreqUnits(UnitsType.deg, resultType);
                    break;
                case (PulseResultType.IPRSidelobeAmplitude):
                case (PulseResultType.IPRSidelobeOffsetTime):
                    // PMDev is formatted using the FMDev result's display attributes, not its own.
                    SetPhaseFreqUnits(UnitsType.dB, resultType);
                    break;
                default:
                    // Result types not listed here go back to the power units that follow the
                    // analysis setting.
                    m_trace.SetDynamicUnits();
                    break;
            }
        }

        private void SetPhaseFreqUnits(UnitsType yUnits, PulseResultType resultType)
        {
            // The switch to fixed units is made first, so the display attributes below are applied
            // to the fixed waveform.
            m_trace.SetNonDynamicUnits(yUnits);
            ScalarResultCell result  = 
                Measurement.Results.TrainResults.GetResult(resultType, StatisticsType.Max)
                as ScalarResultCell;
            // If the train result is not a ScalarResultCell, the existing y display attributes
            // stay unchanged.
            if (result != null)
            {
                m_trace.SetYDisplayAttributes(result.GetDisplayAttributes());
            }
        }

        /// <summary>
        /// Sets the Y units.  This method is exposed in the IPulseTraceResults
        /// so that the PowerWaveformPanel can effectively display correct units
        /// </summary>
        public void SetTraceYNumericDisplayAttributes(UnitsType units, MetricPrefix prefix, RoundMode mode, int digits)
        {
            m_trace.SetYNumericDisplayAttributes(units, prefix, mode, digits);
        }
        #endregion
    }
}
