using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Vertical scale controls beside the statistics plot.
    /// </summary>
    public class StatisticsVerticalControl : PowerVerticalControl
    {
        public IStatisticsParameters Parameters
        {
            set { SetParameters(value.TopOfGraph, value.BottomOfGraph, value.dBPerDiv, value.PowerUnits); }
        }
    }
}
