namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Provides a UnitsCollection with large-value prefixes (last units are 1e3, 1e6, 1e9).
	/// </summary>
	internal class LargeValuePrefixUnits :  UnitsCollection
	{
		private UnitsItem[] items;

		/// <summary>
		/// Initializes the units collection for a specified unit-name.
		/// </summary>
		/// <param name="unitsString">The base units.</param>
		public LargeValuePrefixUnits(string unitsString)
		{
			// The array is built once here and returned by reference from GetUnitsItems, so
			// callers share it. Entries run from the base unit upward by factors of 1000.
			items = new UnitsItem[] {
                new UnitsItem(unitsString, 1.0),
                new UnitsItem("k" + unitsString, 1.0e3), 
                new UnitsItem("M" + unitsString, 1.0e6),
                new UnitsItem("G" + unitsString, 1.0e9)
            };
		}

		/// <summary>
		/// Gets the units-items.
		/// </summary>
		/// <returns>The units-items.</returns>
		public override UnitsItem[] GetUnitsItems()
		{
			return items;
		}
	}
}
