using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Provide the user interface for the instrument's global settings
	/// </summary>
	public interface IProvideGlobalSetupUI
	{
		/// <summary>
		/// The returned control holds the instrument's global settings.
		/// </summary>
		Control CreateUI();
	}
}
