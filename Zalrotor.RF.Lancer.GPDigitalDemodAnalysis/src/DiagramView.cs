/*
 * Hosts a diagram plot with scale, position, autoscale and frequency-offset controls for a digital
 * demodulation measurement, and derived views choose the plot type, control panel and traces. The
 * system constructor builds the plot through the virtual GetDiagramPlot and sets up result
 * synchronization and status filtering. A derived constructor then assigns Parameters, which
 * scales the plot, binds the knobs and builds the control panel, and after that calls SetResults
 * with its traces. Both setters write to diagramPlot1, so only the system constructor leaves the
 * view able to use them.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

using WaveForms = System.Collections.Generic.List<Zalrotor.RF.RSA.Shared.IWaveformResult>;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class DiagramView : RSAView
    {
        private IMarkers markers;
        private IDiagramParameters parameters;
        private IDiagramResults results;
        private ControlPanel controlPanel;
        /// <summary>
        /// Created by GetDiagramPlot in the system constructor and null after the parameterless
        /// one; the Markers, Parameters and SetResults paths all dereference it.
        /// </summary>
        protected DiagramPlot diagramPlot1 = null;
        private IGPDigitalDemodParameters ddAnalysis;
        private ILancerAnalysisParameters systemParameters;
        protected IDiagramMeasurementInformation measInfo;
        /// <summary>
        /// Owned by this view and disposed with it; derived views register their change handlers
        /// here.
        /// </summary>
        protected IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();

        /// <summary>
        /// Builds only the designer controls: no plot, parameters or results are attached, so
        /// members that touch diagramPlot1 or parameters need the system constructor.
        /// </summary>
        public DiagramView()
        {
            InitializeComponent();           
        }

        public DiagramView(IRSASystem system, IMeasurement measurement,
            int viewId, IDiagramMeasurementInformation measInfo)
        : base(system, measurement, viewId)
        {
            InitializeComponent();

            this.measInfo = measInfo;

            // The plot must exist before the lines below use it. GetDiagramPlot is virtual and
            // runs here, before a derived constructor's body, so an override must not rely on
            // fields that body sets.
            this.CreateDiagramPlot();

            // Kept because the Parameters setter later reads the horizontal scale, offset and time
            // settings from it.
            ddAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(
                measurement.Analysis);
            this.diagramPlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier);

            systemParameters = measurement.Analysis.SystemParameters
                as ILancerAnalysisParameters;
            // If SystemParameters is not an ILancerAnalysisParameters, the synchronization and
            // status-condition setup below is skipped.
            if (systemParameters != null)
            {
                this.diagramPlot1.ResultsToSynchronize =
                    base.GetResultsConsumedParameter(measurement);

                // The conditions are narrowed to this measurement's identifier before the plot
                // receives them, so the plot is handed only this measurement's conditions.
                IFilteredStatusConditions conditions =
                    systemParameters.StatusManager.GetFilteredConditionsInterface();
                conditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
                this.diagramPlot1.StatusConditions = conditions;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The notify helper is released only on an explicit dispose, together with the
                // designer container.
                notifyHelper.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads parameters, so it is only usable after the Parameters setter has run.
        /// </summary>
        public override ITraceParametersCollection Traces { get { return this.parameters.GenericTraces; } }

        public IMarkers Markers 
        {
            set
            {
                this.markers = value;
                this.diagramPlot1.Markers = this.markers;
            }
        }

        /// <summary>
        /// Vertical limits come from the diagram parameters and horizontal and time settings from
        /// the shared demod parameters; the field is stored first because the control panel factory
        /// and the autoscale handler read it.
        /// </summary>
        protected IDiagramParameters Parameters
        {
            set
            {
                parameters = value;
                this.diagramPlot1.GraphParameters = this.parameters.Graph;
                this.diagramPlot1.SetScaling(this.parameters.BottomOfGraph,
                    this.parameters.TopOfGraph, this.parameters.VerticalAxisWindow,
                    ddAnalysis.DiagramHorizontalOffset, ddAnalysis.DiagramHorizontalScale,
                    ddAnalysis.DiagramHorizontalAxisWindow, ddAnalysis.TimeOffset,
                    ddAnalysis.TimeScale);

                tecHorizScale.Parameter = ddAnalysis.DiagramHorizontalScale;

                tecHorizOffset.Parameter = ddAnalysis.DiagramHorizontalOffset;

                tecVerticalOffset.Parameter = this.parameters.VerticalOffset;

                tecYMax.Parameter = this.parameters.TopOfGraph;

                // The label only displays this value; if the parameter does not implement
                // IReadOnlyNumericSetting the label receives null.
                this.labelBottomOfGraph.Parameter = this.parameters.BottomOfGraph as IReadOnlyNumericSetting;

                // Rebuilt on each assignment. The base factory returns null, so
                // MeasurementControlPanel stays null unless a derived view overrides
                // CreateControlPanel.
                controlPanel = this.CreateControlPanel(measInfo,
                    ddAnalysis, this.parameters, systemParameters);
            }
        }

        /// <summary>
        /// Builds one renderer per TraceInformation over the shared results, refreshes the
        /// frequency offset readout, points the results time window at the frequency error and
        /// attaches the system markers through the Markers setter.
        /// </summary>
        public void SetResults(IDiagramResults results, 
            params DiagramPlot.TraceInformation[] traceResults)
        {
            this.results = results;

            this.diagramPlot1.CreateTraceRenderers(results, traceResults);

            this.freqErrorReadout.FrequencyErrorType = results.FrequencyErrorType;
            this.freqErrorReadout.FrequencyError = results.FrequencyError;

            this.QoffsetRemovedReadout.Text = "";

            ResultsTimeWindow.SetSelectedResults(results.FrequencyError);
            this.Markers = systemParameters.Markers;
        }

        protected virtual ControlPanel CreateControlPanel(
            IDiagramMeasurementInformation measInfo, IGPDigitalDemodParameters analysisParams,
            IDiagramParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            return null;
        }

        public override ControlPanel MeasurementControlPanel
        {
            get { return this.controlPanel; }
        }

        /// <summary>
        /// Places the plot right of the vertical controls (x 96) and below the readout row (y 26),
        /// anchored on all four sides so it resizes with the view.
        /// </summary>
        private void CreateDiagramPlot()
        {
            this.diagramPlot1 = GetDiagramPlot();

            // 
            // diagramPlot1
            // 
            this.diagramPlot1.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.diagramPlot1.Location = new System.Drawing.Point(96, 26);
            this.diagramPlot1.Name = "diagramPlot1";
            this.diagramPlot1.Size = new System.Drawing.Size(280, 114);
            this.diagramPlot1.TabIndex = 5;
            this.diagramPlot1.TabStop = false;
            this.diagramPlot1.Text = "diagramPlot1";
            this.Controls.Add(this.diagramPlot1);
        }

        protected virtual DiagramPlot GetDiagramPlot()
        {
            return new DiagramPlot();    
        }

        /// <summary>
        /// Sets both reset flags to true so the horizontal scale and the vertical range are
        /// recomputed; clicks before Parameters is assigned do nothing.
        /// </summary>
        private void buttonAutoscale_Click(object sender, EventArgs e)
        {
            if (this.parameters != null)
            {
                ddAnalysis.ResetDiagramHorizontalScale.Value = true;
                parameters.VerticalAutoScale.Value = true;
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tecHorizScale = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecYMax = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecVerticalOffset = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.labelBottomOfGraph = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.buttonAutoscale = new Zalrotor.RF.RSA.HI.AutoScaleButton();
            this.tecHorizOffset = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.freqErrorReadout = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.FrequencyOffsetReadoutControl();
            this.QoffsetRemovedReadout = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.QoffsetRemovedReadoutControl();
            this.SuspendLayout();
            // 
            // tecHorizScale
            // 
            this.tecHorizScale.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.tecHorizScale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecHorizScale.KnobIcon = true;
            this.tecHorizScale.LabelText = "Scale:";
            this.tecHorizScale.Location = new System.Drawing.Point(242, 148);
            this.tecHorizScale.Name = "tecHorizScale";
            this.tecHorizScale.Size = new System.Drawing.Size(140, 19);
            this.tecHorizScale.TabIndex = 8;
            this.tecHorizScale.TabStop = false;
            this.tecHorizScale.TextBoxVisible = false;
            // 
            // tecYMax
            // 
            this.tecYMax.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            this.tecVerticalOffset.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecVerticalOffset.KnobIcon = true;
            this.tecVerticalOffset.LabelText = "Position:";
            this.tecVerticalOffset.Location = new System.Drawing.Point(0, 70);
            this.tecVerticalOffset.Name = "tecVerticalOffset";
            this.tecVerticalOffset.Size = new System.Drawing.Size(96, 38);
            this.tecVerticalOffset.TabIndex = 3;
            this.tecVerticalOffset.TabStop = false;
            this.tecVerticalOffset.TextBoxVisible = false;
            // 
            // labelBottomOfGraph
            // 
            this.labelBottomOfGraph.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelBottomOfGraph.Location = new System.Drawing.Point(0, 122);
            this.labelBottomOfGraph.Name = "labelBottomOfGraph";
            this.labelBottomOfGraph.Size = new System.Drawing.Size(96, 19);
            this.labelBottomOfGraph.TabIndex = 4;
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAutoscale.Location = new System.Drawing.Point(4, 146);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            this.buttonAutoscale.TabIndex = 6;
            this.buttonAutoscale.Text = "Autoscale";
            this.buttonAutoscale.Click += new System.EventHandler(this.buttonAutoscale_Click);
            // 
            // tecHorizOffset
            // 
            this.tecHorizOffset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tecHorizOffset.Enabled = false;
            this.tecHorizOffset.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecHorizOffset.KnobIcon = false;
            this.tecHorizOffset.LabelText = "Position:";
            this.tecHorizOffset.Location = new System.Drawing.Point(96, 148);
            this.tecHorizOffset.Name = "tecHorizOffset";
            this.tecHorizOffset.Size = new System.Drawing.Size(160, 19);
            this.tecHorizOffset.TabIndex = 7;
            this.tecHorizOffset.TabStop = false;
            this.tecHorizOffset.TextBoxVisible = false;
            // 
            // freqErrorReadout
            // 
            this.freqErrorReadout.Location = new System.Drawing.Point(40, 0);
            this.freqErrorReadout.Name = "freqErrorReadout";
            this.freqErrorReadout.Size = new System.Drawing.Size(184, 26);
            this.freqErrorReadout.TabIndex = 1;
            this.freqErrorReadout.Text = "Freq Offset:";
            this.freqErrorReadout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // QoffsetRemovedReadout
            // 
            this.QoffsetRemovedReadout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.QoffsetRemovedReadout.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.QoffsetRemovedReadout.Location = new System.Drawing.Point(278, 1);
            this.QoffsetRemovedReadout.Name = "QoffsetRemovedReadout";
            this.QoffsetRemovedReadout.Size = new System.Drawing.Size(104, 23);
            this.QoffsetRemovedReadout.TabIndex = 18;
            this.QoffsetRemovedReadout.Text = "Q offset removed";
            this.QoffsetRemovedReadout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DiagramView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 186);
            this.Controls.Add(this.tecHorizScale);
            this.Controls.Add(this.tecHorizOffset);
            this.Controls.Add(this.buttonAutoscale);
            this.Controls.Add(this.labelBottomOfGraph);
            this.Controls.Add(this.tecVerticalOffset);
            this.Controls.Add(this.tecYMax);
            this.Controls.Add(this.freqErrorReadout);
            this.Controls.Add(this.QoffsetRemovedReadout);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "DiagramView";
            this.Controls.SetChildIndex(this.QoffsetRemovedReadout, 0);
            this.Controls.SetChildIndex(this.freqErrorReadout, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.Controls.SetChildIndex(this.tecYMax, 0);
            this.Controls.SetChildIndex(this.tecVerticalOffset, 0);
            this.Controls.SetChildIndex(this.labelBottomOfGraph, 0);
            this.Controls.SetChildIndex(this.buttonAutoscale, 0);
            this.Controls.SetChildIndex(this.tecHorizOffset, 0);
            this.Controls.SetChildIndex(this.tecHorizScale, 0);
            this.ResumeLayout(false);
        }

        private Zalrotor.RF.RSA.HI.UnstackedTEC tecHorizScale;
        private Zalrotor.RF.RSA.HI.UnstackedTEC tecYMax;
        private Zalrotor.RF.RSA.HI.LeftStackedTEC tecVerticalOffset;
        private Zalrotor.RF.RSA.HI.ParameterLabel labelBottomOfGraph;
        private Zalrotor.RF.RSA.HI.AutoScaleButton buttonAutoscale;
        private FrequencyOffsetReadoutControl freqErrorReadout;
        private UnstackedTEC tecHorizOffset;
        /// <summary>
        /// Protected so derived views can set its Q-trace enable and removed-offset state.
        /// </summary>
        protected QoffsetRemovedReadoutControl QoffsetRemovedReadout;
        private System.ComponentModel.IContainer components;
        #endregion
    }
}
