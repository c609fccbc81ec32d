/*
 * Draws an overlay marker for the measurement frequency on a frequency plot and lets the user drag
 * it along the X axis. Parameter-change handlers registered in AnalysisParameters cache the
 * measurement frequency, the maximum non-spectrum measurement bandwidth and the lock flag, and
 * each handler then requests a redraw. Draw and GetDragActivity both do nothing while no
 * parameters are set, while the center frequency is locked to the measurement frequency, or while
 * Enabled is false. Draw records the marker's client X and whether it fell past the left or right
 * edge, and GetDragActivity hit-tests against those values from the last draw. A hit returns a
 * drag activity that writes the pointer's world X back to the measurement frequency parameter.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using static Zalrotor.RF.RSA.HI.Plot;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    #region MeasurementFrequencyRenderer

    public class MeasurementFrequencyRenderer : Renderer
    {
        #region Private data

        private ILancerAnalysisParameters parameters;
        /// <summary>
        /// Starts true, so nothing is drawn or draggable until the lock handler reports false.
        /// </summary>
        private bool cfLockedToMF = true;
        private bool enabled = true;
        
        private double mf;        // measurement frequency when drawing last batch
        private double maxBW;    // measurement bandwidth in Hz when drawing last batch
        private int cmf;          // X coordinate, in client pixels, of MF when drawing last batch
        private Pen penForeground;
        private Brush brushForeground;
        private Pen penBackground;
        /// <summary>
        /// Distance in pixels above the plot's bottom edge for the tip of the off-screen arrow.
        /// GetDragActivity uses the same row for its hit test.
        /// </summary>
        private int mfArrowLocation = 20;
        private bool offscreenRight = false;
        private bool offscreenLeft = false;
        #endregion Private data

        #region Renderer overrides

        public override void
        Draw( Graphics g, CoordinateTransform ct, Rectangle r )
        {
            if ( parameters == null
                || cfLockedToMF
                || !enabled )
            {
                return;
            }

            // left and right are the pixel edges of a band maxBW wide centered on mf. For example,
            // mf = 1 GHz with maxBW = 10 MHz maps the band 995 MHz to 1005 MHz to client X.
            cmf = ct.MapWorldXToClientX( mf );
            int left  = ct.MapWorldXToClientX( mf - maxBW / 2.0 );
            int right = ct.MapWorldXToClientX( mf + maxBW / 2.0 );
            
            // Kept in fields rather than locals so the next GetDragActivity can hit-test the edge
            // arrow that this draw produced.
            offscreenRight = (cmf > r.Right);
            offscreenLeft = 
                (cmf < r.Left);
            bool mfOffScreen = offscreenLeft || offscreenRight;

            //  arrow on the edge of the plot toward the measurement frequency
            if ( mfOffScreen ) 
            {
                // The tip sits 2 px inside the edge it points past, and the base lies 6 px toward
                // the plot interior. With r.Left = 0 and r.Bottom = 300 on the left side, the tip
                // is at (2,280) and the base points are (8,286) and (8,274).
                Point p = new Point( offscreenLeft ? r.Left + 2 : r.Right - 2,
                                     r.Bottom - mfArrowLocation );
                int direction = offscreenLeft ? 1 : -1;
                Point[] pts =
                    { 
                        new Point( p.X, p.Y ),
                        new Point( p.X + (direction * 6), p.Y + 6 ),
                        new Point( p.X + (direction * 6), p.Y - 6 ),
                    };
                DrawArrow( g, pts );
                
            }
            else
            {
                // A trapezoid spanning the bandwidth: its top edge runs from left to right 12 px
                // above the bottom, and its lower corners flare 5 px outward at 2 px above the
                // bottom.
                Point[] pts =
                    { 
                        new Point( right + 5, r.Bottom - 2 ),
                        new Point( right, r.Bottom - 2 - 10 ),
                        new Point( left, r.Bottom - 2 - 10 ),
                        new Point( left - 5, r.Bottom - 2 ),
                    };
                
                //Paint the marker onscreen   
                g.DrawLine( penBackground, 
                            cmf, r.Top + 1,
                            cmf, r.Bottom - 2 - 10 );
                // Each shape is drawn first with the wide translucent background pen and then with
                // the foreground pen, so a halo keeps the marker readable over trace data.
                g.DrawPolygon( penBackground, pts );
                // The foreground pen is shared with the polygon and the arrow, which are drawn
                // solid, so its dash style is saved here and restored after the dotted line.
                DashStyle dashStyle = penForeground.DashStyle; 
                penForeground.DashStyle = DashStyle.Dot; 
                g.DrawLine( penForeground, 
                            cmf, r.Top + 1,
                            cmf, r.Bottom - 2 - 10 );
                penForeground.DashStyle = dashStyle; 
                
                g.DrawPolygon( penForeground, pts );
            }
        }

        public override RenderingPlaneType
        RenderingPlane
        {
            get
            {
                return RenderingPlaneType.Overlay;
            }
        }

        protected override void
        UpdateColors()
        {
            base.UpdateColors();

            penForeground = new Pen( CurrentPalette.MeasurementFrequency );
            brushForeground = new SolidBrush( CurrentPalette.MeasurementFrequency );
            // Background color at alpha 160 of 255 and 3 px wide, so it shows around the 1 px
            // foreground strokes.
            penBackground = new Pen( Color.FromArgb( 160, CurrentPalette.Background ), 3 );
        }

        protected override void
        CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();

            // Releases the three drawing objects that UpdateColors creates.
            DisposeObject<Pen>(   ref penForeground );
            DisposeObject<Brush>( ref brushForeground );
            DisposeObject<Pen>(   ref penBackground );
        }
        #endregion Renderer override

        #region Public Interface

        /// <summary>
        /// A hit is any point within 20 px horizontally of the last marker X, at any height.
        /// Failing that, when the marker was off-screen, a hit is a point within 20 px of both the
        /// arrow row and that edge. For example, with r.Left = 0, r.Bottom = 300 and offscreenLeft
        /// set, the point (5,282) hits because 2 &lt; 20 and 5 &lt; 20.
        /// </summary>
        public IDragActivity
        GetDragActivity( Point point, CoordinateTransform transform, Rectangle r )
        {
            if ( parameters == null
                || cfLockedToMF
                || !enabled )
            {
                return null;
            }

            bool hit = Math.Abs( point.X - cmf ) < 20;
            if ( !hit )
            {
                hit = Math.Abs( point.Y - (r.Bottom - mfArrowLocation) ) < 20;
                hit = hit && ( (offscreenLeft && Math.Abs( point.X - r.Left ) < 20) || (offscreenRight && Math.Abs( point.X - r.Right ) < 20) );
            }
            if ( !hit )
            {
                return null;
            }
            // The transform passed in here is captured by the activity and used for the whole
            // drag.
            return new MeasurementFrequencyDragActivity( point, transform, parameters.MeasurementFrequency);
        }

        public ILancerAnalysisParameters AnalysisParameters
        {
            // The members of value are read immediately, so it must not be null. Each change
            // handler copies its parameter into the cached fields that Draw reads.
            set
            {
                parameters = value;

                NotifyHelper.Add(parameters.MeasurementFrequency, MeasurementFrequency_ValueChanged);
                NotifyHelper.Add(parameters.MaxNonSpectrumMeasurementBandwidth, MaxNonSpectrumMeasurementBandwidth_ValueChanged);
                NotifyHelper.Add(parameters.LockCenterFrequencyToMeasurementFrequency, LockMeasurementFrequencyToCenterFrequency_ValueChanged);
                NotifyHelper.Initialize();
            }
        }

        public bool
            Enabled
        {
            set
            {
                enabled = value;
                // Redraws at once so the marker appears or disappears as soon as the flag changes.
                RequestRedraw();
            }
        }

        #endregion Public Interface

        #region Private Members

        private void 
        DrawArrow( Graphics g, Point[] points )
        {
            // Fills the arrow between two outlines, first the background halo and then the
            // foreground edge.
            g.DrawPolygon( penBackground, points );
            g.FillPolygon( brushForeground, points );
            g.DrawPolygon( penForeground, points );
        }

        #endregion Private Members

        #region MeasurementFrequency Value Changed

        private void
        MeasurementFrequency_ValueChanged( object sender, EventArgs e )
        {
            if ( parameters == null )
            {
                return;
            }
            // Copy the value off of the ISDB into our thread-safe cache.
            mf = parameters.MeasurementFrequency.Value;
            RequestRedraw();
        }

        #endregion MeasurementFrequency Value Changed

        #region MaxGeneralMeasurementBandwidth Value Changed

        private void
        MaxNonSpectrumMeasurementBandwidth_ValueChanged( object sender, EventArgs e )
        {
            if ( parameters == null )
            {
                return;
            }
            maxBW = parameters.MaxNonSpectrumMeasurementBandwidth.Value;
            RequestRedraw();
        }

        #endregion MaxGeneralMeasurementBandwidth Value Changed

        #region LockMeasurementFrequencyToCenterFrequency Changed

        private void
        LockMeasurementFrequencyToCenterFrequency_ValueChanged( object sender, EventArgs e )
        {
            if ( parameters == null )
            {
                return;
            }
            // While locked, both Draw and GetDragActivity return early, so the marker is neither
            // painted nor draggable.
            cfLockedToMF = parameters.LockCenterFrequencyToMeasurementFrequency.Value;
            RequestRedraw();
        }

        #endregion


        #region MeasurementFrequencyDragActivity

        /// <summary>
        /// Moves the measurement frequency as the pointer moves horizontally. Beginning and ending
        /// a drag need no extra work.
        /// </summary>
        protected class MeasurementFrequencyDragActivity : DragActivityBase, IDragActivity
        {
            protected INumericParameter mf;
            protected CoordinateTransform transform;

            public
            MeasurementFrequencyDragActivity( Point anchor, CoordinateTransform transform, INumericParameter mf )
            :base( anchor )
            {
                this.mf = mf;
                this.transform = transform;
            }

            #region IDragActivity

            void
            IDragActivity.BeginDrag()
            {
            }

            void
            IDragActivity.ContinueDrag( Point point, CoordinateTransform ct )
            {
                // The location is updated before the X-drag check, so the base class sees every
                // pointer move. The world X is written only when horizontal dragging is enabled.
                this.UpdateLocation( point );
                if ( XDragEnabled )
                {
                    mf.Value = transform.MapClientXToWorldX( point.X );
                }
            }

            void
            IDragActivity.EndDrag()
            {
            }

            Cursor
            IDragActivity.Cursor
            {
                get { return cursor; }
            }

            public override bool
            SuspendAnalysisDuringDrag
            {
                // Returning false means analysis is not suspended while the marker is dragged.
                get { return false; }
            }

            #endregion

            #region Private

            /// <summary>
            /// A single horizontal-resize cursor shared by all drag instances.
            /// </summary>
            static private Cursor cursor = System.Windows.Forms.Cursors.SizeWE;

            #endregion Private
        }

        #endregion MeasurementFrequencyDragActivity
    }
    #endregion MeasurementFrequencyRenderer
}
