/*
 * Turns IQ acquisition records into magnitude-versus-time traces in dBm, either over the
 * measurement bandwidth (Span) or through a time-domain bandwidth filter whose RBW is limited to
 * what the acquisition can support. AddSource captures the RF source settings. SetupSource
 * snapshots parameters and writes span and center frequency to the source. SetupComplete then
 * configures the DSPL AmpVsTime object and the analysis length. For each record,
 * InternalProcessRecord readjusts the RBW, picks the analysis window and trigger, and calls
 * ProcessWindow. ProcessWindow runs ProcessResult, then interpolation, then SendResultToISDB,
 * which feeds three waveform processors and a math trace that share the min, max and average
 * result cells.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Magnitude-vs-time measurement built on the shared signal-vs-time base; the base drives the
    /// setup and record callbacks overridden here and owns m_processedWaveform, m_iq, m_resultArray
    /// and m_triggerPosition.
    /// </summary>
    internal class MagnitudeVsTimeMeasurement : SignalVsTimeMeasBase, IMagnitudeVsTimeMeasurement
    {
        /// <summary>
        /// Threshold in dBm: IsValueValid accepts only values strictly above it, and
        /// TruncateInvalidValues replaces values strictly below it with WaveformPoint.InvalidValue.
        /// </summary>
        private const float MinValidValue = -200f;

        /// <summary>
        /// Created in CreateParamAndResultCells; Parameters and Results dereference it, so they can
        /// be used only after that call.
        /// </summary>
        private MagnitudeVsTimeCells m_cells;
        /// <summary>
        /// Second and third trace processors; the first is the base's m_processedWaveform.
        /// </summary>
        private WaveformProcessing m_processedWaveform2;
        private WaveformProcessing m_processedWaveform3;
        /// <summary>
        /// Computes Trace4 from two of Trace1 to Trace3, chosen by m_mathLeftOperand and
        /// m_mathRightOperand.
        /// </summary>
        private SpectrumMathTrace m_mathTrace;

        private ITraceCorrector m_traceCorrector;

        /// <summary>
        /// Stays SPAN until SetupSource picks the mode; in SPAN mode AdjustRBW returns at once
        /// without touching DSPL.
        /// </summary>
        private SpanSelectMode m_mode = SpanSelectMode.SPAN;
        /// <summary>
        /// A single DSPL object, reconfigured through createSWZeroSpan at setup in SetupDSPL and
        /// again for every record in AdjustRBW.
        /// </summary>
        private AmpVsTime m_dsplMeasAVT;
        /// <summary>
        /// Span written to the source: MeasurementBandwidth in Span mode, the decimated sample
        /// frequency in TimeDomainBW mode, or -1 for any other method.
        /// </summary>
        private double m_spanForRequestedRBW;
        private double m_requestedRBW;
        /// <summary>
        /// RBW after clamping to the supported range; it is written to ActualTimeDomainBW, and a
        /// change seen while processing a record re-posts the restricted-bandwidth message.
        /// </summary>
        private double m_actualRBW;
        private double m_maxSpanForRequestedRBW;
        private double m_maxSampleFreqForRequestedRBW;
        /// <summary>
        /// DSPL output sample frequency, set by SetupDSPL and again per record by AdjustRBW;
        /// ProcessWindow uses it to rebuild timestamps when the result length differs from the
        /// analysis length.
        /// </summary>
        private double m_outputFrequency;
        /// <summary>
        /// Set when SetupDSPL throws; InternalProcessRecord then returns without processing any
        /// record.
        /// </summary>
        private bool m_setupFailure;

        // Captured during the setup
        private double m_cf;
        private double m_refLevel;
        private double m_maxSpan;
        private double m_maxSampleFreq;
        private long m_decimationFactor;
        private double m_sampleFreq;
        /// <summary>
        /// True only for a non-free-run trigger from ExternalIn2; interpolation is then skipped and
        /// the subsample trigger remainder is added to the reported trigger position instead.
        /// </summary>
        private bool m_bypassInterpolation;
        private IRFInputSourceSettings m_rfSourceSettings;
        private TraceSelection m_mathLeftOperand;
        private TraceSelection m_mathRightOperand;
        private UnitsType m_amplUnits;
        private BandwidthMethodType m_bwMethod;
        /// <summary>
        /// The larger of m_actualRBW and the minimum RBW for the span limit; SetupAnalysisLength
        /// scales the sample rate by m_actualRBW divided by this value.
        /// </summary>
        private double m_rbwForLimitedSpan;

        // Used for interpolator
        private CubicHermiteInterpolation m_interpolator;
        private FloatArray m_tempArray;

        public MagnitudeVsTimeMeasurement(IRSASystem system)
            : base(system, new MagnitudeVsTimeInformation())
        {
            // These four are handed to MakeDisposable when constructed; the lazily created
            // interpolator and temp array are released in Dispose instead.
            MakeDisposable(m_processedWaveform2 = new WaveformProcessing());
            MakeDisposable(m_processedWaveform3 = new WaveformProcessing());
            MakeDisposable(m_mathTrace = new SpectrumMathTrace());
            MakeDisposable(m_dsplMeasAVT = new AmpVsTime());
        }

        public override void Dispose()
        {
            // Base disposal runs first, then the lazily created interpolation objects are released
            // and nulled so a second Dispose skips them.
            base.Dispose();

            if (m_interpolator != null)
            {
                m_interpolator.Dispose();
                m_interpolator = null;
            }

            if (m_tempArray != null)
            {
                m_tempArray.Clear();
                m_tempArray = null;
            }
        }

        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);
            // Only RF input settings are captured; any other settings type leaves
            // m_rfSourceSettings as it was.
            if (sourceSettings is IRFInputSourceSettings)
            {
                // The measurement is set up through its own proxy on the source, which the base made.
                m_rfSourceSettings = GetRFSettings();

                if (m_rfSourceSettings != null)
                {
                    // forward the settings to the parameters themselves
                    Parameters.SourceSettings = m_rfSourceSettings;
                }
            }
        }

        protected override void SetupSource()
        {
            if (m_rfSourceSettings != null)
            {
                bool oldUseExternalCorrection;

                // All parameter reads happen inside one ISDB transaction, which ends before the
                // source settings are written further down.
                using (Sys.ISDB.BeginTransaction())
                {
                    oldUseExternalCorrection = SystemParameters.ExternalCorrections.TraceCorrectionsInUse.Value;

                    m_cf = SystemParameters.MeasurementFrequency.Value;

                    // The trigger's requested TDBW setting takes priority over the measurement's
                    // own TimeDomainBW parameter when the trigger provides one.
                    if (m_rfSourceSettings.TriggerSettings != null && m_rfSourceSettings.TriggerSettings.PowerRequestedTDBWSetting != null)
                    {
                        m_requestedRBW = m_rfSourceSettings.TriggerSettings.PowerRequestedTDBWSetting.Value;
                    }
                    else
                    {   // dependent on the time domain bandwidth parameter
                        m_requestedRBW = Parameters.TimeDomainBW.Value;
                    }

                    m_refLevel = SystemParameters.RFReferenceLevel.GetValue(UnitsType.dBm);
                    m_bwMethod = Parameters.BandwidthMethod.Value;
                    m_mathLeftOperand = Parameters.Traces.Trace4.LeftOperand.Value;
                    m_mathRightOperand = Parameters.Traces.Trace4.RightOperand.Value;
                    m_amplUnits = PowerUnitsFormatHelper.LookupDisplayUnits(SystemParameters.PowerUnits.Value);

                    // All four trigger settings must exist; if any is missing, interpolation is
                    // not bypassed.
                    if (m_rfSourceSettings.TriggerSettings != null
                        && m_rfSourceSettings.TriggerSettings.FreeRunModeSetting != null
                        && m_rfSourceSettings.TriggerSettings.Source != null
                        && m_rfSourceSettings.TriggerSettings.SelectionSetting != null)
                    {
                        m_bypassInterpolation = !m_rfSourceSettings.TriggerSettings.FreeRunModeSetting.Value
                            && TriggerSource.ExternalIn2 == m_rfSourceSettings.TriggerSettings.Source.Value;
                    }
                    else
                    {
                        m_bypassInterpolation = false;
                    }
                }

                m_mode = GetSelectedSpanMode(m_bwMethod);

                // The restricted-bandwidth status is cleared before GetRequestedSpan, which may
                // raise it again through AddActualRBWMessage when it clamps the RBW.
                MeasurementStatusCondition(StatusEnum.BandwidthRestricted.AsInt(), false);
                m_spanForRequestedRBW = GetRequestedSpan(m_bwMethod, out m_maxSpan, out m_maxSampleFreq, out m_decimationFactor, out m_sampleFreq);
                // Span and center frequency go to the source only after the transaction closes.
                // Multiple acquisitions are switched off.
                m_rfSourceSettings.Span.Value = m_spanForRequestedRBW;
                m_rfSourceSettings.CenterFrequency.Value = m_cf;
                m_rfSourceSettings.MultipleAcquisitions.Value = false;

                // A selection other than Trace1 to Trace3 resolves to a null operand.
                m_mathTrace.LeftOperand = GetWaveformSelection(m_mathLeftOperand);
                m_mathTrace.RightOperand = GetWaveformSelection(m_mathRightOperand);

                // Reports the external-corrections flag read inside the transaction above.
                MeasurementStatusCondition(StatusEnum.CorrectionsApplied.AsInt(), oldUseExternalCorrection);
            }

            // BaseSetup runs even when no RF source settings were captured.
            BaseSetup();
        }

        public override void SetupComplete()
        {
            base.SetupComplete();

            // In TimeDomainBW mode, the span the accommodator settled on can raise the minimum
            // RBW. For example, an accommodated span of 15e6 gives a minimum of 2000, so a
            // requested 1000 Hz becomes an actual 2000 Hz.
            if (m_bwMethod == BandwidthMethodType.TimeDomainBW)
            {
            	SpanAccomodation accomodator = SpanAccomodation.GetAccomodator(Analysis.ID);
            	if(accomodator != null)
            	{
            		double accomodatedSpan = accomodator.AccomodatedSpan;
            		double minimumRBW = GetMinimumRBW(accomodatedSpan);
            		
            		if(m_requestedRBW < minimumRBW)
            		{
            			m_actualRBW= minimumRBW;
            			AddActualRBWMessage(m_actualRBW);
            		}            		
            	}
            }
            
            // Perform DSPL setup here.
            int preChargeSamples;
            // Uses the max span, max sample frequency and decimation factor that SetupSource
            // stored, so SetupSource must have run first; a failure here blocks all record
            // processing.
            m_setupFailure = !SetupDSPL(m_bwMethod, m_maxSpan, m_maxSampleFreq, m_decimationFactor, out m_outputFrequency, out preChargeSamples);

            MeasurementStatusCondition(StatusEnum.InvalidSettings.AsInt(), m_setupFailure);

            // Calculate Analysis length based on the output frequency and the maximum analysis time.
            SetupAnalysisLength(m_bwMethod, m_sampleFreq, preChargeSamples);
        }

        /// <summary>
        /// Creates the cells and binds every trace processor to its own result trace and
        /// parameters. All four processors share the same Min, MinLocation, Max, MaxLocation and
        /// Average result cells.
        /// </summary>
        protected override void CreateParamAndResultCells(out SignalVsTimeParameterCells paramCells, out SignalVsTimeResultCells resultCells)
        {
            m_cells = new MagnitudeVsTimeCells(Sys, Analysis, "magnitude", m_measurement);

            paramCells = m_cells.ParameterCells;
            resultCells = m_cells.ResultCells;

            // Construct the first waveform processing and required matching infrastructure
            m_processedWaveform.Result = m_cells.ResultCells.ResultTrace;
            m_processedWaveform.ProcessedTraceParameters = m_cells.ParameterCells.Traces.Trace1;
            m_processedWaveform.MultiTraceProcessingParameter = m_cells.ParameterCells.Traces.Trace1.MultiTraceProcessing;
            m_processedWaveform.SetupMinLocation(m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation);
            m_processedWaveform.SetupMaxLocation(m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation);
            m_processedWaveform.SetupAverage(m_cells.ResultCells.Average);

            m_processedWaveform2.Result = m_cells.ResultCells.ResultTrace2;
            m_processedWaveform2.ProcessedTraceParameters = m_cells.ParameterCells.Traces.Trace2;
            m_processedWaveform2.MultiTraceProcessingParameter = m_cells.ParameterCells.Traces.Trace2.MultiTraceProcessing;
            m_processedWaveform2.SetupMinLocation(m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation);
            m_processedWaveform2.SetupMaxLocation(m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation);
            m_processedWaveform2.SetupAverage(m_cells.ResultCells.Average);

            m_processedWaveform3.Result = m_cells.ResultCells.ResultTrace3;
            m_processedWaveform3.ProcessedTraceParameters = m_cells.ParameterCells.Traces.Trace3;
            m_processedWaveform3.MultiTraceProcessingParameter = m_cells.ParameterCells.Traces.Trace3.MultiTraceProcessing;
            m_processedWaveform3.SetupMinLocation(m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation);
            m_processedWaveform3.SetupMaxLocation(m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation);
            m_processedWaveform3.SetupAverage(m_cells.ResultCells.Average);

            // The math trace takes Trace4 and has no multi-trace processing parameter.
            m_mathTrace.Result = m_cells.ResultCells.ResultTrace4;
            m_mathTrace.Parameters = m_cells.ParameterCells.Traces.Trace4;
            m_mathTrace.SetupMinLocation(m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation);
            m_mathTrace.SetupMaxLocation(m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation);
            m_mathTrace.SetupAverage(m_cells.ResultCells.Average);
        }

        /// <summary>
        /// Handles one acquisition record: checks setup and data, re-fits the RBW to the actual
        /// acquisition, selects the analysis window, aligns the trigger and hands the samples to
        /// ProcessWindow.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            // Every early return reports partial results; only ProcessWindow can produce full
            // results or an error result.
            var result = ProcessDataResult.PartialResultsComplete;

            // Each record is treated as the last in its record set.
            lastInRecordSet = true;

            if (m_setupFailure)
            {
                return result;
            }

            // Grab that IQ data for this row

            IIQData iqData = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, 0);
            if (iqData == null)
            {
                return ProcessDataResult.PartialResultsComplete;
            }

            var dataSettings = iqData.GetDataSettingsObject() as IRFInputDataSettings;
            if (dataSettings == null)
            {
                return result;
            }

            // In Span mode the acquisition bandwidth is compared with the requested span; other
            // modes pass 0.
            AddBwRestrictedStatusMessage(dataSettings.AcquisitionBandwidth, m_bwMethod == BandwidthMethodType.Span ? m_spanForRequestedRBW : 0);

            int recordLength = (int)dataSettings.AcquisitionSamples;
            // Despite its name this is the sample period in seconds, for example 1 / 10e6 = 1e-7
            // s.
            double sampleRate = 1 / dataSettings.SamplingFrequency; // sec

            double actualRBW;
            bool swZeroSpanProcessingFailed = false;

            int prechargeSamples = 0, interpolationPoints = 0, swDecimationFactor = 0;
            string analysisFailureMessage = null;
            try
            {
                // AdjustRBW also reconfigures DSPL and updates m_outputFrequency. The message is
                // re-posted only when the clamped RBW differs from the one already reported, so
                // repeated records do not repeat it.
                bool correctedRBW = AdjustRBW(dataSettings, out actualRBW, out prechargeSamples, out interpolationPoints, out swDecimationFactor, out m_outputFrequency);
                if (correctedRBW && (m_actualRBW != actualRBW))
                {
                    m_actualRBW = actualRBW;
                    AddActualRBWMessage(m_actualRBW);
                }
            }
            catch (Exception ex)
            {
                // Out-of-memory errors propagate. Any other exception marks analysis failure, and
                // only DSPL wrapper exceptions supply a message.
                if (ex is OutOfMemoryException)
                {
                    throw ex as OutOfMemoryException;
                }

                swZeroSpanProcessingFailed = true;
                var dsplException = ex as DSPLWrapperException;
                if (dsplException != null)
                {
                    analysisFailureMessage = dsplException.Message;
                }
            }

            int start, analysisLength, rawDataStart, rawDataLength, windowOffset, windowSamples;
            bool startFound;
            double startX;

            // Skipped entirely after an AdjustRBW failure. The window accounts for precharge
            // samples and for interpolation points equal to the software decimation factor.
            if (!swZeroSpanProcessingFailed && GetAnalysisWindow(iqData, sampleRate, recordLength, prechargeSamples, 4, MaxAnalysisLength,
                out rawDataStart, out rawDataLength, out start, out analysisLength, out windowOffset, out windowSamples, out startFound, out startX, 0, interpolationPoints))
            {
                // getting the samples from an acquisition. 
                iqData.GetData(rawDataStart, rawDataLength, m_iq);

                // A short read abandons the record as partial results.
                if (m_iq.Count != rawDataLength)
                {
                    return ProcessDataResult.PartialResultsComplete;
                }

                var analysisParameters = Analysis.SystemParameters as ILancerAnalysisParameters;
                // Trigger point uses the record's trigger position, while acquisition start and
                // EXT2 rising edge use 0; any other reference keeps the previous
                // m_triggerPosition.
                switch (analysisParameters.AnalysisTiming.StartReference.Value)
                {
                    case TimingReference.TriggerPoint:
                        {
                            m_triggerPosition = iqData.TriggerPosition;
                        }
                        break;
                    case TimingReference.AcquisitionStart:
                    case TimingReference.EXT2RisingEdge:
                        {
                            m_triggerPosition = 0;
                        }
                        break;
                }

                // endX is the time of the last analysed sample. For example, startX 0 with 1000
                // samples at 1e-7 s gives a length of 1e-4 s and an endX of 9.99e-5 s.
                AcquisitionTimeSpan timeSpan = new AcquisitionTimeSpan(iqData.Timestamp, startX, analysisLength * sampleRate, iqData.ID, iqData.RecordSetID);
                double endX = startX + ((analysisLength - 1) * sampleRate);
                decimal triggerRemainder; // remainder of subsample trigger position 

                // With software decimation, this moves m_triggerPosition onto the decimated sample
                // grid and returns the leftover subsample remainder.
                GetTrigger(iqData, prechargeSamples, swDecimationFactor, dataSettings.SamplingFrequency, m_outputFrequency, ref m_triggerPosition, out triggerRemainder);

                result = ProcessWindow(dataSettings.SamplingFrequency, m_iq, timeSpan, endX, start, analysisLength,
                    triggerRemainder, out swZeroSpanProcessingFailed, out analysisFailureMessage);
            }

            // Runs on every path past the setup check, so a successful record clears an earlier
            // analysis failure.
            MeasurementStatusCondition(StatusEnum.AnalysisFailed.AsInt(), swZeroSpanProcessingFailed, analysisFailureMessage);

            return result;
        }

        /// <summary>
        /// AmpVsTime writes magnitude in dBm for the whole IQ array into resultArray using the
        /// current span mode; trace correction is then applied in place.
        /// </summary>
        protected override void ProcessResult(double sampleRate, FloatArray resultArray, IQArray data, int start, int length, AcquisitionTimeSpan timeSpan)
        {
            m_dsplMeasAVT.Apply(m_mode, resultArray, data, PowerUnit.PowerUnitIndBm);

            // Perform trace correction
            CorrectTrace(resultArray);
        }

        public override void ResetTraces()
        {
            base.ResetTraces();
            m_processedWaveform2.ResetProcessing();
            m_processedWaveform3.ResetProcessing();
            // The math trace is sized by the element count of its left operand's result.
            m_mathTrace.Reset(GetWaveformSelection(m_mathLeftOperand).Count);
        }

        /// <summary>
        /// Publishes one processed result. The array is decimated once, three traces and the
        /// trigger and bandwidth results are pushed in a transaction, and the math trace is
        /// computed afterwards. Returns whether full results completed.
        /// </summary>
        protected override bool SendResultToISDB(FloatArray resultArray, AcquisitionTimeSpan timeSpan, double stopTime, decimal triggerPosition)
        {
            TraceDetection detection1;
            TraceDetection detection2;
            TraceDetection detection3;

            // Detection modes are read in their own transaction before any processing.
            using (Sys.ISDB.BeginTransaction())
            {
                detection1 = Parameters.Traces.Trace1.Detection.Value;
                detection2 = Parameters.Traces.Trace2.Detection.Value;
                detection3 = Parameters.Traces.Trace3.Detection.Value;
            }

            // Decimate the result array now, for trace detection. SendResultToISDB is called
            //   multiple times for wraparound so this will avoid some recalculation
            FloatArray decimatedArray = null;
            double decimatedStopTime;
            int decimationFactor;
            // The decimation factor from this call sizes the pending resets and the math trace.
            // Because decimatedDetection starts null, the first processed waveform below replaces
            // decimatedArray with its own output.
            int sendResultDecimationFactor = DecimateResultArray(resultArray, out decimatedArray,
                                                                    detection1,
                                                                    m_allowDecimation, m_maxOutputCount, timeSpan.Start, stopTime,
                                                                    out decimatedStopTime, m_amplUnits,
                                                                    null, out decimationFactor, true);
            
            // A pending reset is applied with the new decimation factor before any trace data is
            // added, then cleared.
            if (ResetTracesPending)
            {
                m_processedWaveform.Reset(decimationFactor);
                m_processedWaveform2.Reset(decimationFactor);
                m_processedWaveform3.Reset(decimationFactor);
                m_mathTrace.Reset(decimationFactor);
                ResetTracesPending = false;
            }

            // Shared across the three calls: a waveform whose detection matches the one already
            // decimated reuses that array and stop time, while a different detection re-decimates
            // and replaces them.
            TraceDetection? decimatedDetection = null;
            var fullResults = true;

            ProcessWaveform(m_processedWaveform, resultArray, detection1, timeSpan, stopTime, ref decimatedDetection, ref decimatedStopTime,
                ref decimatedArray, ref fullResults);
            ProcessWaveform(m_processedWaveform2, resultArray, detection2, timeSpan, stopTime, ref decimatedDetection, ref decimatedStopTime,
                ref decimatedArray, ref fullResults);
            ProcessWaveform(m_processedWaveform3, resultArray, detection3, timeSpan, stopTime, ref decimatedDetection, ref decimatedStopTime,
                ref decimatedArray, ref fullResults);

            using (Sys.ISDB.BeginTransaction())
            {
                Parameters.ActualTimeDomainBW.Value = m_actualRBW;
                Results.TriggerPosition.SetValue((double)triggerPosition, timeSpan);

                m_processedWaveform.SetValue(timeSpan);
                m_processedWaveform2.SetValue(timeSpan);
                m_processedWaveform3.SetValue(timeSpan);               

                m_paramCells.DecimationFactorParameter.Value = sendResultDecimationFactor;

                // ActualTimeDomainBandwidth holds a value only in TimeDomainBW mode and is
                // invalidated otherwise.
                if (Parameters.BandwidthMethod.Value == BandwidthMethodType.TimeDomainBW)
                {
                    Results.ActualTimeDomainBandwidth.SetValue(m_actualRBW, timeSpan);
                }
                else
                {
                    Results.ActualTimeDomainBandwidth.Invalidate();
                }
            }

            bool mathTraceResultInvalid = false;
            bool mathTraceOperandInvalid = false;

            if (m_mathTrace.Enabled)
            {
                // The math trace is resized if its point count no longer matches the decimation
                // factor, and its compute status drives the two math status conditions below,
                // which are cleared when it is disabled.
                if (decimationFactor != m_mathTrace.Count)
                {
                    m_mathTrace.Reset(decimationFactor);
                }

                SpectrumMathTrace.ComputeStatus mathResult = m_mathTrace.ComputeMathResult(timeSpan);

                mathTraceResultInvalid = mathResult == SpectrumMathTrace.ComputeStatus.ResultInvalid;
                mathTraceOperandInvalid = mathResult == SpectrumMathTrace.ComputeStatus.NoOperands;
            }

            MeasurementStatusCondition(StatusEnum.MathTraceResultInvalid.AsInt(), mathTraceResultInvalid);
            MeasurementStatusCondition(StatusEnum.MathTraceOperandInvalid.AsInt(), mathTraceOperandInvalid);

            // Once stopped, the result is always reported as full.
            return !Stopped ? fullResults : true;
        }

        public IMagnitudeVsTimeParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public IMagnitudeVsTimeResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #region Private implementation

        /// <summary>
        /// Span maps to SPAN mode; TimeDomainBW and every other method map to TDBW.
        /// </summary>
        private SpanSelectMode GetSelectedSpanMode(BandwidthMethodType bwMethod)
        {
            switch (bwMethod)
            {
                case BandwidthMethodType.Span:
                    return SpanSelectMode.SPAN;
                case BandwidthMethodType.TimeDomainBW:
                // Span Limited RBW uses the same mode as RBW
                default:
                    return SpanSelectMode.TDBW;
            }
        }

        /// <summary>
        /// Returns the span to acquire and outputs the board limits and decimation used by
        /// SetupDSPL. Span mode returns MeasurementBandwidth with zero limits and a factor of 1.
        /// TimeDomainBW derives the span from the clamped RBW. Any other method returns -1.
        /// </summary>
        private double GetRequestedSpan(BandwidthMethodType bwMethod, out double maxSpanOut, out double maxSampleFreqOut, out long decimationFactorOut, out double sampleFreqOut)
        {
            double spanOut = -1;
            maxSpanOut = maxSampleFreqOut = sampleFreqOut = 0;
            decimationFactorOut = 1;
            if (bwMethod == BandwidthMethodType.Span)
            {
                spanOut = SystemParameters.MeasurementBandwidth.Value;
            }
            else if (bwMethod == BandwidthMethodType.TimeDomainBW)
            {
                // We need to determine the Span to use given the input RBW.
                // In order to do this, we need to determine:
                // 1) maximum board sampling rate
                // 2) RBW range based on board sampling rate and maximum span
                // 3) Sampling rate for input RBW
                // 4) Span limit based on max sample rate and actual RBW

                // 1) maximum board sampling rate
                double maxBoardSpanRBW;
                // Only the upper end of the source's span range is used.
                m_rfSourceSettings.Span.GetRange(out _, out maxBoardSpanRBW);
                double maxBoardSamplingFrequency;
                double freqMinBoard;
                m_rfSourceSettings.GetBoardSamplingInfo(maxBoardSpanRBW, out freqMinBoard, out maxBoardSamplingFrequency);

                // 3) Sampling rate and decimation factor for input RBW
                long decimationFactor;
                double freqMin;
                double sampleFreq;
                // Decimation and sample frequency needed to reach the requested RBW from the
                // board's maximum span.
                AmpVsTime.GetDecimationRate(freqMinBoard, maxBoardSpanRBW, m_requestedRBW, out decimationFactor, out freqMin, out sampleFreq);

                // 4) Span limit based on max sample rate and actual RBW
                double requestedSpan;
                double spanLimit;
                double actualSampleFreq;
                // Maps that sample frequency to the span it yields and the span limit at this
                // center frequency.
                m_rfSourceSettings.GetSampleFreqAndSpanLimit(sampleFreq, m_cf, out _, out requestedSpan, out spanLimit);

                // Figure out max RBW based on actual sample rate.
                double maxBoardSampleRate;
                double maxBoardSpan;

                // Use the span limit to get the max boardSpan and maxBoardSamplingFrequency
                m_rfSourceSettings.GetBoardSamplingInfo(spanLimit, out maxBoardSampleRate, out maxBoardSpan);

                ///////////////
                // STEP 5. Compute minimum RBW for acquisition BW
                double minimumRBW = GetMinimumRBW(requestedSpan);


                ///////////////
                // STEP 6. Compute maximum RBW acceptable for acquisition BW
                m_rfSourceSettings.GetSampleFreqAndSpanLimit(spanLimit, m_cf, out actualSampleFreq, out _, out freqMin);
                double maxRBW = AmpVsTime.GetMaxRBW(actualSampleFreq, maxBoardSampleRate);


                ///////////////
                // STEP 7. Limit requested RBW by min and max possible RBW
                if (m_requestedRBW > maxRBW)
                {
                    m_actualRBW = maxRBW;
                    AddActualRBWMessage(m_actualRBW);
                }
                else if (m_requestedRBW < minimumRBW)
                {
                    m_actualRBW = minimumRBW;
                    AddActualRBWMessage(m_actualRBW);
                }
                else
                {
                    m_actualRBW = m_requestedRBW;
                }


                ///////////////
                // STEP 8. Calculate span needed for actualRBW
                double minimumRBWForLimitedSpan = GetMinimumRBW(spanLimit);
                
                // For example, an actual RBW of 500 with a 15e6 span limit gives a minimum of
                // 2000, so DSPL is set up for 2000.
                m_rbwForLimitedSpan = Math.Max(m_actualRBW, minimumRBWForLimitedSpan); // When dealing with span limited RBW we will need to account for the fact that DSPL only supports down to decimation factor of 2.
                
                // The span sent to the source is the sample frequency reached for
                // m_rbwForLimitedSpan, decimated from the board rate.
                AmpVsTime.GetDecimationRate(maxBoardSampleRate, maxBoardSpan, m_rbwForLimitedSpan, out decimationFactor, out freqMin, out sampleFreq);
                spanOut = sampleFreq;

                maxSpanOut = maxBoardSpan;
                maxSampleFreqOut = maxBoardSampleRate;
                m_rfSourceSettings.GetSampleFreqAndSpanLimit(sampleFreq, m_cf, out sampleFreqOut, out requestedSpan, out spanLimit);

                // The power-of-two ratio between the board rate and the sample frequency the
                // source will actually use.
                decimationFactorOut = GetDecimationFactor(maxBoardSampleRate, sampleFreqOut);
            }
            return spanOut;
        }

        /// <summary>
        /// Configures DSPL once at setup. Span mode uses the parameterless zero-span setup with one
        /// offset sample and an output frequency of 0. TimeDomainBW passes the board limits and
        /// clamped RBW, then adds extra offset samples for span-limited decimation. Returns false
        /// if DSPL throws.
        /// </summary>
        private bool SetupDSPL(BandwidthMethodType bwMethod, double maxSpan, double maxSampleFreq, long decimationFactor, out double sampleFreq, out int minOffsetSamples)
        {
            bool success = true;
            sampleFreq = minOffsetSamples = 0;
            try
            {
                if (bwMethod == BandwidthMethodType.Span)
                {
                    m_dsplMeasAVT.createSWZeroSpan();
                    minOffsetSamples = 1;
                }
                else if (bwMethod == BandwidthMethodType.TimeDomainBW)
                {
                    double onSampleFreq;
                    m_dsplMeasAVT.createSWZeroSpan(maxSpan, maxSampleFreq, m_actualRBW, decimationFactor, out onSampleFreq, out minOffsetSamples );
                    sampleFreq = onSampleFreq;

                    m_maxSpanForRequestedRBW = maxSpan;
                    m_maxSampleFreqForRequestedRBW = maxSampleFreq;
                    var spanLimitedDecimationFactor = GetDecimationFactor(maxSampleFreq, onSampleFreq);
                    // For example, a span-limited decimation factor of 8 against a factor of 2
                    // adds 4 offset samples.
                    int decimationScaler = RSAMath.RoundInt((double)spanLimitedDecimationFactor / decimationFactor);
                    minOffsetSamples = minOffsetSamples + decimationScaler;
                }
            }
            catch (Exception ex)
            {
                // Out-of-memory propagates; any other failure becomes a false return, which
                // SetupComplete records as invalid settings.
                if (ex is OutOfMemoryException)
                {
                    throw ex as OutOfMemoryException;
                }

                success = false;
            }
            return success;
        }

        /// <summary>
        /// Span mode passes 100 with the offset sample count, span, center frequency and source
        /// settings. TimeDomainBW scales the DSPL rate by actual over limited RBW; for example 1e6
        /// * 500 / 2000 = 250000, giving 100 / 250000 = 4e-4 and, with 10 offset samples, 1e-5 s.
        /// </summary>
        private void SetupAnalysisLength(BandwidthMethodType bwMethod, double sampleFreq, int minOffsetSamples)
        {
            if (bwMethod == BandwidthMethodType.Span)
            {
                SetAnalysisLength(100, minOffsetSamples, m_spanForRequestedRBW, m_cf, m_rfSourceSettings);
            }
            else if (bwMethod == BandwidthMethodType.TimeDomainBW)
            {
                double sampleRate = sampleFreq * m_actualRBW / m_rbwForLimitedSpan;

                // Calculate Analysis length based on the output frequency and the maximum analysis time.
                SetAnalysisLength(100.0 / sampleRate, minOffsetSamples / sampleFreq);
            }
        }

        /// <summary>
        /// Per-record version of the setup clamping, based on the acquisition's real sampling. It
        /// clamps the RBW, rebuilds DSPL, and derives the software decimation and interpolation
        /// count. Returns true only when the RBW was clamped. In SPAN mode, or with no settings, it
        /// returns the defaults: factors of 1 and a sample frequency of 0.
        /// </summary>
        private bool AdjustRBW(IRFInputDataSettings dataSettings, out double actualRBW, out int prechargeOut, out int interpolationPoints, out int swDecimationFactor, out double actualSampleFreq)
        {
            bool corrected = false;
            actualRBW = m_requestedRBW;
            prechargeOut = 0;
            actualSampleFreq = 0;
            interpolationPoints = 1;
            swDecimationFactor = 1;

            if (m_mode == SpanSelectMode.SPAN)
            {
                return false;
            }

            if (dataSettings == null)
            {
                return false;
            }

            double maxRBW = AmpVsTime.GetMaxRBW(dataSettings.SamplingFrequency, dataSettings.MaxBoardSamplingFrequency);
            double minimumRBW = GetMinimumRBW(dataSettings.AcquisitionBandwidth);
            if (actualRBW > maxRBW)
            {
                actualRBW = maxRBW;
                corrected = true;
            }
            else if (actualRBW < minimumRBW)
            {
                actualRBW = minimumRBW;
                corrected = true;
            }
            long decimationFactor = GetDecimationFactor(dataSettings.MaxBoardSamplingFrequency, dataSettings.SamplingFrequency);
            m_dsplMeasAVT.createSWZeroSpan(dataSettings.MaxBoardSpan, dataSettings.MaxBoardSamplingFrequency, actualRBW, decimationFactor, out actualSampleFreq, out prechargeOut);

            // For example, 1e6 sampling against a DSPL output of 250000 gives a software
            // decimation of 4, which is also used as the interpolation point count.
            swDecimationFactor = RSAMath.RoundInt(dataSettings.SamplingFrequency / actualSampleFreq);
            interpolationPoints = swDecimationFactor;

            return corrected;
        }

        private ProcessDataResult ProcessWindow(double sampleRate, IQArray iqArray, AcquisitionTimeSpan timeSpan, double stopTime, int analysisStart, int analysisLength,
            decimal triggerPositionSubsampleRemainder, out bool analysisFailure, out string analysisFailureMessage)
        {
            var status = ProcessDataResult.PartialResultsComplete;
            analysisFailure = false;
            analysisFailureMessage = null;

            // A window longer than the samples read is skipped as partial results.
            if (analysisLength > iqArray.Count)
            {
                return status;
            }

            try
            {
                ProcessResult(sampleRate, m_resultArray, iqArray, analysisStart, analysisLength, timeSpan);
            }
            catch (DSPLWrapperException ex)
            {
                analysisFailureMessage = ex.Message;
                analysisFailure = true;
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                {
                    throw ex as OutOfMemoryException;
                }

                analysisFailure = true;
            }

            // At least two points are needed, because interpolation drops the first and last point
            // and divides by count - 1.
            bool resultIsTooShort = m_resultArray.Count < 2;

            if (!analysisFailure && !resultIsTooShort)
            {
                //Check for result discrepancy
                if (m_resultArray.Count != analysisLength)
                {
                    //Recreate time stamps using the corrected sample rate.
                    double newSampleRate = 1 / m_outputFrequency;
                    timeSpan.Length = m_resultArray.Count * newSampleRate;
                    stopTime = timeSpan.Start + (m_resultArray.Count - 1) * newSampleRate;
                }

                double start = timeSpan.Start;
                // Interpolation trims one point at each end and moves start and stop inward by one
                // increment; a failure here also blocks the too-short status update below.
                InterpolateResultArray(m_resultArray, ref start, ref stopTime, triggerPositionSubsampleRemainder, out analysisFailure, out analysisFailureMessage);
                timeSpan.Start = start;
                decimal triggerPosition = m_triggerPosition;
                // When interpolation is bypassed, the samples are not shifted, so the subsample
                // remainder is folded into the reported trigger position instead.
                if(m_bypassInterpolation)
                {
                    triggerPosition += triggerPositionSubsampleRemainder;
                }

                if (SendResultToISDB(m_resultArray, timeSpan, stopTime, triggerPosition))
                {
                    status = ProcessDataResult.FullResultsComplete;
                }
                else
                {
                    status = ProcessDataResult.ErrorEncountered;
                }
            }

            if (!analysisFailure)
            {
                // The too-short status is set or cleared only when no other analysis failure was
                // reported.
                MeasurementStatusCondition(StatusEnum.AnalysisFailed.AsInt(), (resultIsTooShort), "Analysis Length too short");
            }

            return status;
        }

        /// <summary>
        /// Maps Trace1 to Trace3 to their results; any other selection returns null.
        /// </summary>
        private IWaveformResult GetWaveformSelection(TraceSelection selection)
        {
            IWaveformResult rval = null;
            switch (selection)
            {
                case TraceSelection.Trace1:
                    rval = Results.Trace1;
                    break;
                case TraceSelection.Trace2:
                    rval = Results.Trace2;
                    break;
                case TraceSelection.Trace3:
                    rval = Results.Trace3;
                    break;
            }
            return rval;
        }

        /// <summary>
        /// The message joins the first two strings from ToStrings with the Hz unit name. Clearing
        /// the condition before setting it replaces any earlier RBW message.
        /// </summary>
        private void AddActualRBWMessage(double actualRBW)
        {
            var rbwString = Parameters.ActualTimeDomainBW.ToStrings(actualRBW);
            string actualRBWMessage = rbwString[0] + rbwString[1] + UnitsType.Hz.ToString();

            MeasurementStatusCondition(StatusEnum.BandwidthRestricted.AsInt(), false);
            MeasurementStatusCondition(StatusEnum.BandwidthRestricted.AsInt(), true, actualRBWMessage);
        }

        /// <summary>
        /// Step table of minimum RBW in Hz, where each threshold must be strictly exceeded. For
        /// example, 15e6 gives 2000, exactly 10e6 gives 1000, and any span up to 9765.625,
        /// including zero or negative, gives 1.
        /// </summary>
        private double GetMinimumRBW(double span)
        {
            // The DSPL libraries support a minimum RBW given a requested span.
            if (span > 60e6)
            {
                return 11000;
            }
            if (span > 40e6)
            {
                return 6000;
            }
            if (span > 20e6)
            {
                return 4000;
            }
            if (span > 10e6)
            {
                return 2000;
            }
            if (span > 5e6)
            {
                return 1000;
            }
            if (span > 2.5e6)
            {
                return 500;
            }
            if (span > 1.25e6)
            {
                return 250;
            }
            if (span > 625000)
            {
                return 125;
            }
            if (span > 312500)
            {
                return 62.5;
            }
            if (span > 156250)
            {
                return 31.25;
            }
            if (span > 78125)
            {
                return 15.625;
            }
            if (span > 39062.5)
            {
                return 7.8125;
            }
            if (span > 19531.25)
            {
                return 3.90625;
            }
            if (span > 9765.625)
            {
                return 1.953125;
            }
            return 1;
        }

        /// <summary>
        /// Rounds log2 of the frequency ratio to the nearest integer. For example, 100e6 / 12e6 =
        /// 8.33, log2 is 3.06, which rounds to 3, giving a factor of 8.
        /// </summary>
        private long GetDecimationFactor(double maxSampleFreq, double sampleFreq)
        {
            double decRatio = maxSampleFreq / sampleFreq;
            long decimationFactorExp = RSAMath.RoundLong(Math.Log(decRatio, 2));
            return (long)Math.Pow(2, decimationFactorExp);
        }

        private void TruncateInvalidValues(FloatArray ar)
        {
            for (int i = 0; i < ar.Count; i++)
            {
                if (ar[i] < MinValidValue)
                {
                    ar[i] = WaveformPoint.InvalidValue;
                }
            }
        }

        /// <summary>
        /// Uses a default chunk size of 1000000 points.
        /// </summary>
        private void InterpolateResultArray(FloatArray resultArray, ref double startX, ref double endX, decimal offset, out bool analysisFailure, out string analysisFailureMessage)
        {
            InterpolateResultArray(resultArray, ref startX, ref endX, offset, 1000000, out analysisFailure, out analysisFailureMessage);
        }

        /// <summary>
        /// Shifts the trace by the subsample trigger offset with cubic Hermite interpolation, in
        /// chunks, then drops the first and last points and moves startX and endX inward by one
        /// increment. Without an offset, or when bypassed, it only drops the end points. Failures
        /// are reported through the out parameters instead of being thrown, except out-of-memory.
        /// </summary>
        private void InterpolateResultArray(FloatArray resultArray, ref double startX, ref double endX, decimal offset, int chunkSize, out bool analysisFailure, out string analysisFailureMessage)
        {
            analysisFailure = false;
            analysisFailureMessage = null;

            try
            {
                int count = resultArray.Count;
                // For example, 1001 points spanning 1e-3 s give an increment of 1e-6 s.
                double increment = (endX - startX) / (count - 1);                

                if (offset != 0 && !m_bypassInterpolation)
                {
                    if (m_interpolator == null)
                    {
                        m_interpolator = new CubicHermiteInterpolation();
                    }

                    if (m_tempArray == null)
                    {
                        m_tempArray = new FloatArray();
                    }

                    // The interpolator reads from the copy and writes into resultArray, so the
                    // source values stay intact while the output is overwritten.
                    m_tempArray.CopyFrom(resultArray);
                    double doffset = (double)offset;
                    int chunkCount = count;
                    int chunkPos = 0;
                    bool done = false;
                    while (!done)
                    {
                        // Chunks overlap. A non-final chunk advances by its size minus 11 and the
                        // final chunk by its size minus 10. For example, 2500000 points in chunks
                        // of 1000000 leave 1500011, then 500022, then 10 remaining, which ends the
                        // loop.
                        int thisChunkSize = chunkCount < chunkSize ? chunkCount : chunkSize;
                        m_interpolator.Interpolate(chunkPos, thisChunkSize, increment, 0, doffset, 10, m_tempArray, resultArray);

                        int endSum = chunkCount < chunkSize ? 10 : 11; // includes partial result for start of next chunk

                        chunkCount -= thisChunkSize - endSum;
                        chunkPos += thisChunkSize - endSum;
                        done = chunkCount <= endSum;
                    }

                    resultArray.Count = count - 2;

                    // With a positive offset, the interpolated output sits one index before the
                    // source index.
                    int comp = offset > 0 ? 1 : 0; // offset by one if forward interpolation is occuring due to a positive offset

                    // Detect the possible boundaries of invalid results
                    for (int i = 1; i < m_tempArray.Count - 1; i++)
                    {
                        if (!IsValueValid(m_tempArray[i])) // interpolation resulted in invalid values
                        {
                            int destIndex = (i - comp);

                            // fill to invalid for prev and current value, because each point is new information

                            if (destIndex > 0)
                            {
                                m_resultArray[destIndex - 1] = WaveformPoint.InvalidValue;
                            }

                            m_resultArray[destIndex] = WaveformPoint.InvalidValue;
                        }
                    }
                }
                else
                {
                    // just copy the values over from the original array
                    // to match the indices of the interpolated arrays, skipping first and last
                    for (int i = 1; i < count - 1; i++)
                    {
                        resultArray[i - 1] = resultArray[i];
                    }

                    // remove first and last entry
                    resultArray.Count = count - 2;
                }

                // Rounded to 15 decimals to keep floating-point residue out of the time axis.
                startX = RSAMath.Round(startX + increment, 15);
                endX = RSAMath.Round(endX - increment, 15);
            }
            catch (DSPLWrapperException ex)
            {
                analysisFailureMessage = ex.Message;
                analysisFailure = true;
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                {
                    throw ex as OutOfMemoryException;
                }

                analysisFailure = true;
            }
        }

        /// <summary>
        /// Without software decimation, only the subsample remainder is returned. With it, the
        /// trigger is snapped to the decimated grid. For example, a 1e-3 s trigger at 1e6 Hz is
        /// sample 1000; minus 8 precharge samples and divided by 4 this gives 248, so the trigger
        /// becomes 248 / 250000 = 9.92e-4 s, and the remainder keeps the original subsample part.
        /// </summary>
        private void GetTrigger(IRecord record, int preChargeSamples, int swDecimationFactor, double samplingFreq, double decimatedSamplingFreq, ref decimal triggerPosition, out decimal triggerRemainder)
        {
            triggerRemainder = GetTriggerPositionSubsampleRemainder(record);
            if (swDecimationFactor != 1)
            {
                decimal baseTime = record.TriggerPosition + triggerRemainder - RSAMath.SafeConvert((double)preChargeSamples / samplingFreq);
                int triggerSampleIndex = RSAMath.RoundInt(record.TriggerPosition * (RSAMath.SafeConvert(samplingFreq)));
                int roundedSampleIndex = RSAMath.RoundInt((double)(triggerSampleIndex - preChargeSamples) / (double)swDecimationFactor);
                decimal decSampleFreq = RSAMath.SafeConvert(decimatedSamplingFreq);
                triggerRemainder = baseTime - ((decimal)roundedSampleIndex / decSampleFreq);
                triggerPosition = (decimal)roundedSampleIndex / decSampleFreq;
            }
        }

        private bool IsValueValid(double x)
        {
            return (x > MinValidValue);
        }

        /// <summary>
        /// Corrects in place at the stored center frequency; nothing happens when no corrector is
        /// set.
        /// </summary>
        private void CorrectTrace(FloatArray trace)
        {
            if (m_traceCorrector != null)
            {
                // Normalize add any calibrations needed to the processed array
                m_traceCorrector.Correct(trace, UnitsType.dBm, m_cf);
            }
        }

        /// <summary>
        /// Feeds one waveform processor when it is enabled or is a math operand, otherwise resets
        /// it to zero points. The shared ref values let a later waveform with the same detection
        /// reuse the decimation done for an earlier one. Sets fullResults to false when this
        /// waveform is incomplete, and returns the decimation factor.
        /// </summary>
        protected int ProcessWaveform(WaveformProcessing wfm, FloatArray result,
                TraceDetection detection, AcquisitionTimeSpan timeSpan, double stopTime,
                ref TraceDetection? decimatedDetection, ref double decimatedStopTime, ref FloatArray decimatedArray,
                ref bool fullResults)
        {
            int decimationFactor = 1;
            if (NeedToProcessWfm(wfm))
            {
                FloatArray destination;
                int decFactor;
                double decStopTime;
                // The last argument to DecimateResultArray is true only when an earlier call
                // already decimated with this detection.
                bool detectionHasChanged = !decimatedDetection.HasValue
                    || decimatedDetection.Value != detection;
                decimationFactor = DecimateResultArray(result, out destination, detection,
                        m_allowDecimation, m_maxOutputCount, timeSpan.Start, stopTime,
                        out decStopTime, m_amplUnits, IsValueValid, out decFactor, !detectionHasChanged);

                if (detectionHasChanged)
                {
                    decimatedDetection = detection;
                    decimatedStopTime = stopTime;
                    decimatedArray = destination;

                    // convert any invalid values to invalid
                    TruncateInvalidValues(decimatedArray);
                }

                // The processor is resized when the decimated point count changes.
                if (decFactor != wfm.Count)
                {
                    wfm.Reset(decFactor);
                }

                // Handle the min/max locations.
                SetMinMax(wfm, detection, decimationFactor);

                // The X axis ends at the stop time saved by whichever call last decimated, not at
                // the undecimated stopTime.
                wfm.SetXScaling(timeSpan.Start, decimatedStopTime, UnitsType.s);
                wfm.AddTrace(decimatedArray, 0, timeSpan, false);

                if (!wfm.FullResultsComplete)
                {
                    fullResults = false;
                }
            }
            else
            {
                wfm.Reset(0);
            }

            return decimationFactor;
        }

        /// <summary>
        /// A disabled waveform still needs processing when it is an operand of the enabled math
        /// trace.
        /// </summary>
        private bool NeedToProcessWfm(WaveformProcessing wfm)
        {
            bool needToProcess;
            needToProcess = false;

            if (wfm.Enabled)
            {
                needToProcess = true;
            }
            else if (m_mathTrace.Enabled && m_mathTrace.IsOperand(wfm.Result))
            {
                needToProcess = true;
            }

            return needToProcess;
        }

        #endregion // Private implementation

    }
}
