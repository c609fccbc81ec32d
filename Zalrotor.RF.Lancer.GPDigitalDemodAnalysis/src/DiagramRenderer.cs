/*
 * Draws a trace's waveform as connected polylines on a diagram, using the client rectangle as the
 * visible horizontal range. Draw checks the trace parameters and result, copies the result's
 * waveform into the inherited waveform field, and passes control to DrawDiagramPoints.
 * DrawDiagramPoints splits the waveform into contiguous runs and draws each run with the pen that
 * UpdateColors builds from the selected trace's palette color. When x stops increasing inside a
 * run, the line wraps across the visible span, leaving at the right edge and re-entering at the
 * left. GetPoint supplies each point's coordinates and can be overridden.
 */
using System.Drawing;
using System.Collections.Generic;
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{

    public class DiagramRenderer : TraceRenderer
    {
        /// <summary>
        /// Rebuilt on every UpdateColors call and released in CleanupGraphicsResources; it is null
        /// until the first color update.
        /// </summary>
        protected Pen pen;
        /// <summary>
        /// Reused buffer that holds one run's client-space points; it is cleared at the start of
        /// each run.
        /// </summary>
        protected List<Point> points = new List<Point>();

        protected override void UpdateColors()
        {
            base.UpdateColors();
            Color traceColor = GetTraceColor();
            pen = new Pen(traceColor);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            DisposeObject<Pen>(ref pen);
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Nothing is drawn unless the parameters are valid, the result is non-empty and its
            // status differs from the enum's default value.
            if (TraceParameters == null ||
                TraceResult == null ||
                !TraceParameters.Valid.Value ||
                TraceResult.Count == 0 ||
                TraceResult.Status == default(ResultStatus))
            {
                return;
            }

            waveform = TraceResult.GetValue();

            // The waveform is cached even when the trace is disabled; only the drawing is skipped.
            if (TraceParameters.Enable.Value)
            {
                DrawDiagramPoints(g, ct, r);
            }
        }

        /// <summary>
        /// The horizontal coordinate comes from the point's yMinimum and the vertical coordinate
        /// from its yMaximum.
        /// </summary>
        protected override void GetPoint(WaveformPoint wfm, out double x, out double y)
        {
            x = wfm.yMinimum;
            y = wfm.yMaximum;
        }

        public virtual IDiagramResults Results
        {
            // The base setter discards the value; derived renderers may override it.
            set { }
        }

        #region private methods

        private Color GetTraceColor()
        {
            Color traceColor = Color.White;

            // With no parameters the Trace1 color is used, and any selection outside the five
            // listed keeps white.
            switch (TraceParameters == null ? TraceSelection.Trace1 : TraceParameters.Trace)
            {
                case TraceSelection.Trace1:
                    traceColor = CurrentPalette.Trace1;
                    break;
                case TraceSelection.Trace2:
                    traceColor = CurrentPalette.Trace2;
                    break;
                case TraceSelection.Trace3:
                    traceColor = CurrentPalette.Trace3;
                    break;
                case TraceSelection.Trace4:
                    traceColor = CurrentPalette.Trace4;
                    break;
                case TraceSelection.Trace5:
                    traceColor = CurrentPalette.Trace5;
                    break;
            }
            return traceColor;
        }

        // Draw the trace as discrete points on the constellation diagram based
        // on the trace's waveform.
        protected virtual void DrawDiagramPoints(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // The coordinate transform uses scaled floating pts.  If we illuminate a region very close
            // to the edge of the monitor, some illuminated points will end up off the monitor.  This
            // corrects that issue.
            double left = ct.MapClientXToWorldX(r.Left);
            // rangeMinimum is the world-space width of the visible rectangle, and it is the amount
            // by which a wrapped point is shifted.
            double right = ct.MapClientXToWorldX(r.Right);
            double rangeMinimum = right - left;

            int count = waveform.Count;
            int i = 0;
            // pointsToSkip carries across runs: 2 means the next run's first point is shifted one
            // span left, and 1 means the point after it is taken unshifted.
            int pointsToSkip = 0;
            while (i < count)
            {
                int skipI = i;

                WaveformPoint point = waveform[i++];
                // Only a valid point that is not marked last of its contiguous block starts a run.
                if (point.IsValid && !point.LastOfContiguous)
                {
                    points.Clear();

                    double lastX = System.Double.MinValue;
                    do
                    {
                        double x, y;
                        GetPoint(point, out x, out y);
                        bool triggerDropPoints = false;
                        if (pointsToSkip == 2)
                        {
                            x -= rangeMinimum;
                            --pointsToSkip;
                        }
                        else if (pointsToSkip == 1)
                        {
                            --pointsToSkip;
                        }
                        else if (x <= lastX)
                        {
                            // An x no greater than the previous x is treated as a wrap, and the
                            // point is drawn one span to the right. With a span of 10, a step from
                            // 9.5 to 0.5 draws the 0.5 point at 10.5, past the right edge.
                            triggerDropPoints = true;
                            x += rangeMinimum;
                        }

                        lastX = x;
                        Point p = ct.MapWorldToClientCoordinates(x, y);
                        points.Add(p);

                        if (triggerDropPoints)
                        {
                            // Rewinds so the next run restarts at the previous point. In the
                            // example that run begins at 9.5 - 10 = -0.5, left of the edge, then
                            // goes to 0.5, so the line re-enters from the left. The rewind is two
                            // points, or one when the run had only its first point.
                            pointsToSkip = Math.Min(2, i - skipI);
                            i -= pointsToSkip;
                            break;
                        }

                        // Reaching the end of the waveform closes the run before the loop
                        // condition would test the already drawn point again.
                        if (i == count)
                        {
                            break;
                        }

                        // A failed read ends the run with the points collected so far.
                        try
                        {
                            point = waveform[i++];
                        }
                        catch
                        {
                            break;
                        }
                    }
                    while (point.IsValid && !point.LastOfContiguous);

                    try
                    {
                        // DrawLines needs at least two points, so a single-point run draws
                        // nothing; any drawing error is swallowed so the remaining runs still
                        // draw.
                        if (points.Count > 1)
                        {
                            Point[] tracePoints = points.ToArray();
                            g.DrawLines(pen, tracePoints);
                        }
                    }
                    catch (Exception)
                    {
                        // no-op
                    }
                }
            }
        }
        #endregion
    }
}
