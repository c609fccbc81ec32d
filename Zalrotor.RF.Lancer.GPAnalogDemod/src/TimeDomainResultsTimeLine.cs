/*
 * Draws a magenta band, full subplot height, over the span of a results time window, in the
 * background plane behind other plot content. The subplot hands the window object to a nested
 * renderer, which registers a change handler that requests a redraw. Nothing is drawn until a
 * window is set and its value is valid.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Time line limit subplot
    /// </summary>
    public class TimeDomainResultsTimeLine : Subplot
    {
        Renderer renderer = new Renderer();

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeDomainResultsTimeLine"/> class.
        /// </summary>
        public TimeDomainResultsTimeLine()
        {
            AddRenderer(renderer);
        }

        /// <summary>
        /// Sets the results time window.  
        /// The caller must first create the results time window and pass it in.
        /// </summary>
        /// <value>The results time window.</value>
        public ITimeWindowResult ResultsTimeWindow
        {
            set
            {
                renderer.ResultsTimeWindow = value;
            }
        }

        class Renderer : RSA.HI.Renderer
        {
            System.Drawing.Pen pen = Pens.Magenta;
            System.Drawing.Brush brush = Brushes.Magenta;

            ITimeWindowResult resultsTime;

            public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
            {
                // No band is drawn when no window has been set or its value is TimeWindow.Invalid.
                if (resultsTime == null || resultsTime.Value == TimeWindow.Invalid)
                {
                    return;
                }

                int x1 = ct.MapWorldXToClientX(resultsTime.Value.Start);
                int x2 = ct.MapWorldXToClientX(resultsTime.Value.End);

                // Using the minimum and an absolute difference still draws a window whose end maps
                // left of its start: x1=120, x2=80 gives x=80, width=40. A zero-width window is
                // widened to one pixel so it stays visible.
                int x = Math.Min(x1, x2);
                int width = Math.Max(Math.Abs(x2 - x1), 1);

                g.FillRectangle(brush, x, r.Top, width, r.Height);
            }

            public override RenderingPlaneType RenderingPlane
            {
                get { return RenderingPlaneType.Background; }
            }

            public ITimeWindowResult ResultsTimeWindow
            {
                set
                {
                    resultsTime = value;

                    // Each later change of the window value then triggers a redraw through
                    // ResultsTimeWindow_ValueChanged.
                    NotifyHelper.Add(resultsTime, ResultsTimeWindow_ValueChanged, true);
                    NotifyHelper.Initialize();
                }
            }

            void ResultsTimeWindow_ValueChanged(object sender, EventArgs e)
            {
                RequestRedraw();
            }
        }
    }
}
