using System;
namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Defines the interface for accessing sources from a search definition
	/// </summary>
	public interface ISearchSources
	{
		/// <summary>
		/// The results that searches can run on.
		/// </summary>
		IResult [] Sources{get;}

		event EventHandler SourcesChanged;
	}
}
