/*
 * Turns each acquired IQ record into a power-versus-time trace in dB and publishes its timing.
 * Setup loads the trace-point limit and detection mode into fields. InternalProcessRecord later
 * uses those fields to choose a decimation method and output length. It reads the record in
 * chunks, converts samples to dB, decimates them and appends the results into the shared
 * WaveformProcessing instance. It then sets the x scaling and writes the time span, trigger
 * position and acquisition parameters in one database transaction. CreateCells and ResetTraces
 * dereference m_processedWaveform, so Initialize must have created it first.
 */
using System;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using System.Drawing;
using System.Xml.Serialization;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using DecimationMethod = Zalrotor.RF.Lancer.PluginsShared.WaveformDecimate.DecimationMethod;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Represent a time overview measurement.
    /// </summary>
    internal class TimeOverviewMeasurement : MeasurementBase, ITimeOverviewMeasurement
    {
        /// <summary>
        /// Caps the output count when no decimation applies: a 30,000,000-sample record yields
        /// min(20,000,000, 30,000,000) = 20,000,000 points.
        /// </summary>
        private const int MaxAnalysisLength = 20000000;
        private IRSASystem m_system;
        private TimeOverviewCells m_cells;
        private bool m_allowDecimation;
        private int m_maxOutputCount;
        private TraceDetection m_detection;
        private WaveformProcessing m_processedWaveform;
        private static string s_measurementId;
        private static MeasurementViewInformation s_info;
        private static Type[] s_supportSources;

        /// <summary>
        /// These buffers are fields reused on every processed record and chunk instead of being
        /// allocated per call.
        /// </summary>
        private IQArray m_iq = new IQArray();
        private AcquisitionTimeSpan m_timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
        private FloatArray m_tempDecimateIn = new FloatArray();
        private FloatArray m_tempDecimateOut = new FloatArray();

        static TimeOverviewMeasurement()
        {
            s_measurementId = "timeoverview";
            Icon icon = GetIcon(typeof(TimeOverviewView), "Zalrotor.RF.Lancer.Measurements.Measurements.Overviews.Time.HI.timeoverview.ico");
            s_info = new MeasurementViewInformation(s_measurementId, 0, "Time Overview", icon, true);
            s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };
        }

        /// <summary>
        ///Constructor
        /// </summary>
        /// <param name="system"></param>
        public TimeOverviewMeasurement(IRSASystem system)
            : base(system)
        {
            m_system = system;
        }

        /// <summary>
        /// An object to describe the measurement
        /// </summary>
        internal static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        /// <summary>
        /// Return Measurement Id
        /// </summary>
        internal static string MeasId
        {
            get { return s_measurementId; }
        }

        public override void Initialize(IAnalysis analysis)
        {
            // The waveform processor is created ahead of base initialization and registered for
            // disposal with the measurement.
            MakeDisposable(m_processedWaveform = new WaveformProcessing());
            base.Initialize(analysis);
        }

        public override IMeasurementViewInformation Type
        {
            get { return Information; }
        }

        public override Type[] SupportedSourcesSettings
        {
            get { return s_supportSources; }
        }


        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);

            IRFInputSourceSettings s = GetRFSettings();
            IRFInputSourceSettings rfSettings = sourceSettings as IRFInputSourceSettings;
            if (rfSettings != null)
            {
                // Only RF input settings are forwarded to the parameters; any other settings type
                // leaves them unchanged.
                this.Parameters.SourceSettings = rfSettings;
            }
        }

        public override bool IsOverview
        {
            get { return true; }
        }
        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get { return AvailableMarkerCapabilities.MinimumMaximum | AvailableMarkerCapabilities.MinimumMaximum | AvailableMarkerCapabilities.NextSmallerLarger; }
        }

        public override void Setup()
        {
            base.Setup();
            // SetupSource reads the trace-point limit and detection mode that record processing
            // relies on, so Setup must run before records are processed.
            SetupSource();
        }


        public override void ResetTraces()
        {
            base.ResetTraces();
            // Besides the base reset, this clears the averaging or other multi-trace state
            // accumulated in the waveform processor.
            m_processedWaveform.ResetProcessing();
        }

        #region Properties
        /// <summary>
        /// Cells that hold the measurement set up values that configure the measurement.
        /// </summary>
        public ITimeOverviewParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        /// <summary>
        /// Cells that hold the measurement results values.
        /// </summary>
        public ITimeOverviewResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #endregion

        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            // Every record is handled completely in one call, so it is always reported as the last
            // in its record set.
            lastInRecordSet = true;
            IIQData data = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, 0);
            if (data == null)
                return ProcessDataResult.NoResults;

            IRFInputDataSettings dataSettings = data.GetDataSettingsObject() as IRFInputDataSettings;
            int N = (int)(dataSettings.AcquisitionSamples);

            // At least two samples are required because the x span is computed from (outputCount -
            // 1) bins.
            if (N < 2)
                return ProcessDataResult.NoResults;

            double ts = 1.0 / dataSettings.SamplingFrequency;
            double acqStart = 0;
            double trigTime = 0;

            ILancerAnalysisParameters analysisParams = Analysis.SystemParameters as ILancerAnalysisParameters;
            TimingReference startReference = analysisParams.AnalysisTiming.StartReference.Value;
            // With TriggerPoint the axis starts at 0 and the trigger sits at its sample time. With
            // AcquisitionStart or EXT2RisingEdge the axis starts at minus the trigger position so
            // the trigger lands at 0. Any other reference leaves both values at 0.
            switch (startReference)
            {
                case TimingReference.TriggerPoint:
                    acqStart = 0;
                    trigTime = (double)data.TriggerPosition;
                    break;
                case TimingReference.AcquisitionStart:
                case TimingReference.EXT2RisingEdge:
                    acqStart = (double)-data.TriggerPosition;
                    trigTime = 0;
                    break;
            }

            // The fractional part of the trigger position shifts both ends of the x axis so the
            // trace aligns with the sub-sample trigger instant.
            double subDelay = (double)GetTriggerPositionSubsampleRemainder(data);

            // Determine if we need to decimate the incoming data
            TraceDetection detect = m_detection;
            DecimationMethod method = TraceDetectToDecimateMethod(detect);
            int decimation;
            int outputCount;
            GetDecimationInfo(N, method, out decimation, out outputCount);
            // Min/max pair output is enabled only for positive-and-negative peak detection with a
            // decimation above 1. Undecimated data has no pair to keep.
            SetMinMax(m_processedWaveform, detect, decimation);

            // The accumulated waveform is re-sized and cleared when a reset is pending or the
            // record produces a different number of output points than before.
            if (ResetTracesPending || outputCount != m_processedWaveform.Count)
            {
                m_processedWaveform.Reset(outputCount);
                ResetTracesPending = false;
            }

            int remainingInCount = N;
            // This holds the full record length and is never decremented. DecimateResultArray
            // therefore applies the same decimate-or-not test as GetDecimationInfo for every
            // chunk.
            int remainingOutCount = remainingInCount;
            int srcIdx = 0;
            int dstIdx = 0;

            // Rounds the chunk size down to a multiple of the decimation. A decimation of 3 gives
            // 3 * 333333 = 999999 samples, and a decimation of 1 gives 1000000. Each full chunk
            // then maps to a whole number of output bins.
            int maxSamplesPerLoop = decimation * (1000000 / decimation);
            while (remainingInCount > 0)
            {
                // Have to be careful with the decimation algorithms because they don't understand
                // about wrap around, so we will do them in sizes that are a multiple of
                // "decimation"
                int N2 = Math.Min(remainingInCount, maxSamplesPerLoop);
                data.GetData(srcIdx, N2, m_iq);
                // A short read abandons the whole record rather than producing a trace with a gap.
                if (m_iq.Count != N2)
                    return ProcessDataResult.NoResults;

                m_tempDecimateIn.Count = N2;
                for (int i = 0; i < N2; i++)
                {
                    IQ iq = m_iq[i];
                    // The power is 10 * (I^2 + Q^2) and is then converted to dB. For example, I =
                    // 0.1 and Q = 0 give 0.1, which becomes -10 dB. A zero power has no logarithm,
                    // so it is stored as the invalid marker instead.
                    double pow = 10.0 * (iq.I * iq.I + iq.Q * iq.Q);
                    m_tempDecimateIn[i] = (float)(pow == 0 ? WaveformPoint.InvalidValue : 10.0 * Math.Log10(pow));
                }
                FloatArray power;
                DecimateResultArray(remainingOutCount, m_tempDecimateIn, out power, method);

                // Each chunk's decimated output is written at dstIdx, so successive chunks fill
                // consecutive ranges of the waveform.
                m_processedWaveform.AddTrace(power, dstIdx, AcquisitionTimeSpan.InvalidTimeSpan, false);

                remainingInCount -= N2;
                srcIdx += N2;
                // Output advances by chunk length divided by decimation. Full chunks are exact
                // multiples, so only the final chunk can truncate.
                int dstIdxStep = N2 / decimation;
                dstIdx += dstIdxStep;
            }

            // Determine x-scaling
            double binSpan = ts * decimation;
            double binDuration = (outputCount - 1) * binSpan;
            double xStart = acqStart + binDuration;
            m_processedWaveform.SetXScaling((acqStart - subDelay), (xStart - subDelay));

            // All result and parameter updates for the record are grouped in one transaction, so
            // they change together.
            using (Sys.ISDB.BeginTransaction())
            {

                m_timeSpan.TimeReference = data.Timestamp;
                m_timeSpan.Start = acqStart;
                m_timeSpan.Length = binDuration;
                m_timeSpan.RecordId = data.ID;
                m_timeSpan.RecordSetId = data.RecordSetID;
                m_processedWaveform.SetValue(m_timeSpan);

                Results.TriggerPosition.SetValue(trigTime, m_timeSpan);

                Parameters.AcquisitionStart.SetValue(acqStart, UnitsType.s);
                Parameters.AcquisitionLength.SetValue(data.Length, UnitsType.s);
                // Publishes the decimation actually used, which is 1 when the record fit within
                // the point limit.
                m_cells.ParameterCells.DecimationFactorParameter.Value = decimation;
            }
            // Partial results are reported while multi-trace processing, such as averaging, still
            // needs more records.
            if (!m_processedWaveform.FullResultsComplete)
                return ProcessDataResult.PartialResultsComplete;
            else
                return ProcessDataResult.FullResultsComplete;
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            m_cells = new TimeOverviewCells(m_system, db, this.Analysis, this.Type.MeasurementIdentifier);
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);

            this.m_processedWaveform.Result = this.m_cells.ResultCells.PowerTrace;
            this.m_processedWaveform.ProcessedTraceParameters = this.m_cells.ParameterCells.Traces.PowerTrace;
            this.m_processedWaveform.MultiTraceProcessingParameter = this.m_cells.ParameterCells.Traces.PowerTrace.MultiTraceProcessing;
        }

        /// <summary>
        /// Decimation is performed on an array of input power and PowerArray value code.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        private int DecimateResultArray(int totalInputCount, FloatArray input, out FloatArray output, DecimationMethod method)
        {
            int decimationFactor = 1;
            // The condition matches GetDecimationInfo. When no decimation is needed, the output is
            // the input buffer itself rather than a copy.
            if (m_allowDecimation && totalInputCount > m_maxOutputCount)
            {
                output = m_tempDecimateOut;
                int actualOutCount; // not used
                // WaveformDecimate receives the full record length as its total input count, not
                // the chunk length.
                decimationFactor = WaveformDecimate.Decimate(totalInputCount, input, m_tempDecimateOut, m_maxOutputCount, method, UnitsType.dB, null, out actualOutCount, false);
            }
            else
            {
                output = input;
            }
            return decimationFactor;
        }

        /// <summary>
        /// Determine the decimation and output count for the total input count given the maximum
        /// possible count.
        /// </summary>
        /// <param name="totalInputCount"></param>
        /// <param name="decimationFactor"></param>
        /// <param name="outputCount"></param>
        private void GetDecimationInfo(int totalInputCount, DecimationMethod method, out int decimationFactor, out int outputCount)
        {
            // Decimation applies only when it is allowed and the record exceeds the maximum output
            // count. Otherwise the factor is 1 and the output is the record length, limited by
            // MaxAnalysisLength.
            if (m_allowDecimation && totalInputCount > m_maxOutputCount)
            {
                WaveformDecimate.GetDecimationInfo(totalInputCount, m_maxOutputCount, method, out decimationFactor, out outputCount);
                return;
            }
            decimationFactor = 1;
            outputCount = Math.Min(MaxAnalysisLength, totalInputCount);
        }

        private DecimationMethod TraceDetectToDecimateMethod(TraceDetection detection)
        {
            // Detection modes without a case fall back to min/max decimation.
            DecimationMethod method = DecimationMethod.MinMax;
            switch (detection)
            {
                case TraceDetection.PositiveAndNegativePeak:
                    method = DecimationMethod.MinMax;
                    break;
                case TraceDetection.Average:
                    method = DecimationMethod.Average;
                    break;
                case TraceDetection.Sample:
                    method = DecimationMethod.Sample;
                    break;
                case TraceDetection.PositivePeak:
                    method = DecimationMethod.Max;
                    break;
            }
            return method;
        }

        private void SetMinMax(WaveformProcessing p, TraceDetection detection, int decimation)
        {
            bool doMinMax = ((detection == TraceDetection.PositiveAndNegativePeak) && (decimation > 1));
            p.MinMax = doMinMax;
        }

        private void SetupSource()
        {
            IRFInputSourceSettings dataInputSettings = GetRFSettings();
            if (dataInputSettings != null)
            {
                double centerFrequency;
                double measBw;
                using (Sys.ISDB.BeginTransaction())
                {
                    // The point limit, whether decimation is allowed and the detection mode are
                    // read together inside one transaction. They are stored in fields for later
                    // record processing.
                    MaxTracePointsHelper.GetInfo(m_cells.ParameterCells.MaximumTracePoints.Value, out m_allowDecimation, out m_maxOutputCount);
                    m_detection = m_cells.ParameterCells.Traces.PowerTrace.Detection.Value;
                    centerFrequency = SystemParameters.SpectrumCenterFrequency.Value;
                    measBw = SystemParameters.MeasurementBandwidth.Value;
                }
                dataInputSettings.CenterFrequency.Value = centerFrequency;
                dataInputSettings.Span.Value = measBw;
                // The source is tuned to the analysis center frequency and measurement bandwidth,
                // and is limited to a single acquisition per record.
                dataInputSettings.MultipleAcquisitions.Value = false;
            }
        }
    }
}
