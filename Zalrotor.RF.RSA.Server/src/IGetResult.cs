using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// Method used by PeakSearch, if getResult returns NULL for all results, an IResult
	/// will be derived from the limit using getLimitObject().
	/// </summary>
    public delegate IResult GetResultDelegate(string measurementId, int resultId);
}
