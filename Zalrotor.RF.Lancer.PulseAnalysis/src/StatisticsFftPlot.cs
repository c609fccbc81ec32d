using System;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	/// <summary>
	/// Statistics plot. It draws a bar-graph renderer for the histogram and renderers for the
	/// trace, FFT and time-trend traces. It redraws when results are reprocessed and when the
	/// scales change.
	/// </summary>
	public class StatisticsFftPlot : TimePlot
	{
		private Container components = null;
		private IStatisticsParameters m_parameters;
		private IStatisticsResults m_results;
		private StatisticsMarkerRenderer m_markerRenderer;
		private PulsePositionRenderer m_pulsePositionRenderer = new PulsePositionRenderer();
		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		private IsdbNotifyHelper m_scaleNotifyHelper = new IsdbNotifyHelper();
		private DisposableContainer m_disposables = new DisposableContainer();


		public StatisticsFftPlot()
		{
			InitializeComponent();

			AddRenderer(m_pulsePositionRenderer);
			m_disposables.Add(m_notifyHelper);
			m_disposables.Add(m_scaleNotifyHelper);
		}

		#region Public Members
		/// <summary>
		/// Sets the IStatisticsParameters
		/// </summary>
		public IStatisticsParameters Parameters
		{
			set
			{
				m_parameters = value;
				m_pulsePositionRenderer.Parameters = value;

				// The marker renderer may not exist yet. CreateMarkerRenderer hands it the
				// parameters when it is made later.
				if (m_markerRenderer!=null)
					m_markerRenderer.Parameters = value;

				m_notifyHelper.Add(m_parameters.ResultType, OnResultTypeChanged);
				m_notifyHelper.Add(m_parameters.PlotType, OnPlotTypeChanged, true);
				// call initial change handlers
				m_notifyHelper.Initialize();
			}
		}

		/// <summary>
		/// Sets the IStatisticsResults
		/// </summary>
		public IStatisticsResults Results
		{
			set
			{
				// Parameters must be set first, because this setter reads m_parameters.Traces
				// without a null check.
				m_results = value;

				BarGraphRenderer bgr = new BarGraphRenderer();
				bgr.TraceParameters = m_parameters.Traces.TraceHistogram;
				bgr.TraceResult = m_results.TraceHistogram;
				TraceRenderers.Add(bgr);
				m_notifyHelper.Add(m_parameters.Traces.TraceHistogram.Enable, OnHistogramEnableChanged, true);

				//Create renderers for traces
				TraceInformation[] traceInfo = new TraceInformation[3] {
					new TraceInformation(m_parameters.Traces.Trace, m_results.Trace),
					new TraceInformation(m_parameters.Traces.TraceFft, m_results.TraceFft),
					new TraceInformation(m_parameters.Traces.TraceTimeTrend, m_results.TraceTimeTrend)
				};

				CreateTraceRenderers(traceInfo);
				m_pulsePositionRenderer.Results = value;

				m_notifyHelper.Add(value.ResultsReprocessed, ResultsReprocessed);

				m_notifyHelper.Initialize();
			}
		}
		#endregion
		/// <summary>
		/// Responds to change notifications to the histogram's enable cell
		/// </summary>
		void OnHistogramEnableChanged(object sender, EventArgs e)
		{
			if (m_parameters == null) return;
			// Vertical grid lines are hidden while the histogram is shown.
			Graticule.DisplayVerticalGridLines = !m_parameters.Traces.TraceHistogram.Enable.Value;
		}

		/// <summary>
		/// Creates a StatisticsMarkerRenderer
		/// Overridden to be able to set the Parameters on the marker renderer
		/// </summary>
		public override MarkerRenderer CreateMarkerRenderer(IMeasurementMarkerParameter mmp, IXDomainDescription xDomain)
		{
			m_markerRenderer = new StatisticsMarkerRenderer(mmp, xDomain, null);

			if (m_parameters != null)
				m_markerRenderer.Parameters = m_parameters;

			return m_markerRenderer;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Disposes both notify helpers added in the constructor.
				m_disposables.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		public override IXDomainDescription XDomain
		{
			get
			{
				// Markers on this plot use the time domain.
				return MarkerX.Time;
			}
		}



		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		#region Result Notification Handlers
		/// <summary>
		/// Responds to changed result notifications
		/// </summary>
		void ResultsReprocessed(object sender, EventArgs e)
		{
			if (m_results == null) return;
			Invalidate();
		}
		#endregion

		#region Scale Notification Handlers
		/// <summary>
		/// Responds to change notifications on results type and plot type
		/// </summary>
		void OnResultTypeChanged(object sender, EventArgs e)
		{
			ScalesReplaced();
		}

		/// <summary>
		/// Responds to change notifications on results type and plot type
		/// </summary>
		void OnPlotTypeChanged(object sender, EventArgs e)
		{
			ScalesReplaced();
		}
		/// <summary>
		/// Responds to change notifications on results type and plot type
		/// </summary>
		void ScalesReplaced()
		{
			if (m_parameters == null) return;

			//Remove all of the notifications
			m_scaleNotifyHelper.RemoveAll();

			//Add all of the new notications
			m_scaleNotifyHelper.Add(m_parameters.TopOfGraph, VerticalChanged);
			m_scaleNotifyHelper.Add(m_parameters.BottomOfGraph, VerticalChanged, true);
			m_scaleNotifyHelper.Add(m_parameters.HorizontalScale, HorizontalChanged);
			m_scaleNotifyHelper.Add(m_parameters.HorizontalOffset, HorizontalChanged, true);
			m_scaleNotifyHelper.Initialize();

			//reset the vertical & horizontal window
			this.VerticalWindow = m_parameters.VerticalAxisWindow;
			// The axis windows are reassigned for the same reason.
			this.HorizontalWindow = m_parameters.HorizontalAxisWindow;
		}
		/// <summary>
		/// Responds to change notifications on top of graph and bottom of graph
		/// </summary>
		void VerticalChanged(object sender, EventArgs e)
		{	
			// Notifications are ignored until both results and parameters are set.
			if (m_results == null || m_parameters == null) return;
			this.YMax = m_parameters.TopOfGraph.Value;
			this.YMin = m_parameters.BottomOfGraph.Value;

			this.UpdateTransform();
			Invalidate();
		}
		/// <summary>
		/// Responds to horizontal window change notifications
		/// </summary>
		void HorizontalChanged(object sender, EventArgs e)
		{
			if (m_results == null || m_parameters == null) return;
			this.XMin = m_parameters.HorizontalOffset.Value;
			// The horizontal scale is a span measured from the offset. Example: offset 2 and scale
			// 10 show 2..12.
			this.XMax = this.XMin + m_parameters.HorizontalScale.Value;

			this.UpdateTransform();
			Invalidate();
		}
		#endregion
	}
}
