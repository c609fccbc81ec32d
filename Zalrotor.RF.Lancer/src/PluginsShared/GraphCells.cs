/*
 * Keeps three on/off graph settings (graticule, marker readout and trace legend) as boolean
 * children of a composite cell named "graph", and hands them out as IBooleanParameter through
 * IGraphParameters.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>What a measurement's graph shows besides its traces.</summary>
    public class GraphCells : CompositeCell, IGraphParameters
    {
        private BooleanCell m_showGraticule;
        private BooleanCell m_showMarkerReadout;
        private BooleanCell m_showTraceLegend;

        public GraphCells(InstrumentStateDatabase db)
            : base(db, "graph")
        {
            // The three flags are created and added before CreateChildren is called, so a derived
            // override of CreateChildren adds its cells after them.
            m_showGraticule = new BooleanCell(db, "showGraticule", true, true);
            AddChild(m_showGraticule);
            m_showMarkerReadout = new BooleanCell(db, "showMarkerReadout", true, true);
            AddChild(m_showMarkerReadout);
            m_showTraceLegend = new BooleanCell(db, "showTraceLegend", true, true);
            AddChild(m_showTraceLegend);
            // The graph cells of a measurement (ACPRGraphCells) add theirs here.
            CreateChildren();
        }

        public IBooleanParameter ShowGraticule { get { return m_showGraticule; } }
        public IBooleanParameter ShowMarkerReadout { get { return m_showMarkerReadout; } }
        public IBooleanParameter ShowTraceLegend { get { return m_showTraceLegend; } }
    }
}
