using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Public interface for accessing the search system.  Only allows 
	/// get access to search result sources, search operations and the 
	/// current search definition
	/// </summary>
	public interface ISearchSystem
	{
		ResultLimitInformation[] Sources
		{
			get;
		}
		ISearchDefinition CurrentSearch
		{
			get;
		}
		/// <summary>
		/// Returns the operations that can be used on the given source.
		/// </summary>
		ISearchOperation[] GetOperations(ResultLimitInformation source);
		IBooleanParameter SearchEnabled { get;}

		ISearchActions SearchActions { get;}

		event EventHandler SourcesChanged;
	}
}
