/*
 * Settings panel that groups pulse analysis and statistics editors into six tabs inside the
 * inherited control area. The constructor builds the layout first. It then hands the pulse
 * parameters to the define, levels and frequency estimation editors, and the statistics parameters
 * to the scale and preference editors. The general parameters editor gets both the pulse and the
 * system parameters. The statistics parameters also serve as the panel's defaultable object, and
 * disposal releases both owned containers before the base cleanup.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using Zalrotor.RF.RSA.Shared;

	/// <summary>
	/// Provides user controls for pulse Statistics parameters
	/// </summary>
	public class StatisticsControlPanel : ControlPanel
	{
		#region Private Data

		/// <summary>
		/// Docked to fill panelControlArea; the order its six tab pages are added in is the order
		/// the tabs appear.
		/// </summary>
		private TabControl tabControlStatisticsSettings;
		private Label label1;
		private TabPage tabPageScale;
		private TabPage tabPageParams;
		private TabPage tabPageDisplay;
		private StatisticsScaleControl scaleControl1;
		private ParametersControl parametersControl1;
		/// <summary>
		/// Sits on the "Prefs" tab next to label1, which marks part of its settings as applying to
		/// Time Trend only.
		/// </summary>
		private StatisticsPrefControl displayUserControl1;
		private TabPage tabPageLevels;
		private TabPage tabPageFreqEstimation;
		private LevelsControl levelsControl1;
		private FreqEstimationControl freqEstimationControl1;

		/// <summary>
		/// IDisposable container
		/// </summary>
		private IContainer components = new Container();

		/// <summary>
		/// Container for disposable resources owned by this panel
		/// </summary>
		private DisposableContainer m_disposables = new DisposableContainer();

		private Lancer.ILancerAnalysisParameters m_systemParameters;
		private TabPage tabPageDefineMeas;
		private DefineMeasControl defineMeasControl1;
		/// <summary>
		/// Kept so the Defaultable property can return it.
		/// </summary>
		private IStatisticsParameters m_statisticsParams;
		#endregion

		#region Construction and Cleanup

		/// <summary>
		/// Initializes a new instance of the StatisticsControlPanel class
		/// </summary>
		/// <param name="analysisParams">Analysis plugin parameters</param>
		/// <param name="statisticsParams">Statistics parameters</param>
		/// <param name="systemParameters">system parameters</param>
		public StatisticsControlPanel(
			IPulseParameters analysisParams,
			IStatisticsParameters statisticsParams,
			Lancer.ILancerAnalysisParameters systemParameters)
		{
			// Must run first: every child control is null until it is created here, so the
			// assignments below would fail.
			this.InitializeComponent();
			m_systemParameters = systemParameters;
			m_statisticsParams = statisticsParams;
			this.scaleControl1.Parameters = statisticsParams;
			this.parametersControl1.SetParameters(analysisParams, systemParameters);
			this.defineMeasControl1.Parameters = analysisParams;
			this.levelsControl1.Parameters = analysisParams;
			this.freqEstimationControl1.Parameters = analysisParams;
			// Graph settings come from the same statistics object that is passed as Parameters on
			// the next line.
			this.displayUserControl1.GraphParameters = statisticsParams.Graph;
			this.displayUserControl1.Parameters = statisticsParams;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Clean up instances of class
		/// </summary>
		/// <param name="disposing">indicates whether up or destructor is call dispose</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}

				//// when the panel is disposing then m_disposables need to be disposed as well
				m_disposables.Dispose();
			}
			// Runs on both the disposing and finalizer paths, after the owned containers have been
			// released.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets the defaultable for this control
		/// </summary>
		protected override IDefaultable Defaultable
		{
			// Returns the statistics parameters rather than the pulse parameters, so the base
			// panel's defaulting acts on the statistics settings.
			get { return m_statisticsParams; }
		}
		#endregion
		#region Private Methods

		/// <summary>
		/// Method to initialize controls on form
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControlStatisticsSettings = new System.Windows.Forms.TabControl();
			this.tabPageParams = new System.Windows.Forms.TabPage();
			this.parametersControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.ParametersControl();
			this.tabPageDefineMeas = new System.Windows.Forms.TabPage();
			this.defineMeasControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.DefineMeasControl();
			this.tabPageLevels = new System.Windows.Forms.TabPage();
			this.levelsControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.LevelsControl();
			this.tabPageFreqEstimation = new System.Windows.Forms.TabPage();
			this.freqEstimationControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.FreqEstimationControl();
			this.tabPageScale = new System.Windows.Forms.TabPage();
			this.scaleControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.StatisticsScaleControl();
			this.tabPageDisplay = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.displayUserControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.StatisticsPrefControl();
			this.panelControlArea.SuspendLayout();
			this.tabControlStatisticsSettings.SuspendLayout();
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
			this.panelControlArea.Controls.Add(this.tabControlStatisticsSettings);
			// 
			// labelControlPanelName
			// 
			this.labelControlPanelName.Text = "Pulse Statistics Settings";
			// 
			// tabControlStatisticsSettings
			// 
			this.tabControlStatisticsSettings.Controls.Add(this.tabPageParams);
			this.tabControlStatisticsSettings.Controls.Add(this.tabPageDefineMeas);
			this.tabControlStatisticsSettings.Controls.Add(this.tabPageLevels);
			this.tabControlStatisticsSettings.Controls.Add(this.tabPageFreqEstimation);
			this.tabControlStatisticsSettings.Controls.Add(this.tabPageScale);
			this.tabControlStatisticsSettings.Controls.Add(this.tabPageDisplay);
			this.tabControlStatisticsSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlStatisticsSettings.Location = new System.Drawing.Point(0, 0);
			this.tabControlStatisticsSettings.Name = "tabControlStatisticsSettings";
			this.tabControlStatisticsSettings.SelectedIndex = 0;
			this.tabControlStatisticsSettings.Size = new System.Drawing.Size(616, 168);
			this.tabControlStatisticsSettings.TabIndex = 8;
			// 
			// tabPageParams
			// 
			this.tabPageParams.BackColor = System.Drawing.Color.Transparent;
			this.tabPageParams.Controls.Add(this.parametersControl1);
			this.tabPageParams.Location = new System.Drawing.Point(4, 23);
			this.tabPageParams.Name = "tabPageParams";
			this.tabPageParams.Size = new System.Drawing.Size(608, 141);
			this.tabPageParams.TabIndex = 3;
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
			this.tabPageDefineMeas.TabIndex = 7;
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
			this.tabPageLevels.TabIndex = 5;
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
			this.tabPageFreqEstimation.TabIndex = 6;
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
			this.tabPageScale.TabIndex = 1;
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
			this.tabPageDisplay.Controls.Add(this.label1);
			this.tabPageDisplay.Controls.Add(this.displayUserControl1);
			this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
			this.tabPageDisplay.Name = "tabPageDisplay";
			this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
			this.tabPageDisplay.TabIndex = 2;
			this.tabPageDisplay.Text = "Prefs";
			this.tabPageDisplay.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.SystemColors.Control;
			this.label1.Location = new System.Drawing.Point(221, 84);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(118, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "(Time Trend only)";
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
			// StatisticsControlPanel
			// 
			this.Name = "StatisticsControlPanel";
			this.PanelName = "Pulse Statistics Settings";
			this.panelControlArea.ResumeLayout(false);
			this.tabControlStatisticsSettings.ResumeLayout(false);
			this.tabPageParams.ResumeLayout(false);
			this.tabPageDefineMeas.ResumeLayout(false);
			this.tabPageLevels.ResumeLayout(false);
			this.tabPageFreqEstimation.ResumeLayout(false);
			this.tabPageScale.ResumeLayout(false);
			this.tabPageDisplay.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
