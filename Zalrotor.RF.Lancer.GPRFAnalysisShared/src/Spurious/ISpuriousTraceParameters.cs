using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// The spurious trace: a savable processed trace with multi-trace processing.
    /// </summary>
    public interface ISpuriousTraceParameters : IProcessedTraceParameters, ISavableTraceParameters
    {
        IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }
    }
}
