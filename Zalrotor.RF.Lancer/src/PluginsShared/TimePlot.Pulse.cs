/*
 * Exposes the plot's grid renderer, created and added in the TimePlot constructor, to derived
 * plots.
 */
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class TimePlot
    {
        /// <summary>The plot's graticule (grid) renderer.</summary>
        protected GraticuleRenderer Graticule
        {
            get { return m_graticule; }
        }
    }
}
