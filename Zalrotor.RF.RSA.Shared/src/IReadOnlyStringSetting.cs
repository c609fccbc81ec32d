using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A variation of the IReadOnlyStringSetting except that it doesn't derive from IParameter
	/// </summary>
	public interface IReadOnlyStringSetting
	{
		/// <summary>
		/// Same as IStringSetting, but without a setter.
		/// </summary>
		string Value	{get;}

		event EventHandler ValueChanged;
	};	
}
