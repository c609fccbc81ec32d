namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the Spectrogram measurement.
    /// </summary>
    public interface ISpectrogramMeasurement : IMeasurement, IDisposable
    {
        /// <summary>
        /// Gets the measurement's parameters
        /// </summary>
        ISpectrogramParameters Parameters { get; }

        /// <summary>
        /// Gets the measurement's results
        /// </summary>
        ISpectrogramResults Results { get; }
    }
}
