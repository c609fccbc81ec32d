using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// Delegate used by PeakSearch to create a search operation.
	/// </summary>
	/// <param name="searchOpTypeName">Type of search operation to create.</param>
    /// <param name="output">Output instance to bind to the operation.</param>
    public delegate ISearchOperationInternal CreateSearchOperationDelegate(string searchOpTypeName, string output);
}
