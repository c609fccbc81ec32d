namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// The public interface to the IQ vs Time measurement.
    /// </summary>
    public interface IIQVsTimeMeasurement : IGPDigitalDemodMeasurementBase
        {
        /// <summary>
        /// The IQ Vs Time parameters, which are a (BindingList) collection of IIQVsTimeParameter
        /// </summary>
        IIQVsTimeParameters Parameters { get; }

        /// <summary>
        /// The results collection of the measurement.
        /// </summary>
        IIQVsTimeResults Results { get; }
        }
    }
