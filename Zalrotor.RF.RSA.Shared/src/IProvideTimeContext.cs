namespace Zalrotor.RF.RSA.Shared
{
	// This interface provides the capability to group all records acquired during a "time context" set up by this interface
	public interface IProvideTimeContext
	{	// get a specific time context
		/// <summary>
		/// Looks up an existing context by its ContextId.
		/// </summary>
		ITimeContext GetTimeContext(int id);

		/// <summary>
		/// Get a handle to the control used to make set up calls for time context 
		/// </summary>
		/// <returns>the control </returns>
		ITimeContext GetTimeContextControl();
	}
}
