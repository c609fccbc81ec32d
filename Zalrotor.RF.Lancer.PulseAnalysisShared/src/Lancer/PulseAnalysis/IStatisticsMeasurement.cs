using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Pulse Statistics Interface
    /// </summary>
    public interface IStatisticsMeasurement : IMeasurement, IDisposable
    {
        /// <summary>
        /// Gets a reference to the Statistics measurement parameters
        /// </summary>
        new IStatisticsParameters Parameters { get; }

        /// <summary>
        /// Gets a reference to the Statistics measurement results
        /// </summary>
        new IStatisticsResults Results { get; }
    }
}
