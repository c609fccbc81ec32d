/*
 * Builds the error-vs-time window: a plot of the error trace over time, a frequency offset
 * readout, a trigger indicator, vertical and horizontal entry controls and an autoscale button.
 * The constructor creates the controls first. It then binds the vertical scale to the
 * measurement's own parameters and the time axis to the digital demod analysis parameters, and
 * links the plot, readouts and markers to the measurement's results. The control panel it builds
 * is returned through MeasurementControlPanel.
 */
using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// View of an error vs time measurement (EVM, magnitude error or phase error): the error trace
    /// against time on the analysis time axis, with the frequency offset readout, the vertical
    /// scale entries and the measurement's control panel.
    /// </summary>
    public class ErrorVsTimeView : RSAView
    {
        private ErrorVsTimePlot timePlot;
        private FrequencyOffsetReadoutControl freqErrorReadout;
        private UnstackedTEC tecYMax;
        private LeftStackedTEC tecVerticalOffset;
        private UnstackedTEC tecHorizOffset;
        private UnstackedTEC tecHorizScale;
        private AutoScaleButton buttonAutoscale;
        private TimePlotTriggerIndicator triggerIndicator;
        private IErrorVsTimeParameters parameters;
        private ControlPanel controlPanel;
        private ILancerAnalysisParameters systemParameters;

        public ErrorVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
        {
            // The controls are created here, so every binding below depends on this call coming
            // first.
            InitializeComponent();

            IErrorVsTimeMeasurement meas = (IErrorVsTimeMeasurement)measurement;
            IGPDigitalDemodParameters ddAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(measurement.Analysis);
            // The status filter, markers and control panel below read this value, so the system
            // parameters are expected to be ILancerAnalysisParameters.
            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            parameters = meas.Parameters;
            Text = measurement.Type.DisplayName;

            timePlot.SetMeasurementId(measurement.Type.MeasurementIdentifier);
            timePlot.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
            // Restricting the filter to this measurement's id keeps other measurements' status
            // conditions off this plot.
            IFilteredStatusConditions filterStatus = systemParameters.StatusManager.GetFilteredConditionsInterface();
            filterStatus.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            timePlot.StatusConditions = filterStatus;

            // The vertical axis is this view's; the time axis is shared by the analysis' views.
            timePlot.GraphParameters = parameters.Graph;
            timePlot.SetScaling(parameters.VerticalOffset, parameters.TopOfGraph, parameters.VerticalAxisWindow,
                ddAnalysis.TimeOffset, ddAnalysis.TimeScale, ddAnalysis.TimeAxisWindow);
            tecYMax.Parameter = parameters.TopOfGraph;
            tecVerticalOffset.Parameter = parameters.VerticalOffset;
            tecHorizOffset.Parameter = ddAnalysis.TimeOffset;
            tecHorizScale.Parameter = ddAnalysis.TimeScale;
            buttonAutoscale.SetAutoScaleParameters(parameters.VerticalAutoScale, ddAnalysis.ResetTimeScale);

            IErrorVsTimeResults results = meas.Results;
            // The renderer pairs the trace display settings with the result trace that the
            // measurement fills.
            timePlot.CreateErrorVsTimeRenderers(results, new TimePlot.TraceInformation(parameters.Traces.Trace, results.Trace));
            timePlot.Markers = systemParameters.Markers;
            freqErrorReadout.FrequencyErrorType = results.FrequencyErrorType;
            freqErrorReadout.FrequencyError = results.FrequencyError;
            ResultsTimeWindow.SetSelectedResults(results.FrequencyError);
            triggerIndicator.TriggerPosition = results.TriggerPosition;

            controlPanel = new ErrorVsTimeControlPanel(ddAnalysis, parameters, systemParameters);
        }

        public override ITraceParametersCollection Traces
        {
            get { return parameters.GenericTraces; }
        }

        public override ControlPanel MeasurementControlPanel
        {
            get { return controlPanel; }
        }

        /// <summary>
        /// Lays out a fixed 386 by 186 client area, with layout suspended while bounds are set. The
        /// plot is anchored on all sides so it stretches with the view, and the trigger indicator
        /// follows the view's bottom and both sides. In the bottom row, autoscale and position stay
        /// at the left and scale stays at the right.
        /// </summary>
        private void InitializeComponent()
        {
            timePlot = new ErrorVsTimePlot();
            freqErrorReadout = new FrequencyOffsetReadoutControl();
            tecYMax = new UnstackedTEC();
            tecVerticalOffset = new LeftStackedTEC();
            tecHorizOffset = new UnstackedTEC();
            tecHorizScale = new UnstackedTEC();
            buttonAutoscale = new AutoScaleButton();
            triggerIndicator = new TimePlotTriggerIndicator();
            SuspendLayout();
            System.Windows.Forms.AnchorStyles all = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            freqErrorReadout.SetBounds(40, 0, 184, 26);
            freqErrorReadout.Text = "Freq Offset:";
            tecYMax.SetBounds(0, 24, 96, 19);
            tecVerticalOffset.LabelText = "Position:";
            tecVerticalOffset.SetBounds(0, 70, 96, 38);
            timePlot.SetBounds(96, 26, 282, 114);
            timePlot.Anchor = all;
            triggerIndicator.MainPlot = timePlot;
            triggerIndicator.SetBounds(96, 140, 282, 7);
            triggerIndicator.Anchor = all & ~System.Windows.Forms.AnchorStyles.Top;
            buttonAutoscale.Text = "Autoscale";
            buttonAutoscale.SetBounds(4, 146, 72, 22);
            buttonAutoscale.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            tecHorizOffset.LabelText = "Position:";
            tecHorizOffset.SetBounds(96, 148, 160, 19);
            tecHorizOffset.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            tecHorizScale.LabelText = "Scale:";
            tecHorizScale.SetBounds(242, 148, 140, 19);
            tecHorizScale.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            Controls.AddRange(new System.Windows.Forms.Control[] { freqErrorReadout, tecYMax, tecVerticalOffset, timePlot, triggerIndicator, buttonAutoscale, tecHorizOffset, tecHorizScale });
            ClientSize = new System.Drawing.Size(386, 186);
            Name = "ErrorVsTimeView";
            ResumeLayout(false);
        }
    }
}
