/*
 * Shows an analog-demodulated signal against time, with peak, RMS and peak-to-peak readouts, a
 * frequency offset readout and a trigger marker under the plot. The view gets its data from
 * outside: the owner assigns Parameters to bind the plot scaling and knob controls, then calls
 * SetResults for each new result set. Traces and MeasurementControlPanel both read state stored by
 * the Parameters setter, so they reflect whichever parameters object was assigned last. SetResults
 * also reads the markers from the system parameters that the constructor stored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Time-domain view for an analog-demodulated measurement. The constructor wires status and
    /// synchronization, the Parameters setter binds the controls, and SetResults pushes each new
    /// result set to the plot and readouts.
    /// </summary>
    internal class AnalogDemodVsTimeView : RSAView
    {
        /// <summary>
        /// This constructor does not call InitializeComponent, so none of the child controls exist
        /// after it.
        /// </summary>
        public AnalogDemodVsTimeView()
        {
        }

        /// <summary>
        /// viewId goes only to the base view. The measurement supplies the identifier used for the
        /// plot, the status filter and m_measurementId, and it also supplies the system parameters.
        /// </summary>
        public AnalogDemodVsTimeView(Zalrotor.RF.RSA.Shared.IRSASystem system, IMeasurement measurement, int viewId, IAnalogDemodVsTimeMeasurementInformation measurementInformation)
            :base(system, measurement, viewId)
        {
            // Controls must exist before the constructor configures timePlot1.
            InitializeComponent();
            m_measurementInfo = measurementInformation;

            this.timePlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier);

            // A failed cast leaves systemParameters null, and the object is still passed to
            // CreateControlPanel and read by SetResults.
            this.systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            if (this.systemParameters != null)
            {
                // Results synchronization is set up only when the system parameters are Lancer
                // analysis parameters.
                this.timePlot1.ResultsToSynchronize = base.GetResultsConsumedParameter(measurement);
            }

            // The filtered conditions interface comes from the shared status manager of the
            // measurement's analysis.
            Zalrotor.RF.RSA.Shared.IFilteredStatusConditions filteredIface = measurement.Analysis.SystemParameters.StatusManager.GetFilteredConditionsInterface();
            // The status conditions are filtered to this measurement's identifier, so the plot
            // shows only conditions raised for it.
            filteredIface.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            this.timePlot1.StatusConditions = filteredIface;

            m_measurementId = measurement.Type.MeasurementIdentifier;
        }

        protected override void Dispose(bool disposing)
        {
            // components holds only designer-created components. The child controls are disposed
            // through the base class.
            if( disposing && (this.components != null) )
            {
                this.components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support ? do not modify
        /// the contents of this method with the code editor.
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
            this.resultPkPk_2 = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.label_PkPk_2 = new System.Windows.Forms.Label();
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
            this.optimizedIndicator.Size = new System.Drawing.Size(15, 24);
            // 
            // tecHorizOffset
            // 
            this.tecHorizOffset.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.tecHorizOffset.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tecHorizOffset.KnobIcon = true;
            this.tecHorizOffset.LabelText = "Position:";
            this.tecHorizOffset.Location = new System.Drawing.Point(112, 150);
            this.tecHorizOffset.Name = "tecHorizOffset";
            this.tecHorizOffset.Size = new System.Drawing.Size(136, 19);
            this.tecHorizOffset.TabIndex = 7;
            this.tecHorizOffset.TabStop = false;
            this.tecHorizOffset.TextBoxVisible = false;
            // 
            // tecHorizScale
            // 
            this.tecHorizScale.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right));
            this.tecHorizScale.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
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
            this.tecYMax.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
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
            this.tecVerticalOffset.Anchor = (AnchorStyles)((AnchorStyles.Left));
            this.tecVerticalOffset.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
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
            this.labelPkNeg.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.labelPkNeg.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelPkNeg.Location = new System.Drawing.Point(93, 170);
            this.labelPkNeg.Name = "labelPkNeg";
            this.labelPkNeg.Size = new System.Drawing.Size(26, 20);
            this.labelPkNeg.TabIndex = 9;
            this.labelPkNeg.Text = "-Pk:";
            this.labelPkNeg.TextAlign = ContentAlignment.MiddleRight;
            // 
            // resultPkNeg
            // 
            this.resultPkNeg.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.resultPkNeg.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.resultPkNeg.Location = new System.Drawing.Point(118, 170);
            this.resultPkNeg.Name = "resultPkNeg";
            this.resultPkNeg.Result = null;
            this.resultPkNeg.Size = new System.Drawing.Size(61, 20);
            this.resultPkNeg.TabIndex = 10;
            this.resultPkNeg.Text = "-- ";
            this.resultPkNeg.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // resultRMS
            // 
            this.resultRMS.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.resultRMS.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.resultRMS.Location = new System.Drawing.Point(32, 151);
            this.resultRMS.Name = "resultRMS";
            this.resultRMS.Result = null;
            this.resultRMS.Size = new System.Drawing.Size(61, 20);
            this.resultRMS.TabIndex = 12;
            this.resultRMS.Text = "-- ";
            this.resultRMS.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelRms
            // 
            this.labelRms.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.labelRms.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelRms.Location = new System.Drawing.Point(-1, 151);
            this.labelRms.Name = "labelRms";
            this.labelRms.Size = new System.Drawing.Size(32, 20);
            this.labelRms.TabIndex = 11;
            this.labelRms.Text = "RMS:";
            this.labelRms.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // resultPkPk
            // 
            this.resultPkPk.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.resultPkPk.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.resultPkPk.Location = new System.Drawing.Point(332, 170);
            this.resultPkPk.Name = "resultPkPk";
            this.resultPkPk.Result = null;
            this.resultPkPk.Size = new System.Drawing.Size(61, 20);
            this.resultPkPk.TabIndex = 14;
            this.resultPkPk.Text = "-- ";
            this.resultPkPk.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelPkPk
            // 
            this.labelPkPk.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.labelPkPk.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelPkPk.Location = new System.Drawing.Point(296, 170);
            this.labelPkPk.Name = "labelPkPk";
            this.labelPkPk.Size = new System.Drawing.Size(37, 20);
            this.labelPkPk.TabIndex = 13;
            this.labelPkPk.Text = "Pk-Pk:";
            this.labelPkPk.TextAlign = ContentAlignment.MiddleRight;
            this.labelPkPk.Click += new System.EventHandler(this.labelPkPk_Click);
            // 
            // resultPkPk_2
            // 
            this.resultPkPk_2.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.resultPkPk_2.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.resultPkPk_2.Location = new System.Drawing.Point(230, 170);
            this.resultPkPk_2.Name = "resultPkPk_2";
            this.resultPkPk_2.Result = null;
            this.resultPkPk_2.Size = new System.Drawing.Size(61, 20);
            this.resultPkPk_2.TabIndex = 16;
            this.resultPkPk_2.Text = "-- ";
            this.resultPkPk_2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label_PkPk_2
            // 
            this.label_PkPk_2.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.label_PkPk_2.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label_PkPk_2.Location = new System.Drawing.Point(183, 170);
            this.label_PkPk_2.Name = "label_PkPk_2";
            this.label_PkPk_2.Size = new System.Drawing.Size(47, 20);
            this.label_PkPk_2.TabIndex = 15;
            this.label_PkPk_2.Text = "Pk-Pk/2:";
            this.label_PkPk_2.TextAlign = ContentAlignment.MiddleCenter;
            this.label_PkPk_2.Click += new System.EventHandler(this.label_PkPk_2_Click);
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.buttonAutoscale.FlatStyle = FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.buttonAutoscale.Location = new System.Drawing.Point(3, 128);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            this.buttonAutoscale.TabIndex = 6;
            this.buttonAutoscale.Text = "Autoscale";
            // 
            // labelBottomOfGraph
            // 
            this.labelBottomOfGraph.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.labelBottomOfGraph.Location = new System.Drawing.Point(0, 106);
            this.labelBottomOfGraph.Name = "labelBottomOfGraph";
            this.labelBottomOfGraph.Size = new System.Drawing.Size(96, 19);
            this.labelBottomOfGraph.TabIndex = 4;
            // 
            // labelPkpls
            // 
            this.labelPkpls.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.labelPkpls.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelPkpls.Location = new System.Drawing.Point(-2, 170);
            this.labelPkpls.Name = "labelPkpls";
            this.labelPkpls.Size = new System.Drawing.Size(30, 20);
            this.labelPkpls.TabIndex = 9;
            this.labelPkpls.Text = "+Pk:";
            this.labelPkpls.TextAlign = ContentAlignment.MiddleRight;
            // 
            // resultPkPls
            // 
            this.resultPkPls.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.resultPkPls.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.resultPkPls.Location = new System.Drawing.Point(27, 170);
            this.resultPkPls.Name = "resultPkPls";
            this.resultPkPls.Result = null;
            this.resultPkPls.Size = new System.Drawing.Size(61, 20);
            this.resultPkPls.TabIndex = 10;
            this.resultPkPls.Text = "-- ";
            this.resultPkPls.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // traceReadoutControl
            // 
            this.traceReadoutControl.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.traceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.traceReadoutControl.Location = new System.Drawing.Point(127, 0);
            this.traceReadoutControl.Name = "traceReadoutControl";
            this.traceReadoutControl.Size = new System.Drawing.Size(251, 24);
            this.traceReadoutControl.TabIndex = 1;
            this.traceReadoutControl.Click += new System.EventHandler(this.traceReadoutControl_Click);
            // 
            // freqErrorReadout
            // 
            this.freqErrorReadout.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.freqErrorReadout.Location = new System.Drawing.Point(21, 0);
            this.freqErrorReadout.Name = "freqErrorReadout";
            this.freqErrorReadout.Size = new System.Drawing.Size(196, 26);
            this.freqErrorReadout.TabIndex = 1;
            this.freqErrorReadout.Text = "Freq Offset:";
            this.freqErrorReadout.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // triggerIndicator
            // 
            this.triggerIndicator.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.triggerIndicator.Location = new System.Drawing.Point(96, 143);
            this.triggerIndicator.MainPlot = this.timePlot1;
            this.triggerIndicator.Name = "triggerIndicator";
            this.triggerIndicator.Size = new System.Drawing.Size(282, 7);
            this.triggerIndicator.TabIndex = 17;
            this.triggerIndicator.Text = "timePlotTriggerIndicator1";
            // 
            // timePlot1
            // 
            this.timePlot1.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.timePlot1.Location = new System.Drawing.Point(96, 26);
            this.timePlot1.Name = "timePlot1";
            this.timePlot1.Parameters = null;
            this.timePlot1.Results = null;
            this.timePlot1.Size = new System.Drawing.Size(282, 117);
            this.timePlot1.TabIndex = 5;
            this.timePlot1.TabStop = false;
            this.timePlot1.Text = "timePlot1";
            // 
            // AnalogDemodVsTimeView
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
            this.Controls.Add(this.labelRms);
            this.Controls.Add(this.resultRMS);
            this.Controls.Add(this.resultPkNeg);
            this.Controls.Add(this.labelPkNeg);
            this.Controls.Add(this.resultPkPls);
            this.Controls.Add(this.labelPkpls);
            this.Controls.Add(this.label_PkPk_2);
            this.Controls.Add(this.resultPkPk_2);
            this.Controls.Add(this.labelPkPk);
            this.Controls.Add(this.resultPkPk);
            this.Controls.Add(this.tecHorizScale);
            this.Controls.Add(this.tecHorizOffset);
            this.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "AnalogDemodVsTimeView";
            this.Text = "SignalVsTimeBase";
            this.Controls.SetChildIndex(this.tecHorizOffset, 0);
            this.Controls.SetChildIndex(this.tecHorizScale, 0);
            this.Controls.SetChildIndex(this.resultPkPk, 0);
            this.Controls.SetChildIndex(this.labelPkPk, 0);
            this.Controls.SetChildIndex(this.resultPkPk_2, 0);
            this.Controls.SetChildIndex(this.label_PkPk_2, 0);
            this.Controls.SetChildIndex(this.labelPkpls, 0);
            this.Controls.SetChildIndex(this.resultPkPls, 0);
            this.Controls.SetChildIndex(this.labelPkNeg, 0);
            this.Controls.SetChildIndex(this.resultPkNeg, 0);
            this.Controls.SetChildIndex(this.resultRMS, 0);
            this.Controls.SetChildIndex(this.labelRms, 0);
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

        /// <summary>
        /// The trace collection is read from the parameters object on each get, so it follows the
        /// latest Parameters assignment.
        /// </summary>
        public override ITraceParametersCollection Traces
        {
            get
            {
                return this.parameters.GenericTraces;
            }
        }

        /// <summary>
        /// The markers are stored and forwarded to the plot. The property has only a setter, and
        /// SetResults assigns it on every update.
        /// </summary>
        public IMarkers Markers
        {
            set
            {
                this.markers = value;
                this.timePlot1.Markers = this.markers;
            }
        }

        protected IAnalogDemodVsTimeParameters Parameters
        {
            set
            {
                this.parameters = value;

                this.timePlot1.GraphParameters = this.parameters.Graph;

                // Axis limits and the horizontal window are read from the parameters here,
                // together with GraphParameters. Swapping in a new parameters object must go
                // through this setter for the plot to rescale.
                this.timePlot1.SetScaling(
                    this.parameters.BottomOfGraph,
                    this.parameters.TopOfGraph,
                    this.parameters.VerticalAxisWindow,
                    this.parameters.HorizontalStart,
                    this.parameters.HorizontalScale,
                    this.parameters.HorizontalAxisWindow);

                // The knob controls are bound to the same parameter objects passed to SetScaling,
                // so knob edits act on the values the plot scales by.
                this.tecHorizScale.Parameter = this.parameters.HorizontalScale;
                this.tecHorizOffset.Parameter = this.parameters.HorizontalStart;
                this.tecVerticalOffset.Parameter = this.parameters.VerticalOffset;
                // The top of the graph gets a knob control, while the bottom of the graph is shown
                // through a ParameterLabel only.
                this.tecYMax.Parameter = this.parameters.TopOfGraph;

                this.labelBottomOfGraph.Parameter = this.parameters.BottomOfGraph;

                // The readout is given both the generic trace collection and the whole parameters
                // object.
                this.traceReadoutControl.TraceCollection = this.parameters.GenericTraces;
                this.traceReadoutControl.Parameters = this.parameters;
                // The control panel is rebuilt every time Parameters is assigned, so
                // MeasurementControlPanel always reflects the latest parameters object. It is null
                // unless a subclass overrides CreateControlPanel.
                this.controlPanel = CreateControlPanel(this.parameters, this.systemParameters);

                // The autoscale button takes the vertical autoscale and time-scale reset
                // parameters from the same parameters object.
                this.buttonAutoscale.SetAutoScaleParameters(this.parameters.VerticalAutoScale, this.parameters.ResetTimeScale);
            }
        }

        /// <summary>
        /// Each call replaces the stored results and refreshes the trigger indicator, the trace
        /// renderers, the five scalar readouts, the frequency offset readout, the markers, the
        /// results time window and the trace readout, in that order.
        /// </summary>
        public void SetResults(IAnalogDemodVsTimeResults results, params Zalrotor.RF.Lancer.PluginsShared.TimePlot.TraceInformation[] traceResults)
        {
            this.results = results;

            // The trigger indicator was linked to timePlot1 as its MainPlot, so this position is
            // drawn against the plot's time axis.
            triggerIndicator.TriggerPosition = results.TriggerPosition;
            // Trace renderers are recreated from the supplied trace list on every results update.
            // An empty params array leaves the plot with no traces.
            timePlot1.CreateTraceRenderers(traceResults);

            // Each scalar readout is given its result object.
            resultPkPls.Result = results.PkPls;
            resultPkNeg.Result = results.PkNeg;
            // RMS_or_TotalAM is shown in the RMS readout under the fixed "RMS:" label.
            resultRMS.Result = results.RMS_or_TotalAM;
            resultPkPk.Result = results.PkPk;
            resultPkPk_2.Result = results.PkPk_2;

            // The readout gets the carrier detection type and the offset value as two separate
            // properties.
            freqErrorReadout.FrequencyErrorType = results.CarrierFrequencyDetectionOut;
            freqErrorReadout.FrequencyError = results.FrequencyOffsetOut;
            // The system's current markers are reassigned on each results update, so marker
            // changes reach the plot without a separate hook.
            Markers = this.systemParameters.Markers;

            // The results time window is pointed at the -Pk result of this update.
            ResultsTimeWindow.SetSelectedResults(results.PkNeg);

            // The trace readout is given the whole results object rather than single values.
            traceReadoutControl.Result = results;
        }

        /// <summary>
        /// The base view has no settings panel. Subclasses return one built from these parameters,
        /// and it is called only from the Parameters setter.
        /// </summary>
        protected virtual ControlPanel CreateControlPanel(IAnalogDemodVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            return null;
        }

        /// <summary>
        /// This is the panel built by the latest Parameters assignment. It is null before any
        /// assignment, and it stays null unless a subclass overrides CreateControlPanel.
        /// </summary>
        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                return this.controlPanel;
            }
        }

        /// <summary>
        /// The handler is wired to the trace readout's Click event in InitializeComponent. It first
        /// picks the trace tab where the panel supports one, then asks the MDI parent to open the
        /// measurement control panel.
        /// </summary>
        private void traceReadoutControl_Click(object sender, EventArgs e)
        {
            // The trace tab is selected only when the panel implements IControlPanelWithTracesTab.
            // Otherwise the panel opens on whatever tab it last showed.
            IControlPanelWithTracesTab panel  = this.controlPanel as IControlPanelWithTracesTab;
            if (panel != null)
            {
                panel.ShowTraceTab();
            }
            // The cast yields null when the MDI parent is not an AnalysisWindow.
            AnalysisWindow window = this.MdiParent as AnalysisWindow;
            window.OpenMeasurementControlPanel();
        }

        private void label_PkPk_2_Click(object sender, EventArgs e)
        {

        }

        private void labelPkPk_Click(object sender, EventArgs e)
        {

        }

        #region Fields

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private AnalogDemodTraceReadoutControl traceReadoutControl;
        private Zalrotor.RF.RSA.HI.UnstackedTEC tecYMax;
        private Zalrotor.RF.RSA.HI.ScalarResultsControl resultPkNeg;
        private ScalarResultsControl resultRMS;
        private Label labelRms;
        private IAnalogDemodVsTimeMeasurementInformation m_measurementInfo;
        private Zalrotor.RF.RSA.HI.UnstackedTEC tecHorizOffset;
        /// <summary>
        /// This field is null when the measurement's system parameters are not
        /// ILancerAnalysisParameters.
        /// </summary>
        private ILancerAnalysisParameters systemParameters;
        private Zalrotor.RF.RSA.HI.UnstackedTEC tecHorizScale;
        private Label labelPkNeg;
        private Zalrotor.RF.RSA.HI.LeftStackedTEC tecVerticalOffset;
        /// <summary>
        /// The plot is configured in the constructor, in the Parameters setter and in SetResults,
        /// and the trigger indicator also refers to it.
        /// </summary>
        private Zalrotor.RF.Lancer.GPAnalogDemod.SignalVsTimeTimePlot timePlot1;
        private ScalarResultsControl resultPkPk;
        private Label labelPkPk;
        private ScalarResultsControl resultPkPk_2;
        private Label label_PkPk_2;
        private ParameterLabel labelBottomOfGraph;
        private AutoScaleButton buttonAutoscale;
        /// <summary>
        /// This holds the markers last assigned through the Markers setter.
        /// </summary>
        private Zalrotor.RF.RSA.Shared.IMarkers markers;
        private TimePlotTriggerIndicator triggerIndicator;
        private Label labelPkpls;
        private ScalarResultsControl resultPkPls;
        private FrequencyOffsetReadoutControl freqErrorReadout;

        /// <summary>
        /// The measurement identifier is set once in the constructor from measurement.Type.
        /// </summary>
        public string m_measurementId;

        /// <summary>
        /// This is assigned only through the Parameters setter and read by Traces.
        /// </summary>
        private IAnalogDemodVsTimeParameters parameters;
        private IAnalogDemodVsTimeResults results;

        /// <summary>
        /// This is rebuilt by each Parameters assignment and returned by MeasurementControlPanel.
        /// </summary>
        private ControlPanel controlPanel;

        #endregion
    }
}
