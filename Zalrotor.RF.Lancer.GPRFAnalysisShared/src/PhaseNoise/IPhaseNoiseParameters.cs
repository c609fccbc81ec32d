/*
 * Holds the phase noise settings: measurement frequency with its start and stop, an integration
 * band, a carrier threshold, carrier tracking and optimization, spur excursion and marker offset,
 * display scale, two dedicated traces plus a generic trace collection, the graph, a reset flag,
 * and averaging with a count.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    public interface IPhaseNoiseParameters : IDefaultable
    {
        INumericParameter MeasurementFrequency { get; }
        INumericParameter MeasurementFrequencyStart { get; }
        INumericParameter MeasurementFrequencyStop { get; }

        INumericParameter IntegrationFrequencyStart { get; }
        INumericParameter IntegrationFrequencyStop { get; }
        INumericParameter CarrierThreshold { get; }

        IBooleanParameter TrackCarrierFrequency { get; }
        IEnumParameter<PhaseNoiseOptimization> Optimization { get; }

        INumericParameter SpurExcursion { get; }
        INumericParameter MarkerOffset { get; }

        IPhaseNoiseScaleParameters Scale { get; }
        IPhaseNoiseTraces Traces { get; }
        ITraceParametersCollection GenericTraces { get; }
        IGraphParameters Graph { get; }

        IBooleanParameter Reset { get; }
        IBooleanParameter AveragingEnable { get; }
        INumericParameter AveragingCount { get; }
    }
}
