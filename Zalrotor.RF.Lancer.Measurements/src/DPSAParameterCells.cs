/*
 * Holds the settings cells for the DPx spectrum display and exposes them through IDPSAParameters,
 * mostly by returning child cells or cells of the shared analysis parameters. CreateChildren
 * builds the cells, and CreateDependencies then registers them as settings-change triggers and
 * sets up the dependencies that make Update run. Update recomputes auto RBW, keeps the math trace
 * valid only in log units, and links span and center frequency to the shared analysis cells when
 * the stitching support flag changes. The owner injects the source and frequency settings through
 * internal setters; the first of these rewires the cells watched for density-box changes.
 * DensityBoxChanged reports such a change once and then clears it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Implements IDPSAParameters on top of ParameterCellsBase, so the instrument state database
    /// drives every value change and recalculation.
    /// </summary>
    public class DPSAParameterCells : ParameterCellsBase, IDPSAParameters, IDefaultable
    {
        /// <summary>
        /// Source set through the internal SourceSettings setter; its trigger settings are the
        /// cells whose dependencies get swapped when the source changes.
        /// </summary>
        private IRFInputSourceSettings sourceSettings;
        /// <summary>
        /// Set by UpdateTriggerSettingsChanged and cleared each time DensityBoxChanged is read.
        /// </summary>
        private bool m_densityBoxChanged;
        #region Cells
        private BooleanCell m_showTriggerFrames;
        private FrequencyControlCells m_freqCells;
        private PowerVerticalCells m_vertCells;
        private BooleanCell m_setMaxSpan;
        private DPSATracesCells m_traceCells;
        private DpxFreqScaleCells m_freqScaleCells;
        private GraphCells m_graphCells;
        /// <summary>
        /// Stays null until FreqDPSASettings is assigned, and stays null after that if the provided
        /// RBW is not a NumericCell.
        /// </summary>
        private NumericCell m_rbw;
        private IReadOnlyNumericSetting m_actualRBW;
        private NumericCell m_spanToRBWRatio;
        private NumericCell m_dwell;
        private NumericCell m_rate;
        private EnumCell<SignalPathSelection> m_signalPath;
        private TraceParametersCollection m_traceParameters;
        private AudioDemodParameterCells m_audioDemodCells;
        private EnumCell<DPxTracePointsType> m_tracePoints;

        private BooleanCell m_showDensityMeasurement;
        private BooleanCell m_supportsDensity;
        private BooleanCell m_supportsStitching;
        private BooleanCell m_sourceSettingsProvided;
        private BooleanCell m_triggerSettingsChanged;
        private AxisWindow xAxisWindow;
        /// <summary>
        /// Backing store for the interface's SourceSettings property; it is separate from
        /// sourceSettings and rewires no dependencies.
        /// </summary>
        private IRFInputSourceSettings m_irfss;

        #endregion

        #region IDPSAParameters Members

        #region Trigger Features

        IBooleanParameter IDPSAParameters.ShowOnlyTriggerFrames
        {
            get { return m_showTriggerFrames; }
        }

        #endregion

        #region Vertical Features

        INumericParameter IDPSAParameters.ReferenceLevel
        {
            get { return m_vertCells.ReferenceLevelCell; }
        }

        IEnumParameter<AnalysisPowerUnits> IDPSAParameters.PowerUnits
        {
            get { return m_vertCells.AnalysisPowerUnitsCell; }
        }

        IBooleanParameter IDPSAParameters.VerticalAutoScale
        {
            get { return m_vertCells.AutoScaleCell; }
        }

        IBooleanParameter IDPSAParameters.VerticalResetScale
        {
            get { return m_vertCells.ResetScaleCell; }
        }

        INumericParameter IDPSAParameters.TopOfGraph
        {
            get { return m_vertCells.TopOfGraphCell; }
        }

        INumericParameter IDPSAParameters.BottomOfGraph
        {
            get { return m_vertCells.BottomOfGraphCell; }
        }

        INumericParameter IDPSAParameters.dBPerDiv
        {
            get { return m_vertCells.dBperDivCell; }
        }

        INumericParameter IDPSAParameters.VertScale
        {
            get { return m_vertCells.ScaleCell; }
        }

        IAxisWindow IDPSAParameters.VerticalAxisWindow
        {
            get { return m_vertCells.VerticalAxisWindow; }
        }
        #endregion

        #region Horizontal Features

        INumericParameter IDPSAParameters.StartFrequency
        {
            get { return m_freqCells.StartCell; }
        }

        INumericParameter IDPSAParameters.StopFrequency
        {
            get { return m_freqCells.StopCell; }
        }

        INumericParameter IDPSAParameters.CenterFrequency
        {
            // Comes from the shared analysis parameters, not from m_freqCells, so this center
            // frequency is the one shared with other measurements.
            get { return AnalysisParameters.SpectrumCenterFrequency; }
        }

        INumericParameterEx IDPSAParameters.Span
        {
            get { return m_freqCells.RangeCell; }
        }

        INumericParameter IDPSAParameters.FrequencyOffset
        {
            get { return m_freqScaleCells.OffsetCell; }
        }

        INumericParameterEx IDPSAParameters.FrequencyScale
        {
            get { return m_freqScaleCells.ScaleCell; }
        }

        IBooleanParameter IDPSAParameters.FrequencyAutoScale
        {
            get { return m_freqScaleCells.ResetScaleCell; }
        }

        IBooleanParameter IDPSAParameters.FrequencyResetScale
        {
            get { return m_freqScaleCells.ResetScaleCell; }
        }

        IBooleanParameter IDPSAParameters.FrequencyZoomed
        {
            get { return m_freqScaleCells.Zoomed; }
        }

        IAxisWindow IDPSAParameters.HorizontalAxisWindow
        {
            get { return m_freqScaleCells.HorizontalAxisWindow; }
        }


        IAxisWindow IDPSAParameters.FrequencyAxisWindow
        {
            get { return xAxisWindow; }
        }

        #endregion

        IBooleanParameter IDPSAParameters.MaxSpan
        {
            get { return m_setMaxSpan; }
        }

        INumericParameter IDPSAParameters.StepSize
        {
            get { return AnalysisParameters.MeasurementFrequencyStepSize; }
        }

        INumericParameter IDPSAParameters.ResolutionBandwidth
        {
            get { return m_rbw; }
        }

        INumericParameter IDPSAParameters.SpanToRBWRatio
        {
            get { return m_spanToRBWRatio; }
        }

        INumericParameter IDPSAParameters.DwellTime
        {
            get { return m_dwell; }
        }

        INumericParameter IDPSAParameters.UpdateRate
        {
            get { return m_rate; }
        }

        IEnumParameter<SignalPathSelection> IDPSAParameters.SignalPath
        {
            get { return m_signalPath; }
        }

        IDPSATraces IDPSAParameters.Traces
        {
            get { return m_traceCells; }
        }

        IGraphParameters IDPSAParameters.Graph
        {
            get { return m_graphCells; }
        }

        ITraceParametersCollection IDPSAParameters.GenericTraces
        {
            get { return m_traceParameters; }
        }

        IAudioDemodParameters IDPSAParameters.AudioDemod
        {
            get { return m_audioDemodCells; }
        }

        IEnumParameter<DPxTracePointsType> IDPSAParameters.DPxTracePoints
        {
            get { return m_tracePoints; }
        }

        IBooleanParameter IDPSAParameters.ShowDensityMeasurement
        {
            get { return m_showDensityMeasurement; }
        }

        IBooleanParameter IDPSAParameters.SupportsDensity
        {
            get { return m_supportsDensity; }
        }

        IBooleanParameter IDPSAParameters.SupportsStitching
        {
            get { return m_supportsStitching; }
        }

        IRFInputSourceSettings IDPSAParameters.SourceSettings
        {
            get { return m_irfss; }
            // Storing the settings also raises the provided flag, so anything depending on
            // SourceSettingsProvided sees a change even when the same object is set again.
            set
            {
                m_irfss = value;
                m_sourceSettingsProvided.Value = true;
            }
        }

        IBooleanParameter IDPSAParameters.SourceSettingsProvided
        {
            get { return m_sourceSettingsProvided; }
        }

        IReadOnlyNumericSetting IDPSAParameters.ActualResolutionBandwidth
        {
            get { return m_actualRBW; }
        }

        /// <summary>
        /// Rebuilds the selectable trace-point choices from the per-pixel densities the target
        /// supports.
        /// </summary>
        void IDPSAParameters.ConfigureSupportedTracePoints(int[] availableTracePointsPerPixel, int bitmapWidth)
        {
            List<DPxTracePointsType> supported = new List<DPxTracePointsType>();

            foreach (int freq in availableTracePointsPerPixel)
            {
                // A bitmap of width pixels has width-1 intervals, so k points per pixel gives
                // k*(width-1)+1 points; for example k=3 at width 801 gives 3*800+1 = 2401.
                int tpCount = freq * (bitmapWidth - 1) + 1;
                // Counts with no matching enum member are dropped, so only sizes the enum names
                // ever become choices.
                if (Enum.IsDefined(typeof(DPxTracePointsType), tpCount))
                {
                    DPxTracePointsType point = (DPxTracePointsType)tpCount;
                    supported.Add(point);
                }
            }

            // The whole range is replaced; an empty input array leaves an empty range.
            m_tracePoints.Range = supported.ToArray();
        }

        void IDPSAParameters.SetMaxBitmapWidth(int maxBitmapWidth)
        {
            // Only the default trace-point count changes here; the current selection is kept.
            SetupDefaultTracePoints(maxBitmapWidth);
        }

        #endregion

        #region Constructor/Destructor

        internal DPSAParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name, analysis)
        {
        }

        #endregion

        #region Cell Overrides
        /// <summary>
        /// Creation order matters: m_vertCells must exist before LogMode is read for the math
        /// trace, and m_traceCells before the trace parameter collection that wraps its traces.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_showTriggerFrames = new BooleanCell(ISDB, "showTriggerFrames", true, true);

            AddChild(m_showTriggerFrames);

            m_freqCells = new FrequencyControlCells(ISDB, new decimal(1000000000), true, "dpx");
            m_freqCells.StepSize.SaveSubsetMembershipDontInherit = SaveSubset.ApplicationSetup;
            // Adds ApplicationSetup to the group's save subsets, while the step size has that
            // membership set directly without inheriting it.
            m_freqCells.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            m_freqCells.CenterCell.SetDisplayAttributes("Center Frequency");
            m_freqCells.RangeCell.SetDisplayAttributes("Span");

            AddChild(m_freqCells);

            m_vertCells = new PowerVerticalCells(ISDB, Analysis.ID, false);
            // The dB/div range starts at 0.1 to 20; Update raises the minimum to 2.0 when the
            // source reports no density support.
            m_vertCells.dBperDivCell.InitRange(new decimal(0.1), new decimal(20));
            AddChild(m_vertCells);

            // The scale cells work on the shared spectrum center frequency and on this panel's
            // span cell.
            m_freqScaleCells = new DpxFreqScaleCells(ISDB, "dpxFreqScaling", AnalysisParameters.SpectrumCenterFrequency as NumericCell, m_freqCells.RangeCell);
            AddChild(m_freqScaleCells);

            m_graphCells = new GraphCells(ISDB);

            AddChild(m_graphCells);

            // create the set max span cell
            m_setMaxSpan = new BooleanCell(ISDB, "setMaxSpan", false, false);
            // A command-style cell: it is not saved, defaulted or touched, and AlwaysChanged keeps
            // it marked as changed so its update function can act on each set.
            m_setMaxSpan.Savable = false;
            m_setMaxSpan.Defaultable = false;
            m_setMaxSpan.Touchable = false;
            m_setMaxSpan.AlwaysChanged = true;
            // the update function does the work to set all the parameters when SetMaxSpan is touched
            m_setMaxSpan.UpdateFunction = UpdateSetMaxSpan;
            m_setMaxSpan.MakeDependentOn(m_setMaxSpan); // to force the cell to be evaluated every frame
            AddChild(m_setMaxSpan);

            // Defaults to a span/RBW ratio of 100, limited to 20..1000 in whole numbers; the 20
            // floor also keeps ComputeAutoRBW from dividing by zero.
            m_spanToRBWRatio = new NumericCell(ISDB, "spanToRBWRatio", 100, 100);
            m_spanToRBWRatio.InitRange(20, 1000);
            m_spanToRBWRatio.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
            m_spanToRBWRatio.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr125);
            m_spanToRBWRatio.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_spanToRBWRatio.IntegerMode = true;
            AddChild(m_spanToRBWRatio);

            // Dwell defaults to 0.1 s within 0.1..100 s and starts in auto mode.
            m_dwell = new NumericCell(ISDB, "dwellTime", new decimal(0.1), new decimal(0.1));
            m_dwell.SetDisplayAttributes(new DisplayAttributes("dwell", UnitsType.s,
                    MetricPrefix.m, RoundMode.Decimal, 1));
            m_dwell.InitRange(new decimal(0.1), new decimal(100));
            m_dwell.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
            m_dwell.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr125);
            m_dwell.SetIncrementProportion(IncrementPolicySet.Fine, 0.1);
            m_dwell.InitializeAuto(true, true);


            m_dwell.MakeDependentOn(m_dwell); // to force the cell to be evaluated every frame
            // In auto mode dwell follows the update rate: with the rate fixed at 20, dwell becomes
            // 1/20 = 0.05 s.
            m_dwell.UpdateFunction = delegate(Cell cell)
            {
                if (ISDB.CellChangeReasonIncludes(m_dwell, ChangeReason.ValueChanged)
                    || ISDB.CellChangeReasonIncludes(m_rate, ChangeReason.ValueChanged))
                {
                    if (m_dwell.Auto)
                    {
                        double defaultDwell = 1.0 / m_rate.Value;
                        // The minimum is lowered first because 0.05 s lies below the initial 0.1 s
                        // minimum and would otherwise fall outside the range.
                        m_dwell.Minimum = defaultDwell;
                        m_dwell.InternalSetValue(defaultDwell);

                    }
                }
            };

            AddChild(m_dwell);

            // A range of 20..20 pins the update rate at 20, and the value is not saved, so the
            // auto dwell resolves to 0.05 s.
            m_rate = new NumericCell(ISDB, "updateRate", new decimal(20), new decimal(20));
            m_rate.InitRange(20, 20);
            m_rate.Savable = false;
            AddChild(m_rate);

            m_signalPath = new EnumCell<SignalPathSelection>(ISDB, "signalPath",
                                                            SignalPathSelection.Auto,
                                                            SignalPathSelection.Auto);
            m_signalPath.SetDisplayAttributes("RF/IF Optimization");
            m_signalPath.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            // Update narrows this to Auto and MinimizeSweep when the source does not support
            // stitching.
            m_signalPath.Range = new[] { SignalPathSelection.Auto, SignalPathSelection.MinimizeSweep, SignalPathSelection.MinimizeNoise };
            AddChild(m_signalPath);

            m_traceCells = new DPSATracesCells(ISDB, "dpsaTraceParams");
            m_traceCells.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            AddChild(m_traceCells);

            // math trace is only valid in log scale
            DPSATraces.MathTrace.Valid.Value = LogMode;

            // Wraps the DPSA traces in the generic trace parameter collection; CreateDependencies
            // hands these traces to the vertical cells.
            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            AddChild(m_traceParameters);

            m_audioDemodCells = new AudioDemodParameterCells(ISDB, "audioDemod", Analysis, DPSAMeasurement.MeasId);
            AddChild(m_audioDemodCells);

            // Points801 is only the starting default; SetupDefaultTracePoints replaces the default
            // once the maximum bitmap width is known.
            m_tracePoints = new EnumCell<DPxTracePointsType>(ISDB, "tracePoints", DPxTracePointsType.Points801, DPxTracePointsType.Points801);
            m_tracePoints.SetDisplayAttributes("Trace Points");
            m_tracePoints.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            AddChild(m_tracePoints);

            // various measurements
            m_showDensityMeasurement = new BooleanCell(ISDB, "showDensityMeas", false, false);
            AddChild(m_showDensityMeasurement);

            // These capability flags are set from outside; like setMaxSpan, they are not saved,
            // touched or defaulted, and Update reacts to their changes.
            m_supportsDensity = new BooleanCell(ISDB, "supportsDensity", false, false);
            m_supportsDensity.Savable = false;
            m_supportsDensity.Touchable = false;
            m_supportsDensity.Defaultable = false;
            m_supportsDensity.AlwaysChanged = true;
            AddChild(m_supportsDensity);

            m_supportsStitching = new BooleanCell(ISDB, "supportsStitching", false, false);
            m_supportsStitching.Savable = false;
            m_supportsStitching.Touchable = false;
            m_supportsStitching.Defaultable = false;
            m_supportsStitching.AlwaysChanged = true;
            AddChild(m_supportsStitching);

            m_sourceSettingsProvided = new BooleanCell(ISDB, "sourceSettingsProvided", false, false);
            m_sourceSettingsProvided.Savable = false;
            m_sourceSettingsProvided.Touchable = false;
            m_sourceSettingsProvided.Defaultable = false;
            m_sourceSettingsProvided.AlwaysChanged = true;
            AddChild(m_sourceSettingsProvided);

            // Create and configure axiswindow for the frequency axis
            this.xAxisWindow = new AxisWindow((this as IDPSAParameters).CenterFrequency,
                                              (this as IDPSAParameters).Span,
                                              OffsetMode.Beginning,
                                              null);

            xAxisWindow.SetDragSuspension(true);

            // Its dependencies are not set here; the internal SourceSettings setter adds them for
            // the current source's density trigger settings.
            m_triggerSettingsChanged = new BooleanCell(ISDB, "ssChg", false, false);
            m_triggerSettingsChanged.Savable = false;
            m_triggerSettingsChanged.Defaultable = false;
            m_triggerSettingsChanged.Touchable = false;
            m_triggerSettingsChanged.UpdateFunction = UpdateTriggerSettingsChanged;

            AddChild(m_triggerSettingsChanged);
        }
        /// <summary>
        /// Must run after CreateChildren, because it uses the child cells and the DPSA traces
        /// created there.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // The vertical cells get the generic trace results to work with, for example for
            // autoscale.
            m_vertCells.ResultParameters = m_traceParameters.Traces;

            #region Apply triggers for settings change for the main DPSA panel

            // Each parameter registered here is one whose change counts as a settings change for
            // this panel.
            AddParameterForSettingsChange(m_showTriggerFrames);
            AddParameterForSettingsChange((this as IDPSAParameters).CenterFrequency);
            AddParameterForSettingsChange((this as IDPSAParameters).Span);
            AddParameterForSettingsChange(m_spanToRBWRatio);
            AddParameterForSettingsChange(m_dwell);
            AddParameterForSettingsChange(m_rate);
            AddParameterForSettingsChange(m_signalPath);
            AddParameterForSettingsChange(m_vertCells.dBperDivCell);
            AddParameterForSettingsChange(m_vertCells.TopOfGraphCell);
            AddParameterForSettingsChange(DPSATraces.BitmapTrace.DotPersistence);
            AddParameterForSettingsChange(DPSATraces.BitmapTrace.DotPersistenceEnable);
            AddParameterForSettingsChange(DPSATraces.BitmapTrace.VariableDotPersistence);
            AddParameterForSettingsChange(DPSATraces.BitmapTrace.Intensity);
            AddParameterForSettingsChange(DPSATraces.BitmapTrace.ResetProcessing);
            AddParameterForSettingsChange(m_tracePoints);

            // trace params
            AddParameterForSettingsChange(DPSATraces.Trace1.Detection);
            AddParameterForSettingsChange(DPSATraces.Trace1.MultiTraceProcessing);
            AddParameterForSettingsChange(DPSATraces.Trace1.NumberOfProcessedTraces);
            AddParameterForSettingsChange(DPSATraces.Trace1.ResetProcessing);

            AddParameterForSettingsChange(DPSATraces.Trace2.Detection);
            AddParameterForSettingsChange(DPSATraces.Trace2.MultiTraceProcessing);
            AddParameterForSettingsChange(DPSATraces.Trace2.NumberOfProcessedTraces);
            AddParameterForSettingsChange(DPSATraces.Trace2.ResetProcessing);

            AddParameterForSettingsChange(DPSATraces.Trace3.Detection);
            AddParameterForSettingsChange(DPSATraces.Trace3.MultiTraceProcessing);
            AddParameterForSettingsChange(DPSATraces.Trace3.NumberOfProcessedTraces);
            AddParameterForSettingsChange(DPSATraces.Trace3.ResetProcessing);

            AddParameterForSettingsChange(DPSATraces.MathTrace.LeftOperand);
            AddParameterForSettingsChange(DPSATraces.MathTrace.RightOperand);
            


            #endregion

            // These dependencies make Update run when the shared power units, measurement
            // bandwidth, capability flags, span or span/RBW ratio change.
            MakeDependentOn(AnalysisParameters.PowerUnits);
            MakeDependentOn(AnalysisParameters.MeasurementBandwidth);
            MakeDependentOn(m_supportsDensity);
            MakeDependentOn(m_supportsStitching);

            MakeDependentOn(m_freqCells.RangeCell);

            MakeDependentOn(m_spanToRBWRatio);

            // Lets the dwell update function see rate changes even though m_rate is created after
            // the dwell cell.
            m_dwell.MakeDependentOn(m_rate);

        }

        /// <summary>
        /// Each branch acts only on cells whose change reason this frame includes ValueChanged;
        /// base.Update runs last.
        /// </summary>
        public override void Update()
        {
            // Auto RBW depends on span, ratio, RBW and the maximum measurement bandwidth, so a
            // change in any of these recomputes it.
            if (ISDB.CellChangeReasonIncludes(m_freqCells.RangeCell, ChangeReason.ValueChanged)
                || ISDB.CellChangeReasonIncludes(m_spanToRBWRatio, ChangeReason.ValueChanged)
                || ISDB.ParameterChangeReasonIncludes(m_rbw, ChangeReason.ValueChanged)
                || ISDB.CellChangeReasonIncludes(m_rbw, ChangeReason.ValueChanged)
                || ISDB.ParameterChangeReasonIncludes(AnalysisParameters.MeasurementBandwidth, ChangeReason.ValueChanged))
            {
                // A manual RBW is left alone; only auto mode is recomputed.
                if (m_rbw != null && m_rbw.Auto)
                {
                    double desiredRBW = ComputeAutoRBW();

                    // The value is applied with the coarse increment set.
                    m_rbw.InternalSetValue(desiredRBW, true, IncrementPolicySet.Coarse);
                    if (m_rbw.Value < m_rbw.Minimum)
                    {
                        m_rbw.InternalSetValue(m_rbw.Value);
                    }

                }
            }

            // Math trace is only valid in log scale
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.PowerUnits, ChangeReason.ValueChanged))
            {
                // Recomputed whenever the shared power units change, so switching to linear units
                // invalidates the math trace.
                DPSATraces.MathTrace.Valid.Value = LogMode;
            }

            if (ISDB.CellChangeReasonIncludes(m_supportsDensity, ChangeReason.ValueChanged))
            {
                bool supportsDensity = m_supportsDensity.Value;
                // Density support is passed to the bitmap trace, which keeps its own flag.
                DPSATraces.BitmapTrace.SupportsDensity.Value = supportsDensity;
                if (!supportsDensity)
                {
                    // Without density support the dB/div floor rises from 0.1 to 2.0.
                    m_vertCells.dBperDivCell.Minimum = 2.0;
                }
            }
            // Runs when the stitching flag changes value; it then links this panel's frequency
            // cells to the shared analysis cells.
            if (ISDB.CellChangeReasonIncludes(m_supportsStitching, ChangeReason.ValueChanged))
            {
                // CF Link (local) - when CAI-based is used, sync the DPx CF to the CF from the other plugin
                LinkCell cfLink1 = new LinkCell(ISDB, "LinkDPxCFtoMeasurementFrequency", m_freqCells.CenterCell, AnalysisParameters.SpectrumCenterFrequency as NumericCell, LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Maximum | LinkCell.TrackWhat.Auto);
                LinkCell cfLink2 = new LinkCell(ISDB, "LinkMeasurementFrequencyToDPxCF", AnalysisParameters.SpectrumCenterFrequency as NumericCell, m_freqCells.CenterCell, LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Maximum | LinkCell.TrackWhat.Auto);
                AddChild(cfLink1);
                AddChild(cfLink2);

                // Make the DPx Span minimum to be the channel BW
                LinkCell spanMinLink = new LinkCell(ISDB, "LinkMySpanMinimumToMeasBW", m_freqCells.RangeCell, AnalysisParameters.MeasurementBandwidth, LinkCell.TrackWhat.Minimum);
                AddChild(spanMinLink);

                // With stitching, span limits follow the shared spectrum span; without it, span
                // follows the measurement bandwidth in value as well as limits.
                NumericCell masterCell = m_supportsStitching.Value
                                       ? AnalysisParameters.SpectrumSpan as NumericCell
                                       : AnalysisParameters.MeasurementBandwidth as NumericCell;
                LinkCell.TrackWhat dpxTrackWhat = LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Maximum;
                if (!m_supportsStitching.Value)
                {
                    dpxTrackWhat |= LinkCell.TrackWhat.Value;
                }
                LinkCell spanLink1 = new LinkCell(ISDB, "LinkMySpanToRelevantSpan", m_freqCells.RangeCell, masterCell, dpxTrackWhat);
                // The reverse link carries only limits, so the master's value is never driven from
                // this span.
                LinkCell spanLink2 = new LinkCell(ISDB, "LinkRelevantSpanToMySpan", masterCell, m_freqCells.RangeCell, LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Maximum);
                AddChild(spanLink1);
                AddChild(spanLink2);
                           
                // Link the span step size with the global step size
                LinkCell stepLink = new LinkCell(ISDB, "LinkSpectrumStepToGlobalStep", m_freqCells.StepSize, AnalysisParameters.MeasurementFrequencyStepSize as NumericCell, LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Maximum | LinkCell.TrackWhat.IncrementSize | LinkCell.TrackWhat.Auto | LinkCell.TrackWhat.IncrementSize);
                AddChild(stepLink);


                // Without stitching the noise-minimizing path is removed from the signal-path
                // choices.
                if (!m_supportsStitching.Value)
                {
                    m_signalPath.Range =
                        new[] {SignalPathSelection.Auto, SignalPathSelection.MinimizeSweep};    
                }

            }

            base.Update();
        }


        /// <summary>
        /// Save and recall share one extension, chosen from the active trace type.
        /// </summary>
        public override String SaveTraceFileExtension
        {
            get { return SaveRecallFileExtension; }
        }

        public override String RecallTraceFileExtension
        {
            get { return SaveRecallFileExtension; }
        }

        /// <summary>
        /// Runs the base reset, then resets shared cells that the base does not reach, in one
        /// implicit transaction.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            using (ITransaction transaction = ISDB.BeginImplicitTransaction())
            {
                // Constraint resolution is suspended while several linked cells are defaulted
                // together.
                ISDB.SuspendConstraintResolution = true;

                // Setting ResetScale returns the frequency scale to an unzoomed view.
                m_freqScaleCells.ResetScaleCell.Value = true;

                ILancerSystem lancerSystem = Zalrotor.RF.RSA.Shared.RSASystem.System as ILancerSystem;

                (lancerSystem.GlobalHIParameters.IntensityColorGradient as Cell).MakeDefaultCurrent();

                // Local step
                (AnalysisParameters.MeasurementFrequencyStepSize as Cell).MakeDefaultCurrent();

                // Measurement Bandwidth can't reset with these two plugins because they share 
                // the cell that also drives the Measurement Analysis Bandwidth and I don't 
                // want to change that.
                if (!m_supportsStitching.Value)
                {
                    (AnalysisParameters.MeasurementBandwidth as Cell).MakeDefaultCurrent();
                }
                
                // RBW
                if (m_rbw != null)
                {
                    // RBW is reset only once FreqDPSASettings has supplied it.
                    m_rbw.ResetToDefaults();
                }
            }
        }
        #region Restore and ResetToDefaults
        
        /// <summary>
        /// Restored is cleared before the base restore so that afterwards it shows only whether
        /// this recall included the frequency scale cells.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            m_freqScaleCells.Restored = false;
            base.Restore(archive, restoreWhat);

            // If we're doing a setup recall and the recall didn't include the Span Scaling settings, 
            // make sure that span scaling is set to auto.  Otherwise, a Zoomed view of the 
            // spectrum could have been left in place, and the measurement could look something like it's
            // not supporting +/-10MHz Spans when it actually does.
            if (RestoringSetup && !m_freqScaleCells.Restored)
            {
                m_freqScaleCells.ResetScaleCell.Value = true;
            }
            
            // We need to do this explicitly rather than just letting it happen because we want the 
            // settings change trigger to have the new values when the big white source label updates
            m_freqCells.RangeCell.ValidateValue();
            // Trace points are checked again because the recalled value may not be in the current
            // supported range.
            m_tracePoints.ValidateValue();
        }
        /// <summary>
        /// The axis window is disposed after the base class; it is null only if CreateChildren
        /// never ran.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (xAxisWindow != null)
            {
                xAxisWindow.Dispose();
            }
        }
        #endregion

        #endregion

        #region Private Helpers

        /// <summary>
        /// Update function of the ssChg cell; it does nothing until a source is set.
        /// </summary>
        private void UpdateTriggerSettingsChanged(Cell _this)
        {
            if (sourceSettings != null)
            {
                ITriggerSettings triggerSettings = sourceSettings.TriggerSettings;
                if (ISDB.CellChangeReasonIncludes(triggerSettings.DPxDensityAmplitudeSetting as Cell, ChangeReason.ValueChanged)
                    || ISDB.CellChangeReasonIncludes(triggerSettings.DPxDensityAmplitudeToleranceSetting as Cell, ChangeReason.ValueChanged)
                    || ISDB.CellChangeReasonIncludes(triggerSettings.DPxDensityFrequencySetting as Cell, ChangeReason.ValueChanged)
                    || ISDB.CellChangeReasonIncludes(triggerSettings.DPxDensityFrequencyToleranceSetting as Cell, ChangeReason.ValueChanged))
                {
                    // The flag is only ever set here; only reading DensityBoxChanged clears it.
                    m_densityBoxChanged = true;
                }
            }
        }
        /// <summary>
        /// Write-only; passes the vertical cells the result traces in max, min, average, math
        /// order.
        /// </summary>
        public DPSAResultCells ResultCells
        {
            set
            {
                m_vertCells.Results = new IWaveformResult[] { value.MaxTrace, value.MinTrace, value.AvgTrace, value.MathTrace };
            }
        }

        /// <summary>
        /// Caps auto RBW at a quarter of the maximum measurement bandwidth.
        /// </summary>
        public double MaxRBWToSpanRatio
        {
            get
            {
                return 0.25;   
            }
        }

        /// <summary>
        /// Absolute ceiling on auto RBW: 1 MHz.
        /// </summary>
        public double MaxAutoRBW
        {
            get
            {
                return 1.0e6;
            }
        }

        /// <summary>
        /// True when the current analysis power units use a log scale; it decides whether the math
        /// trace is valid.
        /// </summary>
        public bool LogMode
        {
            get
            {
                AnalysisPowerUnits powerUnits = (this as IDPSAParameters).PowerUnits.Value;
                return PowerUnitsFormatHelper.LogScale(powerUnits);
            }
        }

        /// <summary>
        /// Write-only; switches which source's density trigger settings mark the density box as
        /// changed.
        /// </summary>
        internal IRFInputSourceSettings SourceSettings
        {
            set
            {
                using (ITransaction tx = ISDB.BeginImplicitTransaction())
                {
                    // The dependencies on the previous source are removed first, then a new
                    // source adds its own.
                    if (sourceSettings != null)
                    {
                        ITriggerSettings triggerSettings = sourceSettings.TriggerSettings;

                        m_triggerSettingsChanged.RemoveDependencyOn(triggerSettings.DPxDensityAmplitudeSetting as Cell);
                        m_triggerSettingsChanged.RemoveDependencyOn(triggerSettings.DPxDensityAmplitudeToleranceSetting as Cell);
                        m_triggerSettingsChanged.RemoveDependencyOn(triggerSettings.DPxDensityFrequencySetting as Cell);
                        m_triggerSettingsChanged.RemoveDependencyOn(triggerSettings.DPxDensityFrequencyToleranceSetting as Cell);
                    }
                    // Null clears all density dependencies; the null is still stored and passed to
                    // the audio demodulator.
                    if (value != null)
                    {
                        ITriggerSettings triggerSettings = value.TriggerSettings;

                        m_triggerSettingsChanged.MakeDependentOn(triggerSettings.DPxDensityAmplitudeSetting as Cell);
                        m_triggerSettingsChanged.MakeDependentOn(triggerSettings.DPxDensityAmplitudeToleranceSetting as Cell);
                        m_triggerSettingsChanged.MakeDependentOn(triggerSettings.DPxDensityFrequencySetting as Cell);
                        m_triggerSettingsChanged.MakeDependentOn(triggerSettings.DPxDensityFrequencyToleranceSetting as Cell);
                    }
                }

                // Stored after the transaction, so the field holds the old source while the
                // dependencies are rewired.
                sourceSettings = value;
                // Audio demod follows the same source as this panel.
                m_audioDemodCells.SetSource(value);
            }
        }

        /// <summary>
        /// Write-only; supplies the RBW cells, which exist only once this is set.
        /// </summary>
        internal IFrequencyDPSASettings FreqDPSASettings
        {
            set
            {
                m_rbw = value.ResolutionBandwidth as NumericCell;
                // This check is because the rbw and actual rbw cell can be null with the WIM3000.  They're not in the IFrequencyDPSASettings interface
                if (m_rbw != null)
                {
                    using (ISDB.BeginImplicitTransaction())
                    {
                        // RBW becomes a settings-change trigger and an Update dependency, so
                        // manual RBW edits reach the auto-RBW branch.
                        AddParameterForSettingsChange(m_rbw);

                        MakeDependentOn(m_rbw);

                        if (m_freqCells != null && m_freqCells.RangeCell != null)
                        {
                            // Touching span makes the next Update see a span change and compute
                            // auto RBW at once with the new RBW cell.
                            m_freqCells.RangeCell.Touch();
                        }
                    }
                }
                
                // Actual RBW is stored even when the RBW cell is null.
                m_actualRBW = value.ActualResolutionBandwidth;
            }
        }

        /// <summary>
        /// Read-and-clear: the first read after a density change returns true, and later reads
        /// return false until the next change.
        /// </summary>
        internal bool DensityBoxChanged
        {
            get
            {
                bool densityBoxChanged = m_densityBoxChanged;
                m_densityBoxChanged = false;
                return densityBoxChanged;
            }
        }

        /// <summary>
        /// Manual RBW is returned as set; in auto mode it is computed fresh without being written
        /// to the cell.
        /// </summary>
        public double DesiredResolutionBandwidth
        {
            get
            {
                if (!m_rbw.Auto)
                    return m_rbw.Value;
                else
                    return ComputeAutoRBW();
            }
        }

        /// <summary>
        /// Acts only when setMaxSpan was set this frame; the cell's value itself is not used.
        /// </summary>
        private void UpdateSetMaxSpan(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_setMaxSpan, ChangeReason.ValueChanged))
            {
                IDPSAParameters dpx = this;

                if (dpx.SupportsStitching.Value)
                {
                    // With stitching the span widens to the full tunable range: for a 6 GHz
                    // maximum, center = (9 kHz + 6 GHz)/2 = 3.0000045 GHz and span = 5.999991 GHz.
                    double stopFreq = AnalysisParameters.SpectrumCenterFrequency.Maximum;
                    const double startFreq = 9000F; // don't go under 9 kHz

                    dpx.CenterFrequency.Value = (startFreq + stopFreq) / 2;
                    dpx.Span.Value = stopFreq - startFreq;
                }
                else
                {
                    // Without stitching, the shared analysis parameters set the maximum real-time
                    // bandwidth instead.
                    AnalysisParameters.SetMaximumRealtimeBandwidth.Value = true;
                }
            }
        }

        /// <summary>
        /// Compute auto RBW based on current span and spanToRBWRatio
        /// </summary>
        private double ComputeAutoRBW()
        {
            // Example: a 40 MHz span at ratio 100 gives 400 kHz; with a 40 MHz maximum bandwidth
            // the quarter cap is 10 MHz, so 400 kHz is kept.
            double desiredRBW = m_freqCells.RangeCell.Value / m_spanToRBWRatio.Value;
            double maxMeasurementBandwidthHz = AnalysisParameters.MeasurementBandwidth.Maximum;

            // If span to RBW ratio causes RBW to exceed Real-Time BW/4, then use Real-Time BW/4.
            if (desiredRBW > maxMeasurementBandwidthHz * MaxRBWToSpanRatio)
                desiredRBW = maxMeasurementBandwidthHz * MaxRBWToSpanRatio;

            // If span to RBW ratio causes RBW to exceed RBW limit then use the limit. 
            if (desiredRBW > MaxAutoRBW)
                desiredRBW = MaxAutoRBW;

            return desiredRBW;
        }
        // Setting up default trace points and trace points choices based on 
        // the bitmap width available in GPU target.
        private void SetupDefaultTracePoints(int maxBitmapWidth)
        {
            // Picks the smallest listed trace-point count whose enum value is at least the bitmap
            // width, or Points10401 above Points4001's value.
            DPxTracePointsType desiredTracePoint = DPxTracePointsType.Points501;
            if (maxBitmapWidth <= (int)DPxTracePointsType.Points501)
            {
                desiredTracePoint = DPxTracePointsType.Points501;
            }
            else if (maxBitmapWidth <= (int)DPxTracePointsType.Points801)
            {
                desiredTracePoint = DPxTracePointsType.Points801;
            }
            else if (maxBitmapWidth <= (int)DPxTracePointsType.Points2401)
            {
                desiredTracePoint = DPxTracePointsType.Points2401;
            }
            else if (maxBitmapWidth <= (int)DPxTracePointsType.Points4001)
            {
                desiredTracePoint = DPxTracePointsType.Points4001;
            }
            else
            {
                desiredTracePoint = DPxTracePointsType.Points10401;
            }

            // Setting the value, taking it as default and putting the old value back inside one
            // transaction changes only the default.
            using (ITransaction transaction = ISDB.BeginImplicitTransaction())
            {
                DPxTracePointsType currentTracePoints = m_tracePoints.Value;
                m_tracePoints.Value = desiredTracePoint;
                m_tracePoints.MakeCurrentDefault();
                m_tracePoints.Value= currentTracePoints;
            }
        }

        private String SaveRecallFileExtension
        {
            get
            {
                // Bitmap takes priority over math, and math over the plain trace extension.
                if (DPSATraces.BitmapTrace.Active.Value)
                    return DPSAResultCells.BitmapFileExtension;
                else if (DPSATraces.MathTrace.Active.Value)
                    return DPSAResultCells.MathTraceFileExtension;
                else
                    return DPSAResultCells.TraceFileExtension;
            }
        }

        /// <summary>
        /// Shorthand for the traces exposed through the interface, which are m_traceCells.
        /// </summary>
        private IDPSATraces DPSATraces
        {
            get
            {
                return (this as IDPSAParameters).Traces;
            }
        }


        #region private class

        /// <summary>
        /// Scale cells that note whether a recall reached them, so the parent's Restore can tell
        /// whether scale settings were in the archive.
        /// </summary>
        class DpxFreqScaleCells : FrequencyScaleCells
        {
            /// <summary>
            /// Cleared by the parent before each restore and set true by this class's own Restore.
            /// </summary>
            public bool Restored;

            public DpxFreqScaleCells(InstrumentStateDatabase db, String name, NumericCell centerCell, NumericCell spanCell)
                : base (db, name, centerCell, spanCell)
            {
            }

            /// <summary>
            /// Set after the base restore, so it reports true only once a recall has reached these
            /// cells.
            /// </summary>
            public override void Restore(CellArchive archive, SaveSubset restoreWhat)
            {
                base.Restore(archive, restoreWhat);
                Restored = true;
            }

        }

        #endregion

        #endregion
    }
}
