/*
 * Holds the time overview's single trace settings cell, a power trace named "Trace 1". The cell is
 * created as the composite is built and exposed both as a one-element trace array and through the
 * typed interface. The nested class only ties the signal-versus-time trace cells to the time
 * overview trace interface.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// The time overview's one trace: the record's power over time.
    /// </summary>
    public class TimeOverviewTracesCells : CompositeCell, ITimeOverviewTraces
    {
        /// <summary>
        /// Serves as both the save extension and the recall extension of this trace.
        /// </summary>
        internal const string TraceFileExtension = "TOverview";

        private PowerTraceCells m_powerTrace;

        public TimeOverviewTracesCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // The children take on this composite's save subset membership.
            ChildrenInheritSaveSubsetMembership = true;
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            // The trace is active and enabled by default.
            m_powerTrace = new PowerTraceCells(ISDB, "powerTrace", "Trace 1", TraceSelection.Trace1, TraceFileExtension, TraceFileExtension, true, true);
            AddChild(m_powerTrace);
        }

        public TraceCells[] Traces
        {
            // A new one-element array is built on each access.
            get { return new TraceCells[] { m_powerTrace }; }
        }

        public ITimeOverviewTraceParameters PowerTrace
        {
            get { return m_powerTrace; }
        }

        private class PowerTraceCells : SignalVsTimeTraceParameterCells, ITimeOverviewTraceParameters
        {
            public PowerTraceCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace, string saveExtension, string recallExtension, bool defaultActive, bool defaultEnabled)
                : base(db, name, description, trace, saveExtension, recallExtension, defaultActive, defaultEnabled)
            {
            }
        }
    }
}
