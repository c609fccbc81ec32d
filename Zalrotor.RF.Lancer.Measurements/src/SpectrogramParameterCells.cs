/*
 * Holds the spectrogram measurement's settings as a tree of database cells. Its own cells cover
 * color mapping, vertical zoom and offset, overlap and traces, while most frequency, bandwidth and
 * CISPR properties hand out the shared spectrum-analyzer cells. CreateChildren builds the cells
 * and CreateDependencies wires them; after that, per-cell update functions and Update react to
 * change reasons recorded by the database. The vertical scale and offset are copied into separate
 * axis-window cells, and the class exposes those through its explicit IAxisWindow members.
 * CreateDependencies reads m_traceCells, so it can only run after CreateChildren.
 */
using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// The class returns itself as its vertical zoom window, so the IAxisWindow region at the end
    /// belongs to the vertical axis only.
    /// </summary>
    public class SpectrogramParameterCells : ParameterCellsBase, ISpectrogramParameters, IDefaultable, IAxisWindow
    {
        /// <summary>
        /// Trace settings for the spectrogram. A value change here makes Update report the CISPR
        /// detectors in use, and its TraceContent can make the vertical cells read-only.
        /// </summary>
        private SpectrogramTracesCells m_traceCells;
        private GraphCells m_graphCells;
        private TraceParametersCollection m_traceParameters;
        private MeasurementsSharedCells m_sharedCells;
        /// <summary>
        /// Set only through the write-only ResultCells property. UpdateVerticalAutoScale
        /// dereferences it, so it has to be assigned before vertical auto scale is switched on.
        /// </summary>
        private SpectrogramResultCells m_resultCells;

        /// <summary>
        /// Color mapping bounds. UpdateColorRange keeps the minimum at or below the maximum.
        /// </summary>
        private NumericCell m_colorMapMin;
        private NumericCell m_colorMapMax;
        /// <summary>
        /// Integer zoom step. A value of zero or less means zoom out, and the zoom factor is its
        /// magnitude plus one (see GetZoomInformation).
        /// </summary>
        private NumericCell m_vertScale;
        /// <summary>
        /// Not saved. The maximums of these two cells set the upper and lower limits of m_vertScale
        /// in UpdateVertScale.
        /// </summary>
        private NumericCell m_zoomIn;
        private NumericCell m_zoomOut;
        private NumericCell m_vertOffset;
        /// <summary>
        /// Pending flag. It is set when reanalysis acquisition or frame bounds change, and it is
        /// consumed in Update, which clears the vertical offset when reanalysis starts.
        /// </summary>
        private BooleanCell m_resetVerticalOffset;
        private NumericCell m_vertRange;
        private BooleanCell m_overlapEnable;
        private NumericCell m_overlapAmount;
        /// <summary>
        /// Derived from m_vertScale by UpdateZoomModeOut; it is never set directly by callers of
        /// this class.
        /// </summary>
        private BooleanCell m_zoomModeOut;
        private BooleanCell m_vertAutoScale;
        private FrequencyScaleCells m_freqScaleCells;

        /// <summary>
        /// Plain fields rather than cells. The pivot line properties wrap access to them in an
        /// implicit transaction; the IAxisWindow pivot position does not.
        /// </summary>
        private double m_vertPivotPosition;
        private long m_vertPivotLine;
        private bool m_vertPivotLineValid;
        /// <summary>
        /// Mirrors of m_vertScale and m_vertOffset, covering both value and range, handed out as
        /// the IAxisWindow scale and offset.
        /// </summary>
        private NumericCell m_axisWindowScale;
        private NumericCell m_axisWindowOffset;
        /// <summary>
        /// Null when there is no analysis or its system parameters do not implement IReAnalyze.
        /// Every reanalysis path below checks it before use.
        /// </summary>
        private IReAnalyze m_reanalysis;

        internal SpectrogramParameterCells(InstrumentStateDatabase db,
            string name,
            IAnalysis analysis,
            MeasurementsSharedCells sharedCells)
            : base(db, name, analysis)
        {
            // Assigned before Initialize, because the override of Initialize skips base
            // initialization while m_sharedCells is still null.
            m_sharedCells = sharedCells;
            if (analysis != null)
                m_reanalysis = analysis.SystemParameters as IReAnalyze;

            Initialize();
        } 

        /// <summary>
        /// This and the following frequency, bandwidth, signal path and CISPR properties return the
        /// shared spectrum-analyzer cells. As a result, every measurement holding the same
        /// MeasurementsSharedCells reads and writes the same parameters.
        /// </summary>
        public INumericParameter StartFrequency { get { return m_sharedCells.SpecanParameterCells.StartFrequency; } }

        public INumericParameter StopFrequency { get { return m_sharedCells.SpecanParameterCells.StopFrequency; } }

        public INumericParameter CenterFrequency { get { return m_sharedCells.SpecanParameterCells.CenterFrequency; } }

        public INumericParameterEx Span { get { return m_sharedCells.SpecanParameterCells.Span; } }

        public INumericParameter FrequencyOffset { get { return m_freqScaleCells.OffsetCell; } }

        public INumericParameterEx FrequencyScale { get { return m_freqScaleCells.ScaleCell; } }

        /// <summary>
        /// Returns the same cell as FrequencyResetScale. The dependency and change check on
        /// FrequencyAutoScale in CreateDependencies and Update therefore react to the reset-scale
        /// cell.
        /// </summary>
        public IBooleanParameter FrequencyAutoScale { get { return m_freqScaleCells.ResetScaleCell; } }

        public IBooleanParameter FrequencyResetScale { get { return m_freqScaleCells.ResetScaleCell; } }

        public IBooleanParameter FrequencyZoomed { get { return m_freqScaleCells.Zoomed; } }

        public IAxisWindow FrequencyAxisWindow { get { return m_sharedCells.SpecanParameterCells.FrequencyControlAxisWindow; } }

        public IAxisWindow HorizontalAxisWindow { get { return m_freqScaleCells.HorizontalAxisWindow; } }

        public IBooleanParameter SetMaxSpan { get { return m_sharedCells.SpecanParameterCells.SetMaxSpan; } }

        public INumericParameter StepSize { get { return m_sharedCells.SpecanParameterCells.StepSize; } }

        public INumericParameterEx ResolutionBandwidth { get { return m_sharedCells.SpecanParameterCells.ResolutionBandwidth; } }

        public INumericParameter SpanToRBWRatio { get { return m_sharedCells.SpecanParameterCells.SpanToRBWRatio; } }

        public IEnumParameter<RBW_WindowType> ResolutionBandwidthWindowType { get { return m_sharedCells.SpecanParameterCells.ResolutionBandwidthWindowType; } }

        public IBooleanParameter ResolutionBandwidthMode { get { return m_sharedCells.SpecanParameterCells.ResolutionBandwidthMode; } }

        public IEnumParameter<SignalPathSelection> SignalPath { get { return m_sharedCells.SpecanParameterCells.SignalPath; } }

        public IBooleanParameter CISPRMode { get { return m_sharedCells.SpecanParameterCells.CISPRMode; } }

        public IBooleanParameter CISPRPeakOnly { get { return m_sharedCells.SpecanParameterCells.CISPRPeakDetectorOnly; } }

        public ISpectrogramTraces Traces { get { return m_traceCells; } }

        public IGraphParameters Graph { get { return m_graphCells; } }

        public ITraceParametersCollection GenericTraces { get { return m_traceParameters; } }

        /// <summary>
        /// Explicit implementations, so the color mapping cells are reachable only through an
        /// ISpectrogramParameters reference.
        /// </summary>
        INumericParameter ISpectrogramParameters.ColorMappingMinY { get { return m_colorMapMin; } }

        INumericParameter ISpectrogramParameters.ColorMappingMaxY { get { return m_colorMapMax; } }

        public INumericParameter VerticalScale { get { return m_vertScale; } }

        /// <summary>
        /// Access to the plain field is wrapped in an implicit database transaction, the same way
        /// cell values are read and written.
        /// </summary>
        public long VerticalPivotLine
        {
            get
            {
                long returnVal;
                using (ISDB.BeginImplicitTransaction())
                    returnVal = m_vertPivotLine;
                return returnVal;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                    m_vertPivotLine = value;
            }
        }

        public bool VerticalPivotLineValid
        {
            get
            {
                bool returnVal;
                using (ISDB.BeginImplicitTransaction())
                    returnVal = m_vertPivotLineValid;
                return returnVal;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                    m_vertPivotLineValid = value;
            }
        }

        public INumericParameter VerticalOffset { get { return m_vertOffset; } }

        /// <summary>
        /// The explicit IAxisWindow members below supply this window's scale, offset and pivot.
        /// </summary>
        public IAxisWindow VerticalZoomWindow { get { return this; } }

        public IBooleanParameter VerticalAutoScale { get { return m_vertAutoScale; } }

        public INumericParameter VerticalRange { get { return m_vertRange; } }

        public IBooleanParameter OverlapEnable { get { return m_overlapEnable; } }

        public INumericParameter OverlapAmount { get { return m_overlapAmount; } }

        /// <summary>
        /// The selected-line, trace-information, trace-point and video bandwidth properties also
        /// come from the shared spectrum-analyzer cells.
        /// </summary>
        public INumericParameter SelectedLineNumber { get { return m_sharedCells.SpecanParameterCells.SelectedSpectrogramLine; } }

        public IBooleanParameter DisableSpectrogramTrace { get { return m_sharedCells.SpecanParameterCells.DisableSpectrogramTrace; } }

        public IStringParameter SelectedSpectrogramTraceInformation { get { return m_sharedCells.SpecanParameterCells.SelectedSpectrogramTraceInformation; } }

        public IStringParameter SelectedLineTime { get { return m_sharedCells.SpecanParameterCells.SelectedLineTime; } }

        public ISavableTraceParameters SelectedSpectrogramTraceParameters { get { return m_sharedCells.SpecanParameterCells.SelectedSpectrogramTraceParameters; } }
        
        public IEnumParameter<SpectrumTracePoints> NumberSpectrumTracePoints { get { return m_sharedCells.SpecanParameterCells.SpectrumMeasurementTracePoints; } }

        public IBooleanParameter VideoBandwidthEnable { get { return m_sharedCells.SpecanParameterCells.VideoBandwidthEnable; } }

        public INumericParameter VideoBandwidth { get { return m_sharedCells.SpecanParameterCells.VideoBandwidth; } }

        public INumericParameter ZoomIn { get { return m_zoomIn; } }

        public INumericParameter ZoomOut { get { return m_zoomOut; } }
        public SpectrogramResultCells ResultCells
        {
            set { m_resultCells = value; }
        }

        /// <summary>
        /// set the source type that the measurement will be working with
        /// </summary>
        public IRFInputSourceSettings SourceSettings
        {
            // FastFrameSupported becomes true only when the source implements IFastFrame. A null
            // source or any other type sets it to false.
            set
            {
                //allow spectrogram to support the detection of Fast Frames
                m_traceCells.FastFrameSupported = (value is IFastFrame);
            }
        }

        /// <summary>
        /// Both values are read in one transaction so they match. For example, a scale of -3 gives
        /// zoomFactor 4 and zoomOut true, and a scale of 2 gives zoomFactor 3 and zoomOut false.
        /// </summary>
        public void GetZoomInformation(out int zoomFactor, out bool zoomOut)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                zoomOut = m_zoomModeOut.Value;
                zoomFactor = Math.Abs((int) m_vertScale.Value) + 1;
            }
        }

        public void SetMaxVerticalOffset(long max)
        {
            // A zero maximum is ignored and the previous limit stays in place. Any other value,
            // negative included, becomes the offset's maximum.
            if (max != 0)
                m_vertOffset.Maximum = max;
        }

        protected override void Initialize()
        {
            // Base initialization is skipped while the shared cells are missing, because
            // CreateChildren and CreateDependencies dereference them.
            if (m_sharedCells != null)
                base.Initialize();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);

            // Frequency scaling is built over the shared center frequency and span, so zooming the
            // spectrogram's frequency axis works on the same cells as the spectrum measurement.
            m_freqScaleCells = new FrequencyScaleCells(ISDB,
                "spectrogramFreqScaling",
                m_sharedCells.SpecanParameterCells.CenterFrequency,
                m_sharedCells.SpecanParameterCells.Span);
            AddChild(m_freqScaleCells);


            // Both zoom limit cells start at zero and are not saved. Only their maximums matter,
            // through UpdateVertScale.
            m_zoomIn = new NumericCell(ISDB, "zoomIn", 0, 0);
            m_zoomIn.Savable = false;
            AddChild(m_zoomIn);

            m_zoomOut = new NumericCell(ISDB, "zoomOut", 0, 0);
            m_zoomOut.Savable = false;
            AddChild(m_zoomOut);

            m_colorMapMax = new NumericCell(ISDB, "colorMapMax", 0, 0);
            m_colorMapMax.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            // The maximum's range (-169 to 50) is shifted one unit above the minimum's range (-170
            // to 49), so each bound can always lie on the correct side of the other.
            m_colorMapMax.InitRange(-169, 50);
            m_colorMapMax.InitializeDynamicUnits(new AmplitudeConverter(), UnitsType.dBm);
            m_colorMapMax.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_colorMapMax.InitIncrementSize(IncrementPolicySet.Coarse, 10);
            m_colorMapMax.SetDisplayAttributes(new DisplayAttributes("ColorMax", "Color Maximum",
                                                UnitsType.dBm, MetricPrefix.None, RoundMode.Decimal));
            // The self-dependency lets UpdateColorRange see this cell's own value change, and the
            // PowerUnits dependency lets it re-format on a units change.
            m_colorMapMax.MakeDependentOn(m_colorMapMax);
            m_colorMapMax.MakeDependentOn(AnalysisParameters.PowerUnits);
            m_colorMapMax.UpdateFunction = UpdateColorRange;
            AddChild(m_colorMapMax);

            // Defaults to -100 while the maximum defaults to 0, so the default color span is 100
            // units.
            m_colorMapMin = new NumericCell(ISDB, "colorMapMin", -100, -100);
            m_colorMapMin.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            m_colorMapMin.InitializeDynamicUnits(new AmplitudeConverter(), UnitsType.dBm);
            m_colorMapMin.InitRange(-170, 49);
            m_colorMapMin.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_colorMapMin.InitIncrementSize(IncrementPolicySet.Coarse, 10);
            m_colorMapMin.SetDisplayAttributes(new DisplayAttributes("ColorMin", "Color Minimum",
                                                UnitsType.dBm, MetricPrefix.None, RoundMode.Decimal));
            m_colorMapMin.MakeDependentOn(m_colorMapMin);
            m_colorMapMin.MakeDependentOn(AnalysisParameters.PowerUnits);
            m_colorMapMin.UpdateFunction = UpdateColorRange;
            AddChild(m_colorMapMin);

            // Integer steps of one for both fine and coarse increments. Its range comes from the
            // zoom limit cells, and it depends on them so UpdateVertScale runs when they change.
            m_vertScale = new NumericCell(ISDB, "vscale", 0, 0);
            m_vertScale.SetDisplayAttributes("Vertical Scale");
            m_vertScale.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            m_vertScale.IntegerMode = true;
            m_vertScale.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
            m_vertScale.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
            m_vertScale.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_vertScale.InitIncrementSize(IncrementPolicySet.Coarse, 1);
            m_vertScale.MakeDependentOn(m_zoomIn);
            m_vertScale.MakeDependentOn(m_zoomOut);
            m_vertScale.UpdateFunction = UpdateVertScale;
            AddChild(m_vertScale);

            // Integer percent offset. Its maximum is set by SetMaxVerticalOffset, and it becomes
            // read-only through UpdateTraceRecalled while a recalled trace is shown.
            m_vertOffset = new NumericCell(ISDB, "voffset", 0, 0);
            m_vertOffset.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            m_vertOffset.IntegerMode = true;
            m_vertOffset.SetDisplayAttributes(new DisplayAttributes("Vertical Offset", UnitsType.Percent,
                                                MetricPrefix.None, RoundMode.Fixed));
            m_vertOffset.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
            m_vertOffset.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
            m_vertOffset.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_vertOffset.InitIncrementSize(IncrementPolicySet.Coarse, 10);
            m_vertOffset.UpdateFunction = UpdateTraceRecalled;
            AddChild(m_vertOffset);

            // Neither saved nor defaulted, because it only records a pending reset between a
            // reanalysis bounds change and the next reanalysis start.
            m_resetVerticalOffset = new BooleanCell(ISDB, "rvo", false, false);
            m_resetVerticalOffset.Savable = false;
            m_resetVerticalOffset.Defaultable = false;
            m_resetVerticalOffset.UpdateFunction = UpdateResetVerticalOffset;
            AddChild(m_resetVerticalOffset);

            // Acts as a command. AlwaysChanged together with the self-dependency makes every write
            // reach UpdateVerticalAutoScale, even when the value stays the same.
            m_vertAutoScale = new BooleanCell(ISDB, "vertAutoScale", false, false);
            m_vertAutoScale.AlwaysChanged = true;
            m_vertAutoScale.Savable = false;
            m_vertAutoScale.Defaultable = false;
            m_vertAutoScale.Touchable = false;
            m_vertAutoScale.UpdateFunction = UpdateVerticalAutoScale;
            m_vertAutoScale.MakeDependentOn(m_vertAutoScale);
            AddChild(m_vertAutoScale);

            // Integer cell with a floor of one. It is not saved or defaulted and is marked as
            // always changed.
            m_vertRange = new NumericCell(ISDB, "vrange", 1, 1);
            m_vertRange.IntegerMode = true;
            m_vertRange.Savable = false;
            m_vertRange.Defaultable = false;
            m_vertRange.AlwaysChanged = true;
            m_vertRange.Minimum = 1;
            AddChild(m_vertRange);
            
            m_overlapEnable = new BooleanCell(ISDB, "overlapEnable", true, true);
            AddChild(m_overlapEnable);

            m_overlapAmount = new NumericCell(ISDB, "overlap", 0, 0);
            m_overlapAmount.SaveSubsetMembership = SaveSubset.ApplicationSetup;
            m_overlapAmount.SetUnits(UnitsType.None);
            m_overlapAmount.SetDisplayAttributes(
                new DisplayAttributes("Overlap", UnitsType.None, MetricPrefix.None, RoundMode.Fixed));
            m_overlapAmount.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            AddChild(m_overlapAmount);

            // Not saved, since UpdateAxisWindowOffset recomputes it from m_vertOffset whenever
            // that cell's value changes.
            m_axisWindowOffset = new NumericCell(ISDB, "aOffset", 0, 0);
            m_axisWindowOffset.Savable = false;
            m_axisWindowOffset.UpdateFunction = UpdateAxisWindowOffset;
            m_axisWindowOffset.MakeDependentOn(m_vertOffset);
            AddChild(m_axisWindowOffset);

            // Not saved, since UpdateAxisWindowScale recomputes it from m_vertScale.
            m_axisWindowScale = new NumericCell(ISDB, "aScale", 0, 0);
            m_axisWindowScale.Savable = false;
            m_axisWindowScale.UpdateFunction = UpdateAxisWindowScale;
            m_axisWindowScale.MakeDependentOn(m_vertScale);
            AddChild(m_axisWindowScale);

            // Defaults to true, which agrees with the default scale of zero under the rule in
            // UpdateZoomModeOut.
            m_zoomModeOut = new BooleanCell(ISDB, "zoomOutMode", true, true);
            m_zoomModeOut.UpdateFunction = UpdateZoomModeOut;
            m_zoomModeOut.MakeDependentOn(m_vertScale);
            AddChild(m_zoomModeOut);

            // Puts the shared spectrum-analyzer cells into this measurement's application setup
            // without becoming their parent. The composite is not defaultable, so ResetToDefaults
            // resets the shared cells explicitly instead.
            CompositeCell sharedCell = new CompositeCell(ISDB, "SharedCells");
            sharedCell.SaveSubsetMembership = SaveSubset.ApplicationSetup;
            sharedCell.Defaultable = false;

            AddChild(sharedCell);
            sharedCell.AddChildNotParent(m_sharedCells.SpecanParameterCells);

            // The trace cells receive this object as their parameters. m_traceParameters then
            // wraps their trace list.
            m_traceCells = new SpectrogramTracesCells(ISDB, "spectrogramTraceParams", this);
            AddChild(m_traceCells);

            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            AddChild(m_traceParameters);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Applies the current power-unit formatting once at setup, because UpdateColorRange
            // reformats only when PowerUnits changes later.
            UpdateColorRangeForNewUnits(m_colorMapMax);
            UpdateColorRangeForNewUnits(m_colorMapMin);

            // These dependencies make Update run with change reasons for the frequency reset-scale
            // cell and the trace cells.
            MakeDependentOn(FrequencyAutoScale);

            MakeDependentOn(m_traceCells);

            // The TraceContent dependency is what lets UpdateTraceRecalled switch these three
            // cells to read-only for a recalled trace.
            m_vertScale.MakeDependentOn(m_traceCells.Trace.TraceContent);
            m_vertAutoScale.MakeDependentOn(m_traceCells.Trace.TraceContent);
            m_vertOffset.MakeDependentOn(m_traceCells.Trace.TraceContent);

            AddParameterForSettingsChange(m_traceCells.Trace.Processing);
            AddParameterForSettingsChange(m_traceCells.Trace.Detection);

            // Reanalysis wiring exists only when the analysis supports it. The reset flag follows
            // the acquisition and frame bounds and the Run state.
            if (m_reanalysis != null)
            {
                MakeDependentOn(m_reanalysis.Start);
                m_resetVerticalOffset.MakeDependentOn(m_reanalysis.AcquisitionStart);
                m_resetVerticalOffset.MakeDependentOn(m_reanalysis.AcquisitionStop);
                m_resetVerticalOffset.MakeDependentOn(m_reanalysis.FrameStart);
                m_resetVerticalOffset.MakeDependentOn(m_reanalysis.FrameStop);
                m_resetVerticalOffset.MakeDependentOn(Analysis.SystemParameters.Run);
            }

            AddParameterForSettingsChange(m_zoomModeOut, false);
            AddParameterForSettingsChange(m_vertOffset, false);
            AddParameterForSettingsChange(m_overlapEnable, false);
            AddParameterForSettingsChange(m_vertScale, false);

            AddParameterForSettingsChange(m_traceCells.Trace.ResetProcessing);
            AddParameterForSettingsChange(m_vertAutoScale, false);
            AddParameterForSettingsChange(FrequencyAutoScale, false);
        }

        public override void SetPrimaryMeasurement(bool primary)
        {
            // Primary status is kept on the shared spectrum-analyzer cells rather than on this
            // object.
            m_sharedCells.SpecanParameterCells.SetPrimaryMeasurement(primary);
        }

        public override string SaveTraceFileExtension
        {
            // Saving and recalling traces use the same extension.
            get { return SpectrogramTracesCells.TraceFileExtension; }
        }

        public override string RecallTraceFileExtension
        {
            get { return SpectrogramTracesCells.TraceFileExtension; }
        }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            // The database's Default sets its Defaulting flag around this call; here only the
            // constraint resolution is suspended (and given back) for the batch.
            using (ITransaction t = ISDB.BeginImplicitTransaction())
            {
                // The previous suspension state is captured so the finally block can restore it,
                // even if a caller had already suspended resolution.
                bool wasSuspended = ISDB.SuspendConstraintResolution;
                ISDB.SuspendConstraintResolution = true;
                try
                {
                    // Resetting the frequency scale is requested through the reset cell rather
                    // than by writing scale and offset directly.
                    m_freqScaleCells.ResetScaleCell.Value = true;
                    // Defaultable is captured and written back so resetting the shared cells
                    // leaves that flag as it was.
                    bool wasDefaultable = m_sharedCells.Defaultable;
                    m_sharedCells.ResetToDefaults();
                    m_sharedCells.Defaultable = wasDefaultable;

                    // The intensity color gradient is reset only when the running system is an
                    // ILancerSystem with global parameters.
                    ILancerSystem sys = RSASystem.System as ILancerSystem;
                    if (sys != null && sys.GlobalHIParameters != null)
                    {
                        (sys.GlobalHIParameters.IntensityColorGradient as Cell).MakeDefaultCurrent();
                    }
                }
                finally
                {
                    ISDB.SuspendConstraintResolution = wasSuspended;
                }
            }
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            base.Restore(archive, restoreWhat);
            // After a restore, the vertical scale and offset go back to defaults unless a setup is
            // being restored.
            RestoreResetScale();
        }

        public override void MakeDefaultCurrent()
        {
            base.MakeDefaultCurrent();
            RestoreResetScale();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Reports that the spectrogram no longer uses CISPR detectors, passing no detector
            // list.
            m_sharedCells.SpecanParameterCells.CISPRDetectorUsage(SpectrogramMeasurement.MeasId, false, null);
        }

        public override void Update()
        {
            base.Update();

            // A vertical scale change is flagged as a parameter change, while offset and other
            // vertical changes go through AddParameterForSettingsChange.
            if (ISDB.CellChangeReasonIncludes(m_vertScale, ChangeReason.ValueChanged))
            {
                ParameterChanged.Value = true;
            }

            if (ISDB.ParameterChangeReasonIncludes(FrequencyAutoScale, ChangeReason.ValueChanged))
            {
                // A change on the frequency reset-scale cell asks the shared cells to reset
                // acquisition settings.
                m_sharedCells.SpecanParameterCells.ResetAcqSettings = true;
            }

            if (ISDB.CellChangeReasonIncludes(m_traceCells, ChangeReason.ValueChanged))
            {
                // Any value change in the trace cells re-reports which CISPR detectors this
                // measurement uses.
                m_sharedCells.SpecanParameterCells.CISPRDetectorUsage(SpectrogramMeasurement.MeasId, true,
                                                                      m_traceCells.CISPRDetectorsInUse);
            }
            // The offset is cleared only when reanalysis Start has just turned true and a reset is
            // pending. Clearing the flag afterwards makes it happen once per pending change.
            if (m_reanalysis != null &&
                ISDB.ParameterChangeReasonIncludes(m_reanalysis.Start, ChangeReason.ValueChanged) &&
                m_reanalysis.Start.Value && m_resetVerticalOffset.Value)
            {
                m_vertOffset.Value = 0;
                m_resetVerticalOffset.Value = false;
            }
        }

        private void UpdateVertScale(Cell _cell)
        {
            // Read-only handling comes first; the limits are updated independently of it.
            UpdateTraceRecalled(_cell);

            // For example, a zoom-in maximum of 5 gives a scale maximum of 4 (zoom factor 5), and
            // a zoom-out maximum of 5 gives a scale minimum of -4.
            if (ISDB.CellChangeReasonIncludes(m_zoomIn, ChangeReason.ValueChanged))
                m_vertScale.InternalSetMaximum(m_zoomIn.MaximumDecimal - 1);
            if (ISDB.CellChangeReasonIncludes(m_zoomOut, ChangeReason.ValueChanged))
                m_vertScale.InternalSetMinimum(-(m_zoomOut.MaximumDecimal - 1));
        }

        private void UpdateColorRange(Cell _cell)
        {
            // The cell that just changed is pulled to the other bound. For example, with the
            // maximum at -50, setting the minimum to -40 sets it back to -50. If neither cell is
            // flagged as changed, the values stay crossed.
            if (m_colorMapMin.ValueDecimal > m_colorMapMax.ValueDecimal)
            {
                if (ISDB.CellChangeReasonIncludes(m_colorMapMin, ChangeReason.ValueChanged))
                    m_colorMapMin.ValueDecimal = m_colorMapMax.ValueDecimal;
                else if (ISDB.CellChangeReasonIncludes(m_colorMapMax, ChangeReason.ValueChanged))
                    m_colorMapMax.ValueDecimal = m_colorMapMin.ValueDecimal;
            }

            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.PowerUnits, ChangeReason.ValueChanged))
            {
                // Only the cell whose update is running is reformatted. Each color cell depends on
                // PowerUnits, so each one gets its own call.
                UpdateColorRangeForNewUnits(_cell as NumericCell);
            }
        }

        private void UpdateColorRangeForNewUnits(NumericCell colorMapCell)
        {
            UnitsType newUnits;
            MetricPrefix newPrefix;
            RoundMode newRoundMode;
            int newPrecision;
            // Units, prefix, rounding and precision all come from the selected power unit, so the
            // color bounds display like other amplitudes.
            PowerUnitsFormatHelper.GetFormatParameters(
                AnalysisParameters.PowerUnits.Value, out newUnits, out newPrefix,
                out newRoundMode, out newPrecision);

            colorMapCell.SetNumericDisplayAttributes(newUnits, newPrefix, newRoundMode, newPrecision);
        }

        private void UpdateZoomModeOut(Cell _cell)
        {
            // Zero counts as zoom out, matching a zoom factor of one.
            if (ISDB.CellChangeReasonIncludes(m_vertScale, ChangeReason.ValueChanged))
                m_zoomModeOut.Value = m_vertScale.Value <= 0;
        }

        private void UpdateVerticalAutoScale(Cell _cell)
        {
            UpdateTraceRecalled(_cell);

            // Only a switch to true requests an auto-scale from the result trace; writing false
            // requests nothing.
            if (ISDB.CellChangeReasonIncludes(m_vertAutoScale, ChangeReason.ValueChanged) && m_vertAutoScale.Value)
                m_resultCells.Trace.OutstandingRequestAutoScale = true;
        }

        private void UpdateTraceRecalled(Cell _cell)
        {
            // Re-evaluated only when TraceContent changes. The cell is read-only while trace data
            // is restored from a file and writable for any other source.
            if (ISDB.ParameterChangeReasonIncludes(m_traceCells.Trace.TraceContent, ChangeReason.ValueChanged))
                _cell.ReadOnly = m_traceCells.Trace.TraceContent.Value == TraceDataSource.RestoreFromFile;
        }

        private void UpdateAxisWindowOffset(Cell _cell)
        {
            // The value is copied before the range is. Both happen only on a value change of the
            // vertical offset.
            if (ISDB.CellChangeReasonIncludes(m_vertOffset, ChangeReason.ValueChanged))
                m_axisWindowOffset.ValueDecimal = m_vertOffset.ValueDecimal;
            if (ISDB.CellChangeReasonIncludes(m_vertOffset, ChangeReason.ValueChanged))
                m_axisWindowOffset.SetRangeDecimal(m_vertOffset.MinimumDecimal, m_vertOffset.MaximumDecimal);
        }

        private void UpdateAxisWindowScale(Cell _cell)
        {
            // The range is copied before the value so the mirrored value fits the new limits.
            // During a setup restore the range is reset first.
            if (ISDB.CellChangeReasonIncludes(m_vertScale, ChangeReason.ValueChanged))
                m_axisWindowScale.SetRangeDecimal(m_vertScale.MinimumDecimal, m_vertScale.MaximumDecimal);
            if (ISDB.CellChangeReasonIncludes(m_vertScale, ChangeReason.ValueChanged))
            {
                if (RestoringSetup)
                    m_axisWindowScale.InternalResetRange();

                m_axisWindowScale.ValueDecimal = m_vertScale.ValueDecimal;
            }
        }

        private void UpdateResetVerticalOffset(Cell _cell)
        {
            // A remote command's thread has no client context.
            if (m_reanalysis == null || ClientContext.ClientID?.TypeOfClient == ClientType.System
                || RSASystem.System.RestoreInProgress != RestoreTypeInProgress.None)
                return;

            // Any change to the acquisition or frame bounds marks the vertical offset for reset at
            // the next reanalysis start.
            if (ISDB.ParameterChangeReasonIncludes(m_reanalysis.AcquisitionStart, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_reanalysis.AcquisitionStop, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_reanalysis.FrameStart, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_reanalysis.FrameStop, ChangeReason.ValueChanged))
                m_resetVerticalOffset.Value = true;

            // Checked after the bounds, so a Run switching to true in the same pass cancels a
            // reset marked just above.
            if (ISDB.ParameterChangeReasonIncludes(Analysis.SystemParameters.Run, ChangeReason.ValueChanged) &&
                Analysis.SystemParameters.Run.Value)
                m_resetVerticalOffset.Value = false;
        }
        // only reset vertScale to default when we are being "new" instrument
        private void RestoreResetScale()
        {
            // During a setup restore the saved scale and offset are kept.
            if (!RestoringSetup)
            {
                m_vertScale.MakeDefaultCurrent();
                m_vertOffset.MakeDefaultCurrent();
            }
        }

        #region IAxisWindow Members

        double IAxisWindow.PivotPosition
        {
            // Stored in a plain field with no transaction, unlike the pivot line properties.
            get { return m_vertPivotPosition; }
            set { m_vertPivotPosition = value; }
        }

        INumericParameter IAxisWindow.Scale
        {
            get { return m_axisWindowScale; }
        }

        INumericParameter IAxisWindow.Offset
        {
            get { return m_axisWindowOffset; }
        }

        OffsetMode IAxisWindow.OffsetMode
        {
            // Offsets are measured from the beginning of the axis.
            get { return OffsetMode.Beginning; }
        }

        void IAxisWindow.ResetWindow()
        {
            // One explicit transaction applies both writes together. A scale of zero gives zoom
            // factor 1, and UpdateZoomModeOut then sets zoom-out mode.
            using (ISDB.BeginTransaction())
            {
                VerticalOffset.Value = 0;
                VerticalScale.Value = 0;
            }
        }

        bool IAxisWindow.SuspendAnalysisDuringDrag
        {
            // Analysis keeps running while the vertical window is dragged.
            get { return false;}
        }
        #endregion
    }
}
