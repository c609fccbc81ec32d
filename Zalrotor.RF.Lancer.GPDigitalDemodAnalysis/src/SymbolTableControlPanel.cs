/*
 * A control panel for symbol table settings, built on GPDemodControlPanel. It lays out six tabs
 * for modulation, frequency and bandwidth, advanced parameters, find, analysis time and display
 * preferences, each filled with one sub-control. The parameterized constructor passes the analysis
 * parameters to the base panel, which uses them for the Standard Settings dialog. It then hands
 * the relevant parameter cells to each sub-control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class SymbolTableControlPanel : GPDemodControlPanel
    {
        private TabControl tabControlSymbolTable;
        private TabPage tabPageDisplay;
        private GPDemodDisplayControl gpDemodDispCtrl;
        private TabPage tabPageModulation;
        private ModulationControl modulationControl1;
        private TabPage tabPageAdvancedParams;
        private AdvancedParamsControl advancedParamsControl1;
        private Zalrotor.RF.RSA.HI.AnalysisTimeControl analysisTimeControl1;
        private TabPage tabPageAnalysisTime;
        private TabPage tabPageFind;
        private FindControl findControl1;
        private TabPage tabPageFreqAndBW;
        private FreqAndFiltersControl freqAndFiltersControl1;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Parameterless form: no sub-control receives parameters, and the base panel holds none.
        /// </summary>
        public SymbolTableControlPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent must run before the SetParameters calls, because it creates the
        /// sub-controls they target.
        /// </summary>
        public SymbolTableControlPanel(IGPDigitalDemodParameters analysisParams, ISymbolTableParameters symbolTableParams, ILancerAnalysisParameters systemParameters)
            :
            base(analysisParams)
        {
            InitializeComponent();
	        // Only the modulation and analysis time controls also receive the system-level
	        // parameters.
	        modulationControl1.SetParameters(analysisParams, systemParameters);
            freqAndFiltersControl1.SetParameters(analysisParams);
            advancedParamsControl1.SetParameters(analysisParams);
            findControl1.SetParameters(analysisParams);
            // The analysis time control gets the system parameters together with the analysis's
            // time units and its requested and actual analysis lengths.
            analysisTimeControl1.SetParameters(systemParameters,
                analysisParams.TimeUnits,
                analysisParams.AnalysisLengthRequested,
                analysisParams.AnalysisLengthActual);

            // The display tab shows the symbol table graph, with the graticule control hidden and
            // the symbol readout bound to the analysis parameter.
            gpDemodDispCtrl.GraphParameters = symbolTableParams.Graph;
            gpDemodDispCtrl.ShowGraticuleControl = false;
            gpDemodDispCtrl.symbolReadoutControl.Parameter = analysisParams.SymbolReadout;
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlSymbolTable = new System.Windows.Forms.TabControl();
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
            this.tabControlSymbolTable.SuspendLayout();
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
            this.panelControlArea.Controls.Add(this.tabControlSymbolTable);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "Symbol Table Settings";
            // 
            // tabControlSymbolTable
            // 
            this.tabControlSymbolTable.Controls.Add(this.tabPageModulation);
            this.tabControlSymbolTable.Controls.Add(this.tabPageFreqAndBW);
            this.tabControlSymbolTable.Controls.Add(this.tabPageAdvancedParams);
            this.tabControlSymbolTable.Controls.Add(this.tabPageFind);
            this.tabControlSymbolTable.Controls.Add(this.tabPageAnalysisTime);
            this.tabControlSymbolTable.Controls.Add(this.tabPageDisplay);
            this.tabControlSymbolTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlSymbolTable.Location = new System.Drawing.Point(0, 0);
            this.tabControlSymbolTable.Name = "tabControlSymbolTable";
            this.tabControlSymbolTable.SelectedIndex = 0;
            this.tabControlSymbolTable.Size = new System.Drawing.Size(616, 168);
            this.tabControlSymbolTable.TabIndex = 0;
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
            // SymbolTableControlPanel
            // 
            this.Name = "SymbolTableControlPanel";
            this.PanelName = "Symbol Table Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlSymbolTable.ResumeLayout(false);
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
