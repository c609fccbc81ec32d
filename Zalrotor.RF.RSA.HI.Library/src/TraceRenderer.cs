using System;
using System.Collections.Generic ;
using System.Drawing;
using System.Drawing.Drawing2D;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Renders one trace with grouping to limit bins to the number of horizontal pixels.
	/// </summary>
	public class TraceRenderer : Renderer
	{
		// Statics
		/// <summary>
		/// Bin contains min/max for the trace rendering.
		/// </summary>
		private class Bin
		{
			// Data
			double minimum, maximum;
			bool isValid;
            bool lastOfContiguous;

			// Methods
			public Bin()
			{
				Clear();
			}
			/// <summary>
			/// Minimum starts at double.MaxValue and maximum at double.MinValue, so the first Add
			/// sets both. IsValid tells an empty bin from one with data.
			/// </summary>
			public void Clear()
			{
				isValid = false;
				lastOfContiguous = false;
				minimum = double.MaxValue;
				maximum = double.MinValue;
			}
			public void Add(double y)
			{
				isValid = true;
				if (maximum < y)
					maximum = y;
				if (minimum > y)
					minimum = y;
			}

			// Properties
			public double MinValue { get { return minimum; } }
			public double MaxValue { get { return maximum; } }
			public bool IsValid { get  { return isValid; } }

            /// <summary>
            /// Marks a bin holding a point that ends a contiguous run. No connecting line is drawn
            /// from this bin to the next one.
            /// </summary>
            public bool LastOfContiguous
            {
                get { return lastOfContiguous; }
                set { lastOfContiguous = value; }
            }
		}

		// Data
		private ITraceParameters traceParameters;
		private bool traceEnabled, traceValid;
		private IWaveformResult traceResult;
		private string traceDescription = string.Empty;
		private int traceCount;
		private ResultStatus traceStatus;
		private Font legendFont = new Font("Arial", 8);
		/// <summary>
		/// One bin per pixel column. The array is reused while the plot width stays the same.
		/// </summary>
		private Bin[] bins;
		private Point legendLocation = new Point (0,0);
        private List<Point> points = new List<Point>();
        private List<Point> minimumPoints = new List<Point>();
		private Pen pen;
		private Brush brush, brushMinMax, brushLegendBackground;
		protected IWaveform waveform;

		// Methods
		/// <summary>
		/// Draws a waveform trace
		/// </summary>
		public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			if (CanDraw)
			{
				// The waveform is taken once per draw and kept in a field. The drawing helpers and
				// GetTraceDrawingLimits read this same snapshot.
				waveform = traceResult.GetValue();
				// The cached count can lag a result that has just been emptied on a worker thread.
				if (waveform.Count == 0)
					return;
				int start, stop;
				GetTraceDrawingLimits(ct, out start, out stop);

				int leftx = ct.MapWorldXToClientX(waveform[start].x);
				int rightx = ct.MapWorldXToClientX(waveform[stop].x);
				// If the first visible sample maps right of the last one, nothing is drawn.
				if (leftx > rightx)
					return;
				// Integer division gives samples per pixel column. For example, indices 0..10000
				// across pixels 0..500 give 10000 / 501 = 19, which is above 10, so the trace is
				// drawn compressed.
				int pointsPerPixel = (stop - start) / (rightx - leftx + 1);
				if (pointsPerPixel > 10)
					DrawCompressed(g, ct, r, waveform.MinMax);
				else
					DrawConnectedPoints(g, ct, r, waveform.MinMax);
			}
		}
		/// <summary>
		/// Get's the rendering plane
		/// </summary>
		public override RenderingPlaneType RenderingPlane { get { return RenderingPlaneType.Data; } }
		/// <summary>
		/// Clones to a new TraceRenderer and sets the TraceParameters and TraceResult
		/// </summary>
		public override object Clone()
		{
			// The clone shares the same parameter and result objects. Its enabled, valid, count
			// and status flags come from the notifications registered by these setters.
			TraceRenderer tr = new TraceRenderer();
			tr.TraceParameters = this.traceParameters;
			tr.TraceResult = this.traceResult;
			return tr;
		}
		/// <summary>
		/// Updates the colors based on the trace selection.
		/// </summary>
		protected override void UpdateColors()
		{
			base.UpdateColors();
			// The color depends on TraceParameters.Trace, so the TraceParameters setter calls
			// UpdateColors again.
			Color c = GetTraceColor();
			pen = new Pen(c);
			brush = new SolidBrush(c);
			brushMinMax = new SolidBrush(Color.FromArgb(100, c));
			brushLegendBackground = new SolidBrush(Color.FromArgb(160, CurrentPalette.Background));
		}
		/// <summary>
		/// Disposes of the pens and brushes.
		/// </summary>
		protected override void CleanupGraphicsResources()
		{
			this.DisposeObject(ref pen);
			this.DisposeObject(ref brush);
			this.DisposeObject(ref brushMinMax);
			this.DisposeObject(ref brushLegendBackground);
		}
		/// <summary>
		/// Sets the trace parameters
		/// </summary>
		public virtual ITraceParameters TraceParameters
		{
			set
			{
				traceParameters = value;
				// The value is dereferenced right away, so a null TraceParameters throws here.
				NotifyHelper.Add(traceParameters.Enable, "ValueChanged", Enable_ValueChanged, true);
				NotifyHelper.Add(traceParameters.Valid, "ValueChanged", Valid_ValueChanged, true);
				NotifyHelper.Add(traceParameters.SettingsDescription, "ValueChanged", SettingsDescription_ValueChanged, true);
				NotifyHelper.Initialize();
				UpdateColors();
			}
			get { return traceParameters; }
		}
		void Enable_ValueChanged(object sender, EventArgs e)
		{
			IBooleanParameter p = sender as IBooleanParameter;
			if (p != null)
			{
				traceEnabled = p.Value;
				RequestRedraw();
			}
		}
		void Valid_ValueChanged(object sender, EventArgs e)
		{
			IBooleanParameter p = sender as IBooleanParameter;
			if (p != null)
			{
				traceValid = p.Value;
				RequestRedraw();
			}
		}
		/// <summary>
		/// Updates the TraceDescription based on the new settings description.
		/// </summary>
		private void SettingsDescription_ValueChanged(object sender, EventArgs e)
		{
			IStringParameter p = sender as IStringParameter;
			if ((p != null) && (traceParameters != null))
			{
				traceDescription = traceParameters.ReallyShortDescription+ ": " + p.Value;
				RequestRedraw();
			}
		}
		/// <summary>
		/// Sets the trace to render
		/// </summary>
		public virtual IWaveformResult TraceResult
		{
			set
			{
				traceResult = value;
				// Count and status changes only cache values for CanDraw. They take effect on the
				// next redraw.
				NotifyHelper.Add(traceResult, "ValueChanged2", OnTraceValueChanged2, false);
				NotifyHelper.Add(traceResult, "CountChanged", traceResult_CountChanged, true);
				NotifyHelper.Add (traceResult, "StatusChanged", traceResult_StatusChanged, true);
				NotifyHelper.Initialize();
			}
			get { return traceResult; }
		}
		void traceResult_StatusChanged(object sender, EventArgs e)
		{
			traceStatus = traceResult.Status;
		}
		void traceResult_CountChanged(object sender, EventArgs e)
		{
			traceCount = traceResult.Count;
		}
		/// <summary>
		/// Triggered when the values change.
		/// </summary>
		void OnTraceValueChanged2(object sender, EventArgs e)
		{
			RequestRedraw();
		}
		/// <summary>Sets position of the legend.</summary>
		internal Point LegendLocation { set { legendLocation = value; } }

		/// <summary>
		/// Draw the legend.
		/// </summary>
		internal void DrawLegend(Graphics g, Rectangle r)
		{
			if (CanDraw)
			{
				// The caller's smoothing mode is restored after the legend is drawn.
				SmoothingMode smoothMode = g.SmoothingMode;
				g.SmoothingMode = SmoothingMode.AntiAlias;
				string s = traceDescription;
				SizeF sz = g.MeasureString(s, legendFont);
				RectangleF box = new RectangleF(r.Left + legendLocation.X, r.Top + legendLocation.Y, sz.Width, sz.Height);
				// Rounding up makes the background cover the whole measured text box, fractional
				// parts included.
				Rectangle intbox = Rectangle.Ceiling(box);
				g.FillRectangle(brushLegendBackground, intbox);
				g.DrawString(s, legendFont, brush, intbox.X, intbox.Y);
				g.SmoothingMode = smoothMode;
 			}
		}

		/// <summary>
		/// Draw the trace with minimum/maximum per horizontal pixel, 
		/// plus the connecting lines for parts that are contiguous.
		/// </summary>
		protected void DrawConnectedPoints(Graphics g, CoordinateTransform ct, Rectangle r, bool minmax)
		{
			int start, stop;
			GetTraceDrawingLimits(ct, out start, out stop);

			int n = waveform.Count;
			// If the sample closest to XMin is the last one, the data lies left of the view and
			// only the left arrow is drawn. The same holds on the right for index 0. Both flags
			// are taken before start and stop are widened by one sample, which lets lines reach
			// just past the edges.
			bool isLeftend = (start == n-1);
			if (start > 0)
				--start;
			bool isRightend = (stop == 0);
			if (stop < n-1)
				++stop;

			if (isLeftend)
			{
				DrawLeftGlyph(g, r);
				return;
			}
			if (isRightend)
			{
				DrawRightGlyph(g, r);
				return;
			}
			// The index advances inside the body. A point flagged LastOfContiguous never starts a
			// segment. When it follows a point, it ends that segment without being added to it.
			for (int i = start; i <= stop; )
			{
				WaveformPoint p = waveform[i++];
				if (!ValidPoint(p, ct) || p.LastOfContiguous)
					continue;

				points.Clear();
				minimumPoints.Clear();

				while (true)
				{
					double px, py;
					GetPoint(p, out px, out py);
					Point pt = ct.MapWorldToClientCoordinates(px, py);
					points.Add(pt);
					if (minmax)
					{
						int miny = ct.MapWorldYToClientY(p.yMinimum);
						minimumPoints.Add(new Point(pt.X, miny));
					}
					if (i > stop)
						break;
					try
					{
						p = waveform[i++];	// could index beyond end of range
					}
					catch
					{
						break;	// if this happens, just return points as far as we went
					}

					if (!ValidPoint(p, ct) || p.LastOfContiguous)
						break;
				}
				// Minimum points go in front in reverse order and maximum points follow, so the
				// list forms a closed band. For example, with samples 1 and 2 the order is
				// (x2,min2), (x1,min1), (x1,max1), (x2,max2).
				minimumPoints.Reverse();
				points.InsertRange(0, minimumPoints);
				try
				{
					// A segment with a single point draws nothing.
					if (points.Count > 1)
					{
						Point[] temparray = points.ToArray();
						if (minmax)
						{
							g.FillPolygon(brushMinMax, temparray);
							g.DrawPolygon(pen, temparray);
						}
						else
						{
							DrawSegment(g, r, temparray);
						}
					}
				}
                catch (Exception) 
                {
                    // a failure here must not stop the remaining segments
                    // and subsequent sweeps from being drawn
                }
			}
		}

		/// <summary>
		/// Gets a point from the trace, provides derived option to plot min/max for example.
		/// </summary>
		protected virtual void GetPoint(WaveformPoint wfm, out double x, out double y)
		{
			// By default the maximum is plotted. Derived classes may plot something else.
			x = wfm.x;
			y = wfm.yMaximum;
		}

		/// <summary>
		/// Determines the drawing limits for a trace.
		/// </summary>
		protected virtual void GetTraceDrawingLimits(CoordinateTransform ct, out int start, out int stop)
		{
			// Start and stop are the sample indices closest to the visible x range, not guaranteed
			// to be inside it.
			start = waveform.GetIndexOfClosestPoint(ct.XMin);
			stop = waveform.GetIndexOfClosestPoint(ct.XMax);
		}

		protected virtual void DrawSegment(Graphics g, Rectangle r, Point[] points)
		{
			g.DrawLines(pen, points);
		}
		/// <summary>
		/// Draw the trace with minimum/maximum per horizontal pixel, plus the connecting lines.
		/// </summary>
		private void DrawCompressed(Graphics g, CoordinateTransform ct, Rectangle r, bool minmax)
		{
			int start, stop;
			GetTraceDrawingLimits(ct, out start, out stop);

			int n = waveform.Count;
			bool isLeftend = (start == n-1);
			if (start > 0)
				--start;
			bool isRightend = (stop == 0);
			if (stop < n-1)
				++stop;

			if (isLeftend)
			{
				DrawLeftGlyph(g, r);
				return;
			}
			if (isRightend)
			{
				DrawRightGlyph(g, r);
				return;
			}

			// The width is one more than r.Width, so both edge columns get a bin.
			int width = r.Width + 1;
			if (bins == null || width != bins.Length)
			{
				bins = new Bin[width];
				for (int i = 0; i < width; ++i)
					bins[i] = new Bin();
			}
			else
			{
				for (int i = 0; i < width; ++i)
					bins[i].Clear();
			}
			for (int i = start; i <= stop; ++i)
			{
				WaveformPoint p = waveform[i];
				if (!ValidPoint(p, ct))
					continue;
				// The column index is relative to r.Left. Samples mapping outside 0..width-1 are
				// dropped.
				int idx = ct.MapWorldXToClientX(p.x) - r.Left;
				if (idx >= 0 && idx < width)
				{
					bins[idx].Add(p.yMaximum);
					if(minmax)
					{
						bins[idx].Add(p.yMinimum);
					}
                    if (p.LastOfContiguous)
                        bins[idx].LastOfContiguous = true;
				}
			}
			Bin prev = null;
			int prevx = -1;
			for (int xc = 0; xc < width; ++xc)
			{
				Bin curr = bins[xc];
				if (!curr.IsValid)
					continue;
				// Client y is inverted, so the bin maximum gives the upper pixel (miny). When both
				// map to the same pixel, a single 1x1 dot is drawn instead of a line.
				int miny = ct.MapWorldYToClientY(curr.MaxValue);
				int maxy = ct.MapWorldYToClientY(curr.MinValue);
				if (maxy > miny)
					g.DrawLine(pen, r.Left + xc, maxy, r.Left + xc, miny);
				else
					g.FillRectangle(brush, r.Left + xc, miny, 1, 1);
				// A joining line is drawn only when two columns do not overlap vertically. It runs
				// from the near end of the previous column to the near end of the current one.
				// Empty columns are skipped, so the line bridges the gap.
				if (prev != null && !(prev.LastOfContiguous))
				{
					if (prev.MaxValue < curr.MinValue)
					{
						int previousy = ct.MapWorldYToClientY(prev.MaxValue);
						g.DrawLine(pen, prevx, previousy, r.Left + xc, maxy);
					}
					else if (prev.MinValue > curr.MaxValue)
					{
						int previousy = ct.MapWorldYToClientY(prev.MinValue);
						g.DrawLine(pen, prevx, previousy, r.Left + xc, miny);
					}
				}
				prev = curr;
				prevx = r.Left + xc;

			}
		}
		/// <summary>
		/// A 6-pixel triangle pointing left at the middle of the left edge. It shows that the data
		/// lies off-screen on that side.
		/// </summary>
		private void DrawLeftGlyph(Graphics g, Rectangle r)
		{
			Point center = new Point(r.Left, (r.Top + r.Bottom) / 2);
			Point[] vlist = { 
								new Point(center.X, center.Y),
								new Point(center.X + 6, center.Y - 6),
								new Point(center.X + 6, center.Y + 6)
							};
			DrawShape(g, vlist);
		}
		private void DrawRightGlyph(Graphics g, Rectangle r)
		{
			Point center = new Point(r.Right, (r.Top + r.Bottom) / 2);
			Point[] vlist = { 
								new Point(center.X, center.Y),
								new Point(center.X - 6, center.Y + 6),
								new Point(center.X - 6, center.Y - 6)
							};
			DrawShape(g, vlist);		
		}
		private void DrawShape(Graphics g, Point[] vertices)
		{
			g.DrawPolygon(pen, vertices);
		}

		/// <summary>
		/// The flags are cached from notifications. A disabled, invalid, empty or not-yet-computed
		/// result draws neither trace nor legend.
		/// </summary>
		private bool CanDraw { get { return traceEnabled && traceValid && (traceCount > 0) && (traceStatus != ResultStatus.Invalid); } }

		/// <summary>
		/// Looks for invalid points, and for points at or below zero on a logarithmic x axis.
		/// </summary>
		private bool ValidPoint(WaveformPoint p, CoordinateTransform ct)
		{
			if (!p.IsValid)
				return false;
			// A logarithmic x axis cannot place x at or below zero.
			if (p.x <= 0 && ct.LogX)
				return false;
			return true;
		}

		protected Color GetTraceColor()
		{
			Color c = Color.White;
			// A null TraceParameters or an unlisted selection leaves the trace white.
			switch ( TraceParameters?.Trace ?? default ) {
				case TraceSelection.Trace1:
					c = CurrentPalette.Trace1;
					break;
				case TraceSelection.Trace2:
					c = CurrentPalette.Trace2;
					break;
				case TraceSelection.Trace3:
					c = CurrentPalette.Trace3;
					break;
				case TraceSelection.Trace4:
					c = CurrentPalette.Trace4;
					break;
				case TraceSelection.Trace5:
					c = CurrentPalette.Trace5;
					break;
			}
			return c;
		}
	}
}
