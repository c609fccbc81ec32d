/*
 * Shows the Frequency Overview measurement as a plot framed by axis labels, with a trigger
 * indicator, a results timeline, a time-window indicator and a time-window editor around it. The
 * measurement constructor first builds these controls. It then passes the measurement's parameters
 * and results, and the analysis markers and status conditions, through setters that forward each
 * value to every control that uses it. The trigger indicator, the timeline and the time-window
 * indicator are all tied to the plot through MainPlot. Dispose releases the designer container and
 * the notify helper.
 */
using System;
using System.Drawing;

using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// View for the Frequency Overview measurement.
    /// </summary>
    public class FrequencyOverviewView : RSAView
    {
        /// <summary>
        /// Holds one entry, the description of this measurement's view, which the static
        /// Information property returns.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[] { 
            FrequencyOverviewMeasurement.Information
        };

        private Zalrotor.RF.RSA.Shared.IsdbNotifyHelper notifyHelper = new Zalrotor.RF.RSA.Shared.IsdbNotifyHelper();
        private Label labelYMax;
        private Label labelYMin;
        /// <summary>
        /// The plot is the hub of the view: the three indicator controls point at it through
        /// MainPlot, and all the setters below forward values into it.
        /// </summary>
        private FrequencyOverviewPlot plot;
        private Label labelXMax;
        private Label labelXMin;
        private FrequencyOverviewResultsTimeLine resultsTimeLine;
        private SpectrogramTriggerIndicator triggerIndicator;
        private Zalrotor.RF.RSA.Shared.IMarkers markers;
        private IFrequencyOverviewParameters parameters;
        private IFrequencyOverviewResults results;
        private FrequencyOverviewTimeWindowsIndicator timeWindowsIndicator;
        private TimeWindowEditControl timeWindowEditControl;
        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and the null check in Dispose
        /// skips it.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Parameterless constructor. All result, parameter and marker fields stay null.
        /// </summary>
        public FrequencyOverviewView()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="system"></param>
        /// <param name="measurement"></param>
        /// <param name="viewId"></param>
        public FrequencyOverviewView(Zalrotor.RF.RSA.Shared.IRSASystem system, Zalrotor.RF.RSA.Shared.IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
        {
            // The child controls must exist before the setters below forward values into them.
            this.InitializeComponent();
            // measurement must be a FrequencyOverviewMeasurement. Otherwise m is null and
            // m.Parameters throws.
            FrequencyOverviewMeasurement m = measurement as FrequencyOverviewMeasurement;
			// The analysis system parameters must implement ILancerAnalysisParameters. Otherwise
			// analysis is null and the next line throws.
			ILancerAnalysisParameters analysis = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            // Set before Parameters, whose setter also writes into timeWindowEditControl.
            this.timeWindowEditControl.AnalysisTimingParameters = analysis.AnalysisTiming;
            this.Parameters = m.Parameters;
            this.Results = m.Results;
            
            ILancerSystem lancerSystem = this.RSASystem as ILancerSystem;
            IGlobalHIParameters hiParams = lancerSystem.GlobalHIParameters;

            // ResultsToSynchronize receives the parameter that GetResultsConsumedParameter returns
            // for this same measurement.
            this.plot.ResultsToSynchronize = this.GetResultsConsumedParameter(measurement);
            this.Markers = analysis.Markers;
            // The plot shows only status conditions filtered to this measurement's identifier.
            IFilteredStatusConditions ic = analysis.StatusManager.GetFilteredConditionsInterface();
            ic.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            this.plot.StatusConditions = ic;
        }

        #region Properties
        /// <summary>
        /// Markers
        /// </summary>
        public IMarkers Markers
        {
            // Write-only; the markers are passed through to the plot.
            set 
            {
                this.markers = value;
                this.plot.Markers = this.markers;
            }
        }

        /// <summary>
        /// Used to gather information about this Measurement View
        /// </summary>
        public static IMeasurementViewInformation[] Information
        {
            // Returns the static array itself rather than a copy, so every caller gets the same
            // instance.
            get { return s_infos; }
        }

        /// <summary>
        /// A null value is first stored in the plot, and then the ControlParameter read throws. The
        /// plot is left updated while the edit control is not.
        /// </summary>
        private IFrequencyOverviewParameters Parameters
        {
            // One assignment feeds both the plot and the time window editor's overview control.
            set
            {
                this.parameters = value;
                this.plot.Parameters = this.parameters;
                this.timeWindowEditControl.OverviewControlParameter = this.parameters.ControlParameter;
            }
        }

        /// <summary>
        /// The three controls are updated one after another. With the parameterless constructor
        /// none of the controls exist, so this setter and the Parameters and Markers setters would
        /// throw on their first control.
        /// </summary>
        private IFrequencyOverviewResults Results
        {
            get { return this.results; }
            // The plot, timeline and time window indicator all share the same results object.
            set 
            {
                this.results = value;
                this.plot.Results = value;
                this.resultsTimeLine.Results = value;
                this.timeWindowsIndicator.Results = value;
            }
        }

        /// <summary>
        /// Gets the set of traces available for this measurement view.
        /// </summary>
        public override ITraceParametersCollection Traces
        {
            // Throws if read before Parameters has been set.
            get { return this.parameters.GenericTraces; }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The notify helper is disposed only on explicit disposal, alongside the designer
                // components.
                this.notifyHelper.Dispose();
            }

            // The base class runs in both cases: on explicit disposal and, with disposing false,
            // on finalization, after this class's own resources.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelYMax = new System.Windows.Forms.Label();
            this.labelYMin = new System.Windows.Forms.Label();
            this.plot = new FrequencyOverviewPlot();
            this.labelXMax = new System.Windows.Forms.Label();
            this.labelXMin = new System.Windows.Forms.Label();
            this.triggerIndicator = new SpectrogramTriggerIndicator();
            this.resultsTimeLine = new FrequencyOverviewResultsTimeLine();
            this.timeWindowsIndicator = new FrequencyOverviewTimeWindowsIndicator();
            this.timeWindowEditControl = new TimeWindowEditControl();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Name = "optimizedIndicator";
            // 
            // labelYMax
            // 
            this.labelYMax.Location = new System.Drawing.Point(0, 24);
            this.labelYMax.Name = "labelYMax";
            this.labelYMax.Size = new System.Drawing.Size(80, 23);
            this.labelYMax.TabIndex = 31;
            this.labelYMax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelYMin
            // 
            this.labelYMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelYMin.Location = new System.Drawing.Point(0, 144);
            this.labelYMin.Name = "labelYMin";
            this.labelYMin.Size = new System.Drawing.Size(80, 23);
            this.labelYMin.TabIndex = 32;
            this.labelYMin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // plot
            // 
            this.plot.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.plot.ForeColor = System.Drawing.Color.White;
            this.plot.Location = new System.Drawing.Point(104, 40);
            this.plot.Name = "plot";
            this.plot.Parameters = null;
            this.plot.Size = new System.Drawing.Size(264, 120);
            this.plot.TabIndex = 7;
            this.plot.TabStop = false;
            this.plot.Text = "Frequency Overview";
            // 
            // labelXMax
            // 
            this.labelXMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelXMax.Location = new System.Drawing.Point(280, 160);
            this.labelXMax.Name = "labelXMax";
            this.labelXMax.TabIndex = 33;
            this.labelXMax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelXMin
            // 
            this.labelXMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelXMin.Location = new System.Drawing.Point(80, 160);
            this.labelXMin.Name = "labelXMin";
            this.labelXMin.TabIndex = 34;
            this.labelXMin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // triggerIndicator
            // 
            this.triggerIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.triggerIndicator.Location = new System.Drawing.Point(88, 40);
            this.triggerIndicator.MainPlot = this.plot;
            this.triggerIndicator.Name = "triggerIndicator";
            this.triggerIndicator.Size = new System.Drawing.Size(12, 120);
            this.triggerIndicator.TabIndex = 35;
            // 
            // resultsTimeLine
            // 
            this.resultsTimeLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.resultsTimeLine.Location = new System.Drawing.Point(100, 40);
            this.resultsTimeLine.MainPlot = this.plot;
            this.resultsTimeLine.Name = "resultsTimeLine";
            this.resultsTimeLine.Size = new System.Drawing.Size(4, 120);
            this.resultsTimeLine.TabIndex = 36;
            // 
            // timeWindowsIndicator
            // 
            this.timeWindowsIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.timeWindowsIndicator.Location = new System.Drawing.Point(368, 40);
            this.timeWindowsIndicator.MainPlot = this.plot;
            this.timeWindowsIndicator.Name = "timeWindowsIndicator";
            this.timeWindowsIndicator.Size = new System.Drawing.Size(8, 120);
            this.timeWindowsIndicator.TabIndex = 37;
            // 
            // timeWindowEditControl
            // 
            this.timeWindowEditControl.Location = new System.Drawing.Point(8, 8);
            this.timeWindowEditControl.Name = "timeWindowEditControl";
            this.timeWindowEditControl.Size = new System.Drawing.Size(368, 24);
            this.timeWindowEditControl.TabIndex = 48;
            // 
            // FrequencyOverviewView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 186);
            this.Controls.Add(this.timeWindowEditControl);
            this.Controls.Add(this.timeWindowsIndicator);
            this.Controls.Add(this.resultsTimeLine);
            this.Controls.Add(this.triggerIndicator);
            this.Controls.Add(this.labelXMin);
            this.Controls.Add(this.labelXMax);
            this.Controls.Add(this.plot);
            this.Controls.Add(this.labelYMin);
            this.Controls.Add(this.labelYMax);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "FrequencyOverviewView";
            this.Text = "Frequency Overview";
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.Controls.SetChildIndex(this.labelYMax, 0);
            this.Controls.SetChildIndex(this.labelYMin, 0);
            this.Controls.SetChildIndex(this.plot, 0);
            this.Controls.SetChildIndex(this.labelXMax, 0);
            this.Controls.SetChildIndex(this.labelXMin, 0);
            this.Controls.SetChildIndex(this.triggerIndicator, 0);
            this.Controls.SetChildIndex(this.resultsTimeLine, 0);
            this.Controls.SetChildIndex(this.timeWindowsIndicator, 0);
            this.Controls.SetChildIndex(this.timeWindowEditControl, 0);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
