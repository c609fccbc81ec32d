using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Drop-down list bound to the histogram's vertical units.
    /// </summary>
    public class PulseStatisticsHistogramVerticalTypeControl : EnumControl<PulseStatisticsHistogramVerticalType>
    {
    }
}
