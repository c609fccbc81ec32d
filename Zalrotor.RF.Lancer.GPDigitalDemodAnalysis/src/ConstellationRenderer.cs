/*
 * Draws a constellation trace as connected points through the TraceRenderer base, then marks
 * symbol positions with small squares. Assigning Results wires up the trace, the symbol-timing
 * scalars and an FSKResultConverter, and registers redraws on changes to the symbol offset or the
 * trace. Draw stores the current waveform in the base's waveform field before either drawing step.
 * GetPoint maps each sample either to its yMaximum/yMinimum pair or, when the FSK unit deviation
 * is valid, to a frequency on the x axis.
 */
using System;
using System.Drawing;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class ConstellationRenderer : TraceRenderer
    {
        private Pen penSymbols;
        private IScalarResult pointsPerSymbol;
        private IScalarResult pointsPerSymbolMark;
        private IScalarResult numberSymbolMarks;
        private IScalarResult symbolOffset;
        private IWaveformResult trace;
        private IScalarResult fskUnitDev;

        private FSKResultConverter fskConverter;

        public override void Draw( Graphics g, CoordinateTransform ct, Rectangle r )
        {   
            // Any missing or invalid result skips both the trace and the symbol marks.
            if ( this.TraceParameters == null || 
                 this.TraceResult == null || 
                 !this.TraceParameters.Valid.Value || 
                 this.TraceResult.Count == 0 || 
                 this.TraceResult.Status == ResultStatus.Invalid )
            {
                return;
            }
            this.waveform = this.TraceResult.GetValue();
            
            if ( this.TraceParameters.Enable.Value )
            {
                this.DrawConnectedPoints( g, ct, r, false );
            }

            // Symbol marks are drawn even when the connected trace is disabled.
            this.DrawSymbols( g, ct, r );
        }

        protected override void GetPoint(WaveformPoint wfm, out double x, out double y)
        {
            // A valid FSK unit deviation switches to a one-dimensional plot: the sample's value is
            // converted from the trace's units to Hz and placed on the x axis with y fixed at 0.
            if(this.fskUnitDev.Value == ScalarResult.InvalidValue)
            {
                x = wfm.yMaximum;
                y = wfm.yMinimum;
            }
            else
            {
                x = (double)this.fskConverter.Convert(RSAMath.SafeConvert(wfm.yMaximum), this.trace.YUnits, UnitsType.Hz);
                y = 0;
            }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();

            this.penSymbols = new Pen( base.CurrentPalette.ConstellationSymbols1 );
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();

            this.DisposeObject<Pen>( ref this.penSymbols );
        }

        protected override void GetTraceDrawingLimits( CoordinateTransform ct, 
                                                       out int start, 
                                                       out int stop )
        {
            // The whole waveform is drawn; the transform's visible range does not limit it.
            start = 0;
            stop = this.waveform.Count - 1;
        }

        #region Public Properties

        public IConstellationResults Results
        {
            set
            {
                this.TraceResult = value.Constellation;
                this.pointsPerSymbol = value.PointsPerSymbol;
                this.pointsPerSymbolMark = value.PointsPerSymbolMark;
                this.numberSymbolMarks = value.NumberSymbolMarks;
                this.symbolOffset = value.SymbolOffset;
                trace = value.Constellation;
                this.fskUnitDev = value.FSKUnitDeviation;
                fskConverter = new FSKResultConverter(this.fskUnitDev);
                this.NotifyHelper.Add(this.symbolOffset, this.SymbolOffsetChanged, false);
                this.NotifyHelper.Add(this.trace, this.TraceChanged, false);
                this.NotifyHelper.Initialize();
            }
        }
        #endregion

        #region NotifyHelperMethod
        private void SymbolOffsetChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        private void TraceChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }
        #endregion


        private void DrawSymbols(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if ( this.waveform == null )
            {
                return;
            }

            Int32 symbol = 0;
            Int32 mark = 0;
            Boolean validMark = false;
            Int32 numMark = 0;
            Boolean validNum = false;
            Double offset = 0;

            // The six scalar values are read together inside one ISDB transaction before any
            // drawing.
            using (ITransaction e = RSASystem.System.ISDB.BeginTransaction())
            {
                symbol = (Int32)this.pointsPerSymbol.Value;
                mark = (Int32)this.pointsPerSymbolMark.Value;
                validMark = pointsPerSymbolMark.Status != ResultStatus.Invalid;
                numMark = (Int32)this.numberSymbolMarks.Value;
                validNum = numberSymbolMarks.Status != ResultStatus.Invalid;
                offset = this.symbolOffset.Value;
            }

            // A non-positive mark spacing would never advance i, and invalid counts give no usable
            // limit, so no marks are drawn.
            if ( !validMark || mark <= 0 || !validNum )
            {
                return;
            }
            //remove the offset if we are in sym/s units
            if ( this.waveform.XUnits == UnitsType.Sym )
            {
                // With the offset at zero, iStart depends only on xStart.
                offset = 0.0;
            }
            double xStart = 0; // valid start of trace
            double xStop = 0; // valid stop of trace
            Int32 iPointsToDraw = this.waveform.Count;

            waveform.GetXRange( out xStart, out xStop );
            // xDiv is the x spacing between samples; with xStart 0, xStop 99 and 100 points it is
            // 1, so an offset of 3.4 gives iStart = 3.
            double xDiv = (xStop - xStart) / (iPointsToDraw - 1.0);
            Int32 iStart = RSAMath.RoundInt((offset - xStart) / xDiv);

            // The first mark must fall inside the trace and no more than pointsPerSymbol points
            // from its start.
            if ( (iStart < 0 ) || (symbol < iStart) )
            {
                return;
            }

            Point pt;

            Int32 count = 0;
            // Steps through the samples mark at a time from iStart, stopping after numMark squares
            // or at the end of the waveform.
            for (Int32 i = iStart; i < this.waveform.Count; i += mark)
            {
                if ( numMark <= count )
                {
                    return;
                }
                count++;
                WaveformPoint wfPoint = this.waveform[i];
                Double x, y;
                this.GetPoint( wfPoint, out x, out y );
                pt = ct.MapWorldToClientCoordinates( x, y );
                try
                {
                    // A 2 × 2 outline centred on the point covers 3 × 3 pixels; a failure while
                    // drawing one square is ignored so the remaining squares are still drawn.
                    g.DrawRectangle( this.penSymbols, pt.X - 1, pt.Y - 1, 2, 2 );
                }
                catch (Exception) 
                { 
                }
            }
        }

    }
}
