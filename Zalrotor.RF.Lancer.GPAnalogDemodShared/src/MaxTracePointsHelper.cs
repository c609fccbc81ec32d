using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Maps each MaxTracePoints choice to a point limit and whether decimation may be applied.
    /// </summary>
    public class MaxTracePointsHelper
    {
        /// <summary>
        /// Gets the info from the MaxTracePoints enum value
        /// </summary>
        /// <param name="val">The value.</param>
        /// <param name="allowDecimation">if set to <c>true</c> [enable decimate].</param>
        /// <param name="maxTracePoints">The maximum trace points.</param>
        public static void GetInfo(MaxTracePoints val, out bool allowDecimation, out int maxTracePoints)
        {
            // Defaults apply to any value outside the switch: decimation allowed with a limit of
            // one point.
            allowDecimation = true;
            maxTracePoints = 1;

            switch (val)
            {
                case MaxTracePoints.OneK:
                    maxTracePoints = 1000;
                    break;
                case MaxTracePoints.TenK:
                    maxTracePoints = 10000;
                    break;
                case MaxTracePoints.OneHundredK:
                    maxTracePoints = 100000;
                    break;
                case MaxTracePoints.OneM:
                    maxTracePoints = 1000000;
                    break;
                // NoLimit leaves maxTracePoints at 1, so callers must check allowDecimation before
                // using the count.
                case MaxTracePoints.NoLimit:
                    allowDecimation = false;
                    break;
                default:
                    break;
            }
        }
    }
}
