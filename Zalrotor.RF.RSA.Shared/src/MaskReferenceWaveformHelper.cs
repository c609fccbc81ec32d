/*
 * Builds a mask, a list of X/Y points that runs a set distance above a measured trace.
 * AutoGenerateMask finds the named measurement in the active analysis, picks the matching enabled
 * trace that has a valid result, and passes its waveform to AutoMask. AutoMask.Generate runs four
 * steps in fixed order, and they share state through fields. BuildInitialMask draws the trace into
 * a bitmap with slope-thickened lines and reads back each column's top edge. SmoothMask flattens
 * columns in groups of three. SimplifyMask keeps only the corners. OutputMaskPoints maps columns
 * back to X and adds the Y offset. AvailableReferenceWaveforms lists the enabled traces of every
 * measurement that provides reference waveforms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Zalrotor.RF.RSA.Shared
{
	public class MaskReferenceWaveformHelper
	{
		/// <summary>
		/// mask is set to null first so the out parameter is assigned before any of the
		/// ArgumentExceptions below are thrown.
		/// </summary>
		public static void AutoGenerateMask(string measId, TraceSelection traceId, double xSpacing, double ySpacing, out MaskPoint[] mask)
		{
			mask = null;


			Identifier analysisID = RSASystem.System.Analyses.ActiveAnalysis;
			IMeasurement meas = RSASystem.System.Analyses.GetMeasurement(analysisID, measId);
			if (meas == null)
			{
				throw new ArgumentException("Invalid measurement, or measurement not running");
			}

			IProvideMaskReferenceWaveforms maskProvider = meas as IProvideMaskReferenceWaveforms;
			if (maskProvider == null || maskProvider.Waveforms == null)
			{
				throw new ArgumentException("Invalid measurement");
			}

			IWaveformResult result = null;
			// If several results share the trace id, the first one wins.
			foreach (IWaveformResult testResult in maskProvider.Waveforms)
			{
				if (testResult.Parameters.Trace == traceId)
				{
					result = testResult;
					break;
				}
			}

			if (result == null)
			{
				throw new ArgumentException("Invalid trace - trace not found");
			}

			if (result.Status != ResultStatus.ValidPartial && result.Status != ResultStatus.ValidComplete)
			{
				throw new ArgumentException("Invalid trace");
			}

			if (!result.Parameters.Enable.Value)
			{
				throw new ArgumentException("Trace not enabled");
			}

			IWaveform wfm = result.GetValue() as IWaveform;
			if (wfm.Count < 2)
			{
				throw new ArgumentException("Trace must have more than one point");
			}

			// The AutoMask constructor also rejects waveforms with unequal X spacing and min/max
			// waveforms.
			AutoMask autoMask = new AutoMask(wfm);
			autoMask.Generate(xSpacing, ySpacing, out mask);
			
		}

		/// <summary>
		/// Returns null when the active analysis is not an IAnalysisInternal. XRange and YRange
		/// hold the widths xMax − xMin and yMax − yMin.
		/// </summary>
		public static WaveformIdentifier[] AvailableReferenceWaveforms
		{
			get
			{
				Identifier analysisID = RSASystem.System.Analyses.ActiveAnalysis;
				IAnalysisInternal analysis = RSASystem.System.Analyses.GetAnalysisInstance(analysisID) as IAnalysisInternal;
				if (analysis == null)
				{
					return null;
				}

				List<WaveformIdentifier> waveforms = new List<WaveformIdentifier>();
				foreach (IMeasurementInternal meas in analysis.Measurements)
				{
					IProvideMaskReferenceWaveforms maskProvider = meas as IProvideMaskReferenceWaveforms;
					if (maskProvider != null && maskProvider.Waveforms != null)
					{
						foreach (IWaveformResult result in maskProvider.Waveforms)
						{
							if (result.Parameters.Enable.Value)
							{
								double xMin, xMax;
								result.GetXRange(out xMin, out xMax);

								float yMin, yMax;
								result.GetYRange(out yMin, out yMax);

								waveforms.Add(new WaveformIdentifier(meas.Type.MeasurementIdentifier, meas.Type.DisplayName, result.Parameters.Trace, result.Parameters.ShortDescription,
									meas.Primary, result.Parameters.Active.Value, result.XUnits, result.YUnits, xMax - xMin, yMax - yMin));

							}
						}
					}

				}

				return waveforms.ToArray();
			}
		}
	}

	public class WaveformIdentifier
	{
		public string MeasurementIdentifier;
		public string MeasurementDescription;
		public TraceSelection TraceId;
		public string TraceDescription;
		public bool ActiveWaveform;
		public bool SelectedMeasurement;
		public UnitsType XUnits;
		public UnitsType YUnits;
		public double XRange;
		public double YRange;
		public WaveformIdentifier(string measId, string measDescr, TraceSelection wfmId, string wfmDescr, bool selectedMeas, bool activeWfm, UnitsType xUnits, UnitsType yUnits, double xRange, double yRange)
		{
			MeasurementIdentifier = measId;
			MeasurementDescription = measDescr;
			TraceId = wfmId;
			TraceDescription = wfmDescr;
			ActiveWaveform = activeWfm;
			SelectedMeasurement = selectedMeas;
			XUnits = xUnits;
			YUnits = yUnits;
			XRange = xRange;
			YRange = yRange;
		}

		public override string ToString()
		{
			return MeasurementDescription + " " + TraceDescription;
		}
	}

	public class AutoMask
	{
		private IWaveform m_wfm;
		double m_xSpacing;
		double m_ySpacing;
		Bitmap m_bitmap = null;
		int m_normPoints;
		double[] m_normalized;
		List<MaskPoint> m_selectPoints = new List<MaskPoint>();
		bool m_isTopMask = true;

		/// <summary>
		/// Throws ArgumentException for a null, unequally spaced or min/max waveform, so every
		/// later step can assume one Y value per evenly spaced column.
		/// </summary>
		public AutoMask(IWaveform waveform)
		{
			if (waveform == null)
			{
				throw new ArgumentException("Null waveform");
			}

			if (!waveform.EquallySpacedX)
			{
				throw new ArgumentException("Non-equally spaced X values not supported");
			}

			if (waveform.MinMax)
			{
				throw new ArgumentException("MinMax waveforms not supported");			
			}

			m_wfm = waveform;
		}

		/// <summary>
		/// Each step reads the fields the previous one filled. xSpacing only widens the drawn
		/// lines, and ySpacing only shifts the output Y values.
		/// </summary>
		public void Generate(double xSpacing, double ySpacing, out MaskPoint[] mask)
		{
			m_xSpacing = xSpacing;
			m_ySpacing = ySpacing;

			BuildInitialMask();
			SmoothMask();
			SimplifyMask();
			mask = OutputMaskPoints();
		}

		private void BuildInitialMask()
		{
			int wfmPoints = m_wfm.Count;
			double[] ypts = GetWaveformPoints(m_wfm);

			// With two or fewer points m_normPoints stays 0, the later steps return early, and
			// Generate yields an empty mask, even for the two-point traces AutoGenerateMask
			// accepts.
			if (wfmPoints <= 2)
			{
				return;
			}

			// code for normalizing

			Bitmap bmap = null;
			if (m_bitmap == null)
			{
				// The bitmap is square, at most 801 pixels a side: 2000 points give 801×801, and
				// 300 points give 300×300.
				int size = Math.Min(801, wfmPoints);
				bmap = new Bitmap(size, size);
			}
			else
			{
				bmap = m_bitmap;
			}

			Graphics g = Graphics.FromImage(bmap);
			g.Clear(Color.White);

			float yMin, yMax;
			m_wfm.GetYRange(out yMin, out yMax);

			//expand bitmap to make things interesting
			yMin -= (yMax - yMin)/10;
			// yMin has already been lowered, so the upper margin uses the widened range. For a
			// range of 0 to 100, yMin becomes −10 and yMax becomes 100 + 110/10 = 111.
			yMax += (yMax - yMin)/10;

			double xMin, xMax;
			m_wfm.GetXRange(out xMin, out xMax);

			double bmX1 = 0;
			double bmX2 = bmap.Width - 1;
			double bmY1 = 0;
			double bmY2 = bmap.Height - 1;

			// Columns per sample: 2000 points over an 801-wide bitmap give 800/1999 ≈ 0.4002. With
			// 801 points or fewer, it is exactly 1.
			double xRatio = (bmX2 - bmX1) / (wfmPoints - 1);

			double yRatio;
			// For a flat trace, one pixel stands for one Y unit, and yMin drops by half the bitmap
			// height (400 for 801 rows), which centres the line.
			if (yMax == yMin)
			{
				yRatio = 1;
				yMin = (float)(yMin - (bmY2 - bmY1) / (2*yRatio));
			}
			else
			{
				yRatio = (bmY2 - bmY1) / (yMax - yMin);
			}

			// Twice xSpacing, in pixels. For example, xSpacing 1 MHz over a 100 MHz span on 800
			// columns gives 2·1e6·800/100e6 = 16 pixels. Math.Asin(1) is π/2, the largest possible
			// arctangent.
			double lineWidthBase = (2 * m_xSpacing) * (bmX2 - bmX1) / (xMax - xMin);
			double atanAngle = Math.Asin(1);

			// 2000 × 0.4002 truncates to 800 columns. When xRatio is 1, there is one column per
			// point.
			m_normPoints = (int)(wfmPoints * xRatio);
			m_normalized = new double[m_normPoints];

			// first do connected lines
			int i;
			int lasti=0; 
			double lastypixel = 0;
			for (i = 0; i < m_normPoints; i++)
			{
				// Column i covers samples from start up to, but not including, stop. With xRatio
				// 0.4002, column 0 takes samples 0 and 1.
				int start = (int)(i / xRatio);
				int stop = (int)((i + 1) / xRatio);
				if (i == m_normPoints - 1 && stop < wfmPoints - 1)
				{
					stop = wfmPoints;	// need to pick up missed data
				}
				// maxElement skips NaN samples and returns double.MinValue when all of them are
				// NaN. The next line turns that value into yMin.
				double yval = m_isTopMask ? maxElement(ypts, start, stop) : minElement(ypts, start, stop);

				// handle NAN
				yval = Math.Abs(yval) == double.MaxValue ? yMin : yval;
				if (i == m_normPoints - 1 && stop < wfmPoints - 1)
				{
					yval = Math.Max(yval, maxElement(ypts, stop, wfmPoints));
				}
				// Rows grow downward, so yMin lands on the bottom row bmY2 and higher values land
				// on smaller rows.
				double ypixel = bmY2 - (yval - yMin) * yRatio;	// note y grows down
				m_normalized[i] = ypixel;

				if (i > 0)
				{
					// calculate the angle to choose a pen width
					double slope = (ypixel - lastypixel) / (i - lasti);
					double atanSlope = Math.Atan(slope);
					// The pen width grows with steepness: |atan(slope)|/(π/2) is 0 for a flat
					// segment and nears 1 for a vertical one. A slope of 1 pixel per column gives
					// 0.5, or 8 pixels with a 16-pixel base, and the width never drops below 1.
					double scale = Math.Abs(atanSlope) / atanAngle;
					float lineWidth = (float)(scale * lineWidthBase);
					lineWidth = Math.Max(1, lineWidth);
					Pen p = new Pen(Color.Black, lineWidth);
					p.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
					p.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
					p.StartCap = System.Drawing.Drawing2D.LineCap.Flat;

					g.DrawLine(p, new Point(lasti, (int)lastypixel), new Point(i, (int)ypixel));
					p.Dispose();
				}
				lasti = i;
				lastypixel = ypixel;
			}

			// normalize to curve fit onto form of exactly line width 1 line at 0 offset
			for (i = 0; i < m_normPoints; i++)
			{
				bool done = false;
				// Scans each column down from row 0 to the first non-white pixel. That is the top
				// edge of the thick stroke, which sits above the trace on steep parts.
				int y = (int)(m_isTopMask ? 0 : bmY2-1);
				int whitePixel = Color.White.ToArgb();

				while (!done && 0 <= y && y < bmY2)
				{
					if (bmap.GetPixel(i, y).ToArgb() != whitePixel)
					{
						done = true;
					}
					else
					{
						y += m_isTopMask ? 1 : -1;
					}
				}

				// Turns the row back into Y units, which replaces the pixel values stored earlier.
				// A column with no drawn pixel ends at row bmY2 and maps to yMin.
				double norm = yMin + ((bmY2 - y) / yRatio);

				m_normalized[i] = norm;
			}

			g.Dispose();
			if (m_bitmap == null)
			{
				bmap.Dispose();
			}
		}

		private void SmoothMask()
		{
			if (m_normPoints <= 2)
			{
				return;
			}

			// Groups of three columns each take their maximum, giving a stepped, upper-envelope
			// shape. With 800 columns, 266 groups cover columns 0–797, and columns 798 and 799
			// keep their values.
			int iters = (int)(m_normPoints / 3.0);
			for (int i = 0; i < iters; i++)
			{
				int ip = i * 3;
				int ipp = (i + 1) * 3;
				double m = m_isTopMask ? maxElement(m_normalized, ip, ipp) : minElement(m_normalized, ip, ipp);
				fill(m_normalized, ip, ipp, m);
			}
		}

		private void SimplifyMask()
		{
			if (m_normPoints <= 2)
			{
				return;
			}

			// diffs[i] is the absolute change in slope at column i−1, that is, the size of the
			// bend there.
			double[] diffs = new double[m_normPoints];
			// start with point 1, not 0
			diffs[0] = diffs[1] = 0;
			for (int i = 2; i < m_normPoints; i++)
			{
				double slopePrev = m_normalized[i - 1] - m_normalized[i - 2];
				double slopeNext = m_normalized[i] - m_normalized[i - 1];
				diffs[i] = Math.Abs(slopeNext - slopePrev);
			}

			double max = maxElement(diffs, 0, m_normPoints);

			// A bend is kept when it exceeds 5% of the largest one. On a straight trace the
			// maximum is 0, so only the two end columns survive.
			double threshold = max * .05;

			m_selectPoints.Clear();
			m_selectPoints.Add(new MaskPoint(0, m_normalized[0]));
			// Columns 1 through n−3 can be added here, so none of them duplicates the first or
			// last point.
			for (int i = 2; i < m_normPoints - 1; i++)
			{
				if (diffs[i] > threshold)
				{
					m_selectPoints.Add(new MaskPoint(i - 1, m_normalized[i - 1]));
				}
			}
			m_selectPoints.Add(new MaskPoint(m_normPoints - 1, m_normalized[m_normPoints - 1]));
		}

		private MaskPoint[] OutputMaskPoints()
		{
			List<MaskPoint> mask = new List<MaskPoint>();
			if (m_wfm == null)
			{
				return mask.ToArray();
			}

			double xMin, xMax;
			m_wfm.GetXRange(out xMin, out xMax);

			// Spreads the columns over the X range, from xMin to xMax.
			double xIncrement = (xMax - xMin)/ (m_normPoints - 1);
			double x0 = xMin;
			foreach (MaskPoint mp in m_selectPoints)
			{
				double x = mp.x;
				double y = mp.y;

				// the y voltage needs to be transposed to the top or bottom
				// depending on the mask type
				y += m_ySpacing;

				mask.Add(new MaskPoint(x0 + xIncrement * x, y));
			}

			return mask.ToArray();
		}

		private double[] GetWaveformPoints(IWaveform wfm)
		{
			// Invalid samples become NaN, which maxElement and minElement skip.
			double[] ypts = new double[wfm.Count];
			for (int i = 0; i < wfm.Count; i++)
			{
				WaveformPoint pt = wfm[i];
				if (!pt.IsValid)
				{
					ypts[i] = double.NaN;
				}
				else
				{
					// Currently only non-min/max waveforms supported
					ypts[i] = pt.yMaximum;
				}
			}
			return ypts;
		}

		/// <summary>
		/// Scans the range from i1 up to, but not including, i2, cut off at the end of the array
		/// and skipping NaN. It returns double.MinValue for a null array, a reversed range, an
		/// empty range or an all-NaN range; minElement mirrors this with double.MaxValue.
		/// </summary>
		private double maxElement(double[] a, int i1, int i2)
		{
			if (a == null || i1 > i2)
			{
				return double.MinValue;
			}

			double max = double.MinValue;

			for (int i = i1; i < i2; i++)
			{
				if (i >= a.Length)
				{
					break;
				}
				double d = a[i];
				if (!double.IsNaN(d))
				{
					max = Math.Max(max, a[i]);
				}
			}

			return max;
		}

		private double minElement(double[] a, int i1, int i2)
		{
			if (a == null || i1 > i2)
			{
				return double.MaxValue;
			}

			double min = double.MaxValue;

			for (int i = i1; i < i2; i++)
			{
				if (i >= a.Length)
				{
					break;
				}

				double d = a[i];
				if (!double.IsNaN(d))
				{
					min = Math.Min(min, a[i]);
				}
			}

			return min;
		}

		/// <summary>
		/// Writes v over the range from i1 up to i2 and stops early at the end of the array, so the
		/// last group in SmoothMask can't overrun.
		/// </summary>
		private void fill(double[] a, int i1, int i2, double v)
		{
			for (int i = i1; i < i2; i++)
			{
				if (i >= a.Length)
				{
					return;
				}
				a[i] = v;
			}
		}
	}


	/// <summary>
	/// Inside AutoMask, x first holds a column index. OutputMaskPoints turns it into a waveform X
	/// value.
	/// </summary>
	public struct MaskPoint
	{
		public double x;
		public double y;

		public MaskPoint(double x, double y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
