/*
 * Holds the trace cells for the pulse trace: one composite contains a single trace cell set and
 * exposes it both as a typed Trace and as a TraceCells array. CreateChildren builds the Trace1
 * trace, active and enabled by default, and registers it as a child. The trace subclass adds
 * nothing beyond its base.
 */
using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class PulseTraceTracesCells : CompositeCell, IPulseTraceTraces
    {
        PulseTraceTraceParameterCells m_trace;
        TraceCells[] m_traces;

        public PulseTraceTracesCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // Set before CreateChildren, so the trace added there is created with this setting in
            // place.
            ChildrenInheritSaveSubsetMembership = true;
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // The array and m_trace refer to the same single object.
            m_traces = new TraceCells[] {
                m_trace = new PulseTraceTraceParameterCells(ISDB, "trace", "Trace", TraceSelection.Trace1, true, true)}; 

            AddChild(m_trace);
        }

        public TraceCells[] Traces
        {
            get
            {
                // Returns a fresh copy, so callers cannot replace the stored element.
                TraceCells[] dupTR = new TraceCells[m_traces.Length];
                m_traces.CopyTo(dupTR, 0);
                return dupTR;
            }
        }

        public IPulseTraceTraceParameters Trace
        {
            get
            {
                return m_trace;
            }
        }

    }

    #region Traces
    public class PulseTraceTraceParameterCells : TraceCells, IPulseTraceTraceParameters
    {
        public PulseTraceTraceParameterCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace, bool defaultActive, bool defaultEnabled)
            : base(db, name, description, trace, defaultActive, defaultEnabled)
        {
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
        }

        public override void Update()
        {
            base.Update();
        }
    }
    #endregion
}
