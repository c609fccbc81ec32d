namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the Time over view measurement.
    /// </summary>
    public interface ITimeOverviewMeasurement : IMeasurement, IDisposable
    {
        /// <summary>
        /// Gets the measurement's parameters
        /// </summary>
        ITimeOverviewParameters Parameters { get; }

        /// <summary>
        /// Gets the measurement's results
        /// </summary>
        ITimeOverviewResults Results { get; }
    }
}
