namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// All parameters in the system must use this as a base object, either directly by implementation, 
	/// or signifying that this type is required. If derived from here a parameter is qualified to have 
	/// the standard translations.
	/// </summary>
	public interface IParameter : IDisposed2, IDefaultable
	{
		// Properties 
		
		// Short name description of the parameter
		string ShortName
		{
			// Used where space is short; LongName gives the fuller label.
			get;
		}

		// Long Name description of the parameter
		string LongName
		{
			// Shown where a full description of the parameter fits.
			get;
		} 

		// Operations that support different string representations of the value
		string[] ToStrings();

	}

}
