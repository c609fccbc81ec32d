/*
 * Extends a processed, savable trace's settings with multi-trace processing, a detection choice,
 * and smoothing that is switched on and given a count.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    public interface IPhaseNoiseTraceParameters : IProcessedTraceParameters, ISavableTraceParameters
    {
        IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }
        IEnumParameter<TraceDetection> Detection { get; }
        IBooleanParameter SmoothingEnable { get; }
        INumericParameter SmoothingCount { get; }
    }
}
