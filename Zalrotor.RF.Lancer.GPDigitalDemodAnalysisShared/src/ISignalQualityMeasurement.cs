namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Interface for the signal quality measurement.
    /// </summary>
    public interface ISignalQualityMeasurement : IGPDigitalDemodMeasurementBase
        {
        /// <summary>
        /// The Signal Quality results collection.
        /// </summary>
        ISignalQualityResults Results { get; }
        }
    }
