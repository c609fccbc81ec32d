using System;
using System.Xml; // XmlReader, used in Restore()

using Zalrotor.RF.Lancer;


namespace Zalrotor.RF.RSA.Shared
{


    /// <summary>
    /// Waveform with equally spaced x values: point i sits at XOffset + i * XRange / (Count - 1).
    /// Example: offset 0, range 1 and 11 points give x = 0.1 for index 1.
    /// </summary>
    [Serializable()]
    public class ImplicitXWaveform : WaveformBase
    {
        // ***************************************************************************
        // Constructors
        // ***************************************************************************


        public ImplicitXWaveform()
        {}


        public ImplicitXWaveform(int capacity, bool minMax)
			: base(capacity, minMax)
		{}


        // ***************************************************************************
        // Properties
        // ***************************************************************************


        public double XRange
        {
            get {return m_xRange; }
        }


        public double XOffset
        {
            get { return m_xOffset; }
        }


        // True when the x scaling has been computed.
        public bool ScalingValid
        {
            get { return m_scalingValid; }
        }

        // This method is used specifically for when getting the event value for some reason the Count changes and we need to update PointsPerX
        private double xPerPoint()
        {
            // The scaling cache is rebuilt when Count has changed since the last computation or
            // the cache is invalid.
            if (m_scalingCount != Count || !m_scalingValid)
            {
                recomputeScaling();
            }
            return m_xPerPoint;
        }


        // This method is used specifically for when getting the event value for some reason the Count changes and we need to update PointsPerX
        private double pointPerX()
        {
            if (m_scalingCount != Count || !m_scalingValid)
            {
                recomputeScaling();
            }
            return m_pointPerX;
        }

        // Internally in the seconds, this re-computes the pointPerX and xPerPoint scaling values.
        private void recomputeScaling()
        {
            m_scalingValid = false;

            // With fewer than two points there is no spacing, so the scaling stays invalid and x
            // lookups return InvalidXValue.
            if ( Count > 1 )
            {
                double count = Count - 1;

                if(count > 0)
                {
                    m_xPerPoint = m_xRange / count;
                }
                else
                {
                    m_xPerPoint = 0;
                }

                // A zero range gives zero points per x, so every x maps to index 0.
                if(m_xRange != 0)
                {
                    m_pointPerX = count / m_xRange;
                }
                else
                {
                    m_pointPerX = 0;
                }

                // Set valid confidence flag -  If not valid, will ask for these metrics, above.
                m_scalingValid = true;
            }
            m_scalingCount = Count;
        }

        // ***************************************************************************
        // Methods
        // ***************************************************************************

        // Sets the 'x' range of a waveform. 
        public void SetXScaling(double start, double stop)
        {
            SetXScaling(start, stop, XUnits);
        }


        #region IWaveform

        /// Sets the 'x' range of a waveform. 
        public void SetXScaling(double start, double stop, UnitsType units)
        {
            // A zero range is allowed only on an empty trace.
            if (start == stop && Count != 0)
                throw new ArgumentException("range cannot be zero");

            // Range and offset are stored in internal units; converting a difference assumes the
            // conversion is linear.
            m_xRange = ConvertX(stop - start, units, XUnitsInternal);
            m_xOffset = ConvertX(start, units, XUnitsInternal);
            recomputeScaling();
        }


        // Gets the 'x' range of a waveform, in some units (of the client).
        public override void GetXRange(out double min, out double max)
        {
            min = ConvertOutX(m_xOffset);
            max = ConvertOutX(m_xRange + m_xOffset);
        }

        // Clone and object.
        public override IWaveform Clone()
        {
            return new ImplicitXWaveform(this);
        }

        // This is a full trace duplication; when copying sets, you must use trace.copyFrom.
        public override IWaveformInternal CloneInternal()
        {
            return new ImplicitXWaveform(this);
        }


        // Saves the waveform to XML, for the APC.
        public override void Save(XmlWriter writer)
        {
            // write out all trait information first, so if we need to create the trace for reading, we can.
            base.Save(writer);

            double start;
            double end;
            // Written in external units, matching the y values written through the indexer.
            GetXRange(out start, out end);

            // in external units.
            writer.WriteElementString(s_xstartElement, XmlConvert.ToString(start));
            writer.WriteElementString(s_xstopElement, XmlConvert.ToString(end));

            // conversion handled here.  This is why we can't use binary base64 trace save.
            for(int i = 0; i < Count; ++i)
            {
                WaveformPoint p = this[i];  // conversion takes place in []
                writer.WriteElementString(ArrayItemElementName, FormatYValue(p.yMaximum));
                // With MinMax each point writes two consecutive "y" elements, the maximum first;
                // Restore reads them in that same pair order.
                if(MinMax)
                    writer.WriteElementString(ArrayItemElementName, FormatYValue(p.yMinimum));
            }
        }


        // Restores from an XML stream.
        public override bool Restore(XmlReader reader)
        {
            UnitsType oldXUnits = XUnits;
            UnitsType oldYUnits = YUnits;

            // The base restore resets the external units from the stream; they are restored to the
            // earlier ones below.
            base.Restore(reader); // this sets new units if we need to.  This restore will check against current settings, so they must be instantiated.

            bool valid = false;
            double start = XmlConvert.ToDouble(reader.ReadElementString(s_xstartElement));
            double end = XmlConvert.ToDouble(reader.ReadElementString(s_xstopElement));
            // An end element right after XStop means a trace with no points.
            if(reader.NodeType == XmlNodeType.EndElement)
            {
                SetCount(0);
                SetXScaling(start, end);
                valid = true;

                SetXUnits(oldXUnits);
                SetYUnits(oldYUnits);
            }
			else if(XmlHelpers.SkipToElement(reader, ArrayItemElementName))
			{
				WaveformPoint p = WaveformPoint.Invalid;
				int i = 0;
				while(true)
				{
					reader.MoveToContent();
					if (!XmlHelpers.AtElement(reader, ArrayItemElementName))
					{
						break;
					}
					p.yMaximum = XmlConvert.ToSingle(reader.ReadElementString(ArrayItemElementName));
					if (MinMax)
					{
						p.yMinimum = XmlConvert.ToSingle(reader.ReadElementString(ArrayItemElementName));
					}
					// Points past Count are ignored by nothing: SetPoint throws once i reaches
					// Count, so the stream must hold no more points than its Count element.
					SetPoint(i, p); // internally uses ConvertIn* conversions.
					++i;
				}
				// Scaling is set with the stream's external units before the old units are put
				// back, so start and end are read in the units they were written in.
				SetXScaling(start, end);
				valid = true;

				SetXUnits(oldXUnits); // can only change their x units if this method is never called.
				SetYUnits(oldYUnits);
			}
			return valid;
        }

        #endregion

        // Scaling is invalid until it is set.
        protected override void Init(int capacity, bool minMax)
        {
            base.Init(capacity, minMax);
            m_scalingValid = false;
        }

        // Only to be used in cases where MinMax never changes, like in MATLAB Deserialization.
        public void cloneScaling(double xRange, double xOffset, bool valid)
        {
            m_xRange = xRange;
            m_xOffset = xOffset;
            m_scalingValid = valid;
            // Resetting the cached count forces a rebuild even if Count looks unchanged.
            m_scalingCount = 0;
            recomputeScaling();
        }

        // Duplicates the data and the x scaling.
        protected override void copyFrom(WaveformBase wfmBase, bool copyUnits)
        {
            base.copyFrom(wfmBase, copyUnits);

            // Scaling is copied only from another ImplicitXWaveform; other sources keep this
            // object's scaling.
            ImplicitXWaveform wfm = wfmBase as ImplicitXWaveform;
            if(wfm != null)
                cloneScaling(wfm.XRange, wfm.XOffset, wfm.ScalingValid);
        }

        // Returns the x value of the point at index, or InvalidXValue if it is out of range
        // or the scaling is not valid.
        protected override double getXValueFromIndex(int index)
        {
            // Parameter check
            if (index < 0)
            {
                return InvalidXValue;
            }

            if (index > Count - 1)
            {
                return InvalidXValue;
            }

            // Check if we have valid scaling
            if (!m_scalingValid)
            {
                return InvalidXValue;
            }

            // Work out x value
            return (index * xPerPoint() + m_xOffset); 
        }


		// Returns whether the point at the given index is the last of a contiguous run.
		protected override bool getLastOfContiguousFromIndex(int index, out bool valid)
		{
            // Every point is valid and none is ever marked the last of a contiguous run.
            valid = true;
			return false;
		}


        // In seconds.  Returns the index in the waveform that is closest to "x".
        protected override int getIndexFromXValue(double x)
        {

			if(!m_scalingValid || Count == 0)
			{
				throw new IndexOutOfRangeException("Invalid index");
			}

			// Out-of-range x is clamped to the first or last index instead of failing. Example:
			// offset 0 and 10 points per x map x = 0.26 to index 3.
			int index = (int) RSAMath.Round((x - m_xOffset) * pointPerX());

            // Truncate extreme values
            if (index < 0)
                index = 0;
            if (index > Count - 1)
                index = Count - 1;

            return index;
        }


		// Returns the x value that is midway in the x values of the waveform.
		protected override bool getMidPointX(out double midX)
		{
			if(!m_scalingValid || Count == 0)
			{
				midX = 0;
				return false;
			}

			midX = m_xOffset + (m_xRange / 2);
			return true;
		}


        // Returns true - always true for this class.
        public override bool EquallySpacedX
        {
            get 
            { 
                return true;
            }
        }


        public override double? XIncrement
        {
            get 
            {
                // xPerPoint runs first because it may recompute the scaling that decides validity.
                double inc = xPerPoint();
                if (m_scalingValid)
                {
                    return inc;
                }
                return null;
            }
        }


        // Constructs a waveform from another within the same process.  This will not do conversions.
        protected ImplicitXWaveform(ImplicitXWaveform wfm)
			: base(wfm)
        {
		
        }


        // ***************************************************************************
        // Member Variables
        // ***************************************************************************


        // the range in seconds of the whole trace; set in advance.  Internally in the seconds.
        private double m_xRange;

        // The x value of the first point.  Internally in the seconds.
        private double m_xOffset;

        // The number of points per x unit.  Internally in the seconds.
        private double m_pointPerX;

        // The x units per point.  Internally in the seconds.
        private double m_xPerPoint;

        // Set when the scaling values above are valid.
        private bool m_scalingValid;

        // Count when the scaling was last computed.
        private int m_scalingCount;

        // names of the x range elements written to stream on Save/Restore.
        private static string s_xstartElement = "XStart";
        private static string s_xstopElement = "XStop";
    }
}
