/*
 * Result trace settings that add multi-trace processing and detection choices to the processed,
 * savable trace contract.
 */
namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    using Zalrotor.RF.RSA.Shared;
    public interface IAnalogDemodVsTimeTraceParameters : IProcessedTraceParameters, ISavableTraceParameters, ITraceParameters
    {       
        IEnumParameter<TraceProcessing> MultiTraceProcessing {get;}
        IEnumParameter<TraceDetection> Detection {get;}
    }
}
