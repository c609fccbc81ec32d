using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Shutdown interface for the RSA system ... It is used for getting plugins to terminate 
	/// when the sys ends.
	/// </summary>
	public interface ISystemShutdown
	{
		/// <summary>
		/// Raised so plugins shut themselves down.
		/// </summary>
		event EventHandler ShutYourselfDown;

		// Call this method to put the shutdown in progress.
		void ShutdownTheSystem();

		// True if shut down methods are being called.
		bool ShuttingDown {get;}

		// True if the shutdown has completed.
		bool ShutdownComplete{get;}
		/// <summary>
		/// Raised when ShutdownComplete changes.
		/// </summary>
		event EventHandler ShutdownCompleteChanged;
	}
}
