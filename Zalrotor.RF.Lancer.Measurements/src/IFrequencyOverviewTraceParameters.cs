using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// This interface provides access to those FrequencyOverview trace parameters
	/// that have meaning outside the Trace Details Control.
	/// </summary>
	public interface IFrequencyOverviewTraceParameters : IProcessedTraceParameters
	{
		/// <summary>
		/// Access to the MultiTraceProcessing control parameter.
		/// </summary>
		IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }
	}
}
