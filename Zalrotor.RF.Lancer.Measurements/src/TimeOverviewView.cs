/*
 * Builds the Time Overview view: a plot with trigger, results-timeline and time-window indicators,
 * a time-window edit control, a power scale control, horizontal position and scale readouts, and
 * an autoscale button. The constructor creates the controls first. It then passes each one the
 * analysis timing from the measurement's system parameters, the measurement's parameters and
 * results, the markers, and status conditions filtered to this measurement. Setting the parameters
 * also builds the control panel that MeasurementControlPanel returns. The static constructor
 * publishes the single view-information entry.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

#endregion

namespace Zalrotor.RF.Lancer.Measurements
{
    public class TimeOverviewView : RSAView
    {
        #region Private vars

        private TimeOverviewPlot timeOverviewPlot;
        private TimeDomainResultsTimeLine resultsTimeLine;
        private TimePlotTriggerIndicator triggerIndicator;
        private TimeOverviewTimeWindowsIndicator timeWindowsIndicator;
        private TimeWindowEditControl timeWindowEditControl;
        private PowerVerticalControl powerVerticalControl1;
        private UnstackedTEC tecHorizOffset;
        private UnstackedTEC tecHorizScale;
        private AutoScaleButton buttonAutoscale;
        private IContainer components;
        private static readonly MeasurementViewInformation[] s_infos;
        private IMarkers markers;
        private ITimeOverviewParameters parameters;
        private ITimeOverviewResults results;
        private TimeOverviewMeasurement timeOverviewMeasurement;
        private ILancerAnalysisParameters systemParameters;
        private TimeOverviewControlPanel timeOverviewControlPanel;
        #endregion

        #region Constructor

        /// <summary>
        /// Does not call InitializeComponent, so no child controls exist and no parameters or
        /// results are assigned.
        /// </summary>
        public TimeOverviewView()
        {
        }

        /// <summary>
        /// Constructor for the TimeOverviewView class.
        /// </summary>
        public TimeOverviewView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
        {
            // Must run first, because every assignment below writes into the controls created
            // here.
            InitializeComponent();

            // The lines below expect a TimeOverviewMeasurement and ILancerAnalysisParameters,
            // since both results are dereferenced without checks.
            timeOverviewMeasurement = measurement as TimeOverviewMeasurement;
            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;

            // Update the plot's analysis timing structge
            timeOverviewPlot.AnalysisTimingParameters = systemParameters.AnalysisTiming;

            // Update the window indicator's analysis timing structure
            timeWindowsIndicator.AnalysisTimingParameters = systemParameters.AnalysisTiming;

            // Update the window background's analysis timing structure
            timeWindowEditControl.AnalysisTimingParameters = systemParameters.AnalysisTiming;

            // Update the timeline's map ot the timing structure
            resultsTimeLine.ResultsTimeWindow = systemParameters.AnalysisTiming.PrimaryMeasurementResultsTimeWindow;

            // Runs after systemParameters is set, because this setter builds the control panel
            // from both the parameters and systemParameters.
            Parameters = timeOverviewMeasurement.Parameters;

            // The setter reads TriggerPosition and PowerTrace from the results, so both must be
            // available at construction.
            Results = timeOverviewMeasurement.Results;

            timeOverviewPlot.ResultsToSynchronize = GetResultsConsumedParameter(measurement);

            Markers = systemParameters.Markers;

            // The plot gets a status-conditions view narrowed to this measurement's identifier,
            // not the full condition set.
            var filteredConditions = systemParameters.StatusManager.GetFilteredConditionsInterface();
            filteredConditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            timeOverviewPlot.StatusConditions = filteredConditions;
        }

        static TimeOverviewView()
        {
            // One entry, copied from TimeOverviewMeasurement.Information.
            s_infos = new MeasurementViewInformation[1];
            s_infos[0] = TimeOverviewMeasurement.Information;
        }

        public static IMeasurementViewInformation[] Information
        {
            // Returns the same static array on every call, so all callers share it.
            get { return s_infos; }
        }

        #endregion

        #region Component Designer Methods

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            tecHorizOffset = new UnstackedTEC();
            tecHorizScale = new UnstackedTEC();
            powerVerticalControl1 = new PowerVerticalControl();
            buttonAutoscale = new AutoScaleButton();
            timeWindowEditControl = new TimeWindowEditControl();
            timeWindowsIndicator = new TimeOverviewTimeWindowsIndicator();
            timeOverviewPlot = new TimeOverviewPlot();
            triggerIndicator = new TimePlotTriggerIndicator();
            resultsTimeLine = new TimeDomainResultsTimeLine();
            SuspendLayout();
            // 
            // tecHorizOffset
            // 
            tecHorizOffset.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
            tecHorizOffset.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            tecHorizOffset.KnobIcon = true;
            tecHorizOffset.LabelText = "Position:";
            tecHorizOffset.Location = new Point(96, 170);
            tecHorizOffset.Name = "tecHorizOffset";
            tecHorizOffset.Size = new Size(168, 19);
            tecHorizOffset.TabIndex = 8;
            tecHorizOffset.TabStop = false;
            tecHorizOffset.TextBoxVisible = false;
            // 
            // tecHorizScale
            // 
            tecHorizScale.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            tecHorizScale.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            tecHorizScale.KnobIcon = true;
            tecHorizScale.LabelText = "Scale:";
            tecHorizScale.Location = new Point(264, 170);
            tecHorizScale.Name = "tecHorizScale";
            tecHorizScale.Size = new Size(136, 19);
            tecHorizScale.TabIndex = 9;
            tecHorizScale.TabStop = false;
            tecHorizScale.TextBoxVisible = false;
            // 
            // powerVerticalControl1
            // 
            powerVerticalControl1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            powerVerticalControl1.Location = new Point(0, 40);
            powerVerticalControl1.Name = "powerVerticalControl1";
            powerVerticalControl1.Size = new Size(96, 117);
            powerVerticalControl1.TabIndex = 2;
            powerVerticalControl1.TabStop = false;
            // 
            // buttonAutoscale
            // 
            buttonAutoscale.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
            buttonAutoscale.FlatStyle = FlatStyle.System;
            buttonAutoscale.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            buttonAutoscale.Location = new Point(4, 166);
            buttonAutoscale.Name = "buttonAutoscale";
            buttonAutoscale.Size = new Size(72, 22);
            buttonAutoscale.TabIndex = 7;
            buttonAutoscale.Text = "Autoscale";
            // 
            // timeWindowEditControl
            // 
            timeWindowEditControl.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            timeWindowEditControl.Location = new Point(4, 8);
            timeWindowEditControl.Name = "timeWindowEditControl";
            timeWindowEditControl.Size = new Size(380, 24);
            timeWindowEditControl.TabIndex = 1;
            timeWindowEditControl.ReadoutControlClicked += new EventHandler(timeWindowEditControl_ReadoutControlClicked);
            // 
            // timeWindowsIndicator
            // 
            timeWindowsIndicator.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            timeWindowsIndicator.Location = new Point(96, 36);
            timeWindowsIndicator.MainPlot = timeOverviewPlot;
            timeWindowsIndicator.Name = "timeWindowsIndicator";
            timeWindowsIndicator.Size = new Size(280, 8);
            timeWindowsIndicator.TabIndex = 3;
            timeWindowsIndicator.TabStop = false;
            // 
            // timeOverviewPlot
            // 
            timeOverviewPlot.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            timeOverviewPlot.ForeColor = Color.White;
            timeOverviewPlot.Location = new Point(96, 44);
            timeOverviewPlot.Name = "timeOverviewPlot";
            timeOverviewPlot.Parameters = null;
            timeOverviewPlot.Results = null;
            timeOverviewPlot.Size = new Size(280, 111);
            timeOverviewPlot.TabIndex = 4;
            timeOverviewPlot.TabStop = false;
            timeOverviewPlot.Text = "timeOverviewPlot";
            // 
            // triggerIndicator
            // 
            triggerIndicator.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
            triggerIndicator.Location = new Point(96, 159);
            triggerIndicator.MainPlot = timeOverviewPlot;
            triggerIndicator.Name = "triggerIndicator";
            triggerIndicator.Size = new Size(280, 7);
            triggerIndicator.TabIndex = 6;
            triggerIndicator.TabStop = false;
            triggerIndicator.Text = "6";
            // 
            // resultsTimeLine
            // 
            resultsTimeLine.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
            resultsTimeLine.Location = new Point(96, 155);
            resultsTimeLine.MainPlot = timeOverviewPlot;
            resultsTimeLine.Name = "resultsTimeLine";
            resultsTimeLine.Size = new Size(280, 8);
            resultsTimeLine.TabIndex = 5;
            resultsTimeLine.TabStop = false;
            // 
            // TimeOverviewView
            // 
            AutoScaleBaseSize = new Size(6, 15);
            ClientSize = new Size(386, 190);
            Controls.Add(tecHorizScale);
            Controls.Add(tecHorizOffset);
            Controls.Add(powerVerticalControl1);
            Controls.Add(timeWindowEditControl);
            Controls.Add(timeWindowsIndicator);
            Controls.Add(triggerIndicator);
            Controls.Add(resultsTimeLine);
            Controls.Add(timeOverviewPlot);
            Controls.Add(buttonAutoscale);
            Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            Name = "TimeOverviewView";
            Text = "Time Overview";
            Controls.SetChildIndex(buttonAutoscale, 0);
            Controls.SetChildIndex(optimizedIndicator, 0);
            Controls.SetChildIndex(timeOverviewPlot, 0);
            Controls.SetChildIndex(resultsTimeLine, 0);
            Controls.SetChildIndex(triggerIndicator, 0);
            Controls.SetChildIndex(timeWindowsIndicator, 0);
            Controls.SetChildIndex(timeWindowEditControl, 0);
            Controls.SetChildIndex(powerVerticalControl1, 0);
            Controls.SetChildIndex(tecHorizOffset, 0);
            Controls.SetChildIndex(tecHorizScale, 0);
            ResumeLayout(false);
        }
        #endregion

        #region Public / Protected functions

        // Clean up any resources being used.

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here; the child controls sit in Controls and
            // are handled by base.Dispose.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                // Stays null until the Parameters setter has run.
                return timeOverviewControlPanel;
            }
        }

        public override ITraceParametersCollection Traces
        {
            // Needs Parameters to have been set; otherwise parameters is null.
            get { return parameters.GenericTraces; }
        }

        public IMarkers Markers
        {
            set
            {
                markers = value;
                // Write-only: the view keeps the markers and forwards them to the plot.
                timeOverviewPlot.Markers = markers;
            }
        }

        #endregion

        #region Helper Functions

        ITimeOverviewParameters Parameters
        {
            set
            {
                // Store off a reference to the parameters and update the plot
                // to render the objects.
                parameters = value;
                // The same parameters object feeds the plot, the edit control, the power scale,
                // the readouts and the autoscale button.
                timeOverviewPlot.Parameters = parameters;
                timeWindowEditControl.OverviewControlParameter = parameters.ControlParameter;
                timeWindowEditControl.TraceCollection = parameters.GenericTraces;

                // map parameters into the power vertical control
                powerVerticalControl1.SetParameters(
                    parameters.TopOfGraph,
                    parameters.BottomOfGraph,
                    parameters.dBPerDiv,
                    parameters.PowerUnits);

                // map parameters into readout for timeline time scale
                tecHorizOffset.Parameter = parameters.HorizontalStart;
                // Both readouts bind directly to parameters, so they change as those parameters
                // change.
                tecHorizScale.Parameter =  parameters.HorizontalScale;

                buttonAutoscale.SetAutoScaleParameters(parameters.VerticalAutoScale, parameters.ResetTimeScale);

                // Create the control panel
                timeOverviewControlPanel = new TimeOverviewControlPanel(parameters, systemParameters);
                // Each call replaces the previous panel; the constructor sets parameters once.
                timeOverviewControlPanel.PanelName = "Time Overview Settings";
            }
        }

        ITimeOverviewResults Results
        {
            get
            {
                return results;
            }
            set
            {
                // The same results object goes to the plot and window indicator; the trigger
                // indicator and results time window get parts of it.
                results = value;
                timeOverviewPlot.Results = value;
                timeWindowsIndicator.Results = value;
                triggerIndicator.TriggerPosition = value.TriggerPosition;
                ResultsTimeWindow.SetSelectedResults(value.PowerTrace);
            }
        }

        /// <summary>
        /// Wired in InitializeComponent; picks the traces tab first so the panel opens on it.
        /// </summary>
        void timeWindowEditControl_ReadoutControlClicked(object sender, EventArgs e)
        {
            // Select the traces tab of the control panel, if it has one.
            if (timeOverviewControlPanel != null)
            {
                (timeOverviewControlPanel as IControlPanelWithTracesTab).ShowTraceTab();
            }
            // Open the measurement control panel
            ShowMeasurementControlPanel();
        }
        #endregion
    }
}
