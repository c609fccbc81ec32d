/*
 * Adds a constructor that uses one name as both short and long name, with no digit count.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public partial class DisplayAttributes
    {
        public DisplayAttributes(string name, UnitsType baseUnits, MetricPrefix unitsPrefix, RoundMode roundMode)
        {
            Initialize(name, name, baseUnits, unitsPrefix, roundMode, 0);
        }
    }
}
