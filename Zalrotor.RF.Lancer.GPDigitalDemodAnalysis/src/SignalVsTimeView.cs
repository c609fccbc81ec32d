/*
 * Builds the time-domain plot views for the digital demodulation analysis: a plot with knob-edited
 * vertical and time scaling, an autoscale button, a frequency-offset readout, a Q-offset readout
 * and a trigger indicator. The base view's constructor wires the plot to the measurement and, when
 * present, to the Lancer status conditions. Subclasses then call the Parameters setter, which
 * binds every control to its parameter object and rebuilds the control panel through the virtual
 * CreateControlPanel. After that, SetResults pushes each new result into the plot and readouts.
 * The frequency view draws one trace and the IQ view draws two.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class SignalVsTimeView : RSAView
    {
        /// <summary>
        /// Owned by the designer layout; Dispose releases it only on the disposing path.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private FrequencyOffsetReadoutControl freqErrorReadout;
        private UnstackedTEC tecHorizScale;
        private UnstackedTEC tecYMax;
        private LeftStackedTEC tecVerticalOffset;
        private ParameterLabel labelBottomOfGraph;
        private AutoScaleButton buttonAutoscale;
        private UnstackedTEC tecHorizOffset;
        /// <summary>
        /// Drawn in the strip just under the plot; InitializeComponent links it to timePlot1 as its
        /// MainPlot, so its markers line up with the plot's time axis.
        /// </summary>
        private TimePlotTriggerIndicator triggerIndicator;
        private SignalVsTimePlot timePlot1;
        /// <summary>
        /// Protected so IQVsTimeView can set its Q-trace enable and removed-offset state.
        /// </summary>
        protected QoffsetRemovedReadoutControl QoffsetRemovedReadout;
        private IMarkers markers;
        private ISignalVsTimeParameters parameters;
        private ISignalVsTimeResults results;
        private ControlPanel controlPanel;
        /// <summary>
        /// Shared digital demod analysis parameters; they supply the time scale, time offset, time
        /// window and time-scale reset used by this view.
        /// </summary>
        private IGPDigitalDemodParameters ddAnalysis;
        private ILancerAnalysisParameters systemParameters;

        /// <summary>
        /// Kept so the Parameters setter can hand it to CreateControlPanel.
        /// </summary>
        protected ISignalVsTimeMeasurementInformation measInfo;

        /// <summary>
        /// Builds and places the child controls. Each SetChildIndex(…, 0) call moves its control to
        /// the front of the z-order, so the last one, tecHorizScale, ends frontmost. The inherited
        /// optimizedIndicator is reordered along with the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tecHorizScale = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecYMax = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecVerticalOffset = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.labelBottomOfGraph = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.buttonAutoscale = new Zalrotor.RF.RSA.HI.AutoScaleButton();
            this.tecHorizOffset = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.triggerIndicator = new Zalrotor.RF.Lancer.PluginsShared.TimePlotTriggerIndicator();
            this.timePlot1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.SignalVsTimePlot();
            this.freqErrorReadout = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.FrequencyOffsetReadoutControl();
            this.QoffsetRemovedReadout = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.QoffsetRemovedReadoutControl();
            this.SuspendLayout();
            // tecHorizScale
            this.tecHorizScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tecHorizScale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecHorizScale.KnobIcon = true;
            this.tecHorizScale.LabelText = "Scale:";
            this.tecHorizScale.Location = new System.Drawing.Point(242, 148);
            this.tecHorizScale.Name = "tecHorizScale";
            this.tecHorizScale.Size = new System.Drawing.Size(140, 19);
            this.tecHorizScale.TabIndex = 8;
            this.tecHorizScale.TabStop = false;
            this.tecHorizScale.TextBoxVisible = false;
            // tecYMax
            this.tecYMax.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecYMax.KnobIcon = true;
            this.tecYMax.LabelText = "";
            this.tecYMax.Location = new System.Drawing.Point(0, 24);
            this.tecYMax.Name = "tecYMax";
            this.tecYMax.Size = new System.Drawing.Size(96, 19);
            this.tecYMax.TabIndex = 2;
            this.tecYMax.TabStop = false;
            this.tecYMax.TextBoxVisible = false;
            // tecVerticalOffset
            this.tecVerticalOffset.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tecVerticalOffset.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecVerticalOffset.KnobIcon = true;
            this.tecVerticalOffset.LabelText = "Position:";
            this.tecVerticalOffset.Location = new System.Drawing.Point(0, 70);
            this.tecVerticalOffset.Name = "tecVerticalOffset";
            this.tecVerticalOffset.Size = new System.Drawing.Size(96, 38);
            this.tecVerticalOffset.TabIndex = 3;
            this.tecVerticalOffset.TabStop = false;
            this.tecVerticalOffset.TextBoxVisible = false;
            // labelBottomOfGraph
            this.labelBottomOfGraph.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));            
            this.labelBottomOfGraph.Location = new System.Drawing.Point(0, 122);
            this.labelBottomOfGraph.Name = "labelBottomOfGraph";
            this.labelBottomOfGraph.Size = new System.Drawing.Size(96, 19);
            this.labelBottomOfGraph.TabIndex = 4;
            // buttonAutoscale
            this.buttonAutoscale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAutoscale.Location = new System.Drawing.Point(4, 146);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            this.buttonAutoscale.TabIndex = 6;
            this.buttonAutoscale.Text = "Autoscale";
            // tecHorizOffset
            this.tecHorizOffset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));            
            this.tecHorizOffset.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecHorizOffset.KnobIcon = true;
            this.tecHorizOffset.LabelText = "Position:";
            this.tecHorizOffset.Location = new System.Drawing.Point(96, 148);
            this.tecHorizOffset.Name = "tecHorizOffset";
            this.tecHorizOffset.Size = new System.Drawing.Size(160, 19);
            this.tecHorizOffset.TabIndex = 7;
            this.tecHorizOffset.TabStop = false;
            this.tecHorizOffset.TextBoxVisible = false;
            // triggerIndicator
            this.triggerIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.triggerIndicator.Location = new System.Drawing.Point(96, 140);
            this.triggerIndicator.MainPlot = this.timePlot1;
            this.triggerIndicator.Name = "triggerIndicator";
            this.triggerIndicator.Size = new System.Drawing.Size(282, 7);
            this.triggerIndicator.TabIndex = 17;
            this.triggerIndicator.Text = "timePlotTriggerIndicator1";
            // timePlot1
            this.timePlot1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.timePlot1.Location = new System.Drawing.Point(96, 26);
            this.timePlot1.Name = "timePlot1";
            this.timePlot1.Size = new System.Drawing.Size(282, 114);
            this.timePlot1.TabIndex = 16;
            this.timePlot1.TabStop = false;
            this.timePlot1.Text = "timePlot1";
            // freqErrorReadout
            this.freqErrorReadout.Location = new System.Drawing.Point(40, 0);
            this.freqErrorReadout.Name = "freqErrorReadout";
            this.freqErrorReadout.Size = new System.Drawing.Size(184, 26);
            this.freqErrorReadout.TabIndex = 1;
            this.freqErrorReadout.Text = "Freq Offset:";
            this.freqErrorReadout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // QoffsetRemovedReadout
            this.QoffsetRemovedReadout.Anchor =((System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.QoffsetRemovedReadout.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.QoffsetRemovedReadout.Location = new System.Drawing.Point(278, 1);
            this.QoffsetRemovedReadout.Name = "QoffsetRemovedReadout";
            this.QoffsetRemovedReadout.Size = new System.Drawing.Size(104, 23);
            this.QoffsetRemovedReadout.TabIndex = 18;
            this.QoffsetRemovedReadout.Text = "Q offset removed";
            this.QoffsetRemovedReadout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // SignalVsTimeView
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 186);
            this.Controls.Add(this.tecHorizScale);
            this.Controls.Add(this.triggerIndicator);
            this.Controls.Add(this.timePlot1);
            this.Controls.Add(this.tecHorizOffset);
            this.Controls.Add(this.buttonAutoscale);
            this.Controls.Add(this.labelBottomOfGraph);
            this.Controls.Add(this.tecVerticalOffset);
            this.Controls.Add(this.tecYMax);
            this.Controls.Add(this.freqErrorReadout);
            this.Controls.Add(this.QoffsetRemovedReadout);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SignalVsTimeView";
            this.Controls.SetChildIndex(this.QoffsetRemovedReadout, 0);
            this.Controls.SetChildIndex(this.freqErrorReadout, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.Controls.SetChildIndex(this.tecYMax, 0);
            this.Controls.SetChildIndex(this.tecVerticalOffset, 0);
            this.Controls.SetChildIndex(this.labelBottomOfGraph, 0);
            this.Controls.SetChildIndex(this.buttonAutoscale, 0);
            this.Controls.SetChildIndex(this.tecHorizOffset, 0);
            this.Controls.SetChildIndex(this.timePlot1, 0);
            this.Controls.SetChildIndex(this.triggerIndicator, 0);
            this.Controls.SetChildIndex(this.tecHorizScale, 0);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// This parameterless constructor only builds the controls. Parameters, results and the
        /// control panel stay unset.
        /// </summary>
        public SignalVsTimeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fields are assigned before any Parameters setter runs, because subclasses set Parameters
        /// in their own constructors after this one returns, and that setter reads measInfo,
        /// ddAnalysis and systemParameters.
        /// </summary>
        public SignalVsTimeView(IRSASystem system, IMeasurement measurement, int viewId, ISignalVsTimeMeasurementInformation measInfo)
            : base(system, measurement, viewId)
        {
            InitializeComponent();

            this.measInfo = measInfo;
            // Read here, before any Parameters setter, because that setter takes the time-axis
            // parameters from it.
            this.ddAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(measurement.Analysis);            
            // Tags the plot with this measurement's identifier.
            timePlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier);
            // The as cast yields null when the analysis's system parameters are not Lancer ones,
            // and then the synchronization and status setup below is skipped.
            this.systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            if (systemParameters != null)
            {
                // Result synchronization and the status conditions are set up only when the
                // analysis exposes Lancer system parameters.
                timePlot1.ResultsToSynchronize = GetResultsConsumedParameter(measurement);

                IFilteredStatusConditions filterStatus = systemParameters.StatusManager.GetFilteredConditionsInterface();
                // The status conditions are filtered to this measurement's identifier, so the plot
                // only reflects conditions for this measurement.
                filterStatus.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);

                this.timePlot1.StatusConditions = filterStatus;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Standard dispose pattern: the managed container is released only on an explicit
            // Dispose, never from the finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Traces is valid only after Parameters has been set.
        /// </summary>
        public override ITraceParametersCollection Traces
        {
            get { return this.parameters.GenericTraces; }
        }

        public IMarkers Markers
        {
            // Write-only. The markers are stored and also forwarded to the plot, which draws them.
            set  {
                this.markers = value;

                this.timePlot1.Markers = markers;
            }
        }
        protected ISignalVsTimeParameters Parameters
        {
            set
            {
                this.parameters = value;
                // Graph display parameters go to the plot before the scaling is set.
                this.timePlot1.GraphParameters = this.parameters.Graph;

                // The vertical axis comes from this view's parameters, but the time axis comes
                // from the shared digital demod analysis parameters. Views built on the same
                // analysis therefore share horizontal scale and position.
                this.timePlot1.SetScaling(this.parameters.BottomOfGraph,
                    this.parameters.TopOfGraph,
                    this.parameters.VerticalAxisWindow,
                        this.ddAnalysis.TimeOffset,
                        this.ddAnalysis.TimeScale,
                        this.ddAnalysis.TimeAxisWindow);

                // The knob controls hold the parameter objects themselves, so a knob edit changes
                // the shared parameter directly. The two time knobs therefore move the time axis
                // of every view on this analysis.
                this.tecHorizScale.Parameter = this.ddAnalysis.TimeScale;
                this.tecHorizOffset.Parameter = this.ddAnalysis.TimeOffset;
                this.tecVerticalOffset.Parameter = this.parameters.VerticalOffset;
                this.tecYMax.Parameter = this.parameters.TopOfGraph;
                // The bottom of the graph appears only as a label, with no knob. Position and
                // top-of-graph are the editable vertical settings.
                this.labelBottomOfGraph.Parameter = this.parameters.BottomOfGraph;

                // Autoscale works in two parts: this view's vertical autoscale, plus a reset of
                // the shared time scale.
                this.buttonAutoscale.SetAutoScaleParameters(
                    this.parameters.VerticalAutoScale,
                        this.ddAnalysis.ResetTimeScale);

                // The control panel is rebuilt every time Parameters is set. In this class
                // CreateControlPanel returns null, so MeasurementControlPanel stays null unless a
                // subclass overrides it.
                this.controlPanel= this.CreateControlPanel(this.measInfo, this.ddAnalysis, this.parameters,this.systemParameters);
            }
        }

        /// <summary>
        /// Receives one TraceInformation per drawn trace, each pairing trace settings with a result
        /// trace: FrequencyVsTimeView passes one and IQVsTimeView passes two. The plot renderers
        /// are rebuilt from them on every call.
        /// </summary>
        public void SetResults(ISignalVsTimeResults results, params TimePlot.TraceInformation[] traceResults)
        {
            this.results = results;

            this.timePlot1.CreateSignalVsTimeRenderers(results, traceResults);
            this.freqErrorReadout.FrequencyErrorType = results.FrequencyErrorType;
            this.freqErrorReadout.FrequencyError = results.FrequencyError;
            // The Q offset text is cleared on every result. IQVsTimeView sets IsRemovedQOffset
            // only after calling SetResults, so the order there matters.
            this.QoffsetRemovedReadout.Text = "";

            // The inherited results time window gets the frequency-error result as its selection.
            this.ResultsTimeWindow.SetSelectedResults(results.FrequencyError);
            // Moves the trigger mark to the position reported with this result.
            this.triggerIndicator.TriggerPosition = results.TriggerPosition;

            // Markers are reassigned from the system parameters on every result, not only once at
            // construction.
            this.Markers = systemParameters.Markers;
        }

        /// <summary>
        /// The base returns null, so the base view has no control panel. Both subclasses override
        /// this to build their own panel.
        /// </summary>
        protected virtual ControlPanel CreateControlPanel(ISignalVsTimeMeasurementInformation measInfo,IGPDigitalDemodParameters analysisParams, ISignalVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            return null;
        }

        /// <summary>
        /// Returns the panel built by the most recent Parameters set, or null before any set.
        /// </summary>
        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                return this.controlPanel;
            }
        }
    }

    /// <summary>
    /// Frequency-vs-time view: a single trace, a frequency control panel, and parameters and
    /// results read from a FrequencyVsTimeMeasurement.
    /// </summary>
    internal class FrequencyVsTimeView : SignalVsTimeView
    {
        /// <summary>
        /// Filled once by the static constructor and returned as the same array on every
        /// Information read.
        /// </summary>
        private static MeasurementViewInformation[] s_infos;

        public FrequencyVsTimeView(IRSASystem system, IMeasurement measurement, int viewId) :
            base(system, measurement, viewId, new FrequencyVsTimeInformation())
        {
            // Window title comes from the shared static view information.
            this.Text = FrequencyVsTimeInformation.Information.DisplayName;

            FrequencyVsTimeMeasurement fvt = measurement as FrequencyVsTimeMeasurement;
            // Parameters must be set before results, because FrequencyResults reads
            // m_freqParameters to pair trace settings with the result trace.
            this.FrequencyParameters = fvt.Parameters;
            this.FrequencyResults = fvt.Results;
        }

        ISignalVsTimeParameters m_freqParameters;
        /// <summary>
        /// Keeps a copy of the parameters so FrequencyResults can pair the trace settings, then
        /// runs the base setter. Through the override, that setter builds a
        /// SignalVsTimeControlPanel.
        /// </summary>
        public ISignalVsTimeParameters FrequencyParameters
        {
            set
            {
                m_freqParameters = value;
                this.Parameters = value;
            }
        }

        public ISignalVsTimeResults FrequencyResults
        {
            set
            {
                // This view has exactly one trace: the frequency result trace with its own trace
                // settings.
                TimePlot.TraceInformation[] traceInfo = new TimePlot.TraceInformation[1];
                traceInfo[0] = new Zalrotor.RF.Lancer.PluginsShared.TimePlot.TraceInformation(this.m_freqParameters.TraceParams, value.ResultTrace);

                this.SetResults(value,traceInfo);
            }
        }

        /// <summary>
        /// The view publishes exactly one information entry, the frequency-vs-time one.
        /// </summary>
        static FrequencyVsTimeView()
        {
            s_infos = new MeasurementViewInformation[1];
            s_infos[0] = FrequencyVsTimeInformation.Information;
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }


        protected override ControlPanel CreateControlPanel(ISignalVsTimeMeasurementInformation measInfo, IGPDigitalDemodParameters analysisParams, ISignalVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            return new SignalVsTimeControlPanel(measInfo, analysisParams, parameters, systemParameters);
        }

    }

    internal class IQVsTimeView : SignalVsTimeView
    {
        private static MeasurementViewInformation[] s_infos;

        public IQVsTimeView(IRSASystem system, IMeasurement measurement, int viewId) :
            base(system, measurement, viewId, new IQVsTimeInformation())
        {
            this.Text = IQVsTimeInformation.Information.DisplayName;

            IQVsTimeMeasurement iqvt = measurement as IQVsTimeMeasurement;
            // Parameters must be set before results, because IQResults reads m_iqParameters.
            this.IQParameters = iqvt.Parameters;
            this.IQResults = iqvt.Results;
        }

        /// <summary>
        /// Typed as IIQVsTimeParameters so the ITrace and QTrace settings are reachable, which the
        /// base ISignalVsTimeParameters does not expose.
        /// </summary>
        IIQVsTimeParameters m_iqParameters;
        public IIQVsTimeParameters IQParameters
        {
            set
            {
                m_iqParameters = value;
                this.Parameters = value;

                // The readout is told whether the user enabled the Q trace.
                this.QoffsetRemovedReadout.QTraceUserCheckEnable = value.QTrace.Enable;
            }
        }

        public IIQVsTimeResults IQResults
        {
            set
            {
                TimePlot.TraceInformation[] traceInfo = new TimePlot.TraceInformation[2];
                traceInfo[0] = new Zalrotor.RF.Lancer.PluginsShared.TimePlot.TraceInformation(this.m_iqParameters.ITrace, value.ITrace);
                traceInfo[1] = new Zalrotor.RF.Lancer.PluginsShared.TimePlot.TraceInformation(this.m_iqParameters.QTrace, value.QTrace);

                this.SetResults(value, traceInfo);
                // This runs after SetResults, which clears the readout text, so the
                // removed-Q-offset state is the last thing written.
                this.QoffsetRemovedReadout.IsRemovedQOffset = value.IsRemovedQOffset;
            }
        }

        /// <summary>
        /// The view publishes exactly one information entry, the IQ-vs-time one.
        /// </summary>
        static IQVsTimeView()
        {
            s_infos = new MeasurementViewInformation[1];
            s_infos[0] = IQVsTimeInformation.Information;
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }

        protected override ControlPanel CreateControlPanel(ISignalVsTimeMeasurementInformation measInfo, IGPDigitalDemodParameters analysisParams, ISignalVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            // The IQ control panel needs the IQ-specific parameters, so the generic parameters are
            // cast to IIQVsTimeParameters here.
            IIQVsTimeParameters iqParameters = parameters as IIQVsTimeParameters;
            // If the cast fails, the IQ panel receives null parameters.
            return new IQVsTimeControlPanel(measInfo, analysisParams, iqParameters, systemParameters);
        }

    }
}
