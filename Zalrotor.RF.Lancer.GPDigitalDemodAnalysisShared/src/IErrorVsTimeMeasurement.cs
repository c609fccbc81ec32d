namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// The public interface to the error vs time measurement.
    /// </summary>
    public interface IErrorVsTimeMeasurement : IGPDigitalDemodMeasurementBase
        {
        /// <summary>
        /// The error vs time parameters, which are a (BindingList) collection of IErrorVsTimeParameter
        /// </summary>
        IErrorVsTimeParameters Parameters { get; }

        /// <summary>
        /// The results collection of the measurement.
        /// </summary>
        IErrorVsTimeResults Results { get; }
        }
    }
