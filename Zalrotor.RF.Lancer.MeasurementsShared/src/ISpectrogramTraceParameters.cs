namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to spectrogram spectrum trace parameters
    /// </summary>
    public interface ISpectrogramTraceParameters : IProcessedTraceParameters, ISavableTraceParameters
    {
        /// <summary>
        /// Gets the Processing parameter for this trace
        /// </summary>
        IEnumParameter<TraceProcessing> Processing { get; }

        /// <summary>
        /// Gets the Detection Parameter
        /// </summary>
        IEnumParameter<TraceDetection> Detection { get; }

        /// <summary>
        /// Gets the update time
        /// </summary>
        INumericParameter UpdateTime { get; }
    }
}
