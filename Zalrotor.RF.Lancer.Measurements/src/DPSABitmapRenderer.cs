/*
 * Turns a DPSA result matrix into a color bitmap and paints the visible part of it onto the plot.
 * When the matrix or a color setting changes, RenderBitmap maps hit counts or density values into
 * 16-bit levels under the matrix lock. It then writes each cell into bData as a pixel from the
 * gamma-warped table built by ColorMapping_ValueChanged. Draw crops bData to the clip rectangle,
 * stretches the crop into a display bitmap from a size-keyed cache, and draws it unscaled. When
 * the matrix lies wholly outside the view, Draw paints a small arrow at the edge instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public unsafe class DPSABitmapRenderer : TraceRenderer
    {
        /// <summary>
        /// The DPSA bitmap result
        /// </summary>
        private IDPSABitmapResult dpsaMatrix;

        /// <summary>
        /// The bitmap parameters
        /// </summary>
        private IDPSABitmapParameters bitmapParameters;

        /// <summary>
        /// The intensity color select
        /// </summary>
        private IEnumParameter<IntensityColor> intensityColor;

        /// <summary>
        /// The power units used
        /// </summary>
        private IEnumParameter<AnalysisPowerUnits> powerUnits;

        /// <summary>
        /// Supplies the linear color table (PixelDataMap) and the top-level color;
        /// ColorMapping_ValueChanged sets its range to 0..0xffff and its scheme before reading
        /// either.
        /// </summary>
        private ValueToColorConverter converter = new ValueToColorConverter();

        /// <summary>
        /// The minimum value to show (0 - 1.0)
        /// </summary>
        private float colorMin = 0.0F;
        /// <summary>
        /// The maximum value to show
        /// </summary>
        private float colorMax = 100F;

        /// <summary>
        /// Display bitmaps keyed by width in the upper bits and height in the low 16 bits;
        /// GetDisplayBitmap fills it, and ClearBitmapCache disposes every entry.
        /// </summary>
        private Dictionary<ulong, Bitmap> bDispCache = new Dictionary<ulong, Bitmap>();
        /// <summary>
        /// Full-resolution image with one pixel per matrix cell (columns by rows); RenderBitmap
        /// rebuilds it only when the matrix size changes, and rData always spans it whole for
        /// LockBits.
        /// </summary>
        private Bitmap bData = null;
        private Rectangle rData;
        /// <summary>
        /// Current display-sized bitmap, taken from bDispCache; rDisp covers it whole.
        /// </summary>
        private Bitmap bDisp = null;
        private Rectangle rDisp;
        private float[] mappedDensityData = null;
        /// <summary>
        /// One 16-bit color level per cell in row-major order, filled by the DPxBitmapProcessing
        /// mappers and used as an index into the painting palette.
        /// </summary>
        private ushort[] mappedDisplayData = null;
        /// <summary>
        /// colorTableLin is the converter's table as returned; colorTableAfterGamma is that table
        /// re-indexed through the gamma map, and it is the palette RenderBitmap paints with.
        /// </summary>
        private PixelData[] colorTableLin;
        private PixelData[] colorTableAfterGamma;
        /// <summary>
        /// The pen is recreated in UpdateColors and disposed in CleanupGraphicsResources; the brush
        /// is created in ColorMapping_ValueChanged and disposed there and in DoDispose.
        /// </summary>
        private Pen penOffscreen;
        private Brush brushOffscreen;

        /// <summary>
        /// Initializes a new instance of the <see cref="DPSABitmapRenderer" /> class.
        /// </summary>
        public DPSABitmapRenderer()
        {
            converter.ValueMin = 0;
        }

        /// <summary>
        /// Draws the renderer to the Graphics and constrained to the Rectangle using the CoordinateTransform
        /// </summary>
        /// <param name="g">Graphics to draw</param>
        /// <param name="ct">CoordinateTransform to use</param>
        /// <param name="r">Rectangle to draw within</param>
        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Nothing is drawn until RenderBitmap has built bData from a non-empty matrix.
            if (bData == null)
            {
                return;
            }

            if (powerUnits == null || powerUnits.Value != dpsaMatrix.StoredBitmapPowerUnits)
            {
                return;  // don't draw until bitmap is ready in new power units
            }

            if (bitmapParameters == null || !bitmapParameters.Enable.Value )
            {
                return;
            }

            // Client pixel positions of the matrix edges; used for the off-screen test and to
            // clamp the destination rectangle.
            int startFreq = ct.MapWorldXToClientX(dpsaMatrix.StartFrequency);
            int stopFreq = ct.MapWorldXToClientX(dpsaMatrix.StopFrequency);
            int top = ct.MapWorldYToClientY(dpsaMatrix.TopOfGraph);
            int bottom = ct.MapWorldYToClientY(dpsaMatrix.BottomOfGraph);

            // startOffscreen means the whole matrix lies left of the clip rectangle, and
            // stopOffscreen means it lies right of it; either way there is no overlap to draw.
            bool startOffscreen = stopFreq < r.Left;
            bool stopOffscreen = startFreq > r.Right;
            if (startOffscreen || stopOffscreen)
            {
                // Draw a half-arrow instead of a full plot, at the center of the graph, pointing off-screen
                Point arrowBase = new Point(startOffscreen ? r.Left : r.Right, (r.Top + r.Bottom) / 2);
                // With +1 the two back vertices sit 6 pixels right of a tip on the left edge, so
                // the arrow points left, out of view; -1 mirrors this on the right edge.
                int arrowDirection = startOffscreen ? 1 : -1;
                Point[] arrow = new Point[]
                    {
                        new Point(arrowBase.X, arrowBase.Y),
                        new Point(arrowBase.X + arrowDirection * 6, arrowBase.Y - 6),
                        new Point(arrowBase.X + arrowDirection * 6, arrowBase.Y + 6),
                    };
                g.FillPolygon(brushOffscreen, arrow);
                g.DrawPolygon(penOffscreen, arrow);
            }
            else
            {
                int leftEdge = r.Left; // The left edge of the clipping region in pixels
                int rightEdge = r.Right;// The right edge of the clipping region in pixels

                double matrixStart = dpsaMatrix.StartFrequency;
                double matrixStop = dpsaMatrix.StopFrequency;
                // Holds stop minus start, the frequency span that turns a frequency offset into a
                // fraction of the bitmap width.
                double matrixCenter = matrixStop - matrixStart;

                // Finds the bitmap column under each clip edge by converting the edge to frequency
                // and scaling its offset by Width/span. Example: Width 801, matrix 1 to 2 GHz,
                // left edge at 1.25 GHz gives 801 × 0.25 = 200.25, truncated to 200. Values
                // outside 0..Width are clamped below.
                int matrixStartX =
                    (int)(bData.Width * (ct.MapClientXToWorldX(leftEdge) - matrixStart) / matrixCenter); // Left edge bitmap position
                int matrixEndX =
                    (int)(bData.Width * (ct.MapClientXToWorldX(rightEdge) - matrixStart) / matrixCenter); // Right edge of bitmap position

                // The destination span is the overlap of the clip rectangle with the matrix's
                // client extent.
                int startX = Math.Max(leftEdge, startFreq);
                int stopX = Math.Min(rightEdge, stopFreq);

                int sourceStartX = Math.Max(0, matrixStartX);
                int sourceEndX = Math.Min(bData.Width, matrixEndX);
                int destinationStartX = startX;


                int topEdge = r.Top; // The top edge of the clipping region in pixels
                int bottomEdge = r.Bottom; // the bottom edge of the clipping region in pixels

                double yStart = dpsaMatrix.TopOfGraph;
                double yEnd = dpsaMatrix.BottomOfGraph;
                // yDist is bottom minus top, so row 0 maps to TopOfGraph. Example: Height 201, top
                // 0, bottom -100, clip top at -10 gives 201 × (-10)/(-100) = 20.1, so row 20.
                double yDist = yEnd - yStart;

                int matrixStartY = (int)(bData.Height * (ct.MapClientYToWorldY(topEdge) - yStart) / yDist); // Top edge bitmap position
                int matrixEndY = (int)(bData.Height * (ct.MapClientYToWorldY(bottomEdge) - yStart) / yDist); // Bottom edge of bitmap position

                int startY = Math.Max(topEdge, top);
                int stopY = Math.Min(bottomEdge, bottom);

                int sourceStartY = Math.Max(0, matrixStartY);
                int sourceEndY = Math.Min(bData.Height, matrixEndY);
                int destinationStartY = startY;

                int sourceWidth = sourceEndX - sourceStartX;  // Width B in pixels
                int sourceHeight = sourceEndY - sourceStartY; // Height B in pixels

                int destinationWidth = stopX - startX;    // Width B in pixels
                int destinationHeight = stopY - startY;  // Height B in pixels

                
                // The display bitmap is re-fetched only when the destination size changes. A size
                // seen before comes back from the cache, and a zero or negative size yields null,
                // which skips the drawing below.
                if (bDisp == null || destinationWidth != bDisp.Width || destinationHeight != bDisp.Height)
                {
                    bDisp = GetDisplayBitmap(destinationWidth, destinationHeight);
                    if (bDisp != null)
                    {
                        rDisp = new Rectangle(0, 0, bDisp.Width, bDisp.Height);
                    }
                }
                
                // Center of the source crop in bitmap pixels, passed with the scale factors to
                // StretchBitmap.
                double sourceX = (sourceStartX + sourceEndX)/2.0;
                double sourceY = (sourceStartY + sourceEndY)/2.0;

                // Destination pixels per source pixel; this is above 1 when zoomed in past the
                // matrix resolution.
                double scaleX = (double) destinationWidth/sourceWidth; // Scale factor in X direction
                double scaleY = (double) destinationHeight/sourceHeight;

                if (bDisp != null)
                {
                    // Both bitmaps stay locked only for the stretch and are unlocked before bDisp
                    // is drawn.
                    BitmapData bdSource = bData.LockBits(rData, System.Drawing.Imaging.ImageLockMode.ReadOnly, bData.PixelFormat);
                    BitmapData bdDestination = bDisp.LockBits(rDisp, System.Drawing.Imaging.ImageLockMode.WriteOnly, bDisp.PixelFormat);

                    // Point filtering is fast, and there are no artifacts at this zoom level:
                    DPxBitmapProcessing.StretchBitmap(bdSource.Scan0, bData.Width, bData.Height, bdSource.Stride, sourceStartX, sourceStartY, sourceWidth, sourceHeight,
                                        bdDestination.Scan0, bdDestination.Stride, destinationWidth, destinationHeight, scaleX, scaleY,
                                        sourceX, sourceY, 2);
                    bData.UnlockBits(bdSource);
                    bDisp.UnlockBits(bdDestination);

                    // bDisp already has the destination size, so it is drawn unscaled at the
                    // clamped top-left corner.
                    g.DrawImageUnscaled(bDisp, destinationStartX, destinationStartY);
                }
            }
        }

        protected override void UpdateColors()
        {
            // This runs when the palette changes; the pen follows the palette foreground for the
            // arrow outline.
            base.UpdateColors();

            penOffscreen = new Pen(CurrentPalette.Foreground);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            // Only the pen is tied to the palette; the brush depends on the color scheme and is
            // released in DoDispose.
            DisposeObject(ref penOffscreen);
        }

        protected override void DoDispose()
        {
            base.DoDispose();
            DisposeObject(ref brushOffscreen);
            // Releases the data bitmap and every cached display bitmap, bDisp included, since
            // bDisp is a cache entry.
            DisposeObject(ref bData);

            ClearBitmapCache();
        }

        /// <summary>
        /// Gets and sets the result used by this renderer
        /// </summary>
        public IDPSABitmapResult DPSAMatrix
        {
            set
            {
                // A value change rebuilds bData from new data, while a recall only asks for a
                // repaint of what is stored.
                dpsaMatrix = value;
                NotifyHelper.Add(dpsaMatrix, "ValueChanged", dpsaMatrix_ValueChanged);
                NotifyHelper.Add(dpsaMatrix, "Recalled", dpsaMatrix_Recalled);
                NotifyHelper.Initialize();
            }
        }

        public IDPSABitmapParameters BitmapParameters
        {
            set
            {
                // Min, max and gamma all rebuild the color mapping through one handler; Draw also
                // reads this object's Enable flag.
                bitmapParameters = value;
                NotifyHelper.Add(bitmapParameters.ColorMin, ColorMapping_ValueChanged);
                NotifyHelper.Add(bitmapParameters.ColorMax, ColorMapping_ValueChanged);
                NotifyHelper.Add(bitmapParameters.ColorGamma, ColorMapping_ValueChanged);
                NotifyHelper.Initialize();
            }
        }

        public IEnumParameter<IntensityColor> IntensityColorParameter
        {
            set
            {
                intensityColor = value;
                NotifyHelper.Add(intensityColor, ColorMapping_ValueChanged);
                NotifyHelper.Initialize();
            }
        }

        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            // This is not subscribed; Draw compares it on each call with the units the stored
            // bitmap was built in.
            set { powerUnits = value; }
        }

        private void dpsaMatrix_ValueChanged(object sender, EventArgs e)
        {
            RenderBitmap();
        }

        private void dpsaMatrix_Recalled(object sender, EventArgs e)
        {
            RequestRedraw();                // And you must explicitly request the Renderer redraw
        }

        private void ColorMapping_ValueChanged(object sender, EventArgs e)
        {
            // The range and the scheme need both sources; until both setters have run, the color
            // tables stay unset.
            if (bitmapParameters == null || intensityColor == null)
            {
                return;
            }

            // Percent settings become fractions for the mappers, e.g. ColorMin 10 gives 0.1.
            colorMin = (float)(bitmapParameters.ColorMin.Value / 100.0);
            colorMax = (float)(bitmapParameters.ColorMax.Value / 100.0);
            converter.ValueMin = 0;
            converter.ValueMax = 0xffff;
            converter.ColorScheme = intensityColor.Value;
            var gammaCoefficient = (1.0 / bitmapParameters.ColorGamma.Value);

            // Gamma-correant warping map
            var gammaMap= new ushort[(1 << 16)];                
            // Each 16-bit level i maps to 65535 × (i/65535)^(1/gamma), truncated. Example: gamma 2
            // gives exponent 0.5, and i = 16384 gives 65535 × 0.500004 ≈ 32767.8, stored as 32767,
            // which brightens low levels.
            for (var i = 0; i < gammaMap.Length; i++)
            {
                var gammaCoefficientRelative = (i/(double)(gammaMap.Length-1));
                gammaMap[i] = (ushort)((gammaMap.Length-1) * Math.Pow(gammaCoefficientRelative, gammaCoefficient));
            }

            colorTableLin = converter.PixelDataMap;
            colorTableAfterGamma = new PixelData[colorTableLin.Length];
            // Entry i takes the linear color found at the warped level, so painting with this
            // table applies gamma without changing the mapped data.
            for (var i = 0; i < colorTableLin.Length; i++)
            {
                colorTableAfterGamma[i] = colorTableLin[gammaMap[i]];
            }

            // The old brush is disposed before it is replaced; the new one uses the top level's
            // color made fully opaque, so the arrow shows the scheme's strongest color.
            DisposeObject(ref brushOffscreen);
            Color maxColor = converter.LookupColor(0xffff);
            brushOffscreen = new SolidBrush(Color.FromArgb(255, maxColor));

            // The mapped levels depend on colorMin and colorMax, so bData is rebuilt before the
            // repaint request.
            RenderBitmap();
            RequestRedraw();
        }

        /// <summary>
        /// Renders the DPSA bitmap
        /// </summary>
        private void RenderBitmap()
        {

            if (dpsaMatrix == null)
            {
                return;
            }

            bool densityMode = false;
            int localRows;
            int localCols;
            float[] densityData = null;

            // Reading the dimensions, reallocating and mapping happen under the matrix lock, so
            // the size and the data are read together; painting from mappedDisplayData runs after
            // the lock is released.
            using (dpsaMatrix.GetLock())
            {
                dpsaMatrix.GetDimensions(out localRows, out localCols);
                int size = localRows * localCols;

                // An empty matrix leaves bData and the mapped arrays unchanged.
                if (size == 0)
                {
                    return;
                }

                // The bitmap and mapped arrays are reallocated together only on a size change, so
                // their lengths always match rows × columns.
                if (bData == null  
                    || bData.Size != new Size(localCols, localRows))
                {
                    if (bData != null)
                    {
                        bData.Dispose();
                    }
                    bData = new Bitmap(localCols, localRows, PixelFormat.Format32bppPArgb);
                    rData = new Rectangle(0, 0, localCols, localRows);
                    mappedDensityData = new float[size];
                    mappedDisplayData = new ushort[size];
                }


                densityMode = dpsaMatrix.DensityMode;

                // Density mode reads float densities and the other mode reads 16-bit hit counts;
                // either is reduced to levels through the colorMin..colorMax window.
                if (densityMode)
                {
                    dpsaMatrix.GetReadOnlyReferenceToValue(out densityData);
                    if (densityData == null)
                    {
                        return;
                    }
                    DPxBitmapProcessing.MapDensityDataToColorRange(densityData, colorMin, colorMax, mappedDisplayData, size);
                }
                else
                {
                    ushort[] hitData;
                    dpsaMatrix.GetReadOnlyReferenceToValue(out hitData);
                    if (hitData == null)
                    {
                        return;
                    }
                    DPxBitmapProcessing.MapHitDataToColorRange(hitData, colorMin, colorMax, mappedDisplayData, size);
                }
            }

            // ReadWrite lock; the finally block unlocks it even if painting throws.
            BitmapData bd = bData.LockBits(rData, System.Drawing.Imaging.ImageLockMode.ReadWrite, bData.PixelFormat);

            // The field is read once, so the whole frame uses one table even if the field is
            // replaced meanwhile.
            PixelData[] palette = colorTableAfterGamma;

            try
            {
                // pixelIndex advances once per cell in row-major order, which matches the layout
                // of the mapped array.
                var pixelIndex = 0;
                for (var i = 0; i < localRows; ++i)
                {
                    // Each row begins at Scan0 + row·Stride.
                    var p = (PixelData*) ((byte*) bd.Scan0 + i*bd.Stride);
                    for (var j = 0; j < localCols; ++j)
                    {
                        var index = pixelIndex++;
                        var value = mappedDisplayData[index];
                        // A density above colorMin that the mapper still put at level 0 is raised
                        // to level 1, so faintly occupied cells get the first non-zero palette
                        // color instead of the level-0 color.
                        if (densityMode && value == 0 && densityData[index] > colorMin)
                        {
                            value = 1;
                        }
                        *p++ = palette[value];
                    }
                }
            }
            finally
            {
                bData.UnlockBits(bd);
            }
        }

        private Bitmap GetDisplayBitmap(int width, int height)
        {
            Bitmap bmp = null;

            // Example: width 800 and height 300 give 800 × 65536 + 300 = 52429100.
            ulong key = ((ulong)width << 16) | (ulong)height;

            // Reusing a bitmap for a size already seen avoids a new allocation on every resize
            // back and forth.
            if (bDispCache.ContainsKey(key))
            {
                bmp = bDispCache[key];
            }
            else if ( width > 0 && height > 0 && bData != null)
            {
                bmp = new Bitmap(width, height, bData.PixelFormat);
                // Once more than 20 sizes are cached, every cached bitmap is disposed and the
                // cache cleared, leaving the new bitmap as its only entry; Draw reassigns bDisp
                // right after.
                if (bDispCache.Count > 20)
                {
                    ClearBitmapCache();
                }
                bDispCache.Add(key, bmp);
            }
            return bmp;
        }

        private void ClearBitmapCache()
        {
            foreach (var bitmap in bDispCache.Values)
            {
                bitmap.Dispose();
            }
            bDispCache.Clear();
        }
    }
}
