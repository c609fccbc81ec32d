/*
 * Connects a spectrum analyzer's parameters and results to a power plot built from several
 * renderers. The Parameters setter hands the parameter objects to the renderers, and through the
 * helper it registers handlers that copy frequency and level limits into the plot's axes when
 * those values change. TraceWaveforms stores the latest results, and RedrawRequiredForNewResults
 * uses them to limit how often partial sweeps are redrawn. Render gives the mask renderer its
 * trigger settings the first time parameters with source settings are available. Because
 * RedrawRequiredForNewResults reads results while a sweep is incomplete, TraceWaveforms should be
 * set before partial results arrive.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using static Zalrotor.RF.RSA.HI.Plot;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class SpectrumPlot : PowerPlot
	{
		#region Fields

		/// <summary>
		/// Time of the last redraw that was let through. It starts at DateTime.MinValue, so the
		/// first 100 ms time check always passes.
		/// </summary>
		private DateTime lastUpdate;
		
		private ISpectrumAnalyzerParameters parameters;
		/// <summary>
		/// Stays null until TraceWaveforms is set; RedrawRequiredForNewResults dereferences it
		/// whenever the results are incomplete.
		/// </summary>
		private ISpectrumAnalyzerResults results;
		 
		private TraceRenderer rendererTrace1	= new TraceRenderer();
		private TraceRenderer rendererTrace2	= new TraceRenderer();
		private TraceRenderer rendererTrace3	= new TraceRenderer();
		private TraceRenderer rendererTrace4	= new TraceRenderer();
		private SpectrogramTraceRenderer rendererTrace5 = new SpectrogramTraceRenderer();
        
		private MeasurementFrequencyRenderer rendererMF = new MeasurementFrequencyRenderer();
		private FrequencyMaskRenderer rendererMask = new FrequencyMaskRenderer(false);
		private TraceSearchRenderer rendererTraceSearch = new TraceSearchRenderer();
		private StatusRenderer rendererStatus = new StatusRenderer();
		private GraticuleRenderer rendererGraticule = new GraticuleRenderer();

		/// <summary>
		/// Holds the event subscriptions made in the Parameters setter and is disposed with the
		/// plot.
		/// </summary>
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();
		
		#endregion

		#region Constructor

		public SpectrumPlot()
		{
			// Trace renderers are added in reverse number order, so trace 5 is first in the
			// collection.
			TraceRenderers.Add(rendererTrace5);
			TraceRenderers.Add(rendererTrace4);
			TraceRenderers.Add(rendererTrace3);
			TraceRenderers.Add(rendererTrace2);
			TraceRenderers.Add(rendererTrace1);
			AddRenderer(rendererMF);
			AddRenderer(rendererMask);
			AddRenderer(rendererTraceSearch);
			AddRenderer(rendererGraticule);
			AddRenderer(rendererStatus);
		}

		#endregion

		#region Overrides

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				helper.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion

		#region IPlot Members

		/// <summary>
        /// Gets a string identifying the measurement that this plot belongs to.
        /// </summary>
		public override string MeasurementId
		{
			get { return "specan"; }
		}

		/// <summary>
		/// Gets a phrase describing the x markers (aka major x units) suitable for 
		/// displaying next to the plot.
		/// </summary>
		public override IXDomainDescription XDomain
		{
			get { return MarkerX.Frequency; }
		}

		protected override bool RedrawRequiredForNewResults
		{
			get
			{
				// Complete results skip this throttle and go straight to the base check.
				if (!ResultsToSynchronize.ResultsAreComplete)
				{
					// Maps the frequency span of the segment just acquired to client pixel
					// columns.
					int xStart = transform.MapWorldXToClientX(results.SegmentStart);
					int xEnd = transform.MapWorldXToClientX(results.SegmentStop);

					// A segment lying wholly outside the visible area changes nothing on screen.
					if (xEnd < ClientRectangle.Left || xStart > ClientRectangle.Right)
					{
						return false;
					}

					int width = ClientRectangle.Width;
					if (width == 0)
					{
						return false;
					}
					
					// Splits the client width into ten bands. For example, with Left 0 and width
					// 500, xStart 120 falls in band 2 and xEnd 180 falls in band 3, so the update
					// is drawn. If both ends fall in band 2, it is drawn only after 100 ms have
					// passed since the last redraw.
					int yStart = 10*(xStart-ClientRectangle.Left)/width;
					int yEnd = 10*(xEnd-ClientRectangle.Left)/width;
					TimeSpan timeForUpdate = DateTime.Now - lastUpdate;

					if ((yStart == yEnd) && (timeForUpdate.TotalMilliseconds < 100))
					{
						return false;
					}
				}

				// The timer is reset on every pass that reaches the base check, whether the
				// results are partial or complete.
				lastUpdate = DateTime.Now;
				return base.RedrawRequiredForNewResults;
			}
		}

		protected override void Render(Graphics g, Rectangle r)
		{
			// Runs only while the mask has no trigger settings, so once they are set, later
			// changes to SourceSettings are not copied here.
			if (rendererMask.TriggerSettings == null && parameters != null && parameters.SourceSettings != null)
			{
				rendererMask.TriggerSettings = parameters.SourceSettings.TriggerSettings;
				// Set Multi-acq for mask lines only
				rendererMask.MultiAcquisition = parameters.SourceSettings.MultipleAcquisitions;
			}
			base.Render(g, r);
		}

		protected override IDragActivity DetermineSelectDragActivity(Point point)
		{
            // The measurement frequency renderer gets the first chance to claim a drag at the
            // point. If it returns null, the base plot's behaviour is used.
            IDragActivity drag = rendererMF.GetDragActivity(point, transform, ClientRectangle);
			return (drag != null) ? drag : base.DetermineSelectDragActivity(point);
		}

		#endregion

		#region Public Fields

        protected override bool TraceLegendSupported
        {
            get { return true; }
        }

        public ISpectrumAnalyzerParameters Parameters
		{
			set 
			{
				parameters = value;
				
				helper.Add(parameters.FrequencyDisplayStart, new EventHandler(FrequencyAxis_ValueChanged), true);
				helper.Add(parameters.FrequencyDisplayStop, new EventHandler(FrequencyAxis_ValueChanged), true);
				helper.Add(parameters.TopOfGraph, new EventHandler(VerticalAxis_ValueChanged), true);
				helper.Add(parameters.PowerUnits, new EventHandler(VerticalAxis_ValueChanged), true);
				helper.Add(parameters.BottomOfGraph, new EventHandler(VerticalAxis_ValueChanged), true);

				helper.Add(parameters.LogFrequencyDisplay, "ValueChanged", new EventHandler(LogFrequencyDisplay_ValueChanged), true);
				// Called after all subscriptions are added.
				helper.Initialize();

				// These assignments run after the helper is set up, and each one passes the
				// parameter objects on to the renderers or to the base plot.
				TraceParameters = parameters.Traces;
				ReferenceLevel = parameters.ReferenceLevel;
				GraphParameters = parameters.Graph;
				VerticalWindow = parameters.VerticalAxisWindow;

				rendererGraticule.SetXLogDisplayParameters(parameters.LogFrequencyDisplay,
					parameters.FrequencyDisplayStart, parameters.FrequencyDisplayStop);
				rendererMask.CenterFrequency = parameters.CenterFrequency;
			}
		}

		public ILancerAnalysisParameters AnalysisParameters
		{
			set 
			{ 
				rendererMF.AnalysisParameters = value; 
				Markers = value.Markers;
				SearchSystem = value.SearchSystem;
			}
		}

		private void FrequencyAxis_ValueChanged(object sender, EventArgs e)
		{
			// Reads the current values of both limits, whichever one raised the event.
			XMin = parameters.FrequencyDisplayStart.Value;
			XMax = parameters.FrequencyDisplayStop.Value;

			UpdateTransform();
			Invalidate();
		}

		private void VerticalAxis_ValueChanged(object sender, EventArgs e)
		{
			YMax = parameters.TopOfGraph.Value;
			YMin = parameters.BottomOfGraph.Value;

			UpdateTransform();
			Invalidate();
		}

		private void LogFrequencyDisplay_ValueChanged(object sender, EventArgs e)
		{
			bool value = parameters.LogFrequencyDisplay.Value;
			// Log mode swaps the horizontal axis window, switches the transform to a logarithmic X
			// axis and clears FrequencyWindow. Linear mode restores FrequencyWindow from
			// FrequencyControlAxisWindow.
			HorizontalWindow = (value) ? 
				parameters.LogFrequencyDisplayAxisWindow : 
				parameters.LinFrequencyDisplayAxisWindow;

			transform.LogX = value;
			FrequencyWindow = (value) ? null : parameters.FrequencyControlAxisWindow;
		}

		private ISpectrumAnalyzerTraces TraceParameters
		{
			set
			{
				rendererTrace1.TraceParameters = value.Trace1;
				rendererTrace2.TraceParameters = value.Trace2;
				rendererTrace3.TraceParameters = value.Trace3;
				rendererTrace4.TraceParameters = value.Trace4;
				rendererTrace5.TraceParameters = value.Trace5;

				// Subscribes only after all five renderers have their new trace parameters.
				this.TraceRenderers.Subscribe();
			}
		}

		public ISpectrumAnalyzerResults TraceWaveforms
		{
			set
			{
				results = value;
				
				rendererTrace1.TraceResult = value.Trace1;
				rendererTrace2.TraceResult = value.Trace2;
				rendererTrace3.TraceResult = value.Trace3;
				rendererTrace4.TraceResult = value.Trace4;
				rendererTrace5.TraceResult = value.Trace5;
				// The search renderer receives the traces in order 1 to 5, unlike the reversed
				// order used in TraceRenderers.
				rendererTraceSearch.Traces = new IWaveformResult[] 
					{value.Trace1, value.Trace2, value.Trace3, value.Trace4, value.Trace5};
			}
		}

        public IFilteredStatusConditions StatusConditions
		{
			set { rendererStatus.StatusConditions = value; }
		}

        public ISearchSystem SearchSystem
        { 
            set 
            { 
                rendererTraceSearch.SearchSystem = value; 
            }
        }

		#endregion

		public override IGraphParameters GraphParameters
		{
			set
			{
				// The graticule gets the graph parameters before the base plot does.
				rendererGraticule.GraphParameters = value;
				base.GraphParameters = value;
			}
			
		}
	}
}
