using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// This interface provides access to the parameters and results
	/// of the Frequency Overview Measurement.
	/// </summary>
	public interface IFrequencyOverviewMeasurement : IMeasurement, IDisposable
	{
		/// <summary>
		/// The frequency overview parameters.
		/// </summary>
		IFrequencyOverviewParameters Parameters { get; }

		/// <summary>
		/// The frequency overview results.
		/// </summary>
		IFrequencyOverviewResults Results { get; }
	}
}
