using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface used by RSA2 GUI to interface with different 
	/// </summary>
	public interface IOutputFactory : IDisposable
	{
		/// <summary>
		/// Called once with the system object before any views are created.
		/// </summary>
		void Initialize(IRSASystem system);

		/// <summary>
		/// The viewIdentifier chooses among the entries listed in SupportedMeasurementViews.
		/// </summary>
		RSAView CreateMeasurementView(IMeasurement measurement, int viewIdentifier);

		IMeasurementViewInformation[] SupportedMeasurementViews{get;}
	}
}
