using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Horizontal and vertical scale settings of the statistics view.
    /// </summary>
    public class StatisticsScaleControl : ScaleControl
    {
        public IStatisticsParameters Parameters
        {
            set
            {
                SetHorizParameters(value.HorizontalOffset, value.HorizontalScale, value.HorizontalResetScale, true);
                SetVerticalParamters(value.VerticalOffset, value.VerticalScale, value.VerticalAutoScale);
            }
        }
    }
}
