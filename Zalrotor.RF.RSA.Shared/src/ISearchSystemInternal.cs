/*
 * Extends the public search system with the analysis id, a reference frequency, result lookup,
 * operation creation by type name and output, and match actions.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
	public interface ISearchSystemInternal : ISearchSystem
	{
		Identifier AnalysisId{get;} 
		INumericParameter ReferenceFrequency{get;}
		/// <summary>
		/// The returned object is the handle later passed to Unsubscribe.
		/// </summary>
		object Subscribe(object item, string eventName, 
			EventHandler handler, bool initialize);
		void Unsubscribe(object subscription);
		IResult GetResult(string measurementId, int resultId);
		ISearchOperationInternal CreateSearchOperation(string searchOpTypeName,
			string searchOutput);
		void PerformMatchActions(ISearchResult[] matches);
	}
}
