/*
 * Shows or hides the graticule check box, which the constructor creates visible.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class DisplayUserControl
    {
        public bool ShowGraticuleControl
        {
            get { return pcbShowGraticule.Visible; }
            set { pcbShowGraticule.Visible = value; }
        }
    }
}
