/*
 * Runs an AM demodulation measurement on captured IQ records and publishes its trace and scalar
 * results to the ISDB. SetupSource copies the measurement frequency and bandwidth into the RF
 * source settings. Each record then passes from InternalProcessRecord to ProcessWindow to
 * ProcessResult, which demodulates into m_resultArray and m_depthArray, and finally to
 * SendResultToISDB, which decimates and posts the trace. Peak and RMS values reach ProcessWindow
 * from ProcessResult through the shared fields m_pkPls, m_pkNeg, m_pkPk and m_rms, and
 * m_lastFullResultComplete carries the outcome of one window into the next.
 * CreateParamAndResultCells must run before Parameters or Results are read, because both read
 * m_cells.
 */
using System;
using System.Linq;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    internal class AmMeasurement : AnalogDemodVsTimeMeasBase, IAmMeasurement
    {
        #region Private fields

        /// <summary>
        /// Floor for trace points. TruncateInvalidValues replaces points below -200 with
        /// WaveformPoint.InvalidValue, and IsValueValid, which is passed to decimation, accepts
        /// only points above -200. A point of exactly -200 is therefore rejected by the decimation
        /// check but kept by truncation.
        /// </summary>
        private const float MinValidValue = -200f;

        /// <summary>
        /// Created in CreateParamAndResultCells. Parameters, Results and ProcessResult all read it,
        /// so it must be set before any of them run.
        /// </summary>
        private AmCells m_cells;
        /// <summary>
        /// Measurement bandwidth read in SetupSource. InternalProcessRecord compares it with the
        /// acquired bandwidth to set the restricted-bandwidth status message.
        /// </summary>
        private double m_requestedMeasBW;
        /// <summary>
        /// Equal to the requested bandwidth. It is used as the source span and as the span passed
        /// to GetIQDataFromRecordset.
        /// </summary>
        private double m_requestedSpan;
        /// <summary>
        /// Filled by GetSampleFreqAndSpanLimit in SetupSource from the requested span and the
        /// center frequency.
        /// </summary>
        private double m_acqSampleRate;
        private double m_acqSpan;
        private double m_cf;
        private double m_refLevel;
        /// <summary>
        /// Set only by AddSource when the source proxy is an IRFInputSourceSettings. While it is
        /// null, SetupSource skips all source configuration.
        /// </summary>
        private IRFInputSourceSettings m_rfSourceSettings;
        /// <summary>
        /// Set to Percent in SetupSource and passed to DecimateResultArray.
        /// </summary>
        private UnitsType m_amplUnits;

        /// <summary>
        /// Receives the depth output of the Am call and is cleared before each call. Its RMS is
        /// read into m_rms.
        /// </summary>
        private FloatArray m_depthArray = new FloatArray();

        #endregion Private fields

        #region Ctor
        public AmMeasurement(IRSASystem system) : base(system, new AmVsTimeInformation()) { }
        #endregion Ctor

        #region Initialize/Dispose RemotableObject virtuals
        public override void Initialize(IAnalysis analysis)
        {
            base.Initialize(analysis);
          
        }

        /// <summary>
        /// Releases the interpolation objects after the base class. Nulling them lets a second
        /// Dispose skip them and lets InterpolateResultArray rebuild them on demand.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (m_interpolator != null)
            {
                m_interpolator.Dispose();
                m_interpolator = null;
            }
            if (m_interpolationXIn != null)
            {
                m_interpolationXIn.Clear();
                m_interpolationXIn = null;
            }
            if (m_interpolationXOut != null)
            {
                m_interpolationXOut.Clear();
                m_interpolationXOut = null;
            }
        }
        #endregion Initialize/Dispose RemotableObject virtuals

        #region SetupAcquisition Helpers

        /// <summary>
        /// After the base class registers the source, keeps the proxy as RF settings both in the
        /// parameter cells and in a local field. Any other proxy type leaves both untouched.
        /// </summary>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);

            // First cast to specific source settings type and set settings object
            IRFInputSourceSettings inputSource = SourceProxy as IRFInputSourceSettings;

            if (inputSource != null)
            {
                m_paramCells.SourceSettings = inputSource;
                m_rfSourceSettings = inputSource;
            }
        }
        #endregion SetupAcquisition Helpers

        #region Interpolation values (not to be ISDB persisted)

        /// <summary>
        /// Created on first use by InterpolateResultArray when the offset is non-zero, and freed in
        /// Dispose.
        /// </summary>
        private CubicHermiteInterpolation m_interpolator;
        private FloatArray m_interpolationXIn;
        private FloatArray m_interpolationXOut;

        #endregion Interpolation values (not to be ISDB persisted)

        #region AnalogDemodVsTimeMeasBase Overrides

        /// <summary>
        /// Called by base class to do measurement specific analysis setup when analysis is setup.
        /// </summary>
        protected override void SetupSource()
        {
            // Without RF source settings, only BaseSetup runs.
            if (m_rfSourceSettings != null)
            {
                // Reads all the parameter cells inside one ISDB transaction.
                using (Sys.ISDB.BeginTransaction())
                {
                    m_cf = SystemParameters.MeasurementFrequency.Value;

                    m_requestedMeasBW = Parameters.MeasurementBandwidth.Value;

                    //get reference level off spectrum's system parameters
                    m_refLevel = SystemParameters.RFReferenceLevel.GetValue(UnitsType.dBm);

                    m_amplUnits = UnitsType.Percent;
                }

                // The span requested from the source equals the measurement bandwidth, e.g. a 40
                // kHz bandwidth asks for a 40 kHz span.
                m_requestedSpan = m_requestedMeasBW;

                //Setup Base Source settings...

                m_rfSourceSettings.Span.Value = m_requestedSpan;
                m_rfSourceSettings.CenterFrequency.Value = m_cf;
                m_rfSourceSettings.MultipleAcquisitions.Value = false;

                // Returns the sample rate and span the source gives for this span and frequency.
                // SetAnalysisLength is passed the returned span, not the requested one.
                m_rfSourceSettings.GetSampleFreqAndSpanLimit(m_requestedSpan, m_cf,
                    out m_acqSampleRate, out m_acqSpan, out _);

                int count = 100;
                SetAnalysisLength(count, m_acqSpan, m_cf, m_rfSourceSettings);
            }
            // Runs whether or not source settings were configured above.
            BaseSetup();
        }

        public override void SetupComplete()
        {
            base.SetupComplete();
        }

        protected override void CreateParamAndResultCells(out AnalogDemodVsTimeParameterCells paramCells,
          out AnalogDemodVsTimeResultCells resultCells)
        {
            // Builds the AM parameter and result cells under the name "am", then wires the
            // processed waveform to their result trace and trace parameters.
            m_cells = new AmCells(Sys, Analysis, "am", m_measurement);
            paramCells = m_cells.ParameterCells;
            resultCells = m_cells.ResultCells;
            m_processedWaveform.Result = m_cells.ResultCells.ResultTrace;
            m_processedWaveform.ProcessedTraceParameters = m_cells.ParameterCells.TraceParams;
            m_processedWaveform.MultiTraceProcessingParameter = m_cells.ParameterCells.TraceParams.MultiTraceProcessing;
            // No min and max for vs time results - set up the average and min/max results
            m_processedWaveform.SetupMinLocation(null, null);
            m_processedWaveform.SetupMaxLocation(null, null);
            m_processedWaveform.SetupAverage(null);
          }

        /// <summary>
        /// Processes one IQ record. It fetches the record at the requested span, picks the analysis
        /// window, copies that IQ into m_iq and hands it to ProcessWindow. lastInRecordSet is
        /// always true, so every record is treated as the last of its set.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType,
          int dataSourceIndex,
          IRecordSetCollection recordSets, IRecordInformation recordInfo,
          bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            ProcessDataResult result = ProcessDataResult.NoResults;
            lastInRecordSet = true;

            IIQData iqRecord = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, m_requestedSpan);
            // A missing record, or missing RF data settings, ends processing with NoResults before
            // any status is updated.
            if (iqRecord == null)
            {
                return ProcessDataResult.NoResults;
            }

            IRFInputDataSettings iqDataSettings = iqRecord.GetDataSettingsObject() as IRFInputDataSettings;
            if (iqDataSettings == null)
            {
                return result;
            }

            int count = (int)iqDataSettings.AcquisitionSamples;
            // Sample period taken from the data's sampling frequency, e.g. 1 MHz gives 1 µs.
            double deltaT = 1 / iqDataSettings.SamplingFrequency;
            double acqBw = iqDataSettings.AcquisitionBandwidth; 

            // Determine if IQ bandwidth was restricted and set status message appropriately             
            AddBwRestrictedStatusMessage(acqBw, m_requestedMeasBW);

            bool analysisFailure = false;
            int fftLength = 0;
            int lengthMultiple = 0;
            string analysisFailureMessage = null;
            // analysisFailure is still false here, so the window is always requested, with
            // fftLength and lengthMultiple both 0. If this returns false, result stays NoResults.
            if (!analysisFailure && GetAnalysisWindow(iqRecord, deltaT, count, fftLength, 2,
                                      MaxAnalysisLength,
                                      out int analysisStart, out int analysisLength,
                                      out int extractStart, out int extractLength,
                                      out int _, out int _,
                                      out bool completeAnalysisWindow, out double timeOffsetToFirstTp, 0d, lengthMultiple))
            {
                // Extract the IQ to be used in the analysis
                iqRecord.GetData(analysisStart, analysisLength, m_iq);

                // Extract the IQ to be used when post analysis data is required.
                if (m_iq.Count != analysisLength)
                {
                    // If GetData returned fewer samples than the window length, the record yields
                    // NoResults with no status update.
                    return ProcessDataResult.NoResults;
                }

                // Get start reference
                ILancerAnalysisParameters pointsSettings = Analysis.SystemParameters as ILancerAnalysisParameters;
                // Trigger-point timing uses the record's trigger position, while acquisition start
                // and the EXT2 rising edge both use 0. Any other value leaves m_triggerPosition
                // unchanged.
                switch (pointsSettings.AnalysisTiming.StartReference.Value)
                {
                    case TimingReference.TriggerPoint: m_triggerPosition = iqRecord.TriggerPosition; break;
                    case TimingReference.AcquisitionStart: 
                    case TimingReference.EXT2RisingEdge: m_triggerPosition = 0; break;
                }

                AcquisitionTimeSpan timeSpan =
                        new AcquisitionTimeSpan(iqRecord.Timestamp, timeOffsetToFirstTp, extractLength * deltaT, iqRecord.ID, iqRecord.RecordSetID);

                // Time of the last extracted sample, e.g. offset 0 with 1000 samples at 1 µs gives
                // 999 µs. The -1 keeps the stop on the last sample rather than past it.
                double stopTimeTemp = timeOffsetToFirstTp + ((extractLength - 1) * deltaT);

                // Analyze the current window
                decimal offset = 0;
                result = ProcessWindow(iqDataSettings.SamplingFrequency, m_iq, timeSpan, stopTimeTemp,
                                       extractStart, extractLength, offset, out analysisFailure, out analysisFailureMessage);
            }

            // A window with no result from fewer than two IQ samples reports a too-short analysis
            // length. Otherwise the condition follows analysisFailure and its message.
            if ((result == ProcessDataResult.NoResults) && (m_iq.Count < 2))
            {
                MeasurementStatusCondition(ConditionID.AnalysisLength, true, "Analysis Length too short"); 
            }
            else
            {
                MeasurementStatusCondition(ConditionID.AnalysisLength, analysisFailure, analysisFailureMessage);
            }

            return result;
        }


        /// <summary>
        /// Demodulates the length samples of data from start into resultArray, the AM trace, and
        /// into m_depthArray. It then reads the peak values from the trace and the RMS from the
        /// depth array into shared fields that ProcessWindow writes to the result cells.
        /// </summary>
        protected override void ProcessResult(double sampleRate, FloatArray resultArray, IQArray data,
                                              int start, int length, AcquisitionTimeSpan timeSpan)
        {
            double truncFraction;
            CarrierAmpDetect cd;

            using (Sys.ISDB.BeginTransaction())
            {
                ILancerAnalysisParameters pointsSettings = Analysis.SystemParameters as ILancerAnalysisParameters;

                truncFraction = 1;
                // Reads the detection type inside a transaction. Any setting other than Median
                // selects averaging for carrier amplitude detection, and truncFraction is fixed at
                // 1.
                if (m_cells.ParameterCells.CarrierAmplitudeDetectType.Value == CarrierAmplitudeDetect.Median)
                    cd = CarrierAmpDetect.Median;
                else
                    cd = CarrierAmpDetect.Average;
            }

            // AM, Depth
            int bursts;
            double SampleRate = sampleRate;
            int TraceNumber = (int)m_cells.ParameterCells.TraceParams.CurrentProcessedTraceNumber.Value;
            if (m_lastFullResultComplete != ProcessDataResult.PartialResultsComplete)
                TraceNumber = 0;
            // Am and GetAmFmPmResult receive 0 here, whatever the parameter or the last result
            // held.
            TraceNumber = 0;
            //undefined if TotalAM, 0 is default

            resultArray.Clear();
            m_depthArray.Clear();

            // Am also yields m_bursts, which ProcessWindow uses to move the time span start. The
            // second burst output is discarded.
            m_dsplMeas.Am(resultArray, m_depthArray, out m_bursts, out bursts, data, SampleRate, start, length,
                truncFraction, cd, TraceNumber);

            // extract results
            if (resultArray.Count > 0)
            {
                // Only a non-empty trace updates the peak and RMS fields. Otherwise they keep
                // their values from an earlier record.
                m_dsplMeas.GetAmFmPmResult(out m_pkPls, out m_pkNeg,
                                           out _, out m_pkPk,
                                           out _, resultArray, TraceNumber);
                m_dsplMeas.GetAmFmPmResult(out _, out _,
                                           out _, out _,
                                           out m_rms, m_depthArray, TraceNumber);
            }
        }

        /// <summary>
        /// Decimates the trace to the display size and posts it to the processed waveform. When
        /// there are enough points, it also writes trigger position, decimation factor, and
        /// acquisition start and length in one transaction. Returns true when the waveform has its
        /// full result or the measurement is stopped.
        /// </summary>
        protected override bool SendResultToISDB(FloatArray resultArray, AcquisitionTimeSpan timeSpan,
                                                 double stopTime, decimal triggerPosition)
        {
            TraceDetection traceDetectMethod;

            using (Sys.ISDB.BeginTransaction())
            {
                traceDetectMethod = Parameters.TraceParams.Detection.Value;
            }

            FloatArray ar = new FloatArray(0);
            double dfSampleRate = 0;
            int decimationFactor = 0;
            // Below m_minSufficientResultlength, ar stays empty and dfSampleRate and
            // decimationFactor stay 0, so an empty trace is added.
            if (resultArray.Count >= m_minSufficientResultlength)
            {
                decimationFactor = DecimateResultArray(resultArray, out ar,
                            traceDetectMethod, m_allowDecimation, m_maxOutputCount, timeSpan.Start, stopTime,
                            out dfSampleRate, m_amplUnits, IsValueValid);

                // Applied after decimation, so only the points that reach the display are
                // replaced.
                TruncateInvalidValues(ar);
            }

            int count = ar.Count;
            //Reallocate when reset (e.g. file re-loaded) or "first trace" happens
            if (ResetTracesPending || m_lastFullResultComplete != ProcessDataResult.PartialResultsComplete)
            {
                if (count != m_processedWaveform.Count)
                    m_processedWaveform.Reset(count);
                ResetTracesPending = false;
            }

            bool lastProcessResultComplete = true;

            //set trace horizontal scaling
            if (resultArray.Count >= m_minSufficientResultlength)
            {
                m_processedWaveform.SetXScaling(timeSpan.Start, dfSampleRate, UnitsType.s);
            }

            m_processedWaveform.AddTrace(ar, 0, timeSpan, false);

            //Prevent the last result from sticking when now recieving zero result arrays
            if (resultArray.Count < m_minSufficientResultlength && m_lastFullResultComplete == ProcessDataResult.PartialResultsComplete)
            {
                IWaveform waveform = m_cells.ResultCells.ResultTrace.GetValue();
                waveform.SetCount(0);
                m_processedWaveform.Result.SetValue(waveform, AcquisitionTimeSpan.InvalidTimeSpan);
            }

            // An enabled waveform that has not yet gathered full results makes the return value
            // false, unless the measurement is stopped.
            if (m_processedWaveform.Enabled && !m_processedWaveform.FullResultsComplete)
            {
                lastProcessResultComplete = false;
            }

            if (resultArray.Count >= m_minSufficientResultlength)
            {
                using (Sys.ISDB.BeginTransaction())
                {
                    Results.TriggerPosition.SetValue((double)triggerPosition, timeSpan);
                    m_processedWaveform.SetValue(timeSpan);
                    m_paramCells.DecimationFactorParameter.Value = decimationFactor;
                    m_paramCells.AcquisitionStart.SetValue(timeSpan.Start, UnitsType.s);
                    m_paramCells.AcquisitionLength.SetValue(stopTime - timeSpan.Start, UnitsType.s);
                }
            }

            ar.Clear();

            return Stopped ? true : lastProcessResultComplete;
        }

        #endregion AnalogDemodVsTimeMeasBase Overrides

        #region IAmMeasurement members

        /// <summary>
        /// Both properties read m_cells, which stays null until CreateParamAndResultCells runs.
        /// </summary>
        public IAmParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public IAmResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #endregion IAmMeasurement members

        #region Helper Methods


        /// <summary>
        /// Returns the measurement bandwidth as the span. The outputs are fixed at 0, with a
        /// decimation factor of 1, and are never computed.
        /// </summary>
        private double GetRequestedSpan(out double maxSpanOut, out double maxSampleFreqOut,
            out long decimationFactorOut, out double sampleFreqOut)
        {
            double requestedSpan = -1;

            //default out parameters
            maxSpanOut = maxSampleFreqOut = sampleFreqOut = 0;
            decimationFactorOut = 1;

            requestedSpan = SystemParameters.MeasurementBandwidth.Value;
            return requestedSpan;
        }

        /// <summary>
        /// This is the "Process Record" function.  The methodology of this routine should not change
        /// regardless of the measurement being computed.
        /// </summary>
        /// <param name="iqArray">Acquisition IQ data to process.</param>
        /// <param name="triggerPositionSubsampleRemainder">
        /// Subsample remainder for trigger position if computing on trigger sample.  It will be zero
        /// if the result array start is any other sample besides the trigger sample, if computing
        /// on the trigger sample, it may be non-zero.  The value is in Seconds, not percentage of
        /// sample time.
        /// </param>
        /// <param name="analysisFailure">
        /// True if the analysis calls terminted with an analysis failure exception; False if the
        /// analysis completed W/O any exceptions.
        /// </param>
        private ProcessDataResult ProcessWindow(double sampleRate, IQArray iqArray, AcquisitionTimeSpan timeSpan, double stopTime,
          int analysisStart, int analysisLength,
          decimal triggerPositionSubsampleRemainder,
          out bool analysisFailure, out string analysisFailureMessage)
        {
            ProcessDataResult result = ProcessDataResult.NoResults;
            analysisFailure = false;
            analysisFailureMessage = null;

            // A window longer than the IQ array returns NoResults without touching status, cells
            // or m_lastFullResultComplete.
            if (analysisLength > iqArray.Count)
            {
                return result;
            }

            // A DSPL failure records its message. Any other exception sets the failure flag with
            // no message.
            try
            {
                ProcessResult(sampleRate, m_resultArray, iqArray, analysisStart, analysisLength,
                              timeSpan);
            }
            catch (DSPLWrapperException exc)
            {
                analysisFailureMessage = exc.Message;
                analysisFailure = true;
            }
            catch (Exception)
            {
                analysisFailure = true;
            }

            bool emptyResultArray = (m_resultArray.Count == 0);
            bool lessThanTwoResults = (m_resultArray.Count < 2);
            // Fewer than two result points raises the Analysis Length condition. With two or more,
            // the condition is left for InternalProcessRecord to set.
            if (!analysisFailure)
            {
                if (emptyResultArray)
                {
                    MeasurementStatusCondition(ConditionID.AnalysisLength, emptyResultArray, "Analysis Length too short");
                }
                else if (m_resultArray.Count == 1)
                {
                    MeasurementStatusCondition(ConditionID.AnalysisLength, true, "Analysis Length too short");
                }
                else if (lessThanTwoResults)
                {
                    MeasurementStatusCondition(ConditionID.AnalysisLength, lessThanTwoResults, "Analysis Length too short");
                }
            }

            if (!analysisFailure)
            {
                // When Am returned a different number of points than the window held, the time
                // span is rebuilt from the result count and moved by m_bursts samples. Example: at
                // 1 MHz with 500 points and m_bursts 10, the length is 500 µs, the start moves 10
                // µs and the stop is start plus 499 µs.
                if (m_resultArray.Count != analysisLength && m_resultArray.Count >= m_minSufficientResultlength)
                {
                    double sr = sampleRate;
                    double dt = 1d / sr;

                    timeSpan.Length = m_resultArray.Count * dt;
                    timeSpan.Start += m_bursts * dt;
                    stopTime = timeSpan.Start + ((m_resultArray.Count - 1) * dt); // `- 1` so that we don't reported the start of the next sample
                }

                // The scalar results are written together in one transaction, or all invalidated
                // when the trace is too short. RMS_or_TotalAM gets half the peak-to-peak value,
                // and PkPk_2 gets m_rms from the depth array.
                using (Sys.ISDB.BeginTransaction())
                {
                    if (m_resultArray.Count >= m_minSufficientResultlength)
                    {
                        m_resultCells.PkPls.SetValue(m_pkPls, timeSpan);
                        m_resultCells.PkNeg.SetValue(m_pkNeg, timeSpan);
                        m_resultCells.RMS_or_TotalAM.SetValue(m_pkPk / 2, timeSpan);
                        m_resultCells.PkPk_2.SetValue(m_rms, timeSpan);
                    }
                    else
                    {
                        m_resultCells.PkPls.Invalidate();
                        m_resultCells.PkNeg.Invalidate();
                        m_resultCells.RMS_or_TotalAM.Invalidate();
                        m_resultCells.PkPk_2.Invalidate();
                    }
                }

                // A true return from SendResultToISDB means full results, otherwise partial. On
                // analysis failure, result stays NoResults and nothing is sent.
                if (SendResultToISDB(m_resultArray, timeSpan, stopTime, m_triggerPosition))
                {
                    result = ProcessDataResult.FullResultsComplete;
                }
                else
                {
                    result = ProcessDataResult.PartialResultsComplete;
                }
            }

            // store process data result
            m_lastFullResultComplete = result;
            return result;
        }

        /// <summary>
        /// Maps Trace1 to Trace3 onto the matching result traces. Any other selection returns null.
        /// </summary>
        private IWaveformResult GetWaveformSelection(TraceSelection selection)
        {
            IWaveformResult waveformResult = null;
            switch (selection)
            {
                case TraceSelection.Trace1: waveformResult = Results.Trace1; break;
                case TraceSelection.Trace2: waveformResult = Results.Trace2; break;
                case TraceSelection.Trace3: waveformResult = Results.Trace3; break;
            }
            return waveformResult;
        }

        /// <summary>
        /// Rounds the base-2 logarithm of the sample-rate ratio with RSAMath.RoundLong and returns
        /// 2 raised to that power. Example: 112 MHz over 14 MHz gives a ratio of 8, a logarithm of
        /// 3 and a factor of 8.
        /// </summary>
        private long GetDecimationFactor(double maxSampleFreq, double sampleFreq)
        {
            double rawDecimation = maxSampleFreq / sampleFreq;
            long powers = RSAMath.RoundLong(Math.Log(rawDecimation, 2.0));
            double decFactor = Math.Pow(2.0, powers);
            return (long)decFactor;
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
        /// Trims one sample's width from each end of the trace's x-range. With a non-zero offset,
        /// the values are instead resampled in place at x plus the offset by cubic Hermite
        /// interpolation, and only startX and endX move inward while the count stays. Example
        /// without an offset: 5 points from 0 to 4 give a step of 1, and the middle 3 points
        /// remain, spanning 1 to 3.
        /// </summary>
        private void InterpolateResultArray(FloatArray resultArray,
                                            ref double startX, ref double endX,
                                            decimal offset)
        {
            int count = resultArray.Count;
            double step = (endX - startX) / (count - 1);
            if (offset != 0)
            {
                if (m_interpolator == null)
                {
                    m_interpolator = new CubicHermiteInterpolation();
                }
                if (m_interpolationXIn == null)
                {
                    m_interpolationXIn = new FloatArray();
                }
                if (m_interpolationXOut == null)
                {
                    m_interpolationXOut = new FloatArray();
                }

                double delta = (double)offset;
                m_interpolationXIn.Count = count;
                m_interpolationXOut.Count = count;

                for (int i = 0; i < count; i++)
                {
                    double x = startX + i * step;
                    m_interpolationXIn[i] = (float)x;
                    m_interpolationXOut[i] = (float)(x + delta);
                }
                m_interpolator.Interpolate(m_interpolationXIn, resultArray, m_interpolationXOut, resultArray, true);

                // trim off the first and last samples
                startX += step;
                endX -= step;
            }
            else
            {
                // trim off the first and last samples
                for (int i = 1; i < count - 1; i++)
                {
                    resultArray[i - 1] = resultArray[i];
                }
                resultArray.Count = count - 2;
                startX += step;
                endX -= step;
            }
        }

        private bool IsValueValid(double x)
        {
            return x > MinValidValue;
        }
        #endregion Helper Methods
    }
}
