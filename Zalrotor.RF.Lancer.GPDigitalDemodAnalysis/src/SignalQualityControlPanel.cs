/*
 * Builds a tabbed settings panel for signal-quality analysis, with pages for modulation, frequency
 * and bandwidth, advanced parameters, find, analysis time and display preferences. The
 * parameterised constructor creates the child controls, then hands each one the shared
 * demodulation parameters; the modulation and analysis-time pages also get the system parameters.
 * The display page uses the demod display control only for its symbol readout choice.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Summary description for SignalQualityControlPanel.
	/// </summary>
	public class SignalQualityControlPanel : GPDemodControlPanel
	{
		private System.Windows.Forms.TabControl tabControlSignalQualitySettings;
		private System.Windows.Forms.TabPage tabPageDisplay;
		private GPDemodDisplayControl gpDemodDispCtrl;
		private System.Windows.Forms.TabPage tabPageModulation;
		private Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.ModulationControl modulationControl1;
		private System.Windows.Forms.TabPage tabPageAdvancedParams;
		private Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.AdvancedParamsControl advancedParamsControl1;
		private System.Windows.Forms.TabPage tabPageAnalysisTime;
		private Zalrotor.RF.RSA.HI.AnalysisTimeControl analysisTimeControl1;
		private System.Windows.Forms.TabPage tabPageFind;
		private Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.FindControl findControl1;
		private System.Windows.Forms.TabPage tabPageFreqAndBW;
		private Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.FreqAndFiltersControl freqAndFiltersControl1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Used by the designer; this path leaves every child control without parameters.
		/// </summary>
		public SignalQualityControlPanel()
		{
			InitializeComponent();
		}

		public SignalQualityControlPanel(IGPDigitalDemodParameters analysisParams,
			ILancerAnalysisParameters systemParameters):
			base(analysisParams)
		{
			// InitializeComponent must come first because it creates the child controls that the
			// SetParameters calls below use.
			InitializeComponent();
			this.modulationControl1.SetParameters(analysisParams, systemParameters);
			this.freqAndFiltersControl1.SetParameters(analysisParams);
			this.advancedParamsControl1.SetParameters(analysisParams);
			this.findControl1.SetParameters(analysisParams);
			// The analysis-time control takes the time units and both the requested and actual
			// analysis lengths from the demodulation parameters, along with the system parameters.
			this.analysisTimeControl1.SetParameters(systemParameters, analysisParams.TimeUnits,
				analysisParams.AnalysisLengthRequested, analysisParams.AnalysisLengthActual);
			
			// The displays are not needed, so hide the graticule and markers.
			this.gpDemodDispCtrl.ShowGraticuleControl = false;
			this.gpDemodDispCtrl.ShowMarkerReadoutControl = false;
			// Binds the radix selector directly to the symbol readout parameter, the same link
			// that GPDemodDisplayControl.AnalysisParameters makes.
			this.gpDemodDispCtrl.symbolReadoutControl.Parameter = analysisParams.SymbolReadout;
		}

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
			this.tabControlSignalQualitySettings = new System.Windows.Forms.TabControl();
			this.tabPageModulation = new System.Windows.Forms.TabPage();
			this.modulationControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.ModulationControl();
			this.tabPageFreqAndBW = new System.Windows.Forms.TabPage();
			this.freqAndFiltersControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.FreqAndFiltersControl();
			this.tabPageAdvancedParams = new System.Windows.Forms.TabPage();
			this.advancedParamsControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.AdvancedParamsControl();
			this.tabPageFind = new System.Windows.Forms.TabPage();
			this.findControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.FindControl();
			this.tabPageAnalysisTime = new System.Windows.Forms.TabPage();
			this.analysisTimeControl1 = new Zalrotor.RF.RSA.HI.AnalysisTimeControl();
			this.tabPageDisplay = new System.Windows.Forms.TabPage();
			this.gpDemodDispCtrl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPDemodDisplayControl();
			this.panelControlArea.SuspendLayout();
			this.tabControlSignalQualitySettings.SuspendLayout();
			this.tabPageModulation.SuspendLayout();
			this.tabPageFreqAndBW.SuspendLayout();
			this.tabPageAdvancedParams.SuspendLayout();
			this.tabPageFind.SuspendLayout();
			this.tabPageAnalysisTime.SuspendLayout();
			this.tabPageDisplay.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelControlArea
			// 
			this.panelControlArea.Controls.Add(this.tabControlSignalQualitySettings);
			// 
			// labelControlPanelName
			// 
			this.labelControlPanelName.Text = "Signal Quality Settings";
			// 
			// tabControlSignalQualitySettings
			// 
			this.tabControlSignalQualitySettings.Controls.Add(this.tabPageModulation);
			this.tabControlSignalQualitySettings.Controls.Add(this.tabPageFreqAndBW);
			this.tabControlSignalQualitySettings.Controls.Add(this.tabPageAdvancedParams);
			this.tabControlSignalQualitySettings.Controls.Add(this.tabPageFind);
			this.tabControlSignalQualitySettings.Controls.Add(this.tabPageAnalysisTime);
			this.tabControlSignalQualitySettings.Controls.Add(this.tabPageDisplay);
			this.tabControlSignalQualitySettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlSignalQualitySettings.Location = new System.Drawing.Point(0, 0);
			this.tabControlSignalQualitySettings.Name = "tabControlSignalQualitySettings";
			this.tabControlSignalQualitySettings.SelectedIndex = 0;
			this.tabControlSignalQualitySettings.Size = new System.Drawing.Size(616, 168);
			this.tabControlSignalQualitySettings.TabIndex = 0;
			// 
			// tabPageModulation
			// 
			this.tabPageModulation.Controls.Add(this.modulationControl1);
			this.tabPageModulation.Location = new System.Drawing.Point(4, 23);
			this.tabPageModulation.Name = "tabPageModulation";
			this.tabPageModulation.Size = new System.Drawing.Size(608, 141);
			this.tabPageModulation.TabIndex = 1;
			this.tabPageModulation.Text = "Modulation Params";
			// 
			// modulationControl1
			// 
			this.modulationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.modulationControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.modulationControl1.Location = new System.Drawing.Point(0, 0);
			this.modulationControl1.Name = "modulationControl1";
			this.modulationControl1.Size = new System.Drawing.Size(608, 141);
			this.modulationControl1.TabIndex = 0;
			// 
			// tabPageFreqAndBW
			// 
			this.tabPageFreqAndBW.Controls.Add(this.freqAndFiltersControl1);
			this.tabPageFreqAndBW.Location = new System.Drawing.Point(4, 23);
			this.tabPageFreqAndBW.Name = "tabPageFreqAndBW";
			this.tabPageFreqAndBW.Size = new System.Drawing.Size(608, 141);
			this.tabPageFreqAndBW.TabIndex = 5;
			this.tabPageFreqAndBW.Text = "Freq & BW";
			// 
			// freqAndFiltersControl1
			// 
			this.freqAndFiltersControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.freqAndFiltersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.freqAndFiltersControl1.Location = new System.Drawing.Point(0, 0);
			this.freqAndFiltersControl1.Name = "freqAndFiltersControl1";
			this.freqAndFiltersControl1.Size = new System.Drawing.Size(608, 141);
			this.freqAndFiltersControl1.TabIndex = 0;
			// 
			// tabPageAdvancedParams
			// 
			this.tabPageAdvancedParams.Controls.Add(this.advancedParamsControl1);
			this.tabPageAdvancedParams.Location = new System.Drawing.Point(4, 23);
			this.tabPageAdvancedParams.Name = "tabPageAdvancedParams";
			this.tabPageAdvancedParams.Size = new System.Drawing.Size(608, 141);
			this.tabPageAdvancedParams.TabIndex = 2;
			this.tabPageAdvancedParams.Text = "Advanced Params";
			// 
			// advancedParamsControl1
			// 
			this.advancedParamsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.advancedParamsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.advancedParamsControl1.Location = new System.Drawing.Point(0, 0);
			this.advancedParamsControl1.Name = "advancedParamsControl1";
			this.advancedParamsControl1.Size = new System.Drawing.Size(608, 141);
			this.advancedParamsControl1.TabIndex = 0;
			// 
			// tabPageFind
			// 
			this.tabPageFind.Controls.Add(this.findControl1);
			this.tabPageFind.Location = new System.Drawing.Point(4, 23);
			this.tabPageFind.Name = "tabPageFind";
			this.tabPageFind.Size = new System.Drawing.Size(608, 141);
			this.tabPageFind.TabIndex = 4;
			this.tabPageFind.Text = "Find";
			// 
			// findControl1
			// 
			this.findControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.findControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.findControl1.Location = new System.Drawing.Point(0, 0);
			this.findControl1.Name = "findControl1";
			this.findControl1.Size = new System.Drawing.Size(608, 141);
			this.findControl1.TabIndex = 0;
			// 
			// tabPageAnalysisTime
			// 
			this.tabPageAnalysisTime.Controls.Add(this.analysisTimeControl1);
			this.tabPageAnalysisTime.Location = new System.Drawing.Point(4, 23);
			this.tabPageAnalysisTime.Name = "tabPageAnalysisTime";
			this.tabPageAnalysisTime.Size = new System.Drawing.Size(608, 141);
			this.tabPageAnalysisTime.TabIndex = 3;
			this.tabPageAnalysisTime.Text = "Analysis Time";
			// 
			// analysisTimeControl1
			// 
			this.analysisTimeControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.analysisTimeControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.analysisTimeControl1.Location = new System.Drawing.Point(0, 0);
			this.analysisTimeControl1.Name = "analysisTimeControl1";
			this.analysisTimeControl1.Size = new System.Drawing.Size(608, 141);
			this.analysisTimeControl1.TabIndex = 0;
			// 
			// tabPageDisplay
			// 
			this.tabPageDisplay.Controls.Add(this.gpDemodDispCtrl);
			this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
			this.tabPageDisplay.Name = "tabPageDisplay";
			this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
			this.tabPageDisplay.TabIndex = 0;
			this.tabPageDisplay.Text = "Prefs";
			// 
			// gpDemodDispCtrl
			// 
			this.gpDemodDispCtrl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gpDemodDispCtrl.Location = new System.Drawing.Point(0, 0);
			this.gpDemodDispCtrl.Name = "gpDemodDispCtrl";
			this.gpDemodDispCtrl.Size = new System.Drawing.Size(608, 152);
			this.gpDemodDispCtrl.TabIndex = 0;
			// 
			// SignalQualityControlPanel
			// 
			this.Name = "SignalQualityControlPanel";
			this.PanelName = "Signal Quality Settings";
			this.panelControlArea.ResumeLayout(false);
			this.tabControlSignalQualitySettings.ResumeLayout(false);
			this.tabPageModulation.ResumeLayout(false);
			this.tabPageFreqAndBW.ResumeLayout(false);
			this.tabPageAdvancedParams.ResumeLayout(false);
			this.tabPageFind.ResumeLayout(false);
			this.tabPageAnalysisTime.ResumeLayout(false);
			this.tabPageDisplay.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
