using System;
using System.Drawing;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Maps world coordinates of a plot to client pixels of its rectangle and back. XMin maps to
    /// the left edge and XMax to r.Left + r.Width; YMax maps to the top and YMin to r.Top + r.Height.
    /// With LogX the horizontal axis is logarithmic.
    /// </summary>
    public class CoordinateTransform
    {
        private Rectangle r = new Rectangle(0, 0, 1, 1);
        private double xMin;
        private double yMin;
        private double xMax = 1;
        private double yMax = 1;
        private bool logX;

        /// <summary>
        /// Sets the client rectangle and the world coordinates shown in it.
        /// </summary>
        public void Update(Rectangle r, double xMin, double yMin, double xMax, double yMax)
        {
            this.r = r;
            this.xMin = xMin;
            this.yMin = yMin;
            this.xMax = xMax;
            this.yMax = yMax;
        }

        /// <summary>True when the horizontal axis is logarithmic.</summary>
        public bool LogX
        {
            get { return logX; }
            set { logX = value; }
        }

        /// <summary>World X at the left edge.</summary>
        public double XMin
        {
            get { return xMin; }
        }

        /// <summary>World X at the right edge.</summary>
        public double XMax
        {
            get { return xMax; }
        }

        public int MapWorldXToClientX(double x)
        {
            double left = AxisX(xMin);
            return r.Left + ToPixel((AxisX(x) - left) * r.Width / (AxisX(xMax) - left));
        }

        public int MapWorldYToClientY(double y)
        {
            return r.Bottom - ToPixel((y - yMin) * r.Height / (yMax - yMin));
        }

        public Point MapWorldToClientCoordinates(double x, double y)
        {
            return new Point(MapWorldXToClientX(x), MapWorldYToClientY(y));
        }

        public double MapClientXToWorldX(double x)
        {
            double left = AxisX(xMin);
            double a = left + (x - r.Left) * (AxisX(xMax) - left) / r.Width;
            return logX ? Math.Pow(10, a) : a;
        }

        public double MapClientYToWorldY(double y)
        {
            return yMin + (r.Bottom - y) * (yMax - yMin) / r.Height;
        }

        private double AxisX(double x)
        {
            return logX ? Math.Log10(x) : x;
        }

        /// <summary>
        /// Rounds to the nearest pixel; points far off the plot are held at a distance GDI+ can draw.
        /// </summary>
        private static int ToPixel(double p)
        {
            return (int)Math.Round(Math.Max(-1.0e6, Math.Min(1.0e6, p)));
        }
    }
}
