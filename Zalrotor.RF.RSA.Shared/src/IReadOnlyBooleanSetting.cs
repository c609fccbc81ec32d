using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A variation of IReadOnlyBooleanParameter that doesn't derive from IParameter
	/// </summary>
	public interface IReadOnlyBooleanSetting
	{
		/// <summary>
		/// Same members as IReadOnlyBooleanParameter, but without the IParameter base.
		/// </summary>
		bool Value {get;} 
		event EventHandler ValueChanged;
	};
}
