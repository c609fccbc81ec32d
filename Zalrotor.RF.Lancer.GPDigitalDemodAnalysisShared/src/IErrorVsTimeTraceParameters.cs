using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Parameters of the trace of an error vs time display (EVM, magnitude error, phase error).
    /// </summary>
    public interface IErrorVsTimeTraceParameters : ITraceParameters
    {
    }
}
