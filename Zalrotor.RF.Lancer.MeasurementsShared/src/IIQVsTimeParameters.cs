namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the parameters for time domain measurements like
    /// Time Over View, Spectrogram, Magnitude vs Time, etc
    /// </summary>
    public interface IIQVsTimeParameters :
        ISignalVsTimeParameters,
        IDefaultable
    {
        /// <summary>
        /// Gets the I trace
        /// </summary>
        ISignalVsTimeTraceParameters ITrace { get; }

        /// <summary>
        /// Gets the Q trace
        /// </summary>
        ISignalVsTimeTraceParameters QTrace { get; }
    }
}
