/*
 * Extends a search operation with its target result, a set-only link to the search system,
 * applicability tests, running against a result, XML save and restore, cloning and output changes.
 */
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	public interface ISearchOperationInternal : ISearchOperation
	{
		/// <summary>
		/// The result to do the operation to
		/// </summary>
		IResult Result
		{
			get;
			set;
		}
		ISearchSystemInternal SearchSystem
		{
			set;
		}
		
		bool ApplicableToSource(ResultLimitInformation source);
		ISearchResult[] Operation(IResult source);
		void Save(XmlWriter writer);
		void Restore(XmlReader reader);
		ISearchOperationInternal Clone();
		bool ChangeOutput(string newOutput);
	}
}
