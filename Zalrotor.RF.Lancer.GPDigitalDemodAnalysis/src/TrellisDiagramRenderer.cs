/*
 * Draws a trellis diagram as polylines over the base renderer's waveform, wrapping a run of points
 * when its X value stops increasing. A wrap splits the run: the segment so far is drawn with the
 * wrap point shifted right past the edge. The next segment restarts two points back, with the
 * first of those shifted left, so the crossing appears at both edges. Points whose X rounds to
 * zero at 1/32768 resolution take their Y from the TraceForWrap result instead.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class TrellisDiagramRenderer : DiagramRenderer
    {
      #region Constants & Members
        /// <summary>
        /// Resolution used to decide whether a point sits at X zero: X values under about 1.5e-5 in
        /// magnitude round to zero.
        /// </summary>
        private const int maxPointsPerSymbol = 32768;
        private ITrellisDiagramResults results;
      #endregion

      #region Overrides
        public override IDiagramResults Results
        {
            set
            {
                results = value as ITrellisDiagramResults;

                NotifyHelper.Add( results.SymbolOffset,
                    new EventHandler( SymbolOffsetChanged ) );

                NotifyHelper.Initialize();
            }
        }

        protected override void DrawDiagramPoints( Graphics g,
            CoordinateTransform ct, Rectangle r )
        {
            #region Initialize
            Zalrotor.RF.RSA.Shared.IWaveform wf = results.TraceForWrap.GetValue( );

            // The units are different here. Graph is mapped to (appear to be) 2*switching period wide.
            double xs = ct.MapClientXToWorldX( r.Left );
            double xe = ct.MapClientXToWorldX( r.Right );
            // dx is the world width of the plot rectangle, the shift applied to a wrapping point.
            double dx = xe - xs;

            int count = this.waveform.Count;
            int i = 0;

            int xClipCount = 0;
            
            #endregion

            #region Loop through waveform data
            while ( i < count )
            {
                int symStart = i;
                WaveformPoint wfp = waveform[i++];
                // Invalid points and points that end a contiguous run can't start a line, so they
                // are skipped.
                if ( ( !wfp.IsValid ) || ( wfp.LastOfContiguous ) )
                    continue;

                points.Clear( );
                double xPrev = Double.MinValue;
                double xAdj;
                double yAdj;
                Boolean wrapped;

                do
                {
                    GetPoint( wfp, out xAdj, out yAdj );
                    wrapped = false;
                    // An xClipCount of 2 marks the first point re-read after a wrap, which is
                    // shifted left by dx. An xClipCount of 1 marks the second point, which is
                    // taken at its own X. Neither point is tested for a wrap.
                    if ( xClipCount == 2 )
                    {
                        xAdj -= dx;
                        xClipCount--;
                    }
                    else if ( xClipCount == 1 )
                        xClipCount--;
                    else
                        if ( xAdj <= xPrev )
                        {
                            wrapped = true;
                            xAdj += dx;
                        }
                    // For example, X = 1e-5 gives 0.33, which rounds to 0. Here i − 1 is the
                    // current point's index, so Y comes from the same index in TraceForWrap.
                    if ( Math.Round(xAdj * maxPointsPerSymbol) == 0 )
                    {
                        yAdj = wf[ i - 1 ].yMaximum;
                    }
                    xPrev = xAdj;
                    Point p = ct.MapWorldToClientCoordinates( xAdj, yAdj );
                    points.Add( p );

                    if ( wrapped )
                    {
                        // Stepping i back makes the next polyline start by re-reading the point
                        // before the wrap and then the wrap point itself.
                        xClipCount = Math.Min( 2, i - symStart );
                        i -= xClipCount;
                        break;
                    }
                    if ( i == count )
                        break;
                    try
                        {
                            wfp = waveform[i++];
                        }
                        catch
                        {
                            break;
                        }
                } while ( ( wfp.IsValid ) && !( wfp.LastOfContiguous ) );
                #endregion

                try
                {
                    // DrawLines needs at least two points, so shorter runs are not drawn.
                    if ( points.Count > 1 )
                    {
                        Point[] ppts = points.ToArray( );
                        g.DrawLines( pen, ppts );
                    } 
                }
                catch ( Exception )
                {
                    // Sometimes this fails, not sure why.
                    // Just blow it off for now.
                }

            }
        
            return;
        }
      #endregion

      #region Event Handlers
        private void SymbolOffsetChanged( object sender, EventArgs e )
        {
            RequestRedraw( );
        }
      #endregion
    }

}
