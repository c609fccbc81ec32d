using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A helper class that specifies display attributes such as formatting info for remoted measurement data
	/// </summary>
    [Serializable]
	public partial class DisplayAttributes
	{
		#region Public Members

		/// <summary>
		/// The short name of the database limit result.
		/// </summary>
        public string ShortName;

		/// <summary>
		/// The long name of the database limit result.
		/// </summary>
        public string LongName;

		/// <summary>
		/// The units that measurement results are returned in if none of the photonic units are defined
		/// </summary>
        public UnitsType BaseUnits;

		/// <summary>
		/// The actual measurement results value multiplier, used to compute the photonic units value.
		/// For example: 0.001 for poise
		/// </summary>
        public MetricPrefix UnitsPrefix;

		/// <summary>
		/// Enumerated value that indicates how to round a result value, either
		/// to a specific number of significant digits or a specific number of
		/// decimal places.
		/// </summary>
        public RoundMode RoundingMode;

		/// <summary>
		/// The number of digits in the rounded result.  For example 4.  This is the number of 
		/// significant digits if the RoundingMode is RoundMode.Significant,
		/// and 5 -> 4.00000, or the number of decimal digits after
		/// the decimal if the RoundingMode is RoundMode.Decimal.  For example 3 -> 4.000
		/// </summary>
        public int NumberRoundingDigits;

		/// <summary>
		/// Create a new DisplayAttributes object.
		/// </summary>
		/// <param name="shortName"> The short name of the database limit result.</param>
		/// <param name="longName"> The long name of the database limit result.</param>
		/// <param name="baseUnits">The units that measurement results are returned in if none of the photonic units are defined</param>
		/// <param name="unitsPrefix">The actual measurement results value multiplier, used to compute the photonic units value.
		/// For example: 0.001 for poise</param>
		/// <param name="roundMode">Enumerated value that indicates how to round a result value, either
		/// to a specific number of significant digits or a specific number of
		/// decimal places.</param>
		/// <param name="numDigits">The number of digits in the rounded result.  For example 4.  This is the number of 
		/// significant digits if the RoundingMode is RoundMode.Significant,
		/// and 5 -> 4.00000, or the number of decimal digits after
		/// the decimal if the RoundingMode is RoundMode.Decimal.  For example 3 -> 4.000</param>
        public DisplayAttributes(string shortName, string longName, UnitsType baseUnits, MetricPrefix unitsPrefix, 
            RoundMode roundMode, int numDigits)
        {
            Initialize(shortName, longName, baseUnits, unitsPrefix, roundMode, numDigits);
        }

		/// <summary>
		/// Create a new DisplayAttributes object.
		/// </summary>
		/// <param name="shortName"> The short name of the database limit result.</param>
		/// <param name="longName"> The long name of the database limit result.</param>
		/// <param name="baseUnits">The units that measurement results are returned in if none of the photonic units are defined</param>
		/// <param name="unitsPrefix">The actual measurement results value multiplier, used to compute the photonic units value.
		/// For example: 0.001 for poise</param>
        public DisplayAttributes(string shortName, string longName, UnitsType baseUnits, MetricPrefix unitsPrefix)
        {
            Initialize(shortName, longName, baseUnits, unitsPrefix, RoundMode.None, 0);
        }

		/// <summary>
		/// Create a new DisplayAttributes object.
		/// </summary>
		/// <param name="shortName"> The short name of the database limit result.</param>
		/// <param name="longName"> The long name of the database limit result.</param>
		/// <param name="baseUnits">The units that measurement results are returned in if none of the photonic units are defined</param>
        public DisplayAttributes(string shortName, string longName, UnitsType baseUnits)
        {
            Initialize(shortName, longName, baseUnits, MetricPrefix.None, RoundMode.None, 0);
        }

		/// <summary>
		/// Create a new DisplayAttributes object.
		/// </summary>
		/// <param name="shortName"> The short name of the database limit result.</param>
		/// <param name="longName"> The long name of the database limit result.</param>
        public DisplayAttributes(string shortName, string longName)
        {
            Initialize(shortName, longName, UnitsType.None, MetricPrefix.None, RoundMode.None, 0);
        }

		/// <summary>
		/// Create a new DisplayAttributes object.
		/// </summary>
		/// <param name="name">Both the short name and the long name of the database limit result.</param>
		/// <param name="baseUnits">The units that measurement results are returned in if none of the photonic units are defined</param>
		/// <param name="unitsPrefix">The actual measurement results value multiplier, used to compute the photonic units value.
		/// For example: 0.001 for poise</param>
		/// <param name="roundMode">Enumerated value that indicates how to round a result value, either
		/// to a specific number of significant digits or a specific number of
		/// decimal places.</param>
		/// <param name="numDigits">The number of digits in the rounded result.  For example 4.  This is the number of 
		/// significant digits if the RoundingMode is RoundMode.Significant,
		/// and 5 -> 4.00000, or the number of decimal digits after
		/// the decimal if the RoundingMode is RoundMode.Decimal.  For example 3 -> 4.000</param>
        public DisplayAttributes(string name, UnitsType baseUnits, MetricPrefix unitsPrefix, RoundMode roundMode, int numDigits)
        {
            Initialize(name, name, baseUnits, unitsPrefix, roundMode, numDigits);
        }

		/// <summary>
		/// Create a new DisplayAttributes object.
		/// </summary>
		/// <param name="name">Both the short name and the long name of the database limit result.</param>
		/// <param name="baseUnits">The units that measurement results are returned in if none of the photonic units are defined</param>
		/// <param name="unitsPrefix">The actual measurement results value multiplier, used to compute the photonic units value.
		/// For example: 0.001 for poise</param>
        public DisplayAttributes(string name, UnitsType baseUnits, MetricPrefix unitsPrefix)
        {
            Initialize(name, name, baseUnits, unitsPrefix, RoundMode.None, 0);
        }

		/// <summary>
		/// Create a new DisplayAttributes object.
		/// </summary>
		/// <param name="name">Both the short name and the long name of the database limit result.</param>
		/// <param name="baseUnits">The units that measurement results are returned in if none of the photonic units are defined</param>
		
        public DisplayAttributes(string name, UnitsType baseUnits)
        {
            Initialize(name, name, baseUnits, MetricPrefix.None, RoundMode.None, 0);
        }

		/// <summary>
		/// Create a new DisplayAttributes object.
		/// </summary>
		/// <param name="name">Both the short name and the long name of the database limit result.</param>
		
        public DisplayAttributes(string name)
        {
            Initialize(name, name, UnitsType.None, MetricPrefix.None, RoundMode.None, 0);
        }

		/// <summary>
		/// Create a copy of the given DisplayAttributes object.
		/// </summary>
		/// <param name="attr"> The DisplayAttributes object to copy into this new one.</param>
		public DisplayAttributes(DisplayAttributes attr)
        {
            // Field-by-field copy; the names are strings and the rest are enums and int, so the
            // copy shares no state that can be changed.
            Initialize(attr.ShortName, attr.LongName, attr.BaseUnits, attr.UnitsPrefix, attr.RoundingMode, attr.NumberRoundingDigits);
        }

		/// <summary>
		/// returns a object populated with the typical values for log, non log, and currPow in three members
		/// to simplify the setup of this data for typical measurements
		/// </summary>
		/// <param name="name">name of the data</param>
		/// <param name="units">units of the data</param>
		/// <param name="numDecimalDigits">number of digits after the decimal to show (typically 3, 2 is good if you don't want 10.500, display 10.5</param>
		/// <returns>returns a "smart" DisplayAttributes object</returns>
        public static DisplayAttributes GetDefault(string name, UnitsType units, int numDecimalDigits)
        {
            // Logarithmic units never get a metric prefix, because a prefix has no meaning on a
            // decibel value.
            DisplayAttributes temp = null;
            if (UnitsTypeHelper.IsLogaramithic(units))
            {
                temp = new DisplayAttributes(name, units, MetricPrefix.None, RoundMode.Decimal, numDecimalDigits);
            }
            else
            {
                // These units show plain numbers without prefix scaling; every other linear unit
                // lets the prefix be chosen automatically.
                switch (units)
                {
                    case UnitsType.deg:
                    case UnitsType.Percent:
                    case UnitsType.None:
                    case UnitsType.Sym:
                    case UnitsType.Samples:
                    case UnitsType.SamplesPerSecord:
                    case UnitsType.min:
                        temp = new DisplayAttributes(name, units, MetricPrefix.None, RoundMode.Decimal, numDecimalDigits);
                        break;
                    default:
                        temp = new DisplayAttributes(name, units, MetricPrefix.Auto, RoundMode.Decimal, numDecimalDigits);
                        break;
                }
            }
            return temp;
        }

		/// <summary>
		/// Returns a object populated with the typical values for log, non log, and currPow in three members
		/// to simplify the setup of this data for typical measurements.  Uses 3 decimal digits for the noralized values
		/// </summary>
		/// <param name="name">name of the data</param>
		/// <param name="units">units of the data</param>
		/// <returns>returns a "smart" DisplayAttributes object</returns>
        public static DisplayAttributes GetDefault(string name, UnitsType units)
        {
            return GetDefault(name, units, 3);
        }

		/// <summary>
		/// Defines a default log units display format for a limit
		/// </summary>
        public static DisplayAttributes LogUnitsAttributes
        {
            get { return s_log; }
        }

		/// <summary>
		/// Defines a default non log units display format for a limit
		/// </summary>
        public static DisplayAttributes NonLogUnitsAttributes
        {
            get { return s_nonLog; }
        }
		#endregion

		#region Private Functions
        static DisplayAttributes()
        {
            // Shared static instances; their public fields can be written, and any change is seen
            // by every caller that uses them.
            s_log = new DisplayAttributes(String.Empty, UnitsType.None, MetricPrefix.None, RoundMode.Decimal, 2);
            // Non-log defaults round to 3 significant digits with an automatic prefix, whereas log
            // defaults use 2 decimal places.
            s_nonLog = new DisplayAttributes(String.Empty, UnitsType.None, MetricPrefix.Auto, RoundMode.Significant, 3);
        }

		void Initialize(string shortName, string longName, UnitsType baseUnits, MetricPrefix unitsPrefix,
			RoundMode roundMode, int numDigits)
		{
            ShortName = shortName;
            LongName = longName;
            BaseUnits = baseUnits;
            UnitsPrefix = unitsPrefix;
            RoundingMode = roundMode;
            NumberRoundingDigits = numDigits;
		}

        private static DisplayAttributes s_nonLog;
        private static DisplayAttributes s_log;
		#endregion
	}
}
