using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Results specific to the IQ Vs Time measurement.
    /// </summary>
    public interface IIQVsTimeResults : ISignalVsTimeResults
        {
        /// <summary>
        /// Result trace for the I component of the vs time result.
        /// </summary>
        IWaveformResult ITrace { get; }

        /// <summary>
        /// Result trace for the Q component of the vs time result.
        /// </summary>
        IWaveformResult QTrace { get; }

        /// <summary>
        /// (read-only) The removed Q offer of the specified modulation type.
        /// </summary>
        IBooleanParameter IsRemovedQOffset { get; }
        }
    }
