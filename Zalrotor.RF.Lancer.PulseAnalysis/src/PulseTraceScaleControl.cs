using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Horizontal and vertical scale settings of the pulse trace view.
    /// </summary>
    public class PulseTraceScaleControl : ScaleControl
    {
        public IPulseTraceParameters Parameters
        {
            set
            {
                SetHorizParameters(value.HorizontalOffset, value.HorizontalScale, value.HorizontalResetScale, true);
                SetVerticalParamters(value.VerticalOffset, value.VerticalScale, value.VerticalAutoScale);
            }
        }
    }
}
