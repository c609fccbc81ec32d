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
                MakeDependentOn(t.Active);
            }
        }

        /// <summary>
        /// One trace is active (selected) at a time: the trace made active deselects the others, so
        /// markers, readouts and a recalled trace go to it.
        /// </summary>
        public override void Update()
        {
            base.Update();
            foreach (TraceCells t in m_traces)
            {
                if (t.Active.Value && ISDB.ParameterChangeReasonIncludes(t.Active, ChangeReason.ValueChanged))
                {
                    foreach (TraceCells other in m_traces)
                    {
                        if (other != t)
                        {
                            other.SetInactive();
                        }
                    }
                    break;
                }
            }
        }

        public ITraceParameters[] Traces
        {
            get { return m_traces; }
        }
    }
}
