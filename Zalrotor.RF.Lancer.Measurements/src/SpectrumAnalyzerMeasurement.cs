/*
 * Runs the spectrum measurement on top of a shared spectrum implementation that supplies the IQ
 * data, the stepped-spectrum settings and the current step. Setup takes a snapshot of the
 * detectors, processing functions, frequency range and math operands. Each record or record set
 * then calls ComputeSpectrum, which fills the current segment of every needed trace. Once the
 * CISPR sequencer reports a set ready, it corrects and processes the traces, computes the math
 * trace and publishes the resolution bandwidth in one transaction. The cells are created in
 * CreateCells and wired to the processing objects there.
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
    /// The spectrum measurement: a facade over the shared spectrum implementation (which tunes the
    /// source and hands over each acquisition). Each enabled trace computes the spectrum of the
    /// analysis window with its own detector, segment by segment of a stepped span, and is
    /// processed (normal, average, max/min hold) into its result trace; trace 4 is the math trace.
    /// </summary>
    public class SpectrumAnalyzerMeasurement : MeasurementFacade, ISpectrumAnalyzerMeasurement
    {
        /// <summary>
        /// Three detector traces are computed here; the fourth result trace is the math trace,
        /// which is held apart in m_mathTrace.
        /// </summary>
        private const int TraceCount = 3;
        private static string s_measurementId = "specan";
        private static MeasurementViewInformation s_info;

        private SpectrumMeasurementsImplementation m_measImpl;
        private SpectrumAnalyzerCells m_cells;
        private SpectrumCISPRSequencer m_cisprSequencer;
        /// <summary>
        /// Per-trace DSP, processing and spectrum buffers, indexed 0 to 2 in the same order as
        /// m_traceParams.
        /// </summary>
        private SteppedSpectrumMCpp[] m_dsp = new SteppedSpectrumMCpp[TraceCount];
        private WaveformProcessing[] m_processed = new WaveformProcessing[TraceCount];
        private FloatArray[] m_spectrum = new FloatArray[TraceCount];
        private ISpectrumAnalyzerTraceParameters[] m_traceParams = new ISpectrumAnalyzerTraceParameters[TraceCount];
        private SpectrumMathTrace m_mathTrace = new SpectrumMathTrace();
        private ITraceCorrector m_traceCorrector;
        private FloatArray m_segment = new FloatArray();
        private IQArray m_iq = new IQArray();
        /// <summary>
        /// Reused for every published result; its fields are overwritten before each use.
        /// </summary>
        private AcquisitionTimeSpan m_timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
        /// <summary>
        /// Start and stop frequencies read in Setup and used by ResetTraces.
        /// </summary>
        private double m_start;
        private double m_stop;

        static SpectrumAnalyzerMeasurement()
        {
            // The icon is loaded from a resource embedded beside SpectrumView.
            Icon icon = GetIcon(typeof(SpectrumView), "Zalrotor.RF.Lancer.Measurements.Measurements.Spectrum.HI.spectrum.ico");
            s_info = new MeasurementViewInformation(s_measurementId, 0, DisplayName, icon, true);
        }

        public SpectrumAnalyzerMeasurement(IRSASystem system)
            : base(system)
        {
            // Each DSP and processing object is registered with MakeDisposable; the spectrum
            // buffers aren't.
            for (int i = 0; i < TraceCount; i++)
            {
                MakeDisposable(m_dsp[i] = new SteppedSpectrumMCpp());
                MakeDisposable(m_processed[i] = new WaveformProcessing());
                m_spectrum[i] = new FloatArray();
            }
            MakeDisposable(m_mathTrace);
        }

        internal static string MeasId
        {
            get { return s_measurementId; }
        }

        internal static string DisplayName
        {
            get { return "Spectrum"; }
        }

        internal static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        public override IMeasurementViewInformation Type
        {
            get { return Information; }
        }

        public ISpectrumAnalyzerParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public ISpectrumAnalyzerResults Results
        {
            get { return m_cells.ResultCells; }
        }

        protected override ParameterCellsBase ParameterCells
        {
            get { return m_cells.ParameterCells; }
        }

        public override IMarkerTrace[] Traces
        {
            // Four traces are exposed for markers, although only three are computed per detector;
            // the fourth is the math result.
            get { return new IMarkerTrace[] { (IMarkerTrace)Results.Trace1, (IMarkerTrace)Results.Trace2, (IMarkerTrace)Results.Trace3, (IMarkerTrace)Results.Trace4 }; }
        }

        /// <summary>The markers on the spectrum read it through the spectrum's marker extension.</summary>
        public override void CreationComplete()
        {
            base.CreationComplete();
            foreach (IMarkerParameter marker in SystemParameters.Markers.Markers)
            {
                IMeasurementMarkerParameter m = marker.GetMeasurementMarker(Type.MeasurementIdentifier);
                if (m != null)
                {
                    m.Extension = new SpectrumMeasurementMarkerExtension(Results, Parameters, m);
                }
            }
        }

        public override void Initialize(IAnalysis analysis)
        {
            // m_measImpl is read by CreateCells, through SharedCells, and by the sequencer line
            // below, so it is set first.
            m_measImpl = Implementation as SpectrumMeasurementsImplementation;
            base.Initialize(analysis);
            m_cisprSequencer = new SpectrumCISPRSequencer(m_measImpl.CISPRSequencer);
            // The trace corrector is obtained from the external corrections through a cast to an
            // internal interface, and is registered with MakeDisposable.
            MakeDisposable(m_traceCorrector = ((IExternalCorrectionsInternal)SystemParameters.ExternalCorrections).GetTraceCorrector());
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            m_cells = new SpectrumAnalyzerCells(Sys, db, Analysis, Type.MeasurementIdentifier, m_measImpl.SharedCells);
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);

            // Each processing object is bound to its result trace, its trace parameters and its
            // multi-trace processing parameter. The math trace gets trace 4's parameters and
            // result.
            ISpectrumAnalyzerTraces traces = m_cells.ParameterCells.Traces;
            m_traceParams[0] = traces.Trace1;
            m_traceParams[1] = traces.Trace2;
            m_traceParams[2] = traces.Trace3;
            IWaveformResult[] results = { Results.Trace1, Results.Trace2, Results.Trace3 };
            for (int i = 0; i < TraceCount; i++)
            {
                m_processed[i].Result = results[i];
                m_processed[i].ProcessedTraceParameters = m_traceParams[i];
                m_processed[i].MultiTraceProcessingParameter = m_traceParams[i].MultiTraceProcessing;
            }
            m_mathTrace.Parameters = traces.Trace4;
            m_mathTrace.Result = Results.Trace4;
        }

        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings settings)
        {
            base.AddSource(source, settings);
            // Only RF input settings reach the parameter cells; any other source settings go to
            // the base only.
            IRFInputSourceSettings rfSettings = settings as IRFInputSourceSettings;
            if (rfSettings != null)
            {
                m_cells.ParameterCells.SourceSettings = rfSettings;
            }
        }

        public override void Setup()
        {
            base.Setup();
            DetectorType[] detectors = new DetectorType[TraceCount];
            TraceSelection left, right;
            // The detectors, processing functions, frequency range and math operands are read
            // together in one transaction.
            using (Sys.ISDB.BeginTransaction())
            {
                for (int i = 0; i < TraceCount; i++)
                {
                    detectors[i] = SpectrumMeasurementsSharedParameterCells.ConvertTraceDetection(m_traceParams[i].Detection.Value);
                    // The function too, so that a run (a replay) asked for after its change runs with it: the
                    // change's own notice reaches the processing on the analysis chain's client thread, which can
                    // come after the run's records.
                    m_processed[i].MultiTraceProcessing = m_traceParams[i].MultiTraceProcessing.Value;
                }
                m_start = Parameters.StartFrequency.Value;
                m_stop = Parameters.StopFrequency.Value;
                left = Parameters.Traces.Trace4.LeftOperand.Value;
                right = Parameters.Traces.Trace4.RightOperand.Value;
            }
            // Every spectrum buffer is sized to the implementation's trace point count before the
            // first segment arrives.
            for (int i = 0; i < TraceCount; i++)
            {
                m_spectrum[i].Count = m_measImpl.TracePoints;
            }
            // A selection other than Trace1, Trace2, Trace3 or Trace5 gives a null operand.
            m_mathTrace.LeftOperand = GetTrace(left);
            m_mathTrace.RightOperand = GetTrace(right);
            // The CISPR sequencer is reset so that the new run's sequence starts over.
            m_cisprSequencer.Reset();
        }

        /// <summary>
        /// Uses m_start and m_stop from Setup, so Setup must have run first. The math trace is
        /// reset to the same point count.
        /// </summary>
        public override void ResetTraces()
        {
            base.ResetTraces();
            for (int i = 0; i < TraceCount; i++)
            {
                m_processed[i].Reset(m_measImpl.TracePoints, m_start, m_stop);
            }
            m_mathTrace.Reset(m_measImpl.TracePoints);
        }

        protected override ProcessDataResult ProcessResults(ProcessDataResult result)
        {
            return result;
        }

        public override ProcessDataResult ProcessRecordCallback(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, out bool lastInRecordSet)
        {
            // Each record is treated as the last one in its record set.
            lastInRecordSet = true;
            // An error already reported by the shared implementation is passed on without
            // computing anything.
            if (Implementation.ProcessRecordResult == ProcessDataResult.ErrorEncountered)
            {
                return ProcessDataResult.ErrorEncountered;
            }
            return ComputeSpectrum(m_measImpl.IQData);
        }

        public override ProcessDataResult ProcessRecordSetCallback(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordSetInfo)
        {
            if (Implementation.ProcessRecordSetResult == ProcessDataResult.ErrorEncountered)
            {
                return ProcessDataResult.ErrorEncountered;
            }
            return ComputeSpectrum(m_measImpl.IQData);
        }

        /// <summary>
        /// Computes the current segment of every enabled trace from the analysis window of the
        /// record; once the last segment (and CISPR piece) is in, the traces are published.
        /// </summary>
        private ProcessDataResult ComputeSpectrum(IIQData data)
        {
            IRFInputDataSettings dataSettings = m_measImpl.RFDataSettings;
            // Missing data, missing RF settings or no segments to step through all count as an
            // error.
            if (data == null || dataSettings == null || m_measImpl.SegmentsCount == 0)
            {
                return ProcessDataResult.ErrorEncountered;
            }

            // The segment of the stepped span that is filled in this call.
            int segmentIndex = m_measImpl.StepIndex;
            double fs = dataSettings.SamplingFrequency;
            int acqStart, winStart, trigStart, analysisLength, trigDelay, wpTrigDelay;
            bool winStartFoundInData;
            double analysisStartTime;
            if (!GetAnalysisWindow(data, 1.0 / fs, (int)dataSettings.AcquisitionSamples, 0, 3, 1000000000, out acqStart, out winStart, out trigStart,
                    out analysisLength, out trigDelay, out wpTrigDelay, out winStartFoundInData, out analysisStartTime, 0.0))
            {
                return ProcessDataResult.ErrorEncountered;
            }
            // At most one frame is analysed. With a frame length of 1024 and a 5000-sample
            // analysis window, 1024 samples are read starting at acqStart.
            int samples = Math.Min(m_measImpl.FrameLength, analysisLength);
            if (samples <= 0 || !data.GetData(acqStart, samples, m_iq))
            {
                return ProcessDataResult.ErrorEncountered;
            }

            double rbw = 0;
            for (int i = 0; i < TraceCount; i++)
            {
                if (!NeedTrace(i))
                {
                    continue;
                }
                // Each needed trace's DSP is set up again on every call with its current detector
                // and the sample count. It then computes this segment's points and the resolution
                // bandwidth. rbw keeps the value from the last trace computed and stays 0 when no
                // trace is needed.
                m_dsp[i].Initialize(m_measImpl.SteppedSpectrum, SpectrumMeasurementsSharedParameterCells.ConvertTraceDetection(m_traceParams[i].Detection.Value), m_iq.Count, 1);
                m_dsp[i].ComputeSpectrumSegment(segmentIndex, 0, m_iq, m_segment, out rbw);
                int offset = m_dsp[i].GetSpectrumOffset(segmentIndex);
                m_spectrum[i].Count = m_dsp[i].TracePoints;
                // The segment is copied to its offset in the trace and clipped at the trace's end.
                // With offset 800, 401 segment points and 1001 trace points, points 0 to 200 are
                // copied.
                for (int k = 0; k < m_segment.Count && offset + k < m_spectrum[i].Count; k++)
                {
                    m_spectrum[i][offset + k] = m_segment[k];
                }
            }

            bool recordDone, datasetDone, setReady, allDone;
            // Nothing is published until the sequencer has a full set; the spectra keep the
            // segments filled so far for later calls.
            m_cisprSequencer.NextData(data, out recordDone, out datasetDone, out setReady, out allDone);
            if (!setReady)
            {
                return ProcessDataResult.NoResults;
            }

            // The published range is centred on the stepped spectrum's centre: a centre of 1 GHz
            // and a span of 40 MHz give 0.98 to 1.02 GHz.
            double start = m_measImpl.SteppedSpectrum.CenterFrequency - m_measImpl.SteppedSpectrum.Span / 2;
            double stop = start + m_measImpl.SteppedSpectrum.Span;
            m_timeSpan.TimeReference = data.Timestamp;
            m_timeSpan.Start = analysisStartTime;
            // The time span covers the samples analysed: 1024 samples at 1 MHz give 1.024 ms.
            m_timeSpan.Length = samples / fs;
            m_timeSpan.RecordId = data.ID;
            m_timeSpan.RecordSetId = data.RecordSetID;

            bool full = true;
            using (Sys.ISDB.BeginTransaction())
            {
                for (int i = 0; i < TraceCount; i++)
                {
                    // A trace that isn't needed is reset to zero points and doesn't count towards
                    // full.
                    if (!NeedTrace(i))
                    {
                        m_processed[i].Reset(0, start, stop);
                        continue;
                    }
                    // Processing restarts when a reset is pending or when the point count has
                    // changed.
                    if (ResetTracesPending || m_processed[i].Count != m_spectrum[i].Count)
                    {
                        m_processed[i].Reset(m_spectrum[i].Count, start, stop);
                    }
                    // The correction is applied in place, in dBm, before the trace is processed.
                    m_traceCorrector.Correct(m_spectrum[i], UnitsType.dBm, start, stop);
                    m_processed[i].AddTrace(m_spectrum[i], 0, m_timeSpan, start, stop, true, true);
                    full &= m_processed[i].FullResultsComplete;
                }
                // The pending reset is cleared only after every trace has been handled. The math
                // trace is computed after its operands have been updated.
                ResetTracesPending = false;
                m_mathTrace.ComputeMathResult(m_timeSpan);
                Results.ActualResolutionBandwidth.SetValue(rbw, m_timeSpan);
            }
            // A stopped measurement reports full results even when a processed trace isn't
            // complete yet.
            return (Stopped || full) ? ProcessDataResult.FullResultsComplete : ProcessDataResult.PartialResultsComplete;
        }

        private bool NeedTrace(int index)
        {
            // && binds tighter than ||, so a trace is needed when it is enabled, or when the math
            // trace is enabled and uses it as an operand.
            return m_traceParams[index].Enable.Value || m_mathTrace.Enabled && m_mathTrace.IsOperand(m_processed[index].Result);
        }

        private IWaveformResult GetTrace(TraceSelection selection)
        {
            switch (selection)
            {
                case TraceSelection.Trace1:
                    return Results.Trace1;
                case TraceSelection.Trace2:
                    return Results.Trace2;
                case TraceSelection.Trace3:
                    return Results.Trace3;
                case TraceSelection.Trace5:
                    return Results.Trace5;
                default:
                    return null;
            }
        }

        public override void Dispose()
        {
            // m_cells is null when CreateCells never ran.
            base.Dispose();
            if (m_cells != null)
            {
                m_cells.Dispose();
            }
        }
    }
}
