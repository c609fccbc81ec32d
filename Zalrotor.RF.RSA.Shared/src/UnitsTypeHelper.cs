namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Implemented due to the lack of static methods in the unit types enum
    /// </summary>
    public class UnitsTypeHelper
    {
        /// <summary>
        /// Gets a bool whether or not it is a log unit type
        /// </summary>
        /// <param name="units"></param>
        /// <returns></returns>
        public static bool IsLogaramithic(UnitsType units)
        {
            bool isLog = false;
            switch (units)
            {
                case UnitsType.dBuW:
                case UnitsType.dBm:
                case UnitsType.dBW:
                case UnitsType.dBc:
                case UnitsType.dBuV:
                case UnitsType.dBmV:
                case UnitsType.dBV:
                case UnitsType.dBuA:
                case UnitsType.dBuVPerMeter:
                case UnitsType.dBuAPerMeter:
                case UnitsType.dB:
                case UnitsType.dBcPerHz:
                case UnitsType.dBmPerHz:
                    isLog = true;
                    break;
                default:
                    break;
            }
            return isLog;
        }

        /// <summary>
        /// Gets a bool if it is a power measurement.
        /// </summary>
        /// <param name="units"></param>
        /// <returns></returns>
        public static bool IsPower(UnitsType units)
        {
            bool isPower = false;
            switch (units)
            {
                case UnitsType.W:
                case UnitsType.dBm:
                case UnitsType.dBW:
                case UnitsType.dBuW:
                    isPower = true;
                    break;
            }

            return isPower;
        }
    }
}
