namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the IQ vs Time measurement.
    /// </summary>
    public interface IIQVsTimeMeasurement : IMeasurement, IDisposable
    {
        /// <summary>
        /// Gets the measurement's parameters
        /// </summary>
        IIQVsTimeParameters Parameters { get; }

        /// <summary>
        /// Gets the measurement's results
        /// </summary>
        IIQVsTimeResults Results { get; }
    }
}
