/*
 * Defines a shared base for vs-time analog demod measurements that keep their parameter and result
 * cells in one object, a static descriptor for the PM measurement, and the FM measurement.
 * FmMeasurement attaches to an RF input source in AddSource and tunes span and center frequency
 * from the measurement bandwidth in SetupSource. For each record, InternalProcessRecord cuts an
 * analysis window of IQ samples, sets the time axis and processes the window. ProcessResult reads
 * manual offsets and the detection choice from the cells inside an ISDB transaction, runs the DSP
 * FM demodulation and computes trace statistics. Two notification handlers keep the vertical scale
 * limit and the frequency offset range in step with the source span and the acquired bandwidth.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
	/// <summary>
	/// Base for vs-time demod measurements whose parameter and result cells both come from one
	/// AnalogDemodVsTimeCells object; derived classes supply source handling and DSP processing.
	/// </summary>
	internal abstract class AnalogDemodVsTimeMeasurement : AnalogDemodVsTimeMeasBase, IAnalogDemodVsTimeMeasurement
	{	
        #region member data
        /// <summary>
        /// Assigned only in CreateParamAndResultCells, so the Parameters and Results getters need
        /// that call to have run first.
        /// </summary>
        private AnalogDemodVsTimeCells m_cells;
		#endregion

		#region constructors
		public AnalogDemodVsTimeMeasurement(IRSASystem system, IAnalogDemodVsTimeMeasurementInformation measInfo) : base(system,measInfo)
		{            
		}
		#endregion

		#region public methods
        /// <summary>
        /// Builds the cell set under the measurement's name and returns its two halves. It then
        /// points the processed waveform at the result trace and at the trace parameters, including
        /// multi-trace processing, so trace processing uses the same cells the public properties
        /// expose.
        /// </summary>
        protected override void CreateParamAndResultCells(out AnalogDemodVsTimeParameterCells paramCells, out AnalogDemodVsTimeResultCells m_resultCells)
        {
            m_cells = new AnalogDemodVsTimeCells(Sys, Analysis, m_measurement.Name, m_measurement);
            paramCells = m_cells.ParameterCells;
            m_resultCells = m_cells.ResultCells;

            m_processedWaveform.Result = m_cells.ResultCells.ResultTrace;
            m_processedWaveform.ProcessedTraceParameters = (IProcessedTraceParameters)m_cells.ParameterCells.TraceParams;
            m_processedWaveform.MultiTraceProcessingParameter = m_cells.ParameterCells.TraceParams.MultiTraceProcessing;
        }

        #endregion
        
        public IAnalogDemodVsTimeParameters Parameters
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
    }
    #region FmMeasurement

    #region PmVsTimeInformation
    /// <summary>
    /// Static descriptor for PM: a four-slot result table indexed by the constants below, vertical
    /// limits in degrees, and view information whose icon is loaded from an embedded resource.
    /// </summary>
    internal class PmVsTimeInformation : IAnalogDemodVsTimeMeasurementInformation
    {
        #region member data
        public static string MeasurementId = "pmDemod";

        /// <summary>
        /// Slot indexes into s_resultInfos; the FmIndex slot is left null here, and the properties
        /// read only the trace, PM and frequency offset slots.
        /// </summary>
        static int TraceIndex = 0;
        static int FmIndex = 1;
        static int PmIndex = 2;
        static int FreqOffsetIndex = 3;

        static ResultLimitInformation[] s_resultInfos;
        static MeasurementViewInformation s_info;

        public static ResultLimitInformation[] ResultsInfo
        {
            get
            {
                return s_resultInfos;
            }
        }

        public static MeasurementViewInformation Information
        {
            get
            {
                return s_info;
            }
        }

        /// <summary>
        /// Runs once before the type is first used, filling slots 0, 2 and 3 and building the view
        /// information, so every instance hands out the same objects.
        /// </summary>
        static PmVsTimeInformation()
        {
            s_resultInfos = new ResultLimitInformation[4];
            s_resultInfos[TraceIndex] = new ResultLimitInformation(MeasurementId, "Phase", TraceIndex,
                new DisplayAttributes("Phase", UnitsType.deg, MetricPrefix.None, RoundMode.Decimal, 3));
            s_resultInfos[FmIndex] = null; // FM result
            s_resultInfos[PmIndex] = new ResultLimitInformation(MeasurementId, "PM Phase", PmIndex,
                new DisplayAttributes("PM Phase", UnitsType.deg, MetricPrefix.None, RoundMode.Decimal, 3));
            s_resultInfos[FreqOffsetIndex] =
                new ResultLimitInformation(MeasurementId, "Frequency Offset", FreqOffsetIndex,
                    new DisplayAttributes("Frequency Offset", UnitsType.Hz, MetricPrefix.m, RoundMode.Fixed, 4));
            System.Drawing.Icon icon = PluginsShared.MeasurementBase.GetIcon(typeof(PmVsTimeView), "Zalrotor.RF.Lancer.GPAnalogDemod.GPAnalogDemod.AnalogDemodVsTime.HI.pm.ico");
            s_info = new MeasurementViewInformation(MeasurementId, 0, "PM", icon, true);
        }
        #endregion

        public WhichAnalogDemodVsTimeMeasurement Measurement
        {
            get
            {
                return WhichAnalogDemodVsTimeMeasurement.Pm;
            }
        }

        public string Name { get { return "PM"; } }
        public string Trace1Name { get { return "PmDemod"; } }
        /// <summary>
        /// Only the first trace is named; the other trace names and trace infos return null.
        /// </summary>
        public string Trace2Name { get { return null;} }
        public string Trace3Name { get { return null;} }
        public string Trace4Name { get { return null;} }
        public string SaveTraceFileExtension { get { return "PmVsTime"; } }
        public string MathSaveTraceFileExtension { get { return null; } }
        /// <summary>
        /// Vertical limits in degrees: the offset may run from -180 to 180 and the scale from 10 to
        /// 400.
        /// </summary>
        public decimal MinVerticalOffset { get { return -180.00M; } }
        public decimal MaxVerticalOffset { get { return 180.00M; }  }
        public decimal MinVerticalScale { get { return 10.0M; }  }
        public decimal MaxVerticalScale { get { return 400.00M; }  }
        public UnitsType VerticalUnits { get { return UnitsType.deg; } }

        public ResultLimitInformation TraceInfo
        {
            get
            {
                return s_resultInfos[TraceIndex];
            }
        }

        public ResultLimitInformation Trace2Info
        {
            get 
            {
                return null;
            }
        }

        public ResultLimitInformation Trace3Info
        {
            get
            {
                return null;
            }
        }

        public ResultLimitInformation Trace4Info
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the PM slot (index 2), not the trace slot (index 0).
        /// </summary>
        public ResultLimitInformation AmFmPmInfo
        {
            get
            {
                return s_resultInfos[PmIndex];
            }
        }

        public ResultLimitInformation AverageInfo
        {
            get
            {
                return null;
            }
        }

        public MeasurementViewInformation MeasViewInformation
        {
            get
            {
                return s_info;
            }
        }

        public ResultLimitInformation FreqOffsetInfo
        {
            get 
            {
                return s_resultInfos[FreqOffsetIndex];
            }
        }
    }
    #endregion

    #region FM
    /// <summary>
    /// FM demodulation vs time on an RF input source.
    /// </summary>
    internal class FmMeasurement : AnalogDemodVsTimeMeasurement
    {
        /// <summary>
        /// Set in AddSource when the source proxy is RF input settings; while it is null,
        /// SetupSource skips all source tuning.
        /// </summary>
        Zalrotor.RF.Lancer.Sources.IRFInputSourceSettings m_rfSourceSettings;
        /// <summary>
        /// Equals the measurement bandwidth and is also passed to GetIQDataFromRecordset when
        /// fetching records.
        /// </summary>
        double m_requestedSpan;
        double m_requestedMeasBW;
        /// <summary>
        /// Sample rate and span the source reports for the requested span in SetupSource; m_acqSpan
        /// also drives the frequency offset range.
        /// </summary>
        double m_acqSampleRate;
        double m_acqSpan;

        FmVsTimeInformation m_freqInfo;
        FmParameterCells m_freqParamCells;
        /// <summary>
        /// Holds the notification subscriptions made in AddSource and SetupSource.
        /// </summary>
        IsdbNotifyHelper helper = new IsdbNotifyHelper();
        public FmMeasurement(IRSASystem system)
			: base(system,new FmVsTimeInformation())
		{            
		}
        /// <summary>
        /// Reads the settings inside one transaction, then demodulates the window from start for
        /// length samples. The Fm call overwrites m_frequencyErrAvgHz and m_phaserrAvgDeg through
        /// its out parameters; when the trace comes back empty they are set back to the manual
        /// values read here.
        /// </summary>
        protected override void ProcessResult(double sampleRate, Zalrotor.RF.RSA.Shared.FloatArray resultArray, Zalrotor.RF.RSA.Shared.IQArray data, int start, int length, Zalrotor.RF.RSA.Shared.AcquisitionTimeSpan timeSpan)
        {
            double burstDetectThreshold;
            bool useCarrierFreqDetection;
            double freqErr;
            double phaseErr;
            FreqPhaseErrDetect freqPhaseErrDetect;
            using (ITransaction t = Sys.ISDB.BeginTransaction())
            {
                ILancerAnalysisParameters p = Analysis.SystemParameters as ILancerAnalysisParameters;

                burstDetectThreshold = m_paramCells.BurstDetectThreshold.Value;
                useCarrierFreqDetection = m_paramCells.CarrierFrequencyDetection.Value;
      

                // Manual offsets go both into locals and into the averaged fields; a missing
                // PhaseOffset cell counts as 0 degrees.
                freqErr = m_frequencyErrAvgHz = m_paramCells.FrequencyOffset.Value;
                phaseErr = m_phaserrAvgDeg = 0;
                if (m_paramCells.PhaseOffset != null)
                {
                    phaseErr = m_phaserrAvgDeg = m_paramCells.PhaseOffset.Value;
                }
                
                // With carrier frequency detection on, the DSP detects both frequency and phase
                // error; with it off, both manual values are used.
                freqPhaseErrDetect = FreqPhaseErrDetect.ManualBoth;

                if (useCarrierFreqDetection)
                {
                    freqPhaseErrDetect = FreqPhaseErrDetect.AutoBoth;
                }
            }
      
            // Cleared so the DSP fills an empty array; its Count afterwards picks the branch
            // below.
            resultArray.Clear();

            int numBursts;
            m_dsplMeas.Fm(resultArray, out m_bursts, out numBursts, out m_frequencyErrAvgHz, out m_phaserrAvgDeg, data,
                (float)sampleRate, start, length, burstDetectThreshold, freqPhaseErrDetect);

            if (resultArray.Count > 0)
            {
                //To avoid overlay issues, don't show prev acq (only show acq and prev overlay)
                int processedTraceIndex = (int)m_paramCells.TraceParams.CurrentProcessedTraceNumber.Value;
                // Unless the previous pass ended with FullResultsComplete, statistics use trace
                // index 0 instead of the current processed trace number.
                if (m_lastFullResultComplete != ProcessDataResult.FullResultsComplete)
                {
                    processedTraceIndex = 0;
                }

                double verticalOffset;
                // Fills m_pkPls, m_pkNeg, m_rms and m_pkPk from the trace; the verticalOffset
                // output is discarded.
                m_dsplMeas.GetAmFmPmResult(out m_pkPls, out m_pkNeg, out m_rms, out m_pkPk, out verticalOffset, resultArray, processedTraceIndex);
            }
            else 
            {
                m_frequencyErrAvgHz = freqErr;
                m_phaserrAvgDeg = phaseErr;
            }
        }

        /// <summary>
        /// After the base attaches the source, an RF input proxy is shared with the parameter cells
        /// and kept. The FM descriptor and cells are then cached, and the span's RangeChanged event
        /// is routed to OnSpanRangeChanged. Other source types leave all of this unset.
        /// </summary>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);
            Zalrotor.RF.Lancer.Sources.IRFInputSourceSettings p = SourceProxy as Zalrotor.RF.Lancer.Sources.IRFInputSourceSettings;
            if (p != null)
            {
                m_paramCells.SourceSettings = p;
                m_rfSourceSettings = p;
            }
            if (p != null && m_rfSourceSettings != null)
            {
                m_freqInfo = m_measurement as FmVsTimeInformation;
                m_freqParamCells = m_paramCells as FmParameterCells;
                helper.Add((IDisposed2)m_rfSourceSettings.Span, "RangeChanged", OnSpanRangeChanged, true);
                helper.Initialize();
            }
        }
        
        /// <summary>
        /// With an RF source, sets the span to the measurement bandwidth and the center to the
        /// measurement frequency in single-acquisition mode. It asks the source for the resulting
        /// sample rate and span, stores that span in AcqBW, subscribes to AcqBW changes and sets
        /// the analysis length with a 100-burst limit. BaseSetup runs with or without a source.
        /// </summary>
        protected override void SetupSource()
        {
            double centerFreq = 0;
            if (m_rfSourceSettings != null)
            {
                using (Sys.ISDB.BeginTransaction())
                {
                    // Both values are read in one transaction so they come from the same parameter
                    // state.
                    centerFreq = SystemParameters.MeasurementFrequency.Value;
                    m_requestedMeasBW = m_paramCells.MeasurementBandwidth.Value; 
                }

                m_requestedSpan = m_requestedMeasBW;
                m_rfSourceSettings.Span.Value = m_requestedSpan;
                m_rfSourceSettings.CenterFrequency.Value = centerFreq;
                m_rfSourceSettings.MultipleAcquisitions.Value = false;
                double actualSpan;
                m_rfSourceSettings.GetSampleFreqAndSpanLimit(m_requestedSpan, centerFreq, out m_acqSampleRate,out m_acqSpan, out actualSpan);
                m_paramCells.AcqBW.Value = m_acqSpan;

              
                helper.Add((IDisposed2)m_paramCells.AcqBW, OnAcqBWValueChanged, true);
                helper.Initialize();

                int burstLimit = 100;
                SetAnalysisLength(burstLimit, m_acqSpan, centerFreq, m_rfSourceSettings);
            }
            BaseSetup();
        }
        
        
        /// <summary>
        /// Fetches IQ data, checks that it carries RF input settings, chooses an analysis window,
        /// copies its samples into m_iq, sets the time axis and processes the window. Every early
        /// exit returns PartialResultsComplete, and lastInRecordSet is always true.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo,
                                                  bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            ProcessDataResult result = ProcessDataResult.PartialResultsComplete;
            lastInRecordSet = true;

            IIQData dataRecord = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, m_requestedSpan);
            if (dataRecord == null)
            {
                return ProcessDataResult.PartialResultsComplete;
            }

            var inDataSettings = ((IRecord)dataRecord).GetDataSettingsObject() as Zalrotor.RF.Lancer.Sources.IRFInputDataSettings;
            if (inDataSettings == null)
            {
                return result;
            }


            //Set the custom bw restriction reason if specified bw is bigger than rsa supports
            double bw = inDataSettings.AcquisitionBandwidth;
            // Compares the acquired bandwidth with the requested measurement bandwidth.
            AddBwRestrictedStatusMessage(bw, m_requestedMeasBW);

            int recordLength = (int)inDataSettings.AcquisitionSamples;
            // Here span holds the sample period; at 1 MHz sampling it is 1e-6 s.
            double span = 1 / inDataSettings.SamplingFrequency;
            m_paramCells.SampleFrequency.Value = inDataSettings.SamplingFrequency;
            int start, length, fullStart, fullLength, actualBandwidthLength, actualLength;
            bool retoggle;
            double sampleWindowStart;
            
            if (GetAnalysisWindow((IRecord)dataRecord, span, recordLength,
                0, 2, MaxAnalysisLength,
                out start, out length, out fullStart,out fullLength, out actualBandwidthLength, out actualLength,
                out retoggle, out sampleWindowStart, 0))
            {
                // A short read means the record could not supply the whole window, so the record
                // is skipped.
                dataRecord.GetData(start, length, m_iq);
                if (m_iq.Count != length)
                {
                    return ProcessDataResult.PartialResultsComplete;
                }

                ILancerAnalysisParameters lancerAnalysisParameters = Analysis.SystemParameters as ILancerAnalysisParameters;
                // TriggerPoint takes the record's trigger position, while AcquisitionStart and
                // EXT2RisingEdge use 0; any other value leaves m_triggerPosition as it was.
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
                // Example: 1000 samples at 1 MHz give a length of 1 ms and an endTime of start +
                // 999 µs, the time of the last sample; the horizontal stop is start + 1 ms.
                m_timeSpan.Length = fullLength * span;
                m_timeSpan.RecordId = ((IRecord)dataRecord).ID;
                m_timeSpan.RecordSetId = ((IRecord)dataRecord).RecordSetID;

                double endTime = sampleWindowStart + (fullLength - 1) * span;
                m_HorizontalStart = m_timeSpan.Start;
                m_HorizontalScale = m_timeSpan.Length;
                m_HorizontalStop = m_HorizontalStart + m_HorizontalScale;

                result = ProcessAnalysisWindow(inDataSettings.SamplingFrequency, m_iq, m_timeSpan, endTime, fullStart, fullLength);
                
            }

            // Raises the too-short status when processing stayed partial and m_iq holds fewer than
            // 2 samples.
            if (result == ProcessDataResult.PartialResultsComplete && m_iq.Count < 2)
            {
                MeasurementStatusCondition((int)RuntimeStatus.AnalsisLengthTooShort, true, "Analysis Length too short");
            }
            return result;
        }

        /// <summary>
        /// Resets the FM vertical scale limit when the span range changes: 120000000 by default, or
        /// the span maximum when that exceeds 200000000. A span maximum of 40e6 gives 120e6, and
        /// 300e6 gives 300e6. Needs the source and descriptor cached by AddSource.
        /// </summary>
        void OnSpanRangeChanged(object sender, EventArgs e)
        {
            if (m_rfSourceSettings != null && m_freqInfo != null)
            {
                double min, spanMax;
                ((IReadOnlyNumericSetting)m_rfSourceSettings.Span).GetRange(out min, out spanMax);
                double max = 120000000;
                if (spanMax > 200000000)
                {
                    max = spanMax;
                }

                m_freqInfo.SetMaxVerticalScale(max);
                m_freqParamCells.ResetVerticalRanges();
            }
        }
        #endregion

        /// <summary>
        /// Bounds the frequency offset to ±0.55 of the acquired span stored by SetupSource, which
        /// is half the span plus 10%; an acquired span of 40e6 allows -22e6 to 22e6.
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
