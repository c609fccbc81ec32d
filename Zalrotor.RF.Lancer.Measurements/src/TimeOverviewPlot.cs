/*
 * A power-versus-time plot for the time overview measurement, built from trace, graticule,
 * time-window, trigger-level and status renderers that the constructor adds. Assigning Parameters
 * passes trace and graph settings to those renderers and subscribes to the axis parameters, so the
 * X and Y ranges follow them. Results feeds the power trace and the window renderer, and
 * AnalysisTimingParameters supplies the values that dragging edits. A press within 10 pixels of a
 * window's offset or length marker starts an AnalysisWindowDragActivity, which switches the
 * overview control and rewrites the matching timing value as the mouse moves.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using Zalrotor.RF.RSA.Shared;
using sd = System.Drawing;
using HI = Zalrotor.RF.RSA.HI;
using HI_Plot = Zalrotor.RF.RSA.HI.Plot;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// This class implements a measurement class for the "Time Overview" measurement.
	/// </summary>
	public class TimeOverviewPlot : PowerPlot
	{
		/// <summary>
		/// Until an axis notification fires, the Y axis spans -60 to 40, and UpdateTransform
		/// applies these limits before any renderer draws.
		/// </summary>
		public TimeOverviewPlot()
		{
			base.YMax = 40;
			base.YMin = -60;
			base.UpdateTransform();
			base.TraceRenderers.Add(powerTraceRenderer);
			base.AddRenderer(gr);
			base.AddRenderer(timeWindowRenderer);
			base.AddRenderer(triggerRenderer);
			base.AddRenderer(statusRenderer);
		}
 
		/// <summary>
		/// The notify helper is disposed only on explicit disposal, before the base plot releases
		/// its own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				helper.Dispose();
			}
			base.Dispose (disposing);
		}

        /// <summary>
		/// Gets the XML id of the measurement.
		/// </summary>
		public override string MeasurementId
		{
			get
			{ 
				return "timeoverview"; 
			}
		}

		/// <summary>
		/// Gets the X domain of the plot.
		/// </summary>
		public override IXDomainDescription XDomain
		{
			get { return MarkerX.Time; }
		}

		/// <summary>
		/// Renders the plot, picking up the trigger settings first if they are not yet known.
		/// </summary>
		/// <param name="g">Graphics to draw on.</param>
		/// <param name="r">Client rectangle.</param>
		protected override void Render(Graphics g, Rectangle r)
		{
			// The trigger settings are picked up at the first render where the parameters and
			// their source settings exist, and they are not read again once set.
			if (null == triggerRenderer.TriggerSettings && null != parameters && null != parameters.SourceSettings)
			{
				triggerRenderer.TriggerSettings = parameters.SourceSettings.TriggerSettings;
			}
			base.Render(g, r);
		}

		/// <summary>
		/// Handles the mouse drag on the plot. 
		/// </summary>
		/// <param name="point"></param>
		/// <returns>An IDragActivity object to deal with offset the mouse drag.</returns>
		protected override HI.Plot.IDragActivity DetermineSelectDragActivity(Point point)
		{
			// Distances are in client pixels from the two marker positions that the window
			// renderer reports. The nearer marker wins, and a tie goes to length. For example,
			// X=205 with the offset at 200 and the length at 212 gives 5 and 7, so an offset drag
			// starts.
			int offDist = Math.Abs(point.X - timeWindowRenderer.OffsetLocation);
			int lenDist = Math.Abs(point.X - timeWindowRenderer.LengthLocation);
			if (Math.Min(offDist, lenDist) < 10)
			{
				OverviewControl mode = this.parameters.ControlParameter.Value;
				// The drag keeps the current family: if the control is already on a spectrum
				// setting, the spectrum offset or length is dragged, otherwise the analysis one.
				bool spectrumMode = (mode == OverviewControl.SpectrumOffset) || (mode == OverviewControl.SpectrumLength);
				OverviewControl newMode;
				if (offDist < lenDist)
				{
					newMode = spectrumMode ? OverviewControl.SpectrumOffset : OverviewControl.AnalysisOffset;
				}
				else
				{
					newMode = spectrumMode ? OverviewControl.SpectrumLength : OverviewControl.AnalysisLength;
				}
				return new AnalysisWindowDragActivity(point, this.timing, this.parameters.ControlParameter, newMode);
			}
			return base.DetermineSelectDragActivity(point);
		}
    
		#region Configurable Properties

		/// <summary>
		/// Gets or sets the parameters collection for the Time Overview measurement.
		/// </summary>
		[Browsable(false)]
		public ITimeOverviewParameters Parameters
		{
			get
			{
				return parameters;
			}
			set
			{
				// A null assignment is ignored and the previous parameters stay in place.
				if (value == null) return;
				parameters = value;

				TraceParameters = parameters.Traces;
				GraphParameters = parameters.Graph;
				timeWindowRenderer.Parameters = parameters;
				triggerRenderer.ShowTriggerLevel = parameters.ShowTriggerLevel;
				triggerRenderer.PowerUnits = parameters.PowerUnits;
				ReferenceLevel = parameters.ReferenceLevel;
				HorizontalWindow = parameters.HorizontalAxisWindow;
				VerticalWindow = parameters.VerticalAxisWindow;

				// The axis handlers are registered here and take effect when Initialize runs. The
				// two horizontal sources name their ValueChanged event explicitly.
				helper.Add(parameters.HorizontalScale, "ValueChanged", HorizontalAxis_ValueChanged, true);
				helper.Add(parameters.HorizontalStart, "ValueChanged", HorizontalAxis_ValueChanged, true);
				helper.Add(parameters.PowerUnits, VerticalAxis_ValueChanged, true);
				helper.Add(parameters.TopOfGraph, VerticalAxis_ValueChanged, true);
				helper.Add(parameters.VerticalScale, VerticalAxis_ValueChanged, true);
				helper.Initialize();
			}
		}

		/// <summary>
		/// Sets the timing parameter group.
		/// </summary>
		public IAnalysisTimingParameters AnalysisTimingParameters
		{
			set
			{
				this.timing = value;
				timeWindowRenderer.AnalysisTimingParameters = value;
			}
		}

		/// <summary>
		/// Gets or sets the results object.
		/// </summary>
		[Browsable(false)]
		public ITimeOverviewResults Results
		{
			get
			{
				return results;
			}
			set
			{
				// A null assignment is ignored, so the renderers keep the previous results.
				if (value == null) return;
				results = value;
				timeWindowRenderer.Results = results;
				powerTraceRenderer.TraceResult = results.PowerTrace;
			}
		}

		/// <summary>
		/// Sets the status condition collection.
		/// </summary>
		public IFilteredStatusConditions StatusConditions
		{
			set
			{
				statusRenderer.StatusConditions = value;
			}
		}

		/// <summary>
		/// Graph parameters used by the renderer.
		/// </summary>
		public override IGraphParameters GraphParameters
		{ 
			set
			{
				gr.GraphParameters = value;
				base.GraphParameters = value;
			}
		}  

		/// <summary>
		/// Set the trace parameters for the plot.
		/// </summary>
		private ITimeOverviewTraces TraceParameters
		{
			set
			{
				// The trace renderer collection is subscribed again after the power trace
				// parameters are assigned.
				powerTraceRenderer.TraceParameters = value.PowerTrace;
				TraceRenderers.Subscribe();
			}
		}  

		#endregion

		#region Implementation
 
		private ITimeOverviewParameters parameters;
		private IAnalysisTimingParameters timing;
		private ITimeOverviewResults results;
		private HI.TraceRenderer powerTraceRenderer = new HI.TraceRenderer();
		private TimeOverviewTimeWindowRenderer timeWindowRenderer = new TimeOverviewTimeWindowRenderer();
		private TriggerLevelRenderer triggerRenderer = new TriggerLevelRenderer();
		private HI.StatusRenderer statusRenderer = new HI.StatusRenderer();
		private HI.GraticuleRenderer gr = new HI.GraticuleRenderer();
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();

		#endregion

		#region Event handlers
        
		/// <summary>
		/// Updates the vertical axis when one of its parameters changes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void VerticalAxis_ValueChanged(object sender, EventArgs e)
		{ 
			// The Y range comes from TopOfGraph and BottomOfGraph. BottomOfGraph is read here but
			// not subscribed, so only changes to PowerUnits, TopOfGraph or VerticalScale trigger
			// this refresh.
			base.YMax = parameters.TopOfGraph.Value;
			base.YMin = parameters.BottomOfGraph.Value;
			base.UpdateTransform();
			base.Invalidate();
		}

		private void HorizontalAxis_ValueChanged(object sender, EventArgs e)
		{ 
			// X spans from the start to the start plus the scale; for example, start 0.002 and
			// scale 0.01 give 0.002 to 0.012.
			base.XMin = parameters.HorizontalStart.Value;
			base.XMax = base.XMin + parameters.HorizontalScale.Value;
			base.UpdateTransform();
			base.Invalidate();
		}

		#endregion

		// ---- [ AnalysisWindowDragActivity ] ---------------------------------
		#region Support class: AnalysisWindowDragActivity

		protected class AnalysisWindowDragActivity : HI_Plot.DragActivityBase, HI_Plot.IDragActivity
		{
			/// <summary>
			/// Holds the timing parameters to edit, the overview control parameter and which of the
			/// four controls this drag targets.
			/// </summary>
			public AnalysisWindowDragActivity(Point anchor, IAnalysisTimingParameters timing,
				IEnumParameter<OverviewControl> overview,
				OverviewControl whichControl)
				: base(anchor)
			{
				this.timing = timing;
				this.overview = overview;
				this.whichControl = whichControl;
			}

			#region IDragActivity Members

			System.Windows.Forms.Cursor HI_Plot.IDragActivity.Cursor
			{
				get { return offsetCursor; }
			}

			void HI_Plot.IDragActivity.BeginDrag()
			{
				// Starting the drag selects the targeted control in the overview parameter.
				overview.Value = whichControl;
			}

			void HI_Plot.IDragActivity.ContinueDrag(Point point, HI.CoordinateTransform ct)
			{
				UpdateLocation(point);
				if (XDragEnabled)
				{
					// The mouse X is mapped to world X on the time axis, and every edit for this
					// move happens inside one ISDB transaction.
					double offset = ct.MapClientXToWorldX(point.X);
					using (RSASystem.System.ISDB.BeginTransaction())
					{
						switch (whichControl)
						{
							case OverviewControl.AnalysisOffset:
								timing.Offset.Value = offset;
								break;
							case OverviewControl.AnalysisLength:
								// Length controls are set to the distance from the current offset,
								// so X=0.05 with an offset of 0.01 requests 0.04; offset controls
								// take the mapped position directly.
								timing.LengthRequested.Value = offset - timing.Offset.Value;
								break;
							case OverviewControl.SpectrumOffset:
								timing.SpectrumOffset.Value = offset;
								break;
							case OverviewControl.SpectrumLength:
								timing.SpectrumLengthRequested.Value = offset - timing.SpectrumOffset.Value;
								break;
							default:
								break;
						}
					}
				}
			}

			void HI_Plot.IDragActivity.EndDrag()
			{
			}

			#endregion

			private static System.Windows.Forms.Cursor offsetCursor = System.Windows.Forms.Cursors.SizeWE;
			private IAnalysisTimingParameters timing;
			private IEnumParameter<OverviewControl> overview;
			private OverviewControl whichControl;
		}

		#endregion
	} // End of TimeOverviewPlot class
}
