namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the spectrum analyzer measurement.
    /// </summary>
    public interface ISpectrumAnalyzerMeasurement : IMeasurement, IDisposable
    {
        /// <summary>
        /// Gets the measurement's parameters
        /// </summary>
        ISpectrumAnalyzerParameters Parameters { get; }

        /// <summary>
        /// Gets the measurement's results
        /// </summary>
        ISpectrumAnalyzerResults Results { get; }
    }
}
