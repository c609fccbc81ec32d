namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Base class for all digital demod measurements, which contains the shared parameters
    /// </summary>
    public interface IGPDigitalDemodMeasurementBase
        {
        /// <summary>
        /// Gets the shared parameters.
        /// </summary>
        /// <value>The shared parameters.</value>
        IGPDigitalDemodParameters SharedParameters { get;}
        }
    }
