namespace Zalrotor.RF.RSA.Shared
{
    public partial class DisplayAttributes
    {
        /// <summary>
        /// Create a new DisplayAttributes object rounded by roundMode, with no digit count given.
        /// </summary>
        public DisplayAttributes(string shortName, string longName, UnitsType baseUnits, MetricPrefix unitsPrefix, RoundMode roundMode)
        {
            Initialize(shortName, longName, baseUnits, unitsPrefix, roundMode, 0);
        }
    }
}
