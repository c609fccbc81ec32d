using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A string variant of a parameter
	/// </summary>
	public interface IStringParameter : IParameter
	{
		// Properties 
		new string Value {get; set;} 

		// Defaults/Range to be added later 
		new string DefaultValue {get;}

		/// <summary>
		/// Returns a SetVal result, whereas assigning Value returns nothing to inspect.
		/// </summary>
		SetVal SetValue(string val); 

		/// <summary>
		/// The attribute picks which part of the parameter is formatted.
		/// </summary>
		string ToString(StringAttribute whichAttribute);

		string ToString(); // "eg TestName"

		// Events
		event EventHandler ValueChanged;
	}
}
