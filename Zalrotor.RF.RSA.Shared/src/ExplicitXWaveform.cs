/*
 * Stores a waveform in which every point carries its own x value. The x values and contiguity
 * flags sit in the parallel arrays m_x and m_lastOfContiguous, next to the y values held by
 * WaveformBase. SetPoint writes all three, and widens a cached x range only while that cache is
 * valid. SetCount and copyFrom mark the cache invalid, and GetXRange rebuilds it by scanning every
 * point on its next call. Save and Restore write and read each point as an x element followed by
 * one or two y items, depending on MinMax. Lookups by x search linearly for the nearest stored
 * value, since EquallySpacedX is false and nothing here keeps the x values sorted.
 */
using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
    [Serializable]
    public class ExplicitXWaveform : WaveformBase
    {
        #region Constructors

        public ExplicitXWaveform()
            : base()
        {
        }


        public ExplicitXWaveform(int capacity, bool minMax) : base(capacity, minMax) { }

        #endregion

        #region IWaveform methods

        /// <summary>
        /// Returns the smallest and largest stored x, converted to output units. For an empty
        /// waveform both outputs are the output conversion of 0.0, so the range collapses to that
        /// one value.
        /// </summary>
        public override void GetXRange(out double min, out double max)
        {
            if (Count > 0)
            {
                // The range is rebuilt lazily: only the first call after SetCount or copyFrom pays
                // for a full scan, and later calls reuse m_minX and m_maxX.
                if (!m_xRangeValid)
                    getXRange();
                min = ConvertOutX(m_minX);
                max = ConvertOutX(m_maxX);
            }
            else
                min = max = ConvertOutX(0.0);
        }

        #endregion

        #region Cloneable

        public override IWaveform Clone()
        {
            return new ExplicitXWaveform(this);
        }

        public override IWaveformInternal CloneInternal()
        {
            return new ExplicitXWaveform(this);
        }
        #endregion Cloneable

        #region Storable
        /// <summary>
        /// Write the WaveformPoint array out to the XmlTextWriter.
        /// This method stores the floating-point values using the maximum supported
        /// precision, so that the values can be read back in with the same precision
        /// with which they were saved.
        /// </summary>
        /// <param name="writer"></param>
        public override void Save(XmlWriter writer)
        {
            // The base state is written first. Restore calls base.Restore before reading points,
            // so the element order must match.
            base.Save(writer);
            WaveformPoint point;
            // Write the points in the display space, preserving IL values
            for (int i = 0; i < Count; ++i)
            {
                point = GetPointInternal(i);
                writer.WriteElementString(s_xElementName, XmlConvert.ToString(point.x));
                writer.WriteElementString(ArrayItemElementName, XmlConvert.ToString(point.yMaximum));
                // With MinMax each point produces three elements (x, yMaximum, yMinimum), so two
                // points give six elements; without it, each point gives two.
                if (MinMax)
                    writer.WriteElementString(ArrayItemElementName, XmlConvert.ToString(point.yMinimum));
            }
        }

        /// <summary>
        /// Initializes this object using the values from an XMLTextReader.
        /// This method is expecting to find an XML element named
        /// "Waveform" where this reader is currently positioned.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>
        /// true if the waveform was empty or its points were read,
        /// false if no points were found.
        /// </returns>
        public override bool Restore(XmlReader reader)
        {
            // The units in effect before the call are put back at the end, overriding whatever
            // units base.Restore sets.
            UnitsType oldXUnits = XUnits;
            UnitsType oldYUnits = YUnits;
            base.Restore(reader);
            bool hasData = false;
            // If base.Restore leaves the reader on an end element, the Waveform element held no
            // points: the count is cleared and the method still reports success.
            if (reader.NodeType == XmlNodeType.EndElement)
            {   // empty Waveform
                SetCount(0);
                hasData = true;
            }
            else
            {   // non-empty Waveform
                // If no x element is found, hasData stays false, the method returns false and the
                // existing points are left as they were.
                if (XmlHelpers.SkipToElement(reader, s_xElementName))
                {
                    // Starting from WaveformPoint.Invalid means fields that are not read (yMinimum
                    // when MinMax is false) keep that value for every restored point.
                    WaveformPoint wp = WaveformPoint.Invalid;
                    int wfPointCount = 0;
                    while (true)
                    {
                        reader.MoveToContent();
                        // Reading stops at the first content node that is not an x element, which
                        // is normally the closing tag.
                        if (!XmlHelpers.AtElement(reader, s_xElementName))
                            break;
                        wp.x = XmlConvert.ToDouble(reader.ReadElementString(s_xElementName));
                        wp.yMaximum = XmlConvert.ToSingle(reader.ReadElementString(ArrayItemElementName));
                        if (MinMax)
                            wp.yMinimum = XmlConvert.ToSingle(reader.ReadElementString(ArrayItemElementName));
                        SetPoint(wfPointCount, wp);
                        wfPointCount++;
                    }
                    hasData = true;
               }
            }
            SetXUnits(oldXUnits);
            SetYUnits(oldYUnits);
            return hasData;
        }
        #endregion Storable

        #region Public methods
        /// <summary>
        /// Stores x exactly as given: there is no ConvertInX and the cached x range is not updated,
        /// so the value must already be in internal units.
        /// </summary>
        public void setX(int index, double x)
        {
            m_x[index] = x;
        }

        /// <summary>
        /// The incoming x is converted to internal units before it is stored. If the range cache is
        /// invalid it is left alone, and the next GetXRange rescans all points anyway.
        /// </summary>
        public override void SetPoint(int index, WaveformPoint point)
        {
            base.SetPoint(index, point);
            double x = ConvertInX(point.x);
            m_x[index] = x;
            m_lastOfContiguous[index] = point.LastOfContiguous;
            if (m_xRangeValid)
                updateXRange(x);
        }


        #endregion Public methods

        #region Protected methods

        protected override void copyFrom(WaveformBase wfmBase, bool copyYUnits)
        {
            base.copyFrom(wfmBase, copyYUnits);
            // The extra arrays are copied only when the source is also an ExplicitXWaveform. The
            // destination arrays must already hold at least the source's Count entries.
            ExplicitXWaveform ewfm = wfmBase as ExplicitXWaveform;
            if (ewfm != null)
            {
                int count = ewfm.Count;
                Array.Copy(ewfm.Xs, Xs, count);
                Array.Copy(ewfm.LastOfContiguous, LastOfContiguous, count);

                setXRangeInvalid();
            }
        }

        /// <summary>
        /// Indexes outside 0..Count-1 return InvalidXValue instead of throwing.
        /// </summary>
        protected override double getXValueFromIndex(int index)
        {
            if (index < 0)
                return WaveformBase.InvalidXValue;
            if (index > Count - 1)
                return WaveformBase.InvalidXValue;
            return m_x[index];
        }

        protected override bool getLastOfContiguousFromIndex(int index, out bool valid)
        {
            // For an out-of-range index, valid is set to false and the returned false carries no
            // meaning.
            lock (this)
            {
                valid = false;
                if (index < 0)
                    return false;
                if (index > Count - 1)
                    return false;
                valid = true;
                return m_lastOfContiguous[index];
            }
        }

        /// <summary>
        /// Finds the nearest x by absolute distance; with the strict less-than, a tie goes to the
        /// lower index. Example: x values 1, 3, 5 and x=4 give distances 3, 1, 1, so the result is
        /// index 1. An empty waveform throws.
        /// </summary>
        protected override int getIndexFromXValue(double x)
        {
            if (Count == 0)
                throw new IndexOutOfRangeException("Invalid index");
            double minX = Double.MaxValue;
            double currX;
            int index = -1;
            for (int i = 0; i < Count; ++i)
            {
                currX = Math.Abs(x - m_x[i]);
                if (currX < minX)
                {
                    index = i;
                    minX = currX;
                }
            }
            return index;
        }

        protected override bool getMidPointX(out double midX)
        {
            if (Count > 0)
            {
                // Takes the middle by position, not by value: Count 5 gives index 2, and Count 4
                // also gives index 2.
                int index = Count / 2;
                midX = m_x[index];
                return true;
            }
            else
            {
                midX = 0;
                return false;
            }
        }
        #endregion Protected methods

        #region Public properties

        /// <summary>
        /// The arrays are reallocated only when they are missing or too small. Reallocation
        /// replaces them with new arrays, so x values and flags stored earlier are not carried
        /// over.
        /// </summary>
        public override void SetCapacity(int capacity)
        {
            base.SetCapacity(capacity);
            if (m_x == null || m_x.Length < capacity)
            {
                m_x = new double[capacity];
                m_lastOfContiguous = new bool[capacity];
            }
        }

        public override void SetCount(int count)
        {
            base.SetCount(count);
            setXRangeInvalid();
        }

        public override bool EquallySpacedX
        {
            get { return false; }
        }

        public double[] Xs
        {
            get { return m_x; }
        }

        public bool[] LastOfContiguous
        {
            get { return m_lastOfContiguous; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Used by both Clone and CloneInternal.
        /// </summary>
        private ExplicitXWaveform(ExplicitXWaveform wfm)
            : base(wfm){}

        /// <summary>
        /// Resets both bounds to their infinities, then folds every stored x into them. If every x
        /// is InvalidXValue, min stays +∞ and max stays −∞.
        /// </summary>
        private void getXRange()
        {
            setXRangeInvalid();
            for (int index = 0; index < Count; index++)
                updateXRange(m_x[index]);
            m_xRangeValid = true;
        }

        private void updateXRange(double x)
        {
            // Points marked with InvalidXValue never widen the range.
            if (x == WaveformBase.InvalidXValue)
                return;
            if (x > m_maxX)
                m_maxX = x;
            if (x < m_minX)
                m_minX = x;
        }

        private void setXRangeInvalid()
        {
            // With these sentinels, the first valid x always sets both min and max.
            m_maxX = double.NegativeInfinity;
            m_minX = double.PositiveInfinity;
            m_xRangeValid = false;
        }

        #endregion

        #region Private data
        private double[] m_x;
        private bool[] m_lastOfContiguous;
        private bool m_xRangeValid;
        private double m_maxX = double.NegativeInfinity;
        private double m_minX = double.PositiveInfinity;
        /// <summary>
        /// Element name written before each point's y values, and used by Restore to find and
        /// delimit points.
        /// </summary>
        private static string s_xElementName = "x";
        #endregion

    }
}
