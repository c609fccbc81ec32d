/*
 * Groups the two phase noise trace settings, one property each.
 */
namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    public interface IPhaseNoiseTraces
    {
        IPhaseNoiseTraceParameters Trace1 { get; }
        IPhaseNoiseTraceParameters Trace2 { get; }
    }
}
