/*
 * Holds the parameter cells behind a pulse statistics analysis and exposes them through
 * IStatisticsParameters. The plot type cell (Trend, FFT, TimeTrend, Histogram) picks one of four
 * horizontal cell groups, and together with the measurement's result type picks one of four
 * vertical groups. The horizontal and vertical interface properties resolve that choice on every
 * call, so the same property can return different cells after the plot type changes.
 * CreateChildren builds the cells, CreateDependencies wires their update chains and registers the
 * settings-change parameters, and the ResultCells setter passes the result traces to all four
 * vertical groups. The FFT and histogram indicator X cells clamp each proposed value to the
 * trace's X range, or to the visible horizontal window.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
  /// <summary>
  /// ResetToDefaults provides the IDefaultable behaviour. The interface members forward either to
  /// fixed cells or to the groups picked by StatisticsVerticalCells and StatisticsHorizontalCells.
  /// </summary>
  public class StatisticsParameterCells : ParameterCellsBase, IStatisticsParameters, IDefaultable
    {
        #region Data Members
        /// <summary>
        /// Source of the shared ResultType cell, the time span for the time-trend axis and the
        /// vertical scaling for non-power results. When it is null, Initialize skips base
        /// initialization.
        /// </summary>
        private PulseMeasurement m_measurement;


        //Instrument Settings
        private NumericCell m_referenceLevel = null;        //[dbm]
        /// <summary>
        /// Neither this field nor m_referenceLevel is created here. CreateChildren takes both from
        /// AnalysisParameters using an as-cast, so a cell of a different concrete type leaves the
        /// field null.
        /// </summary>
        private EnumCell<AnalysisPowerUnits> m_powerUnits = null;

        //Graph Options
        private StatisticsTracesCells m_traceCells;
        private GraphCells m_graphCells;

        //Trace Options
        private TraceParametersCollection m_traceParameters;

        //Horizontal Options
        private PulseHorizontalCells m_trendHorizontalCells;
        /// <summary>
        /// There is one horizontal group per plot type, each with its own axis range and units;
        /// StatisticsHorizontalCells returns the group matching m_plotType.
        /// </summary>
        private PulseHorizontalCells m_fftHorizontalCells;
        private PulseHorizontalCells m_timeTrendHorizontalCells;
        /// <summary>
        /// Starts with a 0 to 0 range; SetHorizontalFullScale sets the full scale of whichever
        /// group the current plot type selects.
        /// </summary>
        private PulseHorizontalCells m_histogramHorizontalCells;

        /// <summary>
        /// Trend and TimeTrend plots use the power group for AvgON, PkPower and AvgTx, and the
        /// non-power group for every other result type.
        /// </summary>
        private PulsePowerVerticalCells m_powerVerticalCells;
        private PulseNonPowerVerticalCells m_nonPowerVerticalCells;
        private StatisticsFftVerticalCells m_fftVerticalCells;
        /// <summary>
        /// FFT and Histogram plots use their own vertical groups whatever the result type.
        /// </summary>
        private StatisticsHistogramVerticalCells m_histogramVerticalCells;

        //Other
        private EnumCell<PulseStatisticsPlotType> m_plotType = null; //Trend, Fft, TimeTrend, Histogram

        //FFT graph indicator
        NumericCell m_fftPlotIndicatorXVal = null;
        
        //Histogram graph indicator
        NumericCell m_manualHistogramBins = null;
        /// <summary>
        /// Holds the bin count currently in use. When m_manualHistogramBins is in auto, its value
        /// is copied into it, and it is never saved.
        /// </summary>
        NumericCell m_curHistogramBins = null;
        /// <summary>
        /// Mirrors m_manualHistogramBins.Auto through UpdateTrackAutoHistogramBinsCell.
        /// </summary>
        BooleanCell m_trackAutoHistogramBins = null;
        EnumCell<PulseStatisticsHistogramVerticalType> m_histogramVertUnit = null;
        NumericCell m_histogramPlotIndicatorXVal = null;
        /// <summary>
        /// Selects the result type that the histogram indicator refers to; it is savable and
        /// defaults to AvgON.
        /// </summary>
        EnumCell<PulseResultType> m_histogramPlotIndicatorXValResultType = null;

        //Results
        StatisticsResultCells m_resultCells = null;
        #endregion


        #region Constructor

        /// <summary> Constructs an instances of <see cref="StatisticsParameterCells"/> class.</summary>
        /// <param name="db">The pulse measurement instrument state database.</param>
        /// <param name="name">The parameter name.</param>
        /// <param name="analysis">The instance of the analysis in which this is contained.</param>
        /// <param name="measurement">The pulse measurement.</param>
        internal StatisticsParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, PulseMeasurement measurement)
          : base(db, name, analysis)
        {
            // The measurement must be stored before Initialize runs: the guard there checks it,
            // and CreateChildren reads its TimeSpan.
            m_measurement = measurement;
            Initialize();
        }

        #endregion

        #region IStatisticsParameters Members

        /// <summary>
        /// Forwards fixed child cells that CreateChildren creates, so these members return null
        /// until children exist.
        /// </summary>
        public IStatisticsTraces Traces
        {
            get { return m_traceCells; }
        }

        public IGraphParameters Graph
        {
            get { return m_graphCells; }
        }

        public ITraceParametersCollection GenericTraces
        {
            get { return m_traceParameters; }
        }

        public INumericParameter HorizontalScale
        {
            // The horizontal members resolve through StatisticsHorizontalCells at call time, so
            // they follow the current plot type. They throw a NullReferenceException if the plot
            // type is outside the four handled cases, because that selector then returns null.
            get { return StatisticsHorizontalCells.ScaleCell; }
        }

        public INumericParameter HorizontalOffset
        {
            get { return StatisticsHorizontalCells.OffsetCell; }
        }

        public IBooleanParameter HorizontalAutoScale
        {
            get { return StatisticsHorizontalCells.ResetScaleCell; }
        }

        public IBooleanParameter HorizontalResetScale
        {
            get { return StatisticsHorizontalCells.ResetScaleCell; }
        }

        public IAxisWindow HorizontalAxisWindow
        {
            get { return StatisticsHorizontalCells.HorizontalAxisWindow; }
        }

        /// <summary>Gets the reference level value.</summary>
        /// <remarks>The reference level is applicable only when the Power Units parameter is set to <see
        /// cref="AnalysisPowerUnits.DbmRefLevel" />. The trace data is scaled such that the 0 dB level corresponds to
        /// the measurement reference level.</remarks>
        public INumericParameter ReferenceLevel
        {
            get { return m_referenceLevel; }
        }

        /// <summary>Gets the power-units parameter value.</summary>
        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            get { return m_powerUnits; }
        }

        /// <summary>Gets the graph vertical axis auto-scale parameter.</summary>
        /// <remarks>If true, the analysis will automatically adjust the offset and scale of
        /// the axis to the traces realized.</remarks>
        public IBooleanParameter VerticalAutoScale
        {
            // The vertical members resolve through StatisticsVerticalCells at call time. For a
            // Trend plot with PkPower they reach the power group, and with any non-power result
            // they reach the non-power group.
            get { return StatisticsVerticalCells.AutoScaleCell; }
        }

        public IBooleanParameter VerticalResetScale
        {
            get { return StatisticsVerticalCells.ResetScaleCell; }
        }

        /// <summary>Gets the top-of-graph parameter.</summary>
        /// <remarks>The interpretation of the value depends on the vertical scaling offset mode parameter.</remarks>
        public INumericParameter TopOfGraph
        {
            get { return StatisticsVerticalCells.TopOfGraphCell; }
        }

        /// <summary>Gets the bottom of graph parameter.</summary>
        /// <remarks>The interpretation of the value depends on the vertical scaling offset mode parameter.</remarks>
        public INumericParameter BottomOfGraph
        {
            get { return StatisticsVerticalCells.BottomOfGraphCell; }
        }

        /// <summary>
        /// The name is kept as it stands; it forwards the selected vertical group's dBperDivCell.
        /// </summary>
        public INumericParameter dBPerDiv
        {
            get { return StatisticsVerticalCells.dBperDivCell; }
        }

        /// <summary>Gets the mid-graph parameter.</summary>
        /// <remarks>The interpretation of the value depends on the vertical scaling offset mode parameter.</remarks>
        public INumericParameter MidGraph
        {
            get { return StatisticsVerticalCells.OffsetCell; }
        }

        /// <summary>Gets the vertical scale parameter.</summary>
        /// <remarks>The interpretation of the value depends on the vertical scaling offset mode parameter.</remarks>
        public INumericParameter VerticalScale
        {
            get { return StatisticsVerticalCells.ScaleCell; }
        }

        /// <summary>Gets the vertical axis window parameter.</summary>
        /// <remarks>The vertical axis window parameter defines a range within which the offset and scale parameters are
        /// constrained.</remarks>
        public IAxisWindow VerticalAxisWindow
        {
            get { return StatisticsVerticalCells.VerticalAxisWindow; }
        }

        /// <summary>Gets the vertical scaling offset mode parameter.</summary>
        /// <remarks>The value indicates which point of the vertical scale is anchored at the point specified by the
        /// offset parameter.</remarks>
        public OffsetMode VerticalScalingOffsetMode
        {
            get
            {
                // The implicit transaction keeps the plot type and the result type read together
                // inside one transaction.
                using (ITransaction t = ISDB.BeginImplicitTransaction())
                {
                    // Histogram plots are always anchored at the beginning, whatever the result
                    // type.
                    if (m_plotType.Value == PulseStatisticsPlotType.Histogram)
                        return OffsetMode.Beginning;

                    // Power result types use the offset mode held by the power vertical cells. All
                    // other result types use Beginning, which matches ChangeVerticalScaling
                    // forcing Beginning on the non-power cells.
                    switch (m_measurement.Parameters.ResultType.Value)
                    {
                        case PulseResultType.AvgON:
                        case PulseResultType.PkPower:
                        case PulseResultType.AvgTx:
                            return m_powerVerticalCells.OffsetMode;
                        default:
                            return OffsetMode.Beginning;
                    }
                }
            }
        }

        public INumericParameter VerticalOffset
        {
            get
            {
                INumericParameter ret = null;
                // Maps the anchor to the matching cell. For example, Mid gives MidGraph, which is
                // the selected vertical group's OffsetCell. A mode outside the three cases leaves
                // ret null.
                switch (VerticalScalingOffsetMode)
                {
                    case OffsetMode.Beginning: ret = BottomOfGraph; break;
                    case OffsetMode.End: ret = TopOfGraph; break;
                    case OffsetMode.Mid: ret = MidGraph; break;
                }
                return ret;
            }
        }

        /// <summary>Gets the plot-type parameter.</summary>
        /// <remarks>Defines the data plot that is displayed in the analysis.</remarks>
        public IEnumParameter<PulseStatisticsPlotType> PlotType
        {
            get { return m_plotType; }
        }

        /// <summary>Gets the result-type parameter.</summary>
        public IEnumParameter<PulseResultType> ResultType
        {
            // Returns the measurement's own cell rather than a copy held here, so changes are
            // shared with the measurement and trigger UpdateNonPowerVerticalCells through the
            // dependency set in CreateDependencies.
            get { return m_measurement.Parameters.ResultType; }
        }

        /// <summary>Gets the FFT graph indicator X value parameter.</summary>
        public INumericParameter FftPlotIndicatorXVal
        {
            get { return m_fftPlotIndicatorXVal; }
        }

        /// <summary>Gets the histogram graph indicator X value parameter.</summary>
        public INumericParameter HistogramPlotIndicatorXVal
        {
            get { return m_histogramPlotIndicatorXVal; }
        }

        /// <summary>Gets the result-type parameter.</summary>
        public IEnumParameter<PulseResultType> HistogramPlotIndicatorXValResultType
        {
            get { return m_histogramPlotIndicatorXValResultType; }
        }

        /// <summary>Gets the Histogram trace number of bins parameter.</summary>
        public INumericParameter ManualHistogramBins
        {
            get { return m_manualHistogramBins; }
        }

        /// <summary>Gets the Histogram trace number of bins parameter.</summary>
        public INumericParameter CurHistogramBins
        {
            get { return m_curHistogramBins; }
        }

        public IEnumParameter<PulseStatisticsHistogramVerticalType> HistogramVertUnit
        {
            get { return m_histogramVertUnit; }
        }

        /// <summary>Gets or sets the statistics result cells; setting it hands the result traces to the vertical cells.</summary>
        public StatisticsResultCells ResultCells
        {
            get { return m_resultCells; }
            // The value is dereferenced at once, so assigning null throws a
            // NullReferenceException.
            set
            {
                m_resultCells = value;
                // The order is fixed: main trace, FFT, time trend, histogram. One array instance
                // is shared by all four vertical groups.
                IWaveformResult[] results = new IWaveformResult[]
                {
                    value.Trace,
                    value.TraceFft,
                    value.TraceTimeTrend,
                    value.TraceHistogram
                };
                m_powerVerticalCells.Results = results;
                m_nonPowerVerticalCells.Results = results;
                m_fftVerticalCells.Results = results;
                m_histogramVerticalCells.Results = results;
            }
        }

        #endregion

        #region Initialization/Resetting

        protected override void Initialize()
        {
            // With no measurement, base initialization is skipped; the child cells are then not
            // created here, and the properties keep their null fields.
            if (m_measurement != null)
                base.Initialize();
        }

        public override void CreateChildren()
        {
            // Base children are created first; the next two lines read cells from
            // AnalysisParameters.
            base.CreateChildren();
            m_referenceLevel = AnalysisParameters.RFReferenceLevel as NumericCell;
            m_powerUnits = AnalysisParameters.PowerUnits as EnumCell<AnalysisPowerUnits>;

            //Graph Options
            m_traceCells = new StatisticsTracesCells(ISDB, "traceParams");
            AddChild(m_traceCells);
            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);

            //Trace Options
            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            // Built over m_traceCells.Traces, so m_traceCells must be created first.
            AddChild(m_traceParameters);

            // The trend axis indexes pulses from 1 to MaxNumberPulses in integer mode with no
            // units.
            m_trendHorizontalCells = new PulseHorizontalCells(ISDB, "horizParams", 1m, PulseParameterCells.MaxNumberPulses, UnitsType.None, 0);
            m_trendHorizontalCells.IntegerMode = true;
            m_trendHorizontalCells.SetNumericDisplayAttributes(UnitsType.None, MetricPrefix.None, RoundMode.Fixed, 0);
            AddChild(m_trendHorizontalCells);
            // The FFT axis runs from 1 Hz to 120e6 Hz.
            m_fftHorizontalCells = new PulseHorizontalCells(ISDB, "fftHorizParams", 1, 120 * 1e6m, UnitsType.Hz, 3);
            m_fftHorizontalCells.SetNumericDisplayAttributes(UnitsType.Hz, MetricPrefix.m, RoundMode.Decimal, 3);
            AddChild(m_fftHorizontalCells);
            // The time-trend axis spans the measurement's time span, with its double bounds cast
            // to decimal; this needs m_measurement to be non-null.
            m_timeTrendHorizontalCells = new PulseHorizontalCells(ISDB, "timeTrendHorizParams", (decimal)m_measurement.TimeSpan.Start, (decimal)m_measurement.TimeSpan.End, UnitsType.s, 9);
            m_timeTrendHorizontalCells.SetNumericDisplayAttributes(UnitsType.s, MetricPrefix.m, RoundMode.Significant, 3);
            AddChild(m_timeTrendHorizontalCells);
            m_histogramHorizontalCells = new PulseHorizontalCells(ISDB, "histogramHorizParams", 0m, 0m, UnitsType.None, 12);
            m_histogramHorizontalCells.SetNumericDisplayAttributes(UnitsType.None, MetricPrefix.m, RoundMode.Significant, 3);
            AddChild(m_histogramHorizontalCells);

            // The power vertical cells are keyed by the analysis ID.
            m_powerVerticalCells = new PulsePowerVerticalCells(ISDB, "vertParams", Analysis.ID);
            AddChild(m_powerVerticalCells);
            m_nonPowerVerticalCells = new PulseNonPowerVerticalCells(ISDB, "nonPwrVertParams", 0m, 0m, 0m, 0m, UnitsType.None, 12);
            // Re-applies the non-power scaling when the result type's default changes; see
            // UpdateNonPowerVerticalCells.
            m_nonPowerVerticalCells.UpdateFunction = new Cell.CellUpdateFunction(UpdateNonPowerVerticalCells);
            AddChild(m_nonPowerVerticalCells);
            m_fftVerticalCells = new StatisticsFftVerticalCells(ISDB, "fftVertParams");
            AddChild(m_fftVerticalCells);
            // The histogram vertical axis starts from a 0 to 10 range. Its units follow
            // m_histogramVertUnit through UpdateHistogramVerticalCells.
            m_histogramVerticalCells = new StatisticsHistogramVerticalCells(ISDB, "histogramVertParams", 0m, 10m, 4);
            m_histogramVerticalCells.UpdateFunction = new Cell.CellUpdateFunction(UpdateHistogramVerticalCells);
            AddChild(m_histogramVerticalCells);

            // Defaults to Trend, which selects m_trendHorizontalCells and, for a power result,
            // m_powerVerticalCells.
            m_plotType = new EnumCell<PulseStatisticsPlotType>(ISDB, "plotType", PulseStatisticsPlotType.Trend, PulseStatisticsPlotType.Trend);
            m_plotType.SetDisplayAttributes("Plot Type");
            AddChild(m_plotType);


            m_fftPlotIndicatorXVal = new NumericCell(ISDB, "fftPlotIndicatorXVal", 0, 0);
            m_fftPlotIndicatorXVal.SetNumericDisplayAttributes(UnitsType.Hz, MetricPrefix.m, RoundMode.Decimal, 4);
            // Each proposed value passes through FftPlotIndicatorXVal_ProposedNewValue, which
            // returns the clamped value that is kept.
            m_fftPlotIndicatorXVal.ProposedNewValue += new NumericCell.ValidateNewValue(FftPlotIndicatorXVal_ProposedNewValue);
            AddChild(m_fftPlotIndicatorXVal);

            m_histogramPlotIndicatorXVal = new NumericCell(ISDB, "histogramPlotIndicatorXVal", 0, 0);
            m_histogramPlotIndicatorXVal.SetNumericDisplayAttributes(UnitsType.None, MetricPrefix.m, RoundMode.Decimal, 4);
            // Clamped by HistogramPlotIndicatorXVal_ProposedNewValue, which also snaps values near
            // zero to 0.
            m_histogramPlotIndicatorXVal.ProposedNewValue += HistogramPlotIndicatorXVal_ProposedNewValue;
            AddChild(m_histogramPlotIndicatorXVal);

            m_histogramPlotIndicatorXValResultType = new EnumCell<PulseResultType>(ISDB, "histogramPlotIndicatorXValResultType", PulseResultType.AvgON, PulseResultType.AvgON);
            m_histogramPlotIndicatorXValResultType.Savable = true;
            AddChild(m_histogramPlotIndicatorXValResultType);

            // Defaults to 10 bins, limited to between 5 and MaxNumberPulses.
            m_manualHistogramBins = new NumericCell(ISDB, "manualHistogramBins", 10m, 10m);
            m_manualHistogramBins.InitRange(5m, PulseParameterCells.MaxNumberPulses);
            m_manualHistogramBins.SetDisplayAttributes("Number of bins");
            m_manualHistogramBins.Savable = true;
            // Coarse steps are a fixed 1; fine steps use the 1-2-5 policy.
            m_manualHistogramBins.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
            m_manualHistogramBins.InitIncrementSize(IncrementPolicySet.Coarse, 1);
            m_manualHistogramBins.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr125);
            m_manualHistogramBins.InitializeAuto(true, true);

            m_manualHistogramBins.IntegerMode = true;
            m_manualHistogramBins.MakeDependentOn(m_manualHistogramBins);
            // The lambda reads m_curHistogramBins through the field, so that cell only has to
            // exist when the update runs, not when the lambda is made. It acts on a Change6 of
            // this cell or a default change of the current-bins cell. In auto, it drops this cell
            // from the settings-change list and copies the current count, so with 23 bins in use
            // the cell becomes 23 without counting as a settings change. In manual, it registers
            // the cell again, so user edits do count.
            m_manualHistogramBins.UpdateFunction = (Cell cell) =>
            {
                if (ISDB.CellChangeReasonIncludes(m_manualHistogramBins, ChangeReason.Change6) ||
                    ISDB.CellChangeReasonIncludes(m_curHistogramBins, ChangeReason.DefaultChanged))
                {
                    if (m_manualHistogramBins.Auto)
                    {
                        RemoveParameterForSettingsChange(m_manualHistogramBins);
                        m_manualHistogramBins.InternalSetValue(m_curHistogramBins.Value);
                    }
                    else
                        AddParameterForSettingsChange(m_manualHistogramBins);
                }
            };

            AddChild(m_manualHistogramBins);

            m_curHistogramBins = new NumericCell(ISDB,
                "curHistogramBins", 10m, 10m);
            m_curHistogramBins.SetDisplayAttributes("Current number of bins");
            // Not savable, because it only reports the count in use at run time.
            m_curHistogramBins.Savable = false;
            m_curHistogramBins.IntegerMode = true;
            AddChild(m_curHistogramBins);

            m_trackAutoHistogramBins = new BooleanCell(ISDB, "trackAutoHistogramBins", true, true);
            // Keeps the tracking flag in step with the manual-bins Auto state.
            m_trackAutoHistogramBins.UpdateFunction = UpdateTrackAutoHistogramBinsCell;
            AddChild(m_trackAutoHistogramBins);

            // Defaults to Count, which UpdateHistogramVerticalCells maps to unitless display.
            m_histogramVertUnit = new EnumCell<PulseStatisticsHistogramVerticalType>(ISDB, "histogramVertUnit", PulseStatisticsHistogramVerticalType.Count, PulseStatisticsHistogramVerticalType.Count);
            m_histogramVertUnit.SetDisplayAttributes("Vertical unit");
            m_histogramVertUnit.Savable = true;
            AddChild(m_histogramVertUnit);
        }

        public override void CreateDependencies()
        {
            // Base dependencies are wired first; the vertical and histogram chains follow.
            base.CreateDependencies();

            //Vertical dependencies:
            m_nonPowerVerticalCells.MakeDependentOn(m_measurement.Parameters.ResultType);

            // Lets a change of vertical unit reach UpdateHistogramVerticalCells.
            m_histogramVerticalCells.MakeDependentOn(m_histogramVertUnit);

            // Together with the next line this forms the chain from current bins to manual bins to
            // the tracking flag: a new current count can reach the manual cell in auto, and the
            // flag then follows the Auto state.
            m_trackAutoHistogramBins.MakeDependentOn(m_manualHistogramBins);
            m_manualHistogramBins.MakeDependentOn(m_curHistogramBins);

            // Applies the non-power scaling for the starting result type, because the update
            // function only reacts to later default changes.
            ChangeVerticalScaling(m_measurement.Parameters.ResultType.Value);

            // Gives the trace cells the plot type cell, so they can follow the selected plot.
            m_traceCells.PlotTypeCell = m_plotType;

            // All four vertical groups share the same trace parameter collection.
            m_powerVerticalCells.ResultParameters = m_traceParameters.Traces;
            m_nonPowerVerticalCells.ResultParameters = m_traceParameters.Traces;
            m_fftVerticalCells.ResultParameters = m_traceParameters.Traces;
            m_histogramVerticalCells.ResultParameters = m_traceParameters.Traces;

            // Changes to these parameters are registered as settings changes. The pulse number
            // cells use the NoAbort variant.
            AddParameterForSettingsChange(PlotType);
            AddParameterForSettingsChange(HistogramVertUnit);
            AddParameterForSettingsChange(ManualHistogramBins);
            AddParameterForSettingsChange(m_trackAutoHistogramBins);
            AddParameterForSettingsChange(m_measurement.Parameters.ResultType);
            AddParameterForSettingsChangeNoAbort(m_measurement.Parameters.PulseNumber);
            AddParameterForSettingsChangeNoAbort(m_measurement.Parameters.ZeroBasedPulseNumber);
            AddParameterForSettingsChange(AnalysisParameters.PowerUnits);
        }

        public override void ResetToDefaults()
        {
            // The base reset runs first; the extra resets below run in one implicit transaction.
            base.ResetToDefaults();
            using (ISDB.BeginImplicitTransaction())
            {
                // Constraint resolution is suspended while several related cells are set in a row.
                ISDB.SuspendConstraintResolution = true;
                // Sets reset-scale on the non-power vertical group and on the FFT, time-trend and
                // histogram horizontal groups; the trend horizontal group and the other vertical
                // groups are not set here.
                m_nonPowerVerticalCells.ResetScaleCell.Value = true;
                m_fftHorizontalCells.ResetScaleCell.Value = true;
                m_timeTrendHorizontalCells.ResetScaleCell.Value = true;
                m_histogramHorizontalCells.ResetScaleCell.Value = true;

                // InternalSetValue restores the default bin count directly.
                m_manualHistogramBins.InternalSetValue(m_manualHistogramBins.DefaultValue);
                // Also returns the measurement parameters to their default values.
                m_measurement.Parameters.MakeDefaultCurrent();
            }
        }

        // ------------------------------------------------------------------------------
        private void UpdateNonPowerVerticalCells(Cell _cell)
        {
            // Acts only when the result type's change reason includes DefaultChanged; other
            // changes leave the non-power scaling as it is.
            if (ISDB.ParameterChangeReasonIncludes(m_measurement.Parameters.ResultType, ChangeReason.DefaultChanged))
                ChangeVerticalScaling(m_measurement.Parameters.ResultType.Value);
        }

        // ------------------------------------------------------------------------------
        private void UpdateHistogramVerticalCells(Cell _cell)
        {
            // Count maps to no units and Percent to percent. Any other value keeps the None set
            // first.
            if (ISDB.ParameterChangeReasonIncludes(m_histogramVertUnit, ChangeReason.DefaultChanged))
            {
                UnitsType unitType = UnitsType.None;
                switch (m_histogramVertUnit.Value)
                {
                    case PulseStatisticsHistogramVerticalType.Count:
                        unitType = UnitsType.None;
                        break;
                    case PulseStatisticsHistogramVerticalType.Percent:
                        unitType = UnitsType.Percent;
                        break;
                    default:
                         break;
                }

                // Only the unit varies; prefix, rounding and the 4 digits are fixed.
                m_histogramVerticalCells.SetNumericDisplayAttributes(unitType, MetricPrefix.m, RoundMode.Decimal, 4);
            }            
        }

        // ------------------------------------------------------------------------------
        private void UpdateTrackAutoHistogramBinsCell(Cell _cell)
        {
            // track auto bins when nubmer of bins paramerter is auto
            if (ISDB.CellChangeReasonIncludes(m_manualHistogramBins, ChangeReason.Change6))
                m_trackAutoHistogramBins.Value = m_manualHistogramBins.Auto;            
        }

        // ------------------------------------------------------------------------------
        private decimal ConstraintInputToTraceLimit(decimal newVal, IWaveformResult trace)
        {
            // If array is not valid, default to 0
            if (trace.Status != ResultStatus.ValidComplete)
                return 0m;

            // The trace's current X extent is the clamping range.
            double xmin, xmax;
            trace.GetXRange(out xmin, out xmax);

            // Clamps to that range. For example, with xmin 0 and xmax 5e6, a proposal of 7e6
            // becomes 5e6 and a proposal of -3 becomes 0.
            if (newVal > (decimal)xmax)
                return (decimal)xmax;
            else if (newVal < (decimal)xmin)
                return (decimal)xmin;
            else
                return newVal;
        }

        // ------------------------------------------------------------------------------
        private decimal ConstraintInputToHorizontalLimit(decimal newVal)
        {
            // The window comes from the horizontal group that the current plot type selects.
            decimal aHorizontalOffset = RSAMath.SafeConvert(StatisticsHorizontalCells.OffsetCell.Value);
            decimal aHorizontalScale = RSAMath.SafeConvert(StatisticsHorizontalCells.ScaleCell.Value);

            // The visible window is [offset, offset + scale]. For example, offset 100 and scale 50
            // clamp a proposal of 200 down to 150.
            decimal hMax = aHorizontalOffset + aHorizontalScale;
            decimal hMin = aHorizontalOffset;

            if (newVal > hMax)
                return hMax;
            else if (newVal < hMin)
                return hMin;
            else
                return newVal;
        }

        // returns the new value for the FFT indicator in the X axis
        protected decimal FftPlotIndicatorXVal_ProposedNewValue(NumericCell c, decimal newVal)
        {
            // A complete FFT trace bounds the indicator by its X range; otherwise the visible
            // horizontal window does. ResultCells must be assigned before any value is proposed,
            // or this throws a NullReferenceException.
            if (ResultCells.TraceFft.Status == ResultStatus.ValidComplete)
                newVal = ConstraintInputToTraceLimit(newVal, ResultCells.TraceFft);
            else
                newVal = ConstraintInputToHorizontalLimit(newVal);

            return newVal;
        }
        
        // returns the new value for the Histogram indicator in the X axis
        protected decimal HistogramPlotIndicatorXVal_ProposedNewValue(NumericCell c, decimal newVal)
        {
            // The histogram indicator follows the same rule as the FFT one, but uses the histogram
            // trace.
            if (ResultCells.TraceHistogram.Status == ResultStatus.ValidComplete)
                newVal = ConstraintInputToTraceLimit(newVal, ResultCells.TraceHistogram);
            else
                newVal = ConstraintInputToHorizontalLimit(newVal);

            // values this close to zero default to 0, so that no dot gets plotted at the left horizontal axis (for pseudo-log scaling)
            if (Math.Abs(newVal) < 1E-21m)
                newVal = 0;

            return newVal;
        }

        // ------------------------------------------------------------------------------
        public void SetHorizontalFullScale(double start, double range, bool setRange)
        {
            // The doubles are converted with SafeConvert, and only the group selected by the
            // current plot type is updated.
            StatisticsHorizontalCells.SetFullScale(RSAMath.SafeConvert(start), RSAMath.SafeConvert(range), setRange);
        }
                
        // ------------------------------------------------------------------------------
        public void SetHorizontalNumericDisplayAttributes(UnitsType unit, MetricPrefix prefix, RoundMode mode, int digits)
        {
            // For the offset cell, regular unit is also allowed.  For scale cell, log unit is not allowed.
            if (UnitsTypeHelper.IsLogaramithic(unit))
            {
                StatisticsHorizontalCells.ScaleCell.SetNumericDisplayAttributes(UnitsType.None, prefix, mode, digits);
                StatisticsHorizontalCells.OffsetCell.SetNumericDisplayAttributes(unit, prefix, mode, digits);
            }
            else
            {
                // Non-logarithmic units apply the same attributes to the whole group.
                StatisticsHorizontalCells.SetNumericDisplayAttributes(unit, prefix, mode, digits);
            }

            // Set the unit of the histogram indicator cell.
            m_histogramPlotIndicatorXVal.SetUnits(unit);
        }
        #endregion

        #region Private Helper Methods

        private IVerticalCells StatisticsVerticalCells
        {
            get
            {
                // For Trend and TimeTrend the result type decides between the power and non-power
                // groups; FFT and Histogram have fixed groups. Any other plot type returns null,
                // which makes the vertical forwarding properties throw.
                switch (m_plotType.Value)
                {
                    case PulseStatisticsPlotType.Trend:
                    case PulseStatisticsPlotType.TimeTrend:
                        switch (m_measurement.Parameters.ResultType.Value)
                        {
                            case PulseResultType.AvgON:
                            case PulseResultType.PkPower:
                            case PulseResultType.AvgTx:
                                return m_powerVerticalCells;
                            default:
                                return m_nonPowerVerticalCells;
                        }
                    case PulseStatisticsPlotType.FFT:
                        return m_fftVerticalCells;
                    case PulseStatisticsPlotType.Histogram:
                        return m_histogramVerticalCells;
                    default:
                        return null;
                }                
            }
        }

        // ------------------------------------------------------------------------------
        private PulseHorizontalCells StatisticsHorizontalCells
        {
            get
            {
                // Maps each plot type to its own horizontal group; any other value returns null.
                switch (m_plotType.Value)
                {
                    case PulseStatisticsPlotType.Trend:
                        return m_trendHorizontalCells;
                    case PulseStatisticsPlotType.FFT:
                        return m_fftHorizontalCells;
                    case PulseStatisticsPlotType.TimeTrend:
                        return m_timeTrendHorizontalCells; 
                    case PulseStatisticsPlotType.Histogram:
                        return m_histogramHorizontalCells;
                    default:
                        return null;
                }                
            }
        }

        // ------------------------------------------------------------------------------
        private void ChangeVerticalScaling(PulseResultType resultType)
        {
            decimal min, max, offset, scale;
            MetricPrefix prefix;
            UnitsType unit;
            RoundMode mode;
            int digits;
            OffsetMode verticalScalingOffsetMode;

            // The measurement supplies the range, offset, scale and display format for the given
            // result type.
            m_measurement.Parameters.GetVerticalScaling(resultType, out min, out max, out offset, out scale, out prefix, out unit, out mode, out digits, out verticalScalingOffsetMode);

            // The non-power cells are always anchored at Beginning, which matches what
            // VerticalScalingOffsetMode reports for non-power results.
            m_nonPowerVerticalCells.Mode = OffsetMode.Beginning;
            // Ranges are set before the display attributes. For a unitless result, min, max,
            // offset and scale come directly from GetVerticalScaling.
            m_nonPowerVerticalCells.SetRanges(min, max, offset, scale);
            m_nonPowerVerticalCells.SetNumericDisplayAttributes(unit, prefix, mode, digits);
            
        }
        #endregion        
    }
}
