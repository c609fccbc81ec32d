using System.Linq;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// State of loading phase and frequency offset from a marker, used by both PI parameters.
    /// </summary>
    public enum LoadFromMarkerPIStatusType
    {
        /// <summary>
        /// ready to load the phase and freq offset
        /// </summary>
        Waite,
        /// <summary>
        /// Requested to load the phase and freq offset
        /// </summary>
        Requested,
        /// <summary>
        /// the phase and freq offset are not avaiable
        /// </summary>
        NotAvailable,
        /// <summary>
        /// the phase and freq offset are loaded from marker
        /// </summary>
        Done
    }
}
