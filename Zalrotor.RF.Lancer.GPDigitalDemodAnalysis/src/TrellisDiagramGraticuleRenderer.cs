/*
 * Replaces the base class's fixed-count horizontal lines with lines at whole multiples of a step
 * chosen per modulation type. Setting Results subscribes to the results' modulation-type
 * parameter, and each change fetches a new step from GetVerticalGridStep. The vertical lines are
 * inherited unchanged.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using System.Drawing;
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class TrellisDiagramGraticuleRenderer : DiagramGraticuleRenderer
    {
        private double verticalStep = 90.0;
        private ITrellisDiagramResults results;

        public override IDiagramResults Results
        {
            set 
            {
                results = value as ITrellisDiagramResults;
                this.NotifyHelper.Add(results.ModulationType, new EventHandler(this.ModulationTypeChanged), true);
            }
        }

        protected override void DrawLinYGraticule(System.Drawing.Graphics g, RSA.HI.CoordinateTransform ct, System.Drawing.Rectangle r)
        {
			if (verticalStep <= 0)
			{
				return;
			}

			double safeStep = verticalStep;
			// Doubles the step until neighbouring lines are at least 2 pixels apart; for example,
			// a step of 45 that spans 1 pixel becomes 90, then 180 if that still spans less than
			// 2.
			while (Math.Abs(ct.MapWorldYToClientY(0) - ct.MapWorldYToClientY(safeStep)) < 2)
			{
				safeStep *= 2;
				if (Double.IsInfinity(safeStep))
				{
					return;
				}
			}

			double bottom = ct.MapClientYToWorldY(r.Bottom);
			double top = ct.MapClientYToWorldY(r.Top);

			// Lines start at world 0 and walk down, then up from one step, so 0 gets a line
			// whenever it lies at or above the bottom limit.
			for (double p = 0; p >= bottom; p -= safeStep)
			{
				int screenPoint = ct.MapWorldYToClientY(p);
				g.DrawLine(pen, r.Left, screenPoint, r.Right - 1, screenPoint);

				if (Double.IsInfinity(p))
				{
					break;
				}
			}

			for (double p = safeStep; p <= top; p += safeStep)
			{
				int screenPoint = ct.MapWorldYToClientY(p);
				g.DrawLine(pen, r.Left, screenPoint, r.Right - 1, screenPoint);

				if (Double.IsInfinity(p))
				{
					break;
				}
			}

        }

        private void ModulationTypeChanged(object sender, EventArgs e)
        {
            verticalStep = this.results.GetVerticalGridStep(results.ModulationType.Value);
        }

    }
}
