using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Parameters of one trace of a signal vs time display (IQ, frequency deviation); the trace can be saved and recalled.
    /// </summary>
    public interface ISignalVsTimeTraceParameters : ISavableTraceParameters
    {
    }
}
