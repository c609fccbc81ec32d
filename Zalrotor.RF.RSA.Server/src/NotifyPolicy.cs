namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// Dependency Policy for standard notification using the NotifyOnChange method.
	/// </summary>
	public enum NotifyPolicy
	{
		/// <summary>
		/// No notification
		/// </summary>
		NotifyNone = 0,
		/// <summary>
		/// Notify on change imediately
		/// </summary>
		NotifyImmediate,
		/// <summary>
		/// Notify on change after all other changes have been made.
		/// </summary>
		NotifyAll
	}
}
