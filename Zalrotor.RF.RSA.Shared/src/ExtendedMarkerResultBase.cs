using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Base class for extended marker results
	/// </summary>
	public class ExtendedMarkerResultBase : RemotableObject
    {
		#region Public Members

        /// <summary>
        /// Create a new numeric extended marker result item for extended results tables
        /// </summary>
        /// <param name="numDigits">Number of digits to round to after the decimal.</param>
        /// <param name="roundMode">How to round the value.</param>
        /// <param name="unitsPrefix">A metric factor that defines the magnitude of this item.</param>
        /// <param name="baseUnits">The units of this item.</param>
        /// <param name="supportsDelta">Indicates if this item supports relative deltas from a reference point.</param>
        /// <param name="showInTable">Controls if the extended marker table displays this item.</param>
        /// <param name="name">The name of this item.</param>
        public ExtendedMarkerResultBase(int numDigits, RoundMode roundMode, MetricPrefix unitsPrefix, 
            UnitsType baseUnits, bool supportsDelta, bool showInTable, string name)
		{
            // The formatter fixes the rounding and prefix once; each ToString call only supplies
            // the value.
            m_formatter.NumberDigits = numDigits;
            m_formatter.RoundingMode = roundMode;
            m_formatter.UnitsPrefix = unitsPrefix;
            m_baseUnits = baseUnits;
			m_supportsDelta = supportsDelta;
			m_showInTable = showInTable;
			m_name = name;
		}

		/// <summary>
		/// Get the name of this extended marker result object
		/// </summary>
		public string Name
        { get { return m_name; } }

		/// <summary>
		/// Gets the value of this result.
		/// </summary>
		public double Value
        {
            get
            {
                bool valid;
                double val;
                // The validity flag is thrown away; an invalid result reads as 0.0 from the base
                // class, so use GetValue when the difference matters.
                GetValue( out val, out valid );
                return val;
            }
		}

		/// <summary>
		/// Gets the value of this result in a specific manner.
		/// </summary>
		public void GetValue(out bool valid, out double val)
        { GetValue(out val, out valid);  }

		/// <summary>
		/// Indicates of this result value supports a Delta computation from a DeltaReference measurement
		/// </summary>
		public bool SupportsDelta
        { get { return m_supportsDelta; } }

		/// <summary>
		/// Gets the value of this result as a relative measurement from a DeltaReference measurement
		/// </summary>
		public double DeltaValue
        {
            get
            {
                bool valid;
                double val;
                // Like Value, an invalid or unsupported delta reads as 0.0.
                GetDeltaValue(out val, out valid);
                return val;
            }
		}

		/// <summary>
		/// Gets the value of this result as a relative measurement from a DeltaReference measurement.
		/// </summary>
		public void GetDeltaValue(out bool valid, out double val)
        { GetDeltaValue( out val, out valid ); }

        /// <summary>
        /// Get a formatted string of this extended marker result item
        /// </summary>
        /// <param name="attribute">Indicate the desired value type for this result item.</param>
        /// <returns>A formatted string array.  The first element will be the numeric value rounded
        /// to a specific number of decimal places and the second element will the value's multiplier prefix
        /// as a string, followed by the measurement units.  If the argument <paramref name="attribute"/> indicates that
        /// the delta value is desired and the SupportsDelta member is false, then the number portion of the result will
        /// be "---" and the unit portion will be empty. </returns>
        public virtual string[] ToString(ExtendedMarkerResultAttribute attribute)
        {
            // An attribute outside the two handled cases leaves valid false and returns the
            // invalid pair.
            double val = 0.0;
            bool valid = false;
            bool isDelta = false;

            switch (attribute)
            {
                case ExtendedMarkerResultAttribute.Value:
                    GetValue(out val, out valid);
                    break;
                case ExtendedMarkerResultAttribute.DeltaValue:
                    isDelta = true;
                    // A derived GetDeltaValue is never called when SupportsDelta is false, even if
                    // it is overridden.
                    if (SupportsDelta)
                        GetDeltaValue(out val, out valid);
                    else
                        valid = false;
                    break;
            }

            // The shared static array is returned on the invalid path, so callers must not write
            // into it; its unit element is null, not empty.
            string[] ret = s_invalid;
            if (valid)
            {
                string[] parts = m_formatter.GetNumberString(val);

                ret = new string[2];
                ret[0] = parts[0];
                // The units name is appended straight after the prefix text, for example "k"
                // followed by "Hz" gives "kHz".
                ret[1] = parts[1] + AttributedEnum.ToString(GetUnits(isDelta));
            }

            return ret;
        }

        /// <summary>
        /// Flags that indicate that this item should be displayed in a table.
        /// </summary>
        public virtual bool ShowInTable
        { get { return m_showInTable; } }


		#endregion

		#region Protected Members

        /// <summary>
        /// Gets the absolute value of this marker result.
        /// </summary>
        /// <param name="val">The value</param>
        /// <param name="valid">The validity of val.</param>
        protected virtual void GetValue(out double val, out bool valid)
        {
            // Base results are always invalid; derived classes override this to report a value.
            val = 0.0;
            valid = false;
        }

        /// <summary>
        /// Gets the delta value of this extended marker result.  A delta value is computed by taking this value and
        /// subtracting another specific value.
        /// </summary>
        /// <param name="val">The value</param>
        /// <param name="valid">The validity of val.</param>
        protected virtual void GetDeltaValue(out double val, out bool valid)
        {
            val = 0.0;
            valid = false;
        }

        /// <summary>
        /// Gets the units for either the value or the delta value.
        /// </summary>
        /// <param name="delta"> The value source - false means to retrieve the units for the absolute value and true means to
        /// retrieve the units for the delta value.</param>
        /// <returns></returns>
        protected virtual UnitsType GetUnits(bool delta)
        { return m_baseUnits; }

		#endregion

		#region Private Members

        private UnitsType m_baseUnits;
        private FormattedDoubleNumber m_formatter = new FormattedDoubleNumber();
        /// <summary>
        /// Protected so derived classes can return the same invalid pair.
        /// </summary>
        protected static string[] s_invalid;
        private bool m_supportsDelta;
        private bool m_showInTable;
        private string m_name;

        static ExtendedMarkerResultBase()
        {
            s_invalid = new string[] { "---", null };
        }
		#endregion
    }
}
