using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// For any code that only has read-only access to a boolean parameter.
	/// </summary>
	public interface IReadOnlyBooleanParameter : IParameter
	{
		/// <summary>
		/// Read-only view; ValueChanged still reports changes made elsewhere.
		/// </summary>
		bool Value {get;} 
		event EventHandler ValueChanged;
	};
}
