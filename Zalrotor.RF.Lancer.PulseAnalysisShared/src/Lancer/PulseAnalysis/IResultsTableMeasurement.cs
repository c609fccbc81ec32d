using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Pulse ResultsTable Interface
    /// </summary>
    public interface IResultsTableMeasurement : IMeasurement, IDisposable
    {
        /// <summary>
        /// Gets a reference to the ResultsTable measurement parameters
        /// </summary>
        new IResultsTableParameters Parameters { get; }

        /// <summary>
        /// Gets a reference to the ResultsTable measurement results
        /// </summary>
        new IResultsTableResults Results { get; }
    }   
}
