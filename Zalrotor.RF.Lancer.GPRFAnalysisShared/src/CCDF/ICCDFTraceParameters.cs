using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// One distribution trace; its members are those of every savable trace.
    /// </summary>
    public interface ICCDFTraceParameters : ISavableTraceParameters
    {
    }
}
