using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// This interface provides access to the trace parameters and constants
	/// of the Frequency Overview Measurement.
	/// </summary>
	public interface IFrequencyOverviewParameters
	{
		/// <summary>
		/// The frequency overview graph parameters.
		/// </summary>
		IGraphParameters Graph { get;}

		/// <summary>
		/// The frequency overview trace collection.
		/// </summary>
		IFrequencyOverviewTraces Traces { get; }

		/// <summary>
		/// The singular generic Trace Collection which contains only the spectrogram trace.
		/// </summary>
		ITraceParametersCollection GenericTraces { get; }

		/// <summary>
		/// The control parameter (normal or analysis bandwidth).
		/// </summary>
		IEnumParameter<OverviewControl> ControlParameter { get; }
	}
}
