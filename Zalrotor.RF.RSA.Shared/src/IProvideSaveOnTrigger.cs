namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// For providing a user interface for setting up a trigger to perform a save operation on, typically as part of 
	/// a search scenario 
	/// </summary>
	public interface IProvideSaveOnTrigger
	{
        /// <summary>
        /// Opens the setup for saving when a trigger occurs.
        /// </summary>
        void OpenSaveOnTrigger();
	}
}
