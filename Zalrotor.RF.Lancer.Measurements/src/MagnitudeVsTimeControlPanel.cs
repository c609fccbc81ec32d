/*
 * Builds the amplitude-versus-time settings panel, with tabs for frequency and bandwidth, traces,
 * a power scale and display preferences. The parameterized constructor runs the designer layout
 * first. It then hands each child control its slice of either the measurement parameters or the
 * shared analysis parameters. The same measurement parameter object is exposed as the panel's
 * defaultable settings, and ShowTraceTab brings the Traces tab forward.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class MagnitudeVsTimeControlPanel : ControlPanel, IControlPanelWithTracesTab
	{
		#region Member Data

		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageBW;
		private System.Windows.Forms.TabPage tabPageScale;
		private System.Windows.Forms.TabPage tabPageTraces;
		private System.Windows.Forms.TabPage tabPageDisplay;
		private PowerVerticalScaleControl scaleControl1;
		private MagnitudeVsTimeTraceParametersControl magnitudeVsTimeTraceParametersControl1;
		private MagnitudeVsTimeDisplayControl displayUserControl1;
		private AVTFreqAndBWControl avtFreqAndBWControl1;

		// Required designer variable
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Measurement parameters bound by the parameterized constructor; with the parameterless
		/// constructor this stays null, and Defaultable then returns null.
		/// </summary>
		private IMagnitudeVsTimeParameters m_signalVsTimeParams;

		#endregion

		#region Constructor

		public MagnitudeVsTimeControlPanel()
		{
			this.InitializeComponent();
		}


		public MagnitudeVsTimeControlPanel(IMagnitudeVsTimeParameters signalVsTimeParams, ILancerAnalysisParameters systemParameters) : base()
		{
			InitializeComponent();

			m_signalVsTimeParams = signalVsTimeParams;

			displayUserControl1.Parameters = signalVsTimeParams;

			// Vertical limits, scale and auto-scale come from the measurement parameters, but the
			// power units come from the shared analysis parameters.
			scaleControl1.VerticalResetScaleParameter = signalVsTimeParams.VerticalResetScale;
						
			scaleControl1.SetPowerVerticalScaling(signalVsTimeParams.TopOfGraph,
												  signalVsTimeParams.BottomOfGraph, 
												  signalVsTimeParams.VerticalScale,
												  signalVsTimeParams.VerticalAutoScale,
												  systemParameters.PowerUnits);

			
			// The time axis is read from the shared analysis parameters, and ResetTimeScale serves
			// both as the reset parameter and as an argument to SetHorizParameters.
			scaleControl1.HorizontalResetScaleParameter = systemParameters.ResetTimeScale;
			scaleControl1.SetHorizParameters(systemParameters.TimeAxisOffset,
								systemParameters.TimeAxisScale,
								systemParameters.ResetTimeScale,
                                true);
			

			magnitudeVsTimeTraceParametersControl1.Traces = signalVsTimeParams.Traces;
			
			avtFreqAndBWControl1.AnalysisParameters = systemParameters;
			avtFreqAndBWControl1.Parameters = signalVsTimeParams;
		}

		#endregion

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageBW = new System.Windows.Forms.TabPage();
			this.avtFreqAndBWControl1 = new AVTFreqAndBWControl();
			this.tabPageScale = new System.Windows.Forms.TabPage();
			this.scaleControl1 = new Zalrotor.RF.Lancer.PluginsShared.PowerVerticalScaleControl();
			this.tabPageTraces = new System.Windows.Forms.TabPage();
			this.magnitudeVsTimeTraceParametersControl1 = new MagnitudeVsTimeTraceParametersControl();
			this.tabPageDisplay = new System.Windows.Forms.TabPage();
			this.displayUserControl1 = new MagnitudeVsTimeDisplayControl();
			this.panelControlArea.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPageBW.SuspendLayout();
			this.tabPageScale.SuspendLayout();
			this.tabPageTraces.SuspendLayout();
			this.tabPageDisplay.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelControlArea
			// 
			this.panelControlArea.Controls.Add(this.tabControl1);
			// 
			// labelControlPanelName
			// 
			this.labelControlPanelName.Text = "Amplitude vs Time Settings";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPageBW);
			this.tabControl1.Controls.Add(this.tabPageTraces);
			this.tabControl1.Controls.Add(this.tabPageScale);
			this.tabControl1.Controls.Add(this.tabPageDisplay);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(616, 168);
			this.tabControl1.TabIndex = 8;
			// 
			// tabPageBW
			// 
			this.tabPageBW.Controls.Add(this.avtFreqAndBWControl1);
			this.tabPageBW.Location = new System.Drawing.Point(4, 23);
			this.tabPageBW.Name = "tabPageBW";
			this.tabPageBW.Size = new System.Drawing.Size(608, 141);
			this.tabPageBW.TabIndex = 1;
			this.tabPageBW.Text = "Freq & BW";
			// 
			// avtFreqAndBWControl1
			// 
			this.avtFreqAndBWControl1.Font = new System.Drawing.Font("Tahoma", 9F);
			this.avtFreqAndBWControl1.Location = new System.Drawing.Point(0, 0);
			this.avtFreqAndBWControl1.Name = "avtFreqAndBWControl1";
			this.avtFreqAndBWControl1.Size = new System.Drawing.Size(608, 141);
			this.avtFreqAndBWControl1.TabIndex = 0;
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
            this.scaleControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F);
            this.scaleControl1.Location = new System.Drawing.Point(0, 0);
            this.scaleControl1.Name = "scaleControl1";
            this.scaleControl1.Size = new System.Drawing.Size(608, 141);
            this.scaleControl1.TabIndex = 0;
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.Controls.Add(this.magnitudeVsTimeTraceParametersControl1);
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = "tabPageTraces";
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 3;
            this.tabPageTraces.Text = "Traces";
            // 
            // magnitudeVsTimeTraceParametersControl1
            // 
            this.magnitudeVsTimeTraceParametersControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.magnitudeVsTimeTraceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9F);
            this.magnitudeVsTimeTraceParametersControl1.Location = new System.Drawing.Point(0, 0);
            this.magnitudeVsTimeTraceParametersControl1.Name = "magnitudeVsTimeTraceParametersControl1";
            this.magnitudeVsTimeTraceParametersControl1.Size = new System.Drawing.Size(608, 141);
            this.magnitudeVsTimeTraceParametersControl1.TabIndex = 0;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.Controls.Add(this.displayUserControl1);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 4;
            this.tabPageDisplay.Text = "Prefs";
            // 
            // displayUserControl1
            // 
            this.displayUserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F);
            this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(608, 141);
            this.displayUserControl1.TabIndex = 0;
            // 
            // MagnitudeVsTimeControlPanel
            // 
            this.Name = "MagnitudeVsTimeControlPanel";
			this.PanelName = "Amplitude vs Time Settings";
			this.panelControlArea.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPageBW.ResumeLayout(false);
			this.tabPageScale.ResumeLayout(false);
			this.tabPageTraces.ResumeLayout(false);
			this.tabPageDisplay.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		override protected IDefaultable Defaultable
		{
			get { return m_signalVsTimeParams; }
		}


		#region IControlPanelWithTracesTab

		public void ShowTraceTab()
		{
			this.tabControl1.SelectedTab = this.tabPageTraces;
		}

		#endregion
	}

}
