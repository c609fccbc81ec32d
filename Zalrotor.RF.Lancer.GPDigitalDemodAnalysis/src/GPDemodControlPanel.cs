/*
 * A settings panel for GP digital demod analysis that keeps a parameter set and relabels the
 * inherited restore-defaults button as "Standard Settings...". Clicking the button opens a modal
 * StandardSettingsForm that is handed those parameters and is disposed once the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class GPDemodControlPanel : ControlPanel
    {
        private System.ComponentModel.IContainer components;

        private IGPDigitalDemodParameters analysisParameters;

        /// <summary>
        /// Leaves analysisParameters null, so the Standard Settings dialog opened from this
        /// instance receives null parameters.
        /// </summary>
        public GPDemodControlPanel()
        {
            InitializeComponent();
            // The button is shown in both constructors because its click opens the Standard
            // Settings dialog.
            buttonRestoreDefaults.Visible = true;
        }

        public GPDemodControlPanel(IGPDigitalDemodParameters analysisParameters)
        {
            InitializeComponent();
            this.analysisParameters = analysisParameters;
            buttonRestoreDefaults.Visible = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Name = "labelControlPanelName";
            // 
            // panelControlArea
            // 
            this.panelControlArea.Name = "panelControlArea";
            // 
            // buttonRestoreDefaults
            // 
            this.buttonRestoreDefaults.Name = "buttonRestoreDefaults";
            this.buttonRestoreDefaults.Text = "Standard Settings...";
            this.buttonRestoreDefaults.Click += new System.EventHandler(this.buttonRestoreDefaults_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Name = "buttonClose";
            // 
            // GPDemodControlPanel
            // 
            this.Name = "GPDemodAnalysisSettingsPanel";
            this.ResumeLayout(false);
        }

        public IGPDigitalDemodParameters AnalysisParameters
        {
            get { return analysisParameters; }
        }

        private void buttonRestoreDefaults_Click(object sender, System.EventArgs e)
        {
            // ShowDialog blocks until the user closes the form; the using block then disposes it.
            using (StandardSettingsForm standardSettingsForm = new StandardSettingsForm())
            {
                standardSettingsForm.Parameters = analysisParameters;
                standardSettingsForm.ShowDialog();
            }
        }

    }
}
