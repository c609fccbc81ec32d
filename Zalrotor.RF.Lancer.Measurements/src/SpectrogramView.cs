/*
 * Hosts a spectrogram measurement: the full constructor pulls the parameters and results from the
 * measurement and hands them to the plot, its side strips and the axis, scale and bandwidth
 * controls. The Parameters setter builds the control panel and subscribes through parametersHelper
 * to trace-content and CISPR-mode changes. The Results setter subscribes through helper to
 * valid-time-range and redactor security-level changes, and both of those refresh the two time
 * labels. Order matters: InitializeComponent must run first, systemParameters must be set before
 * Parameters, and front-panel presses and holds move focus either to the inline controls or to the
 * control panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// View for the Spectrogram Measurement
    /// </summary>
    public class SpectrogramView : RSAView, ISupportFrontPanelSAButtons
    {
        #region UI Components

        private SpectrogramPlot plot;
        private LeftStackedTEC tecRBW;
        private SpectrogramPlotIndicators indicators;
        private UnstackedTEC tecVScale;
        private LeftStackedTEC tecVOffset;
        private SpectrogramRecordSeparators recordSeparators;
        private FrequencyHorizontalControl frequencyHorizontalControl1;
        private AutoScaleButton buttonAutoscale;
        private SpectrogramTraceReadoutControl spectrogramTraceReadoutControl;
        private Label labelTotalTime;
        private Button buttonClear;
        private Label labelBottomTime;
        private CheckedTouchEntryControl checkedTouchEntryControl1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private IsdbNotifyHelper parametersHelper = new IsdbNotifyHelper();
        private Redactor redactor = new Redactor();

        /// <summary>
        /// Initializes a new instance of the <see cref="SpectrogramView"/> class.
        /// </summary>
        public SpectrogramView()
            : base()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpectrogramView"/> class.
        /// </summary>
        /// <param name="system">The system.</param>
        /// <param name="measurement">The measurement.</param>
        /// <param name="viewId">The view id.</param>
        public SpectrogramView(IRSASystem system,
            IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Everything below reads from specMeas, so the measurement passed in is used as a
            // SpectrogramMeasurement.
            SpectrogramMeasurement specMeas = measurement as SpectrogramMeasurement;
            // This must be assigned before the Parameters setter runs, because that setter passes
            // systemParameters to the SpectrogramControlPanel constructor.
            this.systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;


            // Both setters write to controls that InitializeComponent created, so they can only
            // run after it.
            this.Parameters = specMeas.Parameters;
            this.Results = specMeas.Results;
            ILancerSystem sys = this.RSASystem as ILancerSystem;
            this.plot.GlobalHIParameters = sys.GlobalHIParameters;

            // The indicator strip and the record-separator strip both take the plot as
            // LineMapping, and InitializeComponent already set it as their MainPlot.
            this.indicators.LineMapping = this.plot;
            this.indicators.AnalysisParameters = this.systemParameters;

            this.recordSeparators.LineMapping = this.plot;

            this.plot.ResultsToSynchronize = this.GetResultsConsumedParameter(measurement);
            this.plot.AnalysisParameters = this.systemParameters;

            // Conditions are filtered to this measurement's identifier before the plot receives
            // them.
            IFilteredStatusConditions filtConds = systemParameters.StatusManager.GetFilteredConditionsInterface();
            filtConds.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            plot.StatusConditions = filtConds;

        }


        // Static fields
        #region Static Fields

        private static MeasurementViewInformation[] s_infos;

        /// <summary>
        /// Initializes the <see cref="SpectrogramView"/> class.
        /// </summary>
        static SpectrogramView()
        {
            // There is one entry, and Information returns this same array instance to every
            // caller.
            s_infos = new MeasurementViewInformation[1];
            s_infos[0] = Measurements.SpectrogramMeasurement.Information;
        }

        /// <summary>
        /// Gets the information.
        /// </summary>
        /// <value>The information.</value>
        public static IMeasurementViewInformation[] Information
        {
            get
            {
                return s_infos;
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, only the base class cleanup runs.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The two notify helpers and the redactor are per-instance field objects, released
                // together with the designer components.
                this.helper.Dispose();
                this.parametersHelper.Dispose();
                this.redactor.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the measurement control panel.
        /// </summary>
        /// <value>The measurement control panel.</value>
        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                // This stays null until the Parameters setter runs, so it is null for a view built
                // with the parameterless constructor.
                return this.spectrogramControlPanel;
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tecRBW = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.tecVScale = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecVOffset = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.frequencyHorizontalControl1 = new Zalrotor.RF.Lancer.PluginsShared.FrequencyHorizontalControl();
            this.buttonAutoscale = new Zalrotor.RF.RSA.HI.AutoScaleButton();
            this.labelTotalTime = new System.Windows.Forms.Label();
            this.buttonClear = new System.Windows.Forms.Button();
            this.labelBottomTime = new System.Windows.Forms.Label();
            this.checkedTouchEntryControl1 = new Zalrotor.RF.Lancer.PluginsShared.CheckedTouchEntryControl();
            this.spectrogramTraceReadoutControl = new Zalrotor.RF.Lancer.Measurements.SpectrogramTraceReadoutControl();
            this.recordSeparators = new Zalrotor.RF.Lancer.Measurements.SpectrogramRecordSeparators();
            this.plot = new Zalrotor.RF.Lancer.Measurements.SpectrogramPlot();
            this.indicators = new Zalrotor.RF.Lancer.Measurements.SpectrogramPlotIndicators();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Size = new System.Drawing.Size(88, 24);
            // 
            // tecRBW
            // 
            this.tecRBW.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecRBW.KnobIcon = true;
            this.tecRBW.LabelText = "RBW:";
            this.tecRBW.Location = new System.Drawing.Point(0, 55);
            this.tecRBW.Name = "tecRBW";
            this.tecRBW.Size = new System.Drawing.Size(72, 38);
            this.tecRBW.TabIndex = 4;
            this.tecRBW.TabStop = false;
            this.tecRBW.TextBoxVisible = false;
            // 
            // tecVScale
            // 
            this.tecVScale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecVScale.KnobIcon = true;
            this.tecVScale.LabelText = "Scale:";
            this.tecVScale.Location = new System.Drawing.Point(0, 20);
            this.tecVScale.Name = "tecVScale";
            this.tecVScale.Size = new System.Drawing.Size(80, 19);
            this.tecVScale.TabIndex = 2;
            this.tecVScale.TabStop = false;
            this.tecVScale.TextBoxVisible = false;
            // 
            // tecVOffset
            // 
            this.tecVOffset.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.tecVOffset.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecVOffset.KnobIcon = true;
            this.tecVOffset.LabelText = "Pos:";
            this.tecVOffset.Location = new System.Drawing.Point(0, 107);
            this.tecVOffset.Name = "tecVOffset";
            this.tecVOffset.Size = new System.Drawing.Size(72, 38);
            this.tecVOffset.TabIndex = 5;
            this.tecVOffset.TabStop = false;
            this.tecVOffset.TextBoxVisible = false;
            // 
            // frequencyHorizontalControl1
            // 
            this.frequencyHorizontalControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.frequencyHorizontalControl1.Location = new System.Drawing.Point(88, 162);
            this.frequencyHorizontalControl1.Name = "frequencyHorizontalControl1";
            this.frequencyHorizontalControl1.Size = new System.Drawing.Size(288, 24);
            this.frequencyHorizontalControl1.TabIndex = 10;
            this.frequencyHorizontalControl1.TabStop = false;
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAutoscale.Location = new System.Drawing.Point(4, 162);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            this.buttonAutoscale.TabIndex = 9;
            this.buttonAutoscale.Text = "Autoscale";
            // 
            // labelTotalTime
            // 
            this.labelTotalTime.Location = new System.Drawing.Point(12, 40);
            this.labelTotalTime.Name = "labelTotalTime";
            this.labelTotalTime.Size = new System.Drawing.Size(60, 17);
            this.labelTotalTime.TabIndex = 3;
            // 
            // buttonClear
            // 
            this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonClear.Location = new System.Drawing.Point(344, 1);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(40, 24);
            this.buttonClear.TabIndex = 11;
            this.buttonClear.Text = "Clear";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // labelBottomTime
            // 
            this.labelBottomTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelBottomTime.Location = new System.Drawing.Point(12, 144);
            this.labelBottomTime.Name = "labelBottomTime";
            this.labelBottomTime.Size = new System.Drawing.Size(60, 17);
            this.labelBottomTime.TabIndex = 3;
            // 
            // checkedTouchEntryControl1
            // 
            this.checkedTouchEntryControl1.LabelText = "VBW:";
            this.checkedTouchEntryControl1.Location = new System.Drawing.Point(4, 91);
            this.checkedTouchEntryControl1.Name = "checkedTouchEntryControl1";
            this.checkedTouchEntryControl1.Size = new System.Drawing.Size(72, 43);
            this.checkedTouchEntryControl1.TabIndex = 12;
            this.checkedTouchEntryControl1.TextBoxVisible = false;
            // 
            // spectrogramTraceReadoutControl
            // 
            this.spectrogramTraceReadoutControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spectrogramTraceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spectrogramTraceReadoutControl.Location = new System.Drawing.Point(96, 0);
            this.spectrogramTraceReadoutControl.Name = "spectrogramTraceReadoutControl";
            this.spectrogramTraceReadoutControl.Size = new System.Drawing.Size(280, 24);
            this.spectrogramTraceReadoutControl.TabIndex = 1;
            this.spectrogramTraceReadoutControl.TabStop = false;
            this.spectrogramTraceReadoutControl.Click += new System.EventHandler(this.spectrogramTraceReadoutControl_Click);
            // 
            // recordSeparators
            // 
            this.recordSeparators.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.recordSeparators.Location = new System.Drawing.Point(376, 26);
            this.recordSeparators.MainPlot = this.plot;
            this.recordSeparators.Name = "recordSeparators";
            this.recordSeparators.Size = new System.Drawing.Size(8, 134);
            this.recordSeparators.TabIndex = 8;
            this.recordSeparators.TabStop = false;
            // 
            // plot
            // 
            this.plot.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plot.Location = new System.Drawing.Point(96, 26);
            this.plot.Name = "plot";
            this.plot.Size = new System.Drawing.Size(280, 134);
            this.plot.TabIndex = 7;
            this.plot.TabStop = false;
            this.plot.Text = "plot";
            // 
            // indicators
            // 
            this.indicators.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.indicators.Location = new System.Drawing.Point(80, 26);
            this.indicators.MainPlot = this.plot;
            this.indicators.Name = "indicators";
            this.indicators.Size = new System.Drawing.Size(16, 134);
            this.indicators.TabIndex = 6;
            this.indicators.TabStop = false;
            // 
            // SpectrogramView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 186);
            this.Controls.Add(this.buttonAutoscale);
            this.Controls.Add(this.tecVOffset);
            this.Controls.Add(this.labelBottomTime);
            this.Controls.Add(this.labelTotalTime);
            this.Controls.Add(this.tecVScale);
            this.Controls.Add(this.tecRBW);
            this.Controls.Add(this.checkedTouchEntryControl1);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.spectrogramTraceReadoutControl);
            this.Controls.Add(this.frequencyHorizontalControl1);
            this.Controls.Add(this.recordSeparators);
            this.Controls.Add(this.indicators);
            this.Controls.Add(this.plot);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SpectrogramView";
            this.Text = "Spectrogram";
            this.Controls.SetChildIndex(this.plot, 0);
            this.Controls.SetChildIndex(this.indicators, 0);
            this.Controls.SetChildIndex(this.recordSeparators, 0);
            this.Controls.SetChildIndex(this.frequencyHorizontalControl1, 0);
            this.Controls.SetChildIndex(this.spectrogramTraceReadoutControl, 0);
            this.Controls.SetChildIndex(this.buttonClear, 0);
            this.Controls.SetChildIndex(this.checkedTouchEntryControl1, 0);
            this.Controls.SetChildIndex(this.tecRBW, 0);
            this.Controls.SetChildIndex(this.tecVScale, 0);
            this.Controls.SetChildIndex(this.labelTotalTime, 0);
            this.Controls.SetChildIndex(this.labelBottomTime, 0);
            this.Controls.SetChildIndex(this.tecVOffset, 0);
            this.Controls.SetChildIndex(this.buttonAutoscale, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.ResumeLayout(false);

        }

        #endregion


        public override ITraceParametersCollection Traces
        {
            get
            {
                // The value comes from the parameters object set by the full constructor, so it is
                // only available after that setter has run.
                return this.parameters.GenericTraces;
            }
        }


        private ISpectrogramParameters parameters = null;
        private ISpectrogramResults results = null;
        private SpectrogramControlPanel spectrogramControlPanel;
        private ILancerAnalysisParameters systemParameters;




        private ISpectrogramParameters Parameters
        {
            set
            {
                // This setter runs once, from the constructor; it adds to parametersHelper without clearing
                // it, so calling it again would stack duplicate handlers.
                this.parameters = value;
                this.plot.Parameters = this.parameters;

                // Create control panel

                ILancerSystem sys = this.RSASystem as ILancerSystem;
                // The control panel is built here from parameters, systemParameters and the global
                // HI parameters, so it is rebuilt only when this setter runs.
                this.spectrogramControlPanel = new SpectrogramControlPanel(this.parameters,this.systemParameters,sys.GlobalHIParameters);

                // Set up UI controls
                this.frequencyHorizontalControl1.SetParameters(parameters.CenterFrequency, parameters.FrequencyOffset,
                    parameters.Span, parameters.FrequencyScale, parameters.FrequencyZoomed);
                // Scale, position, autoscale, RBW and VBW entries are each bound directly to their
                // parameter objects.
                this.tecVScale.Parameter = this.parameters.VerticalScale;
                this.tecVOffset.Parameter = this.parameters.VerticalOffset;
                this.buttonAutoscale.SetAutoScaleParameters(
                    this.parameters.VerticalAutoScale,
                    this.parameters.FrequencyAutoScale);
                tecRBW.Parameter = parameters.ResolutionBandwidth;
                checkedTouchEntryControl1.SetParameters(parameters.VideoBandwidth, parameters.VideoBandwidthEnable);

                spectrogramTraceReadoutControl.Parameters = this.parameters;
                spectrogramTraceReadoutControl.ResetButtonVisible(false);

                // Each handler is added to parametersHelper, and Initialize at the end is called
                // only after all of them are added.
                this.parametersHelper.Add(this.parameters.Traces.Trace.TraceContent,
                                new EventHandler(OnTraceContentChanged),
                                true);

                parametersHelper.Add(parameters.CISPRMode,
                    new EventHandler(OnCISPRModeChanged),
                    true);

                this.parametersHelper.Initialize();
            }
        }

        /// <summary>
        /// Gets or sets the results shown by the view.
        /// </summary>
        private ISpectrogramResults Results
        {
            get
            {
                return this.results;
            }
            set
            {
                // The field is set before helper.Initialize, because UpdateTimeReadouts returns
                // early while results is null.
                this.results = value;
                this.plot.Results = value;
                this.recordSeparators.Result = value.Trace;
                indicators.Result = value.Trace;

                ResultsTimeWindow.SetSelectedResults(value.Trace);

                // The trace event is hooked by its name string, so the name must match the event
                // exposed by the trace object.
                this.helper.Add(value.Trace,
                    "ValidTimeRangeChanged",
                    new EventHandler(OnValidTimeRangeChanged),
                    true);

                // Always listen to the Redactor for security level changes.
                this.helper.Add(this.redactor,
                                "SecurityLevelChanged",
                                new EventHandler(redactor_SecurityLevelChanged),
                                true);

                // Initialize runs after both subscriptions are added.
                this.helper.Initialize();

            }
        }


        /// <summary>
        /// A front-panel Span press moves focus to the inline span entry, while a hold opens the
        /// control panel on the frequency and span tab.
        /// </summary>
        void ISupportFrontPanelSAButtons.SpanPress()
        {
            this.frequencyHorizontalControl1.SpanFocus();
        }

        void ISupportFrontPanelSAButtons.SpanHold()
        {
            this.spectrogramControlPanel.OpenFreqAndSpanTab();
            this.spectrogramControlPanel.SelectSpanControl();
        }

        /// <summary>
        /// A BW press focuses the inline RBW entry, while a hold opens the bandwidth tab and
        /// selects its control.
        /// </summary>
        void ISupportFrontPanelSAButtons.BWPress()
        {
            this.tecRBW.Focus();
        }

        void ISupportFrontPanelSAButtons.BWHold()
        {
            this.spectrogramControlPanel.OpenBWTab();
            this.spectrogramControlPanel.SelectBWControl();
        }

        private void spectrogramTraceReadoutControl_Click(object sender, EventArgs e)
        {
            IControlPanelWithTracesTab controlPanel = this.spectrogramControlPanel;

            // The control panel is null when the Parameters setter never ran, so the tab switch is
            // skipped but the panel is still requested.
            if (controlPanel != null)
            {
                controlPanel.ShowTraceTab();
            }

            this.ShowMeasurementControlPanel();

        }



        private void OnTraceContentChanged(object sender, EventArgs e)
        {
            bool gray = false;

            // Only RestoreFromFile grays the controls; any other data source enables scale,
            // position and autoscale again.
            if (this.parameters.Traces.Trace.TraceContent.Value == TraceDataSource.RestoreFromFile)
            {
                gray = true;
            }

            this.tecVOffset.Enabled = !gray;
            this.tecVScale.Enabled = !gray;
            this.buttonAutoscale.Enabled = !gray;
        }

        private void OnValidTimeRangeChanged(object sender, EventArgs e)
        {
            this.UpdateTimeReadouts();
        }

        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            this.UpdateTimeReadouts();
        }

        private void UpdateTimeReadouts()
        {
            // This guards calls that arrive before the Results setter has run.
            if (this.results == null)
            {
                return;
            }
            // Both labels pass through the redactor, so their text depends on the security level,
            // and a level change refreshes them.
            this.labelTotalTime.Text = this.redactor.RedactString(this.results.Trace.ValidTimeRangeAsString);
            this.labelBottomTime.Text = this.redactor.RedactString(this.results.Trace.BottomOfTraceTime);
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            // Clear only sets the trace's ResetProcessing flag to true; the view does not touch
            // the result data itself.
            this.parameters.Traces.Trace.ResetProcessing.Value = true;
        }

        private void OnCISPRModeChanged(object sender, EventArgs e)
        {
            // The VBW entry and its enable checkbox are disabled while CISPR mode is true.
            this.checkedTouchEntryControl1.Enabled = !this.parameters.CISPRMode.Value;
        }
    }
}
