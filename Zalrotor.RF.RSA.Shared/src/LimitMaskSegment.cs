/*
 * Represents one limit mask segment as a waveform sorted by x, answering y at any x by linear
 * interpolation between neighbouring points. Points come from an ISegment or a Triplet list, which
 * is sorted by x and rejected on duplicate x, or are copied from another segment. A copy can also
 * take new internal units, unit converters and x/y offsets. GetValue converts x into the
 * waveform's units, interpolates, and converts the result into the requested y units. ValidX
 * checks x against the waveform's range. Each waveform here is built with MinMax false, and only
 * yMaximum is used.
 */
using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
    [Serializable]
    public class LimitMaskSegment
    {
        /// <summary>
        /// Its binary search needs Xs in ascending order. Initialize sorts the points, copies keep
        /// the source's order, and an x offset shifts every point equally.
        /// </summary>
        [Serializable]
        private class SortedExplicitXWaveform : ExplicitXWaveform
        {
            public SortedExplicitXWaveform()
            {
            }

            public SortedExplicitXWaveform(int capacity, bool minmax)
                : base(capacity, minmax)
            { }

            /// <summary>
            /// Returns null for an empty waveform or for an x outside the stored range.
            /// </summary>
            public double? GetInterpolatedValue(double x)
            {
                if (Count == 0)
                    return null;

                // x is converted to internal units, because Xs holds internal values.
                double i = GetInterpolatedIndex(ConvertInX(x));
                if (i < 0)
                    return null;

                // The integer part picks the left point and the fraction weights the step to the
                // right. Example: i=2.25 with y 10 at index 2 and y 14 at index 3 gives 10 +
                // 4×0.25 = 11.
                int i1 = (int)i;
                double d = (i - i1);
                WaveformPoint p1 = this[i1], p2;
                // An exact hit on the last point has no right neighbour, so it is paired with
                // itself and d is 0.
                if (i1 < Count - 1)
                    p2 = this[i1 + 1];
                else
                    p2 = p1;

                double y1 = p1.yMaximum;
                double y2 = p2.yMaximum;

                return y1 + ((y2 - y1) * d);
            }

            /// <summary>
            /// Offsets are added to the stored internal values after copying, so offsetX and
            /// offsetY are in internal units. The loop is skipped when both offsets are zero.
            /// </summary>
            public void CopyFromInternal(IWaveform source, double offsetX, float offsetY)
            {
                CopyFromInternal(source);
                if (offsetX != 0 || offsetY != 0)
                {
                    for (int i = 0; i < Count; ++i)
                    {
                        if (offsetX != 0)
                            setX(i, Xs[i] + offsetX);
                        if (offsetY != 0)
                            setYMax(i, YMaximums[i] + offsetY);
                    }
                }
            }

            private double GetInterpolatedIndex(double x)
            {
                // A negative result is the bitwise complement of the insertion point. Insertion at
                // 0 means below the first x, and insertion at Count means above the last, so both
                // return -1.
                int index = Array.BinarySearch(Xs, x);
                if (index < 0)
                {
                    index = ~index;
                    if (index == 0 || index == Count)
                        return -1;
                }

                // An exact match at k>0 also uses the formula below and yields k. Example: Xs 10,
                // 20, 40 and x=30 give insertion point 2, so 1 + (30−20)/(40−20) = 1.5.
                if (index == 0)
                    return 0;

                return index - 1 + (x - Xs[index - 1]) / (Xs[index] - Xs[index - 1]);
            }
        }

        private SortedExplicitXWaveform m_waveform;
        private WhichLimit m_type;

        /// <summary>
        /// Gives an empty waveform whose m_type keeps the enum's default value.
        /// </summary>
        public LimitMaskSegment()
        {
            m_waveform = new SortedExplicitXWaveform();
        }

        public LimitMaskSegment(UnitsType xUnits, UnitsType yUnits, ISegment segment)
        {
            Initialize(xUnits, yUnits, segment);
        }

        /// <summary>
        /// Makes a copy of this segment.
        /// </summary>
        public LimitMaskSegment(LimitMaskSegment segment)
        {
            m_type = segment.m_type;
            // Capacity equals the source count, so the copied points fit without growing the
            // arrays.
            m_waveform = new SortedExplicitXWaveform(segment.m_waveform.Count, false);
            m_waveform.CopyFrom(segment.m_waveform);
        }

        /// <summary>
        /// Copies the source segment and offsets it
        /// </summary>
        public LimitMaskSegment(LimitMaskSegment segment, IUnitsConverter xUnitsConverter, IUnitsConverter yUnitsConverter,
                                double offsetX, float offsetY)
        {
            // Keeps the source's internal units; only the converters are new. The offsets are then
            // applied by CopyFromInternal.
            Initialize(segment.SegmentType, segment.m_waveform.Count,
                segment.m_waveform.XUnitsInternal, segment.m_waveform.YUnitsInternal,
                xUnitsConverter, yUnitsConverter);
            m_waveform.CopyFromInternal(segment.m_waveform, offsetX, offsetY);
            // Display units are set after the copy, so the copied values are not reinterpreted
            // under the source's display units.
            XUnits = segment.XUnits;
            YUnits = segment.YUnits;
        }

        public LimitMaskSegment(LimitMaskSegment segment, IUnitsConverter xUnitsConverter, IUnitsConverter yUnitsConverter)
        {
            Initialize(segment.SegmentType, segment.m_waveform.Count,
                segment.m_waveform.XUnitsInternal, segment.m_waveform.YUnitsInternal,
                xUnitsConverter, yUnitsConverter);
            m_waveform.CopyFromInternal(segment.m_waveform);
            XUnits = segment.XUnits;
            YUnits = segment.YUnits;
        }

        /// <summary>
        /// Creates a copy of the source segment, while converting from units to a new set of internal units
        /// </summary>
        public LimitMaskSegment(LimitMaskSegment segment, UnitsType internalXUnits, UnitsType internalYUnits,
            IUnitsConverter xUnitsConverter, IUnitsConverter yUnitsConverter)
        {
            Initialize(segment.SegmentType, segment.m_waveform.Count, internalXUnits, internalYUnits,
                xUnitsConverter, yUnitsConverter);
            m_waveform.CopyFromInternal(segment.m_waveform);
            XUnits = segment.XUnits;
            YUnits = segment.YUnits;
        }

        /// <summary>
        /// Creates an empty segment of the given type; points can be added later through the
        /// waveform.
        /// </summary>
        public LimitMaskSegment(WhichLimit limitType, UnitsType internalXUnits, UnitsType internalYUnits,
            IUnitsConverter xUnitsConverter, IUnitsConverter yUnitsConverter)
        {
            Initialize(limitType, 0, internalXUnits, internalYUnits, xUnitsConverter, yUnitsConverter);
        }

        public LimitMaskSegment(UnitsType xUnits, UnitsType yUnits, WhichLimit limitType, params Triplet[] points)
        {
            // Segment copies the Triplet array, so the in-place sort in Initialize reorders that
            // copy and not the caller's array.
            Segment s = new Segment(0, limitType, points);
            Initialize(xUnits, yUnits, s);
        }

        public WhichLimit SegmentType
        {
            get { return m_type; }
        }

        public IWaveform Points
        {
            get { return m_waveform; }
        }

        public UnitsType XUnits
        {
            get { return m_waveform.XUnits; }
            set
            {
                m_waveform.SetXUnits(value);
            }
        }
        public UnitsType YUnits
        {
            get { return m_waveform.YUnits; }
            set
            {
                m_waveform.SetYUnits(value);
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when x falls outside the points or the segment is
        /// empty. The interpolated double is narrowed to float before y conversion.
        /// </summary>
        public float GetValue(double x, UnitsType xUnits, UnitsType yUnits)
        {
            x = m_waveform.ConvertX(x, xUnits, m_waveform.XUnits);

            double? dy = m_waveform.GetInterpolatedValue(x);
            if (dy == null)
                throw new ArgumentOutOfRangeException("X is out of range");
            return m_waveform.ConvertY((float)dy, m_waveform.YUnits, yUnits);
        }

        /// <summary>
        /// Bounds are inclusive and compared in the caller's x units. An empty segment reports the
        /// conversion of 0.0 as both bounds, so only that x passes.
        /// </summary>
        public bool ValidX(double x, UnitsType xUnits)
        {
            double min, max;

            m_waveform.GetXRange(out min, out max);
            min = m_waveform.ConvertX(min, m_waveform.XUnits, xUnits);
            max = m_waveform.ConvertX(max, m_waveform.XUnits, xUnits);

            return x >= min && x <= max;
        }

        public void Restore(XmlReader reader)
        {
            m_waveform.Restore(reader);
        }

        public void GetXRange(out double min, out double max)
        {
            m_waveform.GetXRange(out min, out max);
        }

        /// <summary>
        /// Minimal ISegment that lets the Triplet constructor reuse the ISegment path of
        /// Initialize.
        /// </summary>
        private class Segment : ISegment
        {
            private int n;
            private WhichLimit limit;
            private Triplet[] pts;

            public Segment(int number, WhichLimit limit, Triplet[] pts)
            {
                n = number;
                this.limit = limit;
                this.pts = new Triplet[pts.Length];
                Array.Copy(pts, this.pts, pts.Length);
            }

            #region ISegment Members

            public int Number
            {
                get { return n; }
            }

            public WhichLimit LimitType
            {
                get { return limit; }
            }

            public Triplet[] Points
            {
                get { return pts; }
            }

            #endregion
        }

        /// <summary>
        /// segment.Points is sorted in place, so an ISegment passed to the public constructor has
        /// its own array reordered. After sorting, equal x values are adjacent: Val1 values 5, 1, 5
        /// become 1, 5, 5, and the third point throws, leaving the waveform partly filled.
        /// </summary>
        private void Initialize(UnitsType xUnits, UnitsType yUnits, ISegment segment)
        {
            if (segment == null)
                throw new ArgumentNullException("segment");
            int count = segment.Points.Length;
            m_waveform = new SortedExplicitXWaveform(count, false);
            m_waveform.XUnitsInternal = xUnits;
            m_waveform.YUnitsInternal = yUnits;
            m_type = segment.LimitType;

            Array.Sort(segment.Points, new Comparison<Triplet>(Triplet.CompareVal1));
            double last = double.MinValue;
            m_waveform.SetCount(count);
            WaveformPoint w = new WaveformPoint();
            for (int i = 0; i < count; i++)
            {
                Triplet t = segment.Points[i];
                if (t.Val1 == last)
                    throw new ArgumentException("Duplicate X values found");
                last = t.Val1;
                // Val2 becomes yMaximum, narrowed to float; yMinimum is not used because MinMax is
                // false.
                w.x = t.Val1; w.yMaximum = (float)t.Val2;
                m_waveform.SetPoint(i, w);
            }
        }

        /// <summary>
        /// A non-null converter makes that axis's units dynamic through the converter; a null one
        /// fixes the internal units.
        /// </summary>
        private void Initialize(WhichLimit limitType, int count, UnitsType internalXUnits, UnitsType internalYUnits,
            IUnitsConverter xUnitsConverter, IUnitsConverter yUnitsConverter)
        {
            m_type = limitType;
            m_waveform = new SortedExplicitXWaveform(count, false);
            if (xUnitsConverter != null)
            {
                m_waveform.InitializeDynamicXUnits(xUnitsConverter, internalXUnits);
            }
            else
                m_waveform.XUnitsInternal = internalXUnits;
            if (yUnitsConverter != null)
            {
                m_waveform.InitializeDynamicYUnits(yUnitsConverter, internalYUnits);
            }
            else
                m_waveform.YUnitsInternal = internalYUnits;
        }
    }
}
