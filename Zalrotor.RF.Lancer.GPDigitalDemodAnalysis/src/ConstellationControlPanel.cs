/*
 * Builds the tabbed settings panel for the constellation view and ties its controls to shared
 * parameter objects. The parameterized constructor creates the controls, hands each tab's control
 * its parameters, and then registers two change handlers with an IsdbNotifyHelper. One handler
 * runs when the modulation type changes and sets which Trace-tab controls are visible. The other
 * runs when the constellation drawing mode changes and enables or disables the points-per-symbol
 * controls. Initialize runs both handlers once at construction, and Dispose releases the helper so
 * neither handler fires after the panel is gone.
 */
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Zalrotor.RF.RSA.HI;
    using RSA.Shared;
    using PluginShared = Zalrotor.RF.Lancer.PluginsShared;

    /// <summary>
    /// Settings panel for the constellation view. Each tab control is bound to shared parameter
    /// objects, so edits made here reach the analysis parameters directly.
    /// </summary>
    public class ConstellationControlPanel : GPDemodControlPanel
    {
        /// <summary>
        /// Owns the notify helper created in the parameterized constructor and is disposed only on
        /// the disposing path of Dispose.
        /// </summary>
        private DisposableContainer m_disposables = new DisposableContainer();

        /// <summary>
        /// Set only by the parameterized constructor and read by ConstellationDrawing_ValueChanged;
        /// it stays null under the designer constructor, which registers no handler that would read
        /// it.
        /// </summary>
        private IConstellationParameters constellationParams;
        /// <summary>
        /// Read by ModulationTypeChanged on every modulation change, so it must refer to the same
        /// object whose ModulationType the helper watches.
        /// </summary>
        private IGPDigitalDemodParameters analysisParams;
        private TabControl tabControlConstellationAnalysisSettings;
        private TabPage tabPageTrace;
        private Label labelPointsPerSymbol;
        private GPPointsPerSymbolControl pointsPerSymbolControl1;
        private IsdbNotifyHelper notifyHelper;
        private TabPage tabPageDisplay;
        private GPDemodDisplayControl gpDemodDispCtrl;
        private TabPage tabPageModulation;
        private ModulationControl modulationControl1;
        private TabPage tabPageAdvancedParams;
        private AdvancedParamsControl advancedParamsControl1;
        private TabPage tabPageAnalysisTime;
        private AnalysisTimeControl analysisTimeControl1;
        private TabPage tabPageFind;
        private FindControl findControl1;
        private TabPage tabPageFreqAndBW;
        private FreqAndFiltersControl freqAndFiltersControl1;
        private Label label2;
        private ConstellationTraceDrawingControl constellationTraceDrawingControl1;
        private Label lblPhaseMultiplier;
        private GPConstellationPhaseMultiplierControl gpConstellationPhaseMultiplierControl1;
        private ParameterCheckBox CheckBoxRemoveQOffset;
        private Label SymbolPointLocLabel;
        private GPSymbolPointLocatControl SymbolPointLocatContrl;
        /// <summary>
        /// Nothing in InitializeComponent assigns this, so the null check in Dispose skips it.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// Designer-only constructor: no parameters are bound and no change handlers are
        /// registered.
        /// </summary>
        public ConstellationControlPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters: the controls must exist, then the parameter fields must be set and the
        /// tabs bound, and only then are the handlers registered and initialized.
        /// </summary>
        public ConstellationControlPanel(IGPDigitalDemodParameters analysisParams,
                                         IConstellationParameters constellationParams,
                                         ILancerAnalysisParameters systemParameters)
            : base(analysisParams)
        {
            // Every sub-control is created here, so each SetParameters call and Parameter
            // assignment below would hit a null field if this ran later.
            InitializeComponent();

            // The helper is added to m_disposables so Dispose releases its subscriptions along
            // with the panel.
            m_disposables.Add(notifyHelper = new IsdbNotifyHelper());

            // The fields are read later by the change handlers, so they must be set before
            // notifyHelper.Initialize runs.
            this.analysisParams = analysisParams;
            this.constellationParams = constellationParams;

            // Initialize the tabs
            modulationControl1.SetParameters(analysisParams,systemParameters);
            freqAndFiltersControl1.SetParameters(analysisParams);
            advancedParamsControl1.SetParameters(analysisParams);
            findControl1.SetParameters(analysisParams);
            // Unlike the other tabs, this control receives the system parameters and three
            // individual values from analysisParams, not the whole analysisParams object.
            analysisTimeControl1.SetParameters(systemParameters,
                                               analysisParams.TimeUnits,
                                               analysisParams.AnalysisLengthRequested,
                                               analysisParams.AnalysisLengthActual);


            // Trace controls
            this.constellationTraceDrawingControl1.Parameter = constellationParams.TraceSettings.ConstellationTrace.ConstellationDrawing;
            this.pointsPerSymbolControl1.Parameter = analysisParams.PointsPerSymbol;

            // Constellation Phase Multiplier
            this.gpConstellationPhaseMultiplierControl1.Parameter = constellationParams.ConstellationPhaseMultiplier;

            // Q and Data Offset check box
            this.CheckBoxRemoveQOffset.Parameter = analysisParams.RemoveQOffset;

            // OQPSK Position
            SymbolPointLocatContrl.Parameter = analysisParams.SymbolPositionLocation;

            // Display controls
            this.gpDemodDispCtrl.GraphParameters = constellationParams.Graph;
            // The symbol readout selector sits inside the display control but is bound directly to
            // analysisParams, not to the graph parameters above.
            this.gpDemodDispCtrl.symbolReadoutControl.Parameter = analysisParams.SymbolReadout;

            // Handle ConstellationDrawingValueChanged;
            notifyHelper.Add(constellationParams.TraceSettings.ConstellationTrace.ConstellationDrawing,
                new EventHandler(ConstellationDrawing_ValueChanged), true);
            // The true flag, as with ConstellationDrawing above, pairs with Initialize below, so
            // the handlers can set the initial visibility and enabled state.
            notifyHelper.Add(analysisParams.ModulationType, new EventHandler(ModulationTypeChanged), true);
            // Called after every handler is added, so control state reflects the current parameter
            // values before the panel is shown.
            notifyHelper.Initialize();
        }

        #region Dispose and initializing code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, managed objects such as the helper are left alone and only
            // the base class runs.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Releases the notify helper so the handlers stop receiving parameter events once
                // the panel is gone.
                m_disposables.Dispose();
            }
            // Called last, so this class releases its own resources before the base panel tears
            // down its controls.
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlConstellationAnalysisSettings = new System.Windows.Forms.TabControl();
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
            this.tabPageTrace = new System.Windows.Forms.TabPage();
            this.CheckBoxRemoveQOffset = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.lblPhaseMultiplier = new System.Windows.Forms.Label();
            this.gpConstellationPhaseMultiplierControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPConstellationPhaseMultiplierControl();
            this.SymbolPointLocLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SymbolPointLocatContrl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPSymbolPointLocatControl();
            this.constellationTraceDrawingControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.ConstellationTraceDrawingControl();
            this.pointsPerSymbolControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPPointsPerSymbolControl();
            this.labelPointsPerSymbol = new System.Windows.Forms.Label();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.gpDemodDispCtrl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPDemodDisplayControl();
            this.panelControlArea.SuspendLayout();
            this.tabControlConstellationAnalysisSettings.SuspendLayout();
            this.tabPageModulation.SuspendLayout();
            this.tabPageFreqAndBW.SuspendLayout();
            this.tabPageAdvancedParams.SuspendLayout();
            this.tabPageFind.SuspendLayout();
            this.tabPageAnalysisTime.SuspendLayout();
            this.tabPageTrace.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlConstellationAnalysisSettings);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "Constellation Settings";
            // 
            // tabControlConstellationAnalysisSettings
            // 
            this.tabControlConstellationAnalysisSettings.Controls.Add(this.tabPageModulation);
            this.tabControlConstellationAnalysisSettings.Controls.Add(this.tabPageFreqAndBW);
            this.tabControlConstellationAnalysisSettings.Controls.Add(this.tabPageAdvancedParams);
            this.tabControlConstellationAnalysisSettings.Controls.Add(this.tabPageFind);
            this.tabControlConstellationAnalysisSettings.Controls.Add(this.tabPageAnalysisTime);
            this.tabControlConstellationAnalysisSettings.Controls.Add(this.tabPageTrace);
            this.tabControlConstellationAnalysisSettings.Controls.Add(this.tabPageDisplay);
            this.tabControlConstellationAnalysisSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlConstellationAnalysisSettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlConstellationAnalysisSettings.Name = "tabControlConstellationAnalysisSettings";
            this.tabControlConstellationAnalysisSettings.SelectedIndex = 0;
            this.tabControlConstellationAnalysisSettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlConstellationAnalysisSettings.TabIndex = 8;
            // 
            // tabPageModulation
            // 
            this.tabPageModulation.Controls.Add(this.modulationControl1);
            this.tabPageModulation.Location = new System.Drawing.Point(4, 23);
            this.tabPageModulation.Name = "tabPageModulation";
            this.tabPageModulation.Size = new System.Drawing.Size(608, 141);
            this.tabPageModulation.TabIndex = 3;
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
            this.tabPageFreqAndBW.TabIndex = 7;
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
            this.tabPageAdvancedParams.TabIndex = 4;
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
            this.tabPageFind.TabIndex = 6;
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
            this.tabPageAnalysisTime.TabIndex = 5;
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
            // tabPageTrace
            // 
            this.tabPageTrace.Controls.Add(this.CheckBoxRemoveQOffset);
            this.tabPageTrace.Controls.Add(this.lblPhaseMultiplier);
            this.tabPageTrace.Controls.Add(this.gpConstellationPhaseMultiplierControl1);
            this.tabPageTrace.Controls.Add(this.SymbolPointLocLabel);
            this.tabPageTrace.Controls.Add(this.label2);
            this.tabPageTrace.Controls.Add(this.SymbolPointLocatContrl);
            this.tabPageTrace.Controls.Add(this.constellationTraceDrawingControl1);
            this.tabPageTrace.Controls.Add(this.pointsPerSymbolControl1);
            this.tabPageTrace.Controls.Add(this.labelPointsPerSymbol);
            this.tabPageTrace.Location = new System.Drawing.Point(4, 23);
            this.tabPageTrace.Name = "tabPageTrace";
            this.tabPageTrace.Size = new System.Drawing.Size(608, 141);
            this.tabPageTrace.TabIndex = 1;
            this.tabPageTrace.Text = "Trace";
            // 
            // CheckBoxRemoveQOffset
            // 
            this.CheckBoxRemoveQOffset.Location = new System.Drawing.Point(243, 60);
            this.CheckBoxRemoveQOffset.Name = "CheckBoxRemoveQOffset";
            this.CheckBoxRemoveQOffset.Size = new System.Drawing.Size(349, 24);
            this.CheckBoxRemoveQOffset.TabIndex = 2;
            this.CheckBoxRemoveQOffset.Text = "Remove Q offset (Constellation, Demod I&&Q, Eye Diagram)";
            // 
            // lblPhaseMultiplier
            // 
            this.lblPhaseMultiplier.Location = new System.Drawing.Point(287, 60);
            this.lblPhaseMultiplier.Name = "lblPhaseMultiplier";
            this.lblPhaseMultiplier.Size = new System.Drawing.Size(100, 22);
            this.lblPhaseMultiplier.TabIndex = 7;
            this.lblPhaseMultiplier.Text = "Phase multiplier:";
            this.lblPhaseMultiplier.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // gpConstellationPhaseMultiplierControl1
            // 
            this.gpConstellationPhaseMultiplierControl1.AbbreviatedNames = false;
            this.gpConstellationPhaseMultiplierControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.gpConstellationPhaseMultiplierControl1.FormattingEnabled = true;
            this.gpConstellationPhaseMultiplierControl1.Location = new System.Drawing.Point(393, 60);
            this.gpConstellationPhaseMultiplierControl1.Name = "gpConstellationPhaseMultiplierControl1";
            this.gpConstellationPhaseMultiplierControl1.Size = new System.Drawing.Size(72, 22);
            this.gpConstellationPhaseMultiplierControl1.TabIndex = 2;
            // 
            // SymbolPointLocLabel
            // 
            this.SymbolPointLocLabel.Location = new System.Drawing.Point(223, 100);
            this.SymbolPointLocLabel.Name = "SymbolPointLocLabel";
            this.SymbolPointLocLabel.Size = new System.Drawing.Size(144, 22);
            this.SymbolPointLocLabel.TabIndex = 5;
            this.SymbolPointLocLabel.Text = "Symbol point location:";
            this.SymbolPointLocLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(52, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 22);
            this.label2.TabIndex = 5;
            this.label2.Text = "Content:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // SymbolPointLocatContrl
            // 
            this.SymbolPointLocatContrl.AbbreviatedNames = false;
            this.SymbolPointLocatContrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SymbolPointLocatContrl.FormattingEnabled = true;
            this.SymbolPointLocatContrl.Location = new System.Drawing.Point(373, 100);
            this.SymbolPointLocatContrl.Name = "SymbolPointLocatContrl";
            this.SymbolPointLocatContrl.Size = new System.Drawing.Size(124, 22);
            this.SymbolPointLocatContrl.TabIndex = 3;
            // 
            // constellationTraceDrawingControl1
            // 
            this.constellationTraceDrawingControl1.AbbreviatedNames = false;
            this.constellationTraceDrawingControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.constellationTraceDrawingControl1.FormattingEnabled = true;
            this.constellationTraceDrawingControl1.Location = new System.Drawing.Point(122, 16);
            this.constellationTraceDrawingControl1.Name = "constellationTraceDrawingControl1";
            this.constellationTraceDrawingControl1.Size = new System.Drawing.Size(72, 22);
            this.constellationTraceDrawingControl1.TabIndex = 0;
            // 
            // pointsPerSymbolControl1
            // 
            this.pointsPerSymbolControl1.AbbreviatedNames = false;
            this.pointsPerSymbolControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.pointsPerSymbolControl1.Location = new System.Drawing.Point(122, 60);
            this.pointsPerSymbolControl1.Name = "pointsPerSymbolControl1";
            this.pointsPerSymbolControl1.Size = new System.Drawing.Size(72, 22);
            this.pointsPerSymbolControl1.TabIndex = 1;
            // 
            // labelPointsPerSymbol
            // 
            this.labelPointsPerSymbol.Location = new System.Drawing.Point(16, 60);
            this.labelPointsPerSymbol.Name = "labelPointsPerSymbol";
            this.labelPointsPerSymbol.Size = new System.Drawing.Size(100, 22);
            this.labelPointsPerSymbol.TabIndex = 0;
            this.labelPointsPerSymbol.Text = "Points/symbol:";
            this.labelPointsPerSymbol.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.Controls.Add(this.gpDemodDispCtrl);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 2;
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
            // ConstellationControlPanel
            // 
            this.Name = "ConstellationControlPanel";
            this.PanelName = "Constellation Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlConstellationAnalysisSettings.ResumeLayout(false);
            this.tabPageModulation.ResumeLayout(false);
            this.tabPageFreqAndBW.ResumeLayout(false);
            this.tabPageAdvancedParams.ResumeLayout(false);
            this.tabPageFind.ResumeLayout(false);
            this.tabPageAnalysisTime.ResumeLayout(false);
            this.tabPageTrace.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        #endregion

        /// <summary>
        /// Runs once from notifyHelper.Initialize and again on every ModulationType change, so it
        /// must derive the full visibility state from the current value alone.
        /// </summary>
        private void ModulationTypeChanged(object sender, EventArgs e)
        {
            // The phase multiplier applies only to VSB; for every other modulation the combo box
            // and its label are hidden together.
            bool inPhaseMultiplier = analysisParams.ModulationType.Value == GPModulationType.CPM;
            // The combo box and its label are visible only when ModulationType.Value equals
            // GPModulationType.CPM. For example, switching from CPM to any other type hides both.
            gpConstellationPhaseMultiplierControl1.Visible = inPhaseMultiplier;
            lblPhaseMultiplier.Visible = inPhaseMultiplier;
            
            // Q offset removal is shown only for modulations the parameters report as offset QPSK.
            CheckBoxRemoveQOffset.Visible = analysisParams.IsOffsetQPSK(analysisParams.ModulationType.Value);
            // The control and its label are checked separately with the same call, so they are
            // always shown or hidden together.
            SymbolPointLocatContrl.Visible = analysisParams.IsSymbolPositionLocationIssued(analysisParams.ModulationType.Value);
            // Repeats the same IsSymbolPositionLocationIssued call, so the label follows the combo
            // box for every modulation value.
            SymbolPointLocLabel.Visible = analysisParams.IsSymbolPositionLocationIssued(analysisParams.ModulationType.Value);
        }

        /// <summary>
        /// Runs once at Initialize and on each drawing-mode change, so the enabled state always
        /// matches the current ConstellationDrawing value.
        /// </summary>
        private void ConstellationDrawing_ValueChanged(object sender, EventArgs e)
        {
            // Points per symbol applies only to Traditional drawing; in any other mode it is
            // disabled but stays visible.
            if (constellationParams.TraceSettings.ConstellationTrace.ConstellationDrawing.Value == ConstellationTraceDrawing.Points)
            {
                // These controls are enabled only when the drawing value equals
                // ConstellationTraceDrawing.Points. Any other mode takes the else branch.
                pointsPerSymbolControl1.Enabled = true;
                labelPointsPerSymbol.Enabled = true;
             }
            else
            {
                // Both branches set the control and its label to the same value, so the two never
                // differ in enabled state.
                pointsPerSymbolControl1.Enabled = false;
                labelPointsPerSymbol.Enabled = false;
            }
        }
    }
}
