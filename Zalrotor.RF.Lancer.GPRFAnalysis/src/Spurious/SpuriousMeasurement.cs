/*
 * Turns RF IQ acquisitions into one spectrum trace that spans several frequency ranges, and
 * searches each range for spurs against absolute or relative limits and a reference power. Setup
 * copies parameters into CompleteRangeSettings, sorts them by start frequency, sizes each range's
 * acquisition and asks SpuriousDSP for one RangePlan per range. The CISPR sequencer then steps
 * range and tuning indices across acquisitions, and reaches back into this class through delegates
 * for the current plan. InternalProcessRecord feeds IQ chunks to the DSP, places each trace
 * segment at its offset in the combined trace, and runs the spur search and pass/fail.
 * SetupForNextMultiAcquisition retunes the source between acquisitions. m_rangeSettings and
 * m_rangePlans are both indexed with the sequencer's range index.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.GPRFAnalysis;
using Zalrotor.RF.Lancer.GPRFAnalysis.Spurious;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// This is the spurious measurement. Implementation of the IMeasurement interface.
    /// </summary>
    public class SpuriousMeasurement : MeasurementBase, ISpuriousMeasurement
    {
        /// <summary>
        /// Tolerance of 10% used when comparing an achieved RBW with a requested or maximum RBW.
        /// For a requested 1 kHz, an increase is reported only above 1.1 kHz.
        /// </summary>
        const double rbwSpec = 0.1;
        /// <summary>
        /// The RBW may be at most a quarter of the acquisition span. A 40 MHz span allows at most
        /// 10 MHz.
        /// </summary>
        const double maxRbwToSpanRatio = 0.25;

        SpuriousParameterCells m_parameters;
        SpuriousResultCells m_results;
        SpuriousDSP m_dsp;

        FrequencyRangeSelection m_whichRanges;
        SpursSelection m_whichSpurs;
        PowerReferenceSelection m_whichReference;
        /// <summary>
        /// Manual reference level in watts. It is passed to the DSP as a float and written to the
        /// ReferencePower result when the reference is Manual.
        /// </summary>
        double m_manualReferencePowerLevelWatts;

        double m_carrierFreq;
        double m_carrierIntegBw;
        double m_carrierResolutionBw;
        DetectorType m_carrierDetector;
        double m_carrierThresholdDbm;
        double m_carrierChannelWidth;

        /// <summary>
        /// Nullable so that the first CacheScalarParameters always builds a signal path object.
        /// After that, the object is rebuilt only when the selection changes.
        /// </summary>
        SignalPathSelection? m_signalPath = null;
        IRFInputSourceSignalPath m_signalPathObject = null;

        string m_singleRangeId;
        int m_numTracePointsPerRange;

        /// <summary>
        /// Rebuilt on every Setup and sorted by start frequency. Position i here is taken to match
        /// m_rangePlans[i] and the sequencer's range index.
        /// </summary>
        List<CompleteRangeSettings> m_rangeSettings;

        bool m_analysisLengthAuto;

        /// <summary>
        /// Position of the Reference range in the sorted m_rangeSettings, or -1 when no carrier
        /// range was added.
        /// </summary>
        int m_carrierRangeIndex;
        /// <summary>
        /// Largest requested RBW over the cached ranges, taken before Setup clamps any of them. It
        /// is given to the signal path as its measurement bandwidth.
        /// </summary>
        double m_maxRBW;

        /// <summary>
        /// Plans returned by m_dsp.GetRanges, one per range setting. Setup sets this to null first,
        /// so it stays null after a setup failure; RangePlansLength then reports 0.
        /// </summary>
        RangePlan[] m_rangePlans;

        /// <summary>
        /// Number of trace points added so far for the current range across its tunings. It is the
        /// length that SpurSearch covers once the range completes.
        /// </summary>
        int m_traceLengthThisRange;
        /// <summary>
        /// Reference power and its status, handed to SpurSearch for relative limits. They are
        /// refreshed by CollectReferencePower.
        /// </summary>
        double m_refPowerDbm;
        ReferencePowerStatus m_refPowerStatus;

        /// <summary>
        /// Analysis window in samples for the current range, as given by the sequencer for the
        /// plan's sampling rate.
        /// </summary>
        int m_windowLength;

        /// <summary>
        /// Reused buffer that receives each chunk of IQ samples before it is handed to the DSP.
        /// </summary>
        IQArray m_iqData = new IQArray();

        SpectrumTrace m_trace = null;
        ScalarProcessing m_carrierAmplProcessing = null;
        /// <summary>
        /// Set when the DSP cannot find the carrier while processing the Reference range.
        /// GetReferencePower reads it, CollectReferencePower clears it after showing the status,
        /// and ResetCISPRSequencer also clears it.
        /// </summary>
        bool m_carrierNotFoundError = false;
        IExplicitFrequencySpectrumTrace m_iTrace = null;

        /// <summary>
        /// Total points over every plan and tuning, from ComputeTracePoints. ResetTraces sizes the
        /// combined trace with it.
        /// </summary>
        int m_tracePoints;

        /// <summary>
        /// The RBW-clamp flags are reset on each Setup. Each message keeps the first range that hit
        /// its condition.
        /// </summary>
        bool m_rbwDecreased;
        string m_rbwDecreasedMessage;
        bool m_acqBwTooLarge_CISPRMode;
        string m_acqBwTooLarge_CISPRModeMessage;
        string m_compromisedCISPRMessage;
        string m_fastFrameUsedByOtherMeasurementMsg;

        ITraceCorrector m_traceCorrector = null;

        /// <summary>
        /// Time span of the last acquisition used for a trace segment. It is left invalid when a
        /// trace needs more than one acquisition.
        /// </summary>
        AcquisitionTimeSpan m_timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
        FloatArray m_spectrumArray = new FloatArray();

        /// <summary>
        /// Splits one analysis window into start/stop sample chunks that are fed to the DSP one
        /// after another.
        /// </summary>
        LongAcquisitionProcessing m_chunkProcessor = new LongAcquisitionProcessing();

        SpuriousCISPRSequencer m_cisprSequencer;

        IsdbNotifyHelper m_notifyHelper = null;

        /// <summary>
        /// These status conditions are created in Initialize, each with RetainForMultiAcq turned
        /// off.
        /// </summary>
        StatusConditionInformation m_cisprMessageInfo = null;
        StatusConditionInformation m_fastFrameInUseInfo = null;
        StatusConditionInformation m_setupFailureInfo = null;
        StatusConditionInformation m_lengthNotAutoInfo = null;
        StatusConditionInformation m_analysisFailureInfo = null;
        StatusConditionInformation m_carrierNotFoundInfo = null;

        static string s_measurementId;
        static string s_displayName;
        static MeasurementViewInformation s_info;
        static Type[] s_supportSources;

        /// <summary>
        /// Builds the shared view information once per type, using an icon loaded from a resource
        /// embedded next to SpuriousView.
        /// </summary>
        static SpuriousMeasurement()
        {
            s_measurementId = "spurious";
            s_displayName = "Spurious";
            s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };

            Assembly assembly = Assembly.GetAssembly(typeof(SpuriousView));
            Stream iconStream = assembly.GetManifestResourceStream("Zalrotor.RF.Lancer.GPRFAnalysis.Measurements.Spurious.HI.spurious.ico");
            Icon icon = new Icon(iconStream);
            s_info = new MeasurementViewInformation(s_measurementId, 0, s_displayName, icon, true);
        }

        internal static MeasurementViewInformation Info { get { return s_info; } }

        /// <summary>
        /// Creates the DSP and the notify helper as disposables, and wires the sequencer to this
        /// instance's plan state.
        /// </summary>
        public SpuriousMeasurement(IRSASystem system)
            : base(system)
        {
            m_rangeSettings = new List<CompleteRangeSettings>();
            MakeDisposable(m_dsp = new SpuriousDSP());

            MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());


            // The delegates are evaluated on each call, so the sequencer sees whatever
            // m_rangePlans the latest Setup produced, including a null (length 0) after failure.
            m_cisprSequencer = new SpuriousCISPRSequencer(delegate()
                                                                {
                                                                    return GetCurrentRangePlan();
                                                                }
    ,
                                                                delegate()
                                                                {
                                                                    return RangePlansLength;
                                                                }
                                                               );
        }

        public ISpuriousParameters Parameters { get { return m_parameters; } }

        protected override ParameterCellsBase ParameterCells { get { return m_parameters; } }

        public ISpuriousResults Results { get { return m_results; } }

        /// <summary>
        /// The measurement exposes a single marker trace, the combined waveform result.
        /// </summary>
        public override IMarkerTrace[] Traces { get { return new IMarkerTrace[] { (IMarkerTrace)m_results.Waveform }; } }

        /// <summary>
        /// Creates the status conditions and the trace corrector. It requires base initialization
        /// first, because it reads SystemParameters.
        /// </summary>
        public override void Initialize(IAnalysis analysis)
        {
            base.Initialize(analysis);

            // Flipping the analysis length between auto and manual fires a settings change, which
            // leads to a new Setup that recaches m_analysisLengthAuto.
            m_notifyHelper.Add(SystemParameters.AnalysisTiming.LengthRequested, "AutoChanged", new EventHandler(OnAnalysisLengthAutoChanged), false);

            m_cisprMessageInfo = new StatusConditionInformation((int)LancerPIErrors.CISPRProgressMessage);
            m_cisprMessageInfo.RetainForMultiAcq = false;

            m_fastFrameInUseInfo = new StatusConditionInformation((int)LancerPIErrors.FastFrameInUse);
            m_fastFrameInUseInfo.RetainForMultiAcq = false;

            m_setupFailureInfo = new StatusConditionInformation(StatusConditionMessages.SetupFailure);
            m_setupFailureInfo.RetainForMultiAcq = false;

            m_lengthNotAutoInfo = new StatusConditionInformation((int)LancerPIErrors.AnalysisLengthNotAuto);
            m_lengthNotAutoInfo.RetainForMultiAcq = false;

            m_analysisFailureInfo = new StatusConditionInformation(StatusConditionMessages.DspFailure);
            m_analysisFailureInfo.RetainForMultiAcq = false;

            m_carrierNotFoundInfo = new StatusConditionInformation((int)LancerPIErrors.CarrierNotFound);
            m_carrierNotFoundInfo.RetainForMultiAcq = false;

            // Gets a trace corrector from the external corrections. It is registered for disposal
            // with this measurement, and CorrectTrace uses it when not null.
            m_traceCorrector = ((IExternalCorrectionsInternal)SystemParameters.ExternalCorrections).GetTraceCorrector();
            MakeDisposable(m_traceCorrector);
        }

        /// <summary>
        /// The result cells are built with the parameter cells, and the parameter cells then get a
        /// back-reference to them. CreateTrace must come last, because it reads
        /// Parameters.TraceParameters and Results.Waveform.
        /// </summary>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            m_parameters = new SpuriousParameterCells(db, "parameters", Analysis);
            m_results = new SpuriousResultCells(db, "results", Analysis, m_parameters);
            m_parameters.ResultCells = m_results;

            collection.AddChild(m_parameters);
            collection.AddChild(m_results);

            CreateTrace();
        }


        public override IMeasurementViewInformation Type { get { return Info; } }

        public override Type[] SupportedSourcesSettings { get { return s_supportSources; } }

        public override void Dispose()
        {
            base.Dispose();

            m_notifyHelper.Dispose();
        }

        /// <summary>
        /// Clears the combined trace to m_tracePoints points, restarts carrier power processing and
        /// empties the spur collection. m_tracePoints is 0 until a Setup computes it.
        /// </summary>
        public override void ResetTraces()
        {
            base.ResetTraces();
            m_iTrace.Reset(m_tracePoints);
            m_carrierAmplProcessing.ResetProcessing();
            m_results.Invalidate(); // Forces Spurii to calculate something, time to clear it.
            ((ISpuriiInternal)m_results.SpurCollection).Clear();
        }

        public override void ClearResults()
        {
            base.ClearResults();
            ResetTraces();
        }

        /// <summary>
        /// When the source exposes fast frame control, changes to its availability are watched so
        /// that OnFastFrameChanged can force a new setup.
        /// </summary>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);

            IFastFrame fastFrameControl = GetFastFrameControl();
            if (fastFrameControl != null)
                m_notifyHelper.Add(fastFrameControl.Available, new EventHandler(OnFastFrameChanged), false);

            // Only RF input source settings are forwarded to the parameter cells.
            if (sourceSettings is IRFInputSourceSettings)
                m_parameters.SourceSettings = sourceSettings as IRFInputSourceSettings;
        }

        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();
            // Clear message on Stop.
            MeasurementStatusCondition(m_cisprMessageInfo, false);
        }

        /// <summary>
        /// Setup the RFAcq device for spur.
        /// </summary>
        public override void Setup()
        {
            // Recomputes the range plans and source tuning from current parameters, and resets
            // every status message that a previous run may have left.
            base.Setup();

            IRFInputSourceSettings rfSrcSettings = GetRFSettings();
            // This is for transition period after source deletion from system.
            if (rfSrcSettings == null) return;

            bool extCorrApplied;
            // Parameter reads happen inside one database transaction, so the cached values come
            // from a single state.
            using (Sys.ISDB.BeginTransaction())
            {
                CacheScalarParameters(rfSrcSettings);
                CacheRangeParameters();
                m_trace.MultiTraceProcessing = Parameters.TraceParameters.MultiTraceProcessing.Value;
                m_carrierAmplProcessing.Processing = Parameters.TraceParameters.MultiTraceProcessing.Value;
                extCorrApplied = SystemParameters.ExternalCorrections.TraceCorrectionsInUse.Value;
            }

            // SetupSignalPath picks its algorithm from the sequencer's range and tuning indices,
            // so it runs after the reset.
            ResetCISPRSequencer();
            SetupSignalPath(rfSrcSettings);

            m_rbwDecreased = false;
            m_acqBwTooLarge_CISPRMode = false;
            m_rbwDecreasedMessage = null;
            m_acqBwTooLarge_CISPRModeMessage = null;
            // Cleared before any early return, so a failed setup leaves RangePlansLength at 0.
            m_rangePlans = null;

            // The carrier and every range are searched in one acquisition around the carrier when
            // it holds them all (the DSPL then tunes each range at the carrier).
            double reach = 0, sharedFs, sharedSpan, unusedSpan;
            // reach is twice the farthest range edge from the carrier, which is the span a
            // carrier-centred acquisition needs to hold every range. Example: carrier 1 GHz with a
            // range of 1.01–1.05 GHz gives edge distances of 10 and 50 MHz, so reach = 100 MHz.
            foreach (CompleteRangeSettings rangeSetting in m_rangeSettings)
                reach = Math.Max(reach, 2 * Math.Max(Math.Abs(rangeSetting.StartFrequency - m_carrierFreq), Math.Abs(rangeSetting.StopFrequency - m_carrierFreq)));
            // Asks the source what sampling frequency and span it can give for reach centred on
            // the carrier. The answer decides whether the ranges can share one acquisition.
            rfSrcSettings.GetSampleFreqAndSpanLimit(reach, m_carrierFreq, out sharedFs, out sharedSpan, out unusedSpan);

            foreach (CompleteRangeSettings rangeSetting in m_rangeSettings)
            {
                double span = rangeSetting.StopFrequency - rangeSetting.StartFrequency;
                double mid = (rangeSetting.StopFrequency + rangeSetting.StartFrequency) / 2;
                // A range with zero or negative width fails the whole setup. The plans stay null,
                // so no data is processed.
                if (span <= 0)
                {
                    ResetCISPRSequencer();
                    MeasurementStatusCondition(m_setupFailureInfo, true);
                    return;
                }

                double unused;
                // When the shared span covers reach, every range uses the carrier-centred sampling
                // frequency and span. Otherwise each range gets its own span around its midpoint.
                if (sharedSpan >= reach)
                {
                    rangeSetting.AcqSamplingFrequency = sharedFs;
                    rangeSetting.AcqSpan = reach;
                }
                else
                    rfSrcSettings.GetSampleFreqAndSpanLimit(span, mid, out rangeSetting.AcqSamplingFrequency, out rangeSetting.AcqSpan, out unused);

                // IsRBWDecreased clamps ResolutionBandwidth in place to a quarter of AcqSpan. For
                // example, a 20 MHz RBW with a 40 MHz AcqSpan becomes 10 MHz, and that clamped
                // value goes into the plan.
                bool rbwDecreasedNow = IsRBWDecreased(rangeSetting);
                if (rbwDecreasedNow)
                {
                    m_rbwDecreased = true;
                    if (m_rbwDecreasedMessage == null)
                    {
                        // Only the first clamped range sets the message. Because the clamp has
                        // already happened, the value formatted here is the reduced RBW, followed
                        // by the range text such as "in Range A".
                        string[] prts = Parameters.CarrierResolutionBandwidth.ToStrings(rangeSetting.ResolutionBandwidth);
                        m_rbwDecreasedMessage = prts[0] + prts[1] + UnitsType.Hz.ToString() + " " + rangeSetting.RangeMessage;
                    }
                    // A clamp in a CISPR-mode range raises a separate condition. While that flag
                    // is set, InternalProcessRecord processes no data.
                    if (rangeSetting.CISPRMode)
                    {
                        m_acqBwTooLarge_CISPRMode = true;
                        if (m_acqBwTooLarge_CISPRModeMessage == null)
                            m_acqBwTooLarge_CISPRModeMessage = rangeSetting.RangeMessage;
                    }
                }
            }

            try
            {
                // The DSP adds its own carrier handling except when the carrier is the reference
                // and the selection is not SingleRange. In the AllRanges case,
                // CacheRangeParameters has already appended the Ref range.
                bool includeCarrier = m_whichReference != PowerReferenceSelection.Carrier || m_whichRanges == FrequencyRangeSelection.SingleRange;
                m_rangePlans = m_dsp.GetRanges(m_rangeSettings.ToArray(), includeCarrier, (float)m_manualReferencePowerLevelWatts, (float)m_carrierThresholdDbm, m_carrierFreq, m_carrierIntegBw);
            }
            catch (Exception e)
            {
                // Out-of-memory propagates. Any other planning failure resets the sequencer, shows
                // the setup-failure condition and leaves the plans null.
                if (e is OutOfMemoryException)
                    throw; // Can't continue. Don't know what state heap is in.

                ResetCISPRSequencer();
                MeasurementStatusCondition(m_setupFailureInfo, true);
                return;
            }

            // Progress total is the sum of CISPR pieces over the CISPR-mode ranges, as computed by
            // GetTotalCisprPieces.
            m_cisprSequencer.SetProgressInfo(GetTotalCisprPieces());

            // Before SetupFastFrame
            SetNumberAcquisitionsNeeded(m_cisprSequencer.MultiAcquisition ? int.MaxValue : 1);

            bool fastFrameInUseError;
            bool insufficientFastFramesError;
            // Tunes the source to the current plan's first tuning. NumberAcquisitionsNeeded has
            // just been set, and SetupSource reads it for MultipleAcquisitions.
            SetupSource(rfSrcSettings, out fastFrameInUseError, out insufficientFastFramesError);
            m_parameters.MaxRealtimeSpan = rfSrcSettings.MaximumRealtimeSpan;

            // Must follow GetRanges, because the total is summed from the new plans.
            m_tracePoints = ComputeTracePoints();

            // Analysis length is set for the current range plan. With manual length, the primary
            // instance later refuses to process data (see InternalProcessRecord).
            SetupAnalysisLength();

            // Status condition setup.
            MeasurementStatusCondition(m_fastFrameInUseInfo, fastFrameInUseError);
            // Flagged only for the primary instance, which is the only one that skips processing
            // when the length is not auto.
            MeasurementStatusCondition(m_lengthNotAutoInfo, !m_analysisLengthAuto && Primary);
            MeasurementStatusCondition((int)LancerPIErrors.TraceCorrectionsInUse, extCorrApplied);

            // Reset displayed messages.
            MeasurementStatusCondition(m_carrierNotFoundInfo, false);
            // The remaining calls clear failure conditions and cached messages from a previous
            // run, so they are shown again only if the new run hits them.
            MeasurementStatusCondition(m_analysisFailureInfo, false);
            MeasurementStatusCondition(m_setupFailureInfo, false);
            MeasurementStatusCondition((int)LancerPIErrors.CISPR_FastFrameInUseByOtherMeasurement, false);
            MeasurementStatusCondition((int)LancerPIErrors.InsufficientCISPRPieces, false);
            m_compromisedCISPRMessage = null;
            m_fastFrameUsedByOtherMeasurementMsg = null;
            DisplayCisprWaitingMessage(false);
        }

        /// <summary>
        /// Copies scalar parameters into fields so that processing works from values fixed at Setup
        /// time.
        /// </summary>
        void CacheScalarParameters(IRFInputSourceSettings rfSrcSettings)
        {
            m_whichRanges = m_parameters.WhichRanges.Value;
            m_whichSpurs = m_parameters.IncludeSpurs.Value;
            m_whichReference = m_parameters.PowerReference.Value;
            m_manualReferencePowerLevelWatts = m_parameters.ReferencePowerLevel.GetValue(UnitsType.W);
            m_carrierFreq = m_parameters.CarrierFrequency.Value;
            m_carrierIntegBw = m_parameters.CarrierIntegrationBandwidth.Value;
            m_carrierResolutionBw = m_parameters.CarrierResolutionBandwidth.Value;
            m_carrierDetector = m_parameters.CarrierDetector.Value;
            m_carrierThresholdDbm = m_parameters.CarrierThreshold.GetValue(UnitsType.dBm);
            m_carrierChannelWidth = m_parameters.CarrierChannelWidth.Value;
            m_singleRangeId = m_parameters.SelectedSingleRange.Value;
            // Converts the trace point selection to a point count; a selection not listed in
            // GetTracePoints gives 801.
            m_numTracePointsPerRange = GetTracePoints(m_parameters.NumberTracePoints.Value);
            m_analysisLengthAuto = SystemParameters.AnalysisTiming.LengthRequested.Auto;

            SignalPathSelection newSignalPath = m_parameters.SignalPath.Value;
            // The signal path object is recreated only when the selection changes or none exists
            // yet.
            if (!m_signalPath.HasValue || (m_signalPath.Value != newSignalPath))
            {
                m_signalPath = newSignalPath;
                m_signalPathObject = GetSignalPathObject(rfSrcSettings);
            }
        }

        /// <summary>
        /// Rebuilds the list of ranges to measure, appends the carrier Ref range when needed, sorts
        /// by start frequency and records the Ref range's position.
        /// </summary>
        void CacheRangeParameters()
        {
            m_rangeSettings.Clear();
            m_maxRBW = double.MinValue;

            for (int i = 0; i < m_parameters.Ranges.Count; i++)
            {
                ISpuriousMeasurementRange rangeParams = m_parameters.Ranges[i];
                // Disabled or null ranges are skipped. The loop index i is still stored as
                // SpuriousMeasurementRangeIndex, so spur results map back to the original
                // parameter row after sorting.
                if (rangeParams == null || !rangeParams.Enabled.Value)
                    continue;
                // A range the source cannot tune to (the default range A beyond a scope's band) adds
                // no trace (IsTuningValid); it is left out of the plan, so it asks for no acquisition.
                if (!IsTuningValid((rangeParams.StartFrequency.Value + rangeParams.StopFrequency.Value) / 2))
                    continue;

                // In single-range mode, a range is included only when its name matches the
                // selected range id.
                if (m_whichRanges == FrequencyRangeSelection.AllRanges ||
                    (m_whichRanges == FrequencyRangeSelection.SingleRange && m_singleRangeId == rangeParams.RangeName))
                {
                    CompleteRangeSettings settings = new CompleteRangeSettings();
                    settings.RangeName = rangeParams.RangeName;
                    settings.SpuriousMeasurementRangeIndex = i;
                    settings.StartFrequency = rangeParams.StartFrequency.Value;
                    settings.StopFrequency = rangeParams.StopFrequency.Value;
                    settings.ResolutionBandwidth = (float)rangeParams.FilterBandwidth.Value;
                    settings.VideoBandwidth = rangeParams.VideoBandwidth.Value;
                    settings.VideoBandwidthEnabled = rangeParams.VideoBandwidthEnable.Value;
                    settings.RangeType = RangeType.Spurious;
                    settings.FilterShape = rangeParams.FilterShape.Value;
                    settings.Detector = rangeParams.Detector.Value;
                    settings.TracePoints = m_numTracePointsPerRange;
                    settings.AbsStart = rangeParams.AbsoluteLimitStart.Value;
                    settings.AbsStop = rangeParams.AbsoluteLimitStop.Value;
                    settings.RelStart = rangeParams.RelativeLimitStart.Value;
                    settings.RelStop = rangeParams.RelativeLimitStop.Value;
                    settings.TypeOfLimit = rangeParams.LimitTypeSelection.Value;
                    settings.CISPRMode = rangeParams.CISPRMode.Value;

                    m_rangeSettings.Add(settings);
                    // The maximum is taken from requested RBWs. Later clamps in Setup do not lower
                    // m_maxRBW.
                    m_maxRBW = Math.Max(m_maxRBW, settings.ResolutionBandwidth);
                }
            }

            // With carrier reference over all ranges, a Ref range spans the carrier ± half the
            // channel width. For example, 1 GHz with 10 MHz gives 995–1005 MHz, measured with the
            // carrier RBW and detector.
            if (m_whichReference == PowerReferenceSelection.Carrier &&
                m_whichRanges == FrequencyRangeSelection.AllRanges)
            {
                CompleteRangeSettings settings = new CompleteRangeSettings();
                settings.RangeName = "Ref";
                settings.StartFrequency = m_carrierFreq - m_carrierChannelWidth / 2;
                settings.StopFrequency = m_carrierFreq + m_carrierChannelWidth / 2;
                settings.ResolutionBandwidth = (float)m_carrierResolutionBw;
                settings.RangeType = RangeType.Reference;
                settings.FilterShape = Filter.RBW;
                settings.Detector = m_carrierDetector;
                settings.TracePoints = m_numTracePointsPerRange;

                m_rangeSettings.Add(settings);
                m_maxRBW = Math.Max(m_maxRBW, settings.ResolutionBandwidth);
            }

            // Sorts with CompareTo, which compares start frequency only. Ranges with equal starts
            // have no defined order.
            m_rangeSettings.Sort();

            // Finds the Ref range after sorting, so the index matches plan order. It stays -1 when
            // no Ref range was added.
            int index = 0;
            m_carrierRangeIndex = -1;
            foreach (RangeSettings it in m_rangeSettings)
            {
                if (it.RangeType == RangeType.Reference)
                {
                    m_carrierRangeIndex = index;
                    break;
                }
                index++;
            }
            // The sequencer is told which range plan is the carrier.
            m_cisprSequencer.CarrierRangePlanIndex = m_carrierRangeIndex;
        }

        /// <summary>
        /// Add data to the trace
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType,
                                                                   int dataSourceIndex,
                                                                   IRecordSetCollection recordSets,
                                                                   IRecordInformation recordInfo,
                                                                   bool singleShot,
                                                                   bool recordSet,
                                                                   out bool lastInRecordSet)
        {
            // Defaults to true. It becomes false only on the partial-results path at the end.
            lastInRecordSet = true;

            // New settings restart the trace at the number of points the ranges now give.
            if (ResetTracesPending)
            {
                // Resetting here sizes the trace to the m_tracePoints that the latest Setup
                // computed.
                ResetTraces();
                ResetTracesPending = false;
            }

            // outcome starts as an error, and aborted starts true. Only a run that processes
            // without abandoning clears aborted.
            ProcessDataResult outcome = ProcessDataResult.ErrorEncountered;

            // A waiting-for-data message from the previous record is removed now that data has
            // arrived.
            RemoveCisprWaitingMessage(); // Remove message if one was set.

            bool triggered = false;
            bool success = false;
            bool traceAdded = false;
            bool aborted = true;

            bool analysisError = false;
            string analysisMessage = null;
            bool moreLooks = false;
            int actualCisprPieces = 1;
            bool fastFrameUsedByOthers = false;

            IRFInputDataSettings dataSettings = null;
            IIQData iqData = null;
            RangePlan plan = null; // refers to plan for first slice (calculate one earliest)
            CompleteRangeSettings rangeSettings = null; // Settings for range of given plan.
            int traceUsed = -1;
            int rangePlanIndexUsed = -1;
            bool fullResultsComplete = false;

            // A primary instance with manual analysis length processes nothing. It falls through
            // as aborted, so it resets the sequencer and returns ErrorEncountered.
            if (m_analysisLengthAuto || !Primary)
            {
                // While a CISPR-mode range had its RBW clamped, no data is processed.
                if (m_acqBwTooLarge_CISPRMode == false)
                {
                    plan = GetCurrentRangePlan();
                    rangeSettings = GetCurrentRangeSettings();
                    // Not checking for load issue, because asking for plan implicitly checks for load.
                    if (plan != null && rangeSettings != null)
                    {
                        // IQ data is requested at the span of the tuning the sequencer is on.
                        iqData = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, plan.TuningSpan[m_cisprSequencer.TuningIndex]);
                        if (iqData != null)
                        {
                            dataSettings = iqData.GetDataSettingsObject() as IRFInputDataSettings;
                            if (dataSettings != null)
                            {
                                try
                                {
                                    int acqStart;
                                    int vbwLength;
                                    double startTime;
                                    bool abandoned = false;
                                    // Repeats over analysis windows of the same record until the
                                    // sequencer's NextData reports success. It leaves early when
                                    // no window can be found, on an analysis error, or when a fast
                                    // frame belongs to another measurement.
                                    while (!success)
                                    {
                                        if (!GetMyAnalysisWindow(iqData, dataSettings, out acqStart, out vbwLength, out startTime, out actualCisprPieces))
                                        {
                                            abandoned = true;
                                            break;
                                        }

                                        // The sequencer sets the analysis length in samples. The
                                        // VBW helper then limits vbwLength to it and reports
                                        // trouble with the range's message.
                                        int analysisLength = m_cisprSequencer.GetAcquisitionLength(dataSettings.SamplingFrequency);

                                        vbwLength = VBW_Helper.GetValidVBWLength(this, vbwLength, analysisLength, // maxLength
                                                                                  rangeSettings.VideoBandwidthEnabled,
                                                                                  rangeSettings.RangeMessage);

                                        // The chunk processor is set up for the plan's sample
                                        // count at this tuning, starting at acqStart.
                                        m_chunkProcessor.Setup(plan.Samples[m_cisprSequencer.TuningIndex], vbwLength, acqStart, out analysisLength);
                                        int iTrace = -1;

                                        bool traceValid = false;
                                        bool breakOut = false;

                                        int start, stop;
                                        // iTrace counts chunks. For every chunk after the first,
                                        // the DSP trace so far is read with the running chunk
                                        // index before the next chunk's data is set.
                                        bool looping = m_chunkProcessor.GetNext(out start, out stop);
                                        while (looping && !breakOut)
                                        {
                                            // An abort returns at once, so none of the status
                                            // updates below this loop run.
                                            if (Aborting) return ProcessDataResult.ErrorEncountered;

                                            if (iTrace >= 0)
                                                m_dsp.GetTrace(m_spectrumArray, m_cisprSequencer.CurrentRangePlanIndex, m_cisprSequencer.TuningIndex, iTrace, rangeSettings.Detector);
                                            ++iTrace;

                                            if (iqData.GetData(start, stop, m_iqData))
                                            {
                                                // Each chunk is initialised with the current plan
                                                // index and the number of CISPR pieces actually
                                                // found in this record.
                                                m_dsp.Init(m_cisprSequencer.CurrentRangePlanIndex, actualCisprPieces);
                                                DSPLWrapper.DSPLErrorCode code = m_dsp.SetData(m_iqData, m_cisprSequencer.CISPRDataSetIndex, m_cisprSequencer.TuningIndex, m_cisprSequencer.CurrentRangePlanIndex);
                                                switch (code)
                                                {
                                                    case DSPLWrapper.DSPLErrorCode.DSPLSuccess:
                                                        traceValid = true;
                                                        break;
                                                    // A missing carrier on the Ref range still yields a
                                                    // usable trace: the flag is set for reference power
                                                    // and the chunk loop stops. On any other range it
                                                    // counts as an analysis error.
                                                    case DSPLWrapper.DSPLErrorCode.ErrorSpuriousCarrierDetection:
                                                        if (rangeSettings.RangeType == RangeType.Reference)
                                                        {
                                                            // Ignore error for direct carrier-power re-measurement.
                                                            m_carrierNotFoundError = true;
                                                            breakOut = true;
                                                            traceValid = true;
                                                        }
                                                        else
                                                            analysisError = true;
                                                        break;
                                                    default:
                                                        analysisError = true;
                                                        break;
                                                }
                                                // An analysis error ends the chunk loop. The check
                                                // after the loop then abandons the window loop.
                                                if (analysisError)
                                                    break;
                                            }
                                            looping = m_chunkProcessor.GetNext(out start, out stop);
                                        }

                                        if (analysisError)
                                        {
                                            abandoned = true;
                                            break;
                                        }

                                        // Indices are captured before NextData advances the
                                        // sequencer, so the trace segment below goes to the range
                                        // and tuning that were just processed.
                                        traceUsed = m_cisprSequencer.TuningIndex;
                                        rangePlanIndexUsed = m_cisprSequencer.CurrentRangePlanIndex;
                                        // At the first tuning of a range, the accumulated length
                                        // restarts. With carrier reference, the status is Unknown
                                        // until the carrier is measured; manual or none references
                                        // are collected now.
                                        if (m_cisprSequencer.IsFirstTuning)
                                        {
                                            m_traceLengthThisRange = 0;
                                            if (m_whichReference == PowerReferenceSelection.Carrier)
                                                m_refPowerStatus = ReferencePowerStatus.Unknown;
                                            else
                                                CollectReferencePower(rangePlanIndexUsed, traceUsed);
                                        }

                                        // Detect CISPR condition
                                        bool usedCISPRWindow = actualCisprPieces < m_cisprSequencer.NumberCISPRDatasets;

                                        // Abort on trying to use a fastframe used by another measurement which implies that that CISPR
                                        // measurement was not completed.
                                        fastFrameUsedByOthers = usedCISPRWindow && !Primary && m_cisprSequencer.UsingFastFrame;

                                        // A primary instance that got fewer CISPR pieces than
                                        // configured keeps going. It shows the insufficient-pieces
                                        // condition with the first affected range's message.
                                        bool forceToDsp = usedCISPRWindow && Primary;
                                        if (forceToDsp && m_compromisedCISPRMessage == null && rangeSettings != null)
                                            m_compromisedCISPRMessage = rangeSettings.RangeMessage;
                                        MeasurementStatusCondition((int)LancerPIErrors.InsufficientCISPRPieces, forceToDsp, m_compromisedCISPRMessage);

                                        // A non-primary instance that got fewer pieces from a fast
                                        // frame in use by the sequencer abandons the record.
                                        if (fastFrameUsedByOthers)
                                        {
                                            abandoned = true;
                                            break;
                                        }

                                        // Advances the sequencer. triggered means a trace segment
                                        // is ready, moreLooks means the current range is finished,
                                        // and fullResultsComplete means every range is done.
                                        m_cisprSequencer.NextData(iqData, out moreLooks, out fullResultsComplete, out triggered, out success);

                                        string cisprMessage;
                                        // The progress message is updated only when the sequencer
                                        // reports a change; a null message removes it.
                                        if (m_cisprSequencer.GetProgressMessage(out cisprMessage))
                                            MeasurementStatusCondition(m_cisprMessageInfo, cisprMessage != null, cisprMessage);

                                        // A ready segment is added only when its centre frequency
                                        // is tunable by the source.
                                        if (triggered)
                                        {
                                            double startFrq = plan.TraceStartFrequency[traceUsed];
                                            double stopFrq = plan.TraceStopFrequency[traceUsed];
                                            if (IsTuningValid((startFrq + stopFrq) / 2))
                                            {
                                                // Can only add time stamp if single acquisition for trace is done.
                                                m_timeSpan = NumberAcquisitionsNeeded == 1
                                                    ? new AcquisitionTimeSpan(iqData.Timestamp, startTime, vbwLength / dataSettings.SamplingFrequency, iqData.ID, iqData.RecordSetID)
                                                    : AcquisitionTimeSpan.InvalidTimeSpan;

                                                // Without a valid DSP trace, the segment is filled
                                                // with NaN for the plan's point count, so later
                                                // segments keep their offsets.
                                                if (traceValid)
                                                {
                                                    m_dsp.GetTrace(m_spectrumArray, rangePlanIndexUsed, traceUsed, iTrace, rangeSettings.Detector);
                                                }
                                                else
                                                {
                                                    m_spectrumArray.Count = plan.Points[traceUsed];
                                                    for (int i = 0; i < m_spectrumArray.Count; ++i)
                                                        m_spectrumArray[i] = float.NaN;
                                                }

                                                // External corrections are applied in dBm over the
                                                // segment's frequency span.
                                                CorrectTrace(m_spectrumArray, startFrq, stopFrq);

                                                using (Sys.ISDB.BeginTransaction())
                                                {
                                                    traceAdded = true;

                                                    // The segment goes after all points of earlier
                                                    // ranges and earlier tunings of this range (see
                                                    // GetTraceOffset).
                                                    int traceOffset = GetTraceOffset(rangePlanIndexUsed, traceUsed);

                                                    m_iTrace.AddSpectrum(m_spectrumArray, traceOffset, m_timeSpan, startFrq, stopFrq, fullResultsComplete, moreLooks);

                                                    // The accumulated length grows by each added segment
                                                    // until the range completes.
                                                    m_traceLengthThisRange += m_spectrumArray.Count;
                                                    // Spur search runs only on spurious ranges and only
                                                    // when the range is complete. It covers the range
                                                    // from its first tuning's offset, for example 1602
                                                    // points when the range has two tunings of 801.
                                                    if (traceValid && rangeSettings.RangeType != RangeType.Reference)
                                                    {
                                                        if (moreLooks)
                                                        {
                                                            int startOfRangeOffset = GetTraceOffset(rangePlanIndexUsed, 0);
                                                            m_results.SpurSearch(startOfRangeOffset, m_traceLengthThisRange, rangeSettings.SpuriousMeasurementRangeIndex, m_refPowerDbm, m_refPowerStatus, m_timeSpan);
                                                        }
                                                    }
                                                    if (moreLooks)
                                                    {
                                                        m_traceLengthThisRange = 0;
                                                    }

                                                    // Limit test result is Pass only when the spur
                                                    // collection reports that every spur passes;
                                                    // otherwise it is Fail.
                                                    if (fullResultsComplete)
                                                    {
                                                        PassFail aggregate =
                                                            ((ISpuriiInternal) m_results.SpurCollection).AllPass
                                                                ? PassFail.Pass
                                                                : PassFail.Fail;
                                                        m_results.LimitTestResult.SetValue(aggregate, m_timeSpan);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // With carrier reference, the carrier power is collected after
                                    // each processed record. CollectReferencePower only acts on
                                    // the carrier's range.
                                    if (!abandoned)
                                    {
                                        if (m_whichReference == PowerReferenceSelection.Carrier)
                                            CollectReferencePower(rangePlanIndexUsed, traceUsed);
                                        aborted = false;
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Out-of-memory propagates. A DSPL wrapper exception supplies
                                    // the failure text, and any other exception is reported
                                    // without text.
                                    if (e is OutOfMemoryException)
                                        throw; // No assumptions to be made on a memory exception.

                                    DSPLWrapper.DSPLWrapperException ex = e as DSPLWrapper.DSPLWrapperException;
                                    if (ex != null)
                                        analysisMessage = ex.Message;
                                    analysisError = true;
                                }
                            }
                        }
                    }
                }
            }

            // Any aborted or abandoned record resets the sequencer, the accumulated range length
            // and the carrier-not-found flag.
            if (aborted)
                ResetCISPRSequencer();

            // The fast-frame-in-use message keeps the first range that hit the condition since the
            // last Setup.
            if (fastFrameUsedByOthers && m_fastFrameUsedByOtherMeasurementMsg == null && rangeSettings != null)
                m_fastFrameUsedByOtherMeasurementMsg = rangeSettings.RangeMessage;
            MeasurementStatusCondition((int)LancerPIErrors.CISPR_FastFrameInUseByOtherMeasurement, fastFrameUsedByOthers, m_fastFrameUsedByOtherMeasurementMsg);

            // The analysis failure condition is updated only on an error or at full completion, so
            // it stays up through the partial records in between.
            if (analysisError || fullResultsComplete)
            {
                MeasurementStatusCondition(m_analysisFailureInfo, analysisError, analysisMessage);
            }

            // Instrument status conditions - Resamp ratio.
            string removedAtLeastMessage = string.Empty;
            bool rbwIncreased = false;
            // RBWIncreased checks the plan's achieved RBW against the possibly clamped range RBW,
            // with the 10% tolerance.
            if (plan != null && rangeSettings != null)
                rbwIncreased = RBWIncreased(plan.ActualRBW, rangeSettings.ResolutionBandwidth, ref removedAtLeastMessage);
            MeasurementStatusCondition((int)LancerPIErrors.RBWIncreased, rbwIncreased, removedAtLeastMessage);

            // RBW Achieved?
            bool rbwAchieved = true;
            // Checked against a quarter of the acquisition bandwidth the data was captured with,
            // plus the 10% tolerance.
            if (plan != null && dataSettings != null)
                rbwAchieved = RBWAchieved(plan.ActualRBW, dataSettings.AcquisitionBandwidth);
            MeasurementStatusCondition((int)LancerPIErrors.RBWUnachievable, !rbwAchieved);

            // The RBW-decreased message is suppressed while the current range is in CISPR mode,
            // which has its own condition.
            bool showMaxBwMessage = m_rbwDecreased && (rangeSettings == null || !rangeSettings.CISPRMode);
            string maxBwMessage = showMaxBwMessage ? m_rbwDecreasedMessage : null;
            MeasurementStatusCondition((int)LancerPIErrors.RBWDecreased, showMaxBwMessage, maxBwMessage);
            MeasurementStatusCondition((int)LancerPIErrors.AcqBWTooLargeForRBW_CISPRMode, m_acqBwTooLarge_CISPRMode, m_acqBwTooLarge_CISPRModeMessage);

            if (triggered)
            {
                DisplayCisprWaitingMessage(false);
            }

            // Trace Status Update
            if (analysisError || aborted)
            {
                // Errors and aborts give ErrorEncountered. Full completion reports full or partial
                // depending on whether the trace itself is complete; otherwise partial, with
                // NoResults added when nothing was added.
                outcome = ProcessDataResult.ErrorEncountered;
            }
            else if (fullResultsComplete)
            {
                lastInRecordSet = true;
                // The trace decides full completion, for example when it needs more acquisitions
                // for its multi-trace processing.
                if (m_iTrace.FullResultsComplete) outcome = ProcessDataResult.FullResultsComplete;
                else outcome = ProcessDataResult.PartialResultsComplete;
            }
            else
            {
                // lastInRecordSet is false only here, while ranges or tunings remain.
                lastInRecordSet = false;
                outcome = ProcessDataResult.PartialResultsComplete;
                if (!traceAdded) outcome |= ProcessDataResult.NoResults;
            }

            return outcome;
        }

        /// <summary>
        /// Runs between acquisitions. A new range needs a new analysis length, and a new tuning
        /// needs the source retuned and the signal path algorithm chosen again.
        /// </summary>
        public override void SetupForNextMultiAcquisition()
        {
            bool fastFrameInUseError = false;
            bool unused;

            if (m_cisprSequencer.IsNewRange)
            {
                SetupAnalysisLength();
            }
            if (m_cisprSequencer.IsNewTuning)
            {
                IRFInputSourceSettings rfSrcSettings = GetRFSettings();
                if (rfSrcSettings != null)
                {
                    SetupSignalPath(rfSrcSettings);
                    SetupSource(rfSrcSettings, out fastFrameInUseError, out unused);
                }
            }

            MeasurementStatusCondition(m_fastFrameInUseInfo, fastFrameInUseError);
        }

        /// <summary>
        /// The combined trace and the carrier power processing share the trace parameters. Their
        /// results go to the Waveform and ReferencePower cells.
        /// </summary>
        void CreateTrace()
        {
            MakeDisposable(m_trace = new SpectrumTrace());
            m_iTrace = m_trace;
            m_trace.Parameters = Parameters.TraceParameters;
            m_trace.Result = Results.Waveform;

            MakeDisposable(m_carrierAmplProcessing = new ScalarProcessing());
            m_carrierAmplProcessing.ProcessedParameters = Parameters.TraceParameters;
            m_carrierAmplProcessing.Result = Results.ReferencePower;
        }

        /// <summary>
        /// Besides the sequencer, it clears per-pass state that would otherwise carry a partial
        /// range or a stale carrier error into the next pass.
        /// </summary>
        void ResetCISPRSequencer()
        {
            m_cisprSequencer.Reset();

            m_traceLengthThisRange = 0;
            m_carrierNotFoundError = false;
        }

        /// <summary>
        /// Sets the analysis length in seconds as (window + 1) / sampling rate. For example, a
        /// 1000-sample window at 1 MS/s gives 1.001 ms.
        /// </summary>
        void SetupAnalysisLength()
        {
            if (m_cisprSequencer.CurrentRangePlanIndex < RangePlansLength)
            {
                RangePlan plan = GetCurrentRangePlan();
                if (plan != null)
                {
                    m_windowLength = m_cisprSequencer.GetAcquisitionLength(plan.SamplingRate);

                    // The window extends to the next data start minus 1 sample, so we need 1 more sample.
                    SetAnalysisLength((m_windowLength + 1) / plan.SamplingRate, 0.0);
                }
            }
        }

        /// <summary>
        /// Tunes the source to the current tuning of the current plan and sets up fast frame.
        /// Nothing is changed when the sequencer is past the plans or the plan's tunings.
        /// </summary>
        void SetupSource(IRFInputSourceSettings srcSettings, out bool fastFrameInUseError, out bool insufficientFastFramesError)
        {
            fastFrameInUseError = insufficientFastFramesError = false;
            if (m_cisprSequencer.CurrentRangePlanIndex < RangePlansLength)
            {
                RangePlan plan = GetCurrentRangePlan();
                if (plan != null)
                {
                    if (m_cisprSequencer.TuningIndex < plan.TuningFrequency.Count)
                    {
                        srcSettings.CenterFrequency.Value = plan.TuningFrequency[m_cisprSequencer.TuningIndex];
                        srcSettings.Span.Value = plan.TuningSpan[m_cisprSequencer.TuningIndex];
                        // Multiple acquisitions are requested whenever more than one is needed.
                        // Setup sets int.MaxValue for a multi-acquisition sequence.
                        srcSettings.MultipleAcquisitions.Value = NumberAcquisitionsNeeded > 1;

                        m_cisprSequencer.SetupFastFrame(srcSettings as IFastFrame, out fastFrameInUseError, out insufficientFastFramesError);
                    }
                }
            }
        }

        /// <summary>
        /// Only range 0 at tuning 0 uses the reference algorithm; every later tuning uses the
        /// non-reference one. The bandwidth is the largest requested RBW.
        /// </summary>
        void SetupSignalPath(IRFInputSourceSettings srcSettings)
        {
            m_signalPathObject.SignalPathAlgorithm = (m_cisprSequencer.CurrentRangePlanIndex == 0 && m_cisprSequencer.TuningIndex == 0)
                ? SignalPathAlgorithm.SingleAcquisitionMultipleAcquisitionRef
                : SignalPathAlgorithm.MultipleAcquisitionNonReference;

            m_signalPathObject.MeasurementBandwidth = m_maxRBW;
            srcSettings.SetSignalPathObject(m_signalPathObject);
        }

        /// <summary>
        /// Sums points over every plan and tuning. For example, plans with [801, 801] and [801]
        /// give 2403, and null plans give 0.
        /// </summary>
        int ComputeTracePoints()
        {
            int result = 0;
            if (m_rangePlans != null)
            {
                foreach (RangePlan plan in m_rangePlans)
                {
                    foreach (int points in plan.Points)
                    {
                        result += points;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the analysis window in the record, then lets the sequencer count the CISPR pieces
        /// actually present and narrow the window to the current piece. It returns false when
        /// either step fails.
        /// </summary>
        bool GetMyAnalysisWindow(IRecord record, IRFInputDataSettings dataSettings, out int acqStart, out int analysisLength, out double analysisStartTime, out int actualCisprPieces)
        {
            actualCisprPieces = 1; // 1 Window.
            int trigger, trigStart, trigStop, unusedInt;
            bool unused;
            bool result = GetAnalysisWindow(record, 1 / dataSettings.SamplingFrequency, (int)dataSettings.AcquisitionSamples,
                                            0, 3, -1, out acqStart, out trigger, out trigStart,
                                            out analysisLength, out trigStop, out unusedInt,
                                            out unused, out analysisStartTime, 0.0);
            if (result)
            {
                actualCisprPieces = m_cisprSequencer.GetActualCisprPieces(record, dataSettings, acqStart);
                bool unused2;
                result = m_cisprSequencer.GetAnalysisWindow(dataSettings, ref acqStart, ref analysisLength, ref analysisStartTime, out unused2);
            }
            return result;
        }

        /// <summary>
        /// Returns null when the sequencer is past the last plan or its tuning index is beyond the
        /// plan's tunings. Callers treat null as nothing to process.
        /// </summary>
        RangePlan GetCurrentRangePlan()
        {
            RangePlan plan = null;
            int rangeIndex = m_cisprSequencer.CurrentRangePlanIndex;
            if (rangeIndex < RangePlansLength)
            {
                if (m_cisprSequencer.TuningIndex < m_rangePlans[rangeIndex].TuningFrequency.Count)
                    plan = m_rangePlans[rangeIndex];
            }
            return plan;
        }

        /// <summary>
        /// Uses the sequencer's range index as a position in m_rangeSettings, relying on the same
        /// order as m_rangePlans.
        /// </summary>
        CompleteRangeSettings GetCurrentRangeSettings()
        {
            CompleteRangeSettings rangeSettings = null;

            int rangeIndex = m_cisprSequencer.CurrentRangePlanIndex;
            if (rangeIndex < m_rangeSettings.Count)
                rangeSettings = m_rangeSettings[rangeIndex];

            return rangeSettings;
        }

        /// <summary>
        /// Returns true when there are no RF settings; otherwise it checks cf against the source's
        /// centre frequency range.
        /// </summary>
        bool IsTuningValid(double cf)
        {
            bool result = true;

            IRFInputSourceSettings rfSrcSettings = GetRFSettings();
            if (rfSrcSettings != null)
            {
                double minCF, maxCF;
                rfSrcSettings.CenterFrequency.GetRange(out minCF, out maxCF);
                result = cf >= minCF && cf <= maxCF;
            }

            return result;
        }

        int RangePlansLength
        {
            get
            {
                if (m_rangePlans == null)
                {
                    return 0;
                }
                else
                {
                    return m_rangePlans.Length;
                }
            }
        }

        /// <summary>
        /// Reports an increase when the achieved RBW is more than 10% above the desired one. For
        /// example, 1.2 kHz against 1 kHz exceeds 1.1 kHz. The message is the achieved value
        /// formatted with the channel width cell, followed by "Hz".
        /// </summary>
        bool RBWIncreased(double actualRBW, double desiredRBW, ref string additionalMessage)
        {
            bool increased = false;
            if (actualRBW > desiredRBW * (1 + rbwSpec))
            {
                increased = true;
                string[] prts = m_parameters.CarrierChannelWidth.ToStrings(actualRBW);
                additionalMessage = prts[0] + prts[1] + UnitsType.Hz.ToString();
            }
            return increased;
        }

        /// <summary>
        /// Example: an acquisition bandwidth of 40 MHz gives a 10 MHz maximum, so an achieved RBW
        /// below 11 MHz counts as achieved.
        /// </summary>
        bool RBWAchieved(double actualRBW, double acqSpan)
        {
            double minSpan = MaxRBW(acqSpan);
            return actualRBW < minSpan * (1 + rbwSpec);
        }

        /// <summary>
        /// Maps the selection to a signal path type. RfOptimized and any unlisted value keep
        /// Default.
        /// </summary>
        IRFInputSourceSignalPath GetSignalPathObject(IRFInputSourceSettings rfSS)
        {
            SignalPathType spType = SignalPathType.Default;
            switch (m_signalPath.Value)
            {
                case SignalPathSelection.RfOptimized:
                    break;
                case SignalPathSelection.MidpointOptimized:
                    spType = SignalPathType.HighestSFDR;
                    break;
                case SignalPathSelection.IfOptimized:
                    spType = SignalPathType.HighestSFDR2;
                    break;
                case SignalPathSelection.Interactive:
                    spType = SignalPathType.LowestNoise;
                    break;
            }
            return rfSS.CreateSignalPathObject(spType);
        }

        /// <summary>
        /// Converts the enum to a point count; values not listed fall back to 801.
        /// </summary>
        int GetTracePoints(TracePoints tracePoints)
        {
            int result = 801;
            switch (tracePoints)
            {
                case TracePoints.TP801:
                    result = 801;
                    break;
                case TracePoints.TP2401:
                    result = 2401;
                    break;
                case TracePoints.TP4001:
                    result = 4001;
                    break;
                case TracePoints.TP8001:
                    result = 8001;
                    break;
                case TracePoints.TP10401:
                    result = 10401;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Accesses underlying fastframe control
        /// </summary>
        IFastFrame GetFastFrameControl()
        {
            return GetRFSettings() as IFastFrame;
        }

        /// <summary>
        /// False when the source has no fast frame control; otherwise it reads the control's
        /// Available value.
        /// </summary>
        bool FastFrameAvailable
        {
            get
            {
                bool result = false;
                IFastFrame fastFrameControl = GetFastFrameControl();
                if (fastFrameControl != null)
                    result = fastFrameControl.Available.Value;
                return result;
            }
        }

        /// <summary>
        /// Produces the power that relative limits use, according to the reference selection, and
        /// updates the ReferencePower result.
        /// </summary>
        void GetReferencePower(out double refPowerDbm, out ReferencePowerStatus refPowerStatus)
        {
            refPowerDbm = 0.0;
            refPowerStatus = ReferencePowerStatus.Unknown;
            switch (m_whichReference)
            {
                case PowerReferenceSelection.Carrier:
                    // With no carrier range (index -1), nothing is added and the outputs stay 0
                    // dBm and Unknown.
                    if (m_carrierRangeIndex >= 0)
                    {
                        if (m_carrierNotFoundError)
                        {
                            // A NaN sample is added so the carrier processing records a missing
                            // carrier, and the status stays Unknown.
                            m_carrierAmplProcessing.Add(double.NaN, m_timeSpan, UnitsType.W);
                            // Leave ref power status at none.
                        }
                        else
                        {
                            double carrierPower = m_dsp.GetCarrierPower(m_carrierRangeIndex);
                            refPowerStatus = ReferencePowerStatus.Good;
                            m_carrierAmplProcessing.Add(carrierPower, m_timeSpan, UnitsType.W);
                            // The dBm value is read back from ReferencePower, the result cell
                            // m_carrierAmplProcessing was given in CreateTrace, rather than
                            // converted from carrierPower directly.
                            refPowerDbm = m_results.ReferencePower.GetValue(UnitsType.dBm);
                        }
                    }
                    break;
                case PowerReferenceSelection.Manual:
                    // Manual reference writes the configured watts with an invalid time span and
                    // reads it back in dBm.
                    m_results.ReferencePower.SetValue(m_manualReferencePowerLevelWatts, AcquisitionTimeSpan.InvalidTimeSpan, UnitsType.W);
                    refPowerDbm = m_results.ReferencePower.GetValue(UnitsType.dBm);
                    refPowerStatus = ReferencePowerStatus.Good;
                    break;
                case PowerReferenceSelection.None:
                    // No reference invalidates the result and leaves the outputs at 0 dBm and
                    // Unknown.
                    m_results.ReferencePower.Invalidate();
                    break;
            }
        }

        /// <summary>
        /// Acts only on the carrier's range, or at range 0 tuning 0 when the carrier index is 0 or
        /// -1. For example, with the carrier at index 2, it acts only while range 2 is processed.
        /// </summary>
        void CollectReferencePower(int currentRangePlanIndex, int currentTuningPlanIndex)
        {
            bool matchingIndex = (m_carrierRangeIndex <= 0 && currentRangePlanIndex == 0 && currentTuningPlanIndex == 0) ||
                                 (currentRangePlanIndex == m_carrierRangeIndex);

            if (matchingIndex)
            {
                GetReferencePower(out m_refPowerDbm, out m_refPowerStatus);
                // The carrier-not-found condition shows the state of this pass, and the flag is
                // then cleared for the next one.
                MeasurementStatusCondition(m_carrierNotFoundInfo, m_carrierNotFoundError);
                m_carrierNotFoundError = false;
            }
        }

        /// <summary>
        /// Adds the points of all earlier plans, then the earlier tunings of this plan. For
        /// example, with plans [801, 801] and [801, 801, 801], range 1 tuning 2 gives 1602 + 1602 =
        /// 3204.
        /// </summary>
        int GetTraceOffset(int rangeIndex, int tuningIndex)
        {
            int result = 0;
            if (rangeIndex < m_rangePlans.Length)
            {
                for (int i = 0; i < rangeIndex; ++i)
                {
                    RangePlan plan = m_rangePlans[i];
                    for (int j = 0; j < plan.Points.Count; j++)
                    {
                        result += plan.Points[j];
                    }
                }
                RangePlan rangePlan = m_rangePlans[rangeIndex];
                if (rangePlan != null)
                {
                    for (int i = 0; i < tuningIndex; ++i)
                    {
                        result += rangePlan.Points[i];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Counts pieces times tunings for each CISPR-mode range, pairing plans with settings by
        /// position. For example, 4 pieces and 3 tunings add 12.
        /// </summary>
        int GetTotalCisprPieces()
        {
            int result = 0;

            if (m_rangePlans != null)
            {
                int i = 0;
                foreach (RangePlan plan in m_rangePlans)
                {
                    CompleteRangeSettings settings = m_rangeSettings[i++];
                    if (settings != null && settings.CISPRMode)
                        result += plan.NumberOfPieces * plan.TuningFrequency.Count;
                }
            }

            return result;
        }

        /// <summary>
        /// The sequencer decides whether the waiting message changes; a null message removes it.
        /// </summary>
        void DisplayCisprWaitingMessage(bool removeOnFirst)
        {
            string messageOrNullToRemove;
            if (m_cisprSequencer.GetWaitForDataMessage(removeOnFirst, out messageOrNullToRemove))
                MeasurementStatusCondition(m_cisprMessageInfo, messageOrNullToRemove != null, messageOrNullToRemove);
        }

        /// <summary>
        /// Removes the CISPR status message only when the sequencer reports that it was showing a
        /// waiting message.
        /// </summary>
        void RemoveCisprWaitingMessage()
        {
            if (m_cisprSequencer.RemoveWaitForDataMessage())
                MeasurementStatusCondition(m_cisprMessageInfo, false);
        }

        /// <summary>
        /// Returns true, if rbw is decreased, and resets it
        /// </summary>
        bool IsRBWDecreased(RangeSettings rangeSettings)
        {
            // Clamps the range's RBW in place to a quarter of its acquisition span. The return
            // value says whether a clamp happened.
            double rbw = MaxRBW(rangeSettings.AcqSpan);
            bool result = rangeSettings.ResolutionBandwidth > rbw;
            if (result)
                rangeSettings.ResolutionBandwidth = (float)rbw;
            return result;
        }

        /// <summary>
        /// For example, a 40 MHz bandwidth gives 10 MHz.
        /// </summary>
        double MaxRBW(double acqBW)
        {
            return acqBW * maxRbwToSpanRatio;
        }

        /// <summary>
        /// Without a trace corrector, the trace is left as it is.
        /// </summary>
        void CorrectTrace(FloatArray trace, double startF, double stopF)
        {
            if (m_traceCorrector != null)
            {
                m_traceCorrector.Correct(trace, UnitsType.dBm, startF, stopF);
            }
        }

        /// <summary>
        /// Calls to this method are compiled out unless DEBUG_FILE is defined.
        /// </summary>
        [Conditional("DEBUG_FILE")]
        void DebugWrite(string msg)
        {
            Zalrotor.RF.RSA.Shared.DebugFile.dfile.Write(msg);
        }

        /// <summary>
        /// OnFastFrameChanged
        /// To be called to signal an unexpected change in capability.
        /// </summary>
        void OnFastFrameChanged(object sender, EventArgs e)
        {
            // Only a primary instance whose sequencer is using fast frame forces a new setup when
            // availability changes.
            if (Primary && m_cisprSequencer.UsingFastFrame)
            {
                ParameterCells.FireSettingsChangedEvent(true);
            }
        }

        /// <summary>
        /// Forces a new setup, so m_analysisLengthAuto and the length-not-auto condition are
        /// recomputed.
        /// </summary>
        void OnAnalysisLengthAutoChanged(object sender, EventArgs e)
        {
            ParameterCells.FireSettingsChangedEvent(true);
        }

        /// <summary>
        /// A range as planned: base RangeSettings plus the parameter row index, limits and CISPR
        /// mode, ordered by start frequency.
        /// </summary>
        private class CompleteRangeSettings : RangeSettings, IComparable<CompleteRangeSettings>
        {
            public int SpuriousMeasurementRangeIndex;
            public LimitType TypeOfLimit;
            public double AbsStart;
            public double AbsStop;
            public double RelStart;
            public double RelStop;
            public bool CISPRMode;

            string rangeName;
            string rangeMessage;

            /// <summary>
            /// Setting the name also builds the message used in status conditions, such as "in
            /// Range A".
            /// </summary>
            public string RangeName
            {
                get { return rangeName; }
                set
                {
                    rangeName = value;
                    rangeMessage = "in Range " + rangeName;
                }
            }

            public string RangeMessage { get { return rangeMessage; } }

            /// <summary>
            /// Orders by start frequency only. Ranges with equal starts compare equal whatever
            /// their stop frequencies.
            /// </summary>
            public int CompareTo(CompleteRangeSettings other)
            {
                if (StartFrequency < other.StartFrequency)
                    return -1;
                if (StartFrequency > other.StartFrequency)
                    return +1;
                return 0;
            }
        }
    }
}
