namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Describes one column of an editable table: its name, units, range, display rounding,
	/// whether the table is sorted on it and whether equal values may repeat.
	/// </summary>
	public class ValueInformation : IValueInformation
	{
		private bool absolute = true;
		private string displayName;
		private bool sort;
		private double minimum;
		private double maximum;
		private UnitsType units;
		private MetricPrefix unitsPrefix;
		private RoundMode roundingMode;
		private int numberDigits;
		private bool duplicatesAllowed;

		public ValueInformation(string displayName, bool sort, UnitsType units, double minimum, double maximum,
			MetricPrefix unitsPrefix, RoundMode roundingMode, int numberDigits, bool duplicatesAllowed)
		{
			this.displayName = displayName;
			this.sort = sort;
			this.units = units;
			this.minimum = minimum;
			this.maximum = maximum;
			this.unitsPrefix = unitsPrefix;
			this.roundingMode = roundingMode;
			this.numberDigits = numberDigits;
			this.duplicatesAllowed = duplicatesAllowed;
		}

		/// <summary>
		/// Takes name, units, range and rounding from a result domain.
		/// </summary>
		public ValueInformation(ArrayResultDomain domain, bool duplicatesAllowed, bool sort)
			: this(domain.Attributes.LongName, sort, domain.Attributes.BaseUnits, domain.MinimumValue, domain.MaximumValue,
				domain.Attributes.UnitsPrefix, domain.Attributes.RoundingMode, domain.Attributes.NumberRoundingDigits, duplicatesAllowed)
		{
		}

		public bool Absolute
		{
			get { return absolute; }
			set { absolute = value; }
		}

		public string DisplayName { get { return displayName; } }
		public bool Sort { get { return sort; } }
		public double Minimum { get { return minimum; } }
		public double Maximum { get { return maximum; } }
		public UnitsType Units { get { return units; } }
		public MetricPrefix UnitsPrefix { get { return unitsPrefix; } }
		public RoundMode RoundingMode { get { return roundingMode; } }
		public int NumberDigits { get { return numberDigits; } }
		public bool DuplicatesAllowed { get { return duplicatesAllowed; } }
	}
}
