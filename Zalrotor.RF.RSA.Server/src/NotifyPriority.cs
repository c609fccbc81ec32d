namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// StatePriority and UseDefaultStatePriority share 150, and UIPriority and UseDefaultUIPriority
	/// share 50, so these pairs are equal values and print under one name. All values fall between
	/// MinPriority 1 and MaxPriority 200, and higher numbers mean higher priority.
	/// </summary>
	public enum NotifyPriority
	{
		/// <summary>
		/// Priority used for state change notification.
		/// </summary>
		StatePriority = 150,
		/// <summary>
		/// Priority used for notifyStartState
		/// </summary>
		CutoffPriority = 100,
		/// <summary>
		/// Priority used for notification of user interface updates.
		/// </summary>
		UIPriority = 50,
		/// <summary>
		/// Maximum priority level.
		/// </summary>
		MaxPriority = 200,		
		/// <summary>
		/// Minimum priority level.
		/// </summary>
		MinPriority = 1,		
		/// <summary>
		/// Value of State priority.  State priority should be equal to the max amount of time
		/// it takes any single IDependent to change its state, or handle a onDependessChange.
		/// </summary>
		UseDefaultStatePriority = 150,
		/// <summary>
		/// Value of UI priority.  UI priority should be equal to the max amount of time
		/// it takes any single IDependent to update its UI.
		/// </summary>
		UseDefaultUIPriority = 50
	}
}
