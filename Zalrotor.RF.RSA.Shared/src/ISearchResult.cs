using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A search result is the result of a search operation on a result to find matching traces
	/// </summary>
	public interface ISearchResult : IComparable<ISearchResult>
	{
		ISearchContext[] Matches{get;}
		ResultLimitInformation Source{get;}
		/// <summary>
		/// An id for this result; ISearchResult is comparable so results can be sorted.
		/// </summary>
		int Identifier{get;}
	}
}
