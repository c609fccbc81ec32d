/*
 * Holds the outputs of a CCDF measurement as result cells. These are three curves tied to the
 * trace settings and a percent curve without any. The scalars are average power, average
 * probability, peak-to-average, six tabular levels and two readout values, and a flag marks the
 * results valid. The constructor stores the parameter group before it calls Initialize, because
 * CreateChildren reads Trace1 to Trace3 from it. Every curve is a waveform with dB on X and
 * percent on Y, and the getters expose the cells through the result interfaces.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// CCDF results: the curves (percent of samples vs dB above average), the statistics and the
    /// readout at the readout X.
    /// </summary>
    internal class CCDFResultCells : ResultCellsBase, ICCDFResults
    {
        CCDFParameterCells m_parameters;
        WaveformCell m_trace1, m_trace2, m_trace3, m_percent;
        ScalarResultCell m_averagePower, m_averagePercent, m_peakToAverage, m_readoutY, m_readoutYPosition;
        /// <summary>
        /// Six levels, one per probability from 10 % down to 0.0001 %. Index 0 is 10 %, matching
        /// Tabular10Percent to Tabular0Point0001Percent below.
        /// </summary>
        ScalarResultCell[] m_table = new ScalarResultCell[6];
        BooleanCell m_valid;

        public CCDFResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, CCDFParameterCells parameters)
            : base(db, name, analysis)
        {
            m_parameters = parameters;
            // Initialize is called here only after m_parameters is assigned, so its null check
            // passes and the children are built.
            Initialize();
        }

        protected override void Initialize()
        {
            // The children need the parameters, set after the base constructor.
            if (m_parameters != null)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            // Each curve is tied to the trace settings of the same number in the parameter group.
            m_trace1 = Trace("trace1", m_parameters.Trace1);
            m_trace2 = Trace("trace2", m_parameters.Trace2);
            m_trace3 = Trace("trace3", m_parameters.Trace3);
            // The percent curve is built with no trace parameters, so no trace settings control
            // it.
            m_percent = Trace("percent", null);
            // Average power uses a power cell tied to the analysis power units, with watts as its
            // internal unit, rather than the Scalar helper.
            m_averagePower = new PowerScalarResultCell(AnalysisParameters.PowerUnits, ISDB, "avgPower", UnitsType.W);
            m_averagePower.SetDisplayAttributes("Avg Power");
            AddChild(m_averagePower);
            m_averagePercent = Scalar("avgPercent", "Avg Cum Prob", UnitsType.Percent);
            m_peakToAverage = Scalar("peakToAvg", "Peak-to-Avg", UnitsType.dB);
            // Labels pair with the m_table slots by index; the array needs at least m_table.Length
            // entries or the loop throws IndexOutOfRangeException.
            string[] names = { "10%", "1%", "0.1%", "0.01%", "0.001%", "0.0001%" };
            for (int i = 0; i < m_table.Length; i++)
            {
                // Cell names run from table0 to table5.
                m_table[i] = Scalar("table" + i, names[i], UnitsType.dB);
            }
            m_readoutY = Scalar("readoutY", "Probability", UnitsType.Percent);
            m_readoutYPosition = Scalar("readoutYPos", "Position", UnitsType.dB);
            // Results start out flagged not valid.
            m_valid = new BooleanCell(ISDB, "valid", false, false);
            AddChild(m_valid);
        }

        WaveformCell Trace(string name, ITraceParameters trace)
        {
            // Each curve gets its own empty waveform, so the four cells never share data.
            ExplicitXWaveform wfm = new ExplicitXWaveform(0, false);
            wfm.XUnitsInternal = UnitsType.dB;
            wfm.YUnitsInternal = UnitsType.Percent;
            WaveformCell cell = new WaveformCell(ISDB, name, wfm, MarkerX.Amplitude, trace);
            AddChild(cell);
            return cell;
        }

        ScalarResultCell Scalar(string name, string display, UnitsType units)
        {
            // The cell is added as a child here, so callers only keep the returned reference.
            ScalarResultCell cell = new ScalarResultCell(ISDB, name, units);
            cell.SetDisplayAttributes(DisplayAttributes.GetDefault(display, units, 2));
            AddChild(cell);
            return cell;
        }

        public IWaveformResult Trace1 { get { return m_trace1; } }
        public IWaveformResult Trace2 { get { return m_trace2; } }
        public IWaveformResult Trace3 { get { return m_trace3; } }
        public IWaveformResult TracePercent { get { return m_percent; } }
        public IScalarResult AveragePower { get { return m_averagePower; } }
        public IScalarResult AveragePercent { get { return m_averagePercent; } }
        public IScalarResult PeakToAverage { get { return m_peakToAverage; } }
        /// <summary>
        /// Slot 0 holds the 10 % level, matching the first entry of the label array.
        /// </summary>
        public IScalarResult Tabular10Percent { get { return m_table[0]; } }
        public IScalarResult Tabular1Percent { get { return m_table[1]; } }
        public IScalarResult Tabular0Point1Percent { get { return m_table[2]; } }
        public IScalarResult Tabular0Point01Percent { get { return m_table[3]; } }
        public IScalarResult Tabular0Point001Percent { get { return m_table[4]; } }
        public IScalarResult Tabular0Point0001Percent { get { return m_table[5]; } }
        public IBooleanParameter ResultsAreValid { get { return m_valid; } }
        public IScalarResult ReadoutY { get { return m_readoutY; } }
        public IScalarResult ReadoutYPosition { get { return m_readoutYPosition; } }
    }
}
