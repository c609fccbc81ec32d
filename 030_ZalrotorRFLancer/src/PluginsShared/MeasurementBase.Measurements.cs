using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public abstract partial class MeasurementBase
    {
        /// <summary>
        /// Gets what the markers may do on this measurement's traces (all by default).
        /// </summary>
        protected virtual AvailableMarkerCapabilities MarkerSearchSupport
        {
            get { return AvailableMarkerCapabilities.All; }
        }
    }
}
