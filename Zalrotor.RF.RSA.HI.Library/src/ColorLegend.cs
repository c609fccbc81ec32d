/*
 * Paints a vertical color gradient beside a color graph. It renders the gradient once into a
 * cached bitmap that fills the client area, and OnPaint only stretches that bitmap onto the
 * control. The gradient's colors come from the intensity-color enum parameter through
 * ColorGradientGenerator. The gamma numeric parameter changes how bitmap rows are spread over
 * those colors. Both parameters are watched through one IsdbNotifyHelper, and each callback
 * rebuilds the bitmap through RenderBitmap, which OnResize also calls when the client size
 * changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Control that can be placed adjacent to color graph legend.
    /// </summary>
    public class ColorLegend : Control
    {
        private IEnumParameter<IntensityColor> intensityColor;
        private INumericParameter gammaParameter;

        /// <summary>
        /// Cached gradient image sized to the client area; replaced and disposed on every
        /// RenderBitmap call that finds a non-zero client size.
        /// </summary>
        private Bitmap bitmap;
        /// <summary>
        /// Gradient colors, lowest intensity first; until the intensity parameter has raised its
        /// callback this is null and the bitmap stays blank.
        /// </summary>
        private Color[] colors;

        /// <summary>
        /// Exponent used as 1/gamma when rows are mapped to colors; 1.0 gives a linear spread.
        /// </summary>
        private double gamma = 1.0;

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
                
        #region initialization and disposal

        /// <summary>
        /// Create a ColorLegend.
        /// </summary>
        public ColorLegend()
        {
            this.BackColor = Color.Black;
        }

        /// <summary>
        /// Dispose image resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The helper is disposed before the bitmap.
                helper.Dispose();
                if (bitmap != null)
                {
                    bitmap.Dispose();
                    bitmap = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region rendering

        /// <summary>
        /// Rendering event.
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            Render(pe.Graphics, this.ClientRectangle);
            base.OnPaint(pe);
        }

        /// <summary>
        /// Resizing event handler.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            // The bitmap is rebuilt only when the client size actually differs from the cached
            // bitmap's size.
            if ((bitmap != null) && (this.ClientRectangle.Width == bitmap.Width) && (this.ClientRectangle.Height == bitmap.Height))
            {
                return;
            }
            RenderBitmap();
            base.OnResize(e);
        }

        #endregion

        #region contract

        /// <summary>
        /// Intensity color parameter.
        /// </summary>
        public IEnumParameter<IntensityColor> IntensityColorParameter
        {
            set
            {
                intensityColor = value;
                // Initialize follows Add so the newly registered handler is set up before the
                // setter returns.
                helper.Add(intensityColor, IntensityColorGradientChanged);
                helper.Initialize();
            }
        }

        /// <summary>
        /// Intensity color changed event handler
        /// </summary>
        public void IntensityColorGradientChanged(object sender, EventArgs e)
        {
            // Colors are regenerated from the enum's current value, and the bitmap is then redrawn
            // with them.
            colors = ColorGradientGenerator.GenerateColors(intensityColor.Value);
            RenderBitmap();
        }

        /// <summary>
        /// Gamma color legend parameter.
        /// </summary>
        public INumericParameter GammaParameter
        {
            set
            {
                gammaParameter = value;
                helper.Add(gammaParameter, gammaParameter_ValueChanged, true);
                helper.Initialize();
            }
        }

        private void gammaParameter_ValueChanged(object sender, EventArgs e)
        {
            // Returns early if the handler runs before a gamma parameter has been assigned.
            if (gammaParameter == null) return;

            gamma = gammaParameter.Value;
            RenderBitmap();
        }

        private void RenderBitmap()
        {
            // With a zero width or height no Bitmap can be created, so the old bitmap is kept as
            // it is.
            if ((this.ClientRectangle.Width == 0) || (this.ClientRectangle.Height == 0)) return;

            // Free old bitmap.
            if (bitmap != null)
            {
                bitmap.Dispose();
            }

            // Create new bitmap filling available space.
            bitmap = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);

            // Only for real.
            if (this.bitmap.Height <= 1) return;

            if (this.colors != null)
            {
                // Compute color lookup table.
                double recipGamma = 1.0 / gamma;
                // Lookup table from a linear color index to a gamma-shaped color index. The row
                // loop reads only the entries from 1 through colors.Length - 2.
                ushort[] colorIndexTable = new ushort[colors.Length + 1];
                for (int i = 0; i < colorIndexTable.Length; i++)
                {
                    double idx = (double)i / (colors.Length - 1);
                    // Maps index i to (N-1)·(i/(N-1))^(1/gamma), truncated. For example, with N =
                    // 256, gamma = 2 and i = 64: 64/255 ≈ 0.251, its square root ≈ 0.501, times
                    // 255 ≈ 127.8, which gives 127.
                    colorIndexTable[i] = (ushort)((colors.Length - 1) * Math.Pow(idx, recipGamma));
                }

                // Render gradient in bitmap.
                for (int row = 0; row < bitmap.Height; row++)
                {
                    // Row 0 gets colors.Length - 2 and the last row gets 1, so the highest colors
                    // are at the top. The Height <= 1 return above keeps Height - 1 from being
                    // zero here.
                    int colorIndex = colors.Length - 2 - row * (colors.Length - 3) / (bitmap.Height - 1);

                    // Every pixel in a row gets the same gamma-mapped color.
                    Color color = colors[colorIndexTable[colorIndex]];
                    for (int col = 0; col < bitmap.Width; col++)
                    {
                        bitmap.SetPixel(col, row, color);
                    }
                }
            }

            // Refresh repaints at once so that OnPaint shows the new bitmap.
            this.Refresh();
        }

        private void Render(Graphics g, Rectangle r)
        {
            if ((r.Width != 0) && (r.Height != 0))
            {
                g.DrawImage(bitmap, r);
            }
        }
        #endregion
    }
}
