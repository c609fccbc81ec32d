namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to an Generic SignalVsTime Measurement
    /// </summary>
    public interface ISignalVsTimeMeasurement : IMeasurement, IDisposable
    {
        /// <summary>
        /// Gets the measurement's parameters
        /// </summary>
        ISignalVsTimeParameters Parameters { get; }

        /// <summary>
        /// Gets the measurement's results
        /// </summary>
        ISignalVsTimeResults Results { get; }
    }
}
