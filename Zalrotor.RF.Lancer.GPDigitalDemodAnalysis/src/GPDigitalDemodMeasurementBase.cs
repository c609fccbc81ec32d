/*
 * Exposes the measurement's shared parameters through the public measurement facade, when the
 * facade wraps the concrete GP digital demod measurement.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Public base to GPDigitalDemodMeasurement
    /// </summary>
    public abstract class GPDigitalDemodMeasurementBase : MeasurementFacade,
                                                        IGPDigitalDemodMeasurementBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="system">RSAShared IRSASystem object</param>
        public GPDigitalDemodMeasurementBase(IRSASystem system)
            : base(system)
        {
        }

        /// <summary>
        /// GP Analysis Shared Parameters Property
        /// </summary>
        public IGPDigitalDemodParameters SharedParameters
        {
            get
            {
                // Any other kind of implementation, or a null one, gives null. Callers must allow
                // for a null result.
                GPDigitalDemodMeasurement measurement =
                    Implementation as GPDigitalDemodMeasurement;
                if (measurement != null)
                {
                    return measurement.Parameters;
                }
                return null;
            }
        }
    }
}
