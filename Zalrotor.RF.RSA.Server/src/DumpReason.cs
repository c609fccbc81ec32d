namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// Used by IDependent's DumpDependencies method to determine what 
	/// type of dump is being called
	/// </summary>
	public enum DumpReason
	{
		/// <summary>
		/// DumpDependents is called
		/// </summary>
		DumpDependents,

		/// <summary>
		/// DumpDependees is called
		/// </summary>
		DumpDependees,

		/// <summary>
		/// DumpContents is called
		/// </summary>
		DumpContents,

		/// <summary>
		/// DumpHierarchy is called
		/// </summary>
		DumpHierarchy,
	}
}
