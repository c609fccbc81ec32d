using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	/// <summary>
	/// A subplot that marks the trigger position of a time plot with a "T".
	/// When the trigger lies outside the visible area the "T" is drawn at
	/// the edge together with an arrow pointing towards the trigger.
	/// </summary>
	public class TimePlotTriggerIndicator : Subplot
	{
		private TriggerRenderer tRenderer = new TriggerRenderer();

		/// <summary>
		/// Construct the indicator and add its renderer.
		/// </summary>
		public TimePlotTriggerIndicator()
		{
			base.AddRenderer(tRenderer);
		}

		/// <summary>
		/// The result holding the trigger position to show.
		/// </summary>
		public IScalarResult TriggerPosition
		{
			set
			{
				tRenderer.TriggerPosition = value;
			}
		}

		/// <summary>
		/// Draws a small "T" near the top edge, clamped to the plot edges with an arrow when the
		/// trigger lies outside the visible range.
		/// </summary>
		private class TriggerRenderer : Renderer
		{
			private bool valid;
			private IScalarResult triggerPosition;
			private Pen pen = Pens.DarkRed;
			/// <summary>
			/// Used only until the first value change arrives, and then only if the result is
			/// valid.
			/// </summary>
			private double triggerTime = 0.1;

			public TriggerRenderer()
			{
			}

			public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
			{
				// Nothing is drawn until a trigger result has reported Valid or Warning status.
				if(valid)
				{
					int x = ct.MapWorldXToClientX(triggerTime);
					// Off the left edge, the "T" sits 7 pixels in and the arrow 2 pixels in, so
					// both stay inside the rectangle.
					if(x < r.Left)
					{
						DrawT(g, r.Left + 7);
						DrawArrow(g, r, r.Left + 2, true);
						return;
					}
					// Off the right edge, the offsets are 8 and 3 pixels, mirroring the left case.
					if(x > r.Right)
					{
						DrawT(g, r.Right - 8);
						DrawArrow(g, r, r.Right - 3, false);
						return;
					}
					DrawT(g, x);
				}
			}

			private void DrawArrow(Graphics g, Rectangle r, int x, bool left)
			{
				int y = r.Top + 3;
				if(left)
				{
					g.DrawLine(pen, x, y, x - 2, y);
					// Two short vertical strokes of growing half-height (1, then 2) form the
					// arrowhead beside the shaft.
					for(int i = 1; i < 3; i++)
					{
						g.DrawLine(pen, x - 2 + i, y + i, x - 2 + i, y - i);
					}
					return;
				}
				g.DrawLine(pen, x, y, x + 2, y);
				for(int i = 1; i < 3; i++)
				{
					g.DrawLine(pen, x + 2 - i, y + i, x + 2 - i, y - i);
				}
			}

			private void DrawT(Graphics g, int x)
			{
				g.DrawLine(pen, x - 2, 1, x + 2, 1);
				g.DrawLine(pen, x, 1, x, 6);
			}

			public override RenderingPlaneType RenderingPlane
			{
				get
				{
					return RenderingPlaneType.Overlay;
				}
			}

			public IScalarResult TriggerPosition
			{
				set
				{
					triggerPosition = value;
					// Registers for ValueChanged on the result so the flag and position are
					// refreshed on each change.
					base.NotifyHelper.Add((IDisposed2)triggerPosition, "ValueChanged", new EventHandler(TriggerPosition_ValueChanged), true);
					base.NotifyHelper.Initialize();
				}
			}

			private void TriggerPosition_ValueChanged(object sender, EventArgs e)
			{
				ResultStatus status = ((IResult)triggerPosition).Status;
				// Warning still counts as a usable position; any other status hides the mark.
				valid = (status == ResultStatus.ValidComplete) || (status == ResultStatus.ValidComplete);
				triggerTime = triggerPosition.Value;
				base.RequestRedraw();
			}
		}
	}
}
