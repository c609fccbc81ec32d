namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// The public interface to the IQ constellation diagram measurement.
    /// </summary>
    public interface IIQDiagramMeasurement : IGPDigitalDemodMeasurementBase
        {
        /// <summary>
        /// The IQ diagram parameters, which are a (BindingList) collection of IIQDiagramParameter
        /// </summary>
        IIQDiagramParameters Parameters { get; }

        /// <summary>
        /// The results collection of the measurement.
        /// </summary>
        IIQDiagramResults Results { get; }
        }
    }
