/*
 * Creates the result cells the spectrum measurement fills: three power traces whose Y units follow
 * the selected power units, a math trace fixed in dB, and scalar results for marker noise
 * correction and actual RBW. The parameter cells must be fully built first, because each trace
 * cell is bound to its trace parameters from paramCells.Traces. The fifth trace is not created
 * here but read from the shared spectrum results.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Results of the spectrum measurement: three power traces over frequency, the math trace
    /// (dB), the selected spectrogram line (shared with the spectrogram), the actual RBW and the
    /// marker noise correction.
    /// </summary>
    public class SpectrumAnalyzerResultCells : ResultCellsBase, ISpectrumAnalyzerResults
    {
        private SpectrumAnalyzerParameterCells m_paramCells;
        private MeasurementsSharedCells m_sharedCells;
        /// <summary>
        /// Fixed at three; the constructor fills every slot, and Trace1 to Trace3 read them by
        /// index.
        /// </summary>
        private PowerWaveformCell[] m_traces = new PowerWaveformCell[3];
        private WaveformCell m_mathTrace;
        private ScalarResultCell m_noiseMarkerCorrection;
        private ScalarResultCell m_actualRbw;

        internal SpectrumAnalyzerResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis,
            SpectrumAnalyzerParameterCells paramCells, MeasurementsSharedCells sharedCells)
            : base(db, name, analysis)
        {
            m_paramCells = paramCells;
            m_sharedCells = sharedCells;

            ISpectrumAnalyzerTraces traces = paramCells.Traces;
            ITraceParameters[] parameters = { traces.Trace1, traces.Trace2, traces.Trace3 };
            for (int i = 0; i < m_traces.Length; i++)
            {
                // Each power trace starts in dBm with X in Hz; the amplitude converter lets the Y
                // units change with AnalysisParameters.PowerUnits.
                ImplicitXSpectrumWaveform waveform = new ImplicitXSpectrumWaveform(0, false);
                waveform.InitializeDynamicYUnits(new AmplitudeConverter(), UnitsType.dBm);
                waveform.XUnitsInternal = UnitsType.Hz;
                // Named trace1 to trace3 and paired with the trace parameters at the same index.
                // The limit ids are 0 to 2, leaving 3 for the math trace.
                m_traces[i] = new PowerWaveformCell(AnalysisParameters.PowerUnits, ISDB, "trace" + (i + 1), waveform, MarkerX.Frequency, parameters[i],
                    TraceInfo("Trace " + (i + 1), i, UnitsType.dBm));
                SetupTrace(m_traces[i]);
            }

            // The math trace has fixed dB Y units and no unit converter, so the power units
            // setting does not change it.
            ImplicitXSpectrumWaveform math = new ImplicitXSpectrumWaveform(0, false);
            math.YUnitsInternal = UnitsType.dB;
            math.XUnitsInternal = UnitsType.Hz;
            m_mathTrace = new WaveformCell(ISDB, "trace4", math, MarkerX.Frequency, traces.Trace4, TraceInfo("Math", 3, UnitsType.dB));
            SetupTrace(m_mathTrace);

            m_noiseMarkerCorrection = new ScalarResultCell(ISDB, "noiseMarkerCorrection", UnitsType.dB);
            AddChild(m_noiseMarkerCorrection);
            m_actualRbw = new ScalarResultCell(ISDB, "actualRBW", UnitsType.Hz);
            AddChild(m_actualRbw);
        }

        private static ResultLimitInformation TraceInfo(string name, int id, UnitsType units)
        {
            // Every trace gets a mask limit with zero values and a Y display of two decimals in
            // the given units.
            return new ResultLimitInformation(SpectrumAnalyzerMeasurement.MeasId, name, id,
                new DisplayAttributes(name, units, MetricPrefix.None, RoundMode.Decimal, 2), ArrayLimitType.Mask, 0, 0, 0, null);
        }

        private void SetupTrace(WaveformCell cell)
        {
            // X values show in Hz with an automatic metric prefix and six significant digits;
            // marker searches use the analysis markers.
            cell.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 6));
            cell.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            AddChild(cell);
        }

        public IWaveformResult Trace1 { get { return m_traces[0]; } }
        public IWaveformResult Trace2 { get { return m_traces[1]; } }
        public IWaveformResult Trace3 { get { return m_traces[2]; } }
        public IWaveformResult Trace4 { get { return m_mathTrace; } }
        public IWaveformResult Trace5 { get { return m_sharedCells.SpecanResultCells.SelectedSpectrogramTrace; } }
        public IScalarResult NoiseMarkerCorrection { get { return m_noiseMarkerCorrection; } }
        public IScalarResult ActualResolutionBandwidth { get { return m_actualRbw; } }
        /// <summary>
        /// Plain stored values; nothing in this class reads them.
        /// </summary>
        public long SegmentStart { get; set; }
        public long SegmentStop { get; set; }
    }
}
