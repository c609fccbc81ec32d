/*
 * Shows one analog demodulation measurement plotted against time, with peak, RMS and peak-to-peak
 * readouts, axis entry controls, an autoscale button, a trigger indicator and a frequency offset
 * readout. The constructor builds the controls and ties the plot to this measurement's id, to its
 * filtered status conditions and, when the system parameters are Lancer ones, to the results it
 * must synchronize with. A derived view then assigns Parameters, which binds every entry control
 * and builds the control panel through the virtual CreateControlPanel hook. It then calls
 * SetResults, which pushes each result value into its readout. Clicking the trace readout opens
 * the trace tab when the panel has one, then asks the parent window to open the measurement
 * control panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Base class for Pm_VsTime view.
    /// </summary>
    class PMViewBase : RSAView
    {
        #region Constructors

        /// <summary>
        /// Default constructor for Designer.
        /// </summary>
        public PMViewBase()
        {}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="system">The RSA system.</param>
        /// <param name="measurement">The measurement.</param>
        /// <param name="viewId">The ID associated with this view.</param>
        /// <param name="measurementInformation">Used to provide common VsTime UI behavior for this measurement.</param>
        public PMViewBase(IRSASystem system, IMeasurement measurement, int viewId, IAnalogDemodVsTimeMeasurementInformation measurementInformation)
            : base(system, measurement, viewId)
        {
            // Must run before anything below, because it creates timePlot1 and the other controls
            // that the following lines dereference.
            InitializeComponent();

            m_measurementInfo = measurementInformation;

            // The same measurement identifier is used three times below: for the plot, for the
            // status filter and as m_measurementId, which the derived control panel reads.
            timePlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier);
            // The as cast yields null when the system parameters are not Lancer analysis
            // parameters, and the null check below relies on that.
            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            
            if (systemParameters != null)
            {          
                // Results synchronization is set only when Lancer system parameters are present,
                // so otherwise the plot keeps whatever default it has.
                timePlot1.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
            }
            IFilteredStatusConditions statusInterface = measurement.Analysis.SystemParameters.StatusManager.GetFilteredConditionsInterface();
            // Restricting the filter to this measurement's identifier means the plot sees only
            // status conditions tagged for this measurement, not those of other measurements
            // sharing the status manager.
            statusInterface.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            timePlot1.StatusConditions = statusInterface;
            m_measurementId = measurement.Type.MeasurementIdentifier;
        }
        #endregion Constructors

        #region Initialization
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Follows the designer pattern, so the component container is released only on an
            // explicit Dispose, not on a finalizer call where disposing is false.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// InitializeComponent - 
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tecHorizOffset = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecHorizScale = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecYMax = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecVerticalOffset = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.labelPkNeg = new System.Windows.Forms.Label();
            this.resultPkNeg = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.resultRMS = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelRms = new System.Windows.Forms.Label();
            this.resultPkPk = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelPkPk = new System.Windows.Forms.Label();
            this.buttonAutoscale = new Zalrotor.RF.RSA.HI.AutoScaleButton();
            this.labelBottomOfGraph = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.labelPkpls = new System.Windows.Forms.Label();
            this.resultPkPls = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.traceReadoutControl = new Zalrotor.RF.Lancer.GPAnalogDemod.AnalogDemodTraceReadoutControl();
            this.freqErrorReadout = new Zalrotor.RF.Lancer.GPAnalogDemod.FrequencyOffsetReadoutControl();
            this.triggerIndicator = new Zalrotor.RF.Lancer.PluginsShared.TimePlotTriggerIndicator();
            this.timePlot1 = new Zalrotor.RF.Lancer.GPAnalogDemod.SignalVsTimeTimePlot();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Size = new System.Drawing.Size(80, 24);
            // 
            // tecHorizOffset
            // 
            this.tecHorizOffset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tecHorizOffset.Font = new System.Drawing.Font("Tahoma", 9F);
            this.tecHorizOffset.KnobIcon = true;
            this.tecHorizOffset.LabelText = "Position:";
            this.tecHorizOffset.Location = new System.Drawing.Point(104, 150);
            this.tecHorizOffset.Name = "tecHorizOffset";
            this.tecHorizOffset.Size = new System.Drawing.Size(136, 19);
            this.tecHorizOffset.TabIndex = 7;
            this.tecHorizOffset.TabStop = false;
            this.tecHorizOffset.TextBoxVisible = false;
            // 
            // tecHorizScale
            // 
            this.tecHorizScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tecHorizScale.Font = new System.Drawing.Font("Tahoma", 9F);
            this.tecHorizScale.KnobIcon = true;
            this.tecHorizScale.LabelText = "Scale:";
            this.tecHorizScale.Location = new System.Drawing.Point(242, 150);
            this.tecHorizScale.Name = "tecHorizScale";
            this.tecHorizScale.Size = new System.Drawing.Size(136, 19);
            this.tecHorizScale.TabIndex = 8;
            this.tecHorizScale.TabStop = false;
            this.tecHorizScale.TextBoxVisible = false;
            // 
            // tecYMax
            // 
            this.tecYMax.Font = new System.Drawing.Font("Tahoma", 9F);
            this.tecYMax.KnobIcon = true;
            this.tecYMax.LabelText = "";
            this.tecYMax.Location = new System.Drawing.Point(0, 24);
            this.tecYMax.Name = "tecYMax";
            this.tecYMax.Size = new System.Drawing.Size(96, 19);
            this.tecYMax.TabIndex = 2;
            this.tecYMax.TabStop = false;
            this.tecYMax.TextBoxVisible = false;
            // 
            // tecVerticalOffset
            // 
            this.tecVerticalOffset.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tecVerticalOffset.Font = new System.Drawing.Font("Tahoma", 9F);
            this.tecVerticalOffset.KnobIcon = true;
            this.tecVerticalOffset.LabelText = "Position:";
            this.tecVerticalOffset.Location = new System.Drawing.Point(0, 70);
            this.tecVerticalOffset.Name = "tecVerticalOffset";
            this.tecVerticalOffset.Size = new System.Drawing.Size(96, 38);
            this.tecVerticalOffset.TabIndex = 3;
            this.tecVerticalOffset.TabStop = false;
            this.tecVerticalOffset.TextBoxVisible = false;
            // 
            // labelPkNeg
            // 
            this.labelPkNeg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelPkNeg.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.labelPkNeg.Location = new System.Drawing.Point(188, 170);
            this.labelPkNeg.Name = "labelPkNeg";
            this.labelPkNeg.Size = new System.Drawing.Size(26, 20);
            this.labelPkNeg.TabIndex = 9;
            this.labelPkNeg.Text = "-Pk:";
            this.labelPkNeg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // resultPkNeg
            // 
            this.resultPkNeg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultPkNeg.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.resultPkNeg.Location = new System.Drawing.Point(220, 170);
            this.resultPkNeg.Name = "resultPkNeg";
            this.resultPkNeg.Result = null;
            this.resultPkNeg.Size = new System.Drawing.Size(56, 20);
            this.resultPkNeg.TabIndex = 10;
            this.resultPkNeg.Text = "-- ";
            this.resultPkNeg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // resultRMS
            // 
            this.resultRMS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultRMS.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.resultRMS.Location = new System.Drawing.Point(31, 170);
            this.resultRMS.Name = "resultRMS";
            this.resultRMS.Result = null;
            this.resultRMS.Size = new System.Drawing.Size(56, 20);
            this.resultRMS.TabIndex = 12;
            this.resultRMS.Text = "-- ";
            this.resultRMS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelRms
            // 
            this.labelRms.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelRms.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.labelRms.Location = new System.Drawing.Point(0, 170);
            this.labelRms.Name = "labelRms";
            this.labelRms.Size = new System.Drawing.Size(32, 20);
            this.labelRms.TabIndex = 11;
            this.labelRms.Text = "RMS:";
            this.labelRms.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // resultPkPk
            // 
            this.resultPkPk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultPkPk.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.resultPkPk.Location = new System.Drawing.Point(330, 170);
            this.resultPkPk.Name = "resultPkPk";
            this.resultPkPk.Result = null;
            this.resultPkPk.Size = new System.Drawing.Size(56, 20);
            this.resultPkPk.TabIndex = 14;
            this.resultPkPk.Text = "-- ";
            this.resultPkPk.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelPkPk
            // 
            this.labelPkPk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelPkPk.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.labelPkPk.Location = new System.Drawing.Point(290, 170);
            this.labelPkPk.Name = "labelPkPk";
            this.labelPkPk.Size = new System.Drawing.Size(37, 20);
            this.labelPkPk.TabIndex = 13;
            this.labelPkPk.Text = "Pk-Pk:";
            this.labelPkPk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F);
            this.buttonAutoscale.Location = new System.Drawing.Point(4, 146);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            this.buttonAutoscale.TabIndex = 6;
            this.buttonAutoscale.Text = "Autoscale";
            // 
            // labelBottomOfGraph
            // 
            this.labelBottomOfGraph.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelBottomOfGraph.Location = new System.Drawing.Point(0, 122);
            this.labelBottomOfGraph.Name = "labelBottomOfGraph";
            this.labelBottomOfGraph.Size = new System.Drawing.Size(96, 19);
            this.labelBottomOfGraph.TabIndex = 4;
            // 
            // labelPkpls
            // 
            this.labelPkpls.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelPkpls.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.labelPkpls.Location = new System.Drawing.Point(95, 170);
            this.labelPkpls.Name = "labelPkpls";
            this.labelPkpls.Size = new System.Drawing.Size(30, 20);
            this.labelPkpls.TabIndex = 9;
            this.labelPkpls.Text = "+Pk:";
            this.labelPkpls.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // resultPkPls
            // 
            this.resultPkPls.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultPkPls.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.resultPkPls.Location = new System.Drawing.Point(122, 170);
            this.resultPkPls.Name = "resultPkPls";
            this.resultPkPls.Result = null;
            this.resultPkPls.Size = new System.Drawing.Size(56, 20);
            this.resultPkPls.TabIndex = 10;
            this.resultPkPls.Text = "-- ";
            this.resultPkPls.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // traceReadoutControl
            // 
            this.traceReadoutControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.traceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F);
            this.traceReadoutControl.Location = new System.Drawing.Point(127, 0);
            this.traceReadoutControl.Name = "traceReadoutControl";
            this.traceReadoutControl.Size = new System.Drawing.Size(251, 24);
            this.traceReadoutControl.TabIndex = 1;
            this.traceReadoutControl.Click += new System.EventHandler(this.traceReadoutControl_Click);
            // 
            // freqErrorReadout
            // 
            this.freqErrorReadout.Location = new System.Drawing.Point(21, 0);
            this.freqErrorReadout.Name = "freqErrorReadout";
            this.freqErrorReadout.Size = new System.Drawing.Size(196, 26);
            this.freqErrorReadout.TabIndex = 1;
            this.freqErrorReadout.Text = "Freq Offset:";
            this.freqErrorReadout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // triggerIndicator
            // 
            this.triggerIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.triggerIndicator.Location = new System.Drawing.Point(96, 143);
            this.triggerIndicator.MainPlot = this.timePlot1;
            this.triggerIndicator.Name = "triggerIndicator";
            this.triggerIndicator.Size = new System.Drawing.Size(282, 7);
            this.triggerIndicator.TabIndex = 17;
            this.triggerIndicator.Text = "timePlotTriggerIndicator1";
            // 
            // timePlot1
            // 
            this.timePlot1.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Top;
            this.timePlot1.Location = new System.Drawing.Point(96, 26);
            this.timePlot1.Name = "timePlot1";
            this.timePlot1.Parameters = null;
            this.timePlot1.Results = null;
            this.timePlot1.Size = new System.Drawing.Size(282, 117);
            this.timePlot1.TabIndex = 5;
            this.timePlot1.TabStop = false;
            this.timePlot1.Text = "timePlot1";
            // 
            // PMViewBase
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 189);
            this.Controls.Add(this.freqErrorReadout);
            this.Controls.Add(this.traceReadoutControl);
            this.Controls.Add(this.buttonAutoscale);
            this.Controls.Add(this.triggerIndicator);
            this.Controls.Add(this.tecYMax);
            this.Controls.Add(this.tecVerticalOffset);
            this.Controls.Add(this.timePlot1);
            this.Controls.Add(this.labelBottomOfGraph);
            this.Controls.Add(this.resultPkNeg);
            this.Controls.Add(this.labelPkNeg);
            this.Controls.Add(this.resultPkPls);
            this.Controls.Add(this.labelPkpls);
            this.Controls.Add(this.labelRms);
            this.Controls.Add(this.resultRMS);
            this.Controls.Add(this.labelPkPk);
            this.Controls.Add(this.resultPkPk);
            this.Controls.Add(this.tecHorizScale);
            this.Controls.Add(this.tecHorizOffset);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.Name = "PMViewBase";
            this.Text = "PM";
            this.Controls.SetChildIndex(this.tecHorizOffset, 0);
            this.Controls.SetChildIndex(this.tecHorizScale, 0);
            this.Controls.SetChildIndex(this.resultPkPk, 0);
            this.Controls.SetChildIndex(this.labelPkPk, 0);
            this.Controls.SetChildIndex(this.resultRMS, 0);
            this.Controls.SetChildIndex(this.labelRms, 0);
            this.Controls.SetChildIndex(this.labelPkpls, 0);
            this.Controls.SetChildIndex(this.resultPkPls, 0);
            this.Controls.SetChildIndex(this.labelPkNeg, 0);
            this.Controls.SetChildIndex(this.resultPkNeg, 0);
            this.Controls.SetChildIndex(this.labelBottomOfGraph, 0);
            this.Controls.SetChildIndex(this.timePlot1, 0);
            this.Controls.SetChildIndex(this.tecVerticalOffset, 0);
            this.Controls.SetChildIndex(this.tecYMax, 0);
            this.Controls.SetChildIndex(this.triggerIndicator, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.Controls.SetChildIndex(this.buttonAutoscale, 0);
            this.Controls.SetChildIndex(this.traceReadoutControl, 0);
            this.Controls.SetChildIndex(this.freqErrorReadout, 0);
            this.ResumeLayout(false);

        }
        #endregion Initialization

        #region Properties
        /// <summary>
        /// Gets the collection of traces.
        /// </summary>
        public override ITraceParametersCollection Traces
        {
            get 
            { 
                // Reads the cached parameters, so it reflects the last value given to the
                // Parameters setter.
                return parameters.GenericTraces; 
            }
        }

        /// <summary>
        /// Sets the markers.
        /// </summary>
        public IMarkers Markers
        {
            set
            {
                markers = value;

                // Storing the markers and forwarding them to the plot together keeps the cached
                // copy and the plot's copy the same.
                timePlot1.Markers = markers;
            }
        }

        /// <summary>
        /// Sets the parameters.
        /// </summary>
        protected IAnalogDemodVsTimeParameters Parameters
        {
            set
            {
                parameters = value;

                // The order matters here: graph settings and scaling are given to the plot before
                // the full parameter object, so the plot already has its axis ranges when it
                // receives the parameters.
                timePlot1.GraphParameters = parameters.Graph;
                // Vertical bottom, top and window and horizontal start, scale and window go in one
                // call, so both axes change together.
                timePlot1.SetScaling(parameters.BottomOfGraph, parameters.TopOfGraph, parameters.VerticalAxisWindow,
                                          parameters.HorizontalStart, parameters.HorizontalScale, parameters.HorizontalAxisWindow);
                timePlot1.Parameters = value;

                // Each entry control is bound to the parameter it edits: horizontal scale and
                // start below the plot, vertical offset and top of graph on the left.
                tecHorizScale.Parameter = parameters.HorizontalScale;
                tecHorizOffset.Parameter = parameters.HorizontalStart;
                tecVerticalOffset.Parameter = parameters.VerticalOffset;
                tecYMax.Parameter = parameters.TopOfGraph;
                // Bottom of graph is only shown, so the label gets it as a read-only setting; if
                // that cast fails, the label receives null.
                labelBottomOfGraph.Parameter = parameters.BottomOfGraph as IReadOnlyNumericSetting;
                traceReadoutControl.TraceCollection = parameters.GenericTraces;
                traceReadoutControl.Parameters = parameters;
                
                // A new control panel is built every time Parameters is set, replacing the
                // reference returned by MeasurementControlPanel; the base hook returns null.
                controlPanel = CreateControlPanel(parameters, systemParameters);
                // The autoscale button is given both the vertical autoscale action and the
                // time-scale reset action.
                buttonAutoscale.SetAutoScaleParameters(parameters.VerticalAutoScale, parameters.ResetTimeScale);
            }
        }
        #endregion Properties

        #region Other Methods

        /// <summary>
        /// Set the view's results.
        /// </summary>
        /// <param name="results">The Pm_VsTime results.</param>
        /// <param name="traceResults">Trace information for all the traces.</param>
        public void SetResults(IAnalogDemodVsTimeResults results, params TimePlot.TraceInformation[] traceResults)
        {
            // Cached so later members can use the latest results without asking the measurement
            // again.
            this.results = results;
            timePlot1.Results = results;

            // The trigger indicator was linked to timePlot1 as its main plot in
            // InitializeComponent, so this position is drawn against the plot's time axis.
            triggerIndicator.TriggerPosition = results.TriggerPosition;
            // One renderer is made per TraceInformation passed in the params array; PmVsTimeView
            // passes a single entry built from its trace parameters and result trace.
            timePlot1.CreateTraceRenderers(traceResults);
            resultPkPls.Result = results.PkPls;
            resultPkNeg.Result = results.PkNeg;
            // The RMS readout shows whichever value RMS_or_TotalAM carries.
            resultRMS.Result = results.RMS_or_TotalAM;
            resultPkPk.Result = results.PkPk;
            // The detection type is set before the offset value, so the readout knows which kind
            // of frequency error it is about to display.
            freqErrorReadout.FrequencyErrorType = results.CarrierFrequencyDetectionOut;
            freqErrorReadout.FrequencyError = results.FrequencyOffsetOut;
            // Markers are taken again from the system parameters on every new result and pushed
            // through the Markers setter to the plot.
            Markers = systemParameters.Markers;

            // Default measurement results thumbnail to the negative peak.
            ResultsTimeWindow.SetSelectedResults(results.PkNeg);
            // The trace readout gets the whole results object last, after the plot and scalar
            // readouts have been updated.
            traceReadoutControl.Result = results;
        }

        /// <summary>
        /// Create the Control Panel.
        /// </summary>
        /// <param name="parameters">The measurement's parameters.</param>
        /// <param name="systemParameters">The system parameters.</param> 
        /// <returns>The correct Control Panel.</returns>
        protected virtual ControlPanel CreateControlPanel(IAnalogDemodVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            // Derived views override this; PmVsTimeView builds a PMControlPanel and gives it the
            // measurement id and the system markers.
            return null;
        }

        /// <summary>
        /// Gets the control panel for the window.
        /// </summary>
        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                // Holds the panel built at the last Parameters assignment, or null before any
                // assignment.
                return controlPanel;
            }
        }
        #endregion Other Methods

        #region Event Handlers

        /// <summary>
        /// Opens the trace tab of the control panel if the trace readout control is clicked.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event arguments.</param>
        private void traceReadoutControl_Click(object sender, EventArgs e)
        {
            // Panels that have no traces tab make this cast yield null, and then only the control
            // panel is opened.
            IControlPanelWithTracesTab cpTrace = controlPanel as IControlPanelWithTracesTab;
            if (cpTrace != null)
            {
                cpTrace.ShowTraceTab();
            }
            // The measurement control panel is opened through the MDI parent, cast to
            // AnalysisWindow, and this happens whether or not the trace tab was selected.
            AnalysisWindow aw = MdiParent as AnalysisWindow;
                        aw.OpenMeasurementControlPanel();
        }
                #endregion Event Handlers

        #region Data

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Controls

        /// <summary>
        /// Trace readout for the time plot.
        /// </summary>
        private AnalogDemodTraceReadoutControl traceReadoutControl;

        /// <summary>
        /// Top of graph entry.
        /// </summary>
        private UnstackedTEC tecYMax;

        /// <summary>
        /// The Negative peak result.
        /// </summary>
        private ScalarResultsControl resultPkNeg;

        /// <summary>
        /// The overall RMS result.
        /// </summary>
        private ScalarResultsControl resultRMS;

        /// <summary>
        /// A "RMS:" label.
        /// </summary>
        private System.Windows.Forms.Label labelRms;

        /// <summary>
        /// The measurement info that defines what this VsTime measurement is doing and shares across hte VsTime measured concepts.
        /// </summary>
        private IAnalogDemodVsTimeMeasurementInformation m_measurementInfo;

        /// <summary>
        /// The Lancer system parameters. Keeping this handy because it is referenced a few times in this class.
        /// </summary>
        private ILancerAnalysisParameters systemParameters;

        /// <summary>
        /// A "-Pk:" label
        /// </summary>
        private System.Windows.Forms.Label labelPkNeg;

        /// <summary>
        /// The Peak to Peak (+/- pk) result.
        /// </summary>
        private ScalarResultsControl resultPkPk;

        /// <summary>
        /// A "Pk-Pk:" label.
        /// </summary>
        private System.Windows.Forms.Label labelPkPk;

        /// <summary>
        /// The time plot renderer for the demodulated baseband waveform.
        /// </summary>
        private SignalVsTimeTimePlot timePlot1;

        /// <summary>
        /// Unstacked TEC control for the X axis offset position.
        /// </summary>
        private UnstackedTEC tecHorizOffset;

        /// <summary>
        /// Unstacked TEC for a the X axis scale.
        /// </summary>
        private UnstackedTEC tecHorizScale;

        /// <summary>
        /// To enter the vertical offset of the time plot
        /// </summary>
        private LeftStackedTEC tecVerticalOffset;

        /// <summary>
        /// to display the Graph Bottom value
        /// </summary>
        private ParameterLabel labelBottomOfGraph;

        /// <summary>
        /// The autoscale button.
        /// </summary>
        private AutoScaleButton buttonAutoscale;

        /// <summary>
        /// The trigger indicator.
        /// </summary>
        private TimePlotTriggerIndicator triggerIndicator;

        /// <summary>
        /// A "+Pk:" label.
        /// </summary>
        private Label labelPkpls;

        /// <summary>
        /// The Positive peak result.
        /// </summary>
        private ScalarResultsControl resultPkPls;

        /// <summary>
        /// The carrier center frequency offset readout.
        /// </summary>
        private FrequencyOffsetReadoutControl freqErrorReadout;
        #endregion Controls

        #region None Controls

        /// <summary>
        /// Markers are accessed in multiple methods, so temp we can reduce calls to the base controller.
        /// </summary>
        private IMarkers markers;

        /// <summary>
        /// Variable storing the measurement type's id for the future.
        /// </summary>
        public string m_measurementId;

        /// <summary>
        /// Parameters are accessed in multiple methods, so temp we can reduce calls to the base controller.
        /// </summary>
        private IAnalogDemodVsTimeParameters parameters;

        /// <summary>
        /// Results are accessed in multiple methods, so temp we can reduce calls to the base controller.
        /// </summary>
        private IAnalogDemodVsTimeResults results;

        /// <summary>
        /// The ControlPanel - defined by the derived classes.
        /// </summary>
        private ControlPanel controlPanel;
        #endregion None Controls
        #endregion Data
    }
}
