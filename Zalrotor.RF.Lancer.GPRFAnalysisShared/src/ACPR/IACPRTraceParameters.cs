/*
 * Adds a multi-trace processing choice to the settings of a processed, savable trace.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
	public interface IACPRTraceParameters : IProcessedTraceParameters, ISavableTraceParameters
    {
        IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }
    }
}
