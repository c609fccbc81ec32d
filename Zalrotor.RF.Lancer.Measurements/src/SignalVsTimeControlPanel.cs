/*
 * Builds a tabbed settings panel with Freq & BW, Trace, Scale and Prefs tabs, each hosting one
 * child control. The public constructor first runs the designer layout through the protected
 * constructor. It then binds each child to its parameters. Display options, vertical scale and
 * trace settings come from the signal-vs-time set. The horizontal time axis and
 * frequency/bandwidth come from the analysis set. Defaultable hands the signal-vs-time set to the
 * base panel. ShowTraceTab lets callers jump directly to the trace tab.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SignalVsTimeControlPanel : ControlPanel, IControlPanelWithTracesTab
    {
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        private ISignalVsTimeParameters signalVsTimeParams;
        private TabPage tabPageTraces;
        private TabControl tabControlSignalVsTimeAnalysisSettings;
        private TraceParametersControl traceParametersControl1;
        private TabPage tabPageScale;
        private ScaleControl scaleControl1;
        private TabPage tabPageDisplay;
        private TabPage tabPageFreqBW;
        private DecimatableDisplayUserControl displayUserControl1;
        private FrequencyAndBWControl frequencyAndBWControl1;
        private System.ComponentModel.Container components;

        /// <summary>
        /// The default constructor that is compatible with the WindowsForms designer.
        /// </summary>
        protected SignalVsTimeControlPanel()
            : base()
        {
            // This call is required by the Windows.NET Form Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Both parameter objects are dereferenced immediately, so passing null for either throws
        /// NullReferenceException; panelName replaces the designer's default label text.
        /// </summary>
        public SignalVsTimeControlPanel(ISignalVsTimeParameters signalVsTimeParams, ILancerAnalysisParameters systemParameters, string panelName)
            : this()
        {
            this.signalVsTimeParams = signalVsTimeParams;

            // setup our display user control
            displayUserControl1.GraphParameters = signalVsTimeParams.Graph;
            displayUserControl1.MaxTraceParameter = signalVsTimeParams.MaximumTracePoints;
            displayUserControl1.DecimationFactorParameter = signalVsTimeParams.DecimationFactor;
            
            // setup our scale user control with time specific parameters
            scaleControl1.SetHorizParameters(systemParameters.TimeAxisOffset, systemParameters.TimeAxisScale, systemParameters.ResetTimeScale, true);

            // setup our vertical scale with our amplitude measurement
            scaleControl1.SetVerticalParamters(signalVsTimeParams.VerticalOffset, signalVsTimeParams.VerticalScale, signalVsTimeParams.VerticalAutoScale);

            // setup our detection
            traceParametersControl1.SetTraceParameters(signalVsTimeParams.TraceParams, signalVsTimeParams.TraceParams.MultiTraceProcessing, signalVsTimeParams.TraceParams.Detection);

            // Same analysis set that supplies the time axis, so the Freq & BW tab edits that set's
            // measurement frequency and bandwidth.
            frequencyAndBWControl1.AnalysisParameters = systemParameters;

            // set our panel name
            labelControlPanelName.Text = panelName;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }
                m_notifyHelper.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Null when the panel was built through the protected designer constructor, because only
        /// the public constructor assigns this field.
        /// </summary>
        protected override IDefaultable Defaultable { get { return this.signalVsTimeParams; } }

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
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Size = new System.Drawing.Size(88, 48);
            this.labelControlPanelName.Text = "Freq vs Time Settings";
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.Controls.Add(this.traceParametersControl1);
            this.tabPageTraces.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = "tabPageTraces";
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 1;
            this.tabPageTraces.Text = "Trace";
            // 
            // traceParametersControl1
            // 
            this.traceParametersControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.traceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            this.tabControlSignalVsTimeAnalysisSettings.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            this.scaleControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(624, 144);
            this.displayUserControl1.TabIndex = 1;
            // 
            // SignalVsTimeControlPanel
            // 
            this.Name = "SignalVsTimeControlPanel";
            this.PanelName = "Freq vs Time Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabPageTraces.ResumeLayout(false);
            this.tabControlSignalVsTimeAnalysisSettings.ResumeLayout(false);
            this.tabPageFreqBW.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

		#region IControlPanelWithTracesTab Members

		/// <summary>
		/// Selects the tab by reference, so this works whatever the tab order. Otherwise the Freq
		/// &amp; BW tab, added first with SelectedIndex 0, is the one shown.
		/// </summary>
		public void ShowTraceTab()
		{
			this.tabControlSignalVsTimeAnalysisSettings.SelectedTab = this.tabPageTraces;
		}

		#endregion
	}
}
