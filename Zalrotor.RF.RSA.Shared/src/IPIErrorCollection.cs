namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Collection of PIErrors
	/// </summary>
	public interface IPIErrorCollection
	{
		/// <summary>
		/// Returns the PIErrorAttribute for the given error number
		/// </summary>
		/// <param name="errorNumber">Error number to get attribute for. Should be LESS THAN 500</param>
		/// <returns>PIErrorAttribute if error number is located in the collection, 
		/// PIErrorAttribute.Undefined() otherwise</returns>
		PIErrorAttribute GetError(int errorNumber);

		/// <summary>
		/// The number to return in a fatal error. 
		/// </summary>
		int FatalErrorNumber
		{
			// This number is what callers get back when an error is fatal.
			get;
		}
	}
}
