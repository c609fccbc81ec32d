namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Describes the object that holds the constellation parameters.
    /// </summary>
    public interface IConstellationParameters
    {
        /// <summary>
        /// Gets the graph settings.
        /// </summary>
        IGraphParameters Graph { get; }

        /// <summary>
        /// Gets the object that controls experimental trace settings
        /// </summary>
        IConstellationTraces TraceSettings { get; }

        /// <summary>
        /// Gets the collection of saved experimental traces
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }

        /// <summary>
        /// Gets the constellation multiplier used when computing the location of constellation points
        /// for M-ary PSK modulation types.
        /// </summary>
        IEnumParameter<GPConstellationPhaseMultiplier> ConstellationPhaseMultiplier { get; }
    }

}//end namespace
