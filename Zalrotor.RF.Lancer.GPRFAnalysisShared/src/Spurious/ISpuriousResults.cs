using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Results of the spurious search: the stitched trace, the reference power, the spurs and the
    /// overall limit test.
    /// </summary>
    public interface ISpuriousResults
    {
        IWaveformResult Waveform { get; }
        IScalarResult ReferencePower { get; }
        ISpurii SpurCollection { get; }
        IPassFailResult LimitTestResult { get; }
    }
}
