namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Provides a UnitsCollection with no prefixes.
	/// </summary>
	internal class NoPrefixUnits :  UnitsCollection
	{
		private UnitsItem[] items;

		/// <summary>
		/// Initializes the units collection for a specified unit-name.
		/// </summary>
		/// <param name="unitsString">The base units.</param>
		public NoPrefixUnits(string unitsString)
		{
			// The single entry has a factor of 1.0, so values are always shown in the base unit
			// with no scaling.
			items = new UnitsItem[] {
                new UnitsItem(unitsString, 1.0)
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
