/*
 * Exposes ACPR results: a per-channel power looked up by name, the reference power, the spectrum
 * trace, and the actual RBW.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public interface IACPRResults
    {   
        IScalarResult GetChannelPower(string name);
        IScalarResult ReferencePower { get; }
        IWaveformResult SpectrumTrace { get; }
        IScalarResult ActualResolutionBandwidth { get; }
    }
}
