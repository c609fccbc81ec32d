/*
 * Shows statistics for one pulse-analysis measurement as a plot plus side readouts: a single-pulse
 * value, and the maximum, minimum and average over the pulse train. The constructor sets
 * Parameters before Results. Each setter binds child controls and then registers its change
 * handlers with m_notifyHelper. The handlers cache the chosen result type and pulse index in
 * m_resultType and m_zeroBasedPulseNumber. They then refresh the readouts, switch control
 * visibility for the plot type, or repaint the plot. Those cached fields, together with
 * m_parameters and m_results, are the state the handlers share.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

using Zalrotor.RF.Lancer.PluginsShared;

using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	/// <summary>
	/// Statistics display for one pulse-analysis measurement. One plot control draws the trend, FFT
	/// and histogram plot types, and the side controls are shown or hidden to match the plot type.
	/// </summary>
	public class StatisticsView : RSAView
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelMaxTrend;
		private System.Windows.Forms.Label labelMinTrend;
		private System.Windows.Forms.Label labelAvgTrend;
		private System.Windows.Forms.Label label1;
		private Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultMaxTrend;
		private Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultMinTrend;
		private Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultAvgTrend;
		private Zalrotor.RF.RSA.HI.UnstackedTEC tecXPerDiv;
		private Zalrotor.RF.RSA.HI.UnstackedTEC tecXMin;
		private Zalrotor.RF.RSA.HI.AutoScaleButton buttonRescale;
		/// <summary>
		/// Bound to the PlotType parameter in the constructor, so picking an entry changes that
		/// parameter and leads to PlotTypeValueChanged.
		/// </summary>
		private PulseStatisticsPlotTypeControl plotControl;
		private System.Windows.Forms.Label label2;
		private PulseNumberControl tecPulseNumber;
		private Zalrotor.RF.RSA.HI.ScalarResultsControl resultValue;
		/// <summary>
		/// Receives the graph parameters, statistics parameters, results, markers and status
		/// conditions, and is the control the indicator handlers invalidate.
		/// </summary>
		private StatisticsFftPlot fftPlot1;
		private PulseResultTypeControl resultTypeControl;
		private Zalrotor.RF.Lancer.PluginsShared.TimePlotTriggerIndicator triggerIndicator;
		/// <summary>
		/// Its bound parameter is set only in PlotTypeValueChanged, to FftPlotIndicatorXVal or
		/// HistogramPlotIndicatorXVal, so it stays unbound until an FFT or histogram plot type is
		/// handled.
		/// </summary>
		private UnstackedTEC tecFFTFreqIndicator;
		private ScalarResultsControl fftPlotIndicatorResultValue;
		/// <summary>
		/// This label and lblHistogramTotalPulses read as "of &lt;total&gt;" beside the histogram
		/// readout, and they share one visibility rule.
		/// </summary>
		private Label histogramOfString;
		private ParameterLabel lblHistogramTotalPulses;

		/// <summary>
		/// Collects parameter and handler pairs from both the Parameters and the Results setters.
		/// </summary>
		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		private DisposableContainer m_disposables = new DisposableContainer();
        private StatisticsVerticalControl verticalControl1;
		/// <summary>
		/// Order matters here: InitializeComponent creates the child controls that every later step
		/// binds, and the pulse parameters are fetched before Parameters, whose setter passes them
		/// to the new control panel.
		/// </summary>
		public StatisticsView(Zalrotor.RF.RSA.Shared.IRSASystem system, Zalrotor.RF.RSA.Shared.IMeasurement measurement, int viewId)
			: base(system, measurement, viewId)
		{
			InitializeComponent();
			
			// The helper is handed to the container so that it is disposed together with the view.
			m_disposables.Add( m_notifyHelper );

			// The measurement is expected to be a StatisticsMeasurement. The cast gives null for
			// any other type.
			m_statisticsMeasurement = measurement as StatisticsMeasurement;
			// The pulse parameters come from the measurement's analysis. They supply the result
			// type, pulse number and zero-based pulse number used below and in the handlers.
			m_pulseAnalysis = MeasurementsFactory.GetPulseParameters( measurement.Analysis );

			fftPlot1.SetMeasurementId( measurement.Type.MeasurementIdentifier );

            // For any other type the cast gives null, and the Parameters, Results, synchronization
            // and marker bindings inside the block are skipped.
            m_systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            if (m_systemParameters != null)
            {
                // Parameters is assigned before Results so that m_parameters and the control panel
                // exist before any results-driven handler runs.
                this.Parameters = m_statisticsMeasurement.Parameters;
                this.Results = m_statisticsMeasurement.Results;
                this.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
                this.Markers = m_systemParameters.Markers;
            }
            // The designer sets AbbreviatedNames to false. The view switches the result-type list
            // to abbreviated names here, before binding its parameter.
            resultTypeControl.AbbreviatedNames = true;
            resultTypeControl.Parameter = m_pulseAnalysis.ResultType;
            tecPulseNumber.Parameter = m_pulseAnalysis.PulseNumber;
			// m_parameters is only assigned by the Parameters setter inside the block above.
			this.plotControl.Parameter = m_parameters.PlotType;

            // The plot's status conditions are narrowed with this measurement's identifier, the
            // same identifier given to the plot above.
            IFilteredStatusConditions c = m_systemParameters.StatusManager.GetFilteredConditionsInterface();
            c.SetMeasurementFilter( measurement.Type.MeasurementIdentifier );
            this.fftPlot1.StatusConditions = c;
		}

		/// <summary>
		/// The view information list is built once per type and shared by all instances.
		/// </summary>
		static StatisticsView()
		{
			// The array holds one element, the measurement's own view information.
			s_infos = new MeasurementViewInformation[] { StatisticsMeasurement.Information };
		}

		/// <summary>
		/// Every call returns the same static array instance built by the static constructor.
		/// </summary>
		public static IMeasurementViewInformation[] Information
		{
			get
			{
				return s_infos;
			}
		}

		/// <summary>
		/// Returns the panel built by the most recent Parameters assignment.
		/// </summary>
		public override Zalrotor.RF.RSA.Shared.ControlPanel MeasurementControlPanel
		{
			get
			{
				return m_statisticsControlPanel;
			}
		}

		/// <summary>
		/// Disposing m_disposables also disposes the notify helper, which holds the registered
		/// change handlers.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// When called from a finalizer (disposing false), only the base class cleanup runs.
			if (disposing)
			{
				m_disposables.Dispose();
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Two pairs of controls share a screen position: resultValue and
		/// fftPlotIndicatorResultValue both sit at (16, 84), and tecPulseNumber and
		/// tecFFTFreqIndicator sit at (0, 64) and (1, 65). PlotTypeValueChanged shows at most one
		/// control of each pair. Each SetChildIndex call moves its control to the front, so
		/// triggerIndicator, set last, ends up frontmost.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.labelMaxTrend = new System.Windows.Forms.Label();
            this.labelMinTrend = new System.Windows.Forms.Label();
            this.labelAvgTrend = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.scalarResultMaxTrend = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultMinTrend = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultAvgTrend = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.tecXPerDiv = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecXMin = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.buttonRescale = new Zalrotor.RF.RSA.HI.AutoScaleButton();
            this.label2 = new System.Windows.Forms.Label();
            this.resultValue = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.tecFFTFreqIndicator = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.fftPlotIndicatorResultValue = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.histogramOfString = new System.Windows.Forms.Label();
            this.lblHistogramTotalPulses = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.triggerIndicator = new Zalrotor.RF.Lancer.PluginsShared.TimePlotTriggerIndicator();
            this.fftPlot1 = new Zalrotor.RF.Lancer.PulseAnalysis.StatisticsFftPlot();
            this.plotControl = new Zalrotor.RF.Lancer.PulseAnalysis.PulseStatisticsPlotTypeControl();
            this.tecPulseNumber = new Zalrotor.RF.Lancer.PulseAnalysis.PulseNumberControl();
            this.verticalControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.StatisticsVerticalControl();
            this.resultTypeControl = new Zalrotor.RF.Lancer.PulseAnalysis.PulseResultTypeControl();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Size = new System.Drawing.Size(88, 24);
            // 
            // labelMaxTrend
            // 
            this.labelMaxTrend.Location = new System.Drawing.Point(8, 106);
            this.labelMaxTrend.Name = "labelMaxTrend";
            this.labelMaxTrend.Size = new System.Drawing.Size(32, 18);
            this.labelMaxTrend.TabIndex = 5;
            this.labelMaxTrend.Text = "Max:";
            this.labelMaxTrend.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelMinTrend
            // 
            this.labelMinTrend.Location = new System.Drawing.Point(8, 122);
            this.labelMinTrend.Name = "labelMinTrend";
            this.labelMinTrend.Size = new System.Drawing.Size(32, 18);
            this.labelMinTrend.TabIndex = 6;
            this.labelMinTrend.Text = "Min:";
            this.labelMinTrend.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelAvgTrend
            // 
            this.labelAvgTrend.Location = new System.Drawing.Point(8, 138);
            this.labelAvgTrend.Name = "labelAvgTrend";
            this.labelAvgTrend.Size = new System.Drawing.Size(32, 18);
            this.labelAvgTrend.TabIndex = 7;
            this.labelAvgTrend.Text = "Avg:";
            this.labelAvgTrend.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 18);
            this.label1.TabIndex = 1;
            this.label1.Text = "Result:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // scalarResultMaxTrend
            // 
            this.scalarResultMaxTrend.AutoSize = true;
            this.scalarResultMaxTrend.Location = new System.Drawing.Point(42, 108);
            this.scalarResultMaxTrend.Name = "scalarResultMaxTrend";
            this.scalarResultMaxTrend.Result = null;
            this.scalarResultMaxTrend.Size = new System.Drawing.Size(19, 14);
            this.scalarResultMaxTrend.TabIndex = 28;
            this.scalarResultMaxTrend.Text = "-- ";
            this.scalarResultMaxTrend.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // scalarResultMinTrend
            // 
            this.scalarResultMinTrend.AutoSize = true;
            this.scalarResultMinTrend.Location = new System.Drawing.Point(42, 124);
            this.scalarResultMinTrend.Name = "scalarResultMinTrend";
            this.scalarResultMinTrend.Result = null;
            this.scalarResultMinTrend.Size = new System.Drawing.Size(19, 14);
            this.scalarResultMinTrend.TabIndex = 29;
            this.scalarResultMinTrend.Text = "-- ";
            this.scalarResultMinTrend.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // scalarResultAvgTrend
            // 
            this.scalarResultAvgTrend.AutoSize = true;
            this.scalarResultAvgTrend.Location = new System.Drawing.Point(42, 140);
            this.scalarResultAvgTrend.Name = "scalarResultAvgTrend";
            this.scalarResultAvgTrend.Result = null;
            this.scalarResultAvgTrend.Size = new System.Drawing.Size(19, 14);
            this.scalarResultAvgTrend.TabIndex = 0;
            this.scalarResultAvgTrend.Text = "-- ";
            this.scalarResultAvgTrend.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tecXPerDiv
            // 
            this.tecXPerDiv.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.tecXPerDiv.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecXPerDiv.KnobIcon = true;
            this.tecXPerDiv.LabelText = "Scale:";
            this.tecXPerDiv.Location = new System.Drawing.Point(264, 232);
            this.tecXPerDiv.Name = "tecXPerDiv";
            this.tecXPerDiv.Size = new System.Drawing.Size(120, 19);
            this.tecXPerDiv.TabIndex = 15;
            this.tecXPerDiv.TabStop = false;
            this.tecXPerDiv.TextBoxVisible = false;
            // 
            // tecXMin
            // 
            this.tecXMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tecXMin.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecXMin.KnobIcon = true;
            this.tecXMin.LabelText = "";
            this.tecXMin.Location = new System.Drawing.Point(177, 232);
            this.tecXMin.Name = "tecXMin";
            this.tecXMin.Size = new System.Drawing.Size(88, 19);
            this.tecXMin.TabIndex = 14;
            this.tecXMin.TabStop = false;
            this.tecXMin.TextBoxVisible = false;
            // 
            // buttonRescale
            // 
            this.buttonRescale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRescale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonRescale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonRescale.Location = new System.Drawing.Point(102, 230);
            this.buttonRescale.Name = "buttonRescale";
            this.buttonRescale.Size = new System.Drawing.Size(72, 22);
            this.buttonRescale.TabIndex = 13;
            this.buttonRescale.Text = "Autoscale";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 214);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 14);
            this.label2.TabIndex = 11;
            this.label2.Text = "Plot:";
            this.label2.Visible = false;
            // 
            // resultValue
            // 
            this.resultValue.AutoSize = true;
            this.resultValue.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultValue.Location = new System.Drawing.Point(16, 84);
            this.resultValue.Name = "resultValue";
            this.resultValue.Result = null;
            this.resultValue.Size = new System.Drawing.Size(24, 18);
            this.resultValue.TabIndex = 4;
            this.resultValue.Text = "-- ";
            this.resultValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tecFFTFreqIndicator
            // 
            this.tecFFTFreqIndicator.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecFFTFreqIndicator.KnobIcon = true;
            this.tecFFTFreqIndicator.LabelText = "Pulse ";
            this.tecFFTFreqIndicator.LabelWidth = 55;
            this.tecFFTFreqIndicator.Location = new System.Drawing.Point(1, 65);
            this.tecFFTFreqIndicator.Margin = new System.Windows.Forms.Padding(4);
            this.tecFFTFreqIndicator.Name = "tecFFTFreqIndicator";
            this.tecFFTFreqIndicator.Size = new System.Drawing.Size(152, 23);
            this.tecFFTFreqIndicator.TabIndex = 30;
            this.tecFFTFreqIndicator.TextBoxVisible = false;
            // 
            // fftPlotIndicatorResultValue
            // 
            this.fftPlotIndicatorResultValue.AutoSize = true;
            this.fftPlotIndicatorResultValue.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fftPlotIndicatorResultValue.Location = new System.Drawing.Point(16, 84);
            this.fftPlotIndicatorResultValue.Name = "fftPlotIndicatorResultValue";
            this.fftPlotIndicatorResultValue.Result = null;
            this.fftPlotIndicatorResultValue.Size = new System.Drawing.Size(24, 18);
            this.fftPlotIndicatorResultValue.TabIndex = 31;
            this.fftPlotIndicatorResultValue.Text = "-- ";
            this.fftPlotIndicatorResultValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // histogramOfString
            // 
            this.histogramOfString.AutoSize = true;
            this.histogramOfString.Location = new System.Drawing.Point(75, 86);
            this.histogramOfString.Name = "histogramOfString";
            this.histogramOfString.Size = new System.Drawing.Size(22, 14);
            this.histogramOfString.TabIndex = 32;
            this.histogramOfString.Text = "of ";
            // 
            // lblHistogramTotalPulses
            // 
            this.lblHistogramTotalPulses.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold);
            this.lblHistogramTotalPulses.Location = new System.Drawing.Point(92, 84);
            this.lblHistogramTotalPulses.Name = "lblHistogramTotalPulses";
            this.lblHistogramTotalPulses.Size = new System.Drawing.Size(68, 18);
            this.lblHistogramTotalPulses.TabIndex = 33;
            this.lblHistogramTotalPulses.Text = "TotPul";
            this.lblHistogramTotalPulses.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // triggerIndicator
            // 
            this.triggerIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.triggerIndicator.Location = new System.Drawing.Point(184, 223);
            this.triggerIndicator.MainPlot = this.fftPlot1;
            this.triggerIndicator.Name = "triggerIndicator";
            this.triggerIndicator.Size = new System.Drawing.Size(192, 7);
            this.triggerIndicator.TabIndex = 10;
            this.triggerIndicator.TabStop = false;
            // 
            // fftPlot1
            // 
            this.fftPlot1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.fftPlot1.Location = new System.Drawing.Point(184, 8);
            this.fftPlot1.Name = "fftPlot1";
            this.fftPlot1.Size = new System.Drawing.Size(192, 215);
            this.fftPlot1.TabIndex = 9;
            this.fftPlot1.TabStop = false;
            this.fftPlot1.Text = "fftPlot1";
            // 
            // plotControl
            // 
            this.plotControl.AbbreviatedNames = false;
            this.plotControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.plotControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.plotControl.Location = new System.Drawing.Point(8, 230);
            this.plotControl.Name = "plotControl";
            this.plotControl.Size = new System.Drawing.Size(90, 22);
            this.plotControl.TabIndex = 12;
            // 
            // tecPulseNumber
            // 
            this.tecPulseNumber.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecPulseNumber.KnobIcon = true;
            this.tecPulseNumber.LabelText = "Pulse";
            this.tecPulseNumber.Location = new System.Drawing.Point(0, 64);
            this.tecPulseNumber.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tecPulseNumber.Name = "tecPulseNumber";
            this.tecPulseNumber.Size = new System.Drawing.Size(130, 23);
            this.tecPulseNumber.TabIndex = 3;
            this.tecPulseNumber.TabStop = false;
            this.tecPulseNumber.TextBoxVisible = false;
            // 
            // verticalControl1
            // 
            this.verticalControl1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left));
            this.verticalControl1.Location = new System.Drawing.Point(88, 8);
            this.verticalControl1.Name = "verticalControl1";
            this.verticalControl1.Size = new System.Drawing.Size(96, 215);
            this.verticalControl1.TabIndex = 8;
            this.verticalControl1.TabStop = false;
            // 
            // resultTypeControl
            // 
            this.resultTypeControl.AbbreviatedNames = false;
            this.resultTypeControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.resultTypeControl.Location = new System.Drawing.Point(8, 40);
            this.resultTypeControl.Name = "resultTypeControl";
            this.resultTypeControl.Size = new System.Drawing.Size(80, 22);
            this.resultTypeControl.TabIndex = 2;
            // 
            // StatisticsView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 254);
            this.Controls.Add(this.triggerIndicator);
            this.Controls.Add(this.buttonRescale);
            this.Controls.Add(this.plotControl);
            this.Controls.Add(this.resultValue);
            this.Controls.Add(this.scalarResultAvgTrend);
            this.Controls.Add(this.scalarResultMinTrend);
            this.Controls.Add(this.scalarResultMaxTrend);
            this.Controls.Add(this.tecPulseNumber);
            this.Controls.Add(this.tecFFTFreqIndicator);
            this.Controls.Add(this.lblHistogramTotalPulses);
            this.Controls.Add(this.histogramOfString);
            this.Controls.Add(this.fftPlotIndicatorResultValue);
            this.Controls.Add(this.verticalControl1);
            this.Controls.Add(this.fftPlot1);
            this.Controls.Add(this.tecXPerDiv);
            this.Controls.Add(this.tecXMin);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.resultTypeControl);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelAvgTrend);
            this.Controls.Add(this.labelMinTrend);
            this.Controls.Add(this.labelMaxTrend);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "StatisticsView";
            this.Text = "Pulse Statistics";
            this.Controls.SetChildIndex(this.labelMaxTrend, 0);
            this.Controls.SetChildIndex(this.labelMinTrend, 0);
            this.Controls.SetChildIndex(this.labelAvgTrend, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.resultTypeControl, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.tecXMin, 0);
            this.Controls.SetChildIndex(this.tecXPerDiv, 0);
            this.Controls.SetChildIndex(this.fftPlot1, 0);
            this.Controls.SetChildIndex(this.verticalControl1, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.Controls.SetChildIndex(this.fftPlotIndicatorResultValue, 0);
            this.Controls.SetChildIndex(this.histogramOfString, 0);
            this.Controls.SetChildIndex(this.lblHistogramTotalPulses, 0);
            this.Controls.SetChildIndex(this.tecFFTFreqIndicator, 0);
            this.Controls.SetChildIndex(this.tecPulseNumber, 0);
            this.Controls.SetChildIndex(this.scalarResultMaxTrend, 0);
            this.Controls.SetChildIndex(this.scalarResultMinTrend, 0);
            this.Controls.SetChildIndex(this.scalarResultAvgTrend, 0);
            this.Controls.SetChildIndex(this.resultValue, 0);
            this.Controls.SetChildIndex(this.plotControl, 0);
            this.Controls.SetChildIndex(this.buttonRescale, 0);
            this.Controls.SetChildIndex(this.triggerIndicator, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #region Controls
        /// <summary>
        /// Wires the plot, the vertical control and a new control panel to the statistics
        /// parameters. It then registers change handlers for every parameter this view reacts to.
        /// </summary>
        private IStatisticsParameters Parameters
        {
            // m_parameters is assigned first because the plot, the vertical control, the control
            // panel and the handler registrations all read it.
            set
            {
				m_parameters = value;
				this.fftPlot1.GraphParameters = m_parameters.Graph;
				this.fftPlot1.Parameters = m_parameters;
				this.verticalControl1.Parameters = m_parameters;
				
				// A new control panel is built each time parameters are set.
				// MeasurementControlPanel returns the latest one.
				m_statisticsControlPanel = new StatisticsControlPanel( m_pulseAnalysis, m_parameters, m_systemParameters );

				// Handlers are added as a batch and then Initialize is called once. Any parameter
				// added to this list later also needs the Initialize call after it.
				m_notifyHelper.Add( m_parameters.PowerUnits, new EventHandler( PowerUnitsChanged ), true );
				m_notifyHelper.Add( m_parameters.ResultType, new EventHandler( ResultTypeValueChanged ), true );
				m_notifyHelper.Add( m_parameters.PlotType, new EventHandler( PlotTypeValueChanged ), true );
				// This handler is registered on the pulse parameters rather than the statistics
				// parameters, so a pulse selection changes the single-pulse readout.
				m_notifyHelper.Add( m_pulseAnalysis.ZeroBasedPulseNumber, new EventHandler( ZeroBasedPulseNumberChanged ), true );
				m_notifyHelper.Add( m_parameters.FftPlotIndicatorXVal, new EventHandler( FftPlotIndicatorXValChanged ), true );
				m_notifyHelper.Add( m_parameters.HistogramPlotIndicatorXVal, new EventHandler( HistogramPlotIndicatorXValChanged ), true );
				m_notifyHelper.Add( m_parameters.HistogramVertUnit, new EventHandler( HistogramVertUnitValChanged ), true );

				m_notifyHelper.Initialize();
            }
        }

        /// <summary>
        /// Binds the results to the plot, the trigger indicator and the time window. It then
        /// refreshes every readout from the current result type and pulse index.
        /// </summary>
        private IStatisticsResults Results
        {
            get { return m_results; }
            set 
			{ 
				m_results = value;
				this.fftPlot1.Results = m_results;

				// Gives the trigger indicator under the plot the trigger position held by these
				// results.
				triggerIndicator.TriggerPosition = m_results.TriggerPosition;
				// The time window selection is taken from the time span of all pulses.
				this.ResultsTimeWindow.SetSelectedResults(value.AllPulsesTimeWindow);
				// The pulse selector receives the selected pulse's gap from the results.
				this.tecPulseNumber.Gap = m_results.SelectedPulseGap;
				
				// Both refreshes use whatever m_resultType and m_zeroBasedPulseNumber hold at this
				// point.
				this.UpdateResultValueControl();
				this.UpdateTrendControls();
				// The shared readout starts on the FFT value. PlotTypeValueChanged rebinds it to
				// the histogram value when that plot type is shown.
				this.fftPlotIndicatorResultValue.Result = m_results.FftPlotIndicatorYVal;
				// These are added here rather than in Parameters because they belong to the
				// results object. The helper is initialized a second time to include them.
				m_notifyHelper.Add( m_results.FftPlotIndicatorYVal, new EventHandler( FftPlotIndicatorYValChanged ), true );
				m_notifyHelper.Add( m_results.HistogramPlotIndicatorYVal, new EventHandler( HistogramPlotIndicatorYValChanged ), true );				
				m_notifyHelper.Initialize();
			}
        }

        private IResultsCollectionParameter ResultsToSynchronize
        {
            // Only forwarded to the plot; the view keeps no copy.
            set { this.fftPlot1.ResultsToSynchronize = value; }
        }

        public override ITraceParametersCollection Traces
        {
            // Comes from the statistics parameters, so it reflects the set most recently passed to
            // the Parameters setter.
            get { return m_parameters.GenericTraces; }
        }

        /// <summary>
        /// Sets the markers used to display the current values of measurement calculations
        /// for this Statistics Measurement
        /// </summary>
        public IMarkers Markers
        {
            // The markers are stored and also handed to the plot, which displays them.
            set
            {
                m_markers = value;
                this.fftPlot1.Markers = value;
            }
        }

        /// <summary>
        /// Recomputes which controls are visible and rebinds the scale knobs and the shared
        /// indicator for the new plot type.
        /// </summary>
        private void PlotTypeValueChanged(object sender, EventArgs e)
        {
            // Trend and TimeTrend both count as trend views and share the same controls.
            bool show_result_controls = (m_parameters.PlotType.Value == PulseStatisticsPlotType.Trend
                    || m_parameters.PlotType.Value == PulseStatisticsPlotType.TimeTrend);

            bool is_histogram = m_parameters.PlotType.Value == PulseStatisticsPlotType.Histogram;

            bool is_fft = m_parameters.PlotType.Value == PulseStatisticsPlotType.FFT;

            // The histogram keeps the max, min and average readouts. The pulse selector,
            // single-pulse value and trigger indicator appear only for Power and Phase.
            this.labelMaxTrend.Visible = show_result_controls | is_histogram;
            this.labelMinTrend.Visible = show_result_controls | is_histogram;
            this.labelAvgTrend.Visible = show_result_controls | is_histogram;
            this.scalarResultMaxTrend.Visible = show_result_controls | is_histogram;
            this.scalarResultMinTrend.Visible = show_result_controls | is_histogram;
            this.scalarResultAvgTrend.Visible = show_result_controls | is_histogram;
            // Example: for Histogram, show_result_controls is false and is_histogram is true. The
            // max, min and average labels stay visible, while the pulse selector, single value and
            // trigger indicator are hidden. For FFT, all six trend readouts are hidden as well.
            this.tecPulseNumber.Visible = show_result_controls;
            this.resultValue.Visible = show_result_controls;
            this.triggerIndicator.Visible = show_result_controls;
	    // The scale and offset knobs are rebound to the same two parameters on every plot-type
	    // change, whatever the new type is.
	    this.tecXPerDiv.Parameter = m_parameters.HorizontalScale;
            this.tecXMin.Parameter = m_parameters.HorizontalOffset;

            // One knob and one readout serve both FFT and histogram. Only the label, its width and
            // the bound parameter change between the two.
            this.tecFFTFreqIndicator.Visible = is_fft | is_histogram;
            this.fftPlotIndicatorResultValue.Visible = is_fft | is_histogram;

            // The pulse-count labels start hidden for every plot type. Only
            // UpdateHistogramVertUnitValChanged shows them again, for a histogram in Percent
            // units.
            histogramOfString.Visible = false;
            lblHistogramTotalPulses.Visible = false;

            if (is_fft)
            {
                // The label width of 55 fits "Freq: ". The histogram's "X: " uses 33.
                this.tecFFTFreqIndicator.LabelText = "Freq: ";
                this.tecFFTFreqIndicator.LabelWidth = 55;
                if (m_parameters != null)
                {
                    this.tecFFTFreqIndicator.Parameter = m_parameters.FftPlotIndicatorXVal;
                }
                if (m_results != null)
                {
                    this.fftPlotIndicatorResultValue.Result = m_results.FftPlotIndicatorYVal;
                }
            }
            else if(is_histogram)
            {
                this.tecFFTFreqIndicator.LabelText = "X: ";
                this.tecFFTFreqIndicator.LabelWidth = 33;
                if (m_parameters != null)
                {
                    this.tecFFTFreqIndicator.Parameter = m_parameters.HistogramPlotIndicatorXVal;
                }
                if (m_results != null)
                {
                    this.fftPlotIndicatorResultValue.Result = m_results.HistogramPlotIndicatorYVal;
                    // Only the histogram branch binds the total-pulse label, so it shows the
                    // results' pulse count once histogram is chosen.
                    this.lblHistogramTotalPulses.Parameter = m_results.TotalNumOfPulses;
                }
                // Called directly because changing the plot type alone does not raise the
                // vertical-unit event.
                UpdateHistogramVertUnitValChanged();
            }

			// Autoscale is rebound here because the autoscale parameters can depend on plot type.
			// ResultTypeValueChanged and PowerUnitsChanged do the same.
			this.buttonRescale.SetAutoScaleParameters(m_parameters.VerticalAutoScale, m_parameters.HorizontalAutoScale);
        }

        private void ResultTypeValueChanged(object sender, EventArgs e)
        {
			// Refreshing autoscale comes first so the button matches the new result type before
			// the readouts change.
			this.buttonRescale.SetAutoScaleParameters(m_parameters.VerticalAutoScale, m_parameters.HorizontalAutoScale);
			// The result type is cached before the readouts are refreshed, because both update
			// methods read m_resultType.
			m_resultType = m_parameters.ResultType.Value;
			this.UpdateResultValueControl();
			this.UpdateTrendControls();
        }

        private void PowerUnitsChanged(object sender, EventArgs e)
        {
			this.buttonRescale.SetAutoScaleParameters(m_parameters.VerticalAutoScale, m_parameters.HorizontalAutoScale);
            // Only the train readouts are refreshed. The single-pulse value is left as it is when
            // power units change.
            UpdateTrendControls();
        }

		private void ZeroBasedPulseNumberChanged( object sender, EventArgs e)
		{
			// The decimal value is truncated toward zero by the int cast, so the index must
			// already be whole.
			m_zeroBasedPulseNumber = (int)m_pulseAnalysis.ZeroBasedPulseNumber.ValueDecimal;
			// Only the single-pulse readout depends on the pulse index. The train readouts are
			// left unchanged.
			this.UpdateResultValueControl();
		}

		private void HistogramVertUnitValChanged(object sender, EventArgs e)
		{
			UpdateHistogramVertUnitValChanged();
		}

		/// <summary>
		/// Shared by the vertical-unit handler and the plot-type handler, so visibility stays
		/// correct whichever of them changes.
		/// </summary>
		private void UpdateHistogramVertUnitValChanged()
		{
            // While parameters are unset, the count labels keep their current visibility.
            if (m_parameters != null)
            {
                bool is_histogram = m_parameters.PlotType.Value == PulseStatisticsPlotType.Histogram;
                // The count labels are shown only when the vertical unit is Percent, whatever the
                // flag name suggests.
                bool is_not_diff = m_parameters.HistogramVertUnit.Value == PulseStatisticsHistogramVerticalType.Percent;
                // Example: Histogram with Percent shows both labels. Histogram with any other unit
                // hides them, and so does Trend with Percent.
                bool is_hist_and_not_diff = is_histogram && is_not_diff;

                this.histogramOfString.Visible = is_hist_and_not_diff;
                this.lblHistogramTotalPulses.Visible = is_hist_and_not_diff;
            }
        }

        private void UpdateResultValueControl()
        {
            // Results may not be assigned yet when handlers fire. Nothing is updated until they
            // are.
            if (m_results != null)
            {
				// The single value is looked up by result type and zero-based pulse index. It is
				// refreshed whenever either of them changes.
				this.resultValue.Result = m_results.SinglePulseResultsArray.GetResult(m_resultType, m_zeroBasedPulseNumber);
            }
        }

        private void UpdateTrendControls()
        {
            if (m_results != null)
            {
                // Max, min and mean over the whole train for the current result type. Power unit
                // changes also refresh these.
                scalarResultMaxTrend.Result = m_results.TrainResults.GetResult(m_resultType, StatisticsType.Max);
                scalarResultMinTrend.Result = m_results.TrainResults.GetResult(m_resultType, StatisticsType.Min);
                scalarResultAvgTrend.Result = m_results.TrainResults.GetResult(m_resultType, StatisticsType.Avg);
            }
        }

        private void FftPlotIndicatorXValChanged(object sender, EventArgs e)
        {
            // The X and Y handlers both route through one method, so the plot-type check lives in
            // one place.
            UpdateFftIndicator();
        }

        private void FftPlotIndicatorYValChanged(object sender, EventArgs e)
        {
            UpdateFftIndicator();
        }

        private void UpdateFftIndicator()
        {
            if(m_results != null)
            {
                // The plot is repainted only while the FFT plot type is active. Indicator changes
                // for other plot types are ignored here.
                if(m_parameters.PlotType.Value == PulseStatisticsPlotType.FFT)
                {
                    // Invalidate only queues a repaint. The plot redraws the indicator on its next
                    // paint.
                    this.fftPlot1.Invalidate();
                }
            }
        }

        private void HistogramPlotIndicatorXValChanged(object sender, EventArgs e)
        {
            // Like the FFT pair, the histogram X and Y handlers share one update method.
            UpdateHistogramPlotIndicator();
        }

        private void HistogramPlotIndicatorYValChanged(object sender, EventArgs e)
        {
            UpdateHistogramPlotIndicator();
        }

        private void UpdateHistogramPlotIndicator()
        {
            if (m_results != null)
            {
                // Histogram indicator changes repaint the shared plot only while the histogram
                // plot type is shown.
                if (m_parameters.PlotType.Value == PulseStatisticsPlotType.Histogram)
                {
                    this.fftPlot1.Invalidate();
                }
            }
        }
        #endregion
        /// <summary>
        /// Filled once by the static constructor and returned by Information.
        /// </summary>
        private static MeasurementViewInformation[] s_infos;
        /// <summary>
        /// Assigned only by the Parameters setter, and read by almost every handler.
        /// </summary>
        private IStatisticsParameters m_parameters;
        private IStatisticsResults m_results;
        /// <summary>
        /// Replaced each time Parameters is set, and exposed through MeasurementControlPanel.
        /// </summary>
        private StatisticsControlPanel m_statisticsControlPanel;

        private IMarkers m_markers;
        /// <summary>
        /// Holds null when the measurement passed to the constructor is not a
        /// StatisticsMeasurement.
        /// </summary>
        private StatisticsMeasurement m_statisticsMeasurement;

        private IPulseParameters m_pulseAnalysis;
		private ILancerAnalysisParameters m_systemParameters;
		/// <summary>
		/// Written only by ResultTypeValueChanged. UpdateResultValueControl and UpdateTrendControls
		/// read it, and it holds the enum default until that handler runs.
		/// </summary>
		private PulseResultType m_resultType;
		/// <summary>
		/// Written only by ZeroBasedPulseNumberChanged and read by UpdateResultValueControl. It
		/// starts at 0, the first pulse.
		/// </summary>
		private int m_zeroBasedPulseNumber;
    }
}
