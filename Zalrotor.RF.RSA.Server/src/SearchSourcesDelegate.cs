using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// Delegate used by PeakSearch to get a list of result to search. Used in conjunction with getSearchresult.
	/// </summary>
    /// <returns>List of results to search from as well as their associated limits and source traces.</returns>
    public delegate ResultLimitInformation[] SearchSourcesDelegate();
}
