/*
 * A subplot that draws two filled bars for the frequency overview results. The blue bar on the
 * left half shows the analysis time range, and the red bar on the right half shows the spectrum
 * time range. Setting Results on the subplot passes it to the one nested renderer, which registers
 * for time-range notifications and requests a redraw when one arrives. Draw does nothing until
 * results have been set.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;
using HI = Zalrotor.RF.RSA.HI;
using HI_Plot = Zalrotor.RF.RSA.HI.Plot;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Subplot that indicates the analysis and spectrum time windows of the frequency overview.
	/// </summary>
	public class FrequencyOverviewTimeWindowsIndicator : HI.Subplot
    {
        public FrequencyOverviewTimeWindowsIndicator()
		{
			AddRenderer(timesRenderer);
		}

		public IFrequencyOverviewResults Results
		{
			set
			{
				timesRenderer.Results = value;
			}
		}

		#region Renderer

		internal class TimeWindowsRenderer : HI.Renderer
		{
			public TimeWindowsRenderer()
			{
			}

			public override void Draw(Graphics g, HI.CoordinateTransform ct, Rectangle r)
			{
				if (null == results) return;
				int halfWidth = r.Width / 2;
				// Each range value is cast to int and used directly as pixels, measured up from
				// r.Height. For example, Height 100, Last 30 and Range 10 give a bar whose top is
				// at y=70 and which is 10 pixels tall.
				DrawWindow(g, this.analysisBrush, r.Left + 1, r.Height - (int)results.AnalysisTimeRange.Last, halfWidth - 1, (int)results.AnalysisTimeRange.Range);
				DrawWindow(g, this.spectrumBrush, r.Left + halfWidth + 1, r.Height - (int)results.SpectrumTimeRange.Last, halfWidth - 1, (int)results.SpectrumTimeRange.Range);
			}

			private void DrawWindow(Graphics g, System.Drawing.Brush brush, int left, int top, int width, int height)
			{
				g.FillRectangle(brush, left, top, width, height);
			}

			public override HI.RenderingPlaneType RenderingPlane
			{
				get { return HI.RenderingPlaneType.Readout; }
			}

			public IFrequencyOverviewResults Results
			{
				set
				{
					results = value;
					// Only the AnalysisTimeRangeChanged notification of the new results is
					// registered. Initialize then activates the registrations held by the helper.
					this.NotifyHelper.Add(results, "AnalysisTimeRangeChanged", results_TimeRangeChanged, true);
					this.NotifyHelper.Initialize();
				}
			}
            private void results_TimeRangeChanged(object sender, System.EventArgs e)
			{
				RequestRedraw();
			}

			private IFrequencyOverviewResults results;
			private Brush analysisBrush = new SolidBrush(Color.Blue);
			private Brush spectrumBrush = new SolidBrush(Color.Red);
		}

		#endregion

		#region Implementation

		private TimeWindowsRenderer timesRenderer = new TimeWindowsRenderer();

		#endregion
	} // End of FrequencyOverviewTimeWindowsIndicator class
}
