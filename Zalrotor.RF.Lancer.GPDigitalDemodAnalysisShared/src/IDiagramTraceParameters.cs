using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Parameters of one trace of a diagram (eye, trellis, IQ diagram); the trace can be saved and recalled.
    /// </summary>
    public interface IDiagramTraceParameters : ISavableTraceParameters
    {
    }
}
