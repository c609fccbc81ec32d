using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Renders a graticule.
    /// </summary>
	public class GraticuleRenderer : Renderer
    {
        Pen pen;

        bool showGraticule = true;

        /// <summary>
        /// The defaults span one decade, 0.1 to 1, until start and stop parameters are bound.
        /// </summary>
        double xStart = .1;
        double xStop = 1;

        bool xLogDisplay = false;

        int ny = 10; // number of vertical divisions
        int nx = 10; // number of horizontal divisions

        /// <summary>
        /// Renders the graticule onto the given graphics object, clipped to the passed Rectangle.
        /// </summary>
        /// <param name="g">The graphics object on which to render.</param>
        /// <param name="ct">The coordinate transform used for the logarithmic x axis.</param>
        /// <param name="r">The rectangle clip object that describes the maximum extent to draw into.</param>
		public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			if (this.showGraticule)
			{
				// DrawRectangle covers Width+1 by Height+1 pixels, so one is subtracted to keep
				// the border inside r.
				g.DrawRectangle(pen, new Rectangle(r.Location, new Size(r.Width-1, r.Height-1)));

                if (this.displayVerticalGridLines)
                {
                    if (xLogDisplay)
                    {
                        DrawLogXGraticule(g, ct, r);
                    }
                    else
                    {
                        DrawLinXGraticule(g, r);
                    }
                }

				// Horizontal lines are drawn whenever the graticule is shown, even when vertical
				// lines are turned off.
				DrawLinYGraticule(g, r);
			}
        }

        private void DrawLogXGraticule(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // An empty or reversed range could never reach the seven-line target below, so the
            // do/while would not end.
            // A start at or below zero has no logarithm, so no decade base can be found.
            if (!(xStart > 0) || xStart >= xStop)
            {
                return;
            }

            // These are the decade bounds around the range. For example, xStart 2e6 and xStop 3e6
            // give 1e6 and 1e7.
            Double xStart10raised = Math.Pow(10, Math.Floor(Math.Log10(xStart)));
            Double xStop10raised = Math.Pow(10, Math.Ceiling(Math.Log10(xStop)));

            int lineCount = 0;
            int majorDivisions = 0;

            // Each pass divides every decade into ten times finer steps than the last and redraws
            // the coarser lines. It repeats until one pass puts at least seven lines inside the
            // range. For 2e6 to 3e6, pass 0 steps by 1e6 and draws 2 lines, pass 1 steps by 1e5
            // and draws 11, so the loop stops there.
            do
            {
                // The count covers only the current pass.
                majorDivisions = 0;

                for (double tenPower = xStart10raised; tenPower < xStop10raised; tenPower *= 10)
                {
                    double minorSize = tenPower / Math.Pow((double)10, lineCount);

                    // The grid runs from tenPower up to the next decade, aligned to multiples of
                    // minorSize.
                    double graticuleStart = minorSize * Math.Floor(tenPower / minorSize);
                    double graticuleStop = minorSize * Math.Ceiling((tenPower * 10) / minorSize);

                    majorDivisions += DrawMinorLogXGraticuleLines(g, ct, r, xStart, xStop, graticuleStart, graticuleStop, minorSize);
                }

                ++lineCount;

            } while (majorDivisions < 7);
        }

        private int DrawMinorLogXGraticuleLines(Graphics g, CoordinateTransform ct, Rectangle r, double wStart, double wStop, double dStart, double dStop, double dStep)
        {
            int linesDrawn = 0;

            for (double wx = dStart; wx <= dStop; wx += dStep)
            {
                // Only lines inside the visible start/stop range are drawn and counted.
                if ((wx >= wStart) && (wx <= wStop))
                {
                    int cx = ct.MapWorldXToClientX(wx);

                    g.DrawLine(this.pen, cx, r.Top, cx, r.Bottom);
                    ++linesDrawn;
                }
            }

            return linesDrawn;
        }

        private void DrawLinXGraticule(Graphics g, Rectangle r)
        {
            // Compute graticule lines
            for (int i = 1; i < this.nx; ++i)
            {
                int x = r.Left + (int)Math.Round(((float)i * (float)r.Width) / (float)this.nx);

                g.DrawLine(this.pen, x, r.Top, x, r.Bottom-1);
            }
        }

        private void DrawLinYGraticule(Graphics g, Rectangle r)
        {
            for (int i = 1; i < this.ny; ++i)
            {
                // The same spacing rule applies vertically. Each line is rounded on its own, so
                // rounding error does not accumulate.
                int y = r.Top + (int)Math.Round(((float)i * (float)r.Height) / (float)this.ny);

                g.DrawLine(this.pen, r.Left, y, r.Right-1, y);
            }
        }

        /// <summary>
        /// Gets the rendering plane that the renderer is to be drawn on.
        /// </summary>
        /// <value>One of the <see cref="RenderingPlaneType"/> members specifying the plane for which the renderer should be drawn on.</value>
        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Graticule; }
        }

        /// <summary>
        /// Updates the current plot palette being used based on the currently selected
        /// color scheme.  Derived classes can extend this to properly update their viewable
        /// attributes when this occurs.
        /// </summary>
        protected override void UpdateColors()
        {
            base.UpdateColors();
            // This can run from the base constructor, before this class's constructor body. It
            // relies only on CurrentPalette.
            this.pen = new Pen(this.CurrentPalette.Graticule);
        }

        /// <summary>
        /// Cleans up graphics resources after transition from normal to graphics-off mode.
        /// </summary>
        protected override void CleanupGraphicsResources()
		{
			base.CleanupGraphicsResources();
			DisposeObject(ref this.pen);
		}

        /// <summary>
        /// Sets the parameters for the graph.
        /// </summary>
        /// <value>The graph for which to set the parameters.</value>
        public IGraphParameters GraphParameters
        {
            set
            {
                NotifyHelper.Add(value.ShowGraticule, "ValueChanged", new EventHandler(ShowGraticule_ValueChanged), true);

                NotifyHelper.Initialize();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
        private void ShowGraticule_ValueChanged(object sender, EventArgs e)
        {
            IBooleanParameter bpCheck = sender as IBooleanParameter;

            if (bpCheck != null)
            {
                this.showGraticule = bpCheck.Value;

                RequestRedraw();
            }
        }

        /// <summary>
        /// Sets the parameters that control whether the x axis is log-scaled and center frequency/sweep time.  
        /// </summary>
        /// <param name="xLogDisplayParameter">Indicates whether the graph's x axis is logarithmic or not.</param>
        /// <param name="xStartParameter">The start of the graph's x axis.</param>
        /// <param name="xStopParameter">The end of the graph's x axis.</param>
        public void SetXLogDisplayParameters(IReadOnlyBooleanParameter xLogDisplayParameter, INumericParameter xStartParameter, INumericParameter xStopParameter)
        {
            NotifyHelper.Add(xLogDisplayParameter, "ValueChanged", new EventHandler(xLogDisplayParameter_ValueChanged), true);
            NotifyHelper.Add(xStartParameter, "ValueChanged", new EventHandler(xStartParameter_ValueChanged), true);
            NotifyHelper.Add(xStopParameter, "ValueChanged", new EventHandler(xStopParameter_ValueChanged), true);

            NotifyHelper.Initialize();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
        private void xLogDisplayParameter_ValueChanged(object sender, EventArgs e)
        {
            if (sender is IBooleanParameter)
            {
                this.xLogDisplay = ((IBooleanParameter)sender).Value;

                RequestRedraw();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
        private void xStartParameter_ValueChanged(object sender, EventArgs e)
        {
            if (sender is INumericParameter)
            {
                this.xStart = ((INumericParameter)sender).Value;

                RequestRedraw();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
        private void xStopParameter_ValueChanged(object sender, EventArgs e)
        {
            if (sender is INumericParameter)
            {
                this.xStop = ((INumericParameter)sender).Value;

                RequestRedraw();
            }
        }

        private bool displayVerticalGridLines = true;

        /// <summary>
        /// Sets whether vertical gridlines should be displayed or not.  Default is true.
        /// </summary>
        /// <value>True if vertical gridlines are being displayed, false otherwise.</value>
        public bool DisplayVerticalGridLines
        {
            set { this.displayVerticalGridLines = value; }
        }
	}
}
