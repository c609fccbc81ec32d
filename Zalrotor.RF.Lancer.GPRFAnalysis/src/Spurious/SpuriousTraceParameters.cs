/*
 * Spurious trace settings built on the processed trace cells, starting from Trace1, with one more
 * child that chooses multi-trace processing.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// The spurious trace: a processed trace with multi-trace processing (off by default).
    /// </summary>
    public class SpuriousTraceParameters : ProcessedTraceCells, ISpuriousTraceParameters
    {
        EnumCell<TraceProcessing> m_traceProcessing;

        public SpuriousTraceParameters(InstrumentStateDatabase db, string name, string description)
            : base(db, name, description, TraceSelection.Trace1, null, null, true, true)
        {
        }

        public IEnumParameter<TraceProcessing> MultiTraceProcessing
        {
            get { return m_traceProcessing; }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            // Created after the base children, with None as its default; MultiTraceProcessing
            // returns null until CreateChildren has run.
            m_traceProcessing = new EnumCell<TraceProcessing>(ISDB, "process", TraceProcessing.None, TraceProcessing.None);
            AddChild(m_traceProcessing);
        }
    }
}
