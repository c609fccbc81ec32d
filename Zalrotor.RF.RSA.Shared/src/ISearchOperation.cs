using System;
namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface that implements a search operation for a result
	/// </summary>
	/// <remarks>Operation has an associated result.  The only two 
	/// operations right now are based on limit result values 
	/// PassFailSearchOperation and ScalarSearchOperation</remarks> 
	public interface ISearchOperation : IDisposable
	{
		// Returns the output string.
		// The output string encodes the result name and the 
		// search operation type name.
		// resultName specific:operationTypeName specific
		// "Spectrum:Mask, Spectrum:Stop, Spectrum.Start"
		string Output
		{
			get;
		}
		// Only scalar results currently can be set by this		
		string DisplayName{get;}

		ILimitObject LimitObject{get;}
		event EventHandler OutputChanged;
	}
}
