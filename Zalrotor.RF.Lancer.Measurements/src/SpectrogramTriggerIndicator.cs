/*
 * Overlay that marks the spectrogram line that triggered with a small T near the right edge. The
 * trigger line number and whether the trigger fell within the line are cached from the result only
 * when TriggerLineNumberChanged fires. Draw then uses just that cache and the mapping. When the
 * line maps above or below the visible area, the T is pinned near that edge with an arrow pointing
 * off-screen. Otherwise the T sits at the line's row, with a rightward arrow when the trigger is
 * within the line.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// SpectrogramTriggerIndicator displays a marker showing which 
	/// line in the spectrogram triggered.
	/// </summary>
	public class SpectrogramTriggerIndicator : Subplot
	{
		SpectrogramTriggerRenderer trenderer = new SpectrogramTriggerRenderer();

		public SpectrogramTriggerIndicator()
		{
			AddRenderer(trenderer);
		}

		public ISpectrogramResult Result
		{
			set { trenderer.Result = value; }
		}

		public IMapSpectrogramLine LineMapping
		{
			set { trenderer.LineMapping = value; }
		}
	}

	internal class SpectrogramTriggerRenderer : Renderer
	{
		#region Fields

		/// <summary>
		/// Arrow directions the renderer can draw.
		/// </summary>
		private enum ArrowDirection
		{
			Right = 0,
			Up,
			Down
		}

		private ISpectrogramResult result = null;
		private IMapSpectrogramLine mapping = null;
		/// <summary>
		/// Dark gray is used when the trigger is not within the line, dark red when it is.
		/// </summary>
		private Pen notInLinePen = Pens.DarkGray;
		private Pen inLinePen = Pens.DarkRed;
		/// <summary>
		/// A value of -1 means no trigger line is known yet, and Draw skips negative values.
		/// </summary>
		private long line = -1;
		private bool withinLine = false;
		#endregion
		#region Public Methods
		public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			if (mapping == null)
			{
				return;
			}

			if (line >= 0)
			{
				int clientY = mapping.MapSpectrogramLineToDisplayLine(line);
				Pen pen = withinLine ? inLinePen : notInLinePen;
				// Client y grows downward, so a value past r.Bottom lies below the visible area.
				if (clientY > r.Bottom)
				{
					// The T spans y-4 to y+3, so at Bottom-9 it covers Bottom-13 to Bottom-6,
					// leaving room for the arrow from Bottom-3 to Bottom-1.
					DrawT(g, pen, r, r.Bottom - 9);
					DrawArrow(g, pen, r, r.Bottom - 3,
							  ArrowDirection.Down);
				}
				else if (clientY < r.Top)
				{
					// At Top+11 the T covers Top+7 to Top+14, just below the up arrow, which runs
					// from Top+3 to Top+1.
					DrawT(g, pen, r, r.Top + 11);
					DrawArrow(g, pen, r, r.Top + 3, ArrowDirection.Up);
				}
				else
				{
					DrawT(g, pen, r, clientY);
					if (withinLine)
					{
						DrawArrow(g, pen, r, clientY, ArrowDirection.Right);
					}
				}
			}
		}

		#endregion
		#region Private Methods
		private void DrawT(Graphics g, Pen pen, Rectangle r, int y)
		{
			// The bar runs from Right-11 to Right-5, and the stem sits at Right-8, the same x the
			// up and down arrows use.
			g.DrawLine(pen, r.Right - 11, y - 4, r.Right - 5, y - 4);
			g.DrawLine(pen, r.Right - 8, y - 4, r.Right - 8, y + 3);
		}

		private void DrawArrow(Graphics g, Pen pen, Rectangle r, int y,
							   ArrowDirection d)
		{
			int x;

			switch (d)
			{
				case ArrowDirection.Right:
					// The shaft runs from Right-3 to Right-1. The head's columns narrow from ±2 at
					// x to ±1 at x+1, so the tip points right.
					x = r.Right - 3;
					g.DrawLine(pen, x, y, x + 2, y);
					for (int i = 1; i < 3; i++)
						g.DrawLine(pen, x + 2 - i, y + i, x + 2 - i, y - i);
					break;

				case ArrowDirection.Down:
					// The head rows narrow from ±2 at y to ±1 at y+1, so the tip at y+2 points
					// down.
					x = r.Right - 8;
					g.DrawLine(pen, x, y, x, y + 2);
					for (int i = 1; i < 3; i++)
						g.DrawLine(pen, x - i, y + 2 - i, x + i, y + 2 - i);
					break;

				case ArrowDirection.Up:
					// Mirror of the down arrow: the rows narrow toward the tip at y-2.
					x = r.Right - 8;
					g.DrawLine(pen, x, y, x, y - 2);
					for (int i = 1; i < 3; i++)
						g.DrawLine(pen, x - i, y - 2 + i, x + i, y - 2 + i);
					break;
			}
		}
		#endregion
		#region Public Properties
		public ISpectrogramResult Result
		{
			set
			{
				result = value;
				NotifyHelper.Add(result, "ValueChanged", result_ValueChanged, false);
				NotifyHelper.Add(result, "RangeOfLinesChanged", result_RangeOfLinesChanged, false);
				NotifyHelper.Add(result, "TriggerLineNumberChanged", result_TriggerLineNumberChanged, true);
				NotifyHelper.Initialize();
			}
		}
		#endregion
		#region Event Handlers

		private void result_ValueChanged(object sender, EventArgs e)
		{
			RequestRedraw();
		}

		private void result_RangeOfLinesChanged(object sender, EventArgs e)
		{
			RequestRedraw();
		}

		private void result_TriggerLineNumberChanged(object sender, EventArgs e)
		{
			// The result is read only here, so the indicator stays hidden until Result is set and
			// this event has fired.
			line = result.TriggerLineNumber;
			withinLine = result.TriggerWithinLine;
			RequestRedraw();
		}
		#endregion
		#region Public Properties
		public override RenderingPlaneType RenderingPlane
		{
			get { return RenderingPlaneType.Overlay; }
		}

		public IMapSpectrogramLine LineMapping
		{
			set { mapping = value; }
		}
		#endregion
	}
}
