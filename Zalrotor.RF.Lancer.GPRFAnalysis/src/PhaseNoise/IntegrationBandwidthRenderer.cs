/*
 * An overlay renderer that greys out the plot outside the phase-noise integration band. Setting
 * Parameters subscribes to changes of the integration start and stop frequencies. The handler
 * caches both values and requests a redraw. Draw maps the cached frequencies to client x and
 * shades the areas left of the start and right of the stop.
 */
using System.Drawing;

using RSAServerInterfaces = Zalrotor.RF.RSA.Server;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    public class IntegrationBandwidthRenderer : Renderer
    {
        private IPhaseNoiseParameters parameters;
        private double integrationStartFrequency;
        private double integrationStopFrequency;

        /// <summary>
        /// An alpha of 0xBF makes the grey mostly opaque, so the trace stays faintly visible
        /// underneath.
        /// </summary>
        Brush brush = new SolidBrush( Color.FromArgb( 0xBF, 0x5F, 0x5F, 0x5F ) );

        #region PUBLIC PROPERTIES & METHODS

        /// <summary>
        /// Example: with r spanning x 10 to 410, left 100 and right 300, the fills cover 10 to 100
        /// (width 90) and 300 to 410 (width 110). A negative mapped x skips that side.
        /// </summary>
        public override void Draw( Graphics g, CoordinateTransform ct, Rectangle r )
        {
            int left;
            int right;

            MapPoints( ct, r, out left, out right );

            // cover excluded region to the left of the lower integration limit
            if ( 0 <= left )
                g.FillRectangle( brush, r.Left, r.Top, left - r.Left, r.Height );

            // cover excluded region to the right of the upper integration limit
            if ( 0 <= right )
                g.FillRectangle( brush, right, r.Top, r.Right - right, r.Height );
       }

        public override RenderingPlaneType RenderingPlane {
            get {
                return RenderingPlaneType.Overlay;
            }
        }

        /// <summary>
        /// Until the first change notification, the cached limits keep their default of 0.
        /// </summary>
        public IPhaseNoiseParameters Parameters {
            set {
                parameters = value;
                NotifyHelper.Add( parameters.IntegrationFrequencyStart, OnIntegrationBandwidthChanged, true );
                NotifyHelper.Add( parameters.IntegrationFrequencyStop, OnIntegrationBandwidthChanged, true );
                NotifyHelper.Initialize();
            }
        }

        #endregion

        #region PRIVATE METHODS

        private void MapPoints( CoordinateTransform ct, Rectangle r, out int left, out int right )
        {
            // Both stay -1 while no parameters are set, so Draw paints nothing.
            left = right = -1;

            if ( null == parameters )
                return;

            left = ct.MapWorldXToClientX( integrationStartFrequency );
            right = ct.MapWorldXToClientX( integrationStopFrequency );
        }

        #endregion

        #region EVENT HANDLERS

        private void OnIntegrationBandwidthChanged( object sender, System.EventArgs e )
        {
            if ( null == parameters )
                return;

            // Both limits are read inside the same ISDB transaction before the redraw is
            // requested.
            using ( ITransaction t = RSASystem.System.ISDB.BeginTransaction() )
            {
                integrationStartFrequency = parameters.IntegrationFrequencyStart.Value;
                integrationStopFrequency = parameters.IntegrationFrequencyStop.Value;
            }

            RequestRedraw();
        }

        #endregion
    }
}
