using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// List of Phase Noise trace parameters.
    /// </summary>
    public class PhaseNoiseTracesCells : CompositeCell, IPhaseNoiseTraces
    {
        /// <summary>
        /// Trace parameter array.
        /// </summary>
        PhaseNoiseTraceParametersCells[] m_traces;

        /// <summary>
        /// File extension to be used for save traces
        /// </summary>
        public static string TraceFileExtension = "PhaseNoise";

        /// <summary>
        /// Construct a new Phase Noise trace collection.
        /// </summary>
        /// <param name="db">Instrument state database.</param>
        /// <param name="name">Cell composite name.</param>
        public PhaseNoiseTracesCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // Set before CreateChildren so the two trace cells added there take on this
            // composite's save-subset membership.
            ChildrenInheritSaveSubsetMembership = true;
            CreateChildren();
        }

        /// <summary>
        /// Create children cells.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            this.SaveSubsetMembership |= SaveSubset.ApplicationSetup;

            // Add cells to the list
            PhaseNoiseTraceParametersCells trace1 = new PhaseNoiseTraceParametersCells(ISDB, "trace1", "Trace 1", TraceSelection.Trace1, true, true);
            base.AddChild(trace1);
            // Trace 2 is not active by default, while both traces are enabled by default.
            PhaseNoiseTraceParametersCells trace2 = new PhaseNoiseTraceParametersCells(ISDB, "trace2", "Trace 2", TraceSelection.Trace2, false, true);
            base.AddChild(trace2);

            // Index 0 is Trace1 and index 1 is Trace2; the interface accessors below depend on
            // this order.
            m_traces = new PhaseNoiseTraceParametersCells[]
            {
                trace1,
                trace2,
            };
        }

        /// <summary>
        /// The implementation specific trace cells.
        /// </summary>
        public TraceCells[] Traces
        {
            get
            {
                // A new array is returned on each read, so callers can change it without touching
                // m_traces.
                TraceCells[] traces = new TraceCells[m_traces.Length];
                m_traces.CopyTo(traces, 0);
                return traces;
            }
        }

        /// <summary>
        /// Trace 1 interface.
        /// </summary>
        IPhaseNoiseTraceParameters IPhaseNoiseTraces.Trace1
        {
            get { return m_traces[0]; }
        }

        /// <summary>
        /// Trace 2 interface.
        /// </summary>
        IPhaseNoiseTraceParameters IPhaseNoiseTraces.Trace2
        {
            get { return m_traces[1]; }
        }
    }
}
