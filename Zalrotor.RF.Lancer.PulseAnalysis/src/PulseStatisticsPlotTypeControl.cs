using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Drop-down list bound to the statistics plot type.
    /// </summary>
    public class PulseStatisticsPlotTypeControl : EnumControl<PulseStatisticsPlotType>
    {
    }
}
