/*
 * Builds a tabbed settings panel for the pulse results table with five pages: Measurements,
 * Params, Define, Levels and Freq Estimation, each filled by one docked or anchored editor
 * control. The constructor lays out the controls first, then hands parameters to the editors. The
 * measurements and parameters controls receive them through SetParameters, together with the table
 * and system parameters. The define, levels and frequency-estimation controls receive only the
 * analysis parameters through their Parameters property. The table parameters are kept to serve as
 * the panel's Defaultable object.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class ResultsTableControlPanel : Zalrotor.RF.RSA.Shared.ControlPanel
    {
        private System.Windows.Forms.TabControl tabControlResultsTableSettings;
        private System.Windows.Forms.TabPage tabPageMsmts;
        private System.Windows.Forms.TabPage tabPageParams;

        private MeasurementsControl measurementsControl1;
        private ParametersControl parametersControl1;
        
        private IResultsTableParameters resultsTableParams;
        private System.ComponentModel.IContainer components = new System.ComponentModel.Container();
        private System.Windows.Forms.TabPage tabPageLevels;
        private LevelsControl levelsControl1;
        private System.Windows.Forms.TabPage tabPageFreqEstimation;
        private FreqEstimationControl freqEstimationControl1;
        private System.Windows.Forms.TabPage tabPageDefineMeas;
        private DefineMeasControl defineMeasControl1;
        private DisposableContainer m_disposables = new DisposableContainer();

        #region Constructor
        /// <summary>
        /// All three parameter objects are used only within the constructor, except
        /// resultsTableParams, which is kept for Defaultable.
        /// </summary>
        public ResultsTableControlPanel(IPulseParameters analysisParams,
                                        IResultsTableParameters resultsTableParams,
                                        ILancerAnalysisParameters systemParameters)
        {
            // This initializes the GUI components of the objects in accordance with the Microsoft components model.
            InitializeComponent();

            this.resultsTableParams = resultsTableParams;

            // InitializeComponent must run first, because these editor fields are created there.
            measurementsControl1.SetParameters(analysisParams, resultsTableParams, systemParameters);
            parametersControl1.SetParameters(analysisParams, systemParameters);

            // Since there is no dependency on set parameters into this control as there is for measurements and
            // parameters controls (used by the Pulse trace), the parameters are directly set.
            defineMeasControl1.Parameters = analysisParams;
            levelsControl1.Parameters = analysisParams;
            freqEstimationControl1.Parameters = analysisParams;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">flag indicating whether object has already been disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                m_disposables.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Exposes the table parameters, not the analysis parameters, as the object the base panel
        /// treats as defaultable.
        /// </summary>
        protected override IDefaultable Defaultable
        {
            get
            {
                return resultsTableParams;
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlResultsTableSettings = new System.Windows.Forms.TabControl();
            this.tabPageMsmts = new System.Windows.Forms.TabPage();
            this.measurementsControl1 = new MeasurementsControl();
            this.tabPageParams = new System.Windows.Forms.TabPage();
            this.parametersControl1 = new ParametersControl();
            this.tabPageDefineMeas = new System.Windows.Forms.TabPage();
            this.defineMeasControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.DefineMeasControl();
            this.tabPageLevels = new System.Windows.Forms.TabPage();
            this.levelsControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.LevelsControl();
            this.tabPageFreqEstimation = new System.Windows.Forms.TabPage();
            this.freqEstimationControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.FreqEstimationControl();
            this.panelControlArea.SuspendLayout();
            this.tabControlResultsTableSettings.SuspendLayout();
            this.tabPageMsmts.SuspendLayout();
            this.tabPageParams.SuspendLayout();
            this.tabPageDefineMeas.SuspendLayout();
            this.tabPageLevels.SuspendLayout();
            this.tabPageFreqEstimation.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlResultsTableSettings);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "Pulse Table Settings";
            // 
            // tabControlResultsTableSettings
            // 
            this.tabControlResultsTableSettings.Controls.Add(this.tabPageMsmts);
            this.tabControlResultsTableSettings.Controls.Add(this.tabPageParams);
            this.tabControlResultsTableSettings.Controls.Add(this.tabPageDefineMeas);
            this.tabControlResultsTableSettings.Controls.Add(this.tabPageLevels);
            this.tabControlResultsTableSettings.Controls.Add(this.tabPageFreqEstimation);
            this.tabControlResultsTableSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlResultsTableSettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlResultsTableSettings.Name = "tabControlResultsTableSettings";
            this.tabControlResultsTableSettings.SelectedIndex = 0;
            this.tabControlResultsTableSettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlResultsTableSettings.TabIndex = 8;
            // 
            // tabPageMsmts
            // 
            this.tabPageMsmts.BackColor = System.Drawing.Color.Transparent;
            this.tabPageMsmts.Controls.Add(this.measurementsControl1);
            this.tabPageMsmts.Location = new System.Drawing.Point(4, 23);
            this.tabPageMsmts.Name = "tabPageMsmts";
            this.tabPageMsmts.Size = new System.Drawing.Size(608, 141);
            this.tabPageMsmts.TabIndex = 0;
            this.tabPageMsmts.Text = "Measurements";
            this.tabPageMsmts.UseVisualStyleBackColor = true;
            // 
            // measurementsControl1
            // 
            this.measurementsControl1.BackColor = System.Drawing.SystemColors.Control;
            this.measurementsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.measurementsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.measurementsControl1.Location = new System.Drawing.Point(0, 0);
            this.measurementsControl1.Name = "measurementsControl1";
            this.measurementsControl1.Size = new System.Drawing.Size(608, 141);
            this.measurementsControl1.TabIndex = 0;
            // 
            // tabPageParams
            // 
            this.tabPageParams.BackColor = System.Drawing.Color.Transparent;
            this.tabPageParams.Controls.Add(this.parametersControl1);
            this.tabPageParams.Location = new System.Drawing.Point(4, 23);
            this.tabPageParams.Name = "tabPageParams";
            this.tabPageParams.Size = new System.Drawing.Size(608, 141);
            this.tabPageParams.TabIndex = 1;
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
            this.tabPageDefineMeas.TabIndex = 5;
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
            this.tabPageLevels.TabIndex = 3;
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
            this.tabPageFreqEstimation.TabIndex = 4;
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
            // ResultsTableControlPanel
            // 
            this.Name = "ResultsTableControlPanel";
            this.PanelName = "Pulse Table Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlResultsTableSettings.ResumeLayout(false);
            this.tabPageMsmts.ResumeLayout(false);
            this.tabPageParams.ResumeLayout(false);
            this.tabPageDefineMeas.ResumeLayout(false);
            this.tabPageLevels.ResumeLayout(false);
            this.tabPageFreqEstimation.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
