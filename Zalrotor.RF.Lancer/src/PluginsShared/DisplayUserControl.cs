/*
 * A settings panel of three check boxes, each bound to one graph parameter through
 * GraphParameters. The Show…Control properties show or hide single boxes, so a view can offer only
 * the settings it supports.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Display settings of a view: graticule, marker readout and trace legend on or off. Views
    /// add their own settings below these.
    /// </summary>
    public partial class DisplayUserControl : UserControl
    {
        protected ParameterCheckBox pcbShowGraticule;
        protected ParameterCheckBox pcbShowMarkerReadout;
        protected ParameterCheckBox pcbShowTraceLegend;

        public DisplayUserControl()
        {
            // The boxes sit 23 pixels apart at x 3. The trace legend box starts hidden until
            // ShowTraceLegendControl is set.
            pcbShowGraticule = CheckBox("Show graticule", 3);
            pcbShowMarkerReadout = CheckBox("Show marker readout", 26);
            pcbShowTraceLegend = CheckBox("Show trace legend", 49);
            pcbShowTraceLegend.Visible = false;
            Name = "DisplayUserControl";
        }

        /// <summary>
        /// Makes an auto-sized check box at the given top and adds it to this panel's controls.
        /// </summary>
        private ParameterCheckBox CheckBox(string text, int top)
        {
            ParameterCheckBox box = new ParameterCheckBox();
            box.Text = text;
            box.Location = new System.Drawing.Point(3, top);
            box.AutoSize = true;
            Controls.Add(box);
            return box;
        }

        public virtual IGraphParameters GraphParameters
        {
            set
            {
                // The value must not be null; each box is rebound to the matching parameter of the
                // new set.
                pcbShowGraticule.Parameter = value.ShowGraticule;
                pcbShowMarkerReadout.Parameter = value.ShowMarkerReadout;
                pcbShowTraceLegend.Parameter = value.ShowTraceLegend;
            }
        }

        public bool ShowMarkerReadoutControl
        {
            get { return pcbShowMarkerReadout.Visible; }
            set { pcbShowMarkerReadout.Visible = value; }
        }

        public bool ShowTraceLegendControl
        {
            get { return pcbShowTraceLegend.Visible; }
            set { pcbShowTraceLegend.Visible = value; }
        }
    }
}
