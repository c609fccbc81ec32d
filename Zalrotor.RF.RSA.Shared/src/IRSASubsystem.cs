using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface that subsystems of the RSA software must implement. The methods within are called
	/// at various points in the startup sequence as determined by the CreationOffset().
	/// All subsystems must provide a unique name that will be used to find this subsystem in the 
	/// subsystem collection ( see SubsystemObjects() 
	/// </summary>
	public interface IRSASubsystem
	{
		/// <summary>
		/// Called in CreationOrder sequence during system startup; returns false on failure.
		/// </summary>
		bool Startup(IRSASystem system);
		/// <summary>
		/// Called when the system shuts down; returns false on failure.
		/// </summary>
		bool Shutdown(IRSASystem system);
		// True if in the initial state
		bool StartupCompleted{get;} 
		/// <summary>
		/// Raised when StartupCompleted changes, so other subsystems can wait for this one.
		/// </summary>
		event EventHandler StartupCompletedChanged;
		// Get the offset when this object should be created ( use to figure out when Startup methods are called ) 
		int CreationOrder{get;}
		// Name of this subsystem
		string Name{get;}
	};
}
