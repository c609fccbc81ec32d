/*
 * Background subplot drawing horizontal lines across the spectrogram. When records span more than
 * one line, a black line marks each valid line that starts a record. A blue line marks lines of
 * the current record set that do not span multiple records. When each record is a single line, the
 * whole area is filled gray. The renderer asks for a redraw when the result's value or line range
 * changes.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{

	public class SpectrogramRecordSeparators : Subplot
	{
		SpectrogramRecordSeparatorsRenderer renderer = new SpectrogramRecordSeparators.
            SpectrogramRecordSeparatorsRenderer();

		public SpectrogramRecordSeparators()
		{
			AddRenderer(renderer);
		}

		public ISpectrogramResult Result
		{
			set { renderer.Result = value; }
		}

		public IMapSpectrogramLine LineMapping
		{
			set { renderer.LineMapping = value; }
		}

		internal class SpectrogramRecordSeparatorsRenderer : Renderer
		{
			public SpectrogramRecordSeparatorsRenderer()
			{
			}

			public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
			{
				// Nothing is drawn until both the result and the line mapping have been set.
				if (result == null || mapping == null)
				{
					return;
				}

				bool multipleLinesPerRecord = true;
				// All reads of the result happen inside one database transaction.
				using (ITransaction tr = RSASystem.System.ISDB.BeginTransaction())
				{
					multipleLinesPerRecord = result.NumberOfLinesPerRecord > 1;
					// The loop visits every line in the result's range, first to last inclusive,
					// and skips lines the result returns as null.
					for (long normalizedIdx = result.RangeOfLines.First; normalizedIdx <= result.RangeOfLines.Last; normalizedIdx++)
					{
						SpectrogramLine line = result.GetLine(normalizedIdx);
						if (line != null)
						{
							// record separator: draw a black line
							if (multipleLinesPerRecord && line.Valid && line.FirstInRecord)
							{
								int yPosClient = mapping.MapSpectrogramLineToDisplayLine(normalizedIdx);
								g.DrawLine(Pens.Black, r.Left, yPosClient, r.Left + r.Width, yPosClient);
							}

							if (line.RecordSetId == result.CurrentRecordSetId && !line.MultipleRecords)
							{
								int yPosClient = mapping.MapSpectrogramLineToDisplayLine(normalizedIdx);
								g.DrawLine(Pens.Blue, r.Left, yPosClient, r.Left + r.Width, yPosClient);
							}
						}
					}
				}

				// drawing gray bar
				if (!multipleLinesPerRecord)
				{
					// The gray fill uses the system dark control colour over the full rectangle.
					g.FillRectangle(SystemBrushes.ControlDark, r);
				}
			}

			public override RenderingPlaneType RenderingPlane
			{
				get { return RenderingPlaneType.Background; }
			}

			ISpectrogramResult result = null;
			public ISpectrogramResult Result
			{
				set
				{
					result = value;
					NotifyHelper.Add(result, "ValueChanged", result_ValueChanged, false);
					NotifyHelper.Add(result, "RangeOfLinesChanged", result_RangeOfLinesChanged, true);
					NotifyHelper.Initialize();
				}
			}

			void result_ValueChanged(object sender, EventArgs e)
			{
				RequestRedraw();
			}

			void result_RangeOfLinesChanged(object sender, EventArgs e)
			{
				RequestRedraw();
			}

			IMapSpectrogramLine mapping = null;

			public IMapSpectrogramLine LineMapping
			{
				set { mapping = value; }
			}
		}
	}
}
