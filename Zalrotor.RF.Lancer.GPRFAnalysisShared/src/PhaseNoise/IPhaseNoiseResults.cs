/*
 * Exposes the phase noise results as a result collection: two traces plus carrier power, frequency
 * error, phase noise, total and random jitter, and residual FM.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    public interface IPhaseNoiseResults: IResultCollection
    {
        IWaveformResult Trace1 { get; }
        IWaveformResult Trace2 { get; }
        
        IScalarResult CarrierPower { get; }
        IScalarResult FrequencyError { get; }
        IScalarResult PhaseNoise { get; }
        IScalarResult TotalJitter { get; }
        IScalarResult RandomJitter { get; }
        IScalarResult ResidualFM { get; }
    }
}
