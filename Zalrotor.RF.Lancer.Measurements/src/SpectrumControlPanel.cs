/*
 * Builds a Windows Forms settings panel with five tabs for spectrum analysis: frequency/span,
 * bandwidth, traces, scale and display preferences. The parameterized constructor binds each child
 * control to members of the spectrum analyzer parameters. The parameterless constructor only
 * builds the layout, and its controls stay unbound. Internal methods let callers switch to a tab
 * and focus a control on it. The traces tab is also opened through IControlPanelWithTracesTab.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// A custom Analysis control panel dedicated to Spectrum Analysis
    /// </summary>
    public class SpectrumControlPanel : RSA.Shared.ControlPanel, RSA.Shared.IControlPanelWithTracesTab
    {
        private System.ComponentModel.Container components;
        private ISpectrumAnalyzerParameters saParams;
        private ILancerAnalysisParameters m_systemParameters;
        private System.Windows.Forms.TabControl tabControlAnalysisSettings;
        private System.Windows.Forms.TabPage tabPageFreqSpan;
        private Zalrotor.RF.Lancer.PluginsShared.FrequencySpanControl frequencySpanControl1;
        private System.Windows.Forms.TabPage tabPageBW;
        private System.Windows.Forms.TabPage tabPageScale;
        private SpectrumScaleControl spectrumScaleControl;
        private System.Windows.Forms.TabPage tabPageDisplay;
        private SpectrumDisplayControl displayUserControl2;
        private System.Windows.Forms.TabPage tabPageTraces;
        private SpectrumTraceParametersControl traceParametersControl;
        private SpectrumBWControl spectrumBWControl1;

        /// <summary>
        /// Leaves saParams null, so Defaultable returns null for a panel built this way.
        /// </summary>
        public SpectrumControlPanel()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
        }

        /// <summary>
        /// Creates a Spectrum control panel dedicated to managing the analysis settings for Spectrum Analysis
        /// </summary>
        /// <param name="saParams">The SpectrumAnalyzerParameters associated with this control panel</param>
        public SpectrumControlPanel(ISpectrumAnalyzerParameters saParams, ILancerAnalysisParameters systemParameters)
        {
            // Required for Windows Form Designer support
            InitializeComponent();

            this.saParams = saParams;
            this.m_systemParameters = systemParameters;

            // The trace and display controls each get both their specific sub-object and the whole
            // parameter set.
            traceParametersControl.Traces = saParams.Traces;
            traceParametersControl.Parameters = saParams;
            displayUserControl2.GraphParameters = saParams.Graph;
            displayUserControl2.Parameters = saParams;
            // The frequency control receives the centre, start, stop, span, step size and
            // maximum-span settings together.
            frequencySpanControl1.SetParameters(saParams.CenterFrequency, saParams.StartFrequency,
                saParams.StopFrequency,
                saParams.Span, saParams.StepSize, saParams.SetMaxSpan);
            // Limits the span to the maximum swept span.
            frequencySpanControl1.MaxSpanMode = MaxSpanType.MaxSweptSpan;
            // The bandwidth tab's settings cover resolution bandwidth and its mode, span/RBW
            // ratio, window type, signal path, CISPR mode and video bandwidth.
            spectrumBWControl1.SetParameters(saParams.ResolutionBandwidth,
                saParams.ResolutionBandwidthMode, saParams.SpanToRBWRatio, 
                saParams.ResolutionBandwidthWindowType,
                saParams.SignalPath, saParams.CISPRMode, 
                saParams.VideoBandwidthEnable,
                saParams.VideoBandwidth);
            spectrumScaleControl.Parameters = saParams;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed only when disposing is true; the base handles
            // the rest.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Overrides

        /// <summary>
        /// The IDefaultable to process, regarding SetToDefault.
        /// </summary>
        protected override RSA.Shared.IDefaultable Defaultable
        {
            get
            {
                // The result is null when saParams does not implement IDefaultable.
                return saParams as RSA.Shared.IDefaultable;
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlAnalysisSettings = new System.Windows.Forms.TabControl();
            this.tabPageFreqSpan = new System.Windows.Forms.TabPage();
            this.frequencySpanControl1 = new Zalrotor.RF.Lancer.PluginsShared.FrequencySpanControl();
            this.tabPageBW = new System.Windows.Forms.TabPage();
            this.spectrumBWControl1 = new Zalrotor.RF.Lancer.Measurements.SpectrumBWControl();
            this.tabPageTraces = new System.Windows.Forms.TabPage();
            this.traceParametersControl = new Zalrotor.RF.Lancer.Measurements.SpectrumTraceParametersControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.spectrumScaleControl = new Zalrotor.RF.Lancer.Measurements.SpectrumScaleControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.displayUserControl2 = new Zalrotor.RF.Lancer.Measurements.SpectrumDisplayControl();
            this.panelControlArea.SuspendLayout();
            this.tabControlAnalysisSettings.SuspendLayout();
            this.tabPageFreqSpan.SuspendLayout();
            this.tabPageBW.SuspendLayout();
            this.tabPageTraces.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlAnalysisSettings);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Size = new System.Drawing.Size(72, 48);
            this.labelControlPanelName.Text = "Spectrum Settings";
            // 
            // tabControlAnalysisSettings
            // 
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageFreqSpan);
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageBW);
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageTraces);
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageScale);
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageDisplay);
            this.tabControlAnalysisSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlAnalysisSettings.HotTrack = true;
            this.tabControlAnalysisSettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlAnalysisSettings.Name = "tabControlAnalysisSettings";
            this.tabControlAnalysisSettings.SelectedIndex = 0;
            this.tabControlAnalysisSettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlAnalysisSettings.TabIndex = 2;
            // 
            // tabPageFreqSpan
            // 
            this.tabPageFreqSpan.Controls.Add(this.frequencySpanControl1);
            this.tabPageFreqSpan.Location = new System.Drawing.Point(4, 23);
            this.tabPageFreqSpan.Name = "tabPageFreqSpan";
            this.tabPageFreqSpan.Size = new System.Drawing.Size(608, 141);
            this.tabPageFreqSpan.TabIndex = 12;
            this.tabPageFreqSpan.Text = "Freq & Span";
            // 
            // frequencySpanControl1
            // 
            this.frequencySpanControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.frequencySpanControl1.Location = new System.Drawing.Point(0, 0);
            this.frequencySpanControl1.Name = "frequencySpanControl1";
            this.frequencySpanControl1.Size = new System.Drawing.Size(608, 157);
            this.frequencySpanControl1.TabIndex = 0;
            // 
            // tabPageBW
            // 
            this.tabPageBW.Controls.Add(this.spectrumBWControl1);
            this.tabPageBW.Location = new System.Drawing.Point(4, 23);
            this.tabPageBW.Name = "tabPageBW";
            this.tabPageBW.Size = new System.Drawing.Size(608, 141);
            this.tabPageBW.TabIndex = 7;
            this.tabPageBW.Text = "BW";
            this.tabPageBW.Visible = false;
            // 
            // spectrumBWControl1
            // 
            this.spectrumBWControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spectrumBWControl1.Location = new System.Drawing.Point(0, 0);
            this.spectrumBWControl1.Name = "spectrumBWControl1";
            this.spectrumBWControl1.Size = new System.Drawing.Size(608, 140);
            this.spectrumBWControl1.TabIndex = 0;
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.Controls.Add(this.traceParametersControl);
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = "tabPageTraces";
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 3;
            this.tabPageTraces.Text = "Traces";
            this.tabPageTraces.Visible = false;
            // 
            // traceParametersControl
            // 
            this.traceParametersControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.traceParametersControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.traceParametersControl.Location = new System.Drawing.Point(0, 0);
            this.traceParametersControl.Name = "traceParametersControl";
            this.traceParametersControl.Size = new System.Drawing.Size(608, 141);
            this.traceParametersControl.TabIndex = 4;
            // 
            // tabPageScale
            // 
            this.tabPageScale.Controls.Add(this.spectrumScaleControl);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 11;
            this.tabPageScale.Text = "Scale";
            this.tabPageScale.Visible = false;
            // 
            // spectrumScaleControl
            // 
            this.spectrumScaleControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.spectrumScaleControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spectrumScaleControl.Location = new System.Drawing.Point(-8, 0);
            this.spectrumScaleControl.Name = "spectrumScaleControl";
            this.spectrumScaleControl.Size = new System.Drawing.Size(624, 144);
            this.spectrumScaleControl.TabIndex = 0;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.Controls.Add(this.displayUserControl2);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 10;
            this.tabPageDisplay.Text = "Prefs";
            this.tabPageDisplay.Visible = false;
            // 
            // displayUserControl2
            // 
            this.displayUserControl2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayUserControl2.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl2.Name = "displayUserControl2";
            this.displayUserControl2.Size = new System.Drawing.Size(608, 152);
            this.displayUserControl2.TabIndex = 0;
            // 
            // SpectrumControlPanel
            // 
            this.Name = "SpectrumControlPanel";
            this.PanelName = "Spectrum Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlAnalysisSettings.ResumeLayout(false);
            this.tabPageFreqSpan.ResumeLayout(false);
            this.tabPageBW.ResumeLayout(false);
            this.tabPageTraces.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Callers can pair this with SelectSpanControl to open the tab and then focus the span
        /// field.
        /// </summary>
        internal void OpenFreqAndSpanTab()
        {
            tabControlAnalysisSettings.SelectedTab = tabPageFreqSpan;
        }

        internal void SelectSpanControl()
        {
            frequencySpanControl1.SelectSpanControl();
        }

        /// <summary>
        /// Bandwidth counterparts of the two frequency/span methods above.
        /// </summary>
        internal void OpenBWTab() { tabControlAnalysisSettings.SelectedTab = tabPageBW; }
        internal void SelectBWControl() { spectrumBWControl1.SelectBWControl(); }

        #region IControlPanelWithTracesTab Members

        public void ShowTraceTab()
        {
            // Selects the traces tab page for the IControlPanelWithTracesTab interface.
            this.tabControlAnalysisSettings.SelectedTab = tabPageTraces;
        }

        #endregion
    }
}
