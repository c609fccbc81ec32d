using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// This implementation represents the parameter cells for the Time Overview Analysis Task.
    /// </summary>
    public class TimeOverviewParameterCells : ParameterCellsBase, ITimeOverviewParameters
    {
        /// <summary>
        /// Each cell field below is created in CreateChildren, so every property that reads one
        /// returns null until that has run.
        /// </summary>
        private TimeOverviewTracesCells m_traceCells;
        private GraphCells m_graphCells;
        private TraceParametersCollection m_traceParameters;
        private PowerVerticalCells m_vertCells;
        private HorizontalScaleCells m_hScaleCells;

        private NumericCell m_acquisitionStart;
        private NumericCell m_acquisitionLength;

        private EnumCell<OverviewControl> m_overviewControl;

        private BooleanCell m_showTriggerLevel;
        /// <summary>
        /// Unlike the other fields, this one is never created here; it holds only what is assigned
        /// through SourceSettings.
        /// </summary>
        private IRFInputSourceSettings m_irfss;

        private EnumCell<MaxTracePoints> m_maxTracePoints;

        private NumericCell m_decimationFactor;

        #region ITimeOverviewParameters Members

        /// <summary>
        /// Gets the trace cells.
        /// </summary>
        /// <value></value>
        public ITimeOverviewTraces Traces
        {
            get { return m_traceCells; }
        }

        /// <summary>
        /// Gets the graph cells.
        /// </summary>
        /// <value></value>
        public IGraphParameters Graph
        {
            get { return m_graphCells; }
        }

        /// <summary>
        /// Gets the trace parameters.
        /// </summary>
        /// <value>The trace parameters.</value>
        public ITraceParametersCollection GenericTraces
        {
            // Built over the same trace list as Traces, so both properties describe one set of
            // traces.
            get { return m_traceParameters; }
        }

        /// <summary>
        /// Gets the power units.
        /// </summary>
        /// <value>The power units.</value>
        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            // This and the vertical properties below forward to cells owned by the vertical scale
            // group, so they share its state and range rules.
            get { return m_vertCells.AnalysisPowerUnitsCell; }
        }

        /// <summary>
        /// Gets the reference level.
        /// </summary>
        /// <value>The reference level.</value>
        public INumericParameter ReferenceLevel
        {
            get { return m_vertCells.ReferenceLevelCell; }
        }

        /// <summary>
        /// Gets the control.
        /// </summary>
        /// <value>The control.</value>
        public IEnumParameter<OverviewControl> ControlParameter
        {
            get { return m_overviewControl; }
        }

        /// <summary>
        /// Gets the vertical auto scale.
        /// </summary>
        /// <value>The vertical auto scale.</value>
        public IBooleanParameter VerticalAutoScale
        {
            get { return m_vertCells.AutoScaleCell; }
        }

        /// <summary>
        /// Gets a value indicating whether [vertical reset scale].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [vertical reset scale]; otherwise, <c>false</c>.
        /// </value>
        public IBooleanParameter VerticalResetScale
        {
            get { return m_vertCells.ResetScaleCell; }
        }

        /// <summary>
        /// Gets the top of the graph.
        /// </summary>
        /// <value>The top of graph.</value>
        public INumericParameter TopOfGraph
        {
            get { return m_vertCells.TopOfGraphCell; }
        }

        /// <summary>
        /// Gets the bottom of the graph.
        /// </summary>
        /// <value>The bottom of graph.</value>
        public INumericParameter BottomOfGraph
        {
            get { return m_vertCells.BottomOfGraphCell; }
        }

        /// <summary>
        /// Gets the d bper div.
        /// </summary>
        /// <value>The d bper div.</value>
        public INumericParameter dBPerDiv
        {
            get { return m_vertCells.dBperDivCell; }
        }

        /// <summary>
        /// Gets the vertical scale.
        /// </summary>
        /// <value>The vertical scale.</value>
        public INumericParameter VerticalScale
        {
            get { return m_vertCells.ScaleCell; }
        }

        /// <summary>
        /// Gets the vertical axis window.
        /// </summary>
        /// <value>The vertical axis window.</value>
        public IAxisWindow VerticalAxisWindow
        {
            get { return m_vertCells.VerticalAxisWindow; }
        }

        /// <summary>
        /// Gets the acquisition start.
        /// </summary>
        /// <value>The acquisition start.</value>
        public INumericParameter AcquisitionStart
        {
            get { return m_acquisitionStart; }
        }

        /// <summary>
        /// Gets the acquisition length.
        /// </summary>
        /// <value>The acquisition length.</value>
        public INumericParameter AcquisitionLength
        {
            get { return m_acquisitionLength; }
        }

        /// <summary>
        /// Gets the horizontal start.
        /// </summary>
        /// <value>The horizontal start.</value>
        public INumericParameter HorizontalStart
        {
            get { return m_hScaleCells.OffsetCell; }
        }

        /// <summary>
        /// Gets the horizontal scale.
        /// </summary>
        /// <value>The horizontal scale.</value>
        public INumericParameter HorizontalScale
        {
            get { return m_hScaleCells.ScaleCell; }
        }

        /// <summary>
        /// Gets the reset time scale.
        /// </summary>
        /// <value>The reset time scale.</value>
        public IBooleanParameter ResetTimeScale
        {
            get { return m_hScaleCells.ResetScaleCell; }
        }

        /// <summary>
        /// Gets the horizontal axis window.
        /// </summary>
        /// <value>The horizontal axis window.</value>
        public IAxisWindow HorizontalAxisWindow
        {
            get { return m_hScaleCells.HorizontalAxisWindow; }
        }

        /// <summary>
        /// Gets the show trigger level.
        /// </summary>
        /// <value>The show trigger level.</value>
        public IBooleanParameter ShowTriggerLevel
        {
            get { return m_showTriggerLevel; }
        }

        /// <summary>
        /// Gets or sets the source settings.
        /// </summary>
        /// <value>The source settings.</value>
        public IRFInputSourceSettings SourceSettings
        {
            get { return m_irfss; }
            set { m_irfss = value; }
        }

        /// <summary>
        /// Gets the maximum number of trace points.
        /// </summary>
        public IEnumParameter<MaxTracePoints> MaximumTracePoints
        {
            get { return m_maxTracePoints; }
        }

        /// <summary>
        /// Gets the decimation factor.
        /// </summary>
        public IReadOnlyNumericSetting DecimationFactor
        {
            // DecimationFactorParameter returns this same cell, so this view and the writable view
            // always show one value.
            get { return m_decimationFactor; }
        }

        /// <summary>
        /// Sets the result cells.
        /// </summary>
        /// <value>The result cells.</value>
        public TimeOverviewResultCells ResultCells
        {
            // Write-only; the setter reads value.PowerTrace, so assigning null throws. It needs
            // CreateChildren to have run, or the vertical cells are still null.
            set
            {
                // Bind result cells for vertical scale updates
                m_vertCells.Results = new IWaveformResult[] { value.PowerTrace };
            }
        }

        /// <summary>
        /// Gets the decimation factor parameter.
        /// </summary>
        public INumericParameter DecimationFactorParameter
        {
            get { return m_decimationFactor; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeOverviewParameterCells"/> class.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="name">The name.</param>
        /// <param name="analysis">The analysis.</param>
        internal TimeOverviewParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name, analysis)
        { }

        #region ParameterCells overrides

        /// <summary>
        /// Create this Cells's children in the Cells Tree.
        /// </summary>
        public override void CreateChildren()
        {
            // Base children are created first, so the cells added here come after them in the
            // tree.
            base.CreateChildren();

            // Cells
            m_traceCells = new TimeOverviewTracesCells(ISDB, "timeOverviewTraceParams");
            AddChild(m_traceCells);
            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);

            // Must follow creation of the trace cells, because it reads their Traces collection.
            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            AddChild(m_traceParameters);

            // The vertical cells are keyed by the analysis ID, so each analysis keeps its own
            // vertical scale.
            m_vertCells = new PowerVerticalCells(ISDB, Analysis.ID);
            AddChild(m_vertCells);

            m_overviewControl = new EnumCell<OverviewControl>(ISDB, "timeOverviewControlParam", OverviewControl.AnalysisLength, OverviewControl.AnalysisLength);
            AddChild(m_overviewControl);

            // Start and length both default to zero; the horizontal scale is seeded from these
            // defaults below.
            m_acquisitionStart = new NumericCell(ISDB, "acquisitionStart", 0, 0);
            AddChild(m_acquisitionStart);

            m_acquisitionLength = new NumericCell(ISDB, "acquisitionLength", 0, 0);
            AddChild(m_acquisitionLength);

            // Only the horizontal scale is set up before AddChild; its start, length and display
            // attributes are bound first.
            m_hScaleCells = new HorizontalScaleCells(ISDB, "horizScale", 9, UnitsType.s);

            // Binds the horizontal range to the acquisition start and length cells, with their
            // zero defaults as initial values, so these cells must exist before this call.
            m_hScaleCells.InitializeStart(
                m_acquisitionStart,
                m_acquisitionLength,
                m_acquisitionStart.DefaultValueDecimal,
                m_acquisitionLength.DefaultValueDecimal,
                false);
            // Offset and scale are shown in microseconds, rounded to even at 3 digits, for example
            // 12.3456 us shows as 12.346 us.
            m_hScaleCells.OffsetCell.SetDisplayAttributes(new DisplayAttributes("Horizontal Offset", UnitsType.s, MetricPrefix.u, RoundMode.Significant, 3));
            m_hScaleCells.ScaleCell.SetDisplayAttributes(new DisplayAttributes("Horizontal Scale", UnitsType.s, MetricPrefix.u, RoundMode.Significant, 3));
            AddChild(m_hScaleCells);

            // Makes the acquisition length track the original value of the requested acquisition
            // length in the analysis timing, not its adjusted value.
            LinkCell lc = new LinkCell(ISDB, "LinkAcqLengthToRequested",
                m_acquisitionLength,
                AnalysisParameters.AnalysisTiming.AcquisitionLengthRequested,
                LinkCell.TrackWhat.Value);
            AddChild(lc);

            m_showTriggerLevel = new BooleanCell(ISDB, "showTriggerLevel", true, true);
            m_showTriggerLevel.SetDisplayAttributes("Show Trigger Level Line");
            AddChild(m_showTriggerLevel);

            // Max trace points
            m_maxTracePoints = new EnumCell<MaxTracePoints>(ISDB, "maxTracePts", MaxTracePoints.TenK, MaxTracePoints.TenK);
            m_maxTracePoints.SetDisplayAttributes("Max trace points");
            AddChild(m_maxTracePoints);

            // Decimation factor
            m_decimationFactor = new NumericCell(ISDB, "decFactor", 1, 1);
            m_decimationFactor.IntegerMode = true;
            m_decimationFactor.SetDisplayAttributes("Decimation factor");
            AddChild(m_decimationFactor);
        }

        /// <summary>
        /// Create this Cells's dependencies in the dependency tree.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            //setup range dependencies between scale parameters and related cells
            m_vertCells.ResultParameters = m_traceParameters.Traces;

            // Specify parameters that trigger settings change
            AddParameterForSettingsChange(m_maxTracePoints);
            // Detection, processing and processed-trace count of the power trace all count as
            // settings changes. The cast reaches NumberOfProcessedTraces through
            // IProcessedTraceParameters.
            AddParameterForSettingsChange(m_traceCells.PowerTrace.Detection);
            AddParameterForSettingsChange(m_traceCells.PowerTrace.MultiTraceProcessing);
            AddParameterForSettingsChange(m_traceCells.PowerTrace.NumberOfProcessedTraces);
        }

        /// <summary>
        /// Gets the extension of the files containing save-able data.
        /// </summary>
        /// <value>The save trace file extension.</value>
        public override string SaveTraceFileExtension
        {
            // Save and recall share one extension, so a saved trace file can be recalled here.
            get { return TimeOverviewTracesCells.TraceFileExtension; }
        }

        /// <summary>
        /// Gets the extension of the files containing recall-able data.
        /// </summary>
        /// <value>The recall trace file extension.</value>
        public override string RecallTraceFileExtension
        {
            get { return TimeOverviewTracesCells.TraceFileExtension; }
        }

        #endregion
    }
}
