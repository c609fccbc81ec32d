/*
 * Draws a plain diagram graticule: an outline, one vertical line per whole world X unit, and
 * evenly spaced horizontal lines, all with a single pen built from the palette's graticule colour.
 * Draw does nothing while the show-graticule flag is cleared. That flag follows the boolean
 * parameter subscribed through GraphParameters, whose change handler stores the new value and
 * requests a redraw. The X and Y passes are virtual, so subclasses can change the line spacing.
 */
using System;
using Zalrotor.RF.RSA.HI;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	public class DiagramGraticuleRenderer : Renderer
	{
		private bool showGraticule = true;

		protected Pen pen;
		private int ny = 10;

		//// -------------------------------------------
		////
		//// Drawing Routines
		////
		public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			if (showGraticule)
			{
				//draw outline
                g.DrawRectangle(pen, new Rectangle(r.Location, new Size(r.Width - 1, r.Height - 1)));

				// Vertical lines depend on the world mapping, while horizontal ones depend only on
				// the pixel rectangle.
				DrawLinXGraticule(g, ct, r);
				DrawLinYGraticule(g, ct, r);
			}
		}

		// -------------------------------------------
		protected virtual void DrawLinXGraticule(Graphics g, CoordinateTransform ct, Rectangle r)
		{

			// right & left limits of the graph rectangle
			double leftX = ct.MapClientXToWorldX(r.Left);
			// Lines run outward from world 0 in whole units, so a range of -2.4 to 3.7 gets lines
			// at 0, -1, -2 and at 1, 2, 3; if the left limit is above 0, the first loop draws
			// nothing.
			double rightX = ct.MapClientXToWorldX(r.Right);

			// draw negative x lines
			for (double p = 0; p >= leftX; p -= 1)
			{
				int screenPoint = ct.MapWorldXToClientX(p);
				g.DrawLine(pen, screenPoint, r.Top, screenPoint, r.Bottom - 1);
			}

			// draw positive x lines
			for (double x = 1; x <= rightX; ++x)
			{
				int screenPoint = ct.MapWorldXToClientX(x);
				g.DrawLine(pen, screenPoint, r.Top, screenPoint, r.Bottom - 1);
			}
		}

		// -------------------------------------------
		protected virtual void DrawLinYGraticule(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			// draws horizontal lines across the graph at every 1/ny of its height
			if (ny != 0)
			{
				for (int i = 1; i < ny; ++i)
				{
					// With ny 10 and a 200-pixel rectangle at top 0, i runs from 1 to 9 and lines
					// land at 20, 40 … 180; i stops before ny because the outline already covers
					// the bottom edge.
					int x = r.Top + (int)Math.Round((float)i * (float)r.Height / (float)ny);
					g.DrawLine(pen, r.Left, x, r.Right - 1, x);
				}
			}
		}

		public override Zalrotor.RF.RSA.HI.RenderingPlaneType RenderingPlane
		{
			get { return RenderingPlaneType.Data; }
		}

		protected override void UpdateColors()
		{
			base.UpdateColors();
			// Draw relies on this having run, since the pen starts out null;
			// CleanupGraphicsResources releases it.
			pen = new Pen(CurrentPalette.Graticule);
		}

		protected override void CleanupGraphicsResources()
		{
			base.CleanupGraphicsResources();
			DisposeObject<Pen>(ref pen);
		}

		/// <summary>
		/// Obtains values from the graph parameters
		/// </summary>
		public IGraphParameters GraphParameters
		{
			set
			{
				this.NotifyHelper.Add(value.ShowGraticule, "ValueChanged", new EventHandler(this.ShowGraticule_ValueChanged), true);
				this.NotifyHelper.Initialize();
			}
		}

		/// <summary>
		/// Graticule Display Change
		/// </summary>
		private void ShowGraticule_ValueChanged(object sender, EventArgs e)
		{
			IBooleanParameter showGrat = sender as IBooleanParameter;

			if (showGrat != null)
			{
				this.showGraticule = showGrat.Value;
				this.RequestRedraw();
			}
		}

		public virtual IDiagramResults Results
		{
			// Does nothing here; subclasses override it to take the results they need.
			set { }
		}
	}
}
