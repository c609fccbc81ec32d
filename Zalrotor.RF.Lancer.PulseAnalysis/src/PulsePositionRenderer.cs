/*
 * Draws a small filled triangle on a pulse-statistics graph at the point the readout indicator
 * refers to. Draw picks the x/y pair from the results according to the plot type. FFT and
 * histogram plots use their indicator coordinates, Trend plots the trace value against the readout
 * pulse number, and TimeTrend plots it against the pulse time. The world-to-client overload of
 * DrawArrow then clamps the point to the graph edges and chooses which way the triangle points,
 * and the point overload builds the three vertices. The brush is created from the palette in
 * UpdateColors and released in CleanupGraphicsResources.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    using System;
    using Zalrotor.RF.RSA.HI;
    using Zalrotor.RF.RSA.Shared;
    using System.Drawing;
    using Zalrotor.RF.Lancer.PluginsShared;


    /// <summary>
    /// Class that renders the Arrow.
    /// </summary>
    public class PulsePositionRenderer : Renderer
    {
        /// <summary>
        /// Arrow length in pixels along its axis. The base reaches size/2 on each side of that
        /// axis, so with 8 (integer division gives 4) the triangle is 8 long and 8 wide.
        /// </summary>
        private int m_pulsePositionArrowSize = 8;
        #region "Public methods"

        private IStatisticsParameters m_parameters;
        private IStatisticsResults m_results;

        /// <summary>
        /// The tip vertex is always the target point and the base sits on the opposite side, so the
        /// name gives the direction the tip points.
        /// </summary>
        private enum ArrowType
        {
            Left = 0,
            Right = 1,
            Up = 2,
            Down = 3,
        }
        /// <summary>
        /// Both setters are write-only, and Draw does nothing until Parameters and Results have
        /// both been assigned.
        /// </summary>
        public IStatisticsParameters Parameters { set { m_parameters = value; } }
        public IStatisticsResults Results { set { m_results = value; } }

        /// <summary>
        /// This method is called by the GraphControl base class to
        /// permit the renderer to draw itself.  Not only are the
        /// graphic object and CoordinateTransform objects given in
        /// the method signature, but also is the Rectangle graph
        /// area of the graph.
        /// </summary>
        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if (m_results == null ||
                m_parameters == null) { return; }
            if (m_parameters.PlotType.Value == PulseStatisticsPlotType.FFT)
            {
                // The FFT indicator is drawn only when the FFT trace is not Invalid and both
                // indicator coordinates are ValidComplete. A partially computed indicator skips
                // the arrow for this pass.
                if (m_results.TraceFft.Status != ResultStatus.Invalid &&
                    m_results.FftPlotIndicatorYVal.Status == ResultStatus.ValidComplete &&
                    m_results.FftPlotIndicatorXValOnTrace.Status == ResultStatus.ValidComplete)
                {
                    double yVal = m_results.FftPlotIndicatorYVal.Value;
                    double xVal = m_results.FftPlotIndicatorXValOnTrace.Value;
                    try
                    {
                        DrawArrow(g, ct, r, xVal, yVal);
                    }
                    catch
                    {
                    }
                }
            }
            else if (m_parameters.PlotType.Value == PulseStatisticsPlotType.Histogram)
            {
                // Same rule as the FFT branch, applied to the histogram trace and its indicator
                // coordinates.
                if (m_results.TraceHistogram.Status != ResultStatus.Invalid &&
                   m_results.HistogramPlotIndicatorYVal.Status == ResultStatus.ValidComplete &&
                   m_results.HistogramPlotIndicatorXValOnTrace.Status == ResultStatus.ValidComplete)
                {
                    double yVal = m_results.HistogramPlotIndicatorYVal.Value;
                    double xVal = m_results.HistogramPlotIndicatorXValOnTrace.Value;
                    try
                    {
                        DrawArrow(g, ct, r, xVal, yVal);
                    }
                    catch
                    {
                    }
                }
            }
            else if (((m_parameters.PlotType.Value == PulseStatisticsPlotType.Trend) ||
                  (m_parameters.PlotType.Value == PulseStatisticsPlotType.TimeTrend)))
            {
                // readoutPulseNumber is the x value on pulse-number plots; pulseIndex is the zero-based
                // index that selects the results.
                int readoutPulseNumber = (int)m_results.ReadoutPulseNumber.ValueDecimal;
                // This index, not the readout number, selects the stored result, so the two can
                // differ while the arrow still lands on the displayed x value.
                int pulseIndex = (int)m_results.ZeroBasedReadoutPulseNumber.ValueDecimal;
                ISinglePulseResultCollection results = m_results.SinglePulseResultsArray;
                int totalNum = (int)m_results.TotalNumOfPulses.ValueDecimal;

                try
                {
                    // Keeps the index inside the pulse count. With totalNum 5 only indices 0 to 4
                    // pass, and with totalNum 0 nothing is drawn.
                    if ((0 <= pulseIndex) && (pulseIndex <= (totalNum - 1)))
                    {
                        // The y value is the selected result type for that pulse, shared by both
                        // trend plots.
                        IScalarResult traceResult = results.GetResult(m_results.TraceResultType.Value, pulseIndex);

                        switch (m_parameters.PlotType.Value)
                        {
                            case PulseStatisticsPlotType.Trend:
                                if (traceResult.Status == ResultStatus.Invalid) { break; }
                                // On a Trend plot the x axis is the readout pulse number, so that
                                // number is drawn against the trace value.
                                DrawArrow(g, ct, r, readoutPulseNumber, traceResult.Value);
                                break;
                            case PulseStatisticsPlotType.TimeTrend:
                                // TimeTrend plots against the pulse's time, so the time result for
                                // the same index is fetched, and both results must be valid before
                                // anything is drawn.
                                IScalarResult timeResult = results.GetResult(PulseResultType.Time, pulseIndex);
                                if ((traceResult.Status == ResultStatus.Invalid) || (timeResult.Status == ResultStatus.Invalid))
                                {
                                    break;
                                }
                                DrawArrow(g, ct, r, timeResult.Value, traceResult.Value);
                                break;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        public override RenderingPlaneType RenderingPlane
        {
            get
            {
                return RenderingPlaneType.Data;
            }
        }

        #endregion
        #region "Support for drawing content"
        protected override void UpdateColors()
        {
            base.UpdateColors();
            // A new brush is built from the marker colour on every palette update, and
            // CleanupGraphicsResources disposes it.
            brush = new SolidBrush(CurrentPalette.ErsatzMarker);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            DisposeObject(ref brush);
        }

        private void DrawArrow(Graphics g, ArrowType type, Point p)
        {
            Point[] points = new Point[3];
            switch (type)
            {
                case ArrowType.Left:
                    {
                        points[0].X = p.X;
                        points[0].Y = p.Y;
                        // Left arrow: the tip is at p and the base lies 8 pixels to the right,
                        // spanning p.Y-4 to p.Y+4.
                        points[1].X = p.X + m_pulsePositionArrowSize;
                        points[1].Y = p.Y - m_pulsePositionArrowSize / 2;
                        points[2].X = p.X + m_pulsePositionArrowSize;
                        points[2].Y = p.Y + m_pulsePositionArrowSize / 2;
                        break;
                    }
                case ArrowType.Right:
                    {
                        points[0].X = p.X;
                        points[0].Y = p.Y;
                        // Right arrow mirrors the left one, with the base 8 pixels to the left of
                        // the tip.
                        points[1].X = p.X - m_pulsePositionArrowSize;
                        points[1].Y = p.Y - m_pulsePositionArrowSize / 2;
                        points[2].X = p.X - m_pulsePositionArrowSize;
                        points[2].Y = p.Y + m_pulsePositionArrowSize / 2;
                        break;
                    }
                case ArrowType.Up:
                    {
                        points[0].X = p.X;
                        points[0].Y = p.Y;
                        points[1].X = p.X - m_pulsePositionArrowSize / 2;
                        // Client y grows downward, so a base at p.Y+8 lies below the tip and the
                        // triangle points up.
                        points[1].Y = p.Y + m_pulsePositionArrowSize;
                        points[2].X = p.X + m_pulsePositionArrowSize / 2;
                        points[2].Y = p.Y + m_pulsePositionArrowSize;
                        break;
                    }
                case ArrowType.Down:
                    {
                        points[0].X = p.X;
                        points[0].Y = p.Y;
                        points[1].X = p.X - m_pulsePositionArrowSize / 2;
                        // The base at p.Y-8 lies above the tip, so the triangle points down onto
                        // the value.
                        points[1].Y = p.Y - m_pulsePositionArrowSize;
                        points[2].X = p.X + m_pulsePositionArrowSize / 2;
                        points[2].Y = p.Y - m_pulsePositionArrowSize;
                        break;
                    }
            }
            SafeFillPolygon(g, points);
        }

        private void DrawArrow(Graphics g, CoordinateTransform ct, Rectangle r,
            double x, double y)
        {
            // The tests are ordered: horizontal overflow wins over vertical, and the bottom edge
            // is checked before the top.
            Point p = ct.MapWorldToClientCoordinates(x, y);
            // A point left of x = 0 is pinned to 0 and drawn as a left arrow. A point beyond
            // r.Right is pinned there and drawn as a right arrow. In both cases y stays as mapped.
            if (p.X < 0)
            {
                p.X = 0;
                DrawArrow(g, ArrowType.Left, p);
            }
            else if (p.X > r.Right)
            {
                p.X = r.Right;
                DrawArrow(g, ArrowType.Right, p);
            }
            else if (p.Y >= r.Bottom)
            {
                // At or below the bottom edge the tip is pinned to r.Bottom and the triangle
                // points down onto it, with its base 8 pixels higher.
                p.Y = r.Bottom;
                DrawArrow(g, ArrowType.Down, p);
            }
            else if (p.Y >= (r.Bottom - m_pulsePositionArrowSize))
            {
                // Within 8 pixels above the bottom the point is not moved. For example, with
                // r.Bottom 200 and p.Y 195 the tip stays at 195 and the base sits at 187.
                DrawArrow(g, ArrowType.Down, p);
            }
            else if (p.Y <= r.Top)
            {
                p.Y = r.Top;
                // At or above the top edge the tip is pinned to r.Top and the triangle points up,
                // with its base below it inside the area.
                DrawArrow(g, ArrowType.Up, p);
            }
            else if (p.Y <= (r.Top + m_pulsePositionArrowSize))
            {
                // Within 8 pixels below the top an Up arrow is used, so its base extends downward
                // into the area instead of above r.Top.
                DrawArrow(g, ArrowType.Up, p);
            }
            else
            {
                // Any interior point gets a downward arrow whose tip touches the value.
                DrawArrow(g, ArrowType.Down, p);
            }
        }

        private Brush brush;
        private void SafeFillPolygon(System.Drawing.Graphics g, System.Drawing.Point[] points)
        {
            try
            {
                // Any exception from FillPolygon is discarded so the rest of the draw pass
                // continues, such as ArgumentNullException when the brush has not been created
                // yet.
                g.FillPolygon(brush, points);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
