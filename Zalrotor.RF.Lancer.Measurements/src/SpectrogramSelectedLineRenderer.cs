/*
 * Draws a horizontal overlay line across the spectrogram at the selected line, and redraws
 * whenever the selected line number changes. The Parameters setter must be called before anything
 * is drawn. Draw maps the spectrogram line to a display row through the injected mapping. On
 * Windows it draws through gdi32 in an inverting mode, and on other platforms it uses a white pen.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrogramSelectedLineRenderer : Renderer
    {
        /// <summary>
        /// GDI raster operation in which each drawn pixel becomes the inverse of the pixel beneath
        /// it.
        /// </summary>
        private const int R2_NOT = 6;

        public SpectrogramSelectedLineRenderer(IMapSpectrogramLine mapping)
        {
            this.mapping = mapping;
        }

        public override void Draw(System.Drawing.Graphics g,
                      CoordinateTransform ct, System.Drawing.Rectangle r)
        {
            // Nothing is drawn until the Parameters setter has been called.
            if (parameters == null)
            {
                return;
            }

            // Without gdi32 (not Windows), the line is drawn with a plain pen.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                // The decimal line number is truncated to int before mapping.
                int row = mapping.MapSpectrogramLineToDisplayLine((int)parameters.SelectedLineNumber.ValueDecimal);
                g.DrawLine(System.Drawing.Pens.White, r.Left, row, r.Right, row);
                return;
            }

            // While the device context is held, the Graphics object must not be used, and it must
            // be handed back with ReleaseHdc.
            IntPtr hdc = g.GetHdc();

            int lineNum = mapping.MapSpectrogramLineToDisplayLine((int)parameters.SelectedLineNumber.ValueDecimal);
            POINT startPoint = new POINT(r.Left, lineNum);
            POINT endPoint = new POINT(r.Right, lineNum);
            POINT lastPoint = new POINT();

            // Inverting the pixels keeps the line visible on any spectrogram colour.
            SetROP2(hdc, R2_NOT);

            // MoveToEx sets the pen position; the earlier position is written into lastPoint.
            MoveToEx(hdc, startPoint.x, startPoint.y, ref lastPoint);
            LineTo(hdc, endPoint.x, endPoint.y);

            g.ReleaseHdc(hdc);
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Overlay; }
        }

        public ISpectrogramParameters Parameters
        {
            set 
            {
                parameters = value;
                // Each ValueChanged of the selected line number triggers RequestRedraw, so the
                // line follows the selection.
                this.NotifyHelper.Add(parameters.SelectedLineNumber, "ValueChanged", SelectedLineNumber_ValueChanged, true);
            }
        }

        private void SelectedLineNumber_ValueChanged(object sender, EventArgs e)
        {
            this.RequestRedraw();
        }

        [DllImport("gdi32.DLL", EntryPoint = "SetROP2")]
        private static extern int SetROP2(IntPtr hDC, int nDrawMode);

        [DllImport("gdi32.dll", EntryPoint = "MoveToEx")]
        private static extern bool MoveToEx(IntPtr hDC, int x, int y, ref POINT lpPoint);

        [DllImport("gdi32.dll", EntryPoint = "LineTo")]
        private static extern bool LineTo(IntPtr hDC, int x, int y);

        // the point struct only contains coordinates.
        private struct POINT
        {
            /// <summary>
            /// The struct holds only two ints in declaration order, which matches the layout the
            /// GDI call expects.
            /// </summary>
            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
            public int x;
            public int y;
        }
        private readonly IMapSpectrogramLine mapping;
        private ISpectrogramParameters parameters;

    }
}
