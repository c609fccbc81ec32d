namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Called by the main window once it has closed, so its owner can let the application go.
	/// </summary>
	public delegate void CloseWindowDelegate();
}
