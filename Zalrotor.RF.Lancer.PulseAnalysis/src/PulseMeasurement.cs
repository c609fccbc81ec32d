/*
 * Runs pulse analysis on IQ records and publishes the results to shared parameter and result
 * cells. Initialize creates the DSP wrapper and fetches the pulse parameters, and SharedCells must
 * supply the cells before Setup or record processing touches them. Setup copies cell values into
 * fields inside an ISDB transaction, and SetupSource then configures the RF source span. Each
 * record passes through InternalProcessRecord, which pushes the cached settings to the DSP,
 * analyses the record in successive gulps, and publishes each gulp's pulses through FinishFragment
 * and ProcessFragmentResults. Once the analysis is marked complete, FinishAnalysis writes the
 * train results and completes any unfinished pulses in batches. Flags such as m_analysisComplete
 * and m_skipFastFrame carry state from one record to the next.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public partial class PulseMeasurement : MeasurementImplementation
    {
        /// <summary>
        /// Assigned only by the SharedCells setter; read for the frequency-offset auto flag, the
        /// signal type and the estimated chirp values.
        /// </summary>
        private PulseParameterCells m_parameters;
        /// <summary>
        /// Assigned only by the SharedCells setter; ProcessDataResult paths, Dispose and
        /// ReleaseResultsMemory all dereference it, so it must be set before records arrive.
        /// </summary>
        private PulseResultCells m_results;
        /// <summary>
        /// Filled in Initialize by an "as" cast, so it is null if the analysis system parameters
        /// are not of this type; SetupSource reads the measurement frequency from it.
        /// </summary>
        private ILancerAnalysisParameters m_lancerAnalysisParams = null;
        private IPulseParameters m_pulseParameters;

        #region Local Members
        private IsdbNotifyHelper m_notifyHelper = null;
        private Pls_Demodulation m_dsplPulse = null;
        /// <summary>
        /// Published trigger position; changed only in FinishAnalysis, so a display keeps the
        /// previous completed analysis's value while a new one is in progress.
        /// </summary>
        private double m_triggerPosition = 0.0;
        /// <summary>
        /// Trigger time of the record being analysed, moved back by the reference samples; copied
        /// to m_triggerPosition only when the analysis finishes.
        /// </summary>
        private double m_triggerPositionCurrentRecord = 0.0;
        /// <summary>
        /// Seconds, computed in GetDataWindows as the reference sample count times the sampling
        /// interval.
        /// </summary>
        private double m_startReference = 0.0;
        private double m_samplingFrequency = 0.0;
        private double m_samplingInterval = 0.0;
        /// <summary>
        /// Span chosen by SetupSource; InternalProcessRecord uses it as the requested measurement
        /// bandwidth unless the filter is NoFilter.
        /// </summary>
        private double m_requestedSpan = 0.0;
        /// <summary>
        /// Counts gulps analysed in the current analysis: reset to 0 by RestartAnalysis, advanced
        /// by CurrentFragmentAnalysed, and set to -1 when the time limit is hit, which ends the
        /// gulp loop. Gulp 0 is the one that clears the previous results.
        /// </summary>
        private int m_nextFragmentIndex = 0;
        /// <summary>
        /// Start sample of the first gulp of the record, captured in ProcessFragmentResults and
        /// subtracted in CompleteAnalysis to turn the reference into an analysis-wide offset.
        /// </summary>
        private long m_firstFragmentOfRecordStart = 0;
        /// <summary>
        /// Set when a stop arrives before completion; cleared by RestartAnalysis.
        /// </summary>
        private bool m_stopBeforeAnalysisComplete = false;
        /// <summary>
        /// Index of the last gulp handled; FinishAnalysis only completes the pulse results when
        /// this is above 0 or all fragments are requested.
        /// </summary>
        private int m_lastFragmentNumberAnalysed = 0;
        /// <summary>
        /// Reference sample count relative to the acquisition start, kept so that FinishAnalysis,
        /// when called from EnteringStoppedState, uses the last record's value.
        /// </summary>
        private int m_referenceSamples = 0;
        /// <summary>
        /// Guards CompleteAnalysis so the DSP finish call runs once per analysis, whereas
        /// m_analysisComplete only says the gulp loop must stop.
        /// </summary>
        private bool m_analysisCompleted = false;
        /// <summary>
        /// Time span of the current analysis window; its start and length come from GetDataWindows
        /// and its reference and ids come from each record.
        /// </summary>
        private AcquisitionTimeSpan m_acqTimeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
        private static Type[] s_supportSources = { typeof(IRFInputSourceSettings) };
        private static string s_measurementId = "Pulse";
        /// <summary>
        /// Reusable sample buffer that GetIQData refills for every gulp; its Count is checked
        /// against the requested length.
        /// </summary>
        private IQArray m_iq = new IQArray();
        private bool m_timeLimit = false;
        /// <summary>
        /// Fast frame id of the previous record; GetRecordStatus compares the next record with it
        /// to detect a new fast frame, and -1 means none has been seen.
        /// </summary>
        private int m_lastFastFrameId = -1;
        /// <summary>
        /// Start time of the first gulp of the analysis; record offsets and the one-day limit are
        /// measured from it.
        /// </summary>
        private TimeStamp m_firstTimestamp = TimeStamp.Invalid;
        /// <summary>
        /// Record counter within the analysis, 1 for the first record. Gap marking and the
        /// all-pulses time window depend on it.
        /// </summary>
        private int m_recordNumThisAnalysis = 0;
        /// <summary>
        /// Seconds from the analysis's first timestamp to this record's first gulp; 0 for the first
        /// record.
        /// </summary>
        private double m_acquisitionStartOffset = 0.0;
        /// <summary>
        /// The same offset in samples; added to record-relative positions so pulse positions stay
        /// continuous across records.
        /// </summary>
        private long m_acquisitionStartOffsetSamples = 0;
        /// <summary>
        /// Result of GetRecordStatus for the current record, exposed through SkipThisRecord.
        /// </summary>
        private bool m_skipThisRecord = false;
        /// <summary>
        /// Set when the analysis parameters or the sampling frequency change; GetRecordStatus skips
        /// records while it is set and clears it at a new analysis or fast frame.
        /// </summary>
        private bool m_skipFastFrame = false;
        /// <summary>
        /// Samples fed to the DSP in this analysis, without counting the overlap between
        /// consecutive gulps; compared with c_maxNumberSamples.
        /// </summary>
        private long m_numberSamplesAnalysed = 0;
        /// <summary>
        /// Once more than this many samples have been analysed, the gulp loop stops and the
        /// MaxSamplesReached condition is raised with c_maxNumberSamplesString.
        /// </summary>
        private const long c_maxNumberSamples = 20000000;
        private const string c_maxNumberSamplesString = "20M samples";
        /// <summary>
        /// Set when an OutOfMemoryException escapes the analysis; it suppresses the final result
        /// status and is cleared by RestartAnalysis.
        /// </summary>
        private bool m_notEnoughMemory = false;


        /// <summary>
        /// Snapshot of one measurement-time setting. Setup compares snapshots with IsEqual to
        /// detect changes, and SetupDSPL passes RefLevel and RelativeLength to the DSP divided by
        /// 100.
        /// </summary>
        private class MeasTimeInfo
        {
            public PulseMeasurementTimeMethodType MeasTimeMethodType = PulseMeasurementTimeMethodType.Absolute;
            public decimal RefLevel = 0.0m;
            public decimal StartOffset = 0.0m;
            public decimal AbsoluteLength = 0.0m;
            public decimal RelativeLength = 0.0m;

            /// <summary>
            /// Compares the five fields exactly, including decimal equality; cmp must not be null.
            /// </summary>
            public bool IsEqual(MeasTimeInfo cmp)
            {
                if (MeasTimeMethodType != cmp.MeasTimeMethodType ||
                    RefLevel != cmp.RefLevel ||
                    StartOffset != cmp.StartOffset ||
                    AbsoluteLength != cmp.AbsoluteLength ||
                    RelativeLength != cmp.RelativeLength)
                {
                    return false;
                }
                return true;
            }

            public void CopyTo(MeasTimeInfo dest)
            {
                dest.MeasTimeMethodType = MeasTimeMethodType;
                dest.RefLevel = RefLevel;
                dest.StartOffset = StartOffset;
                dest.AbsoluteLength = AbsoluteLength;
                dest.RelativeLength = RelativeLength;
            }

            /// <summary>
            /// Reads the cell values, converting the numeric ones to decimal with
            /// RSAMath.SafeConvert.
            /// </summary>
            public void CopyFrom(IPulseMeasTime measTimeCells)
            {
                MeasTimeMethodType = measTimeCells.TimeMethod.Value;
                RefLevel = RSAMath.SafeConvert(measTimeCells.RefLevel.Value);
                StartOffset = RSAMath.SafeConvert(measTimeCells.StartOffset.Value);
                AbsoluteLength = RSAMath.SafeConvert(measTimeCells.AbsoluteLength.Value);
                RelativeLength = RSAMath.SafeConvert(measTimeCells.RelativeLength.Value);
            }

            public void CopyFrom(MeasTimeInfo src)
            {
                MeasTimeMethodType = src.MeasTimeMethodType;
                RefLevel = src.RefLevel;
                StartOffset = src.StartOffset;
                AbsoluteLength = src.AbsoluteLength;
                RelativeLength = src.RelativeLength;
            }
        }

        /// <summary>
        /// The fields from here on hold the values applied by the last Setup;
        /// AnalysisParameterChanged compares the newly read values with them.
        /// </summary>
        private PulseResultType m_resultType;
        private AnalysisPowerUnits m_powerUnits;
        private int m_pulseNumber = 0;
        /// <summary>
        /// Lower bound of the PulseNumber cell; result code sets its Maximum relative to this
        /// value.
        /// </summary>
        private int m_pulseNumberMinimum = 0;
        /// <summary>
        /// Index of the selected pulse in the single-pulse result array; used for the chirp-length
        /// and Nyquist checks.
        /// </summary>
        private int m_zeroBasedPulseNumber = 0;
        private float m_powerThreshold = 0.0f;
        private float m_timeThreshold = 0.0f;
        private PulseMeasurementFilter m_measurementFilter;
        /// <summary>
        /// Derived in Setup from m_measurementFilter: Gaussian maps to PULSE_GAUSSIAN and
        /// everything else to PULSE_FILTER_NONE.
        /// </summary>
        private PulseFilterType m_measurementFilterType = 0;
        private float m_measurementFilterBW = 0;
        private float m_manualFrequencyOffset = 0;
        private PulseCarrierType m_carrierType;
        private bool m_frequencyOffsetAuto = false;
        private PulseIntensityMode m_intensityMode;
        private float m_riseFallHigh = 0.0f;
        private float m_riseFallLow = 0.0f;
        private float m_phaseMeasurementLocation = 0;
        private PulseReferenceMode m_pointLocationMethod = PulseReferenceMode.AVERAGE;
        private bool m_enableMaxNumberOfPulses = false;
        /// <summary>
        /// Either the user's limit or the cell's Maximum when the limit is disabled; passed to the
        /// DSP by SetupDSPL.
        /// </summary>
        private int m_maxNumberOfPulses = 0;
        /// <summary>
        /// Keeps the acquisition-gap flag to one pulse per record; reset at the start of each
        /// record's gulp loop.
        /// </summary>
        private bool m_markedGap = false;
        /// <summary>
        /// Ends the gulp loop and the analysis. It starts true, so EnteringStoppedState does
        /// nothing until RestartAnalysis clears it for a new acquisition.
        /// </summary>
        private bool m_analysisComplete = true;
        private float m_chirpSlope = 0.0f;
        private bool m_chirpSlopeAuto = false;
        private bool m_enableIPRAmpCorrection = false;
        private float m_iprKeepOutTime = 0.0f;
        private PulseMeasurementTimeType m_measTimeType = PulseMeasurementTimeType.FreqDomainLinearity;
        /// <summary>
        /// The constructor adds all four time types; Setup, SetupDSPL and AnalysisParameterChanged
        /// index it without checking, so every entry must exist.
        /// </summary>
        private Dictionary<PulseMeasurementTimeType, MeasTimeInfo> m_measTimeInfo = new Dictionary<PulseMeasurementTimeType, MeasTimeInfo>();
        /// <summary>
        /// -1 until the first record with IQ data is processed.
        /// </summary>
        private int m_currentRecordsetId = -1;
        #endregion

        #region Interface to Spectrogram
        /// <summary>
        /// Adds a default MeasTimeInfo for every time type so that later indexed lookups always
        /// find an entry.
        /// </summary>
        public PulseMeasurement(IRSASystem sys)
            : base(sys)
        {
            m_measTimeInfo.Add(PulseMeasurementTimeType.FreqDomainLinearity, new MeasTimeInfo());
            m_measTimeInfo.Add(PulseMeasurementTimeType.Ripple, new MeasTimeInfo());
            m_measTimeInfo.Add(PulseMeasurementTimeType.Overshoot, new MeasTimeInfo());
            m_measTimeInfo.Add(PulseMeasurementTimeType.ImpulseResponse, new MeasTimeInfo());
        }

        public static string MeasId
        { get { return PulseMeasurement.s_measurementId; } }

        /// <summary>
        /// Splits the shared cell bundle into parameter and result cells; it must run before Setup,
        /// which reads m_parameters through SetupSource, and before any record arrives.
        /// </summary>
        public PulseCells SharedCells
        {
            set
            {
                m_parameters = value.ParameterCells;
                m_results = value.ResultCells;
            }
        }

        public PulseParameterCells Parameters
        {
            get
            {
                return m_parameters;
            }
        }

        public PulseResultCells Results
        {
            get
            {
                return m_results;
            }
        }

        public AcquisitionTimeSpan TimeSpan
        {
            get
            {
                return m_acqTimeSpan;
            }
        }

        public double AnalysisStartReference
        {
            get
            {
                return m_startReference;
            }
        }

        public double SamplingFrequency
        {
            get
            {
                return m_samplingFrequency;
            }
        }

        public bool SkipThisRecord
        {
            get
            {
                return m_skipThisRecord;
            }
        }

        public double TriggerPosition
        {
            get
            {
                return m_triggerPosition;
            }
        }

        public PulseResultType ResultType
        {
            get
            {
                return m_resultType;
            }
        }

        public AnalysisPowerUnits PowerUnits
        {
            get
            {
                return m_powerUnits;
            }
        }

        public int PulseNumber
        {
            get
            {
                return m_pulseNumber;
            }
        }

        public int PulseNumberMinimum
        {
            get
            {
                return m_pulseNumberMinimum;
            }
        }

        public int ZeroBasedPulseNumber
        {
            get
            {
                return m_zeroBasedPulseNumber;
            }
        }

        public PulseCarrierType CarrierType
        {
            get
            {
                return m_carrierType;
            }
        }

        /// <summary>
        /// Record set id of the last record that produced IQ data; -1 before that.
        /// </summary>
        public int RecordsetId
        {
            get
            {
                return m_currentRecordsetId;
            }
        }

        public bool OutOfMemory
        {
            get
            {
                return m_notEnoughMemory;
            }
        }

        public bool StopBeforeAnalysisComplete
        {
            get
            {
                return m_stopBeforeAnalysisComplete;
            }
        }

        /// <summary>
        /// Adds the pulse parameter cell from the factory to the measurement's cell collection as a
        /// child, without making this collection its parent.
        /// </summary>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            collection.AddChildNotParent(
                MeasurementsFactory.GetPulseParameters(Analysis) as Cell);
        }

        /// <summary>
        /// Reads every setting into locals first, so that AnalysisParameterChanged can compare them
        /// with the values applied last time before the fields are overwritten. Any change sets
        /// m_skipFastFrame, so records of a fast frame already in progress are skipped until a new
        /// analysis starts. SetupSource runs after the transaction is released because it opens its
        /// own transactions.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            PulseResultType resultType;
            float powerThreshold;
            float timeThreshold;
            PulseMeasurementFilter measurementFilter;
            float measurementFilterBW;
            bool frequencyOffsetAuto;
            float manualFrequencyOffset;
            float phaseMeasurementLocation;
            PulseFilterType measurementFilterType;
            PulseCarrierType carrierType;
            PulseIntensityMode intensityMode;
            float riseFallHigh;
            float riseFallLow;
            PulseReferenceMode pointLocationMethod;
            float chirpSlope;
            bool chirpSlopeAuto;
            bool enableIPRAmpCorrection;
            float iprKeepOutTime;
            PulseMeasurementTimeType measTimeType;
            MeasTimeInfo freqDomainMeasTimeInfo;
            MeasTimeInfo rippleMeasTimeInfo;
            MeasTimeInfo overshootMeasTimeInfo;
            MeasTimeInfo impulseResponseMeasTimeInfo;

            //Lock ISDB transaction until all ISDB access is complete to avoid synchronization problems
            //with the results sent back to the client
            using (this.Sys.ISDB.BeginTransaction())
            {
                m_powerUnits = this.SystemParameters.PowerUnits.Value;
                // Pulse numbers are decimal cells truncated to int.
                m_pulseNumber = (int)m_pulseParameters.PulseNumber.ValueDecimal;
                m_pulseNumberMinimum = (int)m_pulseParameters.PulseNumber.MinimumDecimal;
                m_zeroBasedPulseNumber = (int)m_pulseParameters.ZeroBasedPulseNumber.ValueDecimal;
                m_enableMaxNumberOfPulses = m_pulseParameters.EnableMaxNumberOfPulses.Value;
                //PULSE_INC pulse max streaming
                m_maxNumberOfPulses = m_enableMaxNumberOfPulses
                    ? (int)m_pulseParameters.MaxNumberOfPulses.Value
                    : (int)m_pulseParameters.MaxNumberOfPulses.Maximum;

                resultType = m_pulseParameters.ResultType.Value;
                powerThreshold = (float)m_pulseParameters.PowerThreshold.Value;
                timeThreshold = (float)m_pulseParameters.TimeThreshold.Value;
                measurementFilter = m_pulseParameters.MeasurementFilter.Value;
                measurementFilterBW = (float)m_pulseParameters.MeasurementFilterBW.Value;
                frequencyOffsetAuto = m_pulseParameters.ManualFrequencyOffset.Auto;
                manualFrequencyOffset = (float)m_pulseParameters.ManualFrequencyOffset.Value;
                phaseMeasurementLocation = (float)m_pulseParameters.PhaseMeasurementLocation.Value;
                chirpSlope = (float)m_pulseParameters.ChirpSlope.Value;
                chirpSlopeAuto = m_pulseParameters.ChirpSlope.Auto;
                enableIPRAmpCorrection = m_pulseParameters.EnableIPRAmpCorrection.Value;
                iprKeepOutTime = (float)m_pulseParameters.IPRKeepOutTime.Value;

                // NoFilter, NoFilterMaxBW and any value not listed all leave the DSP with no
                // filter; only Gaussian selects a filter.
                measurementFilterType = PulseFilterType.PULSE_FILTER_NONE;
                switch (measurementFilter)
                {
                    case PulseMeasurementFilter.NoFilter:
                    case PulseMeasurementFilter.NoFilterMaxBW:
                        measurementFilterType = PulseFilterType.PULSE_FILTER_NONE;
                        break;
                    case PulseMeasurementFilter.Gaussian:
                        measurementFilterType = PulseFilterType.PULSE_GAUSSIAN;
                        break;
                }

                // CW is the default, so a signal type not listed is analysed as constant-phase CW.
                carrierType = PulseCarrierType.CW;
                switch (m_pulseParameters.SignalType.Value)
                {
                    case PulseSignalType.CWChangingPhase:
                        carrierType = PulseCarrierType.CW_UNKNOWN_PHASE;
                        break;
                    case PulseSignalType.CWConstantPhase:
                        carrierType = PulseCarrierType.CW;
                        break;
                    case PulseSignalType.LinearChirp:
                        carrierType = PulseCarrierType.LINEAR_FM;
                        break;
                    case PulseSignalType.Other:
                        carrierType = PulseCarrierType.OTHER;
                        break;
                }

                // The 50% level is taken on power (squared) unless Voltage is selected.
                intensityMode = PulseIntensityMode.SQUARE;
                switch (m_pulseParameters.FiftyPercentLevel.Value)
                {
                    case PulseFiftyPercentLevel.Voltage:
                        intensityMode = PulseIntensityMode.LINEAR;
                        break;
                    case PulseFiftyPercentLevel.Power:
                        intensityMode = PulseIntensityMode.SQUARE;
                        break;
                }

                // A RiseFall value not listed leaves both ratios at 0.
                riseFallHigh = 0.0f;
                riseFallLow = 0.0f;
                switch (m_pulseParameters.RiseFall.Value)
                {
                    case PulseRiseFall.TenNinety:
                        riseFallHigh = .9f;
                        riseFallLow = .1f;
                        break;
                    case PulseRiseFall.TwentyEighty:
                        riseFallHigh = .8f;
                        riseFallLow = .2f;
                        break;
                }

                // Independent takes each pulse's own top line (it adjusts for droop); Pulse Average
                // Amplitude takes the pulse's average top level.
                pointLocationMethod = PulseReferenceMode.INDIVIDUAL;
                switch (m_pulseParameters.PointLocationMethod.Value)
                {
                    case PulsePointLocationMethod.Independent:
                        pointLocationMethod = PulseReferenceMode.INDIVIDUAL;
                        break;
                    case PulsePointLocationMethod.PulseAverageAmplitude:
                        pointLocationMethod = PulseReferenceMode.AVERAGE;
                        break;
                }

                // Fresh snapshots are needed so that the comparison below sees the new cell values
                // next to the stored ones.
                freqDomainMeasTimeInfo = new MeasTimeInfo();
                rippleMeasTimeInfo = new MeasTimeInfo();
                overshootMeasTimeInfo = new MeasTimeInfo();
                impulseResponseMeasTimeInfo = new MeasTimeInfo();
                measTimeType = this.m_pulseParameters.MeasTimeType.Value;
                freqDomainMeasTimeInfo.CopyFrom(this.m_pulseParameters.FreqDomainMeasTime);
                rippleMeasTimeInfo.CopyFrom(this.m_pulseParameters.RippleMeasTime);
                overshootMeasTimeInfo.CopyFrom(this.m_pulseParameters.OvershootMeasTime);
                impulseResponseMeasTimeInfo.CopyFrom(this.m_pulseParameters.ImpulseResponseMeasTime);

                // Only changes in the settings listed in AnalysisParameterChanged trigger
                // skipping; result type, power units and pulse numbers are not compared.
                if (AnalysisParameterChanged(powerThreshold, timeThreshold, measurementFilter, measurementFilterBW, frequencyOffsetAuto, manualFrequencyOffset,
                    phaseMeasurementLocation, measurementFilterType, carrierType, intensityMode, riseFallHigh, riseFallLow,
                    pointLocationMethod, chirpSlope, chirpSlopeAuto, enableIPRAmpCorrection, iprKeepOutTime, measTimeType,
                    freqDomainMeasTimeInfo, rippleMeasTimeInfo, overshootMeasTimeInfo, impulseResponseMeasTimeInfo))
                {
                    m_skipFastFrame = true;
                }

                m_resultType = resultType;
                m_powerThreshold = powerThreshold;
                m_timeThreshold = timeThreshold;
                m_measurementFilter = measurementFilter;
                m_measurementFilterBW = measurementFilterBW;
                m_frequencyOffsetAuto = frequencyOffsetAuto;
                m_manualFrequencyOffset = manualFrequencyOffset;
                m_phaseMeasurementLocation = phaseMeasurementLocation;
                m_measurementFilterType = measurementFilterType;
                m_carrierType = carrierType;
                m_intensityMode = intensityMode;
                m_riseFallHigh = riseFallHigh;
                m_riseFallLow = riseFallLow;
                m_pointLocationMethod = pointLocationMethod;
                m_chirpSlope = chirpSlope;
                m_chirpSlopeAuto = chirpSlopeAuto;
                m_enableIPRAmpCorrection = enableIPRAmpCorrection;
                m_iprKeepOutTime = iprKeepOutTime;

                m_measTimeType = measTimeType;
                // Values are copied into the existing dictionary entries rather than replacing the
                // objects.
                m_measTimeInfo[PulseMeasurementTimeType.FreqDomainLinearity].CopyFrom(freqDomainMeasTimeInfo);
                m_measTimeInfo[PulseMeasurementTimeType.Ripple].CopyFrom(rippleMeasTimeInfo);
                m_measTimeInfo[PulseMeasurementTimeType.Overshoot].CopyFrom(overshootMeasTimeInfo);
                m_measTimeInfo[PulseMeasurementTimeType.ImpulseResponse].CopyFrom(impulseResponseMeasTimeInfo);
            }

            // Also recomputes the analysis length from the sampling frequency the source will use.
            SetupSource();
        }

        public override void ClearResults()
        {
            // ClearOnly invalidates all result cells and returns before touching the DSP.
            this.ProcessFragmentResults(PulseProcessResultsType.ClearOnly);
        }

        public override Type[] SupportedSourcesSettings
        {
            get
            {
                return s_supportSources;
            }
        }

        /// <summary>
        /// The DSP wrapper and notify helper are registered for disposal before base
        /// initialisation; m_pulseParameters is only available after this call, so Setup must
        /// follow it.
        /// </summary>
        public override void Initialize(IAnalysis analysis)
        {
            base.MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());
            base.MakeDisposable(m_dsplPulse = new Pls_Demodulation());
            base.Initialize(analysis);
            m_lancerAnalysisParams = analysis.SystemParameters as ILancerAnalysisParameters;
            m_pulseParameters = MeasurementsFactory.GetPulseParameters(analysis);
            this.InitializeMeasurementStatus();
        }

        /// <summary>
        /// Besides the base abort, it stops any DSP analysis in progress; the gulp loop also polls
        /// Aborting between gulps.
        /// </summary>
        public override void Abort()
        {
            base.Abort();
            m_dsplPulse.AbortAnalyze();
        }

        /// <summary>
        /// Clears the result cells only if SharedCells has supplied them.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (m_results != null)
            {
                m_results.Clear();
            }
        }

        /// <summary>
        /// A stop in mid-analysis finishes with the pulses found so far: allFragments is true, so
        /// all pulse results are completed even if only the first gulp ran. The early-termination
        /// flag returned by FinishAnalysis is ignored here, and StopBeforeAnalysisComplete reports
        /// the stop.
        /// </summary>
        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();

            if (!m_analysisComplete)
            {
                m_analysisComplete = true;
                bool earlyTermination = false;
                FinishAnalysis(true, ref earlyTermination);
                m_stopBeforeAnalysisComplete = true;
            }
        }

        #endregion

        private void InitializeMeasurementStatus()
        {
            //No events at the moment
        }

        /// <summary>
        /// Analyses one record and returns NoResults, PartialResultsComplete or
        /// FullResultsComplete. A record can continue the analysis of earlier records, and the
        /// returned status tells the caller whether the analysis has finished. The DSP asks for the
        /// record gulp by gulp: each gulp's position and length come from GetNextParameters, and
        /// the loop runs until the analysis is complete, the DSP ends the pulse search, or the gulp
        /// index becomes -1.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(
                string dataSourceType,
                int dataSourceIndex,
                IRecordSetCollection recordSets,
                IRecordInformation recordInfo,
                bool singleShot,
                bool recordSet,
                out bool lastInRecordSet)
        {
            ProcessDataResult result = ProcessDataResult.NoResults;
            // The whole record is handled in one call, so it is always reported as the last in its
            // record set.
            lastInRecordSet = true;

            double measurementBw = m_measurementFilter == PulseMeasurementFilter.NoFilter ? 0.0 : m_requestedSpan;

            bool newAcquisition, discontinuity;
            IIQData iqData = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, measurementBw, out newAcquisition, out discontinuity);
            if (iqData == null)
            {
                return result;
            }
            m_currentRecordsetId = iqData.RecordSetID;
            // Reset before any analysis so that a record yielding no pulses reports no new pulses.
            m_results.NumberNewPulses.Value = 0;
            IRFInputDataSettings inputSettings = iqData.GetDataSettingsObject() as IRFInputDataSettings;

            if (inputSettings == null)
            {
                return result;
            }
            double measurementFilterBw = m_measurementFilter == PulseMeasurementFilter.NoFilter ? m_requestedSpan : 0.0;
            AddBwRestrictedStatusMessage(inputSettings.AcquisitionBandwidth, measurementFilterBw);
            // AcquisitionSamples is truncated to int.
            int numSamples = (int)inputSettings.AcquisitionSamples;
            double samplingFrequency = inputSettings.SamplingFrequency;
            // A sampling-rate change invalidates the fast frame in progress in the same way a
            // parameter change in Setup does.
            bool setupHasChanged = samplingFrequency != m_samplingFrequency;
            m_samplingFrequency = samplingFrequency;

            // Returning here keeps the division for the sampling interval from producing infinity.
            if (m_samplingFrequency == 0d)
            {
                return result;
            }


            m_samplingInterval = 1 / m_samplingFrequency;
            bool nyquistWarning = false;
            // Uses the previous analysis's results. The bandwidth a chirp sweeps is the slope
            // times the chirp length, for example 1e12 Hz/s × 10 µs = 10 MHz, and an acquisition
            // bandwidth of 8 MHz would then raise the PulseAcqBWGTChirpBW condition.
            if (!m_frequencyOffsetAuto && m_carrierType == PulseCarrierType.LINEAR_FM && m_results != null)
            {
                PulseDetails? pd = m_results.SinglePulseResultsArray.GetDetails(m_zeroBasedPulseNumber);
                bool slopeValid = m_results.TrainResults.EstimatedChirpSlope.Status == ResultStatus.ValidComplete ? true : false;

                if (slopeValid && pd != null)
                {
                    double chirpLength = pd.Value.EstimatedChirpLength;
                    double nyquistSlope = m_results.TrainResults.EstimatedChirpSlope.Value;
                    double deltaF = nyquistSlope * chirpLength;

                    if (inputSettings.AcquisitionBandwidth < deltaF)
                        nyquistWarning = true;
                }
            }

            if (setupHasChanged)
            {
                m_skipFastFrame = true;
            }

            DSPLErrorCode dsplResult = DSPLErrorCode.DSPLSuccess;
            // Pushes every cached setting to the DSP on every record, not only after Setup.
            SetupDSPL(m_samplingFrequency);

            int acqStart;
            int acqLength;
            int analysisStart;
            int analysisLength;
            int analysisLengthSymbols;
            int referenceSamples;

            // If no analysis window can be placed in the record, result stays NoResults and no
            // status condition below is updated.
            if (GetDataWindows(iqData, m_samplingInterval, numSamples, out acqStart, out acqLength, out analysisStart, out analysisLength, out analysisLengthSymbols, out referenceSamples))
            {
                bool dsplFail = false;
                bool allFragmentsAnalysed = false;
                bool noPulses = false;
                bool noPulsesDetected = false;

                string dsplWarning = null;
                string measLengthWarning = "- insufficient memory";

                bool earlyLimitTermination = false;
                bool firstRecordOfAnalysis = true;

                int currentAcqStart = 0;
                int currentAcqLength = 0;

                int prevBwStart = 0;
                int prevBwLength = 0;

                m_markedGap = false;

                try
                {
                    // May promote the record to a new analysis when its fast frame id changes, and
                    // decides whether the record is skipped.
                    GetRecordStatus(iqData, ref newAcquisition, discontinuity, out m_skipThisRecord);
                    if (newAcquisition)
                    {
                        RestartAnalysis();
                    }
                    if (m_skipThisRecord)
                    {
                        // A skipped record still reports full results when the analysis it belongs
                        // to has already finished.
                        return (m_analysisComplete) ? ProcessDataResult.FullResultsComplete : ProcessDataResult.NoResults;
                    }

                    // Must run after RestartAnalysis, because the offsets it returns are measured
                    // from m_firstTimestamp.
                    NewRecord(iqData, newAcquisition, acqStart, out m_acquisitionStartOffset, out m_acquisitionStartOffsetSamples);

                    m_acqTimeSpan.TimeReference = iqData.Timestamp;
                    m_acqTimeSpan.RecordSetId = iqData.RecordSetID;
                    m_acqTimeSpan.RecordId = iqData.ID;
                    // Example: a trigger at 1 ms with 500 reference samples at a 10 ns interval
                    // gives 1 ms − 5 µs = 995 µs.
                    m_triggerPositionCurrentRecord = (double)iqData.TriggerPosition - (referenceSamples * m_samplingInterval);

                    currentAcqLength = acqLength;
                    int cumulativePulses = m_dsplPulse.CumulativeNumberOfPulses;
                    int maxNumSamples = m_dsplPulse.GetMaxSamples();
                    int analysisWindowStart = analysisStart;
                    int analysisWindowLength = analysisLength;

                    //PULSE_INC pulse max streaming
                    if (analysisLength > maxNumSamples)
                    {
                        analysisWindowLength = maxNumSamples - analysisWindowStart - m_dsplPulse.MinOffset();
                        currentAcqLength = maxNumSamples;
                    }

                    // Also records the analysis's first timestamp on the first call, and returns
                    // -1 once the record is more than one day after it.
                    int fragmentStartIndex = GetNextFragmentIndex(iqData, acqStart, cumulativePulses);

                    while (!m_analysisComplete
                            && !noPulses
                            && (fragmentStartIndex >= 0)
                            )
                    {
                        if (this.Aborting)
                        {
                            m_analysisComplete = true;
                            return ProcessDataResult.NoResults;
                        }
                        // Checked before this gulp is added, so the total can exceed the limit by
                        // one gulp before the loop stops.
                        earlyLimitTermination = ReachedNumberSampleLimit();

                        if (earlyLimitTermination)
                        {
                            noPulses = true;
                            m_analysisComplete = true;
                            break;
                        }

                        // Only the part of the gulp beyond the previous gulp's end is counted.
                        // Example: a first gulp of 0..999 adds 1000; a next gulp starting at 800
                        // with 1000 samples adds 1000 − (1000 − 800) = 800.
                        int numberSamplesToBeAnalysed = prevBwStart + prevBwLength;
                        m_numberSamplesAnalysed += currentAcqLength - (numberSamplesToBeAnalysed - currentAcqStart);
                        prevBwStart = currentAcqStart;
                        prevBwLength = currentAcqLength;

                        GetIQData(iqData, acqStart, currentAcqStart, currentAcqLength);

                        // A short read from the record ends the analysis without results.
                        if (m_iq.Count != currentAcqLength)
                        {
                            m_analysisComplete = true;
                            return ProcessDataResult.NoResults;
                        }

                        m_dsplPulse.SetAnalysisWindow(analysisWindowStart, analysisWindowLength);

                        // The start is given in analysis-wide samples, so the DSP sees positions
                        // continuing across records.
                        dsplResult = m_dsplPulse.AnalyzeIQData(m_iq, currentAcqStart + m_acquisitionStartOffsetSamples);
                        // Advances the gulp counter, but this gulp's results are still published
                        // under fragmentStartIndex, read before the loop step.
                        CurrentFragmentAnalysed();
                        cumulativePulses = m_dsplPulse.CumulativeNumberOfPulses;

                        // When GetNextParameters is not called, these defaults leave the next gulp
                        // equal to the current one.
                        long nextGulpStart = currentAcqStart + m_acquisitionStartOffsetSamples;
                        int nextGulpSamples = currentAcqLength;
                        int nextStart = analysisWindowStart;
                        int nextLength = analysisWindowLength;

                        bool resultFragmentComplete = false;

                        // When the DSP reports no pulses, the analysis ends with this gulp and is
                        // finished below, with the status conditions updated for this record.
                        if (dsplResult == DSPLErrorCode.ErrorPulseAmbiguousPulseTrain)
                        {
                            m_analysisComplete = true;
                            noPulses = true;
                        }

                        // All was OK, so we look for next fragment and since there are
                        // Results, we need to deal with them, or if there is a Complete 
                        // Pulse, move to next step
                        if (dsplResult == DSPLErrorCode.DSPLSuccess)
                        {
                            resultFragmentComplete = true;
                            // The last argument bounds the next gulp to the end of the acquired
                            // data in analysis-wide samples; the next gulp's start comes back in
                            // the same units.
                            var nextGulp = m_dsplPulse.GetNextParameters(out nextGulpStart, out nextGulpSamples, out nextStart, out nextLength, acqLength + m_acquisitionStartOffsetSamples);

                            switch (nextGulp)
                            {
                                // No more to do, we FinishAnalysis and quit
                                case Pls_Demodulation.NextFragmentStatus.MaxPulsesReached:
                                    m_analysisComplete = true;
                                    noPulses = true;
                                    break;
                                // no probem - learn new start (lastIndex)
                                case Pls_Demodulation.NextFragmentStatus.Continue:
                                    // A negative start means the DSP has no further gulp to ask
                                    // for.
                                    if (nextGulpStart < 0)
                                    {
                                        m_analysisComplete = true;
                                        noPulses = true;
                                    }                                
                                    break;

                                // noPulses means no new threshold for Burst exist, end of analysis
                                case Pls_Demodulation.NextFragmentStatus.Error:
                                // These statuses stop the loop for this record but do not complete
                                // the analysis, so the next record can continue it unless a
                                // discontinuity ends it below.
                                case Pls_Demodulation.NextFragmentStatus.InsufficientData:
                                    noPulses = true;
                                    break;
                            }
                        }

                        // At a data discontinuity, a loop that stopped for lack of pulses also
                        // ends the analysis.
                        if (discontinuity)
                        {
                            if (noPulses)
                            {
                                m_analysisComplete = true;
                            }
                        }

                        //FinishFragment visits on pulse boundaries the DSP analysis
                        //is interrupted and the pulses completely and partially analyzed
                        //are output to the plugin.
                        m_referenceSamples = referenceSamples - acqStart;
                        // Results are published only after a successful DSP step; an
                        // early-termination report from it completes the analysis.
                        FinishFragment(resultFragmentComplete, fragmentStartIndex, iqData, currentAcqStart, currentAcqLength
                                        , analysisWindowStart, analysisWindowLength, firstRecordOfAnalysis, m_referenceSamples, ref allFragmentsAnalysed);
                        if (allFragmentsAnalysed)
                        {
                            m_analysisComplete = true;
                        }

                        // Converts the DSP's analysis-wide start back into a position within this
                        // record.
                        currentAcqStart = (int)(nextGulpStart - m_acquisitionStartOffsetSamples);
                        currentAcqLength = nextGulpSamples;
                        analysisWindowStart = nextStart;
                        analysisWindowLength = nextLength;

                        m_lastFragmentNumberAnalysed = fragmentStartIndex;
                        fragmentStartIndex = GetNextFragmentIndex(iqData, acqStart, cumulativePulses);
                        firstRecordOfAnalysis = false;
                    }

                    // Counts every pulse found in the analysis, not only the pulses in this
                    // record.
                    noPulsesDetected = (cumulativePulses == 0);

                    if (fragmentStartIndex < 0)
                    {
                        m_analysisComplete = true;
                    }

                    // Runs once per analysis, on the record in which the analysis completes.
                    if (m_analysisComplete)
                    {
                        FinishAnalysis(false, ref allFragmentsAnalysed);
                    }
                }
                catch (DSPLWrapperException ex)
                {
                    // A DSP failure completes the analysis with its message as the status text,
                    // but FinishAnalysis is not called.
                    dsplFail = true;
                    dsplWarning = ex.Message;
                    m_analysisComplete = true;
                    result = ProcessDataResult.NoResults;
                }
                catch (OutOfMemoryException ex)
                {
                    // Results are released before the exception is rethrown, and the flag keeps
                    // later results from being reported as valid until RestartAnalysis.
                    m_notEnoughMemory = true;
                    m_analysisComplete = true;
                    result = ProcessDataResult.NoResults;
                    ReleaseResultsMemory();
                    throw ex;
                }

                // These run on every analysed record, so each condition is raised or cleared
                // according to this record.
                MeasurementStatusCondition((int)LancerPIErrors.PulseNoPulseFound, noPulsesDetected);
                MeasurementStatusCondition((int)LancerPIErrors.AnalysisFailure, dsplFail, dsplWarning);
                MeasurementStatusCondition((int)LancerPIErrors.EarlyAnalysisTermination, allFragmentsAnalysed, measLengthWarning);
                MeasurementStatusCondition((int)LancerPIErrors.MaxSamplesReached, earlyLimitTermination, c_maxNumberSamplesString);
                MeasurementStatusCondition((int)LancerPIErrors.PulseReachedTimeLimit, m_timeLimit);
                MeasurementStatusCondition((int)LancerPIErrors.PulseAcqBWGTChirpBW, nyquistWarning);

                // Partial means more records are needed to finish the analysis.
                if (!dsplFail && !m_notEnoughMemory)
                    result = m_analysisComplete ? ProcessDataResult.FullResultsComplete : ProcessDataResult.PartialResultsComplete;
            }

            return result;
        }

        //this function updates the sample count for the reference point, it usually runs at
        //the end of the analysis, but may also run before the analysis is complete 
        //if we run out of memory.  The actualization of the sample count is necessary
        //because we want to use reference samples relative to the point in time where
        //the next fragment will be triggered.
        private void CompleteAnalysis(long referenceSamples, ref bool earlyTermination)
        {
            if (m_analysisComplete && !m_analysisCompleted)
            {
                long referenceOffset = referenceSamples - m_firstFragmentOfRecordStart + m_acquisitionStartOffsetSamples;

                m_results.SinglePulseResultsArray.SetReference(referenceOffset);
                try
                {
                    m_dsplPulse.FinishAnalysis(referenceOffset);
                }
                catch (DSPLWrapperException ex)
                {
                    // Only DSPLEarlyTermination is reported back; any other DSP error is absorbed
                    // and the analysis is still marked finished.
                    earlyTermination = (ex.ErrorCode == (int)DSPLErrorCode.DSPLEarlyTermination ? true : false);
                }

                m_analysisCompleted = true;
            }
        }

        /// <summary>
        /// Publishes a gulp's results when the DSP step succeeded; gulp 0 clears the previous
        /// results first.
        /// </summary>
        private void FinishFragment(bool processResults, int fragmentNumber, IRecord iqData, int fragmentStartIndex, int fragmentLength, int windowStart, int windowLength,
            bool firstFragmentOfRecord, int referenceSamples, ref bool earlyTermination)
        {
            earlyTermination = false;

            if (processResults)
            {
                PulseProcessResultsType processModel = (fragmentNumber == 0) ? PulseProcessResultsType.ClearAndAppend : PulseProcessResultsType.AppendOnly;
                // End positions are inclusive: a gulp starting at 200 with 1000 samples ends at
                // 1199.
                ProcessFragmentResults(processModel, fragmentNumber, iqData.RecordSetID, fragmentStartIndex, fragmentStartIndex + fragmentLength - 1, windowStart, windowStart + windowLength - 1,
                     firstFragmentOfRecord, referenceSamples, ref earlyTermination);
            }
        }

        /// <summary>
        /// Clear-only shortcut; the other arguments are not used on that path.
        /// </summary>
        private void ProcessFragmentResults(PulseProcessResultsType processResultsType)
        {
            bool earlyTermination = false;
            ProcessFragmentResults(processResultsType, 0, 0, 0, 0, 0, 0, false, 0, ref earlyTermination);
        }

        private void ProcessFragmentResults(PulseProcessResultsType processResultsType, //must always overwrite, append was causing chirp slope results to get restored after they were set to auto
            int fragmentNumber, int recordsetId, int fragmentStart, int fragmentEnd, int windowStart, int windowEnd,
            bool firstFragmentOfRecord, int referenceSamples, ref bool earlyTermination)
        {
            // Both ClearOnly and ClearAndAppend reset the pulse total; only ClearOnly goes on to
            // invalidate everything and return.
            if (processResultsType != PulseProcessResultsType.AppendOnly)
            {
                using (this.Sys.ISDB.BeginTransaction())
                {
                    m_results.TotalNumOfPulses.ValueDecimal = 0;
                    if (processResultsType == PulseProcessResultsType.ClearOnly)
                    {
                        m_results.TriggerPosition.Invalidate();
                        m_results.AllPulsesTimeWindow.SetValue(0, this.TimeSpan);
                        m_results.SinglePulseResultsArray.InvalidateAll();
                        m_results.TrainResults.InvalidateAll();
                        // A collapsed PulseNumber range leaves the minimum as the only selectable
                        // pulse.
                        m_pulseParameters.PulseNumber.MaximumDecimal = m_pulseParameters.PulseNumber.MinimumDecimal;
                        if (m_parameters.ManualFrequencyOffset.Auto)
                        {
                            // With auto frequency offset the manual value shown is reset to 0.
                            m_parameters.ManualFrequencyOffset.InternalSetValue(0d);
                        }

                        return;
                    }
                }
            }

            if (firstFragmentOfRecord)
            {
                // Positions are record-relative, so this holds the start of the first gulp in the
                // current record.
                m_firstFragmentOfRecordStart = fragmentStart;
            }

            // Called on every gulp, but it acts only once the analysis is marked complete, and
            // only once per analysis.
            CompleteAnalysis(referenceSamples, ref earlyTermination);

            //Lock now, because prevoius earlyTermination code might call DSPL function which are outside a transaction.
            using (Sys.ISDB.BeginTransaction())
            {
                int numNewPulses = m_dsplPulse.NumberOfPulsesInFragment;
                int totalCumulPulses = m_dsplPulse.CumulativeNumberOfPulses;

                FloatArray intensityVector;
                UIntArray rawDataPositionVector;
                // The result array supplies the buffers and the DSP fills them; the positions
                // stored are analysis-wide samples.
                if (m_results.SinglePulseResultsArray.GetIntensityVector(fragmentNumber, out intensityVector, out rawDataPositionVector))
                {
                    m_dsplPulse.GetIntensityVector(intensityVector, rawDataPositionVector);
                    m_results.SinglePulseResultsArray.IntensityVectorComplete(fragmentNumber, fragmentStart + m_acquisitionStartOffsetSamples,
                         fragmentEnd + m_acquisitionStartOffsetSamples, fragmentStart + windowStart + m_acquisitionStartOffsetSamples,
                         fragmentStart + windowEnd + m_acquisitionStartOffsetSamples);
                }

                if (numNewPulses > 0)
                {
                    // Grows the array to the DSP's cumulative count; nothing is added when it is
                    // already large enough.
                    int elementsToAdd = totalCumulPulses - m_results.SinglePulseResultsArray.Count;
                    for (int i = 0; i < elementsToAdd; i++)
                    {
                        this.m_results.SinglePulseResultsArray.AddElement();
                    }

                    this.m_results.SinglePulseResultsArray.SetNumberValidPulses(totalCumulPulses);
                    m_results.NumberNewPulses.Value = numNewPulses;

                    // Only this gulp's pulses are read: with 12 pulses in total and 5 new ones,
                    // indices 7 to 11 are written.
                    int offset = totalCumulPulses - numNewPulses;
                    for (int iSetPulse = offset; iSetPulse < totalCumulPulses; iSetPulse++)
                    {
                        PulseDetails? details = this.m_results.SinglePulseResultsArray.GetDetails(iSetPulse);
                        if (details != null)
                        {
                            PulseDetails tmp = details.Value;
                            PulseScalars scalars = new PulseScalars();
                            // Pulses stored before completion are marked incomplete so that
                            // FinishSinglePulseResults reads them again at the end.
                            tmp.Complete = this.m_analysisComplete;
                            this.m_dsplPulse.GetSinglePulseResults(iSetPulse, fragmentStart + m_acquisitionStartOffsetSamples, ref tmp, ref scalars);

                            tmp.RecordsetId = recordsetId;

                            bool acquisitionGap = false;
                            // In every record after the first, the first new pulse found is
                            // flagged as following an acquisition gap, once per record.
                            if (!m_markedGap && (m_recordNumThisAnalysis != 1 && iSetPulse == offset))
                                acquisitionGap = true;
                            tmp.AcquisitionGap = acquisitionGap;
                            if (acquisitionGap)
                                m_markedGap = true;
                            tmp.AcquisitionGapValid = PulseValueStatus.Valid;

                            this.m_results.SinglePulseResultsArray.SetDetails(iSetPulse, tmp, fragmentNumber, m_samplingInterval, fragmentStart + m_acquisitionStartOffsetSamples,
                                m_analysisComplete);
                            this.m_results.SinglePulseResultsArray.SetScalars(iSetPulse, scalars, this.TimeSpan, m_analysisComplete);

                            GetPhaseFreqVector(PulseVectors.PhaseDeviation, iSetPulse);
                            GetPhaseFreqVector(PulseVectors.FreqDeviation, iSetPulse);
                            GetPhaseFreqVector(PulseVectors.FreqError, iSetPulse);
                            GetPhaseFreqVector(PulseVectors.PhaseError, iSetPulse);
                            GetPhaseFreqVector(PulseVectors.ImpulseResponse, iSetPulse);
                        }
                    }
                }

                //Update the estimated chirp length only if there is a valid pulse, after getting the pulse details
                //If we are running in chirp with auto frequency offset, any result shown from Pulse muste be from the zero-based pulse number
                //use the slope from that specific well.
                PulseDetails? pulseDetails = this.m_results.SinglePulseResultsArray.GetDetails(m_zeroBasedPulseNumber);
                // Only a pulse whose impulse response is valid updates the estimated chirp length.
                if (pulseDetails != null && pulseDetails.Value.ImpulseResponseValid == PulseValueStatus.Valid)
                    m_parameters.EstimatedChirpLength.Value = pulseDetails.Value.EstimatedChirpLength;

                m_results.TotalNumOfPulses.ValueDecimal = totalCumulPulses;
                // record the time window
                AcquisitionTimeSpan newTimeWindow = AcquisitionTimeSpan.InvalidTimeSpan;
                // Only the first record's pulses form the time window, from the before-rise point
                // of pulse 0 to the after-fall point of the last pulse; later records and invalid
                // margins leave it invalid.
                if (totalCumulPulses >= 1)
                {
                    //Measurement span is only the pulse numbers found in the first fragment. Show the span
                    //from the first pulse to the end of the last pulse found in the first fragment.
                    if (m_recordNumThisAnalysis == 1)
                    {
                        PulseDetails? firstPulseDetails = this.m_results.SinglePulseResultsArray.GetDetails(0);
                        PulseDetails? lastPulseDetails = this.m_results.SinglePulseResultsArray.GetDetails(totalCumulPulses - 1);
                        if (firstPulseDetails != null && lastPulseDetails != null &&
                            firstPulseDetails.Value.RiseFallAndMarginValid == PulseValueStatus.Valid && lastPulseDetails.Value.RiseFallAndMarginValid == PulseValueStatus.Valid)
                        {
                            newTimeWindow = this.TimeSpan;
                            newTimeWindow.Start = firstPulseDetails.Value.BeforeRise;
                            newTimeWindow.Length = lastPulseDetails.Value.AfterFall - firstPulseDetails.Value.BeforeRise;
                        }
                    }
                }
                else
                {
                    // With no pulses, the pulse number range collapses to its minimum.
                    m_pulseParameters.PulseNumber.MaximumDecimal = m_pulseParameters.PulseNumber.MinimumDecimal;
                }

                m_results.AllPulsesTimeWindow.SetValue(0, newTimeWindow);
            }
        }

        /// <summary>
        /// Publishes the trigger position, train results and final pulse results, then sets
        /// PulseNumber's range from the pulse count; it always returns true. CompleteAnalysis runs
        /// first so that the DSP has its reference before results are read.
        /// </summary>
        private bool FinishAnalysis(bool allFragments, ref bool earlyTermination)
        {
            CompleteAnalysis(m_referenceSamples, ref earlyTermination);

            //The trigger position should only update when the analysis is complete.
            //This preserves it for Spectrogram display.
            m_triggerPosition = m_triggerPositionCurrentRecord;
            m_results.TriggerPosition.SetValue(m_triggerPositionCurrentRecord, this.TimeSpan);

            //Lock whole section at once.
            using (Sys.ISDB.BeginTransaction())
            {
                m_dsplPulse.SetTrainPulseResults(m_results.TrainResults, this.TimeSpan);
                // With auto frequency offset, the measured frequency error is published as the
                // offset, or 0 when the train result is invalid.
                if (m_parameters.ManualFrequencyOffset.Auto)
                {
                    double centerFrequencyOffset = 0;
                    if (m_results.TrainResults.FrequencyError.Status != ResultStatus.Invalid)
                    {
                        centerFrequencyOffset = m_results.TrainResults.FrequencyError.Value;
                    }
                    m_parameters.FrequencyError.InternalSetValue(centerFrequencyOffset);
                }

                // An estimated slope is published only for linear chirps and only when the result
                // is valid and complete; otherwise the previous value stays.
                if (m_parameters.SignalType.Value == PulseSignalType.LinearChirp)
                {
                    double estChirpSlope = 0.0;
                    if (m_results.TrainResults.EstimatedChirpSlope.Status == ResultStatus.ValidComplete)
                    {
                        estChirpSlope = m_results.TrainResults.EstimatedChirpSlope.Value;
                        m_parameters.EstimatedChirpSlope.Value = estChirpSlope;
                    }
                }
            }

            int numPulses = m_dsplPulse.CumulativeNumberOfPulses;

            // Ensures the count covers pulses added after the last fragment update.
            m_results.SinglePulseResultsArray.SetNumberValidPulses(numPulses);

            //Complete the single pulse results array when the analysis is finished, but
            // only if at least one fragment has been processed.
            if (allFragments || m_lastFragmentNumberAnalysed > 0)
            {
                //Set the pulses one batch at a time to reduce loading on the application
                // Note this is a workaround to avoid a client stall associated with a large number of changed events sent too quickly
                const int indexesPerEnvelope = 200;
                // Example: 450 pulses are completed as 0–199, 200–399 and 400–449, each batch in
                // its own transaction, with the thread yielding between batches.
                for (int startIndex = 0; startIndex < numPulses; startIndex += indexesPerEnvelope)
                {
                    if (startIndex != 0)
                    {
                        System.Threading.Thread.Sleep(0);
                    }
                    int endIndex = Math.Min(startIndex + indexesPerEnvelope - 1, numPulses - 1);
                    using (this.Sys.ISDB.BeginTransaction())
                    {
                        FinishSinglePulseResults(startIndex, endIndex);
                    }
                }
            }

            if (numPulses >= 1)
            {
                // Example: 450 pulses with a minimum of 1 give a maximum of 450.
                m_pulseParameters.PulseNumber.MaximumDecimal = (numPulses - 1) + m_pulseParameters.PulseNumber.MinimumDecimal;
            }
            else
            {
                // No pulses at all: every result is invalidated.
                ProcessFragmentResults(PulseProcessResultsType.ClearOnly);
            }


            m_results.AnalysisComplete.Value = true;
            return true;
        }

        /// <summary>
        /// This method also checks for the results in this range that are not fully completed and fully complete them
        /// 
        /// The check for not completed all takes place for result set in memory.
        /// 
        /// This is not supposed to be a performance critical function
        /// </summary>
        /// <param name="startPulseNumber">the number of the first pulse to be completed (0 based)</param>
        /// <param name="lastPulseNumber">the number of the last pulse to be completed (0 based)</param>
        private void FinishSinglePulseResults(int startPulseNumber, int lastPulseNumber)
        {
            long fragmentStart = 0;
            int fragmentNumber = 0;
            for (int iSinglePulseResult = startPulseNumber; iSinglePulseResult <= lastPulseNumber; iSinglePulseResult++)
            {
                PulseDetails? nullablePulseDetails = this.m_results.SinglePulseResultsArray.GetDetails(iSinglePulseResult);
                // A default struct is used when no details exist, so the DSP fills every field.
                PulseDetails pulseDetails = new PulseDetails();
                if (nullablePulseDetails != null)
                {
                    pulseDetails = nullablePulseDetails.Value;
                }
                if (nullablePulseDetails == null || !pulseDetails.Complete)
                {
                    // the results with this index are
                    // not yet complete, complete them!
                    PulseScalars scalars = new PulseScalars();
                    this.m_results.SinglePulseResultsArray.GetFragmentInfo(iSinglePulseResult, out fragmentStart, out fragmentNumber);
                    this.m_dsplPulse.GetSinglePulseResults(iSinglePulseResult, fragmentStart, ref pulseDetails, ref scalars);
                    this.m_results.SinglePulseResultsArray.SetDetails(iSinglePulseResult, pulseDetails, fragmentNumber, this.m_samplingInterval, fragmentStart, true);
                    this.m_results.SinglePulseResultsArray.SetScalars(iSinglePulseResult, scalars, this.TimeSpan, true);

                    GetPhaseFreqVector(PulseVectors.PhaseDeviation, iSinglePulseResult);
                    GetPhaseFreqVector(PulseVectors.FreqDeviation, iSinglePulseResult);
                    GetPhaseFreqVector(PulseVectors.FreqError, iSinglePulseResult);
                    GetPhaseFreqVector(PulseVectors.PhaseError, iSinglePulseResult);
                    GetPhaseFreqVector(PulseVectors.ImpulseResponse, iSinglePulseResult);
                }
            }
        }

        /// <summary>
        /// Does nothing when there are no RF source settings. The span requested from the source
        /// depends on the filter: the real-time maximum, the Gaussian filter's recommended
        /// bandwidth, or the MeasurementBW cell. The sampling frequency for that span sets the
        /// analysis length before the span, centre frequency and single-acquisition mode are
        /// written.
        /// </summary>
        private void SetupSource()
        {
            IRFInputSourceSettings source = this.GetRFSettings();
            if (source != null)
            {
                double centerFreq = m_lancerAnalysisParams.MeasurementFrequency.Value;
                m_requestedSpan = 110e6;
                double maxBW;
                double minBW;
                source.Span.GetRange(out minBW, out maxBW);
                // The recommended Gaussian filter bandwidth at the widest span becomes the Maximum
                // of the filter bandwidth cell.
                double recFilterMaxBW = m_dsplPulse.GetRecommendedFilterBW(PulseFilterType.PULSE_GAUSSIAN, (float)maxBW);
                double dummy;
                double samplingFrequency;
                double bwFactor;
                double centerFreqDummy;

                source.GetSampleFreqAndSpanLimit(maxBW, centerFreq, out samplingFrequency, out bwFactor, out centerFreqDummy);
                
                if (m_pulseParameters.MeasurementFilter.Value == PulseMeasurementFilter.NoFilterMaxBW)
                {
                    // The span used is written back to MeasurementBW so the cell shows it.
                    m_requestedSpan = source.MaximumRealtimeSpan;
                    source.GetSampleFreqAndSpanLimit(m_requestedSpan, centerFreq, out dummy, out bwFactor, out centerFreqDummy);                    
                    samplingFrequency = dummy;

                    using (base.Sys.ISDB.BeginTransaction())
                        m_parameters.MeasurementBW.InternalSetValue(m_requestedSpan);
                }
                else if (m_pulseParameters.MeasurementFilter.Value == PulseMeasurementFilter.Gaussian)
                {
                    // The span is widened to what the DSP recommends for the chosen Gaussian
                    // filter bandwidth.
                    m_requestedSpan = m_dsplPulse.GetRecommendedBW(PulseFilterType.PULSE_GAUSSIAN, (float)m_pulseParameters.MeasurementFilterBW.Value); 
                    source.GetSampleFreqAndSpanLimit(m_requestedSpan, centerFreq, out samplingFrequency, out bwFactor, out centerFreqDummy);
                }
                else
                {
                    m_requestedSpan = m_pulseParameters.MeasurementBW.Value;
                    source.GetSampleFreqAndSpanLimit(m_requestedSpan, centerFreq, out samplingFrequency, out bwFactor, out centerFreqDummy);
                }

                using (base.Sys.ISDB.BeginTransaction())
                {
                    m_pulseParameters.MeasurementFilterBW.Maximum = recFilterMaxBW;
                    m_pulseParameters.MeasurementBW.Maximum = maxBW;
                }

                // Uses the sampling frequency of the span chosen in the branch above.
                SetAnalysisLengthFromSamplingInterval(1.0/samplingFrequency);
                source.Span.Value = m_requestedSpan;
                source.CenterFrequency.Value = centerFreq;
                source.MultipleAcquisitions.Value = false;
            }
        }

        /// <summary>
        /// Called for every record so the DSP always uses the settings from the last Setup. Percent
        /// values are passed as fractions: a RefLevel of 50 becomes 0.5f. The final flag of each
        /// timing call is true for the Absolute method.
        /// </summary>
        private void SetupDSPL(double samplingFrequency)
        {
            m_dsplPulse.SetSamplingRate(samplingFrequency);
            m_dsplPulse.SetDetectionThresholdIndBc(m_powerThreshold);
            m_dsplPulse.SetMaxDipTimeInSec(m_timeThreshold);
            m_dsplPulse.SetMeasurementFilter(m_measurementFilterType, m_measurementFilterBW);
            m_dsplPulse.SetManualFrequencyErrorMode(!m_frequencyOffsetAuto);
            m_dsplPulse.SetManualFrequencyError(m_manualFrequencyOffset);
            m_dsplPulse.SetCarrierType(m_carrierType);
            m_dsplPulse.Set50percentUnit(m_intensityMode);
            m_dsplPulse.SetHighLevelRatio(m_riseFallHigh);
            m_dsplPulse.SetLowLevelRatio(m_riseFallLow);
            m_dsplPulse.SetMaxReferenceMode(m_pointLocationMethod);
            //PULSE_INC pulse max streaming
            m_dsplPulse.SetMaxNofPulses(m_maxNumberOfPulses);
            m_dsplPulse.SetPPPTimeOffset(m_phaseMeasurementLocation);
            m_dsplPulse.SetChirpSlope(!m_chirpSlopeAuto, m_chirpSlope);
            m_dsplPulse.SetIPRAmpCorrection(m_enableIPRAmpCorrection);
            m_dsplPulse.SetIPRKeepOutTime(m_iprKeepOutTime);

            MeasTimeInfo freqDomainMeasTimeInfo = m_measTimeInfo[PulseMeasurementTimeType.FreqDomainLinearity];
            m_dsplPulse.SetPhaseFreqTimings(
                (float)(freqDomainMeasTimeInfo.RefLevel / 100m),
                (float)freqDomainMeasTimeInfo.StartOffset,
                (float)freqDomainMeasTimeInfo.AbsoluteLength,
                (float)(freqDomainMeasTimeInfo.RelativeLength / 100m),
                (freqDomainMeasTimeInfo.MeasTimeMethodType == PulseMeasurementTimeMethodType.Absolute) ? true : false);

            MeasTimeInfo overshootMeasTimeInfo = m_measTimeInfo[PulseMeasurementTimeType.Overshoot];
            m_dsplPulse.SetOvershootTimings(
                (float)(overshootMeasTimeInfo.RefLevel / 100m),
                (float)overshootMeasTimeInfo.StartOffset,
                (float)overshootMeasTimeInfo.AbsoluteLength,
                (float)(overshootMeasTimeInfo.RelativeLength / 100m),
                (overshootMeasTimeInfo.MeasTimeMethodType == PulseMeasurementTimeMethodType.Absolute) ? true : false);

            MeasTimeInfo rippleMeasTimeInfo = m_measTimeInfo[PulseMeasurementTimeType.Ripple];
            // Only the relative length applies to ripple.
            m_dsplPulse.SetRippleMeasurePortion((float)(rippleMeasTimeInfo.RelativeLength / 100m));

            MeasTimeInfo impulseResponseMeasTimeInfo = m_measTimeInfo[PulseMeasurementTimeType.ImpulseResponse];
            m_dsplPulse.SetImpulseResponseTimings(
                (float)(impulseResponseMeasTimeInfo.RefLevel / 100m),
                (float)impulseResponseMeasTimeInfo.StartOffset,
                (float)impulseResponseMeasTimeInfo.AbsoluteLength,
                (float)(impulseResponseMeasTimeInfo.RelativeLength / 100m),
                (impulseResponseMeasTimeInfo.MeasTimeMethodType == PulseMeasurementTimeMethodType.Absolute) ? true : false);
        }

        /// <summary>
        /// Places the acquisition and analysis windows in the record within the DSP's minimum
        /// offset and minimum window length. On success it sets the time span start and length, for
        /// example 5120 samples at 10 ns giving 51.2 µs, and the start reference in seconds.
        /// </summary>
        private bool GetDataWindows(IRecord record, double samplingInterval, int numSamplesAvailable,
                                        out int acqStartSamples, out int acqLengthSamples,
                                        out int analysisStartSamples, out int analysisLengthSamples,
                                        out int analysisLengthSymbols, out int startReference)
        {
            bool status = false;

            int minOffset = m_dsplPulse.MinOffset();
            int minAnalysisWindowLength = m_dsplPulse.GetMinAnalysisWindowLength();
            bool triggerNotYetOccurred;
            double timestamp;



            status = this.GetAnalysisWindow(record, samplingInterval, numSamplesAvailable,
                                minOffset, minAnalysisWindowLength, -1,
                                out acqStartSamples, out acqLengthSamples,
                                out analysisStartSamples, out analysisLengthSamples, out startReference,
                                out analysisLengthSymbols, out triggerNotYetOccurred,
                                out timestamp, 0.0);

            if (status)
            {
                m_acqTimeSpan.Start = timestamp;
                m_acqTimeSpan.Length = analysisLengthSamples * samplingInterval;
                m_startReference = startReference * samplingInterval;
            }

            // Raised or cleared on every call according to whether the trigger has occurred yet,
            // even when no window was found.
            this.MeasurementStatusCondition(107, triggerNotYetOccurred);

            return (status);
        }

        /// <summary>
        /// Example: at a 10 ns interval the analysis length becomes 5120 × 10 ns = 51.2 µs, with a
        /// minimum offset of MinOffset × 10 ns.
        /// </summary>
        private void SetAnalysisLengthFromSamplingInterval(double samplingInterval)
        {
            int maxNumSamples = 5120;
            int minOffset = m_dsplPulse.MinOffset();
            this.SetAnalysisLength(maxNumSamples * samplingInterval, minOffset * samplingInterval);
        }

        private void GetIQData(IIQData iqData,
            int acqStart, int newFragIndex, int newFragLength)
        {
            // newFragIndex is relative to acqStart, so the record is read from their sum; m_iq is
            // overwritten.
            iqData.GetData(acqStart + newFragIndex, newFragLength, m_iq);
        }

        private void CheckAnalysisLength(int len)
        {
            // Over one million, the result cells are cleared and a garbage collection is forced.
            if (len > (1E6))
            {
                m_results.Clear();
                GC.Collect(); 
            }
        }

        /// <summary>
        /// Returns the gulp counter, or -1 after the time limit. m_timeLimit is recomputed on every
        /// call, but the -1 stays until RestartAnalysis.
        /// </summary>
        private int GetNextFragmentIndex(IRecord record, int firstFragmentStart, int totalCumulativePulses)
        {
            //save the first Timestamp and fragment start

            if (m_firstTimestamp == TimeStamp.Invalid)
            {
                this.SetFirstTimestamp(record.Timestamp, firstFragmentStart);
            }

            m_timeLimit = false;
            if (m_firstTimestamp != TimeStamp.Invalid)
            {
                //Check to see if this record is more than one day later than the first record
                //of the current analysis
                if (TimeStamp.Difference(record.Timestamp, m_firstTimestamp) > 86400m)
                {
                    m_timeLimit = true;
                    m_nextFragmentIndex = -1;
                }
            }

            return m_nextFragmentIndex;
        }

        private void GetRecordStatus(IRecord record, ref bool firstRecordOfAnalysis, bool lastRecordOfAnalysis, out bool skipThisRecord)
        {
            // A new analysis forgets the previous fast frame and the skip flag.
            if (firstRecordOfAnalysis)
            {
                //Reset the fast frame properties for a new analysis
                m_lastFastFrameId = -1;
                m_skipFastFrame = false;
            }

            //If this is MultiRecord analysis, skip beginning records of a new FF that don't match analysis size
            bool isNewFastFrame = (record.FastFrameID >= 0) ? record.FastFrameID != m_lastFastFrameId : true;

            //This is new analysis in multirecord mode with matching Parameters.
            //We don't want to confuse an existing plugin (like spectrogram).
            if (isNewFastFrame && !firstRecordOfAnalysis)
            {
                // A new fast frame starts a new analysis through the ref parameter, and the caller
                // then runs RestartAnalysis.
                firstRecordOfAnalysis = true;
                m_skipFastFrame = false;
            }

            // Records are skipped after a parameter or sampling-rate change, or after completion,
            // while the same fast frame continues.
            if (m_skipFastFrame
                || (m_analysisComplete && !isNewFastFrame && !firstRecordOfAnalysis)
                )
            {
                skipThisRecord = true;
            }
            else
            {
                skipThisRecord = false;
            }

            m_lastFastFrameId = record.FastFrameID;
        }

        /// <summary>
        /// This function sets the start time of the first fragment of the current analysis...
        /// </summary>
        private void SetFirstTimestamp(TimeStamp ts, int firstFragmentStart)
        {
            // Example: a first gulp at sample 1000 with a 10 ns interval places the first
            // timestamp 10 µs after the record timestamp.
            m_firstTimestamp = new TimeStamp(ts, (decimal)firstFragmentStart * (decimal)m_samplingInterval);
        }

        private void CurrentFragmentAnalysed()
        {
            m_nextFragmentIndex++;
        }

        /// <summary>
        /// Resets the per-analysis state. If the result array exceeds 100 MB by its own estimate,
        /// its memory is released before the new analysis fills it.
        /// </summary>
        private void RestartAnalysis()
        {
            m_firstTimestamp = TimeStamp.Invalid;
            m_nextFragmentIndex = 0;
            m_analysisComplete = false;
            m_analysisCompleted = false;
            m_numberSamplesAnalysed = 0;
            m_lastFragmentNumberAnalysed = 0;
            m_notEnoughMemory = false;
            m_stopBeforeAnalysisComplete = false;

            long memoryUsage = m_results.SinglePulseResultsArray.GetMemoryUsage(100000);
            if (memoryUsage > (100 * 1000 * 1000)) // 100MB
            {
                ReleaseResultsMemory();
            }
        }

        /// <summary>
        /// The first record starts the result array afresh. Later records get their first gulp's
        /// offset from the analysis start, for example 2 ms at 100 MHz, which gives 200000 samples.
        /// </summary>
        private void NewRecord(IRecord record, bool first, int firstFragmentStart, out double acqStartOffset, out long acqStartOffsetSamples)
        {
            acqStartOffset = 0.0;
            acqStartOffsetSamples = 0;
            if (first)
            {
                m_recordNumThisAnalysis = 1;
                m_results.SinglePulseResultsArray.InitializeNewAnalysis();
            }
            else
            {
                m_recordNumThisAnalysis += 1;
                TimeStamp acqTimeStart = new TimeStamp(record.Timestamp, RSAMath.SafeConvert(firstFragmentStart * m_samplingInterval));// firstFragmentStart samples
                acqStartOffset = (double)TimeStamp.Difference(acqTimeStart, m_firstTimestamp);
                acqStartOffsetSamples = RSAMath.RoundLong(acqStartOffset * m_samplingFrequency);
            }

            // The DSP is told about each record and whether it starts a new acquisition.
            m_dsplPulse.NewAcquisition(record.Timestamp, first);
        }

        /// <summary>
        /// True when any compared setting differs; floats and decimals are compared exactly, so any
        /// change in value counts.
        /// </summary>
        bool AnalysisParameterChanged(float powerThreshold, float timeThreshold, PulseMeasurementFilter measurementFilter, float measurementFilterBW, bool frequencyOffsetAuto, float manualFrequencyOffset,
                float phaseMeasurementLocation, PulseFilterType measurementFilterType, PulseCarrierType carrierType, PulseIntensityMode intensityMode, float riseFallHigh, float riseFallLow,
                PulseReferenceMode pointLocationMethod, float chirpSlope, bool chirpSlopeAuto, bool enableIPRAmpCorrection, float iprKeepOutTime,
                PulseMeasurementTimeType measTimeType,
                MeasTimeInfo freqDomainMeasTimeInfo,
                MeasTimeInfo rippleMeasTimeInfo,
                MeasTimeInfo overshootMeasTimeInfo,
                MeasTimeInfo impulseResponseMeasTimeInfo)
        {
            return
                (powerThreshold != m_powerThreshold ||
                    timeThreshold != m_timeThreshold ||
                    measurementFilter != m_measurementFilter ||
                    measurementFilterBW != m_measurementFilterBW ||
                    frequencyOffsetAuto != m_frequencyOffsetAuto ||
                    manualFrequencyOffset != m_manualFrequencyOffset ||
                    phaseMeasurementLocation != m_phaseMeasurementLocation ||
                    measurementFilterType != m_measurementFilterType ||
                    carrierType != m_carrierType ||
                    intensityMode != m_intensityMode ||
                    riseFallHigh != m_riseFallHigh ||
                    riseFallLow != m_riseFallLow ||
                    pointLocationMethod != m_pointLocationMethod ||
                    chirpSlope != m_chirpSlope ||
                    chirpSlopeAuto != m_chirpSlopeAuto ||
                    enableIPRAmpCorrection != m_enableIPRAmpCorrection ||
                    iprKeepOutTime != m_iprKeepOutTime ||
                    measTimeType != m_measTimeType ||
                    freqDomainMeasTimeInfo.IsEqual(m_measTimeInfo[PulseMeasurementTimeType.FreqDomainLinearity]) == false ||
                    rippleMeasTimeInfo.IsEqual(m_measTimeInfo[PulseMeasurementTimeType.Ripple]) == false ||
                    overshootMeasTimeInfo.IsEqual(m_measTimeInfo[PulseMeasurementTimeType.Overshoot]) == false ||
                    impulseResponseMeasTimeInfo.IsEqual(m_measTimeInfo[PulseMeasurementTimeType.ImpulseResponse]) == false);
        }

        /// <summary>
        /// The result array supplies the buffer for the given vector and the DSP writes that
        /// pulse's data into it.
        /// </summary>
        private void GetPhaseFreqVector(PulseVectors which, int pulseNumber)
        {
            FloatArray vector;
            m_results.SinglePulseResultsArray.GetVector(which, pulseNumber, out vector);
            m_dsplPulse.GetVector(which, pulseNumber, vector);
        }

        private bool ReachedNumberSampleLimit()
        {
            // Strictly greater: exactly 20,000,000 samples does not stop the analysis.
            if (m_numberSamplesAnalysed > c_maxNumberSamples)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Drops all result data and forces a collection; used after running out of memory and
        /// before an analysis whose results would exceed 100 MB.
        /// </summary>
        private void ReleaseResultsMemory()
        {
            m_results.Clear();
            GC.Collect();
        }

        /// <summary>
        /// Raises BWLimitedByAcqBW when the measurement bandwidth exceeds the acquisition
        /// bandwidth. The text is the two display parts of the acquisition bandwidth followed by
        /// the Hz unit; otherwise the condition is cleared with empty text.
        /// </summary>
        private void AddBwRestrictedStatusMessage(double acqBW, double measurementBw)
        {
            bool statusGood = true;
            string txt = string.Empty;
            if (measurementBw > acqBW)//if required measurement bandwidth is larger then our maximal acq bandwidth
            {
                statusGood = false;
                string[] strings = this.SystemParameters.MeasurementBandwidth.ToStrings(acqBW);

                //here we have ready to display strings for the measurement bandwidth description.
                txt = strings[0];
                txt += strings[1];
                txt += UnitsType.Hz.ToString();
            }
            MeasurementStatusCondition((int)LancerPIErrors.BWLimitedByAcqBW, !statusGood, txt); /*IQ_BW_RESTRICTED*/
        }
    }

}
