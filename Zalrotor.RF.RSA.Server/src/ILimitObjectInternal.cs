using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// Internal interface for limit objects.
	/// </summary>
	internal interface ILimitObjectInternal : ILimitObject
	{        
        /// <summary>
        /// Defines behavior for performing the limit's operation
        /// </summary>
        /// <param name="source">
        /// IResult that this IDependent is dependent upon and is the data source of operation
        /// </param>
        /// <returns>Returns result of the operation</returns>
	    ISearchResult[] Operation(IResult source);
	}
}
