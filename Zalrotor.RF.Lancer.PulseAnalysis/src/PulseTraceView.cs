/*
 * Shows a pulse trace measurement as a Windows Forms view with a time plot, a vertical power
 * scale, horizontal scale and offset controls, an autoscale button, a trigger indicator, a result
 * type selector, a pulse number control and a scalar readout. The constructor binds these controls
 * to the measurement's trace parameters and results and to the shared pulse analysis parameters.
 * It also registers change handlers through an IsdbNotifyHelper. When the result type or the
 * selected pulse changes, the handlers cache the new value and look up the matching single-pulse
 * result for the scalar readout.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using System.ComponentModel;
using System;
using System.Drawing;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	/// <summary>
	/// Summary description for PulseTraceView.
	/// </summary>
	public class PulseTraceView : RSAView
	{
		private IContainer components;

		#region Fields
		private Label label1;
		private PulseResultTypeControl resultTypeControl;
		private UnstackedTEC tecXMin;
		private UnstackedTEC tecXPerDiv;
		private ScalarResultsControl scalarControlResultValue;
		private PulseTraceTimePlot timePlot1;

		private AutoScaleButton buttonRescale;
		private PulsePowerVerticalControl pulsePowerVerticalControl1;
		private TimePlotTriggerIndicator triggerIndicator;
		private PulseNumberControl tecPulseNumber;

		/// <summary>
		/// Lists the single measurement this view type offers, exposed through Information.
		/// </summary>
		private static MeasurementViewInformation[] s_infos = {PulseTraceMeasurement.Information};

		private PulseTraceControlPanel m_pulseTraceControlPanel;

		private IPulseTraceParameters m_parameters;
		private IPulseTraceResults m_results;
		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		private IMarkers m_markers;
		private PulseTraceMeasurement m_pulseTraceMeasurement;
		private IPulseParameters m_pulseAnalysis;
		private ILancerAnalysisParameters m_systemParameters;
		private PulseResultType m_resultType;
		/// <summary>
		/// Index of the pulse whose result the scalar readout shows, copied from the pulse analysis
		/// parameters by ZeroBasedPulseNumberChanged.
		/// </summary>
		private int m_zeroBasedPulseNumber;

		private DisposableContainer m_disposables = new DisposableContainer();
		#endregion		// Fields
		
		#region constructors/destructors
		public PulseTraceView(IRSASystem system, IMeasurement measurement, int viewId) : base(system, measurement, viewId)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Adding the notify helper to the container disposes it together with the view.
			m_disposables.Add(m_notifyHelper);
			m_pulseTraceMeasurement = measurement as PulseTraceMeasurement;
			m_pulseAnalysis = MeasurementsFactory.GetPulseParameters(measurement.Analysis);
			
			timePlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier);

			//Get system parameters.
			m_systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
			if( m_systemParameters != null )
			{
				//Hook up parameters.
				this.Parameters = m_pulseTraceMeasurement.Parameters;
				this.Results = m_pulseTraceMeasurement.Results;
				this.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
				this.Markers = m_systemParameters.Markers;
			}

			// Overrides the designer's false, so the result type list shows abbreviated names.
			resultTypeControl.AbbreviatedNames = true;
			resultTypeControl.Parameter = m_pulseAnalysis.ResultType;

			tecPulseNumber.Parameter = m_pulseAnalysis.PulseNumber;

			IFilteredStatusConditions statusConditions = m_systemParameters.StatusManager.GetFilteredConditionsInterface();
			// Limits the status conditions shown on the plot to those of this measurement type.
			statusConditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
			timePlot1.StatusConditions = statusConditions;
		}
		#endregion		// constructors/destructors
	
		#region Public Properties
		public static IMeasurementViewInformation[] Information { get{ return s_infos; } }
		#endregion		// Public Properties

		#region RSAView overrides
		public override Zalrotor.RF.RSA.Shared.ControlPanel MeasurementControlPanel { get{ return m_pulseTraceControlPanel; }}
		#endregion		// RSAView overrides

		#region Form overrides
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Disposes the notify helper and anything else added to the container before the
				// designer components.
				m_disposables.Dispose();
					
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.tecPulseNumber = new Zalrotor.RF.Lancer.PulseAnalysis.PulseNumberControl();
			this.tecXMin = new Zalrotor.RF.RSA.HI.UnstackedTEC();
			this.tecXPerDiv = new Zalrotor.RF.RSA.HI.UnstackedTEC();
			this.scalarControlResultValue = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
			this.buttonRescale = new Zalrotor.RF.RSA.HI.AutoScaleButton();
			this.triggerIndicator = new Zalrotor.RF.Lancer.PluginsShared.TimePlotTriggerIndicator();
			this.timePlot1 = new Zalrotor.RF.Lancer.PulseAnalysis.PulseTraceTimePlot();
			this.resultTypeControl = new Zalrotor.RF.Lancer.PulseAnalysis.PulseResultTypeControl();
			this.pulsePowerVerticalControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.PulsePowerVerticalControl();
			this.SuspendLayout();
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
			// tecPulseNumber
			// 
			this.tecPulseNumber.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tecPulseNumber.KnobIcon = true;
			this.tecPulseNumber.LabelText = "Pulse";
			this.tecPulseNumber.Location = new System.Drawing.Point(0, 64);
			this.tecPulseNumber.Margin = new System.Windows.Forms.Padding(4);
			this.tecPulseNumber.Name = "tecPulseNumber";
			this.tecPulseNumber.Size = new System.Drawing.Size(130, 23);
			this.tecPulseNumber.TabIndex = 3;
			this.tecPulseNumber.TabStop = false;
			this.tecPulseNumber.TextBoxVisible = false;
			// 
			// tecXMin
			// 
			this.tecXMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.tecXMin.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tecXMin.KnobIcon = true;
			this.tecXMin.LabelText = "";
			this.tecXMin.Location = new System.Drawing.Point(177, 152);
			this.tecXMin.Name = "tecXMin";
			this.tecXMin.Size = new System.Drawing.Size(88, 19);
			this.tecXMin.TabIndex = 8;
			this.tecXMin.TabStop = false;
			this.tecXMin.TextBoxVisible = false;
			// 
			// tecXPerDiv
			// 
			this.tecXPerDiv.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.tecXPerDiv.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tecXPerDiv.KnobIcon = true;
			this.tecXPerDiv.LabelText = "Scale:";
			this.tecXPerDiv.Location = new System.Drawing.Point(264, 152);
			this.tecXPerDiv.Name = "tecXPerDiv";
			this.tecXPerDiv.Size = new System.Drawing.Size(120, 19);
			this.tecXPerDiv.TabIndex = 9;
			this.tecXPerDiv.TabStop = false;
			this.tecXPerDiv.TextBoxVisible = false;
			// 
			// scalarControlResultValue
			// 
			this.scalarControlResultValue.AutoSize = true;
			this.scalarControlResultValue.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.scalarControlResultValue.Location = new System.Drawing.Point(16, 88);
			this.scalarControlResultValue.Name = "scalarControlResultValue";
			this.scalarControlResultValue.Result = null;
			this.scalarControlResultValue.Size = new System.Drawing.Size(24, 18);
			this.scalarControlResultValue.TabIndex = 35;
			this.scalarControlResultValue.Text = "-- ";
			this.scalarControlResultValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonRescale
			// 
			this.buttonRescale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonRescale.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRescale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.buttonRescale.Location = new System.Drawing.Point(102, 150);
			this.buttonRescale.Name = "buttonRescale";
			this.buttonRescale.Size = new System.Drawing.Size(72, 22);
			this.buttonRescale.TabIndex = 7;
			this.buttonRescale.Text = "Autoscale";
			// 
			// triggerIndicator
			// 
			this.triggerIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.triggerIndicator.Location = new System.Drawing.Point(184, 143);
			this.triggerIndicator.MainPlot = this.timePlot1;
			this.triggerIndicator.Name = "triggerIndicator";
			this.triggerIndicator.Size = new System.Drawing.Size(192, 7);
			this.triggerIndicator.TabIndex = 6;
			this.triggerIndicator.TabStop = false;
			// 
			// timePlot1
			// 
			this.timePlot1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.timePlot1.Location = new System.Drawing.Point(184, 8);
			this.timePlot1.Name = "timePlot1";
			this.timePlot1.Size = new System.Drawing.Size(192, 135);
			this.timePlot1.TabIndex = 5;
			this.timePlot1.TabStop = false;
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
			// pulsePowerVerticalControl1
			// 
			this.pulsePowerVerticalControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.pulsePowerVerticalControl1.Location = new System.Drawing.Point(88, 8);
			this.pulsePowerVerticalControl1.Name = "pulsePowerVerticalControl1";
			this.pulsePowerVerticalControl1.Size = new System.Drawing.Size(96, 135);
			this.pulsePowerVerticalControl1.TabIndex = 4;
			this.pulsePowerVerticalControl1.TabStop = false;
			// 
			// PulseTraceView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(386, 174);
			this.Controls.Add(this.triggerIndicator);
			this.Controls.Add(this.buttonRescale);
			this.Controls.Add(this.scalarControlResultValue);
			this.Controls.Add(this.tecPulseNumber);
			this.Controls.Add(this.timePlot1);
			this.Controls.Add(this.tecXMin);
			this.Controls.Add(this.resultTypeControl);
			this.Controls.Add(this.pulsePowerVerticalControl1);
			this.Controls.Add(this.tecXPerDiv);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "PulseTraceView";
			this.Text = "Pulse Trace";
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.tecXPerDiv, 0);
			this.Controls.SetChildIndex(this.pulsePowerVerticalControl1, 0);
			this.Controls.SetChildIndex(this.optimizedIndicator, 0);
			this.Controls.SetChildIndex(this.resultTypeControl, 0);
			this.Controls.SetChildIndex(this.tecXMin, 0);
			this.Controls.SetChildIndex(this.timePlot1, 0);
			this.Controls.SetChildIndex(this.tecPulseNumber, 0);
			this.Controls.SetChildIndex(this.scalarControlResultValue, 0);
			this.Controls.SetChildIndex(this.buttonRescale, 0);
			this.Controls.SetChildIndex(this.triggerIndicator, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion		// Form overrides

		#region implementation properties
		private IPulseTraceParameters Parameters
		{
			set
			{
				m_parameters = value;
				this.timePlot1.GraphParameters = m_parameters.Graph;
				this.timePlot1.Parameters = m_parameters;
				this.pulsePowerVerticalControl1.Parameters = m_parameters;
				this.tecXPerDiv.Parameter = m_parameters.HorizontalScale;
				this.tecXMin.Parameter = m_parameters.HorizontalOffset;

				// The control panel is created only here, so MeasurementControlPanel returns null
				// until Parameters has been set.
				m_pulseTraceControlPanel = new PulseTraceControlPanel(m_pulseAnalysis, m_parameters, m_systemParameters);

				m_notifyHelper.Add(m_parameters.PowerUnits, new EventHandler(PowerUnitsChanged), true);
				m_notifyHelper.Add(m_parameters.ResultType, new EventHandler(ResultTypeValueChanged), true);
				m_notifyHelper.Add(m_pulseAnalysis.ZeroBasedPulseNumber, new EventHandler(ZeroBasedPulseNumberChanged), true);
			}
		}

		private IPulseTraceResults Results
		{
			get { return m_results; }
			set 
			{ 
				m_results = value;

				if (m_parameters != null)
				{
					this.timePlot1.CreateTraceRenderers(new TimePlot.TraceInformation(m_parameters.Traces.Trace, m_results.Trace));
				}
				this.timePlot1.Results = m_results;
				this.triggerIndicator.TriggerPosition = m_results.TriggerPosition;

				ResultsTimeWindow.SetSelectedResults(value.Trace);

				this.tecPulseNumber.Gap = m_results.SelectedPulseGap;
				// Runs after all the bindings above are in place and after the Parameters setter
				// has added the handlers.
				m_notifyHelper.Initialize();
			}
		}

		private IResultsCollectionParameter ResultsToSynchronize
		{
			set
			{
				this.timePlot1.ResultsToSynchronize = value;
			}
		}
		
		public override ITraceParametersCollection Traces
		{
			// Reads from m_parameters, so this is usable only after Parameters has been set.
			get { return m_parameters.GenericTraces; }
		}
		
		
		public IMarkers Markers
		{
			set
			{
				m_markers = value;
				this.timePlot1.Markers = value;
			}
		}
		#endregion		// implementation properties

		#region Helper Methods

		private void ResultTypeValueChanged(object sender, EventArgs e)
		{
			// HorizontalScale and HorizontalOffset are read again on each result type change, so
			// the controls bind to whatever these return for the new type.
			this.tecXPerDiv.Parameter = m_parameters.HorizontalScale;
			this.tecXMin.Parameter = m_parameters.HorizontalOffset;
			m_resultType = m_parameters.ResultType.Value;
			this.buttonRescale.SetAutoScaleParameters(m_parameters.VerticalAutoScale, m_parameters.HorizontalAutoScale);
			UpdateResultValueControl();
		}

		private void PowerUnitsChanged(object sender, EventArgs e)
		{
			this.buttonRescale.SetAutoScaleParameters(m_parameters.VerticalAutoScale, m_parameters.HorizontalAutoScale);
		}

		private void ZeroBasedPulseNumberChanged(object sender, EventArgs e)
		{
			// ValueDecimal is cast to int, which drops any fraction; for example, 2.7 becomes 2.
			m_zeroBasedPulseNumber = (int)m_pulseAnalysis.ZeroBasedPulseNumber.ValueDecimal;
			UpdateResultValueControl();
		}

		private void UpdateResultValueControl()
		{
			// Before Results is set there is nothing to read, and the readout keeps its current
			// value. Otherwise the result is chosen by the cached result type and pulse index
			// together.
			if (m_results != null)
			{
				this.scalarControlResultValue.Result = m_results.SinglePulseResultsArray.GetResult(m_resultType, m_zeroBasedPulseNumber);
			}
		}

		#endregion
	}
}
