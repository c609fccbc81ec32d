using System;
using System.Linq;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;                         //  RF INPUT interfaces
using Zalrotor.RF.RSA.Server;                             //  InstrumentStateDatabase class
using System.IO;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Base class for demodulation-versus-time measurements. Subclasses create the cells and fill
    /// m_resultArray in ProcessResult, and this class handles windowing, status messages,
    /// decimation and publishing results.
    /// </summary>
    internal abstract partial class AnalogDemodVsTimeMeasBase : MeasurementBase, IAcceptLowerSpan
    {
        protected const int MaxAnalysisLength = 500000;
        protected const int MinAnalysisLength = 2;

        static Type[] s_supportSources = new Type[]{typeof(IRFInputSourceSettings)};
        private IsdbNotifyHelper m_notifyHelper;
        protected IAnalogDemodVsTimeMeasurementInformation m_measurement;
        protected AnalogDemodVsTimeParameterCells m_paramCells;
        protected AnalogDemodVsTimeResultCells m_resultCells;
        protected decimal m_triggerPosition;
        // Individual code paths copy data into the preallocated arrays and then call the appropriate DSP processing
        // before calling the common SendResultToISDB method (which also calls the decimation).
        protected AmFmPm m_dsplMeas;                   // Instance of the DSPL am/fm/pm measurement wrapper class
        protected WaveformProcessing m_processedWaveform;
        protected IQArray m_iq = new IQArray();
        protected FloatArray m_resultArray = new FloatArray();
        private FloatArray m_decimationArray = new FloatArray();
        protected AcquisitionTimeSpan m_timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
        protected bool m_allowDecimation;
        protected int m_maxOutputCount;
        private double m_requestedSpan;
        private double m_requestedMeasBW;
        private double m_acqSampleRate;
        private double m_acqSpan;
        protected double m_pkPls;
        protected double m_pkNeg;
        protected double m_rms;
        protected double m_pkPk;
        protected int m_bursts;
        protected ProcessDataResult m_lastFullResultComplete;
        protected double m_frequencyErrAvgHz;
        protected double m_phaserrAvgDeg;
        protected int m_minSufficientResultlength;
        protected double m_HorizontalStart;                     // Horizontal Start of the screen
        protected double m_HorizontalScale;                     // Horizontal between start & stop
        protected double m_HorizontalStop;                      // Horizontal stop point on the screen

        public AnalogDemodVsTimeMeasBase(IRSASystem system, IAnalogDemodVsTimeMeasurementInformation measurement)
          : base(system)
        {
            m_measurement = measurement;
            // Starts as COMPLETE so that the first result resizes the processed waveform.
            m_lastFullResultComplete = ProcessDataResult.FullResultsComplete;
            m_minSufficientResultlength = 2;
            m_HorizontalStart = 0;
            m_HorizontalScale = 1e-3;
            m_HorizontalStop = 0;
        }

        public override IMeasurementViewInformation Type 
        { 
            get 
            {
                return m_measurement.MeasViewInformation;
            } 
        }

        #region INotifyingDisposable implementation overrides

        public override Type[] SupportedSourcesSettings 
        { 
            get 
            {
                return s_supportSources;
            }
        }

        public override void Initialize(IAnalysis analysis)
        {
            // The DSP wrapper, the waveform processor and the notification helper are registered
            // for disposal before base initialization.
            MakeDisposable(m_dsplMeas = new AmFmPm());
            MakeDisposable(m_processedWaveform = new WaveformProcessing());
            MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());
            base.Initialize(analysis);
        }
        #endregion

        public override void ResetTraces()
        {
            base.ResetTraces();
            m_processedWaveform.ResetProcessing();
        }

        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get { return AvailableMarkerCapabilities.MinimumMaximum | AvailableMarkerCapabilities.NextRightLeft | AvailableMarkerCapabilities.NextSmallerLarger; }
        }

        public virtual bool Enabled { get { return true; } }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            CreateParamAndResultCells(out m_paramCells, out m_resultCells);
            collection.AddChild(m_paramCells);
            collection.AddChild(m_resultCells);
            // LoadFromMarker is optional, and it is watched only when the parameter cells provide
            // it.
            if (m_paramCells.LoadFromMarker != null)
            {
                m_notifyHelper.Add(m_paramCells.LoadFromMarker, LoadFromMarkerChanged, false);
                m_notifyHelper.Initialize();
            }
        }

        public override void Setup()
        {
            base.Setup();
            SetupSource();
        }

        private void LoadFromMarkerChanged(object sender, EventArgs e)
        {
            if (m_paramCells.LoadFromMarker.Value && m_paramCells.LoadFromMarker.Value)
            {
                IAnalysisParameters analysisParams = Analysis.SystemParameters as ILancerAnalysisParameters;
                IAnalysisInternal analysishelper = Analysis as IAnalysisInternal;
                bool primaryAnalysis = analysishelper.PrimaryAnalysis;

                if (analysisParams != null)
                {
                }
                // Resets the flag so that the cell acts as a one-shot trigger.
                m_paramCells.LoadFromMarker.SetValue(false);
            }
        }

        /// <summary>
        /// Does the following tasks for processed output of DSP:
        ///     1. Decimate FloatArray data
        ///     2. Update activeTraceData's static time parameters.
        ///     3. Add decimated trace.
        ///     4. Sets metadata and calculates trace statistics.
        ///     5. Sends output to the ISDB and processedWaveform (outer layer).
        /// </summary>
        /// <param name="resultArray">FloatArray of processed DSP output.</param>
        /// <param name="timeSpan">Time span associated with output.</param>
        /// <param name="stopTime">Absolute stop time of measured span.</param>
        /// <param name="triggerPosition">See GetAnalysisWindow() DocString.</param>
        /// <returns>Whether or not the measurement has completed.</returns>
        protected virtual bool SendResultToISDB(FloatArray resultArray, AcquisitionTimeSpan timeSpan,
            double stopTime, decimal triggerPosition)
        {
            FloatArray decimatedArray;
            double decimatedStopTime = 0;
            TraceDetection detection = m_paramCells.TraceParams.Detection.Value;
            int decimationFactor = 0;

            // Decimation also naturally attaches metadata about the waveform constants for a subsequent waveform trace.
            if (resultArray.Count >= m_minSufficientResultlength)
            {
                decimationFactor = DecimateResultArray(
                    input: resultArray,
                    output: out decimatedArray,
                    detection: detection,
                    allowDecimation: m_allowDecimation,
                    maxOutputCount: m_maxOutputCount,
                    startTime: timeSpan.Start,
                    stopTime: stopTime,
                    decimatedStopTime: out decimatedStopTime,
                    yUnits: m_measurement.VerticalUnits,
                    validator: null);
            }
            else
            {
                decimatedArray = new FloatArray(0);
            }

            // The processed waveform is resized only on a pending trace reset, or after a result
            // that was not INCOMPLETE. This way, accumulation across INCOMPLETE passes keeps its
            // length.
            if (ResetTracesPending || m_lastFullResultComplete != ProcessDataResult.PartialResultsComplete)
            {
                if (decimatedArray.Count != m_processedWaveform.Count)
                {
                    m_processedWaveform.Reset(decimatedArray.Count);
                }
                ResetTracesPending = false;
            }

            // AT-5041 : Store processed waveform with xScale info to be used in Junk File Debug Message
            // only for the minimum valid length.
            if (resultArray.Count >= m_minSufficientResultlength)
            {
                m_processedWaveform.SetXScaling(timeSpan.Start, decimatedStopTime, UnitsType.s);
            }  
            m_processedWaveform.AddTrace(decimatedArray, 0, timeSpan, false);
            // If the previous pass was INCOMPLETE and this result is too short, an empty trace is
            // published so the display shows the failure instead of stale data.
            if (resultArray.Count < m_minSufficientResultlength && m_lastFullResultComplete == ProcessDataResult.PartialResultsComplete)
            {
                IWaveform waveform = m_resultCells.ResultTrace.GetValue();
                waveform.SetCount(0);
                m_processedWaveform.Result.SetValue(waveform, AcquisitionTimeSpan.InvalidTimeSpan);
            }
            
            // Not enough samples or zero power bursts, don't stop.  The exception for
            // m_lastFullResultComplete == INCOMPLETE allows the UI to update with failure,
            // but such cases should not be considered complete.
            if (resultArray.Count >= m_minSufficientResultlength)
            {
                // Cells are written in one transaction so that the trigger position, the waveform
                // and the horizontal settings appear together for one time span.
                using (Sys.ISDB.BeginTransaction())
                {
                    m_resultCells.TriggerPosition.SetValue((double)triggerPosition, timeSpan);
                    m_processedWaveform.SetValue(timeSpan);
                    m_paramCells.DecimationFactorParameter.Value = decimationFactor;

                    //Section of code calculates the Horizontal Start & Horizontal Scale to display smaller waveforms
                    //Horizontal Start is start time for waveform with margin and Horizontal Scale is difference between Horizontal stop and Horizontal Start
                    m_paramCells.AcquisitionStart.SetValue(m_HorizontalStart, UnitsType.s);
                    m_paramCells.AcquisitionLength.SetValue(m_HorizontalScale, UnitsType.s);

                    if (m_paramCells.CarrierFrequencyDetection != null && m_paramCells.CarrierFrequencyDetection.Value)
                    {
                        m_paramCells.FrequencyOffset.SetValue(m_frequencyErrAvgHz);
                    }
                    if (m_paramCells.PhaseDetection != null && m_paramCells.PhaseDetection.Value &&
                        m_paramCells.PhaseOffset != null)
                    {
                        m_paramCells.PhaseOffset.SetValue(m_phaserrAvgDeg);
                    }
                }
            }
            // decimatedArray may be m_decimationArray or the caller's result array itself, and
            // both are emptied here.
            decimatedArray.Clear();
            // The method returns true when the measurement is stopped or when the processed
            // waveform reports that its full results are complete.
            return Stopped || m_processedWaveform.FullResultsComplete;
        }

        protected virtual void SetupSource()
        {
            double centerFreq = 0.0;
            SourceInterfaces source = GetSource(typeof(IRFInputSourceSettings));
            if (source != null)
            {
                using (Sys.ISDB.BeginTransaction())
                {
                    centerFreq = SystemParameters.MeasurementFrequency.Value;
                    m_requestedMeasBW = m_paramCells.MeasurementBandwidth.Value;
                }
                IRFInputSourceSettings rfInputSettings = source.Settings as IRFInputSourceSettings;
                // The requested span is set equal to the measurement bandwidth. The span actually
                // obtained, and the sample rate, are read back from the source limits.
                m_requestedSpan = m_requestedMeasBW;
                rfInputSettings.Span.Value = m_requestedSpan;
                rfInputSettings.CenterFrequency.Value = centerFreq;
                rfInputSettings.MultipleAcquisitions.Value = false;

                double minSpan;             // throw away
                rfInputSettings.GetSampleFreqAndSpanLimit(m_requestedSpan, centerFreq, out m_acqSampleRate, out m_acqSpan, out minSpan);

                m_paramCells.AcqBW.Value = m_acqSpan;

                // The analysis length passed to SetAnalysisLength is fixed at 100 here.
                int analysisLength = 100;

                SetAnalysisLength(analysisLength, m_acqSpan, centerFreq, rfInputSettings);
            }
            // BaseSetup runs even without an RF source, so the decimation settings always follow
            // the maximum trace points cell.
            BaseSetup();
        }

        /// <summary>
        /// This method is used by both the analog demod and media measurements to process analysis window.
        /// Returns the processing result of the DSP code.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex,
            IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet,
            out bool lastInRecordSet)
        {
            ProcessDataResult result = ProcessDataResult.NoResults;

            lastInRecordSet = true;

            // A missing record or missing RF data settings cancel processing for this record.
            IIQData record = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, m_requestedSpan);
            if (record == null)
                return ProcessDataResult.NoResults;
            IRFInputDataSettings inData = record.GetDataSettingsObject() as IRFInputDataSettings;
            if (inData == null)
                return result;

            double acqBW = inData.AcquisitionBandwidth;
            // Raises a status when the acquired bandwidth is narrower than the requested
            // measurement bandwidth.
            AddBwRestrictedStatusMessage(acqBW, m_requestedMeasBW);

            // pass in analysis window to DSP code
            int fullRecordLength = (int)inData.AcquisitionSamples;
            double sampleDelta = 1 / inData.SamplingFrequency;
            m_paramCells.SampleFrequency.Value = inData.SamplingFrequency;

            int analysisWindowIndex, analysisWindowLength, requestedAnalysisLength;
            int analysisStart, analysisLength, activeRecordLength;
            bool firstSubRecord;
            double analysisStartTime;
            double stopTime;

            // Retrieve a coherent analysis window starting after the final
            // RF retuning transient and not containing an NRT.
            if (GetAnalysisWindow(record, sampleDelta, fullRecordLength, 0, MinAnalysisLength, MaxAnalysisLength,
                out analysisWindowIndex, out analysisWindowLength, out analysisStart, out analysisLength,
                out requestedAnalysisLength, out activeRecordLength, out firstSubRecord, out analysisStartTime, 0.0))
            {
                record.GetData(analysisWindowIndex, analysisWindowLength, m_iq);
                // A short read cancels processing instead of analysing a partial window.
                if (m_iq.Count != analysisWindowLength)
                {
                    return ProcessDataResult.NoResults;
                }

                ILancerAnalysisParameters lancerParams = Analysis.SystemParameters as ILancerAnalysisParameters;

                // The trigger position is taken from the record only for a trigger reference. Any
                // other reference not listed keeps the previous value.
                switch (lancerParams.AnalysisTiming.StartReference.Value)
                {
                    case TimingReference.TriggerPoint:
                        m_triggerPosition = record.TriggerPosition;
                        break;
                    case TimingReference.AcquisitionStart:
                    case TimingReference.EXT2RisingEdge:
                        m_triggerPosition = 0;
                        break;
                }

                m_timeSpan.TimeReference = record.Timestamp;
                m_timeSpan.Start = analysisStartTime;
                m_timeSpan.Length = analysisLength * sampleDelta;
                m_timeSpan.RecordId = record.ID;
                m_timeSpan.RecordSetId = record.RecordSetID;
                // The stop time is the time of the last sample, one sample spacing short of start
                // plus length. Example: 1000 samples at 1 µs starting at 0 stop at 999 µs.
                stopTime = analysisStartTime + (analysisLength - 1) * sampleDelta;

                //Section of code calculates the Horizontal Start & Horizontal Scale to display smaller waveforms
                //Horizontal Start is start time for waveform with margin and Horizontal Scale is difference between Horizontal stop and Horizontal Start
                m_HorizontalStart = m_timeSpan.Start;
                m_HorizontalScale = m_timeSpan.Length;
                m_HorizontalStop = m_HorizontalStart + m_HorizontalScale;

                result = ProcessAnalysisWindow(inData.SamplingFrequency, m_iq, m_timeSpan, stopTime, analysisStart, analysisLength);
            }

            return result;
        }

        /// <summary>
        /// Separation of method from InternalProcessRecord to help reprocess (historic store)
        /// analysis window (by seeking an absolute analysis window as return by GetAnalysisWindow)
        /// multiple times.
        /// </summary>
        /// <returns>Results for process analysis window based on core DSPL processing</returns>
        protected ProcessDataResult ProcessAnalysisWindow(double sampleRate,IQArray iqArray, AcquisitionTimeSpan timeSpan, double stopTime,
            int analysisStart, int analysisLength)
        {
            ProcessDataResult result = ProcessDataResult.NoResults;
            bool hasException = false;
            string exceptionString = null;
            
            // Sanity for when the caller requests an additional decimation of the IQArray
            if (analysisLength > iqArray.Count)
            {
                return result;
            }

            try
            {
                ProcessResult(sampleRate, m_resultArray, iqArray, analysisStart, analysisLength, timeSpan);
            }
            catch (DSPLWrapperException e)
            {
                exceptionString = e.Message;
                hasException = true;
            }
            catch (System.Exception ex)
            {
                // Out-of-memory failures are rethrown. Any other exception becomes a DSP error
                // status with no message text.
                if (ex is OutOfMemoryException)
                    throw;
                hasException = true;
            }

            // An empty result is reported as no carrier, and a non-empty result shorter than
            // m_minSufficientResultlength is reported as too short. Exactly one point gets its own
            // message.
            bool noCarrier = (m_resultArray.Count == 0);                                    // Amplitude squelch error
            bool insufficientSamples = m_resultArray.Count < m_minSufficientResultlength && !noCarrier;    // Insufficient burst length error
            // Each status is set or cleared on every call, so a message from an earlier record
            // goes away once the condition no longer holds.
            if (hasException)
            {
                MeasurementStatusCondition(MeasurementStatus.DSP_STATUS_ERROR, hasException, exceptionString);
            }
            else
            {
                if (noCarrier)
                {
                    MeasurementStatusCondition(MeasurementStatus.DSP_STATUS_ERROR, noCarrier,
                        "No burst detected. Check Threshold setting");
                }
                else if (m_resultArray.Count == 1) // 1 is an invalid result because trace viewer cannot view it
                {
                    MeasurementStatusCondition(MeasurementStatus.DSP_STATUS_ERROR, true,
                        "Burst length too short. Burst not detected");
                }
                else
                {
                    MeasurementStatusCondition(MeasurementStatus.DSP_STATUS_ERROR, insufficientSamples,
                        "Analysis Length too short");
                }
            }

            // After an exception, no cells are updated and the result stays CANCELED. That
            // CANCELED is still stored in m_lastFullResultComplete.
            if (!hasException)
            {
                if(m_resultArray.Count != iqArray.Count && m_resultArray.Count >= m_minSufficientResultlength) {

                    // The analysis and trace starting time issues come from the dsp, because it has some padding with 
                    // synchronizing with the signal. On the C side, we previously thought they were negligible. On the C# side,
                    // we will compensate for it.
                    // The starting location of the first frame found in a burst will be estimated. Adjustment will be made for 
                    // displaying and time result calculations.

                    double deltaT = 1.0 / sampleRate;
                    // The DSP output can be shorter than the IQ window, so the time span is
                    // rebuilt from the output count. The start moves forward by m_bursts samples,
                    // the offset of the first frame that ProcessResult found. Example: at 1 MHz
                    // with m_bursts 250, the start shifts by 250 µs.
                    timeSpan.Length = (m_resultArray.Count) * deltaT;
                    timeSpan.Start = timeSpan.Start + (m_bursts) * deltaT;
                    stopTime = timeSpan.Start + (m_resultArray.Count - 1) * deltaT;

                    //Section of code calculates the Horizontal Start & Horizontal Scale to display smaller waveforms
                    //Horizontal Start is start time for waveform with margin and Horizontal Scale is difference between Horizontal stop and Horizontal Start
                    // Also added new OR condition for FM demod to get correct waveform display
                    if (m_paramCells.PhaseOffset != null || m_resultArray.Count + 1 != iqArray.Count)
                    {
                        // Adds one eighth of the trace length as a margin on each side. Example: a
                        // 1 ms trace starting at 2 ms is shown from 1.875 ms to 3.125 ms, a scale
                        // of 1.25 ms.
                        double margin = (timeSpan.Length) / 8;
                        m_HorizontalStart = timeSpan.Start - margin;
                        m_HorizontalStop = stopTime + margin;
                        m_HorizontalScale = m_HorizontalStop - m_HorizontalStart;
                    }
                }

                // When we have a valid process result, set ISDB cells with their values.
                using (Sys.ISDB.BeginTransaction())
                {
                    if (m_resultArray.Count >= m_minSufficientResultlength)
                    {
                        m_resultCells.PkPls.SetValue(m_pkPls, timeSpan);
                        m_resultCells.PkNeg.SetValue(m_pkNeg, timeSpan);
                        m_resultCells.RMS_or_TotalAM.SetValue(m_rms, timeSpan);
                        m_resultCells.PkPk.SetValue(m_pkPk, timeSpan);
                        m_resultCells.PkPk_2.SetValue(m_pkPk / 2, timeSpan);
                        m_resultCells.FrequencyOffsetOut.SetValue(m_frequencyErrAvgHz, timeSpan);
                        // FrequencyOffsetOut is already set unconditionally above, so this branch
                        // writes the same value again.
                        if (m_paramCells.CarrierFrequencyDetection.Value)
                        {
                            m_resultCells.FrequencyOffsetOut.SetValue(m_frequencyErrAvgHz, timeSpan);
                        }
                        m_resultCells.CarrierFrequencyDetectionOut.SetValue(m_paramCells.CarrierFrequencyDetection.Value);
                    }
                    else
                    {
                        m_resultCells.PkPls.Invalidate();
                        m_resultCells.PkNeg.Invalidate();
                        m_resultCells.RMS_or_TotalAM.Invalidate();
                        m_resultCells.PkPk.Invalidate();
                        m_resultCells.PkPk_2.Invalidate();
                        m_resultCells.FrequencyOffsetOut.Invalidate();
                    }
                }
                if (SendResultToISDB(
                        resultArray: m_resultArray,
                        timeSpan: timeSpan,
                        stopTime: stopTime,
                        triggerPosition: m_triggerPosition))
                {
                    result = ProcessDataResult.FullResultsComplete;
                }
                else
                {
                    result = ProcessDataResult.PartialResultsComplete;
                }
            }
            // The stored result controls on the next call whether SendResultToISDB resizes the
            // waveform and whether it blanks the trace for a short result.
            return m_lastFullResultComplete = result;
        }

        /// <summary>
        /// Decimates result array, stores into output parameter iff decimation as needed.
        /// Otherwise output can be considered the same reference as input.
        /// </summary>
        protected int DecimateResultArray(FloatArray input, out FloatArray output, TraceDetection detection, bool allowDecimation,
            int maxOutputCount, double startTime, double stopTime, out double decimatedStopTime, UnitsType yUnits,
            ValueValidationDelegate validator)
        {
            int decimationInterval = 1;
            double originalDx, decimatedDx;

            // Decimation happens only when it is allowed and the trace is longer than the point
            // limit. When it is not allowed, a capped copy is made instead, and otherwise the
            // input is passed through unchanged. The return value is 1 unless Decimate runs.
            if (allowDecimation && input.Count > maxOutputCount)
            {
                output = m_decimationArray;
                // Sample spacing of the undecimated trace across the analysed interval, derived
                // from its end times rather than from the sample rate. Example: start 0 and stop
                // 0.999 ms over 1000 points gives a spacing of 1 µs. An input of one point divides
                // by zero here.
                originalDx = (stopTime - startTime) / (input.Count - 1);
                WaveformDecimate.DecimationMethod method = WaveformDecimate.DecimationMethod.MinMax;
                // Detection modes not listed keep the two-point min/max peak method that was set
                // above.
                switch (detection)
                {
                    case TraceDetection.Average:
                        method = WaveformDecimate.DecimationMethod.MinMax;
                        break;
                    case TraceDetection.PositiveAndNegativePeak:
                        method = WaveformDecimate.DecimationMethod.MinMax;
                        break;
                    case TraceDetection.PositivePeak:
                        method = WaveformDecimate.DecimationMethod.Max;
                        break;
                    case TraceDetection.NegativePeak:
                        method = WaveformDecimate.DecimationMethod.Min;
                        break;
                }
                decimationInterval = WaveformDecimate.Decimate(input, output, maxOutputCount, method, yUnits, validator);
                // Samples at the tail that did not fill a whole decimation interval; the displayed
                // stop time is pulled back by that many original spacings. Example: 1003 points
                // with an interval of 10 and 100 outputs leave 3 samples, so the stop moves 3
                // spacings earlier.
                int samplesRemoved = input.Count - output.Count * decimationInterval;
                decimatedStopTime = stopTime - samplesRemoved * originalDx;
            }
            else if (!allowDecimation)
            {
                // In this case, the output cannot be the same memory as the input (as it is aligned to
                // some end point, and so overlapping with the input array's backing memory does not
                // make sense)
                output = m_decimationArray;
                decimatedDx = (stopTime - startTime) / (input.Count - 1);
                // The copy is capped at MaxAnalysisLength points, and the stop time is recomputed
                // from the copied count so the x axis matches the shortened trace.
                output.Count = Math.Min(MaxAnalysisLength, input.Count);
                output.CopyFrom(input, output.Count);
                decimatedStopTime = startTime + (output.Count - 1) * decimatedDx;
            }
            else // No decimation
            {
                // The output is the same array as the input here, so clearing the output later
                // also empties the caller's result array.
                output = input;
                decimatedStopTime = stopTime;
            }
            return decimationInterval;
        }

        /// <summary>
        /// Base measurement setup functionality
        /// </summary>
        protected void BaseSetup()
        {
            MaxTracePointsHelper.GetInfo(m_paramCells.MaximumTracePoints.Value, 
                out m_allowDecimation, out m_maxOutputCount);
        }

        /// <summary>
        /// Adds status message if device is not capable of recording IQ Data for desired bandwidth.
        /// </summary>
        protected void AddBwRestrictedStatusMessage(double acqBW, double measurementBw)
        {
            bool status = true;
            string statusMessage = string.Empty;
            if (measurementBw > acqBW)
            {
                status = false;
                // The message is built from the bandwidth formatter's first two strings, with Hz
                // appended.
                statusMessage = SystemParameters.MeasurementBandwidth.ToStrings(acqBW)[0] +
                                SystemParameters.MeasurementBandwidth.ToStrings(acqBW)[1] +
                                UnitsType.Hz.ToString();
            }
            MeasurementStatusCondition(MeasurementStatus.DSP_STATUS_BW_RESTRICTED, !status, statusMessage);
        }

        #region abstract specific methods

        protected abstract void CreateParamAndResultCells(out AnalogDemodVsTimeParameterCells paramCells, out AnalogDemodVsTimeResultCells m_resultCells);
        protected abstract void ProcessResult(double sampleRate, FloatArray resultArray, IQArray data, int start, int length, AcquisitionTimeSpan timeSpan);

        #endregion
    }
}
