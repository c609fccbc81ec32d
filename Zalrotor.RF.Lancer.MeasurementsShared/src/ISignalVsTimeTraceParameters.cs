namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the parameters for time domain trace parameters for measurements like
    /// Time Over View, Spectrogram, Magnitude vs Time, etc
    /// </summary>
    public interface ISignalVsTimeTraceParameters : 
        IProcessedTraceParameters,
        ISavableTraceParameters
    {
        /// <summary>
        /// Gets the Multi Trace Processing parameter for this trace
        /// </summary>
        IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }

        /// <summary>
        /// Gets the detection parameters for this trace
        /// </summary>
        IEnumParameter<TraceDetection> Detection { get; }
    }
}
