/*
 * Holds the user settings of a CCDF measurement as cells in the instrument state database: the
 * timing method, the total time, two readouts, a reset trigger, graph settings and three trace
 * cells. CreateChildren builds and registers these cells. CreateDependencies then passes the
 * method, the total time and the analysis bandwidth and frequency to
 * AddParameterForSettingsChange. The class is its own trace collection, so Traces returns this
 * object and Trace1 to Trace3 hand out the trace cells.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// CCDF settings: the measurement bandwidth is the analysis one; the accumulation time is set by
    /// the timing method (one acquisition, a total time, or continuous). Trace 3 is the Gaussian
    /// reference.
    /// </summary>
    internal class CCDFParameterCells : ParameterCellsBase, ICCDFParameters, ICCDFTraces
    {
        /// <summary>
        /// Selects how accumulation time is set: a single acquisition, a total time, or continuous.
        /// </summary>
        EnumCell<MeasurementTimeMethodType> m_method;
        NumericCell m_totalTime, m_readoutTotalTime, m_readoutX;
        TriggerCell m_reset;
        GraphCells m_graph;
        CCDFTraceCells m_trace1, m_trace2, m_trace3;
        TraceParametersCollection m_traces;

        public CCDFParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name, analysis)
        {
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            // Built with Single as both of its initial values.
            m_method = new EnumCell<MeasurementTimeMethodType>(ISDB, "method", MeasurementTimeMethodType.Single, MeasurementTimeMethodType.Single);
            m_method.SetDisplayAttributes("Measurement Time");
            AddChild(m_method);
            // Total time starts at 0.1 s, and the range set below holds it between 0.001 s and
            // 1000 s.
            m_totalTime = new NumericCell(ISDB, "totalTime", 0.1m, 0.1m);
            m_totalTime.SetDisplayAttributes(DisplayAttributes.GetDefault("Total Time", UnitsType.s));
            m_totalTime.InitRange(0.001m, 1000m);
            m_totalTime.InitializeAuto(false, false);
            AddChild(m_totalTime);
            // Unlike the total time and readout X, no range is set on the readout time here.
            m_readoutTotalTime = new NumericCell(ISDB, "readoutTime", 0m, 0m);
            m_readoutTotalTime.SetDisplayAttributes(DisplayAttributes.GetDefault("Time", UnitsType.s));
            AddChild(m_readoutTotalTime);
            // The dB above average at which the probability is read out, limited to 0 to 100 dB.
            m_readoutX = new NumericCell(ISDB, "readoutX", 0m, 0m);
            m_readoutX.SetDisplayAttributes(DisplayAttributes.GetDefault("dB above Avg", UnitsType.dB));
            m_readoutX.InitRange(0m, 100m);
            AddChild(m_readoutX);
            m_reset = new TriggerCell(ISDB, "reset");
            // Not savable, so a reset request is not kept with the stored settings.
            m_reset.Savable = false;
            AddChild(m_reset);
            m_graph = new GraphCells(ISDB);
            AddChild(m_graph);
            // Only trace 1 is created active; trace 2 and the Gaussian trace 3 start inactive.
            m_trace1 = new CCDFTraceCells(ISDB, "trace1", "Trace 1", TraceSelection.Trace1, true);
            m_trace2 = new CCDFTraceCells(ISDB, "trace2", "Trace 2", TraceSelection.Trace2, false);
            m_trace3 = new CCDFTraceCells(ISDB, "trace3", "Gaussian", TraceSelection.Trace3, false);
            AddChild(m_trace1);
            AddChild(m_trace2);
            AddChild(m_trace3);
            // The collection wraps the same three cells in the same order, so GenericTraces and
            // Trace1 to Trace3 reach the same objects.
            m_traces = new TraceParametersCollection(ISDB, new TraceCells[] { m_trace1, m_trace2, m_trace3 });
            AddChild(m_traces);
        }

        public override void CreateDependencies()
        {
            // The base dependencies come first. The bandwidth and frequency added after the local
            // cells live in the shared analysis parameters, not in this group.
            base.CreateDependencies();
            AddParameterForSettingsChange(m_method);
            AddParameterForSettingsChange(m_totalTime);
            AddParameterForSettingsChange(AnalysisParameters.MeasurementBandwidth);
            AddParameterForSettingsChange(AnalysisParameters.MeasurementFrequency);
        }

        /// <summary>
        /// Not a cell of this group; it is passed through from the analysis parameters.
        /// </summary>
        public INumericParameterEx MeasurementBandwidth { get { return AnalysisParameters.MeasurementBandwidth; } }
        public IEnumParameter<MeasurementTimeMethodType> MeasTimeMethodType { get { return m_method; } }
        public INumericParameter TotalTime { get { return m_totalTime; } }
        public INumericParameter ReadoutTotalTime { get { return m_readoutTotalTime; } }
        /// <summary>The accumulation time the measurement collects in the total-time method: the total time.</summary>
        public INumericParameter MeasTime { get { return m_totalTime; } }
        public IBooleanParameter ResetAccumulating { get { return m_reset; } }
        public IGraphParameters Graph { get { return m_graph; } }
        /// <summary>
        /// Returns this object, which implements ICCDFTraces through Trace1 to Trace3 below.
        /// </summary>
        public ICCDFTraces Traces { get { return this; } }
        public ITraceParametersCollection GenericTraces { get { return m_traces; } }
        public INumericParameter ReadoutX { get { return m_readoutX; } }
        public ICCDFTraceParameters Trace1 { get { return m_trace1; } }
        public ICCDFTraceParameters Trace2 { get { return m_trace2; } }
        public ICCDFTraceParameters Trace3 { get { return m_trace3; } }
    }
}
