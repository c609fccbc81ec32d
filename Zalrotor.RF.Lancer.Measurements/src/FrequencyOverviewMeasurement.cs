/*
 * Turns one IQ record into a spectrogram of 100 lines and marks which lines the analysis, spectrum
 * and results time windows cover. Setup copies the spectrum center frequency and measurement
 * bandwidth from the system parameters into the RF source settings and turns off multiple
 * acquisitions. CreateCells builds the result cells that InternalProcessRecord fills. That method
 * cuts the record into 100 equal frames, computes one spectrum per frame with the stepped-spectrum
 * DSP and inserts each as a line. It then converts the timing offsets to line ranges through
 * Lines.
 */
using System;
using System.Drawing;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// The frequency overview: the whole record as a spectrogram of a fixed number of lines
    /// (line 0, the newest, is the end of the record), with the analysis, spectrum and results
    /// time windows marked as line ranges.
    /// </summary>
    internal class FrequencyOverviewMeasurement : MeasurementBase, IFrequencyOverviewMeasurement
    {
        /// <summary>
        /// Sets both the line count and the frame size, which is the record's sample count divided
        /// by 100.
        /// </summary>
        private const int NumberLines = 100;
        private static string s_measurementId = "frequencyoverview";
        private static MeasurementViewInformation s_info;
        private static Type[] s_supportSources = { typeof(IRFInputSourceSettings) };

        private FrequencyOverviewParameterCells m_paramCells;
        private FrequencyOverviewResultCells m_resultCells;
        private SteppedSpectrumMCpp m_dsp;
        private IQArray m_iq = new IQArray();
        private FloatArray m_spectrum = new FloatArray();

        static FrequencyOverviewMeasurement()
        {
            Icon icon = GetIcon(typeof(FrequencyOverviewView), "Zalrotor.RF.Lancer.Measurements.Measurements.Overviews.Frequency.HI.frequencyoverview.ico");
            s_info = new MeasurementViewInformation(s_measurementId, 0, "Frequency Overview", icon, true);
        }

        public FrequencyOverviewMeasurement(IRSASystem system)
            : base(system)
        {
            // The DSP object is registered through MakeDisposable as soon as it is built.
            MakeDisposable(m_dsp = new SteppedSpectrumMCpp());
        }

        internal static string MeasId
        {
            get { return s_measurementId; }
        }

        internal static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        public override IMeasurementViewInformation Type
        {
            get { return Information; }
        }

        public override Type[] SupportedSourcesSettings
        {
            get { return s_supportSources; }
        }

        public override bool IsOverview
        {
            get { return true; }
        }

        public IFrequencyOverviewParameters Parameters
        {
            get { return m_paramCells; }
        }

        public IFrequencyOverviewResults Results
        {
            get { return m_resultCells; }
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            m_paramCells = new FrequencyOverviewParameterCells(db, Type.MeasurementIdentifier, Analysis);
            m_resultCells = new FrequencyOverviewResultCells(db, Type.MeasurementIdentifier, Analysis, m_paramCells);
            collection.AddChild(m_paramCells);
            collection.AddChild(m_resultCells);
        }

        public override void Setup()
        {
            base.Setup();
            IRFInputSourceSettings settings = GetRFSettings();
            if (settings != null)
            {
                double cf, span;
                // Both values are read inside one ISDB transaction and written to the source
                // settings only after it closes.
                using (Sys.ISDB.BeginTransaction())
                {
                    cf = SystemParameters.SpectrumCenterFrequency.Value;
                    span = SystemParameters.MeasurementBandwidth.Value;
                }
                settings.CenterFrequency.Value = cf;
                settings.Span.Value = span;
                settings.MultipleAcquisitions.Value = false;
            }
        }

        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            // Every record is handled in one call, so this is never set false.
            lastInRecordSet = true;
            IIQData data = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, 0);
            IRFInputDataSettings settings = data == null ? null : data.GetDataSettingsObject() as IRFInputDataSettings;
            if (settings == null)
            {
                return ProcessDataResult.NoResults;
            }
            double fs = settings.SamplingFrequency;
            // Example: 1,000,000 samples give frames of 10,000; a record under 1,600 samples gives
            // a frame under 16 and no results.
            int frame = (int)(settings.AcquisitionSamples / NumberLines);
            if (frame < 16)
            {
                return ProcessDataResult.NoResults;
            }

            double span = settings.Span;
            // RBW is the larger of span/500 and three frequency bins of one frame (fs/frame).
            // Example: span 40 MHz, fs 50 MHz and frame 10,000 give 80 kHz and 15 kHz, so 80 kHz.
            double rbw = Math.Max(span / 500, 3 * fs / frame);
            StepSegment[] segments = m_dsp.Initialize(settings.CenterFrequency, span, rbw, WindowType.Kaiser, SpectrogramLine.Length, span, fs);
            if (segments == null || segments.Length == 0)
            {

                return ProcessDataResult.ErrorEncountered;
            }

            // With the numbers above, 10,000 / 50 MHz is 200 µs per line, so the 100 lines cover
            // 20 ms.
            double lineTime = frame / fs;
            AcquisitionTimeSpan timeSpan = new AcquisitionTimeSpan(data.Timestamp, 0, NumberLines * lineTime, data.ID, data.RecordSetID);
            SpectrogramWaveformCell result = (SpectrogramWaveformCell)m_resultCells.SpectrogramResult;
            // The overview shows all the record's lines.
            result.SetRangeOfLines(new LineRange(0, NumberLines - 1));
            result.ResetNumberLines(true);
            using (result.BeginInsertLine(data.Timestamp, data.Timestamp, new TimeStamp(data.Timestamp, (decimal)(NumberLines * lineTime)), timeSpan))
            {
                for (int i = 0; i < NumberLines; i++)
                {
                    // Reads at most the DSP's sample count for segment 0 from the start of frame
                    // i; any failed read returns ErrorEncountered at once.
                    if (!data.GetData(i * frame, Math.Min(frame, m_dsp.GetNumberSamples(0)), m_iq))
                    {

                        return ProcessDataResult.ErrorEncountered;
                    }
                    // Only segment 0 is computed, whatever number of segments Initialize returned.
                    m_dsp.ComputeSpectrumSegment(0, m_iq, m_spectrum);
                    SpectrogramLine line = new SpectrogramLine();
                    line.SetSpectrum(m_spectrum);
                    line.SetTimestamp(data.Timestamp, (decimal)(i * lineTime));
                    line.TimeLength = lineTime;
                    line.XStart = settings.CenterFrequency - span / 2;
                    line.XRange = span;
                    line.RecordSetId = line.FirstRecordSetId = line.LastRecordSetId = data.RecordSetID;
                    line.FirstInRecord = i == 0;
                    line.ResolutionBandwidth = m_dsp.ActualRBW;
                    line.Valid = true;
                    result.InsertLine(line);
                }
            }
            result.SetCurrentRecordSetId(data.RecordSetID);

            IAnalysisTimingParameters timing = SystemParameters.AnalysisTiming;
            LineRange analysis = Lines(timing.Offset.Value, timing.LengthActual.Value, lineTime);
            m_resultCells.SetAnalysisTimeRange(analysis);
            m_resultCells.SetSpectrumTimeRange(Lines(timing.SpectrumOffset.Value, timing.SpectrumLengthActual.Value, lineTime));
            // The results window is given the same lines as the analysis window.
            m_resultCells.SetResultsTimeRange(analysis);
            return ProcessDataResult.FullResultsComplete;
        }

        /// <summary>
        /// Lines covering the time from start for length seconds (line 0 being the end of the record).
        /// </summary>
        private static LineRange Lines(double start, double length, double lineTime)
        {
            long first = NumberLines - 1 - (long)Math.Floor((start + length) / lineTime);
            long last = NumberLines - 1 - (long)Math.Floor(start / lineTime);
            // A window reaching past the record's end gives a negative first, which is raised to
            // 0; last is capped at 99.
            return new LineRange(Math.Max(0, first), Math.Min(NumberLines - 1, last));
        }
    }
}
