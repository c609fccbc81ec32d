using System.Drawing;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Drawing helpers shared by renderers.
    /// </summary>
    public static class GraphicsHelper
    {
        /// <summary>Length in pixels from the tip of an arrow head to its base.</summary>
        public const int DefaultSize = 6;

        /// <summary>The direction an arrow head points.</summary>
        public enum ArrowOrientation { Left, Right, Up, Down }

        /// <summary>
        /// Fills an arrow head whose tip is at (x, y) and which points in the given direction.
        /// </summary>
        public static void DrawArrow(Graphics g, int x, int y, ArrowOrientation orientation, Brush brush)
        {
            int s = DefaultSize;
            Point[] p;
            switch (orientation)
            {
                case ArrowOrientation.Left:
                    p = new Point[] { new Point(x, y), new Point(x + s, y - s), new Point(x + s, y + s) };
                    break;
                case ArrowOrientation.Right:
                    p = new Point[] { new Point(x, y), new Point(x - s, y - s), new Point(x - s, y + s) };
                    break;
                case ArrowOrientation.Up:
                    p = new Point[] { new Point(x, y), new Point(x - s, y + s), new Point(x + s, y + s) };
                    break;
                default:
                    p = new Point[] { new Point(x, y), new Point(x - s, y - s), new Point(x + s, y - s) };
                    break;
            }
            g.FillPolygon(brush, p);
        }
    }
}
