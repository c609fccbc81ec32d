/*
 * Draws coloured bands in the background of a time-overview plot that mark where the analysis
 * window lies and, in common spectrum mode, where the spectrum window lies. The subplot owns one
 * renderer and passes timing parameters and results straight through to it. The renderer
 * subscribes to changes in the timing parameters and requests a redraw on each one. Both setters
 * must have run before anything is drawn.
 */
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class TimeOverviewTimeWindowsIndicator : Subplot
    {
        private TimeWindowsRenderer timesRenderer = new TimeWindowsRenderer();

        public TimeOverviewTimeWindowsIndicator()
        {
            this.AddRenderer(timesRenderer);            
        }

        public IAnalysisTimingParameters AnalysisTimingParameters
        {
            set
            {
                timesRenderer.AnalysisTimingParameters = value;
            }
        }

        public ITimeOverviewResults Results
        {
            set
            {
                timesRenderer.Results = value;
            }
        }

        internal class TimeWindowsRenderer : Renderer
        {
            private Brush brushAnalysis = Brushes.Blue;
            private Brush brushSpectrum = Brushes.Red;

            public override void Draw(System.Drawing.Graphics g, CoordinateTransform ct, Rectangle r)
            {
                // Until both the parameters and the results have been supplied, the plot shows no
                // bands.
                if (parameters == null || results == null) 
                {
                    return;
                }

                // The plot is split into an upper spectrum band and a lower analysis band, each
                // one pixel shorter than half. With a height of 101, halfHeight is 50, so each
                // band is 49 pixels tall and the lower band starts at Top + 50.
                int halfHeight = r.Height / 2;

                // draw top part of plot for spectrum window, during spectrum display
                if (spectrumMode == SpectrumAnalysisTimeMode.Common)
                {
                    DrawWindow(g, ct, brushSpectrum, parameters.SpectrumOffset.Value, parameters.SpectrumStop.Value,
                        r.Top, halfHeight - 1);
                }

                // draw bottom part of plot for analysis window always
                DrawWindow(g, ct, brushAnalysis, parameters.Offset.Value, parameters.Stop.Value,
                    r.Top + halfHeight, halfHeight - 1);
            }

            private void DrawWindow(Graphics g, CoordinateTransform ct, Brush brush, double start, double stop,
                int top, int height)
            {
                int startX = ct.MapWorldXToClientX(start);
                int stopX = ct.MapWorldXToClientX(stop);

                // Taking the minimum and the absolute difference lets the stop map to the left of
                // the start. The one-pixel floor keeps a zero-length window visible: startX 40 and
                // stopX 40 give width 1.
                int x = System.Math.Min(startX, stopX);
                int width = System.Math.Max(System.Math.Abs(stopX - startX), 1);
                int y = top;
                int h = height;

                g.FillRectangle(brush, x, y, width, h);
            }

            public override RenderingPlaneType RenderingPlane
            {
                get
                {
                    // The bands sit on the background plane, so they are drawn behind whatever
                    // else the plot shows.
                    return RenderingPlaneType.Background;
                }
            }

            private IAnalysisTimingParameters parameters;
            private ITimeOverviewResults results;
            private SpectrumAnalysisTimeMode spectrumMode;

            public IAnalysisTimingParameters AnalysisTimingParameters
            {
                set
                {
                    parameters = value;

                    // Draw reads these four values live on each pass, so their handlers only
                    // request a redraw.
                    NotifyHelper.Add(parameters.Offset, Parameter_ValueChanged, false);
                    NotifyHelper.Add(parameters.Stop, Parameter_ValueChanged, false);
                    NotifyHelper.Add(parameters.SpectrumOffset, Parameter_ValueChanged, false);
                    NotifyHelper.Add(parameters.SpectrumStop, Parameter_ValueChanged, false);
                    NotifyHelper.Add(parameters.SpectrumMode, SpectrumModeChanged, true);
                    NotifyHelper.Initialize();
                }
            }

            private void Parameter_ValueChanged(object sender, System.EventArgs e)
            {
                RequestRedraw();
            }

            private void SpectrumModeChanged(object sender, System.EventArgs e)
            {
                // The mode is copied into a field because Draw checks this field rather than the
                // parameter.
                spectrumMode = parameters.SpectrumMode.Value;
                RequestRedraw();
            }

            public ITimeOverviewResults Results
            {
                set
                {
                    // Setting results does not request a redraw; only a parameter change does.
                    results = value;
                }
            }
        }
    }
}
