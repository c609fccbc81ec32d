/*
 * Builds the constellation trace collection, which holds one ConstellationTraceParameterCells. It
 * is exposed both as a generic trace array and as the typed constellation trace.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class ConstellationTracesCells: CompositeCell, IConstellationTraces
    {
        private ConstellationTraceParameterCells m_trace;
        private TraceCells[] m_traces;

        public ConstellationTracesCells( InstrumentStateDatabase db, string name )
            : base( db, name )
        {
            // Children take the save-subset membership of this collection.
            this.ChildrenInheritSaveSubsetMembership = true;
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            m_traces = new TraceCells[1];
            string name = "Constellation Trace";
            m_trace = new ConstellationTraceParameterCells( ISDB, name, name, TraceSelection.Trace1, true, true);
            // Removes the application-setup subset from this trace's save membership and keeps its
            // other subsets.
            m_trace.SaveSubsetMembership &= ~(SaveSubset.ApplicationSetup);
            m_traces[ 0 ] = m_trace;
            AddChild( m_trace );
        }

        public TraceCells[] Traces
        {
            get
            {
                // Returns a copy, so callers can't replace entries in the internal array; it
                // always holds one trace.
                TraceCells[] traces = new TraceCells[m_traces.Length];
                m_traces.CopyTo( traces, 0 );
                return traces;
            }
        }

        #region IConstellationTraces Members

        public IConstellationTraceParameters ConstellationTrace
        {
            get { return m_trace; }
        }

        #endregion
    }
}
