/*
 * Shows a signal vs time measurement in a form: a plot in the middle, the top, position and bottom
 * of the vertical axis to its left, the time axis position and scale below, and a trace readout
 * above. The four-argument constructor ties the plot to the measurement's results and status
 * conditions. The Parameters setter then binds every control to the measurement's and the
 * analysis's parameters and builds the control panel. SetResults hands the plot its trace
 * renderers, trigger position and markers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// View of a signal vs time measurement (frequency, phase, I and Q): a time plot whose vertical
    /// axis follows the measurement's parameters and whose time axis follows the analysis time axis,
    /// with the max/min readouts and the trigger indicator.
    /// </summary>
    internal class SignalVsTimeView : RSAView
    {
        private SignalVsTimeTimePlot timePlot1;
        private TimePlotTriggerIndicator triggerIndicator;
        private UnstackedTEC tecYMax;
        private LeftStackedTEC tecVerticalOffset;
        private ParameterLabel labelBottomOfGraph;
        private UnstackedTEC tecHorizOffset;
        private UnstackedTEC tecHorizScale;
        private AutoScaleButton buttonAutoscale;
        private PluginsShared.TraceReadoutControl traceReadoutControl;

        private ISignalVsTimeMeasurementInformation measInfo;
        private ILancerAnalysisParameters systemParameters;
        private ISignalVsTimeParameters parameters;
        private ControlPanel controlPanel;

        public SignalVsTimeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parameterless constructor leaves systemParameters null, so the Parameters setter and
        /// SetResults work only on a view built through this constructor.
        /// </summary>
        public SignalVsTimeView(IRSASystem system, IMeasurement measurement, int viewId, ISignalVsTimeMeasurementInformation measInfo)
            : base(system, measurement, viewId)
        {
            InitializeComponent();
            this.measInfo = measInfo;
            timePlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier);
            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            timePlot1.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
            // Status conditions are filtered to this measurement's identifier, so the plot shows
            // only the conditions raised for it.
            IFilteredStatusConditions filteredConds = systemParameters.StatusManager.GetFilteredConditionsInterface();
            filteredConds.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            timePlot1.StatusConditions = filteredConds;
        }

        /// <summary>
        /// The plot spans y 26 to 140, and the trigger indicator sits right under it at y 140 with
        /// the same x and width. The time axis controls follow at y 148. The plot is anchored on
        /// all four sides, so it takes up any resize of the view.
        /// </summary>
        private void InitializeComponent()
        {
            Font font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.timePlot1 = new SignalVsTimeTimePlot();
            this.triggerIndicator = new TimePlotTriggerIndicator();
            this.tecYMax = new UnstackedTEC();
            this.tecVerticalOffset = new LeftStackedTEC();
            this.labelBottomOfGraph = new ParameterLabel();
            this.tecHorizOffset = new UnstackedTEC();
            this.tecHorizScale = new UnstackedTEC();
            this.buttonAutoscale = new AutoScaleButton();
            this.traceReadoutControl = new PluginsShared.TraceReadoutControl();
            this.SuspendLayout();
            this.traceReadoutControl.Location = new Point(0, 0);
            this.traceReadoutControl.Size = new Size(380, 24);
            this.traceReadoutControl.Click += new EventHandler(this.traceReadoutControl_Click);
            this.tecYMax.Font = font;
            this.tecYMax.Location = new Point(0, 24);
            this.tecYMax.Size = new Size(96, 19);
            this.tecYMax.TextBoxVisible = false;
            this.tecVerticalOffset.Anchor = AnchorStyles.Left;
            this.tecVerticalOffset.Font = font;
            this.tecVerticalOffset.LabelText = "Position:";
            this.tecVerticalOffset.Location = new Point(0, 70);
            this.tecVerticalOffset.Size = new Size(96, 38);
            this.tecVerticalOffset.TextBoxVisible = false;
            this.labelBottomOfGraph.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.labelBottomOfGraph.Location = new Point(0, 122);
            this.labelBottomOfGraph.Size = new Size(96, 19);
            this.buttonAutoscale.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonAutoscale.Font = font;
            this.buttonAutoscale.Location = new Point(4, 146);
            this.buttonAutoscale.Size = new Size(72, 22);
            this.buttonAutoscale.Text = "Autoscale";
            this.tecHorizOffset.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.tecHorizOffset.Font = font;
            this.tecHorizOffset.LabelText = "Position:";
            this.tecHorizOffset.Location = new Point(96, 148);
            this.tecHorizOffset.Size = new Size(160, 19);
            this.tecHorizOffset.TextBoxVisible = false;
            this.tecHorizScale.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.tecHorizScale.Font = font;
            this.tecHorizScale.LabelText = "Scale:";
            this.tecHorizScale.Location = new Point(242, 148);
            this.tecHorizScale.Size = new Size(140, 19);
            this.tecHorizScale.TextBoxVisible = false;
            this.triggerIndicator.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.triggerIndicator.Location = new Point(96, 140);
            this.triggerIndicator.MainPlot = this.timePlot1;
            this.triggerIndicator.Size = new Size(282, 7);
            this.timePlot1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.timePlot1.Location = new Point(96, 26);
            this.timePlot1.Size = new Size(282, 114);
            this.ClientSize = new Size(386, 186);
            this.Controls.Add(this.traceReadoutControl);
            this.Controls.Add(this.tecHorizScale);
            this.Controls.Add(this.triggerIndicator);
            this.Controls.Add(this.timePlot1);
            this.Controls.Add(this.tecHorizOffset);
            this.Controls.Add(this.buttonAutoscale);
            this.Controls.Add(this.labelBottomOfGraph);
            this.Controls.Add(this.tecVerticalOffset);
            this.Controls.Add(this.tecYMax);
            this.Font = font;
            this.Name = "SignalVsTimeView";
            this.ResumeLayout(false);
        }

        public override ITraceParametersCollection Traces
        {
            get { return parameters.GenericTraces; }
        }

        protected ISignalVsTimeParameters Parameters
        {
            // This must be set before Traces, MeasurementControlPanel or SetResults is used,
            // because they read parameters or controlPanel, which stay null until then. The
            // vertical scaling comes from the measurement, and the horizontal scaling from the
            // analysis-wide time axis.
            set
            {
                parameters = value;
                timePlot1.GraphParameters = parameters.Graph;
                timePlot1.SetScaling(parameters.BottomOfGraph, parameters.TopOfGraph, parameters.VerticalAxisWindow,
                    systemParameters.TimeAxisOffset, systemParameters.TimeAxisScale, systemParameters.TimeAxisWindow);
                tecHorizScale.Parameter = systemParameters.TimeAxisScale;
                tecHorizOffset.Parameter = systemParameters.TimeAxisOffset;
                tecVerticalOffset.Parameter = parameters.VerticalOffset;
                tecYMax.Parameter = parameters.TopOfGraph;
                labelBottomOfGraph.Parameter = parameters.BottomOfGraph;
                traceReadoutControl.TraceCollection = parameters.GenericTraces;
                buttonAutoscale.SetAutoScaleParameters(parameters.VerticalAutoScale, systemParameters.ResetTimeScale);
                // The panel is built through the virtual CreateControlPanel, so a derived view can
                // supply its own panel.
                controlPanel = CreateControlPanel(parameters, systemParameters);
            }
        }

        public void SetResults(ISignalVsTimeResults results, params TimePlot.TraceInformation[] traceResults)
        {
            timePlot1.CreateTraceRenderers(traceResults);
            triggerIndicator.TriggerPosition = results.TriggerPosition;
            timePlot1.Markers = systemParameters.Markers;
            ResultsTimeWindow.SetSelectedResults(results.Max);
        }

        protected virtual ControlPanel CreateControlPanel(ISignalVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            return new SignalVsTimeControlPanel(parameters, systemParameters, measInfo.MeasViewInformation.DisplayName);
        }

        public override ControlPanel MeasurementControlPanel
        {
            get { return controlPanel; }
        }

        /// <summary>
        /// The trace tab is opened only when the panel offers one; the panel is shown either way.
        /// </summary>
        private void traceReadoutControl_Click(object sender, EventArgs e)
        {
            IControlPanelWithTracesTab tabControlPanel = controlPanel as IControlPanelWithTracesTab;
            if (tabControlPanel != null)
            {
                tabControlPanel.ShowTraceTab();
            }
            ShowMeasurementControlPanel();
        }
    }
}
