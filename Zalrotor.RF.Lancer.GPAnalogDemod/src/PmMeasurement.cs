/*
 * Demodulates phase vs time for the PM measurement on an RF input source. Initialize creates the
 * notification helper that CreateParamAndResultCells and SetupSource register on, and a change to
 * the phase reference cell is copied into m_phaseRef. Setup caches the Y-axis wrap mode,
 * SetupSource tunes the source from the measurement bandwidth, and InternalProcessRecord cuts each
 * record into an IQ analysis window with its time axis. ProcessResult picks automatic or manual
 * frequency and phase error detection, runs the wrapped PM demodulation, optionally unwraps the
 * trace and computes trace statistics.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{    
    #region PmMeasurement
    ///<summary>
    /// Implementation of the PmMeasurement.
    /// </summary>
    internal class PmMeasurement : AnalogDemodVsTimeMeasBase, IPmMeasurement
    {
        /// <summary>
        /// Created in CreateParamAndResultCells; Parameters, Results and the phase reference
        /// handler all read through it.
        /// </summary>
        private PmCells m_cells;
        /// <summary>
        /// Y-axis mode cached by Setup; only PhaseUnwrapped makes ProcessResult join the wrapped
        /// turns.
        /// </summary>
        PhaseWrap m_phaseWrap;

        /// <summary>
        /// Created in Initialize and registered for disposal; holds the phase reference and AcqBW
        /// subscriptions.
        /// </summary>
        Zalrotor.RF.RSA.Shared.IsdbNotifyHelper m_notifyHelper;
        /// <summary>
        /// Phase reference passed to the demodulation; only OnPhaseReferenceChange updates it.
        /// </summary>
        double m_phaseRef;


        Zalrotor.RF.Lancer.Sources.IRFInputSourceSettings m_rfSourceSettings;
        double m_requestedSpan;
        double m_requestedMeasBW;
        double m_acqSampleRate;
        double m_acqSpan;

        public PmMeasurement(IRSASystem system) : base(system, new PmVsTimeInformation())
        {            
        }

        #region public methods
        /// <summary>
        /// Builds the PM cells named "phase" and hands out their halves, then points the processed
        /// waveform at the result trace and trace parameters. It calls the min and max location
        /// setups with nulls and subscribes to phase reference changes. m_notifyHelper must already
        /// exist, so Initialize has to run first.
        /// </summary>
        protected override void CreateParamAndResultCells(out AnalogDemodVsTimeParameterCells paramCells, out AnalogDemodVsTimeResultCells resultCells)
        {
            m_cells = new PmCells(Sys, Analysis, "phase", m_measurement);
            paramCells = m_cells.ParameterCells;
            resultCells = m_cells.ResultCells;

            m_processedWaveform.Result = m_cells.ResultCells.ResultTrace;
            m_processedWaveform.ProcessedTraceParameters = (IProcessedTraceParameters)m_cells.ParameterCells.TraceParams;
            m_processedWaveform.MultiTraceProcessingParameter = m_cells.ParameterCells.TraceParams.MultiTraceProcessing;

            m_processedWaveform.SetupMinLocation(null, null);
            m_processedWaveform.SetupMaxLocation(null, null);

            m_notifyHelper.Add((IDisposed2)m_cells.ParameterCells.PhaseReference, OnPhaseReferenceChange, true);            
            m_notifyHelper.Initialize();
        }              

        /// <summary>
        /// Reads the threshold, both detection switches and the manual offsets in one transaction,
        /// then runs the wrapped PM demodulation with the phase reference and time window. It
        /// unwraps if asked and computes statistics. The DSP out parameters overwrite the averaged
        /// errors, which are set back to the manual values when the trace is empty.
        /// </summary>
        protected override void ProcessResult(double sampleRate, FloatArray resultArray, IQArray data, int start, int length, AcquisitionTimeSpan timeSpan)
        {
            double burstDetectThreshold;
            bool useCarrierFreqDetection;
            bool usePhaseDetection;
            double freqErr;
            double phaseErr;
            FreqPhaseErrDetect freqPhaseErrDetect;
            using (ITransaction t = Sys.ISDB.BeginTransaction())
            {
                ILancerAnalysisParameters p = Analysis.SystemParameters as ILancerAnalysisParameters;

                burstDetectThreshold = m_paramCells.BurstDetectThreshold.Value;
                useCarrierFreqDetection = m_paramCells.CarrierFrequencyDetection.Value;
                usePhaseDetection = m_paramCells.PhaseDetection.Value;

                freqErr = m_frequencyErrAvgHz = m_paramCells.FrequencyOffset.Value;
                phaseErr = m_phaserrAvgDeg = m_paramCells.PhaseOffset.Value;             
                // Both switches on give AutoBoth; frequency on and phase off give
                // AutoFreqErrManualPhaseErr; frequency off and phase on give
                // ManualFreqErrAutoPhaseErr; both off keep ManualBoth.
                freqPhaseErrDetect = FreqPhaseErrDetect.ManualBoth;

                if (useCarrierFreqDetection && usePhaseDetection == true)
                {
                    freqPhaseErrDetect = FreqPhaseErrDetect.AutoBoth;
                }
                else if (useCarrierFreqDetection && usePhaseDetection == false)
                {
                    freqPhaseErrDetect = FreqPhaseErrDetect.AutoFreqErrManualPhaseErr;
                }
                else if (!useCarrierFreqDetection)
                {
                    if (usePhaseDetection == true)
                    {
                        freqPhaseErrDetect = FreqPhaseErrDetect.ManualFreqErrAutoPhaseErr;
                    }
                }
            }
        
            resultArray.Clear();

            int numBursts;
            m_dsplMeas.PmPiWrapped(resultArray, out m_bursts, out numBursts, out m_frequencyErrAvgHz, out m_phaserrAvgDeg, data, sampleRate, start, length, timeSpan.Start, timeSpan.Length, m_phaseRef, burstDetectThreshold, freqPhaseErrDetect);
            // The DSP trace is wrapped to +-180 degrees; the unwrapped Y axis setting joins the turns,
            // then takes off the whole turns its mean is away from 0 (the first sample's turn is lost
            // in the wrapping; the carrier phase taken out leaves the mean near 0).
            double turns = 0;
            // Each step adds the difference from the previous sample, reduced to -180..180. For
            // samples 170 then -170 the difference is -340 and the remainder is 20, so the second
            // sample becomes 190. turns sums samples 1..Count-1 divided by 360 and by Count.
            for (int k = 1; m_phaseWrap == PhaseWrap.PhaseUnwrapped && k < resultArray.Count; k++)
            {
                resultArray[k] = resultArray[k - 1] + (float)Math.IEEERemainder(resultArray[k] - resultArray[k - 1], 360);
                turns += resultArray[k] / 360.0 / resultArray.Count;
            }
            // turns stays 0 when wrapping is kept, so this loop is skipped. A mean near 370
            // degrees gives turns near 1.03, which rounds to 1, so 360 is taken from every sample;
            // turns below 0.5 in size rounds to 0 and changes nothing.
            for (int k = 0; turns != 0 && k < resultArray.Count; k++)
            {
                resultArray[k] -= (float)(360 * Math.Round(turns));
            }
            
            if (resultArray.Count > 0)
            {
                //To avoid overlay issues, don't show prev acq (only show acq and prev overlay)
                int processedTraceIndex = (int)m_cells.ParameterCells.TraceParams.CurrentProcessedTraceNumber.Value;
                // Unless the previous pass ended with FullResultsComplete, statistics use trace
                // index 0.
                if (m_lastFullResultComplete != ProcessDataResult.FullResultsComplete)
                {
                    processedTraceIndex = 0;
                }

                double verticalOffset;
                m_dsplMeas.GetAmFmPmResult(out m_pkPls, out m_pkNeg, out m_rms, out m_pkPk, out verticalOffset, resultArray, processedTraceIndex);
            }
            else
            {
                m_frequencyErrAvgHz = freqErr;
                m_phaserrAvgDeg = phaseErr;
            }
        }

        /// <summary>
        /// Caches the Y-axis behaviour after the base setup, so ProcessResult uses the mode in
        /// effect at setup time.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            m_phaseWrap = m_cells.ParameterCells.YAxisBehaviour.Value;
        }

        /// <summary>
        /// The helper is created before base.Initialize runs and handed to MakeDisposable.
        /// CreateParamAndResultCells and SetupSource both add to it, so neither may run before
        /// this.
        /// </summary>
        public override void Initialize(IAnalysis analysis)
        {
            m_notifyHelper = new IsdbNotifyHelper();
            MakeDisposable(m_notifyHelper);
            
            base.Initialize(analysis);
        }

        /// <summary>
        /// Only shares an RF input proxy with the parameter cells and keeps it; unlike FM, no span
        /// range subscription is made.
        /// </summary>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);
            IRFInputSourceSettings p = SourceProxy as IRFInputSourceSettings;
            if (p != null)
            {
                m_paramCells.SourceSettings = p;
                m_rfSourceSettings = p;
            }
        }        

        /// <summary>
        /// Tunes the source the same way as FM: span set to the measurement bandwidth, center to
        /// the measurement frequency, and single acquisition. AcqBW gets the span reported by the
        /// source, AcqBW changes are subscribed and the analysis length is set with a 100-burst
        /// limit. BaseSetup runs even without an RF source.
        /// </summary>
        protected override void SetupSource()
        {
            double centerFreq = 0;
            if (m_rfSourceSettings != null)
            {
                using (Sys.ISDB.BeginTransaction())
                {
                    centerFreq = SystemParameters.MeasurementFrequency.Value;
                    m_requestedMeasBW = m_paramCells.MeasurementBandwidth.Value;
                }

                m_requestedSpan = m_requestedMeasBW;
                m_rfSourceSettings.Span.Value = m_requestedSpan;
                m_rfSourceSettings.CenterFrequency.Value = centerFreq;
                m_rfSourceSettings.MultipleAcquisitions.Value = false;
                double actualSpan;
                m_rfSourceSettings.GetSampleFreqAndSpanLimit(m_requestedSpan, centerFreq, out m_acqSampleRate, out m_acqSpan, out actualSpan);
                m_paramCells.AcqBW.Value = m_acqSpan;

                m_notifyHelper.Add((IDisposed2)m_paramCells.AcqBW, OnAcqBWValueChanged, true);
                m_notifyHelper.Initialize();

                int burstLimit = 100;
                SetAnalysisLength(burstLimit, m_acqSpan, centerFreq, m_rfSourceSettings);
            }
            BaseSetup();
        }
        /// <summary>
        /// Same per-record path as FM: every early exit returns PartialResultsComplete, and
        /// lastInRecordSet is always true.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets,
                                                                   IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            ProcessDataResult result = ProcessDataResult.PartialResultsComplete;
            lastInRecordSet = true;

            IIQData dataRecord = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, m_requestedSpan);
            if (dataRecord == null)
            {
                return ProcessDataResult.PartialResultsComplete;
            }

            IRFInputDataSettings inDataSettings = ((IRecord)dataRecord).GetDataSettingsObject() as IRFInputDataSettings;
            if (inDataSettings == null)
            {
                return result;
            }

            //Set the custom bw restriction reason if specified bw is bigger than rsa supports
            double bw = inDataSettings.AcquisitionBandwidth;
            AddBwRestrictedStatusMessage(bw, m_requestedMeasBW);

            int recordLength = (int)inDataSettings.AcquisitionSamples;
            // span holds the sample period, 1 / sampling frequency.
            double span = 1 / inDataSettings.SamplingFrequency;
            m_paramCells.SampleFrequency.Value = inDataSettings.SamplingFrequency;

            bool retoggle;
            double sampleWindowStart;

            int start, length, fullStart, fullLength, actualBandwidthLength, actualLength;

            if (GetAnalysisWindow((IRecord)dataRecord, span, recordLength,
                0, 2, MaxAnalysisLength,
                out start, out length, out fullStart, out fullLength, out actualBandwidthLength, out actualLength,
                out retoggle, out sampleWindowStart, 0))
            {
                dataRecord.GetData(start, length, m_iq);
                // A short read skips the record.
                if (m_iq.Count != length)
                {
                    return ProcessDataResult.PartialResultsComplete;
                }

                ILancerAnalysisParameters lancerAnalysisParameters = Analysis.SystemParameters as ILancerAnalysisParameters;
                // Timing references other than the three listed leave m_triggerPosition unchanged.
                switch (lancerAnalysisParameters.AnalysisTiming.StartReference.Value)
                {
                    case TimingReference.TriggerPoint:
                        m_triggerPosition = ((IRecord)dataRecord).TriggerPosition;
                        break;
                    case TimingReference.AcquisitionStart:
                    case TimingReference.EXT2RisingEdge:
                        m_triggerPosition = 0;
                        break;
                }

                m_timeSpan.TimeReference = ((IRecord)dataRecord).Timestamp;
                m_timeSpan.Start = sampleWindowStart;
                m_timeSpan.Length = fullLength * span;
                m_timeSpan.RecordId = ((IRecord)dataRecord).ID;
                m_timeSpan.RecordSetId = ((IRecord)dataRecord).RecordSetID;

                // endTime is the time of the last sample: fullLength 1000 at 1 MHz gives start +
                // 999 µs, while the horizontal stop is start + 1 ms.
                double endTime = sampleWindowStart + (fullLength - 1) * span;
                m_HorizontalStart = m_timeSpan.Start;
                m_HorizontalScale = m_timeSpan.Length;
                m_HorizontalStop = m_HorizontalStart + m_HorizontalScale;

                result = ProcessAnalysisWindow(inDataSettings.SamplingFrequency, m_iq, m_timeSpan, endTime, fullStart, fullLength);
            }

            // Too-short status when processing stayed partial and fewer than 2 samples are held.
            if (result == ProcessDataResult.PartialResultsComplete && m_iq.Count < 2)
            {
                MeasurementStatusCondition((int)RuntimeStatus.AnalsisLengthTooShort, true, "Analysis Length too short");
            }

            return result;
        }        
#endregion
        public IPmParameters Parameters
        {
            get
            {
                return m_cells.ParameterCells;
            }
        }

        public IAnalogDemodVsTimeResults Results
        {
            get
            {
                return m_cells.ResultCells;
            }
        }

        /// <summary>
        /// Copies the new phase reference so the next ProcessResult demodulates against it.
        /// </summary>
        private void OnPhaseReferenceChange(object sender, EventArgs e)
        {
            m_phaseRef = m_cells.ParameterCells.PhaseReference.Value;
        }

        /// <summary>
        /// Bounds the frequency offset to ±0.55 of m_acqSpan, the span stored by SetupSource; 20e6
        /// allows -11e6 to 11e6.
        /// </summary>
        void OnAcqBWValueChanged(object sender, EventArgs e)
        {
            double span = m_acqSpan;
            double min = -span * 1.1 * 0.5;
            double max = span * 1.1 * 0.5;
            if (m_paramCells.FrequencyOffset != null) { m_paramCells.FrequencyOffset.SetRange(min, max); }
        }
    }
    #endregion
}
