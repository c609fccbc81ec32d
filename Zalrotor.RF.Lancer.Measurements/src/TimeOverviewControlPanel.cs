/*
 * Settings panel for a time overview measurement, with Scale, Trace and Prefs tabs. The
 * parameterless constructor only lays out the tabs; the other one also binds the scale control to
 * horizontal and vertical scale parameters, using the power units from the system parameters. It
 * binds the trace control to the power trace's processing and detection, and the display control
 * to graph, maximum trace points and decimation factor. The same parameter set is what Defaultable
 * returns, and ShowTraceTab lets callers jump to the Trace tab.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer;
using System.ComponentModel.Design;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements {
    /// <summary>
    /// Control Panel for TimeOverview
    /// </summary>
    public class TimeOverviewControlPanel : ControlPanel, IControlPanelWithTracesTab {
        
        #region Public Members
        #region Construction and Finalization

        public TimeOverviewControlPanel()
            : base() {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Both arguments are read directly; systemParameters is used only for its PowerUnits.
        /// </summary>
        public TimeOverviewControlPanel(ITimeOverviewParameters timeOverviewParameters, ILancerAnalysisParameters systemParameters) 
            : base() {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Defaultable returns this field; this constructor does not set the separate
            // parameters field behind Parameters.
            this.timeOverviewParameters = timeOverviewParameters;

            this.scaleControl1.HorizontalResetScaleParameter = timeOverviewParameters.ResetTimeScale;
            this.scaleControl1.SetHorizParameters(timeOverviewParameters.HorizontalStart, timeOverviewParameters.HorizontalScale, timeOverviewParameters.ResetTimeScale);
            this.scaleControl1.VerticalResetScaleParameter = timeOverviewParameters.VerticalResetScale;
            this.scaleControl1.SetPowerVerticalScaling(timeOverviewParameters.TopOfGraph, timeOverviewParameters.BottomOfGraph, timeOverviewParameters.VerticalScale, timeOverviewParameters.VerticalAutoScale, systemParameters.PowerUnits); 

            // Only the power trace is bound; its processing and detection settings are passed
            // along with it.
            this.traceParametersControl1.SetTraceParameters(timeOverviewParameters.Traces.PowerTrace, timeOverviewParameters.Traces.PowerTrace.MultiTraceProcessing, timeOverviewParameters.Traces.PowerTrace.Detection);
            this.displayUserControl1.GraphParameters = timeOverviewParameters.Graph;
            this.displayUserControl1.MaxTraceParameter = timeOverviewParameters.MaximumTracePoints;
            this.displayUserControl1.DecimationFactorParameter = timeOverviewParameters.DecimationFactor;

        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Releases the notify helper together with the designer components.
            if (disposing) {
                helper.Dispose();


                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Null when the panel was built with the parameterless constructor.
        /// </summary>
        protected override IDefaultable Defaultable {
            get {
                return timeOverviewParameters;
            }
        }
        #endregion

        #region Private Members
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        
        /// <summary>
        /// Private data contained in class.
        /// </summary>
        private System.Windows.Forms.TabPage tabPageScale;
        private System.Windows.Forms.TabControl tabControl1;
        private PowerVerticalScaleControl scaleControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private DecimatableDisplayUserControl displayUserControl1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Interface to parameters
        /// </summary>
        private ITimeOverviewParameters parameters;

        private ITimeOverviewParameters timeOverviewParameters;
        private System.Windows.Forms.TabPage tabPageTrace;
        private TraceParametersControl traceParametersControl1;
        #endregion

        #region Internal/Private Members
        /// <summary>
        /// Switches the tab control to the Trace page.
        /// </summary>
        public void ShowTraceTab() {
            this.tabControl1.SelectedTab = this.tabPageTrace;
        }
        #endregion
        private void InitializeComponent() {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.scaleControl1 = new Zalrotor.RF.Lancer.PluginsShared.PowerVerticalScaleControl();
            this.tabPageTrace = new System.Windows.Forms.TabPage();
            this.traceParametersControl1 = new Zalrotor.RF.Lancer.PluginsShared.TraceParametersControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.displayUserControl1 = new Zalrotor.RF.Lancer.Measurements.DecimatableDisplayUserControl();
            this.panelControlArea.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPageTrace.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ControlPanelArea
            // 
            this.panelControlArea.Controls.Add(this.tabControl1);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "Time Overview Settings";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageScale);
            this.tabControl1.Controls.Add(this.tabPageTrace);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.TabIndex = 8;
            // 
            // tabPageScale
            // 
            this.tabPageScale.Controls.Add(this.scaleControl1);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 6;
            this.tabPageScale.Text = "Scale";
            this.tabPageScale.UseVisualStyleBackColor = true;
            // 
            // scaleControl1
            // 
            this.scaleControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.scaleControl1.BackColor = System.Drawing.SystemColors.Control;
            this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scaleControl1.Location = new System.Drawing.Point(0, -2);
            this.scaleControl1.Name = "scaleControl1";
            this.scaleControl1.Size = new System.Drawing.Size(608, 143);
            this.scaleControl1.TabIndex = 1;
            // 
            // tabPageTrace
            // 
            this.tabPageTrace.Controls.Add(this.traceParametersControl1);
            this.tabPageTrace.Location = new System.Drawing.Point(4, 22);
            this.tabPageTrace.Name = "tabPageTrace";
            this.tabPageTrace.Size = new System.Drawing.Size(608, 142);
            this.tabPageTrace.TabIndex = 8;
            this.tabPageTrace.Text = "Trace";
            this.tabPageTrace.UseVisualStyleBackColor = true;
            // 
            // traceParametersControl1
            // 
            this.traceParametersControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.traceParametersControl1.BackColor = System.Drawing.SystemColors.Control;
            this.traceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.traceParametersControl1.Location = new System.Drawing.Point(-4, -2);
            this.traceParametersControl1.Name = "traceParametersControl1";
            this.traceParametersControl1.Size = new System.Drawing.Size(616, 144);
            this.traceParametersControl1.TabIndex = 1;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.displayUserControl1);
            this.tabPage1.Location = new System.Drawing.Point(4, 23);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(608, 141);
            this.tabPage1.TabIndex = 7;
            this.tabPage1.Text = "Prefs";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // displayUserControl1
            // 
            this.displayUserControl1.BackColor = System.Drawing.SystemColors.Control;
            this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(624, 144);
            this.displayUserControl1.TabIndex = 0;
            // 
            // TimeOverviewControlPanel
            // 
            this.Name = "TimeOverviewControlPanel";
            this.PanelName = "Time Overview Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageTrace.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #region Properties


        /// <summary>
        /// Interface to parameters
        /// </summary>
        private ITimeOverviewParameters Parameters {
            get {
                return parameters;
            }
            set {
                parameters = value;
            }
        }
        #endregion

    }
}
