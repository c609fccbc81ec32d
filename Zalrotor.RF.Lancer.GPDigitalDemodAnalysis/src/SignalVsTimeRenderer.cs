/*
 * Draws a trace and places small square markers on it at symbol positions. Markers start at the
 * sample nearest the symbol offset and repeat every points-per-symbol samples. The Results setter
 * supplies the points-per-symbol, symbol-count, offset and trace results, and subscribes to offset
 * and trace changes so that either one requests a redraw. Draw reads the trace parameters and
 * results inside a database transaction and renders only when they pass its checks. The marker pen
 * is created with the palette colours in UpdateColors and disposed in CleanupGraphicsResources.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Extends the basic trace drawing with symbol markers.
    /// </summary>
    public class SignalVsTimeRenderer : TraceRenderer
    {
        /// <summary>
        /// GDI resources.
        /// </summary>
        private Pen penSymbols;

        /// <summary>
        /// These are set only through Results, and DrawSymbols reads them without null checks, so
        /// Results must be assigned before symbols are drawn over a waveform.
        /// </summary>
        IScalarResult pointsPerSymbol;
        IScalarResult numberSymbols;
        IScalarResult symbolOffset;
        IWaveformResult trace;

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            bool valid = false;
            if ((TraceParameters != null) && (TraceResult != null))
            {
                using (RSASystem.System.ISDB.BeginTransaction())
                {
                    valid = TraceParameters.Enable.Value && TraceParameters.Valid.Value && (TraceResult.Count > 0) && (TraceResult.Status != ResultStatus.ValidComplete);
                }
            }
            if (valid)
            {
                // Symbols are drawn after the base trace so they sit on top of it.
                base.Draw(g, ct, r);
                DrawSymbols(g, ct, r);
            }
        }

        #region Render color features

        protected override void UpdateColors()
        {
            base.UpdateColors();

            // Here, "Symbols" colors are assigned
            Color colorsymbols = GetSymbolColor();
            penSymbols = new Pen(colorsymbols);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();

            DisposeObject<Pen>(ref penSymbols);
        }

        #endregion  //Render Color Features

        /// <summary>
        /// Write-only. It stores the four results, registers redraw handlers for offset and trace
        /// changes, and then initializes the notification helper.
        /// </summary>
        public virtual ISignalVsTimeResults Results
        {
            set
            {
                pointsPerSymbol = value.PointsPerSymbol;
                numberSymbols = value.NumberSymbols;
                symbolOffset = value.SymbolOffset;
                trace = value.ResultTrace;
                NotifyHelper.Add(symbolOffset, SymbolOffsetChanged, false);
                NotifyHelper.Add(trace, TraceChanged, false);
                NotifyHelper.Initialize();
            }
        }

        private Color GetSymbolColor()
        {
            Color symbolColor = CurrentPalette.ConstellationSymbols1;
            // A null TraceParameters is treated as Trace1; any selection other than Trace1 or
            // Trace2 keeps the Trace1 colour assigned above.
            switch (TraceParameters == null ? TraceSelection.Trace1 : TraceParameters.Trace) 
            {
                case TraceSelection.Trace1:
                    symbolColor = CurrentPalette.ConstellationSymbols1;
                    break;
                case TraceSelection.Trace2:
                    symbolColor = CurrentPalette.ConstellationSymbols2;
                    break;
            }
            return symbolColor;
        }

        private void DrawSymbols(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if (waveform == null)
                return;                 // Don't try to draw symbols if no waveform is available!

            int pointsPerSym = 0;
            bool pointsPerSymInvalid = false;
            int numSyms = 0;
            bool numSymsInvalid = false;
            double offset = 0;
            // All the result values are read in one transaction, so they come from the same state.
            using (RSASystem.System.ISDB.BeginTransaction())
            {
                pointsPerSym = (int)pointsPerSymbol.Value;
                pointsPerSymInvalid = (pointsPerSymbol.Status == ResultStatus.ValidComplete);
                numSyms = (int)numberSymbols.Value;
                numSymsInvalid = (numberSymbols.Status == ResultStatus.ValidComplete);
                offset = symbolOffset.Value;
            }

            if (pointsPerSymInvalid || (pointsPerSym <= 0) || numSymsInvalid)
                return;

            if (waveform.XUnits == UnitsType.Samples)
                offset = 0;  // Offset only works with TIME - assume trace has been decimated in demod, and this trace supplies decimated TIMEs.

            int traceCount = waveform.Count;
            double x1, x2;
            waveform.GetXRange(out x1, out x2);
            // Converts the offset from x units to the nearest sample index, using the spacing (x2
            // - x1) / (traceCount - 1). For example, an x range of 0 to 1 ms over 1001 points
            // gives a spacing of 1 µs, so an offset of 2.4 µs maps to index 2. With sample units
            // the offset is 0, which gives index 0 when the range starts at 0.
            int traceIndex = RSAMath.RoundInt((offset - x1) / ((x2 - x1) / (traceCount - 1)));

            if ((traceIndex < 0) || (pointsPerSym < traceIndex))
                return;

            // Draw the symbols!
            for (int i = traceIndex, n = 0; i < waveform.Count; n++)
            {
                if (numSyms <= n)
                {
                    return;
                }

                WaveformPoint p = waveform[i];
                double wx, wy;
                Point pnt;
                GetPoint(p, out wx, out wy);
                pnt = ct.MapWorldToClientCoordinates(wx, wy);

                i += pointsPerSym;
                try
                {
                    // Points more than one pixel outside the rectangle horizontally are skipped;
                    // the vertical position is not checked.
                    if (pnt.X >= r.Left - 1 && pnt.X <= r.Right + 1)
                    {
                        // Intentionally offset the symbols half a pixel up and to the left to center it over the trace.  
                        g.DrawRectangle(penSymbols, pnt.X - 1, pnt.Y - 1, 2, 2);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        private void SymbolOffsetChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }
        private void TraceChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }
    }
}
