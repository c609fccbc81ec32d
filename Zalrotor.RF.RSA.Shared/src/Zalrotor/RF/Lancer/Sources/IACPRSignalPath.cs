using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Interface to control the signal path for ACPR
    /// </summary>
    public interface IACPRSignalPath : IRFInputSourceSignalPath
    {
        /// <summary>
        /// Sets a value indicating whether [use noise correction].
        /// </summary>
        /// <value><c>true</c> if [use noise correction]; otherwise, <c>false</c>.</value>
        bool UseNoiseCorrection
        {
            // Write-only. Callers cannot read these flags back through this interface and must
            // keep any state they need.
            set;
        }

        /// <summary>
        /// Sets a value indicating whether [configure to acquire noise].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [configure to acquire noise]; otherwise, <c>false</c>.
        /// </value>
        bool ConfigureToAcquireNoise
        {
            set;
        }

        /// <summary>
        /// Sets a value indicating whether [optimize dynamic range].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [optimize dynamic range]; otherwise, <c>false</c>.
        /// </value>
        bool OptimizeDynamicRange
        {
            // Like the other flags here, this only configures the signal path.
            set;
        }

        /// <summary>
        /// Sets a value indicating whether [needs wideband acq].
        /// </summary>
        /// <value><c>true</c> if [needs wideband acq]; otherwise, <c>false</c>.</value>
        bool NeedsWidebandAcq
        {
            // Set when the ACPR measurement needs a wideband acquisition; it cannot be read back
            // here.
            set;
        }
    }
}
