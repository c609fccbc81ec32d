/*
 * Exposes the OBW results as a result collection: the trace, an OBW result and an x dB bandwidth
 * result, the frequency error, and the actual RBW.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    public interface IOBWResults: IResultCollection
    {
        IWaveformResult Trace { get; }
        IBWResult OBW { get; }
        IBWResult xDBBW { get; }

        IScalarResult FrequencyError { get; }
        IScalarResult ActualResolutionBandwidth { get; }
    }
}
