using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A search definition that consists of searches to apply to results
	/// </summary>
	public interface ISearchDefinition : IDisposable
	{
		ISearchNode[] Nodes{get;}

		/// <summary>
		/// Results from the newest search; SearchResultsChanged reports updates.
		/// </summary>
		ISearchResult[] LatestSearchResults{get;}

		/// <summary>
		/// Adds a node for the given source and operation and returns it for later removal.
		/// </summary>
		ISearchNode AddNode(ResultLimitInformation source, ISearchOperation operation);

		void RemoveNode(ISearchNode node);

		void RemoveAllNodes();

		event EventHandler NodesChanged;

		event EventHandler SearchResultsChanged;
	}
}
