namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// The public interface to the Trellis Diagram measurement.
    /// </summary>
    public interface ITrellisDiagramMeasurement : IGPDigitalDemodMeasurementBase
        {
        /// <summary>
        /// The trellis diagram parameters
        /// </summary>
        ITrellisDiagramParameters Parameters { get; }

        /// <summary>
        /// The results collection of the measurement.
        /// </summary>
        ITrellisDiagramResults Results { get; }
        }
    }
