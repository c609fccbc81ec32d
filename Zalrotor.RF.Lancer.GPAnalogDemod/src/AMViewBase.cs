/*
 * Builds a Windows Forms view that plots an AM demodulation trace against time, with knob-style
 * scale and position controls, peak and total AM readouts, a trigger indicator and an autoscale
 * button. The constructor creates the controls, then ties the plot to the measurement's
 * identifier, result synchronization and filtered status conditions. A derived view assigns
 * Parameters, which binds the plot scaling and knobs and asks the virtual CreateControlPanel for a
 * panel. It then calls SetResults with each update, which pushes trace data, scalar readouts,
 * trigger position and markers into the controls. Clicking the trace readout opens that control
 * panel in the hosting analysis window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;
using System.ComponentModel;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Base view for AM results: a time plot with scale and position controls, peak and total AM
    /// readouts, a trigger indicator and an autoscale button. Derived views supply parameters,
    /// results and the control panel.
    /// </summary>
    internal class AMViewBase : RSAView
    {
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose; the child controls are owned
        /// through the Controls collection instead.
        /// </summary>
        private IContainer components; // Required designer variable.

        private AnalogDemodTraceReadoutControl traceReadoutControl;
        private IAnalogDemodVsTimeMeasurementInformation m_measurementInfo;
        private ILancerAnalysisParameters systemParameters;
        private SignalVsTimeTimePlot timePlot1;
        private UnstackedTEC tecHorizOffset;
        private UnstackedTEC tecHorizScale;
        private AutoScaleButton buttonAutoscale;
        private ScalarResultsControl resultPkNeg;
        private Label labelPkNeg;
        private ScalarResultsControl resultPkPls;
        private Label labelPkpls;
        private Label labelRms;
        private ScalarResultsControl resultRMS;
        private UnstackedTEC tecYMax;
        private LeftStackedTEC tecVerticalOffset;
        private ParameterLabel labelBottomOfGraph;
        private Label label_PkPk_2;
        private ScalarResultsControl resultPkPk_2;
        private TimePlotTriggerIndicator triggerIndicator;
        /// <summary>
        /// Written only through the Markers setter, which forwards the same object to the plot.
        /// </summary>
        private IMarkers markers;
        /// <summary>
        /// Null until the Parameters setter runs; Traces and SetResults dereference it.
        /// </summary>
        private IAmParameters parameters;
        private IAmResults results;
        /// <summary>
        /// Stays null until Parameters is set, and remains null when CreateControlPanel returns
        /// null.
        /// </summary>
        private RSA.Shared.ControlPanel controlPanel;

        /// <summary>
        /// InitializeComponent is not called here, so every control field stays null.
        /// </summary>
        public AMViewBase()
        {
            // For designer view only

        }
        public AMViewBase(IRSASystem system, IMeasurement measurement, int viewId, IAnalogDemodVsTimeMeasurementInformation measurementInformation)
            : base(system, measurement, viewId)
        {
            // Must come before the plot is touched, because the controls are created here.
            InitializeComponent();

            m_measurementInfo = measurementInformation;

            timePlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier);

            // The cast yields null when the analysis parameters are not Lancer parameters; only
            // the synchronization step below checks for that.
            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            
            if (null != systemParameters)
            {
                timePlot1.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
            }

            // The status conditions are filtered to this measurement's identifier, so the plot
            // shows only conditions raised for this measurement.
            IFilteredStatusConditions filteredStatusConditions = measurement.Analysis.SystemParameters.StatusManager.GetFilteredConditionsInterface();
            // Reads the system parameters from the measurement directly, so this step runs even
            // when the cast above gave null.
            filteredStatusConditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            
            timePlot1.StatusConditions = filteredStatusConditions;
        }

        protected override void Dispose(bool disposing)
        {
            // The null check covers the designer constructor, where components is never created.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }		

        /// <summary>
        /// Lays the controls out in a 386 by 189 client area and wires the two click handlers. Mod
        /// Depth and its result start hidden. Each SetChildIndex call with 0 brings that control to
        /// the front, so the last one, buttonAutoscale, ends topmost. optimizedIndicator is not
        /// declared in this class and so comes from the base view.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.tecHorizOffset = new UnstackedTEC();
            this.tecHorizScale = new UnstackedTEC();
            this.resultPkNeg = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelPkNeg = new System.Windows.Forms.Label();
            this.resultPkPls = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelPkpls = new System.Windows.Forms.Label();
            this.labelRms = new System.Windows.Forms.Label();
            this.resultRMS = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.tecYMax = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecVerticalOffset = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.labelBottomOfGraph = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.buttonAutoscale = new Zalrotor.RF.RSA.HI.AutoScaleButton();
            this.label_PkPk_2 = new System.Windows.Forms.Label();
            this.resultPkPk_2 = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.triggerIndicator = new Zalrotor.RF.Lancer.PluginsShared.TimePlotTriggerIndicator();
            this.timePlot1 = new Zalrotor.RF.Lancer.GPAnalogDemod.SignalVsTimeTimePlot();
            this.traceReadoutControl = new Zalrotor.RF.Lancer.GPAnalogDemod.AnalogDemodTraceReadoutControl();
            this.SuspendLayout();

            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Size = new System.Drawing.Size(96, 24);
            // 
            // tecHorizOffset
            // 
            this.tecHorizOffset.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.tecHorizOffset.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecHorizOffset.KnobIcon = true;
            this.tecHorizOffset.LabelText = "Position:";
            this.tecHorizOffset.Location = new System.Drawing.Point(112, 150);
            this.tecHorizOffset.Name = "tecHorizOffset";
            this.tecHorizOffset.Size = new System.Drawing.Size(136, 19);
            this.tecHorizOffset.TabIndex = 6;
            this.tecHorizOffset.TabStop = false;
            this.tecHorizOffset.TextBoxVisible = false;
            // 
            // tecHorizScale
            // 
            this.tecHorizScale.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            this.tecHorizScale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecHorizScale.KnobIcon = true;
            this.tecHorizScale.LabelText = "Scale:";
            this.tecHorizScale.Location = new System.Drawing.Point(242, 150);
            this.tecHorizScale.Name = "tecHorizScale";
            this.tecHorizScale.Size = new System.Drawing.Size(144, 19);
            this.tecHorizScale.TabIndex = 7;
            this.tecHorizScale.TabStop = false;
            this.tecHorizScale.TextBoxVisible = false;
            // 
            // resultPkNeg
            // 
            this.resultPkNeg.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.resultPkNeg.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultPkNeg.Location = new System.Drawing.Point(107, 170);
            this.resultPkNeg.Name = "resultPkNeg";
            this.resultPkNeg.Result = null;
            this.resultPkNeg.Size = new System.Drawing.Size(61, 20);
            this.resultPkNeg.TabIndex = 19;
            this.resultPkNeg.Text = "-- ";
            this.resultPkNeg.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelPkNeg
            // 
            this.labelPkNeg.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.labelPkNeg.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPkNeg.Location = new System.Drawing.Point(78, 170);
            this.labelPkNeg.Name = "labelPkNeg";
            this.labelPkNeg.Size = new System.Drawing.Size(30, 20);
            this.labelPkNeg.TabIndex = 18;
            this.labelPkNeg.Text = "-AM:";
            this.labelPkNeg.TextAlign = ContentAlignment.MiddleRight;
            // 
            // resultPkPls
            // 
            this.resultPkPls.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.resultPkPls.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultPkPls.Location = new System.Drawing.Point(28, 170);
            this.resultPkPls.Name = "resultPkPls";
            this.resultPkPls.Result = null;
            this.resultPkPls.Size = new System.Drawing.Size(54, 20);
            this.resultPkPls.TabIndex = 20;
            this.resultPkPls.Text = "-- ";
            this.resultPkPls.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelPkPls
            // 
            this.labelPkpls.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.labelPkpls.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPkpls.Location = new System.Drawing.Point(-3, 170);
            this.labelPkpls.Name = "labelPkpls";
            this.labelPkpls.Size = new System.Drawing.Size(34, 20);
            this.labelPkpls.TabIndex = 17;
            this.labelPkpls.Text = "+AM:";
            this.labelPkpls.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelRms
            // 
            this.labelRms.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.labelRms.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRms.Location = new System.Drawing.Point(167, 170);
            this.labelRms.Name = "labelRms";
            this.labelRms.Size = new System.Drawing.Size(53, 20);
            this.labelRms.TabIndex = 21;
            this.labelRms.Text = "Total AM:";
            this.labelRms.TextAlign = ContentAlignment.MiddleRight;
            // 
            // resultRMS
            // 
            this.resultRMS.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.resultRMS.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultRMS.Location = new System.Drawing.Point(220, 170);
            this.resultRMS.Name = "resultRMS";
            this.resultRMS.Result = null;
            this.resultRMS.Size = new System.Drawing.Size(54, 20);
            this.resultRMS.TabIndex = 22;
            this.resultRMS.Text = "-- ";
            this.resultRMS.TextAlign = ContentAlignment.MiddleLeft;
            this.resultRMS.Click += new System.EventHandler(this.resultRMS_Click);
            
            // 
            // tecYMax
            // 
            this.tecYMax.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecYMax.KnobIcon = true;
            this.tecYMax.LabelText = "";
            this.tecYMax.Location = new System.Drawing.Point(0, 24);
            this.tecYMax.Name = "tecYMax";
            this.tecYMax.Size = new System.Drawing.Size(96, 19);
            this.tecYMax.TabIndex = 27;
            this.tecYMax.TabStop = false;
            this.tecYMax.TextBoxVisible = false;
            // 
            // tecVerticalOffset
            // 
            this.tecVerticalOffset.Anchor = AnchorStyles.Left;
            this.tecVerticalOffset.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecVerticalOffset.KnobIcon = true;
            this.tecVerticalOffset.LabelText = "Position:";
            this.tecVerticalOffset.Location = new System.Drawing.Point(0, 70);
            this.tecVerticalOffset.Name = "tecVerticalOffset";
            this.tecVerticalOffset.Size = new System.Drawing.Size(96, 38);
            this.tecVerticalOffset.TabIndex = 28;
            this.tecVerticalOffset.TabStop = false;
            this.tecVerticalOffset.TextBoxVisible = false;
            // 
            // labelBottomOfGraph
            // 
            this.labelBottomOfGraph.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.labelBottomOfGraph.Location = new System.Drawing.Point(0, 122);
            this.labelBottomOfGraph.Name = "labelBottomOfGraph";
            this.labelBottomOfGraph.Size = new System.Drawing.Size(96, 19);
            this.labelBottomOfGraph.TabIndex = 29;
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.buttonAutoscale.FlatStyle = FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAutoscale.Location = new System.Drawing.Point(4, 146);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            this.buttonAutoscale.TabIndex = 5;
            this.buttonAutoscale.Text = "Autoscale";
            // 
            // label_PkPk_2
            // 
            this.label_PkPk_2.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.label_PkPk_2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_PkPk_2.Location = new System.Drawing.Point(273, 170);
            this.label_PkPk_2.Name = "label_PkPk_2";
            this.label_PkPk_2.Size = new System.Drawing.Size(63, 20);
            this.label_PkPk_2.TabIndex = 30;
            this.label_PkPk_2.Text = "Mod Depth:";
            this.label_PkPk_2.TextAlign = ContentAlignment.MiddleRight;
            this.label_PkPk_2.Visible = false;
            // 
            // resultPkPk_2
            // 
            this.resultPkPk_2.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.resultPkPk_2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultPkPk_2.Location = new System.Drawing.Point(335, 170);
            this.resultPkPk_2.Name = "resultPkPk_2";
            this.resultPkPk_2.Result = null;
            this.resultPkPk_2.Size = new System.Drawing.Size(54, 20);
            this.resultPkPk_2.TabIndex = 31;
            this.resultPkPk_2.Text = "-- ";
            this.resultPkPk_2.TextAlign = ContentAlignment.MiddleLeft;
            this.resultPkPk_2.Visible = false;
            // 
            // triggerIndicator
            // 
            this.triggerIndicator.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            this.triggerIndicator.Location = new System.Drawing.Point(96, 143);
            this.triggerIndicator.MainPlot = this.timePlot1;
            this.triggerIndicator.Name = "triggerIndicator";
            this.triggerIndicator.Size = new System.Drawing.Size(282, 7);
            this.triggerIndicator.TabIndex = 4;
            this.triggerIndicator.TabStop = false;
            // 
            // timePlot1
            // 
            this.timePlot1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            this.timePlot1.Location = new System.Drawing.Point(96, 26);
            this.timePlot1.Name = "timePlot1";
            this.timePlot1.Parameters = null;
            this.timePlot1.Results = null;
            this.timePlot1.Size = new System.Drawing.Size(282, 117);
            this.timePlot1.TabIndex = 3;
            this.timePlot1.TabStop = false;
            this.timePlot1.Text = "timePlot1";
            // 
            // traceReadoutControl
            // 
            this.traceReadoutControl.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.traceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.traceReadoutControl.Location = new System.Drawing.Point(127, 0);
            this.traceReadoutControl.Name = "traceReadoutControl";
            this.traceReadoutControl.Size = new System.Drawing.Size(251, 24);
            this.traceReadoutControl.TabIndex = 1;
            this.traceReadoutControl.Click +=new EventHandler(traceReadoutControl_Click);
            // 
            // AMViewBase
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 189);
            this.Controls.Add(this.buttonAutoscale);
            this.Controls.Add(this.traceReadoutControl);
            this.Controls.Add(this.tecYMax);
            this.Controls.Add(this.tecVerticalOffset);
            this.Controls.Add(this.labelBottomOfGraph);
            this.Controls.Add(this.triggerIndicator);
            this.Controls.Add(this.timePlot1);
            this.Controls.Add(this.label_PkPk_2);
            this.Controls.Add(this.resultPkPk_2);
            this.Controls.Add(this.resultPkNeg);
            this.Controls.Add(this.labelPkNeg);
            this.Controls.Add(this.resultPkPls);
            this.Controls.Add(this.labelPkpls);
            this.Controls.Add(this.labelRms);
            this.Controls.Add(this.resultRMS);
            this.Controls.Add(this.tecHorizOffset);
            this.Controls.Add(this.tecHorizScale);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "AMViewBase";
            this.Text = "AM";
            this.Controls.SetChildIndex(this.tecHorizScale, 0);
            this.Controls.SetChildIndex(this.tecHorizOffset, 0);
            this.Controls.SetChildIndex(this.resultRMS, 0);
            this.Controls.SetChildIndex(this.labelRms, 0);
            this.Controls.SetChildIndex(this.labelPkpls, 0);
            this.Controls.SetChildIndex(this.resultPkPls, 0);
            this.Controls.SetChildIndex(this.labelPkNeg, 0);
            this.Controls.SetChildIndex(this.resultPkNeg, 0);
            this.Controls.SetChildIndex(this.resultPkPk_2, 0);
            this.Controls.SetChildIndex(this.label_PkPk_2, 0);
            this.Controls.SetChildIndex(this.timePlot1, 0);
            this.Controls.SetChildIndex(this.triggerIndicator, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.Controls.SetChildIndex(this.labelBottomOfGraph, 0);
            this.Controls.SetChildIndex(this.tecVerticalOffset, 0);
            this.Controls.SetChildIndex(this.tecYMax, 0);
            this.Controls.SetChildIndex(this.traceReadoutControl, 0);
            this.Controls.SetChildIndex(this.buttonAutoscale, 0);
            this.ResumeLayout(false);
        }

        public override ITraceParametersCollection Traces
        {
            get { return parameters.GenericTraces; }
        }

        public IMarkers Markers
        {
            set
            {
                markers = value;
                // The plot receives the same markers object that is stored in the field.
                timePlot1.Markers = markers;
            }
        }

        /// <summary>
        /// Sets parameters; must run before SetResults and before Traces is read, since both use
        /// the parameters field. Setting it again rebinds every control and replaces the control
        /// panel.
        /// </summary>
        protected IAmParameters Parameters
        {
            set 
            {
                parameters = value;
                // Graph parameters are assigned before the scaling call below.
                timePlot1.GraphParameters = parameters.Graph;
                // Argument order is bottom, top, vertical window, horizontal start, horizontal
                // scale, horizontal window.
                timePlot1.SetScaling(parameters.BottomOfGraph,
                    parameters.TopOfGraph,
                    parameters.VerticalAxisWindow,
                    parameters.HorizontalStart,
                    parameters.HorizontalScale,
                    parameters.HorizontalAxisWindow);
                // The knobs and the bottom label are bound to the same parameter properties that
                // were passed to SetScaling.
                tecHorizScale.Parameter = parameters.HorizontalScale;
                tecHorizOffset.Parameter = parameters.HorizontalStart;
                tecVerticalOffset.Parameter = parameters.VerticalOffset;
                tecYMax.Parameter = parameters.TopOfGraph;
                labelBottomOfGraph.Parameter = parameters.BottomOfGraph;
                traceReadoutControl.TraceCollection = parameters.GenericTraces;
                // The readout gets both the trace collection and the whole parameter set.
                traceReadoutControl.Parameters = parameters;

                // Hookup measurement control panel now that we have the parameters.
                controlPanel = CreateControlPanel(parameters, systemParameters);

                // Set autoscale parameters
                buttonAutoscale.SetAutoScaleParameters(parameters.VerticalAutoScale, parameters.ResetTimeScale);
            }
        }

        /// <summary>
        /// Expects the parameters to be set first: the trace renderers are rebuilt on every call
        /// and the markers are read from the system parameters.
        /// </summary>
        public void SetResults(IAmResults results, params TimePlot.TraceInformation[] traceResults)
        {
            this.results = results;

                // With no trace information passed, traceResults is an empty array.
                timePlot1.CreateTraceRenderers(traceResults);

            // The indicator draws against timePlot1, which was assigned as its MainPlot.
            triggerIndicator.TriggerPosition = results.TriggerPosition;
            resultPkPls.Result = results.PkPls;
            resultPkNeg.Result = results.PkNeg;
            resultRMS.Result = results.RMS_or_TotalAM;
            // Set even though this readout and its label start hidden.
            resultPkPk_2.Result = results.PkPk_2;

            // Markers are taken again from the system parameters on every results update, not kept
            // from construction.
            Markers = systemParameters.Markers;

            // The results time window follows the negative peak result.
            ResultsTimeWindow.SetSelectedResults(results.PkNeg);
            // The readout receives the whole results object, not only a single trace.
            traceReadoutControl.Result = results;
        }

        /// <summary>
        /// Allows derived classes to provide their own control panel instance.
        /// </summary>
        /// <param name="parameters">The measurement parameters.</param>
        /// <returns>A control panel, or null if a derived class is not providing one.</returns>
        protected virtual ControlPanel CreateControlPanel(IAnalogDemodVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            // With this default, MeasurementControlPanel returns null and the readout click skips
            // the traces tab.
            return null;
        }

        public override ControlPanel MeasurementControlPanel
        {
            // Returns whatever the last Parameters assignment produced.
            get { return controlPanel; }
        }

        /// <summary>
        /// Wired to traceReadoutControl.Click in InitializeComponent.
        /// </summary>
        void traceReadoutControl_Click(object sender, EventArgs e)
        {
            // Only panels that have a traces tab switch to it; the panel is opened whether or not
            // the switch happened.
            IControlPanelWithTracesTab tracesControlPanel = controlPanel as IControlPanelWithTracesTab;

            if (tracesControlPanel != null)
                tracesControlPanel.ShowTraceTab();

            // Expects the view to be hosted in an AnalysisWindow; the cast result is used without
            // a null check.
            AnalysisWindow analysisForm = MdiParent as AnalysisWindow;

            analysisForm.OpenMeasurementControlPanel();
        }

        private void resultRMS_Click(object sender, EventArgs e)
        {

        }
    }
}
