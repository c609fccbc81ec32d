/*
 * Holds the parameter cells of a symbol table view, which only adds a graph cell child to the base
 * parameter set.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class SymbolTableParameterCells : ParameterCellsBase, ISymbolTableParameters
    {
        private GraphCells m_graphCells;

        internal SymbolTableParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name, analysis)
        {
        }

        /// <summary>
        /// Stays null until CreateChildren runs.
        /// </summary>
        public IGraphParameters Graph
        {
            get { return m_graphCells; }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);
        }
    }
}
