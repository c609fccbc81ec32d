using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>The traces of a measurement, as one collection for the views and markers.</summary>
    public class TraceParametersCollection : CompositeCell, ITraceParametersCollection
    {
        private TraceCells[] m_traces;

        public TraceParametersCollection(InstrumentStateDatabase db, TraceCells[] traces)
            : base(db, "traces", false, NotifyPriority.StatePriority, CollectionNotifyPolicy.AddDeleteNotify, false)
        {
            m_traces = traces;
            Savable = false;
            foreach (TraceCells t in traces)
            {
                AddChild(t);
            }
        }

        public ITraceParameters[] Traces
        {
            get { return m_traces; }
        }
    }
}
