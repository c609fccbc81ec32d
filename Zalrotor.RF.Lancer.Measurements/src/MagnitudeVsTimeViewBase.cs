/*
 * Builds an amplitude-versus-time view from designer-created WinForms controls: a time plot, a
 * vertical power scale, horizontal position and scale knobs, scalar result readouts and a trigger
 * indicator. Setup runs in three stages. The constructor ties the plot to the measurement id and
 * to filtered status conditions. The Parameters setter binds every control to the measurement
 * parameters and the shared system parameters, and asks derived views for a control panel.
 * SetResults then attaches trace renderers and scalar results. Clicking the trace readout opens
 * that control panel.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Base view for amplitude-versus-time measurements; derived views supply the parameters, the
    /// results and, through CreateControlPanel, the control panel.
    /// </summary>
    internal class MagnitudeVsTimeViewBase : RSAView
    {
        /// <summary>
        /// Shows the generic trace collection from the parameters; its Click handler opens the
        /// control panel.
        /// </summary>
        private PluginsShared.TraceReadoutControl traceReadoutControl;
        private ScalarResultsControl resultMax;
        private ScalarResultsControl resultMaxAt;
        private Label label2;

        // The measurement information (describes settings this class has to deal with)
        private ISignalVsTimeMeasurementInformation m_measurementInfo;
        /// <summary>
        /// Null when the analysis SystemParameters is not of this type. It supplies the time-axis
        /// settings, the markers and the time-scale reset used by both the Parameters setter and
        /// SetResults.
        /// </summary>
        private ILancerAnalysisParameters systemParameters;
        private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();

        private Label labelMax;
        private ScalarResultsControl resultMin;
        private Label labelMin;
        private ScalarResultsControl resultMinAt;
        private Label label1;
        /// <summary>
        /// The plot everything else hangs off; triggerIndicator.MainPlot points at it, so the
        /// indicator lines up with the plot's time axis.
        /// </summary>
        private MagnitudeVsTimeTimePlot timePlot1;
        /// <summary>
        /// Bound to the shared system time-axis offset, not to a measurement parameter, in the
        /// Parameters setter.
        /// </summary>
        private UnstackedTEC tecHorizOffset;
        private UnstackedTEC tecHorizScale;
        private AutoScaleButton buttonAutoscale;
        private MagnitudePowerVerticalControl powerVerticalControl1;
        private Label labelAverage;
        private ScalarResultsControl resultAverage;
        private TimePlotTriggerIndicator triggerIndicator;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Kept only through the write-only Markers property, which also forwards the value to the
        /// plot.
        /// </summary>
        private IMarkers markers;
        private IMagnitudeVsTimeParameters parameters;
        private IMagnitudeVsTimeResults results;
        /// <summary>
        /// Cached result of CreateControlPanel and returned as-is by MeasurementControlPanel; null
        /// until Parameters is assigned.
        /// </summary>
        private ControlPanel controlPanel;

        /// <summary>
        /// Parameterless constructor skips InitializeComponent, so every child control stays null
        /// in an instance built this way.
        /// </summary>
        public MagnitudeVsTimeViewBase() : base() { }

        /// <summary>
        /// InitializeComponent must run before the rest of the body, because the body calls methods
        /// on timePlot1, which only exists afterwards. measurementInformation is kept as given.
        /// </summary>
        public MagnitudeVsTimeViewBase(IRSASystem system, IMeasurement measurement, int viewId, ISignalVsTimeMeasurementInformation measurementInformation)
            : base(system, measurement, viewId)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.m_measurementInfo = measurementInformation;

            // The plot needs the measurement id before any filtered status conditions or results
            // are attached to it.
            timePlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier);

            // The "as" cast gives null rather than throwing when the parameters are another type;
            // the later lines rely on that null check only in part.
            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;

            // Results synchronization is wired only when the analysis exposes Lancer system
            // parameters.
            if (systemParameters != null)
            {
                // GetResultsConsumedParameter is inherited from RSAView and tells the plot which
                // results to synchronize with.
                timePlot1.ResultsToSynchronize = this.GetResultsConsumedParameter(measurement);
            }
       
            // systemParameters is dereferenced here without the null check above, so a measurement
            // whose SystemParameters is not ILancerAnalysisParameters throws at this point.
            Zalrotor.RF.RSA.Shared.IFilteredStatusConditions filteredConds = systemParameters.StatusManager.GetFilteredConditionsInterface();
            filteredConds.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            timePlot1.StatusConditions = filteredConds;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, the call comes from finalization, and only the base class
            // is asked to clean up.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // notifyHelper is created by this class and not added to components, so it has to
                // be disposed explicitly.
                this.notifyHelper.Dispose();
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
            this.components = new System.ComponentModel.Container();
            this.traceReadoutControl = new Zalrotor.RF.Lancer.PluginsShared.TraceReadoutControl();
            this.tecHorizOffset = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecHorizScale = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.labelMax = new System.Windows.Forms.Label();
            this.resultMax = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.resultMaxAt = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.label2 = new System.Windows.Forms.Label();
            this.resultMin = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelMin = new System.Windows.Forms.Label();
            this.resultMinAt = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonAutoscale = new Zalrotor.RF.RSA.HI.AutoScaleButton();
            this.labelAverage = new System.Windows.Forms.Label();
            this.resultAverage = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.triggerIndicator = new Zalrotor.RF.Lancer.PluginsShared.TimePlotTriggerIndicator();
            this.timePlot1 = new Zalrotor.RF.Lancer.Measurements.MagnitudeVsTimeTimePlot();
            this.powerVerticalControl1 = new Zalrotor.RF.Lancer.Measurements.MagnitudePowerVerticalControl();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Size = new System.Drawing.Size(96, 24);
            // 
            // traceReadoutControl
            // 
            this.traceReadoutControl.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right));
            this.traceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F);
            this.traceReadoutControl.Location = new System.Drawing.Point(96, 0);
            this.traceReadoutControl.Name = "traceReadoutControl";
            this.traceReadoutControl.Size = new System.Drawing.Size(282, 26);
            this.traceReadoutControl.TabIndex = 1;
            this.traceReadoutControl.Click += new System.EventHandler(this.traceReadoutControl_Click);
            // 
            // tecHorizOffset
            // 
            this.tecHorizOffset.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.tecHorizOffset.Font = new System.Drawing.Font("Tahoma", 9F);
            this.tecHorizOffset.KnobIcon = true;
            this.tecHorizOffset.LabelText = "Position:";
            this.tecHorizOffset.Location = new System.Drawing.Point(96, 150);
            this.tecHorizOffset.Name = "tecHorizOffset";
            this.tecHorizOffset.Size = new System.Drawing.Size(136, 19);
            this.tecHorizOffset.TabIndex = 6;
            this.tecHorizOffset.TabStop = false;
            this.tecHorizOffset.TextBoxVisible = false;
            // 
            // tecHorizScale
            // 
            this.tecHorizScale.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.tecHorizScale.Font = new System.Drawing.Font("Tahoma", 9F);
            this.tecHorizScale.KnobIcon = true;
            this.tecHorizScale.LabelText = "Scale:";
            this.tecHorizScale.Location = new System.Drawing.Point(242, 150);
            this.tecHorizScale.Name = "tecHorizScale";
            this.tecHorizScale.Size = new System.Drawing.Size(144, 19);
            this.tecHorizScale.TabIndex = 7;
            this.tecHorizScale.TabStop = false;
            this.tecHorizScale.TextBoxVisible = false;
            // 
            // labelmax
            // 
            this.labelMax.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.labelMax.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.labelMax.Location = new System.Drawing.Point(0, 170);
            this.labelMax.Name = "labelMax";
            this.labelMax.Size = new System.Drawing.Size(32, 20);
            this.labelMax.TabIndex = 10;
            this.labelMax.Text = "Max:";
            this.labelMax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // resultMax
            // 
            this.resultMax.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.resultMax.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.resultMax.Location = new System.Drawing.Point(36, 170);
            this.resultMax.Name = "resultMax";
            this.resultMax.Result = null;
            this.resultMax.Size = new System.Drawing.Size(84, 20);
            this.resultMax.TabIndex = 11;
            this.resultMax.Text = "-- ";
            this.resultMax.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // resultMaxAt
            // 
            this.resultMaxAt.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.resultMaxAt.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.resultMaxAt.Location = new System.Drawing.Point(136, 170);
            this.resultMaxAt.Name = "resultMaxAt";
            this.resultMaxAt.Result = null;
            this.resultMaxAt.Size = new System.Drawing.Size(56, 20);
            this.resultMaxAt.TabIndex = 13;
            this.resultMaxAt.Text = "-- ";
            this.resultMaxAt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.label2.Location = new System.Drawing.Point(120, 170);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(16, 20);
            this.label2.TabIndex = 12;
            this.label2.Text = "@";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // resultMin
            // 
            this.resultMin.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.resultMin.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.resultMin.Location = new System.Drawing.Point(232, 170);
            this.resultMin.Name = "resultMin";
            this.resultMin.Result = null;
            this.resultMin.Size = new System.Drawing.Size(84, 20);
            this.resultMin.TabIndex = 15;
            this.resultMin.Text = "-- ";
            this.resultMin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelMin
            // 
            this.labelMin.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.labelMin.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.labelMin.Location = new System.Drawing.Point(196, 170);
            this.labelMin.Name = "labelMin";
            this.labelMin.Size = new System.Drawing.Size(32, 20);
            this.labelMin.TabIndex = 14;
            this.labelMin.Text = "Min:";
            this.labelMin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // resultMinAt
            // 
            this.resultMinAt.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.resultMinAt.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.resultMinAt.Location = new System.Drawing.Point(332, 170);
            this.resultMinAt.Name = "resultMinAt";
            this.resultMinAt.Result = null;
            this.resultMinAt.Size = new System.Drawing.Size(56, 20);
            this.resultMinAt.TabIndex = 17;
            this.resultMinAt.Text = "-- ";
            this.resultMinAt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.label1.Location = new System.Drawing.Point(316, 170);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(16, 20);
            this.label1.TabIndex = 16;
            this.label1.Text = "@";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F);
            this.buttonAutoscale.Location = new System.Drawing.Point(6, 130);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            this.buttonAutoscale.TabIndex = 5;
            this.buttonAutoscale.Text = "Autoscale";
            // 
            // labelAverage
            // 
            this.labelAverage.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.labelAverage.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.labelAverage.Location = new System.Drawing.Point(0, 154);
            this.labelAverage.Name = "labelAverage";
            this.labelAverage.Size = new System.Drawing.Size(32, 16);
            this.labelAverage.TabIndex = 8;
            this.labelAverage.Text = "RMS:";
            this.labelAverage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // resultAverage
            // 
            this.resultAverage.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.resultAverage.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.resultAverage.Location = new System.Drawing.Point(32, 154);
            this.resultAverage.Name = "resultAverage";
            this.resultAverage.Result = null;
            this.resultAverage.Size = new System.Drawing.Size(84, 16);
            this.resultAverage.TabIndex = 9;
            this.resultAverage.Text = "-- ";
            this.resultAverage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // triggerIndicator
            // 
            this.triggerIndicator.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.triggerIndicator.Location = new System.Drawing.Point(96, 143);
            this.triggerIndicator.MainPlot = this.timePlot1;
            this.triggerIndicator.Name = "triggerIndicator";
            this.triggerIndicator.Size = new System.Drawing.Size(282, 7);
            this.triggerIndicator.TabIndex = 4;
            this.triggerIndicator.TabStop = false;
            // 
            // timePlot1
            // 
            this.timePlot1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.timePlot1.Location = new System.Drawing.Point(96, 26);
            this.timePlot1.Name = "timePlot1";
            this.timePlot1.Size = new System.Drawing.Size(282, 117);
            this.timePlot1.TabIndex = 3;
            this.timePlot1.TabStop = false;
            this.timePlot1.Text = "timePlot1";
            // 
            // powerVerticalControl1
            // 
            this.powerVerticalControl1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left));
            this.powerVerticalControl1.Location = new System.Drawing.Point(0, 26);
            this.powerVerticalControl1.Name = "powerVerticalControl1";
            this.powerVerticalControl1.Size = new System.Drawing.Size(96, 104);
            this.powerVerticalControl1.TabIndex = 2;
            this.powerVerticalControl1.TabStop = false;
            // 
            // MagnitudeVsTimeViewBase
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 189);
            this.Controls.Add(this.tecHorizOffset);
            this.Controls.Add(this.buttonAutoscale);
            this.Controls.Add(this.labelMax);
            this.Controls.Add(this.resultMax);
            this.Controls.Add(this.triggerIndicator);
            this.Controls.Add(this.resultAverage);
            this.Controls.Add(this.labelAverage);
            this.Controls.Add(this.powerVerticalControl1);
            this.Controls.Add(this.timePlot1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelMin);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tecHorizScale);
            this.Controls.Add(this.traceReadoutControl);
            this.Controls.Add(this.resultMin);
            this.Controls.Add(this.resultMaxAt);
            this.Controls.Add(this.resultMinAt);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.Name = "MagnitudeVsTimeViewBase";
            this.Text = "Amplitude vs Time";
            this.Controls.SetChildIndex(this.resultMinAt, 0);
            this.Controls.SetChildIndex(this.resultMaxAt, 0);
            this.Controls.SetChildIndex(this.resultMin, 0);
            this.Controls.SetChildIndex(this.traceReadoutControl, 0);
            this.Controls.SetChildIndex(this.tecHorizScale, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.labelMin, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.timePlot1, 0);
            this.Controls.SetChildIndex(this.powerVerticalControl1, 0);
            this.Controls.SetChildIndex(this.labelAverage, 0);
            this.Controls.SetChildIndex(this.resultAverage, 0);
            this.Controls.SetChildIndex(this.triggerIndicator, 0);
            this.Controls.SetChildIndex(this.resultMax, 0);
            this.Controls.SetChildIndex(this.labelMax, 0);
            this.Controls.SetChildIndex(this.buttonAutoscale, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.Controls.SetChildIndex(this.tecHorizOffset, 0);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Returns the same collection that the Parameters setter hands to traceReadoutControl, so
        /// both show one set of traces.
        /// </summary>
        public override ITraceParametersCollection Traces
        {
            get
            {
                // Reads the parameters field, which stays null until the Parameters setter has
                // run.
                return parameters.GenericTraces;
            }
        }

        #region RSAView Properties

        /// <summary>
        /// Write-only property; the plot receives the value immediately, so each assignment
        /// replaces what the plot draws.
        /// </summary>
        public IMarkers Markers
        {
            set
            {
                this.markers = value;
                this.timePlot1.Markers = markers;
            }
        }

        protected IMagnitudeVsTimeParameters Parameters
        {
            set
            {
                this.parameters = value;

                //Set up timePlot1/////////////////////////////////////////////////////////////


                timePlot1.GraphParameters = parameters.Graph;

                // Vertical limits come from the measurement parameters, while time offset, scale
                // and window come from the shared system parameters, so the time axis follows
                // analysis-wide settings.
                this.timePlot1.SetScaling(
                    parameters.BottomOfGraph,
                    parameters.TopOfGraph,
                    parameters.VerticalAxisWindow,
                    this.systemParameters.TimeAxisOffset,
                    systemParameters.TimeAxisScale,
                    systemParameters.TimeAxisWindow);

                // Assigned after SetScaling; the plot's Parameters setter also sets the reference
                // level and trigger-level display from these parameters.
                this.timePlot1.Parameters = parameters;


                //Set Up tecHorizScale/////////////////////////////////////////////////////////

                tecHorizScale.Parameter = systemParameters.TimeAxisScale;


                //Set Up tecHorizOffset////////////////////////////////////////////////////////

                tecHorizOffset.Parameter = systemParameters.TimeAxisOffset;
              

                // Argument order here is top before bottom, the reverse of the SetScaling call
                // above; keep each call's own order when editing.
                powerVerticalControl1.SetParameters(
                    parameters.TopOfGraph,
                    parameters.BottomOfGraph,
                    parameters.dBPerDiv,
                    parameters.PowerUnits);

               
                
                // Uses the same GenericTraces collection that the Traces property returns.
                this.traceReadoutControl.TraceCollection = parameters.GenericTraces;

                // The panel is built once for each Parameters assignment; the base implementation
                // returns null, leaving MeasurementControlPanel null and skipping the trace tab on
                // a readout click.
                this.controlPanel = this.CreateControlPanel(parameters, systemParameters);

                // Autoscale drives the vertical autoscale setting and the system time-scale reset
                // together.
                buttonAutoscale.SetAutoScaleParameters(parameters.VerticalAutoScale,
                                                       systemParameters.ResetTimeScale);

                // Assigned after SetParameters, so the control already has its limits, step and
                // units when it receives the full parameter object.
                this.powerVerticalControl1.Parameters = parameters;
            }
        }

        /// <summary>
        /// Parameters must be set before this call, because the markers and time window rely on
        /// systemParameters and the trace renderers pair with trace parameters.
        /// </summary>
        public void SetResults(IMagnitudeVsTimeResults results, params PluginsShared.TimePlot.TraceInformation[] traceResults)
        {
            // Kept as given; the scalar readouts below take their values straight from this
            // object.
            this.results = results;

            // create all the trace renderers and attach them to the plot            
            this.timePlot1.CreateTraceRenderers(traceResults);

            // set the trigger indicator
            this.triggerIndicator.TriggerPosition = results.TriggerPosition;

            // set the scalar results
            resultMax.Result = results.Max;
            // MaxLocation fills the readout after the "@" label, so the pair reads as the maximum
            // value at its position; MinLocation works the same way.
            resultMaxAt.Result = results.MaxLocation;
            resultMin.Result = results.Min;
            resultMinAt.Result = results.MinLocation;
            resultAverage.Result = results.Average;

            // Markers are taken again from the system parameters on every results assignment.
            this.Markers = this.systemParameters.Markers;

            // The Max result is the one handed to the results time window for selection.
            this.ResultsTimeWindow.SetSelectedResults(results.Max);
        }

        /// <summary>
        /// Override point for derived views. It is called once per Parameters assignment, and its
        /// return value becomes MeasurementControlPanel.
        /// </summary>
        protected virtual Zalrotor.RF.RSA.Shared.ControlPanel CreateControlPanel(ISignalVsTimeParameters parameters, Zalrotor.RF.Lancer.ILancerAnalysisParameters systemParameters)
        {
            return null;
        }

        /// <summary>
        /// Returns the cached panel without building a new one; null until Parameters has been set,
        /// or when CreateControlPanel is not overridden.
        /// </summary>
        public override Zalrotor.RF.RSA.Shared.ControlPanel MeasurementControlPanel
        {
            get
            {
                return this.controlPanel;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Wired to traceReadoutControl.Click in InitializeComponent. Switching to the traces tab
        /// has to happen before the panel is shown, so it opens on that tab.
        /// </summary>
        private void traceReadoutControl_Click(object sender, EventArgs e)
        {
            // Only panels that implement the traces-tab interface are switched to that tab; the
            // panel is shown in either case.
            IControlPanelWithTracesTab tabControlPanel = this.controlPanel as IControlPanelWithTracesTab;
            if (tabControlPanel != null)
            {
                tabControlPanel.ShowTraceTab();
            }

            this.ShowMeasurementControlPanel();
        }


        #endregion

        
    }
}
