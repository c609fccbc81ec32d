using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// This interface provides access to the various traces as well as
	/// their parameters.
	/// </summary>
	public interface IFrequencyOverviewTraces
	{
		/// <summary>
		/// Access to the spectrogram trace.
		/// </summary>
		IFrequencyOverviewTraceParameters SpectrogramTrace { get; }
	}
}
