using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Marks every listed spur with its number above its peak, in the plot's foreground color; the
    /// selected spur (SpurNumber) is drawn in the palette's spurious highlight. Remembers where it drew
    /// them, for picking a spur with the mouse.
    /// </summary>
    public class SpurRenderer : Renderer
    {
        ISpuriousParameters m_parameters;
        ISpurii m_spurs;
        Point[] m_drawn = new Point[0];
        Font m_font = new Font("Arial", 8.0f);
        Brush m_brush;
        Brush m_selectedBrush;

        public SpurRenderer()
        {
            AddDisposable(m_font);
        }

        public ISpuriousParameters Parameters
        {
            set
            {
                m_parameters = value;
                NotifyHelper.Add(value.SpurNumber, OnChanged, false);
                NotifyHelper.Initialize();
            }
        }

        public ISpurii Results
        {
            set
            {
                m_spurs = value;
                NotifyHelper.Add(value, "ValueChanged", OnChanged, false);
                NotifyHelper.Initialize();
            }
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Overlay; }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();
            m_brush = new SolidBrush(CurrentPalette.Foreground);
            m_selectedBrush = new SolidBrush(CurrentPalette.SpuriousHighlight);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            DisposeObject(ref m_brush);
            DisposeObject(ref m_selectedBrush);
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if (m_spurs == null)
            {
                m_drawn = new Point[0];
                return;
            }
            int selected = m_parameters == null ? 0 : (int)m_parameters.SpurNumber.Value;
            // The analysis may add spurs while this draws: the count read once sizes the array and the loop.
            int count = m_spurs.Count;
            Point[] drawn = new Point[count + 1];
            for (int n = 1; n <= count; n++)
            {
                ISpurious spur = m_spurs[n];
                if (spur == null)
                {
                    continue;
                }
                Point p = ct.MapWorldToClientCoordinates(spur.Frequency.Value, spur.PeakAbsoluteAmplitude.GetValue(UnitsType.dBm));
                drawn[n] = p;
                Brush brush = n == selected ? m_selectedBrush : m_brush;
                g.FillPolygon(brush, new Point[] { new Point(p.X - 4, p.Y - 12), new Point(p.X + 4, p.Y - 12), new Point(p.X, p.Y - 4) });
                g.DrawString(n.ToString(), m_font, brush, p.X + 5, p.Y - 22);
            }
            m_drawn = drawn;
        }

        /// <summary>Distance (pixels) from a client point to the nearest spur mark drawn, and that spur's number (-1 when none).</summary>
        public int MeasureProximity(int x, int y, out int spurNumber)
        {
            spurNumber = -1;
            int best = int.MaxValue;
            Point[] drawn = m_drawn;
            for (int n = 1; n < drawn.Length; n++)
            {
                int d = (int)Math.Sqrt(Math.Pow(drawn[n].X - x, 2) + Math.Pow(drawn[n].Y - 8 - y, 2));
                if (d < best)
                {
                    best = d;
                    spurNumber = n;
                }
            }
            return best;
        }

        void OnChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }
    }
}
