using System;
using System.Collections.Generic;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrumMeasurementsSharedParameterCells : ParameterCellsBase
    {
        #region Member Data

        private FrequencyControlCells m_freqCells;              // Frequency control settings, center frequency, span, and other parameters
        private BooleanCell m_setMaxSpan;                       // Utility button for setting maximum span

        private BooleanCell m_cisprMode;                        // True when CISPR mode is active
        private NumericCell m_rbwExternal;                      // Resolution bandwidth controlled by UI.
        private NumericCell m_rbw_CISPR;                        // Resolution bandwidth used in CISPR mode configurations.
        private NumericCell m_rbw_NonCISPR;                     // Resolution bandwidth used in non-CISPR mode configurations.
        private EnumCell<RBW_WindowType> m_windowTypeExternal;  // The RBW window type controlled by the UI.
        private EnumCell<RBW_WindowType> m_windowType_CISPR;    // RBW window type used in CISPR mode configurations.
        private EnumCell<RBW_WindowType> m_windowType_NonCISPR; // RBW window type used in non-CISPR mode configurations.
        private BooleanCell m_rbwModeExternal;                  // Mode of RBW controlled by the UI.
        private BooleanCell m_rbwMode_CISPR;                    // RBW mode used in CISPR mode configurations.
        private BooleanCell m_rbwMode_NonCISPR;                 // RBW mode used in non-CISPR mode configurations.

        private BooleanCell m_vbwEnableExternal;                // Enables/disables Video Bandwidth Averaging controlled by the UI
        private BooleanCell m_vbwEnable_NonCISPR;               // Enables/disables Video Bandwidth Averaging used in non-CISPR mode configuration
                                                                // Video Bandwidth Averaging is not used in CISPR mode, thus it has no internal CISPR counterpart.
        
        private NumericCell m_vbw;                              // Video bandwidth

        private NumericCell m_spanToRBWRatio;                   // The span-to-resolution-bw ratio to be maintained when RBW coupling is enabled
        
        private EnumCell<SignalPathSelection> m_signalPath;

        // Ogram Specific parameters
        private NumericCell m_selectedSpectrogramLine;          // This cell displays the spectrogram line selected
        private StringCell m_selectedSpectrogramTraceInfo;      // This cell displays the Selected spectrogram line's information, like Frequency, Time
        private StringCell m_selectedLineTime;
        private BooleanCell m_disableOgramTrace;                // Disable/Enable spectrogram trace export
        private EnumCell<SpectrumTracePoints> m_tracePoints;
        private IStringParameter m_spectrogramTraceSettingsDescription;

        private BooleanCell m_quasiPeakInUse;
        private BooleanCell m_onlyPeakInUse;

        private NumericCell m_maxRealtimeSpan;

        private volatile bool m_resetAcqSettingsForReanalysis;  // Allow acq parameters to be re-analyzed.

        private SelectedSpectrogramTraceCells m_selectedSpectrogramResultParameters;

        private AxisWindow m_xAxisWindow;                       // single axis window created from center cell & span range of my frequency control

        #endregion Member Data

        #region CISPR Support

        private Dictionary<string, TraceDetection[]> m_cisprDetectorsInUse = new Dictionary<string, TraceDetection[]>();   // Used for determining spectrum mode
        private double m_maxRealtimeBw;

        public delegate double GetCISPR_RBW(double centerFrequency, out double min, out double max);

        /// <summary>
        /// Any detector not listed falls back to AVG.
        /// </summary>
        public static DetectorType ConvertTraceDetection(TraceDetection detector)
        {
            var dslDetector = DetectorType.Average;
            switch (detector)
            {
                case TraceDetection.Average:
                    dslDetector = DetectorType.Average;
                    break;

                case TraceDetection.PositiveAndNegativePeak:
                    dslDetector = DetectorType.MaxMin;
                    break;

                case TraceDetection.PositivePeak:
                    dslDetector = DetectorType.Max;
                    break;

                case TraceDetection.CISPRAvg:
                    dslDetector = DetectorType.CISPRAvg;
                    break;

                case TraceDetection.CISPRQuasiPeak:
                    dslDetector = DetectorType.CISPRQPk;
                    break;

                case TraceDetection.NegativePeak:
                    dslDetector = DetectorType.Min;
                    break;

                case TraceDetection.Sample:
                    dslDetector = DetectorType.Sample;
                    break;
            }

            return dslDetector;
        }

        #endregion CISPR Support

        #region Constructor/Destructor/Initialization

        /// <summary>
        /// 
        /// </summary>
        /// <param name="db"></param>
        /// <param name="analysis"></param>
        internal SpectrumMeasurementsSharedParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name, analysis)
        {
        }
        
        /// <summary>
        /// 
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // create my frequency control; this includes start, stop, center, range (span), and step size
            m_freqCells = new FrequencyControlCells(ISDB, 1000000000m, true, "specan");
            m_freqCells.StepSize.SaveSubsetMembershipDontInherit = SaveSubset.SavedSetup;
            m_freqCells.SaveSubsetMembership |= SaveSubset.SavedSetup;
            m_freqCells.CenterCell.SetDisplayAttributes("Center Frequency");
            m_freqCells.RangeCell.SetDisplayAttributes("Span");

            AddChild(m_freqCells);

            // create utility cell for setting max span
            m_setMaxSpan = new BooleanCell(ISDB, "setMaxSpan", false, false);
            m_setMaxSpan.Savable = false;                                   // hide setMaxSpan trait
            m_setMaxSpan.Defaultable = false;
            m_setMaxSpan.Touchable = false;
            m_setMaxSpan.AlwaysChanged = true;
            m_setMaxSpan.UpdateFunction = UpdateSetMaxSpan;
            // The cell depends on itself so that its own value change runs UpdateSetMaxSpan.
            // AlwaysChanged makes a repeat press fire again.
            m_setMaxSpan.MakeDependentOn(m_setMaxSpan);
            AddChild(m_setMaxSpan);

            // NBW Ratio parameter.            
            m_spanToRBWRatio = new NumericCell(ISDB, "spanToRBWRatio", 100, 100);
            // The ratio is an integer from 20 to 1000. Example: a 1 MHz span at ratio 20 gives a
            // 50 kHz auto RBW.
            m_spanToRBWRatio.InitRange(20, 1000);
            m_spanToRBWRatio.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
            m_spanToRBWRatio.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr125);
            m_spanToRBWRatio.InitIncrementSize(IncrementPolicySet.Fine, 1.0m);
            m_spanToRBWRatio.IntegerMode = true;

            AddChild(m_spanToRBWRatio);
            
            // RBW cells
            m_rbwExternal = new NumericCell(ISDB, "rbwExternal", 10000, 10000);
            m_rbwExternal.InheritSaveSubsetMembership = false;
            m_rbwExternal.SaveSubsetMembership = SaveSubset.SavedSetup;
            m_rbwExternal.Defaultable = false;                                              // Default behavior
            m_rbwExternal.Touchable = false;
            m_rbwExternal.InitializeAuto(false, false);                                     // Initial value of the cell
            m_rbwExternal.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_rbwExternal.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_rbwExternal.InitIncrementSize(IncrementPolicySet.Fine, .01m);
            m_rbwExternal.SetDisplayAttributes(new DisplayAttributes("Res BW", "Resolution Bandwidth", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Decimal, 3));
            m_rbwExternal.UpdateFunction = UpdateResolutionBandwidthExternal;

            AddChild(m_rbwExternal);

            m_rbw_NonCISPR = new NumericCell(ISDB, "rbw", 10000, 10000);
            m_rbw_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.SavedSetup;
            m_rbw_NonCISPR.InitializeAuto(false, true);
            m_rbw_NonCISPR.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_rbw_NonCISPR.InitRange(1, 10e6m);
            m_rbw_NonCISPR.UpdateFunction = UpdateResolutionBandwidth_NonCISPR;
            
            AddChild(m_rbw_NonCISPR);

            m_rbw_CISPR = new NumericCell(ISDB, "rbw_cispr", 10000, 10000);
            m_rbw_CISPR.SaveSubsetMembershipDontInherit = SaveSubset.SavedSetup;
            m_rbw_CISPR.InitializeAuto(false, true);                                        // Initial value of the cell
            m_rbw_CISPR.InitRange(1, 10e6m);                                                 // Initial range of the cell
            m_rbw_CISPR.UpdateFunction = UpdateResolutionBandwidth_CISPR;

            AddChild(m_rbw_CISPR);
            
            // Window cells
            m_windowTypeExternal = new EnumCell<RBW_WindowType>(ISDB, "winExternal", RBW_WindowType.Kaiser, RBW_WindowType.Kaiser);
            m_windowTypeExternal.InheritSaveSubsetMembership = false;
            m_windowTypeExternal.SaveSubsetMembership = SaveSubset.SavedSetup;
            m_windowTypeExternal.Defaultable = false;                                       // Default behavior
            m_windowTypeExternal.Touchable = false;
            m_windowTypeExternal.SetDisplayAttributes("Window", "RBW Window Type");
            m_windowTypeExternal.UpdateFunction = UpdateWindowTypeExternal;

            AddChild(m_windowTypeExternal);

            m_windowType_NonCISPR = new EnumCell<RBW_WindowType>(ISDB, "win", RBW_WindowType.Kaiser, RBW_WindowType.Kaiser)
                                        {
                                            SaveSubsetMembershipDontInherit = SaveSubset.SavedSetup,
                                            UpdateFunction = UpdateWindowTypeInternal,
                                            Range = new[]
                                                        {
                                                            RBW_WindowType.FlatTop,
                                                            RBW_WindowType.Gaussian,
                                                            RBW_WindowType.BlackmanHarris,
                                                            RBW_WindowType.Kaiser,
                                                            RBW_WindowType.FourTermMinimumSidelobe,
                                                            RBW_WindowType.Hamming
                                                        }
                                        };

            AddChild(m_windowType_NonCISPR);
            
            m_windowType_CISPR = new EnumCell<RBW_WindowType>(ISDB, "win_cispr", RBW_WindowType.CISPR, RBW_WindowType.CISPR)
                                     {
                                         SaveSubsetMembershipDontInherit = SaveSubset.SavedSetup,
                                         UpdateFunction = UpdateWindowTypeInternal,
                                         Range = new[] { RBW_WindowType.CISPR }
                                     };

            AddChild(m_windowType_CISPR);

            // Resolution bandwidth mode cells
            m_rbwModeExternal = new BooleanCell(ISDB, "rbwModeExternal", true, true);
            m_rbwModeExternal.Savable = false;                                             // hide rbwMode traits
            m_rbwModeExternal.Defaultable = false;
            m_rbwModeExternal.Touchable = false;
            m_rbwModeExternal.UpdateFunction = UpdateRBWModeExternal;

            AddChild(m_rbwModeExternal);

            m_rbwMode_NonCISPR = new BooleanCell(ISDB, "rbwMode", true, true);
            m_rbwMode_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.SavedSetup;
            m_rbwMode_NonCISPR.UpdateFunction = UpdateRBWModeInternal;

            AddChild(m_rbwMode_NonCISPR);

            // CISPR RBW mode is read-only and starts false; auto coupling in CISPR is driven by
            // ForcedAutoValue and the Auto flag instead.
            m_rbwMode_CISPR = new BooleanCell(ISDB, "rbwMode_cispr", false, false);             // true for auto-coupling of RBW.
            m_rbwMode_CISPR.ReadOnly = true;
            m_rbwMode_CISPR.SaveSubsetMembershipDontInherit = SaveSubset.SavedSetup;
            m_rbwMode_CISPR.UpdateFunction = UpdateRBWModeInternal;

            AddChild(m_rbwMode_CISPR);

            m_signalPath = new EnumCell<SignalPathSelection>(ISDB, "signalPath", SignalPathSelection.Auto, SignalPathSelection.Auto);
            m_signalPath.SetDisplayAttributes("RF/IF Optimization");
            m_signalPath.SaveSubsetMembership |= SaveSubset.SavedSetup;

            AddChild(m_signalPath);
            
            m_cisprMode = new BooleanCell(ISDB, "cispr", false, false);
            AddChild(m_cisprMode);

            // Controls
            m_selectedSpectrogramLine = new NumericCell(ISDB, "selLine", 0, 0);
            m_selectedSpectrogramLine.Savable = false;                                       // Do not save/recall the Line#.
            m_selectedSpectrogramLine.Defaultable = false;                                   // Do not Default
            m_selectedSpectrogramLine.Touchable = false;
            m_selectedSpectrogramLine.IntegerMode = true;
            m_selectedSpectrogramLine.Minimum = 0;
            m_selectedSpectrogramLine.SetDisplayAttributes(new DisplayAttributes("Selected Line", UnitsType.None, MetricPrefix.None, RoundMode.Significant, 0));
            m_selectedSpectrogramLine.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr125);
            m_selectedSpectrogramLine.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
            m_selectedSpectrogramLine.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_selectedSpectrogramLine.InitIncrementSize(IncrementPolicySet.Coarse, 10);

            AddChild(m_selectedSpectrogramLine);

            m_selectedSpectrogramTraceInfo = new StringCell(ISDB, "SelectedSpectrogramTraceInformation", string.Empty, string.Empty);
            m_selectedSpectrogramTraceInfo.Savable = false;                                  
            m_selectedSpectrogramTraceInfo.Touchable = false;                                
            
            AddChild(m_selectedSpectrogramTraceInfo);

            m_selectedLineTime = new StringCell(ISDB, "SelectedLineTime", string.Empty, string.Empty);
            m_selectedLineTime.Savable = false;
            m_selectedLineTime.Touchable = false;

            AddChild(m_selectedLineTime);

            m_disableOgramTrace = new BooleanCell(ISDB, "DisableSpectrogramTrace", true, true);
            m_disableOgramTrace.Savable = false;
            m_disableOgramTrace.Defaultable = false;
            AddChild(m_disableOgramTrace);

            m_tracePoints = new EnumCell<SpectrumTracePoints>(ISDB, "tracePoints", SpectrumTracePoints.Points801, SpectrumTracePoints.Points801);
            AddChild(m_tracePoints);
            
            // Spectrogram trace
            m_selectedSpectrogramResultParameters = new SelectedSpectrogramTraceCells(ISDB,
                                                                                      "trace5",
                                                                                      "Spectrogram Trace",
                                                                                      TraceSelection.Trace5,
                                                                                      SpectrumAnalyzerTracesCells.TraceFileExtension,
                                                                                      null,
                                                                                      false,
                                                                                      true);
            m_selectedSpectrogramResultParameters.UpdateFunction = UpdateSelectedSpectrogramResultParameters;
            // Its validity follows DisableSpectrogramTrace, which is not defaulted either.
            ((Cell)m_selectedSpectrogramResultParameters.Valid).Defaultable = false;
            AddChild(m_selectedSpectrogramResultParameters);

            // indicate whether or not Quasi Peak detection is being used
            m_quasiPeakInUse = new BooleanCell(ISDB, "qpInUse", false, false);
            m_quasiPeakInUse.Savable = false;
            m_quasiPeakInUse.Defaultable = false;
            m_quasiPeakInUse.Touchable = false;
            AddChild(m_quasiPeakInUse);

            // indicate whether or not Peak detection is being used
            m_onlyPeakInUse = new BooleanCell(ISDB, "cisprPkOnly", false, false);
            m_onlyPeakInUse.Savable = false;
            m_onlyPeakInUse.Defaultable = false;
            m_onlyPeakInUse.Touchable = false;
            AddChild(m_onlyPeakInUse);
            
            m_vbwEnableExternal = new BooleanCell(ISDB, "vidBwExternal", false, false);
            m_vbwEnableExternal.SaveSubsetMembership = SaveSubset.SavedSetup;
            m_vbwEnableExternal.Defaultable = false;                                              // Default behavior
            m_vbwEnableExternal.Touchable = false;
            m_vbwEnableExternal.SetDisplayAttributes("Video Bandwidth Enable");
            m_vbwEnableExternal.UpdateFunction = UpdateVideoBandwidthEnableExternal;

            AddChild(m_vbwEnableExternal);

            m_vbwEnable_NonCISPR = new BooleanCell(ISDB, "vidBw_nonCispr", false, false);
            m_vbwEnable_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.SavedSetup;
            m_vbwEnable_NonCISPR.UpdateFunction = UpdateVideoBandwidthEnableInternal;

            AddChild(m_vbwEnable_NonCISPR);

            m_vbw = new NumericCell(ISDB, "vidBW", -1, -1);
            m_vbw.SaveSubsetMembership |= SaveSubset.SavedSetup;
            m_vbw.SetDisplayAttributes(new DisplayAttributes("Video Bandwidth", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 0));
            m_vbw.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_vbw.InitProportionalIncrementPolicy(IncrementPolicySet.Fine, +0.01m);
            m_vbw.UpdateFunction = UpdateVideoBandwidth;

            AddChild(m_vbw);
            
            m_maxRealtimeSpan = new NumericCell(ISDB, "maxRtSpan", 0, 0);
            m_maxRealtimeSpan.Savable = false;      // value is set or determined by measurements; never saved or loaded
            AddChild(m_maxRealtimeSpan);

            // axis window for my frequency controls
            m_xAxisWindow = new AxisWindow(CenterFrequency, Span, OffsetMode.Mid, null);
            // Dragging the axis window is suspended, so the frequency cells are not changed by
            // drags on it.
            m_xAxisWindow.SetDragSuspension(true);
        }
        
        /// <summary>
        /// 
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            MakeDependentOn(m_cisprMode);
            // The external/internal links are wired here for the CISPR mode in force at start-up,
            // before any mode change arrives.
            ChangeCISPRMode(m_cisprMode.Value);

            // Updates depending on Range and RBW mode
            m_rbw_NonCISPR.MakeDependentOn(m_rbw_NonCISPR);
            m_rbw_NonCISPR.MakeDependentOn(m_rbwMode_NonCISPR);
            m_rbw_NonCISPR.MakeDependentOn(AnalysisParameters.MeasurementBandwidth);
            m_rbw_NonCISPR.MakeDependentOn(Span);
            m_rbw_NonCISPR.MakeDependentOn(SpanToRBWRatio);
            m_rbw_NonCISPR.MakeDependentOn(m_maxRealtimeSpan); //SCPI defaulting

            // Updates depending on Range and RBW mode
            m_rbw_CISPR.MakeDependentOn(m_rbw_CISPR);
            m_rbw_CISPR.MakeDependentOn(m_freqCells.CenterCell);
            m_rbw_CISPR.MakeDependentOn(m_quasiPeakInUse);
            m_rbw_CISPR.MakeDependentOn(Span);
            m_rbw_CISPR.MakeDependentOn(m_maxRealtimeSpan); //SCPI defaulting
            
            // Re-evaluate when the maximum realtime bandwidth is requested
            MakeDependentOn(AnalysisParameters.SetMaximumRealtimeBandwidth);

            // Video Bandwidth changes depending on RBW Ratio
            m_vbw.MakeDependentOn(m_rbw_NonCISPR);
            
            SelectedSpectrogramTraceParameters.MakeDependentOn(DisableSpectrogramTrace);
            
            // Parameters that require re-acquisition and/or re-analysis of data.
            AddParameterForSettingsChange(m_freqCells.CenterCell);
            AddParameterForSettingsChange(m_freqCells.RangeCell);

            AddParameterForSettingsChange(m_rbwExternal);
            AddParameterForSettingsChange(m_windowTypeExternal);
            AddParameterForSettingsChange(m_rbwModeExternal);
            AddParameterForSettingsChange(m_signalPath);

            AddParameterForSettingsChange(m_onlyPeakInUse);

            AddParameterForSettingsChange(m_vbw);
            AddParameterForSettingsChange(m_vbwEnableExternal);
            
            // This affects BW correction values (among other things)
            AddParameterForSettingsChange(AnalysisParameters.ExternalCorrections.TraceCorrectionsInUse);
        }

        /// <summary>
        /// 
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            
            // Cell to mirror the SA cell, to keep Spectrum CF and Measurement CF always the same.
            LinkCell linkSpectrumCFtoMeasurementFrequency = new LinkCell(
                ISDB,
                "LinkSpectrumCFtoMeasurementFrequency", 
                m_freqCells.CenterCell, 
                AnalysisParameters.SpectrumCenterFrequency as NumericCell,
                LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Value);
            
            LinkCell linkMeasurementFrequencyToSpectrumCF = new LinkCell(
                ISDB,
                "LinkMeasurementFrequencyToSpectrumCF",
                AnalysisParameters.SpectrumCenterFrequency as NumericCell,
                m_freqCells.CenterCell,
                LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Value);
            
            AddChild(linkSpectrumCFtoMeasurementFrequency);
            AddChild(linkMeasurementFrequencyToSpectrumCF);

            // The span minimum follows the measurement bandwidth, so span cannot go below the
            // bandwidth being measured.
            LinkCell linkMySpanMinimumToMeasBW = new LinkCell(ISDB, "LinkMySpanMinimumToMeasBW",
                m_freqCells.RangeCell, AnalysisParameters.MeasurementBandwidth, LinkCell.TrackWhat.Minimum);
            AddChild(linkMySpanMinimumToMeasBW);
            
            LinkCell linkMySpanToSpectrumSpan = new LinkCell(ISDB, "LinkMySpanToSpectrumSpan",
                m_freqCells.RangeCell, AnalysisParameters.SpectrumSpan as NumericCell, LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Value);
            LinkCell linkSpectrumSpanToMySpan = new LinkCell(ISDB, "LinkSpectrumSpanToMySpan",
                AnalysisParameters.SpectrumSpan as NumericCell, m_freqCells.RangeCell, LinkCell.TrackWhat.Value);
            AddChild(linkMySpanToSpectrumSpan);
            AddChild(linkSpectrumSpanToMySpan);

            LinkCell linkSpectrumStepToGlobalStep = new LinkCell(ISDB, "LinkSpectrumStepToGlobalStep",
                m_freqCells.StepSize, AnalysisParameters.MeasurementFrequencyStepSize as NumericCell,
                (LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Range | LinkCell.TrackWhat.DisplayAttributes));
            AddChild(linkSpectrumStepToGlobalStep);
        }

        /// <summary>
        /// This method is called on a SCPI preset, which is typically performed *after* a SCPI state load.
        /// We need to guard our cells against resetting values that we don't want defaulted when performing
        /// a preset.  Although not commonly used, this cell may occur in a *RST stimulus file.
        /// </summary>
        /// <param name="archive">archive of cell values</param>
        /// <param name="restoreWhat">save subset</param>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // Make sure we're not in CISPR mode. This is needed because a *preset overwrites it 
            // with a value that may be in the archive.
            m_cisprMode.Value = false;

            base.Restore(archive, restoreWhat);
        }
        
        /// <summary>
        /// 
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // CleanUp m_xAxisWindow
            if (m_xAxisWindow != null)
            {
                m_xAxisWindow.Dispose();
            }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public override void Update()
        {
            // A CISPR mode change rewires the external cells to the other internal set before the
            // base update runs, so dependents read the right source.
            if (ISDB.CellChangeReasonIncludes(m_cisprMode, ChangeReason.ValueChanged))
            {
                ChangeCISPRMode(m_cisprMode.Value);
            }

            // A zero m_maxRealtimeBw means no realtime bandwidth has been supplied, and the span
            // is left unchanged.
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.SetMaximumRealtimeBandwidth, ChangeReason.ValueChanged) &&
                (m_maxRealtimeBw != 0.0))
            {
                m_freqCells.RangeCell.Value = m_maxRealtimeBw;
            }

            base.Update();
        }
        
        #endregion Constructor/Destructor/Initialization

        #region Resolution Bandwidth

        /// <summary>
        /// Update the external (hardware) non-CISPR RBW setting (value, auto mode, or range) if
        /// RBW ranging or set value changes.
        /// </summary>
        /// <param name="_cell"></param>
        private void UpdateResolutionBandwidthExternal(Cell _cell)
        {
            bool cisprMode = m_cisprMode.Value;
            
            // update range if changed
            if ( (cisprMode && ISDB.CellChangeReasonIncludes(m_rbw_CISPR, ChangeReason.Change4)) ||
                (!cisprMode && ISDB.CellChangeReasonIncludes(m_rbw_NonCISPR, ChangeReason.Change4)))
            {
                SetRBWExternalRange(cisprMode);
            }

            // update value if changed
            if ( (cisprMode && ISDB.CellChangeReasonIncludes(m_rbw_CISPR, ChangeReason.ValueChanged)) ||
                (!cisprMode && ISDB.CellChangeReasonIncludes(m_rbw_NonCISPR, ChangeReason.ValueChanged)))
            {
                SetRBWExternal(cisprMode);
            }

            // update auto mode if changed
            if (!cisprMode && ISDB.CellChangeReasonIncludes(m_rbw_NonCISPR, ChangeReason.Change6))
            {
                // Assume non-cispr mode since auto coupling can't be forced with cispr.
                m_rbwExternal.Auto = m_rbw_NonCISPR.Auto;
            }

        }
        
        /// <summary>
        /// Update the external (hardware) RBW window type if it changes.
        /// </summary>
        /// <param name="_cell"></param>
        private void UpdateWindowTypeExternal(Cell _cell)
        {
            bool cisprMode = m_cisprMode.Value;

            // Update window type if changed
            if ((cisprMode && ISDB.CellChangeReasonIncludes(m_windowType_CISPR, ChangeReason.ValueChanged)) ||
                (!cisprMode && ISDB.CellChangeReasonIncludes(m_windowType_NonCISPR, ChangeReason.ValueChanged)))
            {
                SetWindowTypeExternal(cisprMode);
            }
        }

        /// <summary>
        /// Update the external (hardware) RBW mode if it changes.
        /// </summary>
        /// <param name="_cell"></param>
        private void UpdateRBWModeExternal(Cell _cell)
        {
            bool cisprMode = m_cisprMode.Value;

            // Update RBW mode if changed
            if ((cisprMode && ISDB.CellChangeReasonIncludes(m_rbwMode_CISPR, ChangeReason.ValueChanged)) ||
                (!cisprMode && ISDB.CellChangeReasonIncludes(m_rbwMode_NonCISPR, ChangeReason.ValueChanged)))
            {
                SetRBWModeExternal(cisprMode);
            }
        }

        /// <summary>
        /// Snaps a positive value down onto the cell's coarse proportional step: a tenth of the
        /// value's 1, 2 or 5 times its decade (400 kHz stays 400 kHz, 433 kHz becomes 420 kHz).
        /// Done here because the cell's own proportional quantizing divides by a step it has not
        /// computed yet when the value is set programmatically.
        /// </summary>
        internal static double SnapToProportionalStep(double value)
        {
            if (value <= 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }
            double decade = Math.Pow(10, Math.Floor(Math.Log10(value)));
            double mantissa = value / decade;
            double step = 0.1 * decade * (mantissa >= 5 ? 5 : mantissa >= 2 ? 2 : 1);
            return Math.Floor(value / step + 1e-9) * step;
        }

        /// <summary>
        /// Update internal non-CISPR RBW cell.
        /// </summary>
        /// <param name="thisCell">Internal RBW cell; ignored</param>
        private void UpdateResolutionBandwidth_NonCISPR(Cell thisCell)
        {
            // Synchronize RBW value with external RBW value
            if (ISDB.CellChangeReasonIncludes(m_rbwExternal, ChangeReason.ValueChanged))
            {
                m_rbw_NonCISPR.InternalSetValue(m_rbwExternal.ValueDecimal);
            }

            // Synchronize RBW Auto mode with external RBW Auto mode
            if (ISDB.CellChangeReasonIncludes(m_rbwExternal, ChangeReason.Change6))
            {
                m_rbw_NonCISPR.Auto = m_rbwExternal.Auto;
            }

            // Default the window type when the RBW mode is switched to auto
            if (ISDB.CellChangeReasonIncludes(m_rbwMode_NonCISPR, ChangeReason.ValueChanged) && m_rbwMode_NonCISPR.Value)
            {
                // Switching RBW to auto resets the non-CISPR window to its default.
                m_windowType_NonCISPR.MakeDefaultCurrent();
            }

            // The minimum RBW value is 1 Hz outside cal. Inside cal, this can be as low as 1e-3 Hz
            if (!ISDB.System.Options.CalibrationEnabled && ISDB.CellChangeReasonIncludes(m_freqCells.RangeCell, ChangeReason.ValueChanged))
            {
                double span = m_freqCells.RangeCell.Value;

                // The non-cal minimum RBW grows with span: 1 Hz up to 1 MHz, 10 Hz up to 10 MHz,
                // and 100 Hz above that. It is set only when the span value changes.
                if (span <= 1e6)
                {
                    m_rbw_NonCISPR.SetMinimum(1);
                }
                else if (span <= 10e6)
                {
                    m_rbw_NonCISPR.SetMinimum(10);
                }
                else
                {
                    m_rbw_NonCISPR.SetMinimum(100);
                }
            }

            // Recalc Res BW if chg to Range, SpanToRBWRatio, or Auto RBW mode changes
            // Values coupled to span (such as filter type) are computed by the spectrum
            // analysis DLL.
            if (ISDB.CellChangeReasonIncludes(m_freqCells.RangeCell, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_spanToRBWRatio, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_rbw_NonCISPR, ChangeReason.Change6))
            {
                if (m_rbw_NonCISPR.Auto)
                {
                    // Auto RBW is span divided by the ratio, then capped twice. Example: a 100 MHz
                    // span at ratio 100 gives 1 MHz; a 1 GHz span gives 10 MHz, which the 1e6
                    // MaxAutoRBW cap brings back to 1 MHz.
                    var rbwRaw = Span.Value / SpanToRBWRatio.Value;
                    var maxMeasBw = AnalysisParameters.MeasurementBandwidth.Maximum;

                    // The first cap is 0.2 of the largest measurement bandwidth. Example: a 40 MHz
                    // maximum caps auto RBW at 8 MHz before the MaxAutoRBW cap applies.
                    if (rbwRaw > maxMeasBw * this.MaxRBWToSpanRatio)
                    {
                        rbwRaw = maxMeasBw * this.MaxRBWToSpanRatio;
                    }

                    if (rbwRaw > this.MaxAutoRBW)
                    {
                        rbwRaw = this.MaxAutoRBW;
                    }

                    // The value is snapped with the Stepped increment policy, so auto RBW lands on
                    // a step value rather than the raw quotient.
                    m_rbw_NonCISPR.InternalSetValue(SnapToProportionalStep(rbwRaw), false, IncrementPolicySet.Coarse);
                }
            }
            if (ISDB.CellChangeReasonIncludes(m_maxRealtimeSpan, ChangeReason.ValueChanged))
            {
                // Only a realtime span of at least 500 MHz raises the RBW maximum to 1 GHz.
                // Smaller spans never lower it again here.
                if (m_maxRealtimeSpan.Value >= 500e6)
                {
                    m_rbw_NonCISPR.SetMaximum(1e9);
                }
            }
        }

        /// <summary>
        /// Update internal CISPR RBW cell.
        /// </summary>
        /// <param name="_cell"></param>
        private void UpdateResolutionBandwidth_CISPR(Cell _cell)
        {
            // Synchronize RBW value with external RBW value
            if (ISDB.CellChangeReasonIncludes(m_rbwExternal, ChangeReason.ValueChanged))
            {
                m_rbw_CISPR.InternalSetValue(m_rbwExternal.ValueDecimal);
            }

            // Synchronize RBW Auto mode with external RBW Auto mode
            if (ISDB.CellChangeReasonIncludes(m_rbwExternal, ChangeReason.Change6))
            {
                m_rbw_CISPR.Auto = m_rbwExternal.Auto;
            }

            // Recalc Res BW if center frequency, detector, or Auto RBW mode changes
            if (ISDB.CellChangeReasonIncludes(m_freqCells.CenterCell, ChangeReason.ValueChanged) 
                || ISDB.CellChangeReasonIncludes(m_quasiPeakInUse, ChangeReason.ValueChanged) 
                || ISDB.CellChangeReasonIncludes(m_rbw_CISPR, ChangeReason.Change6))
            {
                double minRBW;
                double maxRBW;
                double autoRBW;

                // Given the detector being used and the given center frequency, calculate the min and max RBW bandwidth
                var detectionType = m_quasiPeakInUse.Value ? DetectorType.CISPRQPk : DetectorType.CISPRAvg;
                CISPRWrapper.Get6dBBW(m_freqCells.CenterCell.Value, detectionType, out autoRBW, out minRBW, out maxRBW);

                // When auto, min and max all match, the detector and frequency leave only one
                // legal RBW, so auto coupling is forced on. Otherwise ForcedAutoValue is cleared
                // so the UI may choose manual.
                if (autoRBW == minRBW && autoRBW == maxRBW)
                {
                    // All are the same, means auto must be on
                    m_rbw_CISPR.ForcedAutoValue = true;
                }
                else
                {
                    // Not forced to manual, auto coupling is possible from the UI
                    m_rbw_CISPR.ForcedAutoValue = null;
                }

                // The range is set before the auto value is written, so autoRBW always falls
                // inside the new min/max.
                m_rbw_CISPR.SetRange(minRBW, maxRBW);

                if (m_rbw_CISPR.Auto)
                {
                    m_rbw_CISPR.InternalSetValue(autoRBW);
                }
            }
            
            if (ISDB.CellChangeReasonIncludes(m_maxRealtimeSpan, ChangeReason.ValueChanged))
            {
                if (m_maxRealtimeSpan.Value >= 500e6)
                {
                    m_rbw_CISPR.SetMaximum(1e9);
                }
            }
        }

        /// <summary>
        /// Update the non-CISPR or CISPR RBW window type cells that matches the current CISPR mode
        /// </summary>
        /// <param name="_cell">Internal RBW window cell</param>
        private void UpdateWindowTypeInternal(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_windowTypeExternal, ChangeReason.ValueChanged))
            {
                var mineCell = _cell as EnumCell<RBW_WindowType>;
                if (mineCell != null)
                {
                    RBW_WindowType windowType = m_windowTypeExternal.Value;

                    // Choosing the CISPR window from the UI is what switches CISPR mode on, and
                    // any other window switches it off. The mode is set before the internal window
                    // so that SetWindowTypeInternal writes to the matching cell.
                    m_cisprMode.Value = windowType == RBW_WindowType.CISPR;
                    SetWindowTypeInternal(windowType);
                }
            }
        }

        /// <summary>
        /// Update the non-CISPR or CISPR RBW mode cell that matches the current CISPR mode
        /// </summary>
        /// <param name="_cell">Internal RBW mode cell</param>
        private void UpdateRBWModeInternal(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_rbwModeExternal, ChangeReason.ValueChanged))
            {
                var rbwMode = _cell as BooleanCell;

                if (rbwMode != null)
                {
                    bool mode = m_rbwModeExternal.Value;
                    if (mode)
                    {
                        // Turning RBW auto on from the UI leaves CISPR mode. Turning auto off
                        // leaves the mode as it is.
                        m_cisprMode.Value = false;
                    }

                    SetRBWModeInternal(mode);
                }
            }
        }

        #endregion Resolution Bandwidth

        #region Max Span

        /// <summary>
        /// Set to Maximum Span button was pressed.
        /// </summary>
        /// <param name="_cell"></param>
        private void UpdateSetMaxSpan(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_setMaxSpan, ChangeReason.ValueChanged))
            {
                // Max span runs from a 9 kHz lower edge to the highest allowed center frequency.
                // Center is the midpoint and span the full width. Example: with a 6 GHz maximum,
                // center is 3.0000045 GHz and span is 5.999991 GHz.
                double spectrumCFMin = 9000.0; // 9kHz
                double spectrumCFMax = AnalysisParameters.SpectrumCenterFrequency.Maximum;

                CenterFrequency.Value = ((spectrumCFMin + spectrumCFMax) / 2.0);
                Span.Value = (spectrumCFMax - spectrumCFMin);
            }
        }

        #endregion Max Span

        #region Selected Spectrogram Trace

        /// <summary>
        /// Handels limitation for the selected Spectrogarm result trace
        /// This function handels enabling/disabling the spectrogram storage memory 
        /// export into trace5
        /// </summary>
        /// <param name="_cell"></param>
        private void UpdateSelectedSpectrogramResultParameters(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_disableOgramTrace, ChangeReason.ValueChanged))
            {
                // The spectrogram trace is valid only while the spectrogram trace export is not
                // disabled.
                SelectedSpectrogramTraceParameters.Valid.Value = !m_disableOgramTrace.Value;
            }
            if (ISDB.ParameterChangeReasonIncludes(this.m_spectrogramTraceSettingsDescription, ChangeReason.ValueChanged))
            {
                m_selectedSpectrogramResultParameters.InternalSettingsDescription = m_spectrogramTraceSettingsDescription.Value;
            }
        }
        #endregion Selected Spectrogram Trace

        #region Video Bandwidth

        /// <summary>
        /// Update the external (hardware) video bandwidth enable setting if it changes.
        /// </summary>
        /// <param name="_cell"></param>
        private void UpdateVideoBandwidthEnableExternal(Cell _cell)
        {            
            bool cisprMode = m_cisprMode.Value;

            if (!cisprMode && ISDB.CellChangeReasonIncludes(m_vbwEnable_NonCISPR, ChangeReason.ValueChanged))
            {
                SetVideoBandwidthEnableExternal(cisprMode);                
            }
        }

        /// <summary>
        /// Update the internal video bandwidth enable setting (non-CISPR) if it changes.
        /// </summary>
        /// <param name="_cell"></param>
        private void UpdateVideoBandwidthEnableInternal(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_vbwEnableExternal, ChangeReason.ValueChanged))
            {
                SetVideoBandwidthEnableInternal(m_vbwEnableExternal.Value);
            }
        }

        /// <summary>
        /// Update the video bandwidth value & range
        /// </summary>
        /// <param name="_cell"></param>
        private void UpdateVideoBandwidth(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_rbw_NonCISPR, ChangeReason.ValueChanged))
            {
                decimal rbw = m_rbw_NonCISPR.ValueDecimal;

                // VBW is ranged from RBW/10000, floored at 1 Hz, up to RBW itself. Example: a 10
                // kHz RBW gives a 1 Hz to 10 kHz range; a 100 MHz RBW gives 10 kHz to 100 MHz.
                var min = (rbw / (decimal) 10000.0f);

                if (min < (decimal) 1.0)
                {
                    min = (decimal)1.0;
                }

                m_vbw.SetRangeDecimal(min, rbw);

                // In defaulting, make sure the span doesn't create an invalid range and be out of range
                if (ISDB.Defaulting)
                {
                    // While defaulting, VBW is set equal to RBW so it cannot sit outside the range
                    // just set.
                    m_vbw.ValueDecimal = m_rbw_NonCISPR.ValueDecimal;
                }
            }
        }

        #endregion Video Bandwidth

        #region SetupHelpers

        /// <summary>
        /// helper method that synchronizes cells between api and internal due to a switch from and to CISPR mode
        /// </summary>
        /// <param name="cisprMode">if true, CISPR cells will be synchronized with external (api) cells. If false,
        /// non-CISPR mode cells will be synchronized.</param>
        private void ChangeCISPRMode(bool cisprMode)
        {
            // Turn off any existing connections between external & (cispr/noncispr) internal cells.
            m_windowTypeExternal.RemoveDependencyOn(m_windowType_CISPR);
            m_windowTypeExternal.RemoveDependencyOn(m_windowType_NonCISPR);
            m_windowType_CISPR.RemoveDependencyOn(m_windowTypeExternal);
            m_windowType_NonCISPR.RemoveDependencyOn(m_windowTypeExternal);

            m_rbwExternal.RemoveDependencyOn(m_rbw_CISPR);
            m_rbwExternal.RemoveDependencyOn(m_rbw_NonCISPR);
            m_rbw_CISPR.RemoveDependencyOn(m_rbwExternal);
            m_rbw_NonCISPR.RemoveDependencyOn(m_rbwExternal);

            m_rbwModeExternal.RemoveDependencyOn(m_rbwMode_CISPR);
            m_rbwModeExternal.RemoveDependencyOn(m_rbwMode_NonCISPR);
            m_rbwMode_CISPR.RemoveDependencyOn(m_rbwModeExternal);
            m_rbwMode_NonCISPR.RemoveDependencyOn(m_rbwModeExternal);

            m_vbwEnableExternal.RemoveDependencyOn(m_vbwEnable_NonCISPR);
            m_vbwEnable_NonCISPR.RemoveDependencyOn(m_vbwEnableExternal);

            // Set up new connections between external & (cispr/noncispr) internal cells.
            if (cisprMode)
            {
                m_windowTypeExternal.MakeDependentOn(m_windowType_CISPR);
                m_windowType_CISPR.MakeDependentOn(m_windowTypeExternal);

                m_rbwExternal.MakeDependentOn(m_rbw_CISPR);
                m_rbw_CISPR.MakeDependentOn(m_rbwExternal);

                m_rbwModeExternal.MakeDependentOn(m_rbwMode_CISPR);
                m_rbwMode_CISPR.MakeDependentOn(m_rbwModeExternal);

                // In CISPR mode the external RBW takes over the CISPR forced-auto state, so the UI
                // cannot turn off auto when CISPR forces it.
                m_rbwExternal.ForcedAutoValue = m_rbw_CISPR.ForcedAutoValue;
                m_rbwExternal.Auto = m_rbw_CISPR.Auto;
            }
            else
            {
                m_windowTypeExternal.MakeDependentOn(m_windowType_NonCISPR);
                m_windowType_NonCISPR.MakeDependentOn(m_windowTypeExternal);

                m_rbwExternal.MakeDependentOn(m_rbw_NonCISPR);
                m_rbw_NonCISPR.MakeDependentOn(m_rbwExternal);

                m_rbwModeExternal.MakeDependentOn(m_rbwMode_NonCISPR);
                m_rbwMode_NonCISPR.MakeDependentOn(m_rbwModeExternal);

                // The VBW enable link exists only in non-CISPR mode, because there is no CISPR
                // internal VBW enable cell.
                m_vbwEnableExternal.MakeDependentOn(m_vbwEnable_NonCISPR);
                m_vbwEnable_NonCISPR.MakeDependentOn(m_vbwEnableExternal);

                // Non-CISPR RBW auto is never forced, so any forced state carried over from CISPR
                // is cleared.
                m_rbwExternal.ForcedAutoValue = null;
                m_rbwExternal.Auto = m_rbw_NonCISPR.Auto;
            }

            // After rewiring, the external cells are pushed from the newly selected internal set
            // so the UI shows that mode's values at once.
            SetWindowTypeExternal(cisprMode);
            SetRBWExternalRange(cisprMode);
            SetRBWExternal(cisprMode);
            SetRBWModeExternal(cisprMode);
            SetVideoBandwidthEnableExternal(cisprMode);
        }

        /// <summary>
        /// Helper method used for synchronizing external window type (window_api) cells with the internal cells.
        /// </summary>
        /// <param name="cisprMode">if true, CISPR cells will be synchronized with external (api) cells. If false,
        /// non-CISPR mode cells will be synchronized.</param>
        private void SetWindowTypeExternal(bool cisprMode)
        {
            m_windowTypeExternal.Value = cisprMode ? m_windowType_CISPR.Value : m_windowType_NonCISPR.Value;
        }

        /// <summary>
        /// Helper method used for setting the internal window type cell that matches the CISPR mode.
        /// </summary>
        /// <param name="window">RBW window</param>
        private void SetWindowTypeInternal(RBW_WindowType window)
        {
            if (m_cisprMode.Value)
            {
                m_windowType_CISPR.Value = window;
            }
            else
            {
                m_windowType_NonCISPR.Value = window;
            }
        }

        /// <summary>
        /// Helper method that synchronizes external (api) RBW value cells with the internal cell, cispr or non-cispr.
        /// </summary>
        /// <param name="cisprMode">if true, CISPR cells will be synchronized with external (api) cells. If false,
        /// non-CISPR mode cells will be synchronized.</param>
        private void SetRBWExternal(bool cisprMode)
        {
            m_rbwExternal.InternalSetValue(cisprMode ? m_rbw_CISPR.ValueDecimal : m_rbw_NonCISPR.ValueDecimal);
        }

        /// <summary>
        /// Helper method that synchronizes external (api) RBW range cells with the internal cell, cispr or non-cispr.
        /// </summary>
        /// <param name="cisprMode">if true, CISPR cells will be synchronized with external (api) cells. If false,
        /// non-CISPR mode cells will be synchronized.</param>
        private void SetRBWExternalRange(bool cisprMode)
        {
            double min, max;

            if (cisprMode)
            {
                m_rbw_CISPR.GetRange(out min, out max);
            }
            else
            {
                m_rbw_NonCISPR.GetRange(out min, out max);
            }

            m_rbwExternal.SetRange(min, max);
        }

        /// <summary>
        /// Helper method that synchronizes external RBW mode cells with the internal cells, cispr or non-cispr.
        /// </summary>
        /// <param name="cisprMode">if true, CISPR cells will be synchronized with external (api) cells. If false,
        /// non-CISPR mode cells will be synchronized.</param>
        private void SetRBWModeExternal(bool cisprMode)
        {
            m_rbwModeExternal.Value = cisprMode ? m_rbwMode_CISPR.Value : m_rbwMode_NonCISPR.Value;
        }

        /// <summary>
        /// Helper method used for setting the internal RBW mode cell that matches the CISPR mode setting.
        /// </summary>
        /// <param name="rbwMode">RBW mode</param>
        private void SetRBWModeInternal(bool rbwMode)
        {
            if (m_cisprMode.Value)
            {
                m_rbwMode_CISPR.Value = rbwMode;
            }
            else
            {
                m_rbwMode_NonCISPR.Value = rbwMode;
            }
        }

        /// <summary>
        /// Helper method that synchronizes external video bandwidth enable cells with the internal cell, cispr or non-cispr.
        /// </summary>
        /// <param name="cisprMode">if true, CISPR cells will be synchronized with external (api) cells. If false,
        /// non-CISPR mode cells will be synchronized.</param>
        private void SetVideoBandwidthEnableExternal(bool cisprMode)
        {
            // VBW enable always reads false in CISPR mode, whatever the non-CISPR setting holds.
            m_vbwEnableExternal.Value = (!cisprMode && m_vbwEnable_NonCISPR.Value);
        }

        /// <summary>
        /// Helper method used for setting the internal video bandwidth enable cell to the value of the external (api) cells.
        /// </summary>
        /// <param name="enable">video bandwidth enable</param>
        private void SetVideoBandwidthEnableInternal(bool enable)
        {
            if (!m_cisprMode.Value)
            {
                m_vbwEnable_NonCISPR.Value = enable;
            }
        }

        /// <summary>
        /// The field is volatile, so a change is seen at once by code on other threads.
        /// </summary>
        public bool ResetAcqSettings
        {
            get { return m_resetAcqSettingsForReanalysis; }
            set { m_resetAcqSettingsForReanalysis = value; }
        }

        #endregion SetupHelpers

        #region Public Properties
        /// <summary>
        /// 
        /// </summary>
        public NumericCell StartFrequency
        {
            get { return m_freqCells.StartCell; }
        }

        /// <summary>
        /// 
        /// </summary>
        public NumericCell StopFrequency
        {
            get { return m_freqCells.StopCell; }
        }

        /// <summary>
        /// 
        /// </summary>
        public NumericCell CenterFrequency
        {
            get { return AnalysisParameters.SpectrumCenterFrequency as NumericCell; }
        }

        /// <summary>
        /// 
        /// </summary>
        public NumericCell Span
        {
            get { return m_freqCells.RangeCell; }
        }

        /// <summary>
        /// returns a windows axis object backed by my center frequency and span cells
        /// </summary>
        public IAxisWindow FrequencyControlAxisWindow
        {
            get
            { 
                return m_xAxisWindow; 
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public BooleanCell SetMaxSpan
        {
            get { return m_setMaxSpan; }
        }

        /// <summary>
        /// 
        /// </summary>
        public NumericCell StepSize
        {
            get { return AnalysisParameters.MeasurementFrequencyStepSize as NumericCell; }
        }

        /// <summary>
        /// 
        /// </summary>
        public NumericCell ResolutionBandwidth
        {
            get { return m_rbwExternal; }
        }

        /// <summary>
        /// 
        /// </summary>
        public EnumCell<RBW_WindowType> ResolutionBandwidthWindowType
        {
            get { return m_windowTypeExternal; }
        }

        /// <summary>
        /// 
        /// </summary>
        public NumericCell SpanToRBWRatio
        {
            get { return m_spanToRBWRatio; }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public BooleanCell ResolutionBandwidthMode
        {
            get { return m_rbwModeExternal; }
        }

        /// <summary>
        /// 
        /// </summary>
        public EnumCell<SignalPathSelection> SignalPath
        {
            get { return m_signalPath; }
        }

        /// <summary>
        /// 
        /// </summary>
        public BooleanCell CISPRMode
        {
            get { return m_cisprMode; }
        }


        /// <summary>
        /// 
        /// </summary>
        public SavableTraceCells SelectedSpectrogramTraceParameters
        {
            get { return m_selectedSpectrogramResultParameters; }
        }

        /// <summary>
        /// This cell displays the Selected spectrogram line number.
        /// </summary>
        public NumericCell SelectedSpectrogramLine 
        { 
            get { return m_selectedSpectrogramLine; } 
        }
        /// <summary>
        /// This cell displays the Selected spectrogram lines Frequency and TraceLevel.
        /// </summary>
        public StringCell SelectedSpectrogramTraceInformation 
        { 
            get { return m_selectedSpectrogramTraceInfo; } 
        }

        /// <summary>
        /// Read only cell that shows the time of the selected line number.
        /// </summary>
        public StringCell SelectedLineTime
        {
            get { return m_selectedLineTime; }
        }

        public BooleanCell DisableSpectrogramTrace 
        { 
            get { return m_disableOgramTrace; }
        }

        /// <summary>
        /// 
        /// </summary>
        public EnumCell<SpectrumTracePoints> SpectrumMeasurementTracePoints
        {
            get { return m_tracePoints; }
        }

        /// <summary>
        /// True is CISPR peak-detection clear only.
        /// </summary>
        public BooleanCell CISPRPeakDetectorOnly { get { return m_onlyPeakInUse; } }

        /// <summary>
        /// Maximum ratio of the automatic RBW to the maximum measurement bandwidth.
        /// </summary>
        public double MaxRBWToSpanRatio
        {
            get { return 0.2; }
        }

        /// <summary>
        /// Maximum automatically coupled RBW.
        /// </summary>
        public double MaxAutoRBW
        {
            get { return 1e6; }
        }

        /// <summary>
        /// 
        /// </summary>
        public BooleanCell VideoBandwidthEnable
        {
            get { return m_vbwEnableExternal; }
        }

        /// <summary>
        /// 
        /// </summary>
        public NumericCell VideoBandwidth
        {
            get { return m_vbw; }
        }

        /// <summary>
        /// 
        /// </summary>
        public double MaxRealtimeBW { set { m_maxRealtimeBw = value; } }

        /// <summary>
        /// 
        /// </summary>
        public double MaxRealtimeSpan { set { m_maxRealtimeSpan.Value = value; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// Spectrum parameters must be fully created before stuff gets to run, so wait
        /// until after the parameters are created in the Ogram, then start spec creating its own deps.
        /// </summary>
        /// <param name="ogramMeas"></param>
        public void CreateSpectrogramDependencies(SpectrogramMeasurement ogramMeas)
        {
            // If the spectrogram parameters already exist, the link is made at once; otherwise it
            // waits for ParametersCreated. A null measurement is ignored.
            if (ogramMeas != null)
            {
                if (ogramMeas.Parameters != null)
                {
                    OnOgramParametersCreated(ogramMeas, EventArgs.Empty);
                }
                else
                {
                    ogramMeas.ParametersCreated += OnOgramParametersCreated;
                }
            }
        }

        public void CISPRDetectorUsage(string measId, bool inUse, TraceDetection[] detectors)
        {
            // Both flags are written in one implicit transaction, so dependents see the new
            // detector state as a single change.
            using (ITransaction trans = ISDB.BeginImplicitTransaction())
            {
                // Each measurement keeps at most one entry. A repeat call replaces the earlier
                // detectors, and inUse false simply removes them.
                if (m_cisprDetectorsInUse.ContainsKey(measId))
                {
                    m_cisprDetectorsInUse.Remove(measId);
                }
                if (inUse)
                {
                    m_cisprDetectorsInUse.Add(measId, detectors);
                }

                bool qpInUse = false;
                // Peak-only starts true only in CISPR mode. Any AverageRMS or QuasiPeak detector
                // in any registered measurement clears it; FastAvg does not affect it.
                bool cisprPkDetOnly = m_cisprMode.Value;
                foreach (var meas in m_cisprDetectorsInUse)
                {
                    foreach (var detector in meas.Value)
                    {
                        switch (detector)
                        {
                            case TraceDetection.Average:
                                break;
                            case TraceDetection.CISPRAvg:
                                cisprPkDetOnly = false;
                                break;
                            case TraceDetection.CISPRQuasiPeak:
                                cisprPkDetOnly = false;
                                qpInUse = true;
                                break;
                        }
                    }
                }
                m_quasiPeakInUse.Value = qpInUse;
                m_onlyPeakInUse.Value = cisprPkDetOnly;
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Spectrum parameters must be fully created before stuff gets to run, so wait
        /// until after the parameters are created in the Ogram, then start spec creating its own deps.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOgramParametersCreated(object sender, EventArgs e)
        {
            var ogram = sender as SpectrogramMeasurement;

            if (ogram != null)
            {
                // The null check on the description keeps the dependency from being added twice
                // when the event and the direct call both arrive.
                if ((ogram.Parameters != null) && (m_spectrogramTraceSettingsDescription == null))
                {
                    using (ISDB.BeginImplicitTransaction())
                    {
                        m_spectrogramTraceSettingsDescription = ogram.Parameters.Traces.Trace.SettingsDescription;
                        m_selectedSpectrogramResultParameters.MakeDependentOn(m_spectrogramTraceSettingsDescription);
                    }
                    // Dispose is hooked so the dependency on the spectrogram's description is
                    // dropped before that measurement goes away.
                    ogram.Disposed += OnOgramMeasDisposed;
                }
            }  
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOgramMeasDisposed(object sender, EventArgs e)
        {
            var ogram = sender as SpectrogramMeasurement;
            if (ogram != null)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    // The dependency is removed before the field is nulled, since it has to name
                    // the cell being released.
                    m_selectedSpectrogramResultParameters.RemoveDependencyOn(m_spectrogramTraceSettingsDescription);
                    m_spectrogramTraceSettingsDescription = null;
                }
                
                // Both handlers are unhooked so a disposed spectrogram cannot call back into this
                // object.
                ogram.ParametersCreated -= OnOgramParametersCreated;
                ogram.Disposed -= OnOgramMeasDisposed;
            }
        }

        #endregion Private Methods

    }
}
