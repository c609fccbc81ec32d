using System;
using System.Xml; // XmlReader, used in Restore()

using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Base for traces that keep y maximums, optional y minimums and a valid-point count; x values
    /// come from the subclass. Units have an internal side used for storage and an external side
    /// used for everything handed out.
    /// </summary>
    [Serializable()]
    public abstract class WaveformBase : IWaveformInternal
    {
        #region Constructors

        public WaveformBase()
			: this(0, false)
        {}

        /// <summary>
        /// Capacity becomes the initial Count, so a new waveform already reports that many points.
        /// </summary>
        public WaveformBase(int capacity, bool minMax)
		{
			Init(capacity, minMax);
		}


        #endregion

        #region Properties

		// The XUnits of the waveform, on the client/external side.
		public UnitsType XUnits
		{
			get
			{
				return m_xUnitsExternal;
			}
		}


		// The XUnits of the waveform, on the server/internal side.
		public UnitsType XUnitsInternal
		{
			get
			{
				return m_xUnitsInternal;
			}
			set
			{
				// Setting the internal units also resets the external units to match, discarding
				// any client-side units set earlier.
				m_xUnitsExternal = m_xUnitsInternal = value;
			}
		}


		// The YUnits of the waveform, on the client/external side.
		public UnitsType YUnits
		{
			get
			{
				return m_yUnitsExternal;
			}
		}


		// The YUnits of the waveform, on the server/internal side.
		public UnitsType YUnitsInternal
		{
			get
			{
				return m_yUnitsInternal;
			}
			set
			{
				// As with x, setting internal y units also resets the external y units.
				m_yUnitsExternal = m_yUnitsInternal = value;
			}
		}


		// This represents the number of valid points in the waveform, the length of the "visible" part of the waveform.
        public int Count
        {
            get
            {
                return m_count;
            }
        }


        // Determines if metadata about each point is stored.  If false, each point's Min will be equal to its Value.
		public bool MinMax
		{
			get
			{
				return m_minMax;
			}
		}


        // XIncrement returns null when the X values are not equally spaced. Use EquallySpacedX property to determine whether to
        // call this definition.
        public virtual double? XIncrement 
        {
            get
            {
                return null;
            }

        }


        // Gets an array of all the maximum values of the waveform. Even if MinMax=false, this is valid.
        public float[] YMaximums
        {
            get { return m_yMaximum; }
        }


        // If MinMax=false, this will be null.
        public float[] YMinimums
        {
            get { return m_yMinimum; }
        }


        // This allows you to get a point without having to get it as an entire waveform.
        public virtual WaveformPoint this[int index]
        {
            get
            {
                try
                {
                    // Any exception from the subclass or a converter is swallowed and reported as
                    // WaveformPoint.Invalid.
                    WaveformPoint point = GetPointInternal(index);
                    point.x = ConvertOutX(point.x);
                    point.yMaximum = ConvertOutY(point.yMaximum);
                    // Without min data the minimum mirrors the converted maximum, so callers can
                    // always read both fields.
                    if(m_minMax)
                        point.yMinimum = ConvertOutY(point.yMinimum);
					else
						point.yMinimum = point.yMaximum;
                    return point;
                }
                catch
                {
                    return WaveformPoint.Invalid;
                }
            }
        }


        // This allows you to get a point without having to get it as an entire waveform.
        public WaveformPoint GetPoint(int index, UnitsType xUnits, UnitsType yUnits)
        {
            try
            {
                // Same as the indexer, but converts to the requested units instead of the
                // waveform's external units.
                WaveformPoint point = GetPointInternal(index);
                point.x = ConvertOutX(point.x, xUnits);
                point.yMaximum = ConvertOutY(point.yMaximum, yUnits);
                if(m_minMax)
                    point.yMinimum = ConvertOutY(point.yMinimum, yUnits);
				else
					point.yMinimum = point.yMaximum;
                return point;
            }
            catch
            {
                return WaveformPoint.Invalid;
            }
        }
        #endregion

        #region Methods

        #region abstract definitions

        // Returns the X value at a given index, in internal units.
        protected abstract double getXValueFromIndex(int index);


        // Returns whether the point at the given index is the last of a contiguous run.
        protected abstract bool getLastOfContiguousFromIndex(int index, out bool valid);


        // Returns the index in the waveform that is closest to "x", given in internal units.
        protected abstract int getIndexFromXValue(double x);


		public abstract void        GetXRange(out double min, out double max);


        // Returns false if no midpoint is available.
		protected abstract bool getMidPointX(out double midX);

        // Does a full copy.
        public abstract IWaveform Clone(); 

        // Does a full copy.
        public abstract IWaveformInternal CloneInternal(); 

        // Returns true if the X values are equally spaced.
        public abstract bool EquallySpacedX 
        { get; }


        #endregion

        /// <summary>
        /// Returns the smallest and largest valid y over the first Count points in external units,
        /// or InvalidValue for a side with no valid point. Without MinMax both come from the
        /// maximum array.
        /// </summary>
        public void GetYRange(out float min, out float max) 
        {
            min = float.PositiveInfinity;
            max = float.NegativeInfinity;
            // Separate flags let a trace whose minimums are all invalid still report a valid
            // maximum.
            bool anyMax = false;
            bool anyMin = false;
            float temp;

            if(m_minMax)
            {
                for(int i = 0; i < m_count; ++i)
                {
                    temp = m_yMaximum[i];
                    if(temp != WaveformPoint.InvalidValue)
                    {
                        max = max < temp ? temp : max;
                        anyMax = true;
                    }
                }

                for(int i = 0; i < m_count; ++i)
                {
                    temp = m_yMinimum[i];
                    if(temp != WaveformPoint.InvalidValue)
                    {
                        min = min > temp ? temp : min;
                        anyMin = true;
                    }
                }
            }
            else
            {
                for(int i = 0; i < m_count; ++i)
                {
                    temp = m_yMaximum[i];
                    if(temp != WaveformPoint.InvalidValue)
                    {
                        max = max < temp ? temp : max;
                        min = min > temp ? temp : min;
                        anyMax = anyMin = true;
                    }
                }
            }

            // Set result values.
            if(anyMin)
                min = ConvertOutY(min);
            else
                min = WaveformPoint.InvalidValue;

            if(anyMax)
                max = ConvertOutY(max);
            else
                max = WaveformPoint.InvalidValue;
        }


        // Returns a waveform point that is closest to x.
        public WaveformPoint GetClosestPoint(double x) 
        {
			return this[GetIndexOfClosestPoint(x)];
        }


        // Returns the index of the waveform point that is closest to x.
        public int GetIndexOfClosestPoint(double x) 
        {
			return getIndexFromXValue(ConvertInX(x));
        }


        // Returns a waveform point that is midway in the x values of the waveform.
        public WaveformPoint GetMidPoint(out int index)
        {
            double midPoint;
            // Without a midpoint (no scaling or empty trace) the point returned has only x set to
            // InvalidXValue, and index is -1.
            if(getMidPointX(out midPoint))
            {
                index = getIndexFromXValue(midPoint);
                return this[index];
            }

            index = -1;
			WaveformPoint p = new WaveformPoint();
			p.x = WaveformBase.InvalidXValue;
			return p;
        }


        // Convert the x value given in the units 'fromUnits' to the units 'toUnits'.
        public double ConvertX(double x, UnitsType fromUnits, UnitsType toUnits)
        {
            return InternalConvertX(x, fromUnits, toUnits);
        }


        // Convert the y value given in the units 'fromUnits' to the units 'toUnits'.
        public float ConvertY(float y, UnitsType unitsFrom, UnitsType unitsTo)
        {
            float result = y;
            // Invalid points pass through untouched so the InvalidValue marker survives unit
            // changes.
            if(m_yUnitsConverter != null && unitsFrom != unitsTo && y != WaveformPoint.InvalidValue)
                result = (float)m_yUnitsConverter.Convert(RSAMath.SafeConvert(y), unitsFrom, unitsTo);
            return result;
        }


        // Copies a full waveform.
        public void CopyFrom(IWaveform source)
        {
            doCopyFrom(source, true);
        }


        // Sets the YUnits of the waveform.
        public void SetYUnits(UnitsType units) 
        {
            m_yUnitsExternal = units;
        }


        // Sets the XUnits of the waveform
        public void SetXUnits(UnitsType units)
        {
            m_xUnitsExternal = units;
        }


        // Sets whether or not the waveform stores 'Min' metadata.
        public void SetMinMax(bool minMax)
        {
            // Turning MinMax off keeps the existing minimum array; turning it on allocates it
            // through SetCount and invalidates all points.
            if(m_minMax != minMax)
            {
                m_minMax = minMax;
                if(minMax)
                {
                    // SetCount with the same count only grows the arrays, here creating the
                    // minimum array.
                    SetCount(Count);
                    Invalidate();  // It is unclear whether SetMinMax should always trigger an Invalidate().
                }                   // But if the maximum array is not invalidated it will look like junk.
            }
        }


        // Sets the amount of locations each array can hold. This is the amount of Points per point metadata that hold.
		public virtual void SetCapacity(int capacity)
        {
			// Arrays only grow; a smaller capacity keeps the larger array, so Length can exceed
			// Count.
			if(m_yMaximum == null || m_yMaximum.Length < capacity)
			{
				m_yMaximum = new float[capacity];
			}
            if(m_minMax)
            {
				if(m_yMinimum == null || m_yMinimum.Length < capacity)
				{
					m_yMinimum = new float[capacity];
				}
            }
		}


        // Sets the Points of the waveform to default values.
        public void Invalidate()
        {
            // Each point goes through SetPoint, so the invalid marker is stored after ConvertInY.
            for(int i = 0; i < Count; ++i)
            {
                SetPoint(i, WaveformPoint.Invalid);
            }
        }


        // Formats a y value for use in saving the waveform.
        public virtual string FormatYValue(double y)
        {
            return XmlConvert.ToString(y);
        }

        #region IWaveformInternal

        // Sets the YUnits of the waveform.
        public void InitializeDynamicYUnits(IUnitsConverter unitsConverter, UnitsType internalUnits) 
        {
            m_yUnitsConverter = unitsConverter;
            m_yUnitsExternal = m_yUnitsInternal = internalUnits;
        }


        // Sets the XUnits of the waveform
        public void InitializeDynamicXUnits(IUnitsConverter unitsConverter, UnitsType internalUnits)
        {
            m_xUnitsConverter = unitsConverter;
            m_xUnitsExternal = m_xUnitsInternal = internalUnits;
        }


        // Copies a full waveform, without converting.
        public void CopyFromInternal(IWaveform source)
        {
            doCopyFrom(source, false);
        }


        /// <summary>
        /// Reads a point in internal units. Returns WaveformPoint.Invalid for an empty trace, an
        /// out-of-range index, a point flagged invalid by the subclass, or an invalid x.
        /// </summary>
        protected WaveformPoint GetPointInternal(int index)
        {
            WaveformPoint p = WaveformPoint.Invalid;

            if (m_count == 0)
            {
                return WaveformPoint.Invalid;
            }

            if (index < 0 || index >= m_count)
            {
                return WaveformPoint.Invalid;
            }

            // If this is true, then the next point would be invalid and we need this point
            // to have idx + 1 in its x field for the client to know how to convert it from
            // samples to seconds correctly.
            // We do this so that the initialize can send valid data and scaling points back
            bool lastOfContig;
            // The out flag says whether the point is usable; the return value is the
            // last-of-contiguous marker.
            p.LastOfContiguous = getLastOfContiguousFromIndex(index, out lastOfContig);
            if (!lastOfContig)
            {
                return WaveformPoint.Invalid;
            }

            double x = getXValueFromIndex(index);
            if(x == InvalidXValue)
            {
                return WaveformPoint.Invalid;
            }

			p.x = x;
            p.yMaximum = m_yMaximum[index];

            if(m_minMax)
            {
                p.yMinimum = m_yMinimum[index];
            }
			else
			{
				p.yMinimum = p.yMaximum;
			}

            return p;
        }


        // Converts an incoming X value to internal.
        protected double ConvertInX(double x)
        {
            return InternalConvertX(x, m_xUnitsExternal, m_xUnitsInternal);
        }


        // Converts an outgoing X value to the client's side.
        protected double ConvertOutX(double x)
        {
            return InternalConvertX(x, m_xUnitsInternal, m_xUnitsExternal);
        }


        // Converts an outgoing X value to the client's side.
        protected double ConvertOutX(double x, UnitsType units)
        {
            return InternalConvertX(x, m_xUnitsInternal, units);
        }


        // Converts an incoming Y value to internal.
        protected float ConvertInY(float y)
        {
            return ConvertY(y, m_yUnitsExternal, m_yUnitsInternal);
        }


        // Converts an outgoing Y value to the client's side.
        protected float ConvertOutY(float y)
        {
            return ConvertY(y, m_yUnitsInternal, m_yUnitsExternal);
        }


        // Converts an outgoing Y value to the client's side, in double precision.
        protected double ConvertOutY(double y)
        {
            double result = y;
            // Unlike the float version, this does not skip InvalidValue, so an invalid y is
            // converted like any other value.
            if(m_yUnitsConverter != null && m_yUnitsInternal != m_yUnitsExternal)
                result = (double)m_yUnitsConverter.Convert(RSAMath.SafeConvert(y), m_yUnitsInternal, m_yUnitsExternal);
            return result;
        }


        // Converts an outgoing Y value to the client's side, with specific units given.
        protected float ConvertOutY(float y, UnitsType units)
        {
            return ConvertY(y, m_yUnitsInternal, units);
        }


        public IUnitsConverter YUnitsConverter
        {
            get 
            {
                return m_yUnitsConverter;
            }
        }


        public IUnitsConverter XUnitsConverter
        {
            get 
            {
                return m_xUnitsConverter;
            }
        }


        #endregion

        #region Code that may be thrown out

        // Constructs a waveform from another within the same process.  This will not do conversions.
        protected WaveformBase(WaveformBase wfm)
        {
            copyFrom(wfm, true);
        }

        #endregion

        #endregion

        #region Private/Protected Implementation

        // Helper to do checking, then copy internally.
        private void doCopyFrom(IWaveform source, bool copyUnits)
        {
            // Only WaveformBase sources can be copied, because the copy reads their arrays and
            // units directly.
            WaveformBase wfmBase = source as WaveformBase;
            if(wfmBase != null)
                copyFrom(wfmBase, copyUnits);
            else
                throw new ArgumentException("Invalid source waveform type");
        }


        // Converts the 'x' value from units 'unitsFrom' to 'unitsTo'.
        protected double InternalConvertX(double x, UnitsType unitsFrom, UnitsType unitsTo)
        {
            double result = x;
            // InvalidXValue is never converted, so it still marks an invalid x afterwards.
            if(m_xUnitsConverter != null && unitsFrom != unitsTo && x != InvalidXValue)
                result = (double)m_xUnitsConverter.Convert(RSAMath.SafeConvert(x), unitsFrom, unitsTo);
            return result;
        }


        // Reads a units element; returns UnitsType.None if it cannot be parsed.
        private UnitsType RestoreUnitsHelper(XmlReader reader, string elementName)
        {
            string message = reader.ReadElementString(elementName);
            // A null result means the text did not name a UnitsType; UnitsType.None stands in for
            // it.
            object unit = ISDBHelpers.GetEnumFromString(typeof(UnitsType), message);
            if(unit != null)
                return (UnitsType)unit;
            return UnitsType.None;
        }


        /// <summary>
        /// Only sets the flag, without allocating the minimum array or invalidating; callers must
        /// size the arrays with SetCount afterwards.
        /// </summary>
        public void setMinMax(bool minMax)
        {
            m_minMax = minMax;
        }


        // setUnits always sets output and input units; it's just a matter of whether or not there's a converter there.
        public void setUnits(UnitsType yUnitsInternal, UnitsType yUnitsExternal, IUnitsConverter yUnitsConverter, 
                                UnitsType xUnitsInternal, UnitsType xUnitsExternal, IUnitsConverter xUnitsConverter)
        {
            // y units
            m_yUnitsInternal = yUnitsInternal;
            m_yUnitsExternal = yUnitsExternal;
            m_yUnitsConverter = yUnitsConverter;
            // x units
            m_xUnitsInternal = xUnitsInternal;
            m_xUnitsExternal = xUnitsExternal;
            m_xUnitsConverter = xUnitsConverter;
        }


        // Sets 'm_yMax[index]' to 'y'.
        public void setYMax(int index, float y) 
        {
            // No bounds check against Count; only the array length limits the index.
            m_yMaximum[index] = y;
        }

        // Sets 'm_yMin[index]' to 'y'.
        public void setYMin(int index, float y) 
        {
            m_yMinimum[index] = y;
        }


        // Sets the number of valid points, growing the arrays if needed.
        public virtual void SetCount(int count)
        {
			SetCapacity(count);
			m_count = count;
		}


		// Sets the values of an individual point in the waveform.
		public virtual void SetPoint(int index, WaveformPoint point)
		{
			// Writes to an empty trace are ignored rather than treated as errors.
			if(m_count == 0)
			{
				return;
			}
			// A negative index is not checked here and fails at the array access.
			if(index >= m_count)
			{
				throw new IndexOutOfRangeException("index >= count");
			}
			// Incoming values are in external units and are stored in internal units.
			m_yMaximum[index] = ConvertInY(point.yMaximum);
			if(m_minMax)
			{
				m_yMinimum[index] = ConvertInY(point.yMinimum);
            }
        }
        

        // Sets the min/max flag and the initial count.
        // descendent classes call this.SetCount().
        protected virtual void Init(int capacity, bool minMax)
		{
			m_minMax = minMax;
			// SetCount is virtual, so a subclass override runs here before that subclass's own
			// constructor body.
			SetCount(capacity);
			
		}


		// Generic copying mechanism, only copied from Waveform class if minMax flag matches.
		// Descendent classes call this.SetCount(), this.setMinMax().
		protected virtual void copyFrom(WaveformBase wfm, bool copyUnits)
        { 
            // Copying onto itself would be a no-op, and converting in place would corrupt the
            // data.
            if(ReferenceEquals(this, wfm))
				return;

			bool minMaxNew = wfm.MinMax;
			// The flag is set before any SetCount so the minimum array is allocated when the
			// source has min data.
			setMinMax(minMaxNew);

			bool dataChanged = true;
			bool doMin = minMaxNew;

            int count = wfm.Count;

            if(copyUnits)
            {
				setUnits(wfm.YUnitsInternal, wfm.YUnits, wfm.YUnitsConverter, wfm.XUnitsInternal, wfm.XUnits, wfm.XUnitsConverter);
            }
            else // no changing of units, so the trace we have is possibly converted to match the expected units.
            {
                UnitsType localUnits = YUnitsInternal;
                UnitsType thatUnits = wfm.YUnitsInternal;

                // When the internal units differ, values are converted point by point and the raw
                // array copies below are skipped. Example: source in dB and target in a linear
                // ratio turns 20 into 100.
                if(localUnits != thatUnits)
                {
					SetCount(count); // let's invoke the required units conversion.
					dataChanged = false; // but since we're converting, no need to copy since we do that below.
					for(int i = 0; i < count; ++i)
					{
						setYMax(i, ConvertY(wfm.YMaximums[i], thatUnits, localUnits));
					}
					if(doMin)
					{
						doMin = false;
						for(int i = 0; i < count; ++i)
						{
							setYMin(i, ConvertY(wfm.YMinimums[i], thatUnits, localUnits));
						}
					}
				}
            }

			if(dataChanged)
			{
				SetCount(count);
				Array.Copy(wfm.YMaximums, YMaximums, count);
			}
			if(doMin)
			{
				// SetCount is repeated so the minimum array exists even after only the maximum
				// copy ran.
				SetCount(count); // this only does anything the first time this trace is being copied from a min-max trace.
				Array.Copy(wfm.YMinimums, YMinimums, count);
			}
		}

        #endregion


        #region IsdbPersist

        // Saves a waveform.
        public virtual void Save(XmlWriter writer)
        {
            // Restore reads these six elements in exactly this order, so both must change
            // together.
            writer.WriteElementString(s_yUnitsInternal, YUnitsInternal.ToString());
            writer.WriteElementString(s_xUnitsInternal, XUnitsInternal.ToString());
            writer.WriteElementString(s_yUnitsExternal, YUnits.ToString());
            writer.WriteElementString(s_xUnitsExternal, XUnits.ToString());
            writer.WriteElementString(s_minMaxElement, XmlConvert.ToString(MinMax));
            writer.WriteElementString(s_numPointsElement, Count.ToString());
        }


        // Restores a waveform from an open XML stream.
        public virtual bool Restore(XmlReader reader)
        {
            UnitsType yUnitsInternal = RestoreUnitsHelper(reader, s_yUnitsInternal);
            UnitsType xUnitsInternal = RestoreUnitsHelper(reader, s_xUnitsInternal);
            this.m_yUnitsExternal = RestoreUnitsHelper(reader, s_yUnitsExternal);
            this.m_xUnitsExternal = RestoreUnitsHelper(reader, s_xUnitsExternal);

            bool minMax = XmlConvert.ToBoolean(reader.ReadElementString(s_minMaxElement));
            int count = XmlConvert.ToInt32(reader.ReadElementString(s_numPointsElement));
            // The count is applied before the unit check, so a rejected stream still leaves the
            // count changed.
            SetCount(count);

            // Only the external units can be taken from the stream; the internal units must
            // already match it.
            if(this.m_xUnitsInternal == xUnitsInternal && this.m_yUnitsInternal == yUnitsInternal)
                SetMinMax(minMax);
            else
                throw new InvalidOperationException("Invalid trace type being restored from");

            return true;
        }
        #endregion


        #region Member Variables

        // IUnitsConverter's, if any.
        private IUnitsConverter m_yUnitsConverter; 
        private IUnitsConverter m_xUnitsConverter;


        // There are two different x and y units associated with this object; the server and the client.
        // The Internal are used when doing math and saving to file, while the External are used when
        // querying the amount per point to truly get conversions of the waveform.

        private UnitsType m_yUnitsExternal = UnitsType.None;
        private UnitsType m_yUnitsInternal = UnitsType.None;

        private UnitsType m_xUnitsExternal = UnitsType.None;
        private UnitsType m_xUnitsInternal = UnitsType.None;

        // The minmax flag is set by the client.  If the waveform's source wants to send min and max, it will.  Otherwise, only the maximum array is used.
        private bool m_minMax;

        // These arrays hold the metadata of each point for min and max for Y only.
        private float[] m_yMinimum;
        private float[] m_yMaximum;

		// The count is the number of valid points in the waveform, the number of points that are visible.
		private int m_count;


        // This is the base name for the elements in a waveform stream.
        protected static string ArrayItemElementName = "y";
        /// <summary>
        /// Invalid x shares the y invalid marker value, so one sentinel marks both axes.
        /// </summary>
        protected static double InvalidXValue = WaveformPoint.InvalidValue;


        /// names of elements written to stream on Save/Read in base class
        private static string s_minMaxElement = "MinMax";
        private static string s_xUnitsInternal = "InternalXUnits";
        private static string s_yUnitsInternal = "InternalYUnits";
        private static string s_xUnitsExternal = "XUnits";
        private static string s_yUnitsExternal = "YUnits";
        private static string s_numPointsElement = "Count";

        #endregion
    }
}
