/*
 * Draws a narrow strip whose single renderer fills a magenta band over the lines the results time
 * range covers. It redraws whenever the results raise ResultsTimeRangeChanged.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Narrow strip beside the frequency overview showing which lines the other displays'
    /// results come from (counted up from the bottom).
    /// </summary>
    public class FrequencyOverviewResultsTimeLine : Subplot
    {
        private ResultsRenderer renderer = new ResultsRenderer();

        public FrequencyOverviewResultsTimeLine()
        {
            AddRenderer(renderer);
        }

        public IFrequencyOverviewResults Results
        {
            set { renderer.Results = value; }
        }

        private class ResultsRenderer : Renderer
        {
            private IFrequencyOverviewResults results;

            public IFrequencyOverviewResults Results
            {
                set
                {
                    results = value;
                    NotifyHelper.Add(results, "ResultsTimeRangeChanged", OnChanged, true);
                    NotifyHelper.Initialize();
                }
            }

            public override RenderingPlaneType RenderingPlane
            {
                get { return RenderingPlaneType.Data; }
            }

            public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
            {
                // Nothing is drawn without results or with an empty or negative range.
                if (results == null || results.ResultsTimeRange.Range <= 0)
                {
                    return;
                }
                LineRange range = results.ResultsTimeRange;
                // One pixel per line, counted up from the bottom: with Last at 89 the band's top
                // is r.Bottom − 90 and it runs Range pixels down.
                g.FillRectangle(Brushes.Magenta, r.Left, r.Bottom - (int)range.Last - 1, r.Width, (int)range.Range);
            }

            private void OnChanged(object sender, EventArgs e)
            {
                // A change only requests a redraw; Draw reads the range again each time.
                RequestRedraw();
            }
        }
    }
}
