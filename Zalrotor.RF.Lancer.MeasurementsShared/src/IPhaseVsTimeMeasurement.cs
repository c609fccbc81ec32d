namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the phase vs time measurement.
    /// </summary>
    public interface IPhaseVsTimeMeasurement : IMeasurement, IDisposable
    {
        /// <summary>
        /// Gets the measurement's parameters
        /// </summary>
        IPhaseVsTimeParameters Parameters { get; }

        /// <summary>
        /// Gets the measurement's results
        /// </summary>
        ISignalVsTimeResults Results { get; }
    }
}
