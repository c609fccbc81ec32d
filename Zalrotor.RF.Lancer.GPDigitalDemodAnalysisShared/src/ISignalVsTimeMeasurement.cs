namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Interface for Signal vs Time measurement.
    /// </summary>
    public interface ISignalVsTimeMeasurement : IGPDigitalDemodMeasurementBase
        {
        /// <summary>
        /// The Signal Vs Time parameters.
        /// </summary>
        ISignalVsTimeParameters Parameters { get;}

        /// <summary>
        /// The vs time results collection.
        /// </summary>
        ISignalVsTimeResults Results { get;}
        }
    }
