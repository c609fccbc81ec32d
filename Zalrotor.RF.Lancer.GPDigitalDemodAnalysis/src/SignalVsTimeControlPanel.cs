/*
 * Settings panel for a signal-versus-time measurement, built as a tab control with pages for
 * modulation, frequency and bandwidth, advanced, find, analysis time, trace, scale and display
 * settings. The parameterized constructor builds the layout, then binds each child control to
 * cells from the analysis, signal-versus-time or system parameters. It also subscribes to
 * modulation-type changes so the trace page shows only the options that apply to the current
 * modulation. The notification helper is owned by a disposable container that Dispose releases.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class SignalVsTimeControlPanel : GPDemodControlPanel
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabPage tabPageModulation;
        private Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.ModulationControl modulationControl1;
        private System.Windows.Forms.TabPage tabPageFreqAndBW;
        private Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.FreqAndFiltersControl freqAndFiltersControl1;
        private System.Windows.Forms.TabPage tabPageAdvancedParams;
        private Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.AdvancedParamsControl advancedParamsControl1;
        private System.Windows.Forms.TabPage tabPageFind;
        private Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.FindControl findControl1;
        private System.Windows.Forms.TabPage tabPageAnalysisTime;
        private Zalrotor.RF.RSA.HI.AnalysisTimeControl analysisTimeControl1;
        private System.Windows.Forms.Label label1;
        private Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPPointsPerSymbolControl pointsPerSymbolControl1;
        private System.Windows.Forms.TabPage tabPageScale;
        private Zalrotor.RF.Lancer.PluginsShared.ScaleControl scaleControl1;
        private System.Windows.Forms.TabPage tabPageDisplay;
        private Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPDemodDisplayControl gpDemodDispCtrl;
        private System.Windows.Forms.TabPage tabPageTraces;
        private System.Windows.Forms.TabControl tabControlErrorVsTimeAnalysisSettings;

        /// <summary>
        /// Layout only: it creates the controls and suspends layout while the pages are filled and
        /// sized, then resumes; no parameters are bound here.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlErrorVsTimeAnalysisSettings = new System.Windows.Forms.TabControl();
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
            this.tabPageTraces = new System.Windows.Forms.TabPage();
            this.CheckBoxRemoveQOffset = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.SymbolPointLocLabel = new System.Windows.Forms.Label();
            this.SymbolPointLocatContrl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPSymbolPointLocatControl();
            this.label1 = new System.Windows.Forms.Label();
            this.pointsPerSymbolControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPPointsPerSymbolControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.scaleControl1 = new Zalrotor.RF.Lancer.PluginsShared.ScaleControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.gpDemodDispCtrl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPDemodDisplayControl();

            this.panelControlArea.SuspendLayout();
            this.tabControlErrorVsTimeAnalysisSettings.SuspendLayout();
            this.tabPageModulation.SuspendLayout();
            this.tabPageFreqAndBW.SuspendLayout();
            this.tabPageAdvancedParams.SuspendLayout();
            this.tabPageFind.SuspendLayout();
            this.tabPageAnalysisTime.SuspendLayout();
            this.tabPageTraces.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlErrorVsTimeAnalysisSettings);
            // 
            // tabControlErrorVsTimeAnalysisSettings
            // 
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageModulation);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageFreqAndBW);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageAdvancedParams);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageFind);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageAnalysisTime);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageTraces);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageScale);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageDisplay);
            this.tabControlErrorVsTimeAnalysisSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlErrorVsTimeAnalysisSettings.ItemSize = new System.Drawing.Size(48, 19);
            this.tabControlErrorVsTimeAnalysisSettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlErrorVsTimeAnalysisSettings.Name = "tabControlErrorVsTimeAnalysisSettings";
            this.tabControlErrorVsTimeAnalysisSettings.SelectedIndex = 0;
            this.tabControlErrorVsTimeAnalysisSettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlErrorVsTimeAnalysisSettings.TabIndex = 0;
            // 
            // tabPageModulation
            // 
            this.tabPageModulation.Controls.Add(this.modulationControl1);
            this.tabPageModulation.Location = new System.Drawing.Point(4, 23);
            this.tabPageModulation.Name = "tabPageModulation";
            this.tabPageModulation.Size = new System.Drawing.Size(608, 141);
            this.tabPageModulation.TabIndex = 4;
            this.tabPageModulation.Text = "Modulation Params";
            // 
            // modulationControl1
            // 
            this.modulationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modulationControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            this.tabPageFreqAndBW.TabIndex = 8;
            this.tabPageFreqAndBW.Text = "Freq & BW";
            // 
            // freqAndFiltersControl1
            // 
            this.freqAndFiltersControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.freqAndFiltersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            this.tabPageAdvancedParams.TabIndex = 5;
            this.tabPageAdvancedParams.Text = "Advanced Params";
            // 
            // advancedParamsControl1
            // 
            this.advancedParamsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedParamsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            this.tabPageFind.TabIndex = 7;
            this.tabPageFind.Text = "Find";
            // 
            // findControl1
            // 
            this.findControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.findControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            this.tabPageAnalysisTime.TabIndex = 6;
            this.tabPageAnalysisTime.Text = "Analysis Time";
            // 
            // analysisTimeControl1
            // 
            this.analysisTimeControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.analysisTimeControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.analysisTimeControl1.Location = new System.Drawing.Point(0, 0);
            this.analysisTimeControl1.Name = "analysisTimeControl1";
            this.analysisTimeControl1.Size = new System.Drawing.Size(608, 141);
            this.analysisTimeControl1.TabIndex = 0;
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.Controls.Add(this.CheckBoxRemoveQOffset);
            this.tabPageTraces.Controls.Add(this.SymbolPointLocLabel);
            this.tabPageTraces.Controls.Add(this.SymbolPointLocatContrl);
            this.tabPageTraces.Controls.Add(this.label1);
            this.tabPageTraces.Controls.Add(this.pointsPerSymbolControl1);
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = "tabPageTraces";
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 1;
            this.tabPageTraces.Text = "Trace";
            //
            // CheckBoxRemoveQOffset
            //
            this.CheckBoxRemoveQOffset.Enabled = false;
            this.CheckBoxRemoveQOffset.Location = new System.Drawing.Point(243, 60);
            this.CheckBoxRemoveQOffset.Name = "CheckBoxRemoveQOffset";
            this.CheckBoxRemoveQOffset.Size = new System.Drawing.Size(349, 24);
            this.CheckBoxRemoveQOffset.TabIndex = 25;
            this.CheckBoxRemoveQOffset.Text = "Remove Q offset (Constellation, Demod I&&Q, Eye Diagram)";
            // 
            // SymbolPointLocLabel
            // 
            this.SymbolPointLocLabel.Location = new System.Drawing.Point(223, 100);
            this.SymbolPointLocLabel.Name = "SymbolPointLocLabel";
            this.SymbolPointLocLabel.Size = new System.Drawing.Size(144, 22);
            this.SymbolPointLocLabel.TabIndex = 24;
            this.SymbolPointLocLabel.Text = "Symbol point location:";
            this.SymbolPointLocLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // SymbolPointLocatContrl
            //
            this.SymbolPointLocatContrl.AbbreviatedNames = false;
            this.SymbolPointLocatContrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SymbolPointLocatContrl.FormattingEnabled = true;
            this.SymbolPointLocatContrl.Location = new System.Drawing.Point(373, 100);
            this.SymbolPointLocatContrl.Name = "SymbolPointLocatContrl";
            this.SymbolPointLocatContrl.Size = new System.Drawing.Size(124, 22);
            this.SymbolPointLocatContrl.TabIndex = 23;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 22);
            this.label1.TabIndex = 1;
            this.label1.Text = "Points/symbol:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pointsPerSymbolControl1
            // 
            this.pointsPerSymbolControl1.AbbreviatedNames = false;
            this.pointsPerSymbolControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.pointsPerSymbolControl1.ItemHeight = 14;
            this.pointsPerSymbolControl1.Location = new System.Drawing.Point(122, 60);
            this.pointsPerSymbolControl1.Name = "pointsPerSymbolControl1";
            this.pointsPerSymbolControl1.Size = new System.Drawing.Size(72, 22);
            this.pointsPerSymbolControl1.TabIndex = 2;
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
            this.scaleControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scaleControl1.Location = new System.Drawing.Point(0, 0);
            this.scaleControl1.Name = "scaleControl1";
            this.scaleControl1.Size = new System.Drawing.Size(608, 141);
            this.scaleControl1.TabIndex = 0;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.Controls.Add(this.gpDemodDispCtrl);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 3;
            this.tabPageDisplay.Text = "Prefs";
            // 
            // gpDemodDispCtrl
            // 
            this.gpDemodDispCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gpDemodDispCtrl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gpDemodDispCtrl.Location = new System.Drawing.Point(0, 0);
            this.gpDemodDispCtrl.Name = "gpDemodDispCtrl";
            this.gpDemodDispCtrl.Size = new System.Drawing.Size(608, 141);
            this.gpDemodDispCtrl.TabIndex = 0;
            // 
            // SignalVsTimeControlPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SignalVsTimeControlPanel";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlErrorVsTimeAnalysisSettings.ResumeLayout(false);
            this.tabPageModulation.ResumeLayout(false);
            this.tabPageFreqAndBW.ResumeLayout(false);
            this.tabPageAdvancedParams.ResumeLayout(false);
            this.tabPageFind.ResumeLayout(false);
            this.tabPageAnalysisTime.ResumeLayout(false);
            this.tabPageTraces.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Created and placed on the Trace page in InitializeComponent, where it starts disabled.
        /// </summary>
        private RSA.HI.ParameterCheckBox CheckBoxRemoveQOffset;

        /// <summary>
        /// Owns the notification helper so that Dispose releases it together with the designer
        /// components.
        /// </summary>
        private DisposableContainer m_disposables = new DisposableContainer();
        /// <summary>
        /// Builds the layout without binding any parameters or subscribing to notifications.
        /// </summary>
        public SignalVsTimeControlPanel()
        {
            InitializeComponent();
        }

        ISignalVsTimeParameters signalVsTimeParams;
        /// <summary>
        /// Read again by ModulationTypeChanged to test the current modulation type.
        /// </summary>
        IGPDigitalDemodParameters analysisParams;
        IsdbNotifyHelper notifyHelper;
        private Label SymbolPointLocLabel;
        private GPSymbolPointLocatControl SymbolPointLocatContrl;

        public SignalVsTimeControlPanel(
            ISignalVsTimeMeasurementInformation measInfo,
            IGPDigitalDemodParameters analysisParams,
            ISignalVsTimeParameters signalVsTimeParams,
            Lancer.ILancerAnalysisParameters systemParameters)
            : base(analysisParams)
        {

            // Must run first so the child controls exist before parameters are set into them.
            InitializeComponent();

            // The helper is registered for disposal as soon as it is created.
            m_disposables.Add(notifyHelper = new IsdbNotifyHelper());

            // set the label
            labelControlPanelName.Text = measInfo.Name + " Settings";

            // save parameters we'll need later
            this.signalVsTimeParams = signalVsTimeParams;
            this.analysisParams = analysisParams;

            // set parameters (cells) into controls
            modulationControl1.SetParameters(analysisParams, systemParameters);
            // The modulation control also receives the system parameters, while the frequency,
            // advanced and find pages use only the analysis parameters.
            freqAndFiltersControl1.SetParameters(analysisParams);
            advancedParamsControl1.SetParameters(analysisParams);
            findControl1.SetParameters(analysisParams);
            // The analysis time page takes the time units plus the requested and actual analysis
            // length cells.
            analysisTimeControl1.SetParameters(systemParameters,
                analysisParams.TimeUnits,
                analysisParams.AnalysisLengthRequested,
                analysisParams.AnalysisLengthActual);

            // The display page binds to the signal-versus-time graph cells, and its symbol readout
            // binds to the analysis parameter.
            gpDemodDispCtrl.GraphParameters = signalVsTimeParams.Graph;
            gpDemodDispCtrl.symbolReadoutControl.Parameter = analysisParams.SymbolReadout;

            // The horizontal scale uses the analysis time offset and scale, while the vertical
            // scale uses the signal-versus-time cells.
            this.scaleControl1.SetHorizParameters(
                analysisParams.TimeOffset,
                analysisParams.TimeScale,
                analysisParams.ResetTimeScale,
                true);

            scaleControl1.SetVerticalParamters(
                signalVsTimeParams.VerticalOffset,
                signalVsTimeParams.VerticalScale,
                signalVsTimeParams.VerticalAutoScale);

            // Trace page bindings for points per symbol, Q offset removal and symbol point
            // location.
            this.pointsPerSymbolControl1.Parameter = analysisParams.PointsPerSymbol;
            this.CheckBoxRemoveQOffset.Parameter = analysisParams.RemoveQOffset;
            this.SymbolPointLocatContrl.Parameter = analysisParams.SymbolPositionLocation;

            // ModulationTypeChanged is attached to the ModulationType cell, and Initialize is
            // called only after all handlers have been added.
            notifyHelper.Add(analysisParams.ModulationType,
                new EventHandler(ModulationTypeChanged),
                true);

            notifyHelper.Initialize();
        }

        /// <summary>
        /// Releases the designer components and the notification helper before base disposal.
        /// </summary>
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

        private void ModulationTypeChanged(object sender, EventArgs e)
        {
            // The Q offset box is shown only for modulation types the parameters report as offset
            // QPSK.
            CheckBoxRemoveQOffset.Visible = analysisParams.IsOffsetQPSK(analysisParams.ModulationType.Value);
            // The symbol point location list and its label are shown or hidden together, using the
            // same test.
            SymbolPointLocatContrl.Visible = analysisParams.IsSymbolPositionLocationIssued(analysisParams.ModulationType.Value);
            SymbolPointLocLabel.Visible = analysisParams.IsSymbolPositionLocationIssued(analysisParams.ModulationType.Value);
        }
    }
}
