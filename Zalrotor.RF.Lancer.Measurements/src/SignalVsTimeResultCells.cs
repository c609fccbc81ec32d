/*
 * Creates the result cells of a signal vs time measurement: up to four waveform trace cells, plus
 * scalar readouts for max, min, average, the max and min locations, trigger position and actual
 * time-domain bandwidth. There is one trace cell for each trace name the measurement information
 * supplies, as far as the parameter cells' trace collection reaches. All cells are made in the
 * constructor and added as children, and the properties expose them under several interface names.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Result cells of the signal vs time measurements: one trace cell per trace the measurement
    /// information names (I and Q for IQ vs Time, four traces for Amplitude vs Time), the
    /// min/max/average readouts and the trigger position.
    /// </summary>
    public class SignalVsTimeResultCells : ResultCellsBase, ISignalVsTimeResults, IMagnitudeVsTimeResults, IIQVsTimeResults
    {
        private ISignalVsTimeMeasurementInformation m_measInfo;
        private SignalVsTimeParameterCells m_paramCells;
        private WaveformCell[] m_traces = new WaveformCell[4];
        private ScalarResultCell m_max, m_maxLocation, m_min, m_minLocation, m_average, m_triggerPos, m_actualTdbw;

        internal SignalVsTimeResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis,
            ISignalVsTimeMeasurementInformation measInfo, SignalVsTimeParameterCells paramCells)
            : base(db, name, analysis)
        {
            m_measInfo = measInfo;
            m_paramCells = paramCells;
            CreateResults();
        }

        private void CreateResults()
        {
            // The base parameter class returns null from GenericTraces, so the parameter cells
            // passed in are expected to supply a collection here.
            ITraceParameters[] traces = m_paramCells.GenericTraces.Traces;
            ResultLimitInformation[] infos = { m_measInfo.TraceInfo, m_measInfo.Trace2Info, m_measInfo.Trace3Info, m_measInfo.Trace4Info };
            string[] names = { m_measInfo.Trace1Name, m_measInfo.Trace2Name, m_measInfo.Trace3Name, m_measInfo.Trace4Name };
            // The loop stops at the shorter of the four slots and the supplied traces. For
            // example, with two trace parameters only slots 0 and 1 are looked at, and slots 2 and
            // 3 stay null.
            for (int i = 0; i < m_traces.Length && i < traces.Length; i++)
            {
                // Names, trace parameters and limit info share index i. A null name leaves its
                // slot empty.
                if (names[i] != null)
                {
                    // The cells are named trace, trace2, trace3 and trace4, so the first one has
                    // no number.
                    m_traces[i] = CreateTraceCell(i == 0 ? "trace" : "trace" + (i + 1), traces[i], infos[i]);
                    AddChild(m_traces[i]);
                }
            }

            UnitsType units = m_measInfo.VerticalUnits;
            AddChild(m_max = new ScalarResultCell(ISDB, "max", m_measInfo.MaxInfo));
            AddChild(m_min = new ScalarResultCell(ISDB, "min", m_measInfo.MinInfo));
            AddChild(m_average = new ScalarResultCell(ISDB, "average", m_measInfo.AverageInfo));
            // Locations are times, so they are in seconds whatever the vertical units are.
            AddChild(m_maxLocation = new ScalarResultCell(ISDB, "maxLocation", UnitsType.s));
            AddChild(m_minLocation = new ScalarResultCell(ISDB, "minLocation", UnitsType.s));
            // The locations read as the time axis does (the trace's x display attributes).
            m_maxLocation.SetDisplayAttributes(new DisplayAttributes("Max Location", UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 4));
            m_minLocation.SetDisplayAttributes(new DisplayAttributes("Min Location", UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 4));
            AddChild(m_triggerPos = new ScalarResultCell(ISDB, "triggerPos", UnitsType.s));
            AddChild(m_actualTdbw = new ScalarResultCell(ISDB, "actualTDBW", UnitsType.Hz));
        }

        private WaveformCell CreateTraceCell(string name, ITraceParameters trace, ResultLimitInformation info)
        {
            // The x axis is time in seconds, and the y axis uses the measurement's vertical units.
            ImplicitXWaveform waveform = new ImplicitXWaveform(0, true);
            waveform.XUnitsInternal = UnitsType.s;
            waveform.YUnitsInternal = m_measInfo.VerticalUnits;
            // A dBm trace gets a PowerWaveformCell that is also given the analysis power units
            // parameter. Any other unit gets a plain WaveformCell.
            WaveformCell cell = m_measInfo.VerticalUnits == UnitsType.dBm
                ? new PowerWaveformCell(AnalysisParameters.PowerUnits, ISDB, name, waveform, MarkerX.Time, trace, info)
                : new WaveformCell(ISDB, name, waveform, MarkerX.Time, trace, info);
            cell.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 4));
            // Each trace gets its own search helper built over the analysis markers.
            cell.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            return cell;
        }

        public IWaveformResult ResultTrace { get { return m_traces[0]; } }
        public IWaveformResult ResultTrace2 { get { return m_traces[1]; } }
        public IWaveformResult ResultTrace3 { get { return m_traces[2]; } }
        public IWaveformResult ResultTrace4 { get { return m_traces[3]; } }
        public IWaveformResult Trace1 { get { return m_traces[0]; } }
        public IWaveformResult Trace2 { get { return m_traces[1]; } }
        public IWaveformResult Trace3 { get { return m_traces[2]; } }
        public IWaveformResult Trace4 { get { return m_traces[3]; } }
        public IWaveformResult ITrace { get { return m_traces[0]; } }
        public IWaveformResult QTrace { get { return m_traces[1]; } }
        public IScalarResult Max { get { return m_max; } }
        public IScalarResult MaxLocation { get { return m_maxLocation; } }
        public IScalarResult Min { get { return m_min; } }
        public IScalarResult MinLocation { get { return m_minLocation; } }
        public IScalarResult Average { get { return m_average; } }
        /// <summary>
        /// SendResultToISDB in the measurement base writes this value in the same transaction as
        /// the trace.
        /// </summary>
        public IScalarResult TriggerPosition { get { return m_triggerPos; } }
        public IScalarResult ActualTimeDomainBandwidth { get { return m_actualTdbw; } }
    }
}
