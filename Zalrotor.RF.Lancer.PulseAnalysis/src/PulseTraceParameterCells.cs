/*
 * Exposes the pulse trace display settings as database cells and chooses, for each pulse result
 * type, which of four vertical-scale cell groups serves the vertical properties. Power,
 * ripple/droop/overshoot, frequency/phase error and deviation, and impulse-response sidelobe
 * result types each map to their own group in GetVerticalCells, with the power group as the
 * fallback. CreateChildren builds the cells, and CreateDependencies then ties them to the
 * measurement's result type and applies the first scaling. Later result-type changes rerun
 * ChangeVerticalScaling through the group update functions. Once ResultCells is assigned, toggling
 * the local auto-scale cell sizes the vertical axis from the selected pulse's measured details.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Class to encapsulate and define all cells that are required for the Pulse analysis
    /// trace parameters.  Users of this class should open a transaction and update the needed 
    /// cells with all PulseTraceParameters, PulseMeasurement Parameters AND AnalysisParameters 
    /// before using any of the trace parameter cells.
    /// </summary>
    public class PulseTraceParameterCells : ParameterCellsBase, IPulseTraceParameters, IDefaultable
    {
        /// <summary>
        /// Null until the ResultCells setter runs; the auto-scale update and
        /// PulseTraceResultVerticalCells both check for null before using it.
        /// </summary>
        private PulseTraceResultCells m_resultCells;
        /// <summary>
        /// Scratch buffer for the three-value ComputeMidOffsetValues, reused on every call, so each
        /// sort overwrites the previous call's contents.
        /// </summary>
        private double[] m_doubles = new double[3];

        /// <summary>
        /// The measurement whose result type picks the vertical group; almost every property and
        /// update here dereferences it.
        /// </summary>
        private PulseMeasurement m_measurement;

        private NumericCell m_referenceLevel;
        private EnumCell<AnalysisPowerUnits> m_powerUnits;

        private PulseTraceTracesCells m_traceCells;
        private GraphCells m_graphCells;
        private TraceParametersCollection m_traceParameters;

        private PulseHorizontalCells m_horizontalCells;

        private PulsePowerVerticalCells m_powerVerticalCells;

        /// <summary>
        /// Same type as the power group but a separate instance under its own name, so ripple,
        /// droop and overshoot traces keep their own scale, and its dB-per-division minimum is
        /// lowered in CreateChildren.
        /// </summary>
        private PulsePowerVerticalCells m_rippleDroopVerticalCells;

        private PulseNonPowerVerticalCells m_nonPowerVerticalCells;

        private PulseDbVerticalCells m_dbVerticalCells;

        private BooleanCell m_verticalAutoScale;

        private BooleanCell m_showPoints;

        private EnumCell<PulsePulseTraceFullScaleType> m_fullScaleType;

        /// <summary>
        /// Offset mode written by ChangeVerticalScaling, either filled by GetVerticalScaling or
        /// copied from a group; the VerticalScalingOffsetMode property reads the groups directly
        /// rather than this field.
        /// </summary>
        private OffsetMode m_verticalScalingOffsetMode;

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="db"> The Instrument State Database.</param>
        /// <param name="name"> The name of this collection of parameter cells--assigned by the creator.</param>
        /// <param name="analysis"> The parent analysis.</param>
        /// <param name="measurement"> The pulse measurement.</param>
        internal PulseTraceParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis,
            PulseMeasurement measurement)
            : base(db, name, analysis)
        {
            // The measurement must be assigned before Initialize, because Initialize skips base
            // initialization while it is null.
            m_measurement = measurement;
            Initialize();
        }

        #endregion

        #region IPulseTraceParameters Members

        public IPulseTraceTraces Traces
        {
            get
            {
                return m_traceCells;
            }
        }

        public IGraphParameters Graph
        {
            get
            {
                return m_graphCells;
            }
        }

        public ITraceParametersCollection GenericTraces
        {
            get
            {
                return m_traceParameters;
            }
        }

        public INumericParameter HorizontalScale
        {
            get
            {
                return m_horizontalCells.ScaleCell;
            }
        }

        public INumericParameter HorizontalOffset
        {
            get
            {
                return m_horizontalCells.OffsetCell;
            }
        }

        public IBooleanParameter HorizontalAutoScale
        {
            get
            {
                return m_horizontalCells.ResetScaleCell;
            }
        }

        public IBooleanParameter HorizontalResetScale
        {
            get
            {
                return m_horizontalCells.ResetScaleCell;
            }
        }

        public IAxisWindow HorizontalAxisWindow
        {
            get
            {
                return m_horizontalCells.HorizontalAxisWindow;
            }
        }

        public INumericParameter ReferenceLevel
        {
            get
            {
                return m_referenceLevel;
            }
        }

        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            get
            {
                return m_powerUnits;
            }
        }

        public IBooleanParameter VerticalAutoScale
        {
            get
            {
                // Only the ripple, droop, overshoot, frequency/phase error and deviation, and
                // impulse-response result types get the local auto-scale cell, whose update
                // computes a scale from the measured pulse details. All other result types use the
                // auto-scale cell of their vertical-cell group.
                switch (m_measurement.Parameters.ResultType.Value)
                {
                    case PulseResultType.Ripple:
                    case PulseResultType.RippleDB:
                    case PulseResultType.Droop:
                    case PulseResultType.DroopDB:
                    case PulseResultType.Overshoot:
                    case PulseResultType.OvershootDB:
                    case PulseResultType.PkFreqErr:
                    case PulseResultType.RMSFreqErr:
                    case PulseResultType.PkPhaseErr:
                    case PulseResultType.RMSPhaseErr:
                    case PulseResultType.FreqDev:
                    case PulseResultType.PhaseDev:
                    case PulseResultType.IPRSidelobeAmplitude:
                    case PulseResultType.IPRSidelobeOffsetTime:
                        return m_verticalAutoScale;
                    default:
                        return PulseTraceVerticalCells.AutoScaleCell;
                }
            }
        }

        public IBooleanParameter VerticalResetScale
        {
            get
            {
                return PulseTraceVerticalCells.ResetScaleCell;
            }
        }

        /// <summary>
        /// These vertical properties resolve the group on every read from the current result type,
        /// so a cell reference held across a result-type change still points at the previous group.
        /// </summary>
        public INumericParameter TopOfGraph
        {
            get
            {
                return PulseTraceVerticalCells.TopOfGraphCell;
            }
        }

        public INumericParameter BottomOfGraph
        {
            get
            {
                return PulseTraceVerticalCells.BottomOfGraphCell;
            }
        }

        public INumericParameter dBPerDiv
        {
            get
            {
                return this.PulseTraceVerticalCells.dBperDivCell;
            }
        }

        public INumericParameter MidGraph
        {
            get
            {
                return PulseTraceVerticalCells.OffsetCell;
            }
        }

        public INumericParameter VerticalScale
        {
            get
            {
                return PulseTraceVerticalCells.ScaleCell;
            }
        }

        public IAxisWindow VerticalAxisWindow
        {
            get
            {
                return PulseTraceVerticalCells.VerticalAxisWindow;
            }
        }

        public INumericParameter VerticalOffset
        {
            get
            {
                // If the mode is none of the three handled values, the property returns null.
                INumericParameter offset = null;

                // Beginning anchors the offset to the bottom of the graph, End to the top, and Mid
                // to the centre.
                switch(this.VerticalScalingOffsetMode)
                {
                    case OffsetMode.Beginning:
                        offset = this.BottomOfGraph;
                        break;
                    case OffsetMode.End:
                        offset = this.TopOfGraph;
                        break;
                    case OffsetMode.Mid:
                        offset = this.MidGraph;
                        break;
                }
                return offset;
            }
        }

        public IBooleanParameter ShowPoints
        {
            get
            {
                return m_showPoints;
            }
        }

        public IEnumParameter<PulsePulseTraceFullScaleType> FullScaleType
        {
            get
            {
                return m_fullScaleType;
            }
        }

        public IEnumParameter<PulseResultType> ResultType
        {
            get
            {
                return m_measurement.Parameters.ResultType;
            }
        }

        public OffsetMode VerticalScalingOffsetMode
        {
            get
            {
                OffsetMode mode;
                // The result type is read inside an implicit transaction; the mode comes from
                // whichever group GetVerticalCells would pick for the same type.
                using( ITransaction t = ISDB.BeginImplicitTransaction() )
                {
                    switch( m_measurement.Parameters.ResultType.Value )
                    {
                        case PulseResultType.PkFreqErr:
                        case PulseResultType.RMSFreqErr:
                        case PulseResultType.PkPhaseErr:
                        case PulseResultType.RMSPhaseErr:
                        case PulseResultType.FreqDev:
                        case PulseResultType.PhaseDev:
                            // The frequency/phase group exposes Mode while the power-type groups
                            // expose OffsetMode.
                            mode = m_nonPowerVerticalCells.Mode;
                            break;
                        case PulseResultType.Ripple:
                        case PulseResultType.RippleDB:
                        case PulseResultType.Droop:
                        case PulseResultType.DroopDB:
                        case PulseResultType.Overshoot:
                        case PulseResultType.OvershootDB:
                            mode = m_rippleDroopVerticalCells.OffsetMode;
                            break;
                        case PulseResultType.IPRSidelobeAmplitude:
                        case PulseResultType.IPRSidelobeOffsetTime:
                            mode = m_dbVerticalCells.Mode;
                            break;
                        default:
                            mode = m_powerVerticalCells.OffsetMode;
                            break;
                    }
                }
                return mode;
            }
        }

        public PulseTraceResultCells ResultCells
        {
            set 
            {                    
                m_resultCells = value;
                // A single-element array wraps the trace and is shared by the power,
                // frequency/phase and impulse-response groups; the ripple/droop group is not given
                // it. A null value throws at value.Trace after the field is already set.
                IWaveformResult[] wf_result = new IWaveformResult[1];
                wf_result[0] = value.Trace;
                m_powerVerticalCells.Results = wf_result;
                m_nonPowerVerticalCells.Results = wf_result;
                m_dbVerticalCells.Results = wf_result;
            }
        }

        #endregion

        /// <summary>
        /// Initialize this object on startup.  Should install a full state of presets,
        /// including being attached to the instrument's current state.
        /// </summary>
        protected override void Initialize()
        {
            // Without a measurement the base initialization is skipped entirely, so no child cells
            // or dependencies are set up.
            if (m_measurement != null)
            {
                base.Initialize();
            }
        }

        /// <summary>
        /// Create the Cells associated with the parameters for a trace.  
        /// </summary>
        public override void CreateChildren()
        {
            // Create the base class parameter parameters
            base.CreateChildren();
            // Reference level and power units reuse the analysis-wide cells rather than creating
            // new ones; if the cast fails, the field stays null.
            m_referenceLevel = AnalysisParameters.RFReferenceLevel as NumericCell;
            m_powerUnits = AnalysisParameters.PowerUnits as EnumCell<AnalysisPowerUnits>;

            //-----Add TraceParameter information
            m_traceCells = new PulseTraceTracesCells(ISDB, "traceParams");
            AddChild(m_traceCells);
            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);
            // Must follow creation of m_traceCells, because the collection is built from its
            // Traces.
            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            AddChild(m_traceParameters);

            m_horizontalCells = CreatePulseHorizontalCells("horizParams");
            AddChild(m_horizontalCells);

            m_powerVerticalCells = new PulsePowerVerticalCells(ISDB, "vertParams", Analysis.ID);
            AddChild(m_powerVerticalCells);

            // Created with all-zero ranges and no units; ChangeVerticalScaling supplies the real
            // ranges and display attributes once CreateDependencies runs.
            m_nonPowerVerticalCells = new PulseNonPowerVerticalCells(ISDB, "freqVertParams", 0m, 0m, 0m, 0m, UnitsType.None, 12);
            m_nonPowerVerticalCells.UpdateFunction = UpdateNonPowerVerticalCells;
            AddChild(m_nonPowerVerticalCells);

            m_rippleDroopVerticalCells = new PulsePowerVerticalCells(ISDB, "rdVertParams", Analysis.ID);
            // Permits 0.01 dB per division, so small ripple or droop excursions can fill the
            // graph.
            m_rippleDroopVerticalCells.dBperDivCell.SetMinimumDecimal(0.01m);
            AddChild(m_rippleDroopVerticalCells);

            // Impulse-response sidelobe group; its update function, like the frequency/phase one,
            // reruns ChangeVerticalScaling when the result type value changes.
            m_dbVerticalCells = new PulseDbVerticalCells(ISDB, "dbVertParams", 0.01m, 1000m, -1000m, 10m, 10m, 100m, UnitsType.None, 12);
            m_dbVerticalCells.UpdateFunction = UpdateDbVerticalCells;
            AddChild(m_dbVerticalCells);

            // Local auto-scale trigger served by VerticalAutoScale for ripple, droop, overshoot,
            // frequency/phase and sidelobe results. It is not saved with settings, and because
            // AlwaysChanged is set, each write can run UpdateVerticalAutoScale.
            m_verticalAutoScale = new BooleanCell(ISDB, "verticalAutoScale", false, false);
            m_verticalAutoScale.Savable = false;
            m_verticalAutoScale.AlwaysChanged = true;
            m_verticalAutoScale.UpdateFunction = this.UpdateVerticalAutoScale;
            m_verticalAutoScale.MakeDependentOn(m_verticalAutoScale);
            AddChild(m_verticalAutoScale);

            // Points are shown by default; the same value is given as both arguments, as with the
            // full-scale type below.
            this.m_showPoints = new BooleanCell(ISDB, "showPoints", true, true);
            this.m_showPoints.SetDisplayAttributes("Show Points");
            AddChild(this.m_showPoints);

            m_fullScaleType = new EnumCell<PulsePulseTraceFullScaleType>(ISDB,
                "fullScaleType", PulsePulseTraceFullScaleType.SelectedPulse, PulsePulseTraceFullScaleType.SelectedPulse);
            m_fullScaleType.SetDisplayAttributes("Full Scale Type");
            AddChild(m_fullScaleType);
        }

        /// <summary>
        /// Builds the horizontal group around a requested-length cell and links that cell to the
        /// analysis timing's requested length, so edits here follow the analysis length and the
        /// reverse.
        /// </summary>
        private PulseHorizontalCells CreatePulseHorizontalCells(string name)
        {
            PulseHorizontalCells cells;

            // A place to hold the requested length until we apply is pressed
            NumericCell lengthRequested;
            lengthRequested = new NumericCell(ISDB, name + "lengthRequested", 0.00001m, 0.00001m); // 10 us.
            lengthRequested.Savable = false;
            // The requested length is a child of this collection rather than of the horizontal
            // group, and like the auto-scale cell it is not saved.
            AddChild(lengthRequested);

            cells = new PulseHorizontalCells(ISDB,
                name,
                lengthRequested,
                UnitsType.s,
                9);

            // Horizontal values are shown in seconds, rounded to three significant digits.
            cells.SetNumericDisplayAttributes(UnitsType.s, MetricPrefix.None, RoundMode.Significant, 3);

            // setup link of requested length to the real Analysis length
            LinkCell length;
            // TrackWhat.Value links the two cells by value, so this trace's requested length and
            // the analysis timing's requested length stay equal.
            length =
                new LinkCell(ISDB,
                    "Link-" + name,
                    lengthRequested,
                    AnalysisParameters.AnalysisTiming.LengthRequested, LinkCell.TrackWhat.Value);

            AddChild(length);

            return cells;
        }

        /// <summary>
        /// Create the dependencies for the 
        /// PulseTraceParameters.
        /// (This method is called after all cells are created.)
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Only the frequency/phase and impulse-response groups depend on the result type;
            // their update functions rescale when its value changes.
            m_nonPowerVerticalCells.MakeDependentOn(m_measurement.Parameters.ResultType);
            m_dbVerticalCells.MakeDependentOn(m_measurement.Parameters.ResultType);
            // Applies the scaling for the current result type once at setup, because the update
            // functions react only to later value changes.
            ChangeVerticalScaling(m_measurement.Parameters.ResultType.Value);
            // The three groups that receive the trace in ResultCells also get the trace parameters
            // here; the ripple/droop group gets neither.
            m_powerVerticalCells.ResultParameters = m_traceParameters.Traces;
            m_nonPowerVerticalCells.ResultParameters = m_traceParameters.Traces;
            m_dbVerticalCells.ResultParameters = m_traceParameters.Traces;

            // Result type, power units and full-scale type use the aborting registration, while
            // the two pulse-number parameters use the non-aborting form.
            AddParameterForSettingsChange(m_measurement.Parameters.ResultType);
            AddParameterForSettingsChange(AnalysisParameters.PowerUnits);
            AddParameterForSettingsChangeNoAbort(m_measurement.Parameters.PulseNumber);
            AddParameterForSettingsChangeNoAbort(m_measurement.Parameters.ZeroBasedPulseNumber);
            this.AddParameterForSettingsChange(this.FullScaleType);
        }
        /// <summary>
        /// Resets the analysis to it's factory defaults
        /// </summary>
        public override void ResetToDefaults()
        {
            // Base defaults are applied first, then the horizontal reset and the measurement
            // defaults inside one implicit transaction.
            base.ResetToDefaults();
            ITransaction transaction;

            using (transaction = ISDB.BeginImplicitTransaction())
            {
                // Constraint resolution is suspended on the database before the two writes below.
                ISDB.SuspendConstraintResolution = true;
                // Setting the reset cell asks the horizontal group to reset its scale.
                this.m_horizontalCells.ResetScaleCell.Value = true;
                this.m_measurement.Parameters.MakeDefaultCurrent();
            }
        }

        /// <summary>
        /// Sets the Horizontal Full Scale to meet a given start and range.
        /// </summary>
        /// <param name="start">The start of time range of the displayed data</param>
        /// <param name="range">The time range displayed</param>
        /// <param name="setRange"></param>
        /// <remarks>The scale must be set before origin since origin's validity depends on scale.</remarks>
        public void SetHorizontalFullScale(double start, double range, bool setRange)
        {
            // Start and range are converted with RSAMath.SafeConvert and forwarded; the horizontal
            // group applies them.
            m_horizontalCells.SetFullScale(RSAMath.SafeConvert(start),
                                                RSAMath.SafeConvert(range),
                                                setRange);
        }

        /// <summary>
        /// Sets the Horizontal Full Scale to meet a given start and range, and also sets the origin.
        /// </summary>
        /// <param name="start">The start of time range of the displayed data</param>
        /// <param name="range">The time range displayed</param>
        /// <param name="origin">The new origin</param>
        /// <param name="setRange"></param>
        public void SetHorizontalFullScale(double start, double range, double origin, bool setRange)
        {
            // Same as the overload above, with the origin converted and forwarded as well.
            m_horizontalCells.SetFullScale(RSAMath.SafeConvert(start),
                                                RSAMath.SafeConvert(range),
                                                RSAMath.SafeConvert(origin),
                                                setRange);
        }

        private void UpdateNonPowerVerticalCells(Cell _cell)
        {
            // Rescales only when the result type value itself changed; other change reasons for
            // the dependency leave the group's ranges as they are.
            if (ISDB.ParameterChangeReasonIncludes(m_measurement.Parameters.ResultType, ChangeReason.ValueChanged))
            {
                ChangeVerticalScaling(m_measurement.Parameters.ResultType.Value);
            }
        }

        private void UpdateDbVerticalCells(Cell _cell)
        {
            // Same check as the frequency/phase group; either group's update reruns
            // ChangeVerticalScaling for the whole result type.
            if (ISDB.ParameterChangeReasonIncludes(m_measurement.Parameters.ResultType, ChangeReason.ValueChanged))
            {
                ChangeVerticalScaling(m_measurement.Parameters.ResultType.Value);
            }
        }

        /// <summary>
        /// Sizes the vertical axis from the selected pulse's details when the local auto-scale
        /// cell's value changes.
        /// </summary>
        private void UpdateVerticalAutoScale(Cell _cell)
        {
            // No scaling is possible until ResultCells has been assigned.
            if (m_resultCells == null)
            {
                return;
            }

            // Skips results computed for a different result type than the one now selected, since
            // their pulse details would scale the wrong quantity.
            if (m_resultCells.TraceResultType.Value != m_measurement.Parameters.ResultType.Value)
            {
                return;
            }

            if (ISDB.CellChangeReasonIncludes(m_verticalAutoScale, ChangeReason.ValueChanged))
            {
                Nullable<double> length = null;
                Nullable<double> offset = null;
                // Details are looked up by the zero-based pulse number; a missing entry leaves the
                // nullable empty, so every case below except the sidelobe ones checks HasValue.
                Nullable<PulseDetails> pulseResults = m_resultCells.SinglePulseResultsArray.GetDetails(m_measurement.ZeroBasedPulseNumber);
                switch (m_resultCells.TraceResultType.Value)
                {
                    case PulseResultType.Ripple:
                    case PulseResultType.RippleDB:
                        // Each case requires its own validity flag not to be Invalid; otherwise
                        // offset and length stay null and no scale is written.
                        if (pulseResults.HasValue && pulseResults.Value.RippleValid != PulseValueStatus.Invalid)
                        {
                            // Ripple spans its upper and lower ripple levels; droop below spans
                            // the rise-top and top-fall levels.
                            ComputeBottomOffsetValues(pulseResults.Value.RippleU, pulseResults.Value.RippleL, out offset, out length);
                        }
                        break;
                    case PulseResultType.Droop:
                    case PulseResultType.DroopDB:
                        if (pulseResults.HasValue && pulseResults.Value.LinesAndIntersectionsValid != PulseValueStatus.Invalid)
                        {
                            ComputeBottomOffsetValues(pulseResults.Value.YRiseTop, pulseResults.Value.YTopFall, out offset, out length);
                        }
                        break;
                    case PulseResultType.Overshoot:
                    case PulseResultType.OvershootDB:
                        if (pulseResults.HasValue && pulseResults.Value.OvershootValid != PulseValueStatus.Invalid)
                        {
                            // Overshoot scaling spans from the overshoot level to the rise-top
                            // level.
                            ComputeBottomOffsetValues(pulseResults.Value.YOvershoot, pulseResults.Value.YRiseTop, out offset, out length);
                        }
                        break;
                    case PulseResultType.FreqDev:
                        if (pulseResults.HasValue && pulseResults.Value.FreqDeviationValid != PulseValueStatus.Invalid)
                        {
                            // Deviation and peak-error results centre the axis between their
                            // positive and negative extremes.
                            ComputeMidOffsetValues(pulseResults.Value.PosFreqDeviation, pulseResults.Value.NegFreqDeviation, out offset, out length);
                        }
                        break;
                    case PulseResultType.PhaseDev:
                        if (pulseResults.HasValue && pulseResults.Value.PhaseDeviationValid != PulseValueStatus.Invalid)
                        {
                            ComputeMidOffsetValues(pulseResults.Value.PosPhaseDeviation, pulseResults.Value.NegPhaseDeviation, out offset, out length);
                        }
                        break;
                    case PulseResultType.PkFreqErr:
                        if (pulseResults.HasValue && pulseResults.Value.FreqErrorValid != PulseValueStatus.Invalid)
                        {
                            ComputeMidOffsetValues(pulseResults.Value.PosFreqError, pulseResults.Value.NegFreqError, out offset, out length);
                        }
                        break;
                    case PulseResultType.RMSFreqErr:
                        if (pulseResults.HasValue && pulseResults.Value.FreqErrorValid != PulseValueStatus.Invalid)
                        {
                            // RMS results add the RMS value as a third point, so the span also
                            // covers it if it lies outside the positive and negative extremes.
                            ComputeMidOffsetValues(pulseResults.Value.PosFreqError, pulseResults.Value.NegFreqError, pulseResults.Value.RMSFreqError, out offset, out length);
                        }
                        break;
                    case PulseResultType.PkPhaseErr:
                        if (pulseResults.HasValue && pulseResults.Value.PhaseErrorValid != PulseValueStatus.Invalid)
                        {
                            ComputeMidOffsetValues(pulseResults.Value.PosPhaseError, pulseResults.Value.NegPhaseError, out offset, out length);
                        }
                        break;
                    case PulseResultType.RMSPhaseErr:
                        if (pulseResults.HasValue && pulseResults.Value.PhaseErrorValid != PulseValueStatus.Invalid)
                        {
                            ComputeMidOffsetValues(pulseResults.Value.PosPhaseError, pulseResults.Value.NegPhaseError, pulseResults.Value.RMSPhaseError, out offset, out length);
                        }
                        break;
                    case PulseResultType.IPRSidelobeAmplitude:
                    case PulseResultType.IPRSidelobeOffsetTime:
                        // Sidelobe results get fixed values without reading pulse details or
                        // checking validity.
                        ComputeImpulseResponseOffsetValues(out offset, out length);
                        break;
                    default:
                        break;
                }
                // Both values must be set, which fails when the details are missing or invalid or
                // the result type has no case here.
                if (length.HasValue && offset.HasValue)
                {
                    // Writes to the group for the result's own type, which the guard above has
                    // made equal to the current one.
                    PulseTraceResultVerticalCells.SetScale(RSAMath.SafeConvert(offset.Value), RSAMath.SafeConvert(length.Value));
                }
            }
        }

        private void ComputeImpulseResponseOffsetValues(out Nullable<double> offset, out Nullable<double> length)
        {
            // Fixed sidelobe scale: a length of 100 starting at an offset of -90.
            length= 100;
            offset = -90;
        }

        /// <summary>
        /// Puts the band between y1 and y2 in the middle tenth of the axis. Example: y1 = 2, y2 = 4
        /// gives a difference of 2, length 20 and offset 2 - 9 = -7, so the axis runs from -7 to 13
        /// and the band sits at 45 % to 55 % of it.
        /// </summary>
        private void ComputeBottomOffsetValues(double y1, double y2, out Nullable<double> offset, out Nullable<double> length)
        {
            length = (Math.Abs(y2 - y1)) * 10;
            offset = (Math.Min(y1, y2)) - Math.Abs(y2 - y1) * 4.5;
        }

        /// <summary>
        /// Uses the midpoint as offset and 2.5 times the spread as length. Example: y1 = 3, y2 = -1
        /// gives length 10 and offset 1; with the offset at mid-graph the axis runs from -4 to 6.
        /// </summary>
        private void ComputeMidOffsetValues(double y1, double y2, out Nullable<double> offset, out Nullable<double> length)
        {
            length = Math.Abs(y2 - y1) * 2.5;
            offset = (y1 + y2) / 2;
        }

        /// <summary>
        /// Takes the lowest and highest of three values after sorting, then scales as the two-value
        /// form. Example: 5, -2 and 1 sort to -2, 1, 5, giving length 7 × 2.5 = 17.5 and offset
        /// 1.5.
        /// </summary>
        private void ComputeMidOffsetValues(double y1, double y2, double y3, out Nullable<double> offset, out Nullable<double> length)
        {
            m_doubles[0] = y1;
            m_doubles[1] = y2;
            m_doubles[2] = y3;
            Array.Sort(m_doubles);
            length = Math.Abs(m_doubles[2] - m_doubles[0]) * 2.5;
            offset = (m_doubles[2] + m_doubles[0]) / 2;
        }

        /// <summary>
        /// Vertical group for the currently selected result type.
        /// </summary>
        private IVerticalCells PulseTraceVerticalCells
        {
            get
            {
                return GetVerticalCells(m_measurement.Parameters.ResultType.Value);
            }
        }

        /// <summary>
        /// Vertical group for the result type the results were computed for, falling back to the
        /// selected type before any results are assigned.
        /// </summary>
        private IVerticalCells PulseTraceResultVerticalCells
        {
            get
            {
                if (m_resultCells == null)
                {
                    return PulseTraceVerticalCells;
                }
                else
                {
                    return GetVerticalCells(m_resultCells.TraceResultType.Value);
                }
            }
        }

        /// <summary>
        /// Central mapping from result type to vertical group; the VerticalScalingOffsetMode
        /// property and the VerticalAutoScale switch list the same result types and need to stay in
        /// step with it.
        /// </summary>
        private IVerticalCells GetVerticalCells(PulseResultType resultType)
        {
            switch (resultType)
            {
                case PulseResultType.PkFreqErr:
                case PulseResultType.RMSFreqErr:
                case PulseResultType.PkPhaseErr:
                case PulseResultType.RMSPhaseErr:
                case PulseResultType.FreqDev:
                case PulseResultType.PhaseDev:
                    return m_nonPowerVerticalCells;
                case PulseResultType.Ripple:
                case PulseResultType.RippleDB:
                case PulseResultType.Droop:
                case PulseResultType.DroopDB:
                case PulseResultType.Overshoot:
                case PulseResultType.OvershootDB:
                    return m_rippleDroopVerticalCells;
                case PulseResultType.IPRSidelobeAmplitude:
                case PulseResultType.IPRSidelobeOffsetTime:
                    return m_dbVerticalCells;
                default:
                    return m_powerVerticalCells;
            }
        }

        /// <summary>
        /// Reconfigures the vertical group for the result type and records its offset mode in
        /// m_verticalScalingOffsetMode.
        /// </summary>
        private void ChangeVerticalScaling(PulseResultType resultType)
        {
            switch (resultType)
            {
                case PulseResultType.FreqDev:
                case PulseResultType.PhaseDev:
                case PulseResultType.PkFreqErr:
                case PulseResultType.RMSFreqErr:
                case PulseResultType.PkPhaseErr:
                case PulseResultType.RMSPhaseErr:
                    decimal yMin;
                    decimal yMax;
                    decimal minLength;
                    decimal maxLength;
                    MetricPrefix prefix;
                    UnitsType units;
                    RoundMode roundMode;
                    int precision;
                    // The measurement supplies range limits, display attributes and the offset
                    // mode, and the offset mode is written straight into the field.
                    m_measurement.Parameters.GetVerticalScaling(resultType, out yMin, out yMax, out minLength, out maxLength, out prefix, out units, out roundMode, out precision, out m_verticalScalingOffsetMode);
                    this.m_nonPowerVerticalCells.Mode = m_verticalScalingOffsetMode;
                    // Ranges and display attributes are reapplied only to the frequency/phase
                    // group, replacing the zero ranges it was created with.
                    this.m_nonPowerVerticalCells.SetRanges(yMin, yMax, minLength, maxLength);
                    this.m_nonPowerVerticalCells.SetNumericDisplayAttributes(units, prefix, roundMode, precision);
                    break;
                case PulseResultType.Ripple:
                case PulseResultType.RippleDB:
                case PulseResultType.Droop:
                case PulseResultType.DroopDB:
                case PulseResultType.Overshoot:
                case PulseResultType.OvershootDB:
                    // Ripple/droop and power results use their groups' existing offset modes
                    // without changing any ranges.
                    m_verticalScalingOffsetMode = m_rippleDroopVerticalCells.OffsetMode;
                    break;
                case PulseResultType.IPRSidelobeAmplitude:
                case PulseResultType.IPRSidelobeOffsetTime:
                    decimal yMin2;
                    decimal yMax2;
                    decimal minLength2;
                    decimal maxLength2;
                    MetricPrefix prefix2;
                    UnitsType units2;
                    RoundMode roundMode2;
                    int precision2;
                    // Both sidelobe result types request the amplitude scaling, so they share one
                    // offset mode and display format; unlike the frequency/phase group, no ranges
                    // are applied.
                    m_measurement.Parameters.GetVerticalScaling(PulseResultType.IPRSidelobeAmplitude, out yMin2, out yMax2, out minLength2, out maxLength2, out prefix2, out units2, out roundMode2, out precision2, out m_verticalScalingOffsetMode);
                    this.m_dbVerticalCells.Mode = m_verticalScalingOffsetMode;
                    this.m_dbVerticalCells.SetNumericDisplayAttributes(units2, prefix2, roundMode2, precision2);
                    break;
                default:
                    m_verticalScalingOffsetMode = m_powerVerticalCells.OffsetMode;
                    break;
            }
        }
    }    
}
