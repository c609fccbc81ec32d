using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <remarks>
    /// To avoid cyclical dependency on RSA.Server project PulseMeasurement derived
    /// from MeasurementFacade and duplicates some of the code of MeasurementBase.
    /// </remarks>
    public abstract class PulseMeasurementBase : MeasurementFacade, IPulseMeasurementBase
    {
        /// <summary>
        /// Only forwards the system to the facade; all pulse state is reached through
        /// Implementation.
        /// </summary>
        public PulseMeasurementBase(IRSASystem system) : base(system)
        {
        }

        /// <remarks>
        /// Provides access to the shared parameter instance of the measurement
        /// instance regardless of whether the actual measurement is the
        /// AnalysisManager.Primary.
        /// </remarks>
        public IPulseParameters SharedParameters
        {
            get
            {
                PulseMeasurement impl = Implementation as PulseMeasurement;
                // Null when Implementation is not a PulseMeasurement, so callers must check before
                // use.
                return (impl != null) ? impl.Parameters : null;
            }
        }
    }
}
