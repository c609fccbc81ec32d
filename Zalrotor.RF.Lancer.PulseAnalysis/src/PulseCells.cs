using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The state one analysis shares among its pulse measurements: the pulse parameters (this cell)
    /// and, as a child, the analysis results.
    /// </summary>
    public class PulseCells : PulseParameterCells
    {
        PulseResultCells m_resultCells;

        public PulseCells(InstrumentStateDatabase db, IAnalysis analysis, string name) : base(db, name, analysis)
        {
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            m_resultCells = new PulseResultCells(ISDB, "results", Analysis, this);
            AddChild(m_resultCells);
        }

        public PulseParameterCells ParameterCells
        {
            get { return this; }
        }

        public PulseResultCells ResultCells
        {
            get { return m_resultCells; }
        }
    }
}
