/*
 * Adds to savable trace settings a processed-trace count, the current trace number, and reset and
 * counted-processing switches.
 */
namespace Zalrotor.RF.RSA.Shared
{
	public interface IProcessedTraceParameters : ISavableTraceParameters
	{
		INumericParameter NumberOfProcessedTraces{get;}
		INumericParameter CurrentProcessedTraceNumber{get;}
		IBooleanParameter ResetProcessing{get;}
		IBooleanParameter EnableCountedTraceProcessing{get;}

	}
}
