namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the magnitude vs time measurement.
    /// </summary>
    public interface IMagnitudeVsTimeMeasurement : IMeasurement, IDisposable
    {
        /// <summary>
        /// Gets the measurement's parameters
        /// </summary>
        IMagnitudeVsTimeParameters Parameters { get; }

        /// <summary>
        /// Gets the measurement's results
        /// </summary>
        IMagnitudeVsTimeResults Results { get; }
    }
}
