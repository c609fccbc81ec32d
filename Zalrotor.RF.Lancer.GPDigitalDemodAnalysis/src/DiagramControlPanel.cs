/*
 * Builds a tabbed settings panel for the diagram measurements and attaches each child control to a
 * parameter object. InitializeComponent places eight tab pages inside the base class's control
 * area. The parameterized constructor then binds each tab, either to the shared analysis
 * parameters or to the per-view diagram parameters. A notify helper watches the modulation type
 * and shows or hides the Q-offset check box and the symbol-location combo. Dispose releases the
 * designer components and the helper container, and only then the base class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Settings panel for the diagram measurements; binds each tab's controls to the shared
	/// analysis parameters and the per-view diagram parameters.
	/// </summary>
	public class DiagramControlPanel : GPDemodControlPanel
	{
        /// <summary>
        /// Owned by the panel and disposed in Dispose after the designer components, so anything
        /// added here lives exactly as long as the panel.
        /// </summary>
        private DisposableContainer m_disposables = new DisposableContainer();
		/// <summary>
		/// Required designer variable.
		/// </summary>
        private IContainer components;
        private TabPage tabPageModulation;
        private ModulationControl modulationControl1;
        private TabPage tabPageFreqAndBW;
        private FreqAndFiltersControl freqAndFiltersControl1;
        private TabPage tabPageAdvancedParams;
        private AdvancedParamsControl advancedParamsControl1;
        private TabPage tabPageFind;
        private FindControl findControl1;
        private TabPage tabPageAnalysisTime;
        private Zalrotor.RF.RSA.HI.AnalysisTimeControl analysisTimeControl1;
        private System.Windows.Forms.Label label1;
        private GPPointsPerSymbolControl pointsPerSymbolControl1;
        private TabPage tabPageScale;
        private DiagramScaleControl scaleControl1;
        private TabPage tabPageDisplay;
        private GPDemodDisplayControl gpDemodDispCtrl;
        private TabPage tabPageTraces;
        /// <summary>
        /// Docked to fill panelControlArea and holds all eight tab pages, shown in the order they
        /// are added in InitializeComponent.
        /// </summary>
        private TabControl tabControlErrorVsTimeAnalysisSettings;
        private IDiagramParameters diagramParams;
        /// <summary>
        /// ModulationTypeChanged reads this again, so it has to be assigned before the helper is
        /// initialized.
        /// </summary>
        private IGPDigitalDemodParameters analysisParams;
        /// <summary>
        /// Shown and hidden together with SymbolPointLocatContrl by ModulationTypeChanged.
        /// </summary>
        private System.Windows.Forms.Label SymbolPointLocLabel;
        private GPSymbolPointLocatControl SymbolPointLocatContrl;
        /// <summary>
        /// InitializeComponent creates it disabled, and its visibility follows the modulation type.
        /// </summary>
        private ParameterCheckBox CheckBoxRemoveQOffset;
        private IsdbNotifyHelper m_notifyHelper;

		/// <summary>
		/// Every tab page is 608x141 at (4,23), and the docked child controls fill it. Layout is
		/// suspended while controls are added and resumed with false, so no layout pass is forced
		/// at the end.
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
            this.scaleControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.DiagramScaleControl();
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
            this.CheckBoxRemoveQOffset.TabIndex = 20;
            this.CheckBoxRemoveQOffset.Text = "Remove Q offset (Constellation, Demod I&&Q, Eye Diagram)";
            // 
            // SymbolPointLocLabel
            // 
            this.SymbolPointLocLabel.Location = new System.Drawing.Point(223, 100);
            this.SymbolPointLocLabel.Name = "SymbolPointLocLabel";
            this.SymbolPointLocLabel.Size = new System.Drawing.Size(144, 22);
            this.SymbolPointLocLabel.TabIndex = 3;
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
            this.SymbolPointLocatContrl.TabIndex = 4;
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
            // DiagramControlPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DiagramControlPanel";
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
		/// Parameterless constructor for the designer; no parameters get bound here.
		/// </summary>
		public DiagramControlPanel()
		{
			InitializeComponent();
		}

        /// <summary>
        /// All parameter objects must be non-null: measInfo.Name and each parameter object are used
        /// at once.
        /// </summary>
        public DiagramControlPanel(IDiagramMeasurementInformation measInfo, IGPDigitalDemodParameters analysisParams, 
                                   IDiagramParameters diagramParams, ILancerAnalysisParameters systemParameters)
            : base(analysisParams)
		{
			// This has to run first, because every control used below is created here, and calling
			// SetParameters earlier would dereference null fields.
			InitializeComponent();

            // The helper goes into m_disposables, so disposing the panel releases the
            // modulation-type subscription along with it.
            m_disposables.Add(m_notifyHelper = new IsdbNotifyHelper());
            // For example, a measurement named "Constellation" gives the title "Constellation
            // Settings".
            labelControlPanelName.Text = measInfo.Name + " Settings";

            this.diagramParams = diagramParams;
            this.analysisParams = analysisParams;

            // Only the modulation tab also receives systemParameters; the frequency, advanced and
            // find tabs take the analysis parameters alone.
            modulationControl1.SetParameters(analysisParams, systemParameters);
            freqAndFiltersControl1.SetParameters(analysisParams);
            advancedParamsControl1.SetParameters(analysisParams);
            findControl1.SetParameters(analysisParams);
            // The analysis-time control receives the requested and the actual length, so the two
            // can be shown side by side.
            analysisTimeControl1.SetParameters(systemParameters, analysisParams.TimeUnits,
                                               analysisParams.AnalysisLengthRequested, 
                                               analysisParams.AnalysisLengthActual);

            // Display preferences use the per-view graph parameters, while the symbol readout
            // comes from the analysis parameters.
            gpDemodDispCtrl.GraphParameters = diagramParams.Graph;
            gpDemodDispCtrl.symbolReadoutControl.Parameter = analysisParams.SymbolReadout;
            // Horizontal offset, scale and reset come from the analysis parameters, passed with a
            // final false. Vertical offset, scale and auto-scale on the next call come from the
            // diagram parameters.
            scaleControl1.SetHorizParameters(analysisParams.DiagramHorizontalOffset, 
                                             analysisParams.DiagramHorizontalScale,
                                             analysisParams.ResetDiagramHorizontalScale, false);
            scaleControl1.SetVerticalParamters(diagramParams.VerticalOffset, diagramParams.VerticalScale,
                                               diagramParams.VerticalAutoScale);
            pointsPerSymbolControl1.Parameter = analysisParams.PointsPerSymbol;

            // Q Offset Removal check box
            CheckBoxRemoveQOffset.Parameter = analysisParams.RemoveQOffset;

            //Symbol Point Location control box
            SymbolPointLocatContrl.Parameter = analysisParams.SymbolPositionLocation;

            // The passed-in true has ModulationTypeChanged run during setup as well, so the
            // Q-offset and symbol-location controls start with the right visibility and not just
            // after the first change.
            m_notifyHelper.Add(analysisParams.ModulationType, ModulationTypeChanged, true);

            // Initialize comes after every Add so that all registered handlers are hooked up
            // together.
            m_notifyHelper.Initialize();
        }

        /// <summary>
        /// The base class is disposed last, after the panel's own designer components and helper
        /// subscriptions.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed members are released only when disposing is true; when it is false, only the
            // base class runs.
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

        /// <summary>
        /// Runs through the notify helper. It casts the raw modulation-type value to
        /// GPModulationType and asks analysisParams which controls apply. The Q-offset check box is
        /// visible only when IsOffsetQPSK returns true for that type.
        /// </summary>
        private void ModulationTypeChanged(object sender, EventArgs e)
        {
            // now update element visibility conditions
            CheckBoxRemoveQOffset.Visible = analysisParams.IsOffsetQPSK((GPModulationType)analysisParams.ModulationType.Value);
            // The symbol point location combo and its label are shown or hidden together; they
            // must stay in step or a label would sit beside nothing.
            bool isLocation = analysisParams.IsSymbolPositionLocationIssued
                ((GPModulationType)analysisParams.ModulationType.Value);
            SymbolPointLocatContrl.Visible = isLocation;
            SymbolPointLocLabel.Visible = isLocation;
        }
	}
}
