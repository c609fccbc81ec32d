using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A string version of a setting
	/// </summary>
	public interface IStringSetting
	{
		/// <summary>
		/// A string setting without the IParameter base.
		/// </summary>
		string Value	{get; set;}
		event EventHandler ValueChanged;
	}
}
