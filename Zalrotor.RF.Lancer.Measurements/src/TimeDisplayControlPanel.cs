/*
 * Shows a control panel with one preferences tab whose graticule and marker-readout check boxes
 * mirror two boolean graph parameters in both directions. Setting GraphParameters registers ISDB
 * change handlers that copy parameter values into the check boxes, and the check boxes'
 * CheckedChanged handlers write back to the parameters. The constructor builds the designer layout
 * first, then assigns the graph and sets the panel and tab captions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class TimeDisplayControlPanel : ControlPanel
    {
        #region - Fields -
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPagePrefs;
        protected System.Windows.Forms.CheckBox checkBoxGraticule;
        protected System.Windows.Forms.CheckBox checkBoxMarkerReadout;
        protected System.Windows.Forms.CheckBox checkBoxSearchMasks;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Null until GraphParameters receives a non-null value; the check box handlers write
        /// through it, so they assume it has been set.
        /// </summary>
        private IGraphParameters graph;

        /// <summary>
        /// Holds the two graph subscriptions and is disposed with the panel.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        #endregion
        #region - Special Members -

        public TimeDisplayControlPanel(IGraphParameters graph, string panelName, string tabName)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            
            // Assigned after InitializeComponent so the check boxes exist when the change handlers
            // update them.
            this.GraphParameters = graph;
            this.labelControlPanelName.Text = panelName;
            this.tabPagePrefs.Text = tabName;
        }

        #endregion
        #region - Methods -

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // The subscriptions are released before the designer components.
                helper.Dispose();
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPagePrefs = new System.Windows.Forms.TabPage();
            this.checkBoxGraticule = new System.Windows.Forms.CheckBox();
            this.checkBoxMarkerReadout = new System.Windows.Forms.CheckBox();
            this.checkBoxSearchMasks = new System.Windows.Forms.CheckBox();
            this.panelControlArea.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPagePrefs.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonRestoreDefaults
            // 
            this.buttonRestoreDefaults.Name = "buttonRestoreDefaults";
            // 
            // buttonClose
            // 
            this.buttonClose.Name = "buttonClose";
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControl1);
            this.panelControlArea.Name = "panelControlArea";
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Name = "labelControlPanelName";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPagePrefs);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.TabIndex = 8;
            // 
            // tabPagePrefs
            // 
            this.tabPagePrefs.Controls.Add(this.checkBoxGraticule);
            this.tabPagePrefs.Controls.Add(this.checkBoxMarkerReadout);
            this.tabPagePrefs.Controls.Add(this.checkBoxSearchMasks);
            this.tabPagePrefs.Location = new System.Drawing.Point(4, 23);
            this.tabPagePrefs.Name = "tabPagePrefs";
            this.tabPagePrefs.Size = new System.Drawing.Size(608, 141);
            this.tabPagePrefs.TabIndex = 0;
            this.tabPagePrefs.Text = "Prefs";
            // 
            // checkBoxGraticule
            // 
            this.checkBoxGraticule.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxGraticule.Location = new System.Drawing.Point(80, 50);
            this.checkBoxGraticule.Name = "checkBoxGraticule";
            this.checkBoxGraticule.TabIndex = 0;
            this.checkBoxGraticule.Text = "Graticule";
            this.checkBoxGraticule.CheckedChanged += new System.EventHandler(this.checkBoxGraticule_CheckedChanged);
            // 
            // checkBoxMarkerReadout
            // 
            this.checkBoxMarkerReadout.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxMarkerReadout.Location = new System.Drawing.Point(232, 42);
            this.checkBoxMarkerReadout.Name = "checkBoxMarkerReadout";
            this.checkBoxMarkerReadout.Size = new System.Drawing.Size(200, 32);
            this.checkBoxMarkerReadout.TabIndex = 1;
            this.checkBoxMarkerReadout.Text = "Show Marker Readout in Graph (selected marker)";
            this.checkBoxMarkerReadout.CheckedChanged += new System.EventHandler(this.checkBoxMarkerReadout_CheckedChanged);
            // 
            // checkBoxSearchMasks
            // 
            this.checkBoxSearchMasks.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxSearchMasks.Location = new System.Drawing.Point(232, 90);
            this.checkBoxSearchMasks.Name = "checkBoxSearchMasks";
            this.checkBoxSearchMasks.Size = new System.Drawing.Size(136, 24);
            this.checkBoxSearchMasks.TabIndex = 2;
            this.checkBoxSearchMasks.Text = "Show Search masks";
            // 
            // TimeDisplayControlPanel
            // 
            this.Name = "TimeDisplayControlPanel";
            this.panelControlArea.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPagePrefs.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void ShowGraticule_ValueChanged(object sender, EventArgs e)
        {
            // If the value differs, setting Checked raises CheckedChanged, which writes the same
            // value back to the parameter.
            this.checkBoxGraticule.Checked = graph.ShowGraticule.Value;
        }

        private void ShowMarkerReadout_ValueChanged(object sender, EventArgs e)
        {
            this.checkBoxMarkerReadout.Checked = graph.ShowMarkerReadout.Value;
        }

        private void checkBoxGraticule_CheckedChanged(object sender, EventArgs e)
        {
            // Pushes the user's choice into the graph parameter, whose change handler then sets
            // the check box to the same state.
            graph.ShowGraticule.Value = checkBoxGraticule.Checked;
        }

        private void checkBoxMarkerReadout_CheckedChanged(object sender, EventArgs e)
        {
            graph.ShowMarkerReadout.Value = checkBoxMarkerReadout.Checked;
        }

        #endregion
        #region - Properties -

        public IGraphParameters GraphParameters
        {
            set
            {
                graph = value;
                // A null graph is stored, but no handlers are registered for it.
                if (graph != null)
                {
                    helper.Add(graph.ShowGraticule, ShowGraticule_ValueChanged);
                    helper.Add(graph.ShowMarkerReadout, ShowMarkerReadout_ValueChanged);
                    // Called after both registrations.
                    helper.Initialize();
                }
            }
        }

        #endregion
    }
}
