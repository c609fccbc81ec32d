/*
 * Displays a spectrum analyzer measurement as a plot framed by a power axis control, a frequency
 * axis control, a trace readout and an autoscale button. The constructor lays out the controls,
 * then, only when the measurement is an ISpectrumAnalyzerMeasurement, passes its parameters and
 * results to those controls through the private Parameters and Results setters. The Parameters
 * setter also builds the SpectrumControlPanel, which the front-panel hold handlers and the trace
 * readout click open. When the analysis system parameters are Lancer ones, the plot also gets them
 * and a status-condition feed filtered to this measurement.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements {
    public class SpectrumView : RSAView, ISupportFrontPanelSAButtons, IProvideReferencePlot {
        #region Private Data Members

        #region Component Designer generated code
        private System.ComponentModel.IContainer components = new System.ComponentModel.Container();
        private SpectrumPlot spectrumPlot;
        private TraceReadoutControl traceReadoutControl;
        private SpectrumPowerVerticalControl spectrumPowerVerticalControl1;
        private SpectrumFrequencyAxisControl frequencyAxisControl;
        private AutoScaleButton buttonAutoscale;
        #endregion

        /// <summary>
        /// One entry, the spectrum analyzer view information, which the static Information property
        /// returns.
        /// </summary>
        static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[1] { SpectrumAnalyzerMeasurement.Information };

        /// <summary>The parameters</summary>
        private ISpectrumAnalyzerParameters parameters;

        private SpectrumControlPanel spectrumControlPanel;

        /// <summary>Analysis parameters that are shared by all plugin measurements</summary>
        private ILancerAnalysisParameters m_systemParameters;

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        #endregion

        #region Construction/Destruction/Initialization

        /// <summary>
        /// Builds no child controls; only the base view is initialized.
        /// </summary>
        protected SpectrumView()
            : base() { }

        public SpectrumView(IRSASystem system, IMeasurement measurement, int viewIdentifier)
            : base(system, measurement, viewIdentifier) {
            InitializeComponent();

            // Must be assigned before Parameters is set, because that setter passes
            // m_systemParameters to the new SpectrumControlPanel; it is null when the system
            // parameters are not ILancerAnalysisParameters.
            m_systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;

            var saMeasurement = measurement as ISpectrumAnalyzerMeasurement;
            // For any other measurement type, parameters and spectrumControlPanel stay null and
            // the child controls get no data.
            if (saMeasurement != null) {
                Parameters = saMeasurement.Parameters;
                Results = saMeasurement.Results;
                spectrumPlot.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
            }

            if (m_systemParameters != null) {
                // Pass the system parameters to the plot
                spectrumPlot.AnalysisParameters = m_systemParameters;

                // Filtered status conditions display only erros and warnings from this measurement plus "All messages" from other views/measurements
                var filteredConditions = m_systemParameters.StatusManager.GetFilteredConditionsInterface();
                // Narrows the shared status conditions to this measurement's identifier before the
                // plot starts showing them.
                filteredConditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
                spectrumPlot.StatusConditions = filteredConditions;
            }
        }

        /// <summary>
        /// The view information supported by this view
        /// </summary>
        public static IMeasurementViewInformation[] Information {
            get {
                return s_infos;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Method is required to support the .NET designer.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.spectrumPlot = new SpectrumPlot();
            this.traceReadoutControl = new TraceReadoutControl();
            this.spectrumPowerVerticalControl1 = new SpectrumPowerVerticalControl();
            this.frequencyAxisControl = new SpectrumFrequencyAxisControl();
            this.buttonAutoscale = new AutoScaleButton();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Size = new System.Drawing.Size(88, 24);
            // 
            // spectrumPlot
            // 
            this.spectrumPlot.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.spectrumPlot.ForeColor = System.Drawing.Color.White;
            this.spectrumPlot.Location = new System.Drawing.Point(96, 26);
            this.spectrumPlot.Name = "spectrumPlot";
            this.spectrumPlot.Size = new System.Drawing.Size(280, 136);
            this.spectrumPlot.TabIndex = 3;
            this.spectrumPlot.TabStop = false;
            // 
            // traceReadoutControl
            // 
            this.traceReadoutControl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.traceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.traceReadoutControl.Location = new System.Drawing.Point(88, 0);
            this.traceReadoutControl.Name = "traceReadoutControl";
            this.traceReadoutControl.Size = new System.Drawing.Size(288, 24);
            this.traceReadoutControl.TabIndex = 1;
            this.traceReadoutControl.Click += new EventHandler(traceReadoutControl_Click);
            // 
            // spectrumPowerVerticalControl1
            // 
            this.spectrumPowerVerticalControl1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)));
            this.spectrumPowerVerticalControl1.Location = new System.Drawing.Point(0, 26);
            this.spectrumPowerVerticalControl1.Name = "spectrumPowerVerticalControl1";
            this.spectrumPowerVerticalControl1.Size = new System.Drawing.Size(96, 136);
            this.spectrumPowerVerticalControl1.TabIndex = 2;
            this.spectrumPowerVerticalControl1.TabStop = false;
            // 
            // frequencyAxisControl
            // 
            this.frequencyAxisControl.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.frequencyAxisControl.Location = new System.Drawing.Point(88, 162);
            this.frequencyAxisControl.Name = "frequencyAxisControl";
            this.frequencyAxisControl.Size = new System.Drawing.Size(288, 24);
            this.frequencyAxisControl.TabIndex = 5;
            this.frequencyAxisControl.TabStop = false;
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAutoscale.Location = new System.Drawing.Point(4, 162);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            this.buttonAutoscale.TabIndex = 4;
            this.buttonAutoscale.Text = "Autoscale";
            // 
            // SpectrumView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 186);
            this.Controls.Add(buttonAutoscale);
            this.Controls.Add(this.spectrumPowerVerticalControl1);
            this.Controls.Add(this.frequencyAxisControl);
            this.Controls.Add(this.traceReadoutControl);
            this.Controls.Add(this.spectrumPlot);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SpectrumView";
            this.Text = "Spectrum";
            this.Controls.SetChildIndex(this.spectrumPlot, 0);
            this.Controls.SetChildIndex(this.traceReadoutControl, 0);
            this.Controls.SetChildIndex(this.frequencyAxisControl, 0);
            this.Controls.SetChildIndex(this.spectrumPowerVerticalControl1, 0);
            this.Controls.SetChildIndex(this.buttonAutoscale, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.ResumeLayout(false);

        }
        #endregion

        #region Public Members
        #endregion

        #region Internal/Private Members

        /// <summary>
        /// Hands the same parameter set to each child control, reads value's members directly, and
        /// builds a new control panel on every assignment.
        /// </summary>
        private ISpectrumAnalyzerParameters Parameters {
            set {
                parameters = value;

                // drill down data
                this.spectrumPlot.Parameters = parameters;
                this.frequencyAxisControl.Parameters = parameters;
                this.spectrumPowerVerticalControl1.SetParameters(parameters.TopOfGraph,
                                                                parameters.BottomOfGraph,
                                                                parameters.dBPerDiv,
                                                                parameters.PowerUnits);
                this.spectrumPowerVerticalControl1.ResolutionBandwidth = parameters.ResolutionBandwidth;
                this.spectrumPowerVerticalControl1.SetVideoBandwidth(parameters.VideoBandwidth, parameters.VideoBandwidthEnable);
                this.spectrumPowerVerticalControl1.CISPRMode = parameters.CISPRMode;
                this.buttonAutoscale.SetAutoScaleParameters(parameters.VerticalAutoScale, parameters.FrequencyAutoScale);
                this.traceReadoutControl.TraceCollection = parameters.GenericTraces;                
                // Create measurement specific control panel
                spectrumControlPanel = new SpectrumControlPanel(parameters, m_systemParameters);
            }
        }

        /// <summary>
        /// The plot draws all trace waveforms, while the results time window follows only Trace1.
        /// </summary>
        private ISpectrumAnalyzerResults Results {
            set {
                this.spectrumPlot.TraceWaveforms = value;
                this.ResultsTimeWindow.SetSelectedResults(value.Trace1);
            }
        }

        /// <summary>
        /// Press moves focus to the span field on the frequency axis; hold instead opens the Freq
        /// and Span tab in the control panel.
        /// </summary>
        void ISupportFrontPanelSAButtons.SpanPress() {
            this.frequencyAxisControl.SpanFocus();
        }

        void ISupportFrontPanelSAButtons.SpanHold() {
            // Uses spectrumControlPanel, which exists only when the constructor got a spectrum
            // analyzer measurement.
            this.spectrumControlPanel.OpenFreqAndSpanTab();
            this.spectrumControlPanel.SelectSpanControl();
        }

        /// <summary>
        /// Press focuses the resolution bandwidth field; hold opens the BW tab of the control
        /// panel.
        /// </summary>
        void ISupportFrontPanelSAButtons.BWPress() {
            this.spectrumPowerVerticalControl1.ResolutionBandwidthFocus();
        }

        void ISupportFrontPanelSAButtons.BWHold() {
            this.spectrumControlPanel.OpenBWTab();
            this.spectrumControlPanel.SelectBWControl();
        }


        /// <summary>
        /// Provides access to the Plot for reference setting
        /// </summary>
        public Plot ReferencePlot {
            get {
                return this.spectrumPlot;
            }
        }

        /// <summary>
        /// Trace list comes from the parameter set, not from the results.
        /// </summary>
        public override ITraceParametersCollection Traces {
            get { return this.parameters.GenericTraces; }
        }

        public override ControlPanel MeasurementControlPanel {
            get { return spectrumControlPanel; }
        }

        /// <summary>
        /// Selects the trace tab only when a control panel exists, then shows the measurement
        /// control panel either way.
        /// </summary>
        void traceReadoutControl_Click(object sender, EventArgs e) {
            IControlPanelWithTracesTab panel = this.spectrumControlPanel;
            if (panel != null) {
                panel.ShowTraceTab();
            }
            this.ShowMeasurementControlPanel();
        }

        #endregion

        #region Internal/Private Structures

        #endregion
    }
}
