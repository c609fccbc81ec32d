namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the parameters for the Density-based Persistence measurement with density trace type
    /// </summary>
    public interface IDPSATraceParameters : IProcessedTraceParameters, ISavableTraceParameters
    {
        /// <summary>
        /// Gets detection method trace parameter
        /// </summary>
        IEnumParameter<TraceDetection> Detection { get; }

        /// <summary>
        /// Gets the Multi Trace Processing parameter for this trace
        /// </summary>
        IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }
    }
}
