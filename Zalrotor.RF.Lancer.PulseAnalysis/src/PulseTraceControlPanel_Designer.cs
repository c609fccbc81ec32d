/*
 * Lays out six tab pages, each holding one settings control, inside the inherited control area,
 * with layout suspended until every control is configured.
 */
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    partial class PulseTraceControlPanel
    {
        #region Private Member Variables

        private TabControl tabControlPulseTraceSettings;
        private TabPage tabPageScale;
        private TabPage tabPageParams;
        private TabPage tabPageDisplay;
        private PulseTraceScaleControl scaleControl1;
        private ParametersControl parametersControl1;
        private DisplayUserControl displayUserControl1;
        private TabPage tabPageLevels;
        private LevelsControl levelsControl1;
        private TabPage tabPageFreqEstimation;
        private FreqEstimationControl freqEstimationControl1;
        private TabPage tabPageDefineMeas;
        private DefineMeasControl defineMeasControl1;

        #endregion

        /// <summary>
        /// Tabs appear in the order they are added to the tab control, from Params to Prefs; the
        /// TabIndex values do not set that order.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlPulseTraceSettings = new System.Windows.Forms.TabControl();
            this.tabPageParams = new System.Windows.Forms.TabPage();
            this.parametersControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.ParametersControl();
            this.tabPageDefineMeas = new System.Windows.Forms.TabPage();
            this.defineMeasControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.DefineMeasControl();
            this.tabPageLevels = new System.Windows.Forms.TabPage();
            this.levelsControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.LevelsControl();
            this.tabPageFreqEstimation = new System.Windows.Forms.TabPage();
            this.freqEstimationControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.FreqEstimationControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.scaleControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.PulseTraceScaleControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.displayUserControl1 = new Zalrotor.RF.Lancer.PluginsShared.DisplayUserControl();
            this.panelControlArea.SuspendLayout();
            this.tabControlPulseTraceSettings.SuspendLayout();
            this.tabPageParams.SuspendLayout();
            this.tabPageDefineMeas.SuspendLayout();
            this.tabPageLevels.SuspendLayout();
            this.tabPageFreqEstimation.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlPulseTraceSettings);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "Pulse Trace Settings";
            // 
            // tabControlPulseTraceSettings
            // 
            this.tabControlPulseTraceSettings.Controls.Add(this.tabPageParams);
            this.tabControlPulseTraceSettings.Controls.Add(this.tabPageDefineMeas);
            this.tabControlPulseTraceSettings.Controls.Add(this.tabPageLevels);
            this.tabControlPulseTraceSettings.Controls.Add(this.tabPageFreqEstimation);
            this.tabControlPulseTraceSettings.Controls.Add(this.tabPageScale);
            this.tabControlPulseTraceSettings.Controls.Add(this.tabPageDisplay);
            this.tabControlPulseTraceSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlPulseTraceSettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlPulseTraceSettings.Name = "tabControlPulseTraceSettings";
            this.tabControlPulseTraceSettings.SelectedIndex = 0;
            this.tabControlPulseTraceSettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlPulseTraceSettings.TabIndex = 8;
            // 
            // tabPageParams
            // 
            this.tabPageParams.BackColor = System.Drawing.Color.Transparent;
            this.tabPageParams.Controls.Add(this.parametersControl1);
            this.tabPageParams.Location = new System.Drawing.Point(4, 23);
            this.tabPageParams.Name = "tabPageParams";
            this.tabPageParams.Size = new System.Drawing.Size(608, 141);
            this.tabPageParams.TabIndex = 2;
            this.tabPageParams.Text = "Params";
            this.tabPageParams.UseVisualStyleBackColor = true;
            // 
            // parametersControl1
            // 
            this.parametersControl1.BackColor = System.Drawing.SystemColors.Control;
            this.parametersControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.parametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.parametersControl1.Location = new System.Drawing.Point(0, 0);
            this.parametersControl1.Name = "parametersControl1";
            this.parametersControl1.Size = new System.Drawing.Size(608, 141);
            this.parametersControl1.TabIndex = 0;
            // 
            // tabPageDefineMeas
            // 
            this.tabPageDefineMeas.Controls.Add(this.defineMeasControl1);
            this.tabPageDefineMeas.Location = new System.Drawing.Point(4, 23);
            this.tabPageDefineMeas.Name = "tabPageDefineMeas";
            this.tabPageDefineMeas.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDefineMeas.Size = new System.Drawing.Size(608, 141);
            this.tabPageDefineMeas.TabIndex = 6;
            this.tabPageDefineMeas.Text = "Define";
            this.tabPageDefineMeas.UseVisualStyleBackColor = true;
            // 
            // defineMeasControl1
            // 
            this.defineMeasControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right))); 
            this.defineMeasControl1.BackColor = System.Drawing.SystemColors.Control;
            this.defineMeasControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.defineMeasControl1.Location = new System.Drawing.Point(0, 0);
            this.defineMeasControl1.Name = "defineMeasControl1";
            this.defineMeasControl1.Size = new System.Drawing.Size(608, 141);
            this.defineMeasControl1.TabIndex = 0;
            // 
            // tabPageLevels
            // 
            this.tabPageLevels.BackColor = System.Drawing.Color.Transparent;
            this.tabPageLevels.Controls.Add(this.levelsControl1);
            this.tabPageLevels.Location = new System.Drawing.Point(4, 23);
            this.tabPageLevels.Name = "tabPageLevels";
            this.tabPageLevels.Size = new System.Drawing.Size(608, 141);
            this.tabPageLevels.TabIndex = 4;
            this.tabPageLevels.Text = "Levels";
            this.tabPageLevels.UseVisualStyleBackColor = true;
            // 
            // levelsControl1
            // 
            this.levelsControl1.BackColor = System.Drawing.SystemColors.Control;
            this.levelsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.levelsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.levelsControl1.Location = new System.Drawing.Point(0, 0);
            this.levelsControl1.Name = "levelsControl1";
            this.levelsControl1.Size = new System.Drawing.Size(608, 141);
            this.levelsControl1.TabIndex = 0;
            // 
            // tabPageFreqEstimation
            // 
            this.tabPageFreqEstimation.BackColor = System.Drawing.Color.Transparent;
            this.tabPageFreqEstimation.Controls.Add(this.freqEstimationControl1);
            this.tabPageFreqEstimation.Location = new System.Drawing.Point(4, 23);
            this.tabPageFreqEstimation.Name = "tabPageFreqEstimation";
            this.tabPageFreqEstimation.Size = new System.Drawing.Size(608, 141);
            this.tabPageFreqEstimation.TabIndex = 5;
            this.tabPageFreqEstimation.Text = "Freq Estimation";
            this.tabPageFreqEstimation.UseVisualStyleBackColor = true;
            // 
            // freqEstimationControl1
            // 
            this.freqEstimationControl1.BackColor = System.Drawing.SystemColors.Control;
            this.freqEstimationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.freqEstimationControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.freqEstimationControl1.Location = new System.Drawing.Point(0, 0);
            this.freqEstimationControl1.Name = "freqEstimationControl1";
            this.freqEstimationControl1.Size = new System.Drawing.Size(608, 141);
            this.freqEstimationControl1.TabIndex = 0;
            // 
            // tabPageScale
            // 
            this.tabPageScale.BackColor = System.Drawing.Color.Transparent;
            this.tabPageScale.Controls.Add(this.scaleControl1);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 0;
            this.tabPageScale.Text = "Scale";
            this.tabPageScale.UseVisualStyleBackColor = true;
            // 
            // scaleControl1
            // 
            this.scaleControl1.BackColor = System.Drawing.SystemColors.Control;
            this.scaleControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scaleControl1.Location = new System.Drawing.Point(0, 0);
            this.scaleControl1.Name = "scaleControl1";
            this.scaleControl1.Size = new System.Drawing.Size(608, 141);
            this.scaleControl1.TabIndex = 0;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.BackColor = System.Drawing.Color.Transparent;
            this.tabPageDisplay.Controls.Add(this.displayUserControl1);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 1;
            this.tabPageDisplay.Text = "Prefs";
            this.tabPageDisplay.UseVisualStyleBackColor = true;
            // 
            // displayUserControl1
            // 
            this.displayUserControl1.BackColor = System.Drawing.SystemColors.Control;
            this.displayUserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(608, 141);
            this.displayUserControl1.TabIndex = 0;
            // 
            // PulseTraceControlPanel
            // 
            this.Name = "PulseTraceControlPanel";
            this.PanelName = "Pulse Trace Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlPulseTraceSettings.ResumeLayout(false);
            this.tabPageParams.ResumeLayout(false);
            this.tabPageDefineMeas.ResumeLayout(false);
            this.tabPageLevels.ResumeLayout(false);
            this.tabPageFreqEstimation.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
