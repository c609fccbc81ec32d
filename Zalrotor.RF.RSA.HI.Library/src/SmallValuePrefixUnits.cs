namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Provides a UnitsCollection with small-value prefixes (last units are 1e-3, 1e-6, 1e-9).
	/// </summary>
	internal class SmallValuePrefixUnits :  UnitsCollection
	{
		private UnitsItem[] items;

		/// <summary>
		/// Initializes the units collection for a specified unit-name.
		/// </summary>
		/// <param name="unitsString">The base units.</param>
		public SmallValuePrefixUnits(string unitsString)
		{
			// The array is built once and shared through GetUnitsItems. Entries run from the base
			// unit downward by factors of 1000, so 1 "uV" is scaled by 1.0e-6.
			items = new UnitsItem[] {
                new UnitsItem(unitsString, 1.0),
                new UnitsItem("m" + unitsString, 1.0e-3), 
                new UnitsItem("u" + unitsString, 1.0e-6),
                new UnitsItem("n" + unitsString, 1.0e-9)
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
