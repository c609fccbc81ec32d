/*
 * Draws a trace as a bar graph: each point becomes a translucent filled rectangle with an opaque
 * outline, running from the point's Y down to the bottom of the plot rectangle. UpdateColors
 * builds the pen and brushes from the trace color, DrawSegment draws with them, and
 * CleanupGraphicsResources disposes them.
 */
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
  public class BarGraphRenderer : TraceRenderer
  {
    private Pen pen;
    private Brush brushSinglePixel;
    private Brush brushBarInterior;

    protected override void DrawSegment(Graphics g, Rectangle r, Point[] points)
    {
      int length = points.Length;
      for (int index = 0; index < length; ++index)
      {
        int x = points[index].X;
        int left = r.Left;
        int right = r.Right;
        // Bar edges sit halfway between neighbouring X values, and the end bars are mirrored about
        // their point. For example, X = 10, 20, 40 gives bars 5–15, 15–30 and 30–50. A single
        // point fills the whole width of r.
        if (length > 1)
        {
          if (index > 0)
            left = (points[index - 1].X + x) / 2;
          if (index < length - 1)
            right = (points[index + 1].X + x) / 2;
          if (index == 0)
            left = (2 * x) - right;
          if (index == length - 1)
            right = (2 * x) - left;
        }
        int nWidth = right - left;
        int y = points[index].Y;
        int nHeight = r.Bottom - y;
        Rectangle rect = new Rectangle(left, y, nWidth, nHeight);
        g.FillRectangle(this.brushBarInterior, rect);
        g.DrawRectangle(this.pen, rect);
      }
    }

    public override object Clone()
    {
      BarGraphRenderer clone = new BarGraphRenderer();
      clone.TraceParameters = this.TraceParameters;
      clone.TraceResult = this.TraceResult;
      return clone;
    }

    protected override void UpdateColors()
    {
      base.UpdateColors();

      Color traceColor = GetTraceColor();
      this.pen = new System.Drawing.Pen(traceColor);
      this.brushSinglePixel = new SolidBrush(traceColor);
      // Alpha 100 of 255 lets the grid and other traces show through the bar interior.
      this.brushBarInterior = new SolidBrush(Color.FromArgb(100, traceColor));
    }

    protected override void CleanupGraphicsResources()
    {
      DisposeObject<Pen>(ref this.pen);
      DisposeObject<Brush>(ref this.brushSinglePixel);
      DisposeObject<Brush>(ref this.brushBarInterior);
    }
  }
}
