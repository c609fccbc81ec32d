/*
 * One matched span of a search, with name, bounds, timestamps and annotation; contexts can be
 * ordered.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
	public interface ISearchContext : IComparable<ISearchContext>
	{
		string Name{get;}
		double Begin{get;}
		double End{get;}
		TimeStamp BeginTimestamp{get;}
		TimeStamp EndTimestamp{get;}
		string Annotation{get;}
		string ToString();
	}
}
