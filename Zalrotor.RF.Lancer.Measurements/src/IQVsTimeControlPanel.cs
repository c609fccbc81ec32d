/*
 * Builds the settings panel for the RF I&Q vs Time view. InitializeComponent creates a tab control
 * with Freq & BW, Trace, Scale and Prefs pages, each hosting one child control. Freq & BW is added
 * first, so it is the page shown at start. The main constructor then gives each child control the
 * parameter objects it edits: frequency, bandwidth and the time axis come from the shared system
 * parameters, and vertical scale, trace and display settings come from the I/Q parameters. Dispose
 * releases the designer container and the notify helper.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Main control panel for the Signal Vs Time Analysis
	/// </summary>
	public class IQVsTimeControlPanel : ControlPanel, IControlPanelWithTracesTab
	{
		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		
		private IIQVsTimeParameters  signalVsTimeParams;
		private TabPage tabPageTraces;
		private TabControl tabControlSignalVsTimeAnalysisSettings;
		private IQTraceParametersControl traceParametersControl1;
		private TabPage tabPageScale;
		private ScaleControl scaleControl1;
		private TabPage tabPageDisplay;
		private DecimatableDisplayUserControl displayUserControl1;
		private TabPage tabPageFreqBW;
		private FrequencyAndBWControl frequencyAndBWControl1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Parameterless constructor for designer support; it leaves the parameter fields unset.
		/// </summary>
		protected IQVsTimeControlPanel() 
		{
			InitializeComponent();
		}

		public IQVsTimeControlPanel(IIQVsTimeParameters signalVsTimeParams, ILancerAnalysisParameters systemParameters)
		{
			// InitializeComponent must run before the assignments below, because it creates the
			// child controls they act on; called later, these lines would hit null fields.
			InitializeComponent();

			this.signalVsTimeParams = signalVsTimeParams;
            // Time-axis offset and scale come from the shared system parameters, not from the I/Q
            // parameters, so every view using those system parameters sees the same horizontal
            // scale.
            scaleControl1.SetHorizParameters(systemParameters.TimeAxisOffset, systemParameters.TimeAxisScale, systemParameters.ResetTimeScale, true);
		    scaleControl1.SetVerticalParamters(signalVsTimeParams.VerticalOffset, signalVsTimeParams.VerticalScale, signalVsTimeParams.VerticalAutoScale);
            traceParametersControl1.SetTraceParameters(signalVsTimeParams.ITrace, signalVsTimeParams.ITrace.MultiTraceProcessing, signalVsTimeParams.ITrace.Detection);
		    // The same control also receives the whole I/Q parameter set, beyond the single trace
		    // above.
		    traceParametersControl1.IQParameters = signalVsTimeParams;
            displayUserControl1.GraphParameters = signalVsTimeParams.Graph;
            displayUserControl1.MaxTraceParameter = signalVsTimeParams.MaximumTracePoints;
		    // The decimation factor is handed over along with the maximum trace points so the
		    // Prefs tab can show both.
		    displayUserControl1.DecimationFactorParameter = (signalVsTimeParams.DecimationFactor);
		    frequencyAndBWControl1.AnalysisParameters = systemParameters;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing ) 
		{
			// When disposing is false, only base.Dispose runs, and the container and notify helper
			// are not touched.
			if( disposing ) 
			{
				if (components != null ) 
				{
					components.Dispose();
				}

				// The notify helper is created with the panel and released only on an explicit
				// dispose.
				m_notifyHelper.Dispose();
			}

			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabPageTraces = new System.Windows.Forms.TabPage();
			this.traceParametersControl1 = new Zalrotor.RF.Lancer.Measurements.IQTraceParametersControl();
			this.tabControlSignalVsTimeAnalysisSettings = new System.Windows.Forms.TabControl();
			this.tabPageFreqBW = new System.Windows.Forms.TabPage();
			this.frequencyAndBWControl1 = new Zalrotor.RF.Lancer.Measurements.FrequencyAndBWControl();
			this.tabPageScale = new System.Windows.Forms.TabPage();
			this.scaleControl1 = new Zalrotor.RF.Lancer.PluginsShared.ScaleControl();
			this.tabPageDisplay = new System.Windows.Forms.TabPage();
			this.displayUserControl1 = new Zalrotor.RF.Lancer.Measurements.DecimatableDisplayUserControl();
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
			this.labelControlPanelName.Size = new System.Drawing.Size(88, 48);
			this.labelControlPanelName.Text = "RF I&&Q vs Time Settings";
			// 
			// tabPageTraces
			// 
			this.tabPageTraces.Controls.Add(this.traceParametersControl1);
			this.tabPageTraces.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
				((System.Byte)(0)));
			this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
			this.tabPageTraces.Name = "tabPageTraces";
			this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
			this.tabPageTraces.TabIndex = 1;
			this.tabPageTraces.Text = "Trace";
			// 
			// traceParametersControl1
			// 
			this.traceParametersControl1.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.traceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
				((System.Byte)(0)));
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
			this.tabControlSignalVsTimeAnalysisSettings.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
				((System.Byte)(0)));
			this.tabControlSignalVsTimeAnalysisSettings.ItemSize = new System.Drawing.Size(48, 19);
			this.tabControlSignalVsTimeAnalysisSettings.Location = new System.Drawing.Point(0, 0);
			this.tabControlSignalVsTimeAnalysisSettings.Name = "tabControlSignalVsTimeAnalysisSettings";
			this.tabControlSignalVsTimeAnalysisSettings.SelectedIndex = 0;
			this.tabControlSignalVsTimeAnalysisSettings.Size = new System.Drawing.Size(616, 168);
			this.tabControlSignalVsTimeAnalysisSettings.TabIndex = 8;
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
			this.frequencyAndBWControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
			this.scaleControl1.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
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
			this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
				((System.Byte)(0)));
			this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
			this.displayUserControl1.Name = "displayUserControl1";
			this.displayUserControl1.Size = new System.Drawing.Size(608, 144);
			this.displayUserControl1.TabIndex = 0;
			// 
			// IQVsTimeControlPanel
			// 
			this.Name = "IQVsTimeControlPanel";
			this.PanelName = "RF I&&Q vs Time Settings";
			this.panelControlArea.ResumeLayout(false);
			this.tabPageTraces.ResumeLayout(false);
			this.tabControlSignalVsTimeAnalysisSettings.ResumeLayout(false);
			this.tabPageFreqBW.ResumeLayout(false);
			this.tabPageScale.ResumeLayout(false);
			this.tabPageDisplay.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Restoring defaults acts on the I/Q-vs-time parameters only; the shared system parameters
		/// are left as they are.
		/// </summary>
		protected override IDefaultable Defaultable
		{
			get 
			{
                return this.signalVsTimeParams;
			}
		}


		#region IControlPanelWithTracesTab Members

		/// <summary>
		/// Called through IControlPanelWithTracesTab to bring the Trace tab to the front.
		/// </summary>
		public void ShowTraceTab()
		{
			this.tabControlSignalVsTimeAnalysisSettings.SelectedTab = this.tabPageTraces;
		}

		#endregion

	}
}
