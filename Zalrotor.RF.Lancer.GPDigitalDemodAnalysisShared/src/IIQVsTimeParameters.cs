using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Configuration parameters for the IQ Vs Time measurement.
    /// </summary>
    public interface IIQVsTimeParameters : ISignalVsTimeParameters
        {
        /// <summary>
        /// Parameters for the I trace.
        /// </summary>
        ISignalVsTimeTraceParameters ITrace { get; }

        /// <summary>
        /// Parameters for the Q trace.
        /// </summary>
        ISignalVsTimeTraceParameters QTrace { get; }
        }
    }
