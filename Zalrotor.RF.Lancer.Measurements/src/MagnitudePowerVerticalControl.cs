using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Vertical controls of the Amplitude vs Time view.
    /// </summary>
    public class MagnitudePowerVerticalControl : PowerVerticalControl
    {
        public IMagnitudeVsTimeParameters Parameters
        {
            set { SetParameters(value.TopOfGraph, value.BottomOfGraph, value.dBPerDiv, value.PowerUnits); }
        }
    }
}
