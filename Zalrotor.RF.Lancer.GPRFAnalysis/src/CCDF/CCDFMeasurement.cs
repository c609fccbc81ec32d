/*
 * Runs a CCDF (complementary cumulative distribution) power measurement on acquired IQ records.
 * Setup snapshots the measurement parameters and configures the RF source and the DSP analyzer.
 * InternalProcessRecord then cuts each record into an analysis block, feeds it to the DSP
 * accumulator, and adds its size to running sample and time totals. StopCCDFAccumulation uses
 * those totals to decide whether the block finished the measurement, and ProcessResults publishes
 * the curves and scalars either way. m_notifyHelper must exist before CreateCells runs, and the
 * accumulation totals are shared by every step until ResetCCDFAccumulation clears them.
 */
using System;
using System.Diagnostics;
using System.Drawing;

using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// Holds per-measurement DSP state across records, so a maintainer must keep the totals, the
    /// block size and m_acqTimeSpan consistent between calls.
    /// </summary>
    internal class CCDFMeasurement : MeasurementBase, ICCDFMeasurement
    {
        /// <summary>
        /// Sentinel the DSP returns for a scalar it could not compute; ProcessResults leaves such
        /// values as ScalarResult.InvalidValue rather than publishing -999.
        /// </summary>
        private const float InvalidValueFromDsp = -999f;

        private static string s_measurementId = "ccdf";
        private static MeasurementViewInformation s_info;
        private static Type[] s_supportSources =
            new Type[] { typeof(IRFInputSourceSettings)};

        private IsdbNotifyHelper m_notifyHelper;
        private CCDFAnalyzerDSP m_dsplCCDF;
        private IQArray m_iq = new IQArray();

        private ExplicitXWaveform m_waveform;
        private ExplicitXWaveform m_waveformGaussian;
        private ILancerAnalysisParameters m_lancerAnalysisParams;

        /// <summary>
        /// Nonzero so that 1.0 / m_samplingFrequency is defined before the first record overwrites
        /// it.
        /// </summary>
        private double m_samplingFrequency = (1 * 1.0e6); // initialize to some valid number
        private double m_actualAcqSpan;

        private int m_filterChargeTime;
        private double m_startReference;
        private AcquisitionTimeSpan m_acqTimeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
        /// <summary>
        /// Samples fed to the DSP since the last reset; StopCCDFAccumulation adds each block and
        /// ResetCCDFAccumulation zeroes it.
        /// </summary>
        private double m_totalCCDFAccumulatedSamples;
        /// <summary>
        /// Seconds of IQ fed since the last reset: the sum of block sizes divided by the sampling
        /// frequency.
        /// </summary>
        private double m_totalCCDFAccumulatedTime;
        private double m_userReqMeasTime;

        /// <summary>
        /// Analysis length chosen by SetAnalysisLengthFromSamplingInterval: 1 ms for Single and
        /// Continuous, 20 ms for TotalTime.
        /// </summary>
        private double m_sentToAnLength;
        private double m_anLengthForTotalTime;
        private double m_anLengthForSingleAndCont;
        private int m_minimumAnalysisSample;
        /// <summary>
        /// Samples sent to the DSP for the current record, set by GetIQLengthForDSPLToAnalyze and
        /// added to the totals by StopCCDFAccumulation.
        /// </summary>
        private double m_IQSizeToBeAccumulatedByDSPL;

        /// <summary>
        /// Set by SetupSource when the DSP reports the acquisition bandwidth as insufficient; while
        /// true, every record returns NoResults.
        /// </summary>
        private bool m_setupFailure;
        private double m_span;
        private MeasurementTimeMethodType m_measurementMethod;
        private double m_cf;
        private IRSASystem m_system;
        private CCDFCells m_cells;

        public CCDFMeasurement(IRSASystem system) :
        base(system)
        {
            m_system = system;
            // Defaults apply until Setup and ResetCCDFAccumulation read MeasTime from the
            // parameter cells.
            m_userReqMeasTime = 0.001;
            m_filterChargeTime = 0;
            m_totalCCDFAccumulatedSamples = 0.0;
            m_totalCCDFAccumulatedTime = 0.0;
            m_anLengthForSingleAndCont = 0.001;
            m_anLengthForTotalTime = 0.02;
            // Minimum analysis window in samples, passed to GetAnalysisWindow.
            m_minimumAnalysisSample = 20;

            m_waveform = new ExplicitXWaveform(0, false);
            m_waveform.XUnitsInternal = UnitsType.s;
            m_waveform.YUnitsInternal = UnitsType.Percent;

            m_waveformGaussian = new ExplicitXWaveform(0, false);
            m_waveformGaussian.XUnitsInternal = UnitsType.s;
            m_waveformGaussian.YUnitsInternal = UnitsType.Percent;
        }

        static CCDFMeasurement()
        {
            Icon icon = GetIcon(typeof(CCDFView), "Zalrotor.RF.Lancer.GPRFAnalysis.Measurements.CCDF.HI.ccdf.ico");
            s_info = new MeasurementViewInformation(s_measurementId, 0, "CCDF", icon, false);
        }

        internal static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        internal static string MeasId
        {
            get { return s_measurementId; }
        }

        public override void Initialize(IAnalysis analysis)
        {
            InitializeMeasurementStatus();

            // The DSP and notify helper are created before base.Initialize; CreateCells
            // dereferences m_notifyHelper, so it must not run before this.
            MakeDisposable(m_dsplCCDF = new CCDFAnalyzerDSP());
            MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());

            base.Initialize(analysis);
            // The `as` cast yields null if the system parameters are another type, and
            // GetIQLengthForDSPLToAnalyze dereferences this field without a check.
            m_lancerAnalysisParams = analysis.SystemParameters as ILancerAnalysisParameters;
        }


        public override void ResetTraces()
        {
            base.ResetTraces();

            Results.Trace1.Invalidate();
            Results.Trace2.Invalidate();
            Results.Trace3.Invalidate();

            // Passing true restarts accumulation without calling ClearResults.
            ResetCCDFAccumulation(true);
        }

        public override void Setup()
        {
            base.Setup();

            // Reads all four parameters inside one transaction, so the cached fields come from one
            // consistent snapshot.
            using (Sys.ISDB.BeginTransaction())
            {
                m_measurementMethod = Parameters.MeasTimeMethodType.Value;
                m_span = Parameters.MeasurementBandwidth.Value;
                m_cf = SystemParameters.MeasurementFrequency.Value;
                m_userReqMeasTime = Parameters.MeasTime.Value;
            }

            // Must follow the reads above, because SetupSource uses m_span, m_cf and
            // m_measurementMethod.
            SetupSource();
        }

        public override void AddSource(IAcquisitionSourceInternal source,
                                       ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);

            // The following call updates the source internal values so that they
            // reflect the user requested values (Lancer Knob Model).
            IRFInputSourceSettings settings = GetRFSettings();
        }

        protected override void CreateCells(InstrumentStateDatabase db,
                                            CompositeCell collection)
        {
            m_cells = new CCDFCells(m_system, db, Analysis, this.Type.MeasurementIdentifier);
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);

            // A change of the ResetAccumulating cell calls ResetAccumulatingChanged, which
            // restarts accumulation and clears the results.
            m_notifyHelper.Add(m_cells.ParameterCells.ResetAccumulating, ResetAccumulatingChanged, false);
            m_notifyHelper.Initialize();
        }

        public override IMeasurementViewInformation Type
        {
            get { return Information; }
        }

        public override Type[] SupportedSourcesSettings
        {
            get { return s_supportSources; }
        }

        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get { return AvailableMarkerCapabilities.None; }
        }

        public ICCDFParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        protected override ParameterCellsBase ParameterCells
        {
            get { return m_cells.ParameterCells; }
        }

        public ICCDFResults Results
        {
            get { return m_cells.ResultCells; }
        }

        private void InitializeMeasurementStatus()
        {
            // This measurement registers no status conditions of its own; the ones raised later
            // are shared StatusConditionMessages.
            InitializeMeasurementStatusConditions(new StatusConditionInformation[0]);
        }

        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex,
            IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot,
            bool recordSet, out bool lastInRecordSet)
        {
            // Every early exit returns NoResults and leaves lastInRecordSet false.
            ProcessDataResult rval = ProcessDataResult.NoResults;
            lastInRecordSet = false;

            IIQData iqData = base.GetIQDataFromRecordset(recordSets, recordInfo, recordSet, m_span);
            if (iqData == null)
            {
                return rval;
            }
            if (m_setupFailure)
            {
                return rval;
            }

            IRFInputDataSettings settings = iqData.GetDataSettingsObject() as IRFInputDataSettings;
            if (settings == null)
            {
                return rval;
            }

            int acqSamples = (int)settings.AcquisitionSamples;
            m_samplingFrequency = settings.SamplingFrequency;

            // A zero rate would make the sampling interval 1.0 / 0 below, so the record is
            // skipped.
            if (m_samplingFrequency == 0.0)
            {
                return rval;
            }

            SetupDSPL(m_samplingFrequency);

            int acqStartSamples;
            int acqLengthSamples;
            int analysisStartSamples;
            int analysisLengthSamples;
            int analysisLengthSymbols;

            bool validSampleSize;
            validSampleSize = GetDataWindows(iqData, (1.0 / m_samplingFrequency), acqSamples,
                                             out acqStartSamples, out acqLengthSamples,
                                             out analysisStartSamples, out analysisLengthSamples,
                                             out analysisLengthSymbols);
            if (validSampleSize == true)
            {
                bool isdlReturnsFailure = false;
                String dsplFailureReason = null;

                try
                {
                    // Example: at 10 MHz with a 1 ms actual analysis length this returns 10000
                    // samples.
                    double sizeToBeAccumulatedByDSPL = GetIQLengthForDSPLToAnalyze((1.0 / m_samplingFrequency), analysisLengthSamples);
                    // The read starts at the acquisition start, so it also covers the leading
                    // analysisStartSamples. With 50 leading samples and the example above, 10050
                    // samples are read. The cast truncates any fractional sample count.
                    int sizeOfIQArrayToBeSentToDSPL = analysisStartSamples + (int)sizeToBeAccumulatedByDSPL;

                    iqData.GetData(acqStartSamples, sizeOfIQArrayToBeSentToDSPL, m_iq);

                    // The DSP accumulates only when the full requested count arrived. A short read
                    // is skipped and the record is not counted in the totals.
                    if (m_iq.Count == sizeOfIQArrayToBeSentToDSPL)
                    {
                        m_dsplCCDF.Apply(m_iq);
                    }
                    else
                    {
                        return rval;
                    }
                }
                catch (Exception err)
                {
                    // Out-of-memory is rethrown. A DSPL wrapper error supplies its message as the
                    // failure reason, and any other exception flags a failure with no reason.
                    if (err is OutOfMemoryException)
                    {
                        throw;
                    }
                    if (err is DSPLWrapperException)
                    {
                        dsplFailureReason = err.Message;
                    }
                    isdlReturnsFailure = true;
                }

                // Raises or clears the DSP failure condition on each processed record, so a later
                // good record clears an earlier failure.
                MeasurementStatusCondition(StatusConditionMessages.DspFailure, isdlReturnsFailure, dsplFailureReason);

                if (isdlReturnsFailure == false)
                {
                    // Adds this block to the totals before the comparison below reads them.
                    bool enoughIQToAnalyze = StopCCDFAccumulation(m_samplingFrequency);
                    // With positive block sizes, the total equals this block's size only when
                    // nothing had been accumulated before it. Only a result built from a single
                    // block therefore carries this record's timestamp and IDs.
                    if (m_totalCCDFAccumulatedSamples == m_IQSizeToBeAccumulatedByDSPL)
                    {
                        m_acqTimeSpan.TimeReference = iqData.Timestamp;
                        m_acqTimeSpan.RecordSetId = iqData.RecordSetID;
                        m_acqTimeSpan.RecordId = iqData.ID;
                    }
                    else
                    {
                        // A result built from several records gets no single time reference.
                        m_acqTimeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
                    }

                    // Results are published after every accepted block; fullResults tells
                    // consumers whether accumulation is complete.
                    ProcessResults(enoughIQToAnalyze);

                    if (enoughIQToAnalyze == true)
                    {
                        lastInRecordSet = true;
                        // Completion restarts accumulation with stop set to true, so the published
                        // results stay on display.
                        ResetCCDFAccumulation(enoughIQToAnalyze);
                    }

                    // && binds tighter than ||, so this reads enough || (Continuous &&
                    // SufficientContinousTime). In Continuous mode StopCCDFAccumulation returns
                    // false, so full results begin once 0.02 s has accumulated, for example after
                    // 20 blocks of 1 ms.
                    if ((enoughIQToAnalyze == true) || (m_measurementMethod == MeasurementTimeMethodType.Continuous) &&
                                                        SufficientContinousTime == true)
                    {
                        rval = ProcessDataResult.FullResultsComplete;
                    }
                    else
                    {
                        rval = ProcessDataResult.PartialResultsComplete;
                    }
                }
            }
            return rval;
        }

        private void ProcessResults(bool fullResults)
        {
            double avgPwr = ScalarResult.InvalidValue;
            double avgPerPwr = ScalarResult.InvalidValue;
            double peakToAvgPwr = ScalarResult.InvalidValue;
            double sixFactoryPoint10Percent = ScalarResult.InvalidValue;
            double sixFactoryPoint1Percent = ScalarResult.InvalidValue;
            double sixFactoryPointPoint1Percent = ScalarResult.InvalidValue;
            double sixFactoryPointPoint01Percent = ScalarResult.InvalidValue;
            double sixFactoryPointPoint001Percent = ScalarResult.InvalidValue;
            double sixFactoryPointPoint0001Percent = ScalarResult.InvalidValue;
            CCDFResultsBlk dsplResults = new CCDFResultsBlk();

            m_dsplCCDF.GetCCDFResults(dsplResults);

            WaveformPoint point = new WaveformPoint();
            // Uses only the leading run of positive probabilities and stops at the first value at
            // or below zero. For y = 100, 50, 0.1, 0, 0 the waveform gets 3 points.
            int count = dsplResults.xData.Count;
            int actualCount = 0;
            for (int i = 0; i < count; ++i)
            {
                if (dsplResults.yData[i] <= 0)
                {
                    break;
                }
                actualCount++;
            }
            m_waveform.SetCount(actualCount);
            for (int i = 0; i < actualCount; ++i)
            {
                point.x = dsplResults.xData[i];
                point.yMaximum = point.yMinimum = dsplResults.yData[i];
                m_waveform.SetPoint(i, point);
            }

            // Called before GetGaussRefResults to prepare the reference curve that call reads.
            m_dsplCCDF.GetGaussianReference();

            CCDFGaussRefBlk gaussianResults = new CCDFGaussRefBlk();
            m_dsplCCDF.GetGaussRefResults(gaussianResults);

            // The Gaussian reference curve is trimmed by the same leading-positive rule.
            count = gaussianResults.xData.Count;
            actualCount = 0;
            for (int i = 0; i < count; ++i)
            {
                if (gaussianResults.yData[i] <= 0)
                {
                    break;
                }
                actualCount++;
            }
            m_waveformGaussian.SetCount(actualCount);
            for (int i = 0; i < actualCount; ++i)
            {
                point.x = gaussianResults.xData[i];
                point.yMaximum = point.yMinimum = gaussianResults.yData[i];
                m_waveformGaussian.SetPoint(i, point);
            }

            // Each scalar is copied from the DSP's float only when it is not the -999 sentinel;
            // otherwise it stays InvalidValue.
            float localData = dsplResults.avePwr;
            if (localData != InvalidValueFromDsp)
            {
                avgPwr = localData;
            }

            localData = dsplResults.avePwrProb;
            if (localData != InvalidValueFromDsp)
            {
                avgPerPwr = localData;
            }

            localData = dsplResults.peak2AveRatio;
            if (localData != InvalidValueFromDsp)
            {
                peakToAvgPwr = localData;
            }

            localData = dsplResults.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.Pct10f);
            if (localData != InvalidValueFromDsp)
            {
                sixFactoryPoint10Percent = localData;
            }

            localData = dsplResults.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.Pct1f);
            if (localData != InvalidValueFromDsp)
            {
                sixFactoryPoint1Percent = localData;
            }

            localData = dsplResults.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.Pct0point1f);
            if (localData != InvalidValueFromDsp)
            {
                sixFactoryPointPoint1Percent = localData;
            }

            localData = dsplResults.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.Pct0point01f);
            if (localData != InvalidValueFromDsp)
            {
                sixFactoryPointPoint01Percent = localData;
            }

            localData = dsplResults.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.Pct0point001f);
            if (localData != InvalidValueFromDsp)
            {
                sixFactoryPointPoint001Percent = localData;
            }

            localData = dsplResults.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.Pct0point0001f);
            if (localData != InvalidValueFromDsp)
            {
                sixFactoryPointPoint0001Percent = localData;
            }

            using (Sys.ISDB.BeginTransaction())
            {
                // Trace 1 is skipped only when it is inactive and frozen in view; in every other
                // case it receives the measured curve.
                if (Parameters.Traces.Trace1.Active.Value == true ||
                    Parameters.Traces.Trace1.FreezeInView.Value == false)
                {
                    Results.Trace1.SetValue(m_waveform, m_acqTimeSpan, fullResults);
                }

                // Trace 2 gets the same measured curve as Trace 1 under the same freeze rule.
                if (Parameters.Traces.Trace2.Active.Value == true ||
                    Parameters.Traces.Trace2.FreezeInView.Value == false)
                {
                    Results.Trace2.SetValue(m_waveform, m_acqTimeSpan, fullResults);
                }

                // Trace 3 always receives the Gaussian reference curve.
                Results.Trace3.SetValue(m_waveformGaussian, m_acqTimeSpan, fullResults);
                Results.AveragePower.SetValue(avgPwr, m_acqTimeSpan, UnitsType.dBm, fullResults);
                Results.AveragePercent.SetValue(avgPerPwr, m_acqTimeSpan, fullResults);
                Results.PeakToAverage.SetValue(peakToAvgPwr, m_acqTimeSpan, fullResults);
                Results.Tabular10Percent.SetValue(sixFactoryPoint10Percent, m_acqTimeSpan, fullResults);
                Results.Tabular1Percent.SetValue(sixFactoryPoint1Percent, m_acqTimeSpan, fullResults);
                Results.Tabular0Point1Percent.SetValue(sixFactoryPointPoint1Percent, m_acqTimeSpan, fullResults);
                Results.Tabular0Point01Percent.SetValue(sixFactoryPointPoint01Percent, m_acqTimeSpan, fullResults);
                Results.Tabular0Point001Percent.SetValue(sixFactoryPointPoint001Percent, m_acqTimeSpan, fullResults);
                Results.Tabular0Point0001Percent.SetValue(sixFactoryPointPoint0001Percent, m_acqTimeSpan, fullResults);
                // Set on partial results too; completeness is carried by the fullResults flag on
                // each value.
                Results.ResultsAreValid.Value = true;
            }

        }

        private void SetupSource()
        {
            // Determine the number of samples to request. Start out by finding the
            // sample interval, which is a function of the span. Then calculate the number
            // of samples.
            SourceInterfaces rfSource = GetSource(typeof(IRFInputSourceSettings));
            if (rfSource != null)
            {
                IRFInputSourceSettings settings = rfSource.Settings as IRFInputSourceSettings;

                double sampleFreq;
                double maxSpan;
                // Returns the sample rate and the span the source can actually acquire for the
                // requested span and center frequency.
                settings.GetSampleFreqAndSpanLimit(m_span, m_cf, out sampleFreq, out m_actualAcqSpan, out maxSpan);

                m_setupFailure = false;
                string analysisFailureMessage = null;

                // The DSP is initialized with the smaller of the requested and the acquirable
                // span. This call also updates m_filterChargeTime.
                DSPLCcdfSetupReturn result = SufficiencyOfCurrentSpanByDSPL(m_cf, sampleFreq, Math.Min(m_span, m_actualAcqSpan),
                                     m_span, m_filterChargeTime, analysisFailureMessage);

                // Only the insufficient-bandwidth result blocks processing; other return codes
                // leave m_setupFailure false.
                if (result == DSPLCcdfSetupReturn.ErrorCCDFNotSufficientAcqBW)
                {
                    m_setupFailure = true;
                }

                MeasurementStatusCondition(StatusConditionMessages.SetupFailure, m_setupFailure, analysisFailureMessage);

                // Must follow the DSP initialization, because it converts the filter charge time
                // that Init just produced.
                SetAnalysisLengthFromSamplingInterval((1.0 / sampleFreq));

                settings.CenterFrequency.Value = m_cf;
                settings.Span.Value = m_span; // since it is span/2, we have gbw.
                // The acquisition is requested as a single acquisition with dither turned off.
                settings.MultipleAcquisitions.Value = false;
                settings.DitherControl.Value = DitherControl.Off;
            }
        }
        private void SetupDSPL(double samplingFrequency)
        {
        }

        private bool GetDataWindows(IRecord record, double samplingInterval,
                                    int numSamplesAvailable,
                                    out int acqStartSamples, out int acqLengthSamples,
                                    out int analysisStartSamples,
                                    out int analysisLengthSamples,
                                    out int analysisLengthSymbols)
        {
            bool rval = false;
            int measStartSamples;
            int filterChargeTime = m_filterChargeTime;

            bool isAnalysisWindowShorter;
            double analysisStartTime;
            // rval takes the return of GetAnalysisWindow, which receives the filter charge time
            // and the 20-sample minimum.
            if (rval = GetAnalysisWindow(record, samplingInterval,
                                numSamplesAvailable, filterChargeTime, m_minimumAnalysisSample, -1,
                                out acqStartSamples, out acqLengthSamples,
                                out analysisStartSamples, out analysisLengthSamples,
                                out measStartSamples, out analysisLengthSymbols,
                                out isAnalysisWindowShorter, out analysisStartTime, 0.0))
            {
                m_acqTimeSpan.Start = analysisStartTime;
                // Converts the measurement start from samples to seconds; 100 samples at 10 MHz
                // give 10 µs.
                m_startReference = measStartSamples * samplingInterval;
            }

            // Raised or cleared on each call, according to whether the window came out shorter
            // than requested.
            MeasurementStatusCondition(StatusConditionMessages.UndersizedIQAcquisition, isAnalysisWindowShorter);

            return rval;
        }

        private void SetAnalysisLengthFromSamplingInterval(double samplingInterval)
        {
            // Single and Continuous both send 1 ms; TotalTime sends 20 ms per analysis.
            if (m_measurementMethod == MeasurementTimeMethodType.Single)
            {
                m_sentToAnLength = m_anLengthForSingleAndCont;
            }
            else if (m_measurementMethod == MeasurementTimeMethodType.Continuous)
            {
                m_sentToAnLength = m_anLengthForSingleAndCont;
            }
            else
            {
                m_sentToAnLength = m_anLengthForTotalTime;
            }
            int filterChargeTime = m_filterChargeTime;
            // The filter charge time is held in samples and converted to seconds here; 100 samples
            // at a 1e-7 s interval give 1e-5 s.
            SetAnalysisLength(m_sentToAnLength, (double)filterChargeTime * samplingInterval);
        }

        private void ResetCCDFAccumulation(bool stop)
        {
            // A DSP reset failure is ignored unless it is out-of-memory; the totals below are
            // zeroed either way.
            try
            {
                m_dsplCCDF.Reset();
            }
            catch (Exception err)
            {
                if (err is OutOfMemoryException)
                {
                    throw err;
                }
            }
            m_totalCCDFAccumulatedSamples = 0.0;
            m_totalCCDFAccumulatedTime = 0.0;

            using (Sys.ISDB.BeginTransaction())
            {
                // MeasTime is read again, so the next accumulation targets the current value.
                m_userReqMeasTime = Parameters.MeasTime.Value;
            }

            // A user-triggered reset (stop false) also clears the displayed results; a reset after
            // completion keeps them.
            if (stop == false)
            {
                ClearResults();
            }
        }

        /* This function checks whether anLength to be sent is the multiple of number of samples
         * initialized by the DSPL............That is if the anLength=0.5....and the sample period is
         * 100uS....this will be the multiple of 100uS....it will be 5000uS.....and the number of samples
         * to be sent will be 5000uS/100uS = 50.......
         * they call this function as Dithering corrections */
        private double GetIQLengthForDSPLToAnalyze(double sampleInterval, double anLength)
        {
            double sendableIQLength;
            double tempValue;
            // In TotalTime mode, when less than one analysis length of the requested time remains,
            // only the remainder is sent. Example: 0.05 s requested, 0.04 s done and a 0.02 s
            // length leave 0.01 s, which is 100000 samples at 10 MHz.
            if (((tempValue = m_userReqMeasTime - m_totalCCDFAccumulatedTime) <
                m_lancerAnalysisParams.AnalysisTiming.LengthActual.Value) &&
                m_measurementMethod == MeasurementTimeMethodType.TotalTime)
            {
                sendableIQLength = m_IQSizeToBeAccumulatedByDSPL = tempValue * (1.0 / sampleInterval);
            }
            else
            {
                using (Sys.ISDB.BeginTransaction())
                {
                    if (m_measurementMethod == MeasurementTimeMethodType.Single)
                    {
                        // In Single mode the readout reports the actual analysis length as the
                        // total time.
                        Parameters.ReadoutTotalTime.Value = m_lancerAnalysisParams.AnalysisTiming.LengthActual.Value;
                    }
                }
                // Otherwise a full analysis length is sent; 0.02 s at 10 MHz is 200000 samples.
                sendableIQLength = m_IQSizeToBeAccumulatedByDSPL = m_lancerAnalysisParams.AnalysisTiming.LengthActual.Value * (1.0 / sampleInterval);
            }

            // anLength is the analysis window in samples. In TotalTime mode, a shortened last
            // block gives a span length of the samples sent times the interval.
            if (m_IQSizeToBeAccumulatedByDSPL != anLength &&
                m_measurementMethod == MeasurementTimeMethodType.TotalTime)
            {
                m_acqTimeSpan.Length = (double)m_IQSizeToBeAccumulatedByDSPL * sampleInterval;
            }
            else
            {
                m_acqTimeSpan.Length = m_lancerAnalysisParams.AnalysisTiming.LengthActual.Value;
            }

            return sendableIQLength;
        }

        /* Here we will be checking whether we have received enough IQ to stop the accumulation gathering....total time
         *  can be either a single acquisition from this measurement if it is set at Single mode.......or several
         * acquisition in case of continuous....*/
        private bool StopCCDFAccumulation(double sampleFreq)
        {
            // increment the counter with processed IQ
            m_totalCCDFAccumulatedSamples += m_IQSizeToBeAccumulatedByDSPL;
            // The time total grows by samples divided by the rate; 10000 samples at 10 MHz add 1
            // ms.
            m_totalCCDFAccumulatedTime += m_IQSizeToBeAccumulatedByDSPL * (1.0 / sampleFreq);
            // TotalTime continues while the total is at most the requested time minus one sample
            // period. At 10 MHz with 0.05 s requested, 0.04 s continues, while 0.05 s passes
            // 0.0499999 and completes.
            if (m_totalCCDFAccumulatedTime <= (m_userReqMeasTime - 1.0 * (1.0 / sampleFreq)) &&
                m_measurementMethod == MeasurementTimeMethodType.TotalTime)
            {
                return false;
            }

            // In case of continuous mode......we will be doing acquisitions continuously so we will
            // display the readouts the moment we have 20ms of IQ
            if (m_measurementMethod == MeasurementTimeMethodType.Continuous)
            {
                // Continuous mode never completes; InternalProcessRecord reports full results
                // through SufficientContinousTime instead.
                return false;
            }

            // Reached by Single after its first block, and by TotalTime once the requested time is
            // covered.
            return true;
        }

        private bool SufficientContinousTime
        {
            // 0.02 s of accumulated IQ is the threshold for full results in Continuous mode.
            get { return (m_totalCCDFAccumulatedTime >= 0.02) ? true : false; }
        }

        private DSPLCcdfSetupReturn SufficiencyOfCurrentSpanByDSPL(
            double centerFreq, double sampleFreq, double actualAcqSpan,
            double userReqBW, int filterChargeTime, String analysisFailureMessage)
        {
            DSPLCcdfSetupReturn result = DSPLCcdfSetupReturn.DSPLSuccess;

            try
            {
                // Init may adjust the filter charge time through the ref argument, and the
                // adjusted value is stored for the window calculations.
                result = m_dsplCCDF.Init(centerFreq, sampleFreq, actualAcqSpan, userReqBW,
                    ref filterChargeTime);
                m_filterChargeTime = filterChargeTime;
            }
            catch (Exception err)
            {
                if (err is OutOfMemoryException)
                {
                    throw err;
                }

                // Any exception other than out-of-memory is reported as insufficient bandwidth,
                // which makes SetupSource mark a setup failure.
                result = DSPLCcdfSetupReturn.ErrorCCDFNotSufficientAcqBW;
            }

            return result;
        }

        private void ResetAccumulatingChanged(object sender, EventArgs e)
        {
            ResetCCDFAccumulation(false);
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless the DEBUG_TEST symbol is
        /// defined.
        /// </summary>
        [Conditional("DEBUG_TEST")]
        private void WriteToLogFile(params String[] msgs)
        {
            // Opens the file in append mode; the relative file name resolves against the process's
            // current directory.
            using (LogFile file = new LogFile("yy_CCDFLog.txt", false))
            {
                foreach (String msg in msgs)
                {
                    file.WriteLine(msg);
                }
            }
        }

        /// <summary>
        /// Wraps a StreamWriter that creates or truncates the file when createFlag is true, and
        /// appends to it otherwise.
        /// </summary>
        private class LogFile : IDisposable
        {
            System.IO.StreamWriter m_outStream = null;
            public LogFile(String filename, bool createFlag)
            {
                System.IO.FileInfo file = new System.IO.FileInfo(filename);
                if (createFlag)
                {
                    m_outStream = file.CreateText();
                }
                else
                {
                    m_outStream = file.AppendText();
                }
            }

            #region IDisposable Members

            /// <summary>
            /// Closing the writer flushes the buffered text to the file.
            /// </summary>
            public void Dispose()
            {
                if (m_outStream != null)
                {
                    m_outStream.Close();
                }
            }

            #endregion

            /// <summary>
            /// Writes the text without a line terminator, unlike WriteLine.
            /// </summary>
            public void Write(String msg)
            {
                if (m_outStream != null)
                {
                    m_outStream.Write(msg);
                }
            }
            public void WriteLine(String msg)
            {
                if (m_outStream != null)
                {
                    m_outStream.WriteLine(msg);
                }
            }
        }
    }
}
