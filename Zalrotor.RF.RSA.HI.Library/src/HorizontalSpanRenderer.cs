using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Renders the horizontal width that is displayed across the top of the graph.
    /// The width is in "world" units.  The left and right are specified by supplying
    /// <see cref="IScalarResult"/> values.
    /// </summary>
	public class HorizontalSpanRenderer : Renderer
	{
		IScalarResult leftResult;
		IScalarResult rightResult;

        /// <summary>
        /// This is a fraction of the rectangle height measured up from the bottom; 0.5 is
        /// mid-height.
        /// </summary>
        double vertPosition = 0.5;

		Pen pen;

        Brush brush;

		/// <summary>
		/// Initializes a new instance of the <see cref="HorizontalSpanRenderer"/> class.
		/// </summary>
		public HorizontalSpanRenderer()
		{
		}

		/// <summary>
		/// Renders the horizontal span to the given graphics object clipped to the given 
		/// rectangle and transformed using the supplied coordinate transformation.
		/// </summary>
		/// <param name="g">The graphics object to render into.</param>
		/// <param name="ct">The coordinate transform object used to transform world coordinates
		/// to client coordinates.</param>
		/// <param name="r">The clipping rectangle.</param>
		public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			int left, right;

			this.MapPoints(ct, out left, out right);

			// −1 marks a missing result. A result that maps left of the client origin also gives a
			// negative x, which suppresses the span as well.
			if ((left >= 0) && (right >= 0))
			{
				// For example, Bottom 300, Height 200 and vertPosition 0.25 give y = 300 − 50 =
				// 250.
				int vertPos = r.Bottom - RSAMath.RoundInt(r.Height * vertPosition);
				g.DrawLine(this.pen, left, vertPos, right, vertPos);

				GraphicsHelper.DrawArrow(g, left, vertPos, GraphicsHelper.ArrowOrientation.Left, this.brush);
				GraphicsHelper.DrawArrow(g, right, vertPos, GraphicsHelper.ArrowOrientation.Right, this.brush);
			}
		}

        /// <summary>
        /// Gets the rendering plane that the renderer is to be drawn on.
        /// </summary>
        /// <value>One of the <see cref="RenderingPlaneType"/> members specifying the plane for which the renderer should be drawn on.</value>
        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Overlay; }
        }

        /// <summary>
        /// Updates the current plot palette being used based on the currently selected
        /// color scheme.  Derived classes can extend this to properly update their viewable
        /// attributes when this occurs.
        /// </summary>
        protected override void UpdateColors()
        {
            base.UpdateColors();
            this.pen = new Pen(this.CurrentPalette.HorizontalSpan);
            this.brush = new SolidBrush(this.CurrentPalette.HorizontalSpan);
        }

        /// <summary>
        /// Cleans up graphics resources after transition from normal to graphics-off mode.
        /// </summary>
        protected override void CleanupGraphicsResources()
		{
			base.CleanupGraphicsResources();
			DisposeObject(ref this.pen);
            DisposeObject(ref this.brush);
		}

        /// <summary>
        /// Sets both of the <see cref="IScalarResult"/> values in one call with convenience
        /// methods to clear the values by passing in a null value.
        /// </summary>
        /// <param name="leftResult">The left value.</param>
        /// <param name="rightResult">The right value.</param>
        public void SetResults(IScalarResult leftResult, IScalarResult rightResult)
        {
            this.leftResult = leftResult;
            this.rightResult = rightResult;

            // Earlier results are unsubscribed first, so only the current pair triggers redraws.
            this.NotifyHelper.RemoveAll();

            NotifyHelper.Add(leftResult, new EventHandler(OnResultChanged), true);
            NotifyHelper.Add(rightResult, new EventHandler(OnResultChanged), true);

            this.NotifyHelper.Initialize();
        }

        /// <summary>
        /// Sets the vertical position of the line as a percent (0-100).
        /// </summary>
        /// <value>The percentage value.</value>
        public double VerticalPositionPercent
        {
            set
            {
                // The percent is stored as a fraction, so 25 becomes 0.25. An unchanged value
                // skips the redraw.
                if (vertPosition != value / 100.0)
                {
                    this.vertPosition = value / 100.0;
                    RequestRedraw();
                }
            }
        }

		private void MapPoints(CoordinateTransform ct, out int left, out int right)
		{
			// −1 means "no result"; Draw treats any negative value as missing.
			left = -1;
			right = -1;

			if(leftResult != null)
			{
				left = ct.MapWorldXToClientX(leftResult.Value);
			}

			if(rightResult != null)
			{
				right = ct.MapWorldXToClientX(rightResult.Value);
			}
		}

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
        private void OnResultChanged(object sender, EventArgs e)
        {
            this.RequestRedraw();
        }
	}
}
