/*
 * Draws an error-versus-time trace and marks each symbol position on it with a small square. The
 * results setter connects the points-per-symbol, symbol-count and symbol-offset results, and a
 * change in the offset requests a redraw. Draw checks enable, validity and result state inside an
 * ISDB transaction before drawing the base trace and then the markers. The symbol pen is created
 * in UpdateColors and released in CleanupGraphicsResources.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Trace renderer for error versus time traces that also marks the symbol points.
    /// </summary>
    public class ErrorVsTimeRenderer : TraceRenderer
    {
        private Pen penSymbols;
        private IScalarResult pointsPerSymbol;
        private IScalarResult numberSymbols;
        private IScalarResult symbolOffset;

        /// <summary>
        /// Draws the RenderedTraceResult on the provided Graphics object with input clipping rectangle.
        /// </summary>
        /// <param name="g">Provides the Graphics object used for drawing.</param>
        /// <param name="r">Provides the rectangle for clipping.</param>
        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            bool drawTrace = false;
            if (TraceParameters != null && TraceResult != null)
            {
                using (RSASystem.System.ISDB.BeginTransaction())
                {
                    // The trace and markers are drawn only if the trace is enabled and valid, the
                    // result holds at least one point and its status is not Invalid.
                    drawTrace = TraceParameters.Enable.Value &&
                        TraceParameters.Valid.Value &&
                        TraceResult.Count > 0 &&
                        TraceResult.Status != ResultStatus.Invalid;
                }
            }
            if (drawTrace)
            {
                base.Draw(g, ct, r);
                DrawSymbols(g, ct, r);
            }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();
            // The marker pen follows the palette's first constellation symbol colour, so a palette
            // change recolours the markers.
            penSymbols = new Pen(CurrentPalette.ConstellationSymbols1);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            DisposeObject(ref penSymbols);
        }

        /// <summary>
        /// Connects to analysis results.
        /// </summary>
        public virtual IErrorVsTimeResults Results
        {
            set
            {
                // The value must be non-null. Only symbolOffset gets a redraw listener, so changes
                // to points per symbol or symbol count appear on the next redraw from some other
                // cause.
                pointsPerSymbol = value.PointsPerSymbol;
                numberSymbols = value.NumberSymbols;
                symbolOffset = value.SymbolOffset;

                NotifyHelper.Add(symbolOffset, new EventHandler(SymbolOffsetChanged), false);

                NotifyHelper.Initialize();
            }
        }

        private void DrawSymbols(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if (waveform == null)
            {
                return;
            }
            int pt = 0;
            bool validPoints = false;
            int nsym = 0;
            bool validSymbols = false;
            double off = 0;
            // The three results are read together inside one transaction, and drawing then uses
            // these local copies.
            using (RSASystem.System.ISDB.BeginTransaction())
            {
                pt = (int)(pointsPerSymbol.Value);
                validPoints = pointsPerSymbol.Status != ResultStatus.Invalid;
                nsym = (int)(numberSymbols.Value);
                validSymbols = numberSymbols.Status != ResultStatus.Invalid;
                off = symbolOffset.Value;
            }

            if (!validPoints || pt <= 0 || !validSymbols) 
                return;

            if (waveform.XUnits == UnitsType.Sym)
            {
                // On a symbol-unit x axis the offset is ignored, and the first marker is placed
                // from xleft alone.
                off = 0;
            }

            // Params
            int pts = waveform.Count;
            double xleft, xright;
            waveform.GetXRange(out xleft, out xright);
            // Converts the offset from x units into a sample index. For example, xleft 0, xright
            // 10 and 101 points give a spacing of 0.1, so an offset of 0.32 rounds to index 3. The
            // marker loop gives up if that index is negative or larger than one symbol's worth of
            // points.
            int pointOffset = RSAMath.RoundInt((off - xleft) / ((xright - xleft) / (pts - 1)));
            if (pointOffset < 0 || pt < pointOffset) return;

            Point p;
            WaveformPoint wfp;
            double x, y;
            // Steps pt samples per symbol from the first marker and stops after nsym markers or at
            // the end of the waveform, whichever comes first.
            for (int i = pointOffset, numSym = 0; i < waveform.Count; i += pt, numSym++)
            {
                if (nsym <= numSym) break;

                wfp = waveform[i];
                GetPoint(wfp, out x, out y);
                p = ct.MapWorldToClientCoordinates(x, y);
                try
                {
                    // Draws a 2-by-2 square around the point, but only if it lies within the clip
                    // rectangle horizontally, with one pixel of slack on each side. Any exception
                    // from drawing is caught, so the loop moves on to the next symbol.
                    if (r.Left - 1 <= p.X && p.X <= r.Right + 1)
                        g.DrawRectangle(this.penSymbols, p.X - 1, p.Y - 1, 2, 2);
                }
                catch (Exception)
                {
                }
            }
        }

        private void SymbolOffsetChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }
    }
}
