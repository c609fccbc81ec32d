using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
	/// <summary>
	/// Phase modulation window renderer is responsible for drawing the range exceedance area.
	/// </summary>
	public class PMWindowRenderer : Renderer
	{
		#region Renderer Plugin Methods
		public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			// Nothing can be drawn until the Parameters setter has run.
			if (parameters == null) return;

			#region Get start/stop from vertical offset, vertical scale
			double offsetStart = 0;		// upper edge of range exceedance indicator
			double scaleStart = 0;		// lower edge of range exceedance indicator
			// Both edges are read inside one transaction so offset and scale come from the same
			// state.
			using (RSASystem.System.ISDB.BeginTransaction())
			{
				// Top and bottom of the visible window, half a scale above and below the offset;
				// for example offset 100 with scale 200 gives 200 and 0, so only the upper band is
				// drawn.
				offsetStart = parameters.VerticalOffset.Value + (parameters.VerticalScale.Value * 0.5);
				scaleStart = parameters.VerticalOffset.Value - (parameters.VerticalScale.Value * 0.5);
			}
			#endregion

			// Draw the area using Forbidden Band attributes
			if (offsetStart > 180d)
				DrawBandExceedUpperRange(g, ct, r, brush, offsetStart, 180d);

			// Each band is drawn only when the visible window passes that limit of ±180; a window
			// lying fully within the range draws nothing.
			if (scaleStart < -180d)
				DrawBandBelowLowerRange(g, ct, r, brush, -180d, scaleStart);
		}

		public override RenderingPlaneType RenderingPlane
		{
			get { return RenderingPlaneType.Background; }
		}
		#endregion

		#region Painter Override Methods
		/// <summary>
		/// Called when needed to update colors.  Also called once at renderer startup.
		/// </summary>
		protected override void UpdateColors()
		{
			// The base call comes first, and the brush is rebuilt on every palette change.
			base.UpdateColors();
			// Setup the brushes with the right colors.
			brush = new SolidBrush(CurrentPalette.ShadedBackground);
		}

		/// <summary>
		/// Called when disposing.  Release brushes, etc.
		/// </summary>
		protected override void CleanupGraphicsResources()
		{
			base.CleanupGraphicsResources();
			// Releases the brush that UpdateColors creates.
			DisposeObject(ref brush);
		}
		#endregion

		#region Public Properties
		public IAnalogDemodVsTimeParameters Parameters
		{
			set
			{
				// Each assignment subscribes to offset, scale and both horizontal parameters so
				// that any change asks for a redraw; a null value throws here.
				parameters = value;

				// hook up to parameter change notifications using the RequestRedraw method
				NotifyHelper.Add(parameters.VerticalOffset, "ValueChanged",
					new EventHandler(TimingParameter_ValueChanged), true);
				NotifyHelper.Add(parameters.VerticalScale, "ValueChanged",
					new EventHandler(TimingParameter_ValueChanged), true);
				NotifyHelper.Add(parameters.HorizontalStart, "ValueChanged",
					new EventHandler(TimingParameter_ValueChanged), true);
				NotifyHelper.Add(parameters.HorizontalScale, "ValueChanged",
					new EventHandler(TimingParameter_ValueChanged), true);

				// Called after all four subscriptions have been added.
				NotifyHelper.Initialize();
			}
		}
        public IAnalogDemodVsTimeResults Results
        {
            set
            {
                results = value;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Draws a band area using the client coordinates of start and stop.
        /// </summary>
        /// <param name="g">A Graphics object.</param>
        /// <param name="ct">A CoordinateTransform object.</param>
        /// <param name="r">A rectangle area.</param>
        /// <param name="brush">A brush to use to fill the band.</param>
        /// <param name="start">Start Y value.</param>
        /// <param name="stop">Stop Y value.</param>
        private void DrawBandExceedUpperRange(Graphics g, CoordinateTransform ct, Rectangle r, Brush brush, double start, double stop)
        {
            // calculate start and stop in client coordinates
            int startClientY = ct.MapWorldYToClientY(start);
            int stopClientY = ct.MapWorldYToClientY(stop);

            // The height comes from stop minus start in client Y, so it stays positive only while
            // the transform maps larger world values to smaller client Y.
            g.FillRectangle(brush, r.Left, startClientY, r.Width, stopClientY - startClientY);

            // Keeps the client Y of the top edge of the upper band; it stays at -100 until an
            // upper band has been drawn and is not reset when the band later goes away.
            offsetLocation = startClientY;

        }

        private void DrawBandBelowLowerRange(Graphics g, CoordinateTransform ct, Rectangle r, Brush brush, double start, double stop)
        {
            // calculate start and stop in client coordinates
            int startClientY = ct.MapWorldYToClientY(start);
            int stopClientY = ct.MapWorldYToClientY(stop);

            g.FillRectangle(brush, r.Left, startClientY, r.Width, stopClientY - startClientY);

            // Keeps the client Y of the bottom edge of the lower band, under the same rules as the
            // upper edge.
            lengthLocation = stopClientY;
            
        }

        /// <summary>
        /// Event sink for timing parameters.
        /// </summary>
        /// <param name="sender">Notification source.</param>
        /// <param name="e">Event Args.</param>
        private void TimingParameter_ValueChanged(object sender, EventArgs e)
        {
            RequestRedraw(); // handles redraw optimization
        }
        #endregion

        #region Member Data
        IAnalogDemodVsTimeParameters parameters = null;
        IAnalogDemodVsTimeResults results = null;	// member variable to hold the results
        Brush brush = null;		// used to paint the area outside the defined area

        /// <summary>
        /// -100 marks a location for which no band has been drawn yet.
        /// </summary>
        private int offsetLocation = -100;
        private int lengthLocation = -100;
        public int OffsetLocation
        {
            get { return offsetLocation; }
        }
        public int LengthLocation
        {
            get { return lengthLocation; }
        }
        #endregion
    }

}
