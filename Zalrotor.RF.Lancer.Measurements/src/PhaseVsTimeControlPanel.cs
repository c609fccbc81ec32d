/*
 * Builds the phase-versus-time settings panel, whose tab control holds frequency and bandwidth,
 * trace, scale and display preference pages. The public constructor lays out the controls first
 * and then binds them. The time axis comes from the shared analysis parameters, and the vertical
 * phase scale, trace processing and display decimation come from the measurement's phase
 * parameters. Those phase parameters are also the panel's defaultable settings, and ShowTraceTab
 * selects the trace page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class PhaseVsTimeControlPanel : ControlPanel, IControlPanelWithTracesTab
	{
		#region Instance Data

		private System.Windows.Forms.TabPage tabPageTraces;
		private System.Windows.Forms.TabControl tabControlSignalVsTimeAnalysisSettings;

		/// <summary>
		/// Phase parameters bound by the public constructor; with the designer constructor this
		/// stays null, and Defaultable then returns null.
		/// </summary>
		private IPhaseVsTimeParameters signalVsTimeParams;

		private Zalrotor.RF.Lancer.PluginsShared.TraceParametersControl traceParametersControl1;
		private System.Windows.Forms.TabPage tabPageScale;
		private PhaseScaleControl scaleControl1;
		/// <summary>
		/// Created with the panel and disposed in Dispose only when disposing is true, alongside
		/// the designer container.
		/// </summary>
		IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		private System.Windows.Forms.TabPage tabPageDisplay;
        private System.Windows.Forms.TabPage tabPageFreqBW;
		private DecimatableDisplayUserControl displayUserControl1;
        private FrequencyAndBWControl frequencyAndBWControl1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		/// <summary>
		/// Parameterless Constructor used by the designer.
		/// </summary>
		protected PhaseVsTimeControlPanel() : base()
		{
			InitializeComponent();
		}

		public PhaseVsTimeControlPanel(IPhaseVsTimeParameters signalVsTimeParams, Zalrotor.RF.Lancer.ILancerAnalysisParameters systemParameters) : base()
		{
			InitializeComponent();

			this.signalVsTimeParams = signalVsTimeParams;

			scaleControl1.SetHorizParameters(systemParameters.TimeAxisOffset,
								systemParameters.TimeAxisScale,
								systemParameters.ResetTimeScale,
                                true);

			// Offset, scale and auto-scale are passed as values first, then the whole parameter
			// object is handed over as PhaseParameters.
			scaleControl1.SetVerticalParamters(signalVsTimeParams.VerticalOffset,
											   signalVsTimeParams.VerticalScale,
											   signalVsTimeParams.VerticalAutoScale);
            scaleControl1.PhaseParameters = signalVsTimeParams;

            // Multi-trace processing and detection are read from the same TraceParams object
            // passed as the first argument.
            traceParametersControl1.SetTraceParameters(
                signalVsTimeParams.TraceParams,
                signalVsTimeParams.TraceParams.MultiTraceProcessing,
                signalVsTimeParams.TraceParams.Detection);

			displayUserControl1.GraphParameters = signalVsTimeParams.Graph;
			displayUserControl1.MaxTraceParameter = signalVsTimeParams.MaximumTracePoints;
			displayUserControl1.DecimationFactorParameter = signalVsTimeParams.DecimationFactor;

            // Only the shared analysis parameters are bound here; this control receives no
            // phase-specific parameters.
            frequencyAndBWControl1.AnalysisParameters = systemParameters;
		}

		#region Protected Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

				m_notifyHelper.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabPageTraces = new System.Windows.Forms.TabPage();
			this.traceParametersControl1 = new Zalrotor.RF.Lancer.PluginsShared.TraceParametersControl();
			this.tabControlSignalVsTimeAnalysisSettings = new System.Windows.Forms.TabControl();
            this.tabPageFreqBW = new System.Windows.Forms.TabPage();
            this.frequencyAndBWControl1 = new FrequencyAndBWControl();
			this.tabPageScale = new System.Windows.Forms.TabPage();
			this.scaleControl1 = new PhaseScaleControl();
			this.tabPageDisplay = new System.Windows.Forms.TabPage();
			this.displayUserControl1 = new DecimatableDisplayUserControl();
			this.panelControlArea.SuspendLayout();
			this.tabPageTraces.SuspendLayout();
			this.tabControlSignalVsTimeAnalysisSettings.SuspendLayout();
            this.tabPageFreqBW.SuspendLayout();
			this.tabPageScale.SuspendLayout();
			this.tabPageDisplay.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelControlArea
			// 
			this.panelControlArea.Controls.Add(this.tabControlSignalVsTimeAnalysisSettings);
			// 
			// labelControlPanelName
			// 
            this.labelControlPanelName.Text = "Phase vs Time Settings";
			// 
			// tabPageTraces
			// 
			this.tabPageTraces.Controls.Add(this.traceParametersControl1);
			this.tabPageTraces.Font = new System.Drawing.Font("Tahoma", 9F);
			this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
			this.tabPageTraces.Name = "tabPageTraces";
			this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
			this.tabPageTraces.TabIndex = 1;
			this.tabPageTraces.Text = "Trace";
			// 
			// traceParametersControl1
			// 
		this.traceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.traceParametersControl1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.traceParametersControl1.Location = new System.Drawing.Point(0, 0);
			this.traceParametersControl1.Name = "traceParametersControl1";
			this.traceParametersControl1.Size = new System.Drawing.Size(616, 144);
			this.traceParametersControl1.TabIndex = 0;
			// 
			// tabControlSignalVsTimeAnalysisSettings
			// 
			this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageFreqBW);
            this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageTraces);
			this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageScale);
			this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageDisplay);
			this.tabControlSignalVsTimeAnalysisSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlSignalVsTimeAnalysisSettings.Font = new System.Drawing.Font("Tahoma", 9F);
			this.tabControlSignalVsTimeAnalysisSettings.ItemSize = new System.Drawing.Size(48, 19);
			this.tabControlSignalVsTimeAnalysisSettings.Location = new System.Drawing.Point(0, 0);
			this.tabControlSignalVsTimeAnalysisSettings.Name = "tabControlSignalVsTimeAnalysisSettings";
			this.tabControlSignalVsTimeAnalysisSettings.SelectedIndex = 0;
			this.tabControlSignalVsTimeAnalysisSettings.Size = new System.Drawing.Size(616, 168);
			this.tabControlSignalVsTimeAnalysisSettings.TabIndex = 0;
			// 
            // tabPageFreqBW
            // 
            this.tabPageFreqBW.Controls.Add(this.frequencyAndBWControl1);
            this.tabPageFreqBW.Location = new System.Drawing.Point(4, 23);
            this.tabPageFreqBW.Name = "tabPageFreqBW";
            this.tabPageFreqBW.Size = new System.Drawing.Size(608, 141);
            this.tabPageFreqBW.TabIndex = 4;
            this.tabPageFreqBW.Text = "Freq & BW";
            // 
            // frequencyAndBWControl1
            // 
            this.frequencyAndBWControl1.Font = new System.Drawing.Font("Tahoma", 9F);
            this.frequencyAndBWControl1.Location = new System.Drawing.Point(0, 0);
            this.frequencyAndBWControl1.Name = "frequencyAndBWControl1";
            this.frequencyAndBWControl1.Size = new System.Drawing.Size(608, 141);
            this.frequencyAndBWControl1.TabIndex = 0;
			// 
			// tabPageScale
			// 
			this.tabPageScale.Controls.Add(this.scaleControl1);
			this.tabPageScale.Location = new System.Drawing.Point(4, 23);
			this.tabPageScale.Name = "tabPageScale";
			this.tabPageScale.Size = new System.Drawing.Size(608, 141);
			this.tabPageScale.TabIndex = 2;
			this.tabPageScale.Text = "Scale";
			// 
			// scaleControl1
			// 
			this.scaleControl1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F);
			this.scaleControl1.Location = new System.Drawing.Point(0, 0);
			this.scaleControl1.Name = "scaleControl1";
			this.scaleControl1.Size = new System.Drawing.Size(608, 144);
			this.scaleControl1.TabIndex = 0;
			// 
			// tabPageDisplay
			// 
			this.tabPageDisplay.Controls.Add(this.displayUserControl1);
			this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
			this.tabPageDisplay.Name = "tabPageDisplay";
			this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
			this.tabPageDisplay.TabIndex = 3;
			this.tabPageDisplay.Text = "Prefs";
			// 
			// displayUserControl1
			// 
			this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F);
			this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
			this.displayUserControl1.Name = "displayUserControl1";
			this.displayUserControl1.Size = new System.Drawing.Size(624, 144);
			this.displayUserControl1.TabIndex = 1;
			// 
			// PhaseVsTimeControlPanel
			// 
			this.Name = "PhaseVsTimeControlPanel";
			this.PanelName = "Phase vs Time Settings";
			this.panelControlArea.ResumeLayout(false);
			this.tabPageTraces.ResumeLayout(false);
			this.tabControlSignalVsTimeAnalysisSettings.ResumeLayout(false);
            this.tabPageFreqBW.ResumeLayout(false);
			this.tabPageScale.ResumeLayout(false);
			this.tabPageDisplay.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		override protected IDefaultable Defaultable
		{
			get { return signalVsTimeParams; }
		}

		#region IControlPanelWithTracesTab

		public void ShowTraceTab()
		{
			this.tabControlSignalVsTimeAnalysisSettings.SelectedTab = this.tabPageTraces;
		}

		#endregion

	}
}
