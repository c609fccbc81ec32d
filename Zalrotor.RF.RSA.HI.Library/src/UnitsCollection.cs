using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// The unit suffixes an entry of some <see cref="UnitsType"/> may be typed with.
    /// </summary>
    public abstract class UnitsCollection
    {
        public abstract UnitsItem[] GetUnitsItems();

        /// <summary>
        /// Frequencies and rates take k/M/G, seconds, volts, amps and watts take m/u/n, all other
        /// units (dB-based, degrees, percent, ...) are typed without a prefix.
        /// </summary>
        public static UnitsCollection CreateUnitsCollection(UnitsType unitsType)
        {
            string units = AttributedEnum.ToString(unitsType);
            switch (unitsType)
            {
                case UnitsType.Hz:
                case UnitsType.SamplesPerSecord:
                    return new LargeValuePrefixUnits(units);
                case UnitsType.s:
                case UnitsType.V:
                case UnitsType.A:
                case UnitsType.W:
                    return new SmallValuePrefixUnits(units);
                default:
                    return new NoPrefixUnits(units);
            }
        }
    }
}
