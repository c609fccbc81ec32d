using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// This class defines a composite cell containing all the traces for the Frequency Overview measurement.
    /// </summary>
    public class FrequencyOverviewTracesCells : CompositeCell, IFrequencyOverviewTraces
    {
        private FrequencyOverviewTraceParameterCells m_trace;
        private TraceCells[] m_traces;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="db">State database</param>
        /// <param name="name">Name of the cell</param>
        public FrequencyOverviewTracesCells(InstrumentStateDatabase db, string name) : base(db, name)
        {
            // Children join the save subset of this cell, so the trace settings are saved with it.
            ChildrenInheritSaveSubsetMembership = true;

            CreateChildren();
        }

        /// <summary>
        /// Creates child cells
        /// </summary>
        public override void CreateChildren()
        {
            // The array holds exactly one trace, and m_trace is that same object, so Traces and
            // SpectrogramTrace return the same cell.
            base.CreateChildren();

            //Limit to 1 trace (trace 1).
            m_traces = new TraceCells[1];
            // The trace is Trace1, active and enabled by default.
            m_trace = new FrequencyOverviewTraceParameterCells(ISDB, "spectrogram", "Spectrogram Trace", TraceSelection.Trace1, 
                                                                true, true);
            m_traces[0] = m_trace;
            AddChild(m_trace);
        }

        /// <summary>
        /// All traces
        /// </summary>
        public TraceCells[] Traces
        {
            get
            {
                // A copy is returned so callers cannot replace entries in the internal array.
                var traces = new TraceCells[m_traces.Length];
                m_traces.CopyTo(traces, 0);
                return traces;
            }
        }

        /// <summary>
        /// Spectrogram Trace
        /// </summary>
        public IFrequencyOverviewTraceParameters SpectrogramTrace
        {
            get { return m_trace; }
        }

    }
}
