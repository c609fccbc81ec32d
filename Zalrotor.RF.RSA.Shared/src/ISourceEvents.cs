using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Events that inform an analysis its time to do something 
	/// </summary>
    /// <remarks>This object is created by the source to pass to the analysis attached to the source.</remarks>
	/// ISource must return such an object to a requesting entity
	public interface ISourceEvents
	{	// Used by a source to request an analysis to run
		/// <summary>
		/// Raised by the source when the analysis should start.
		/// </summary>
		event EventHandler RunStarted;

		// Used by a source to signal that the analysis should look at new data
		event EventHandler DataReady;

		// The analysis can request the source to stop, so this event is meaningless
		event EventHandler RunStopped; 
	};
}
