namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// For setting up the user interface of a reference level correction operation
	/// </summary>
	public interface ISelectRefLevel
	{
		/// <summary>
		/// Opens the control used to pick the reference level.
		/// </summary>
		void SelectRefLevelControl();
	}
}
