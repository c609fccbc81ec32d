using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Shows an error message to the user, with an icon that follows the severity.
	/// </summary>
	public static class ErrorDialog
	{
		public static DialogResult Show(IWin32Window owner, Severity severity, string message)
		{
			MessageBoxIcon icon = MessageBoxIcon.Information;
			if (severity <= Severity.High)
			{
				icon = MessageBoxIcon.Error;
			}
			else if (severity <= Severity.Warning)
			{
				icon = MessageBoxIcon.Warning;
			}
			return MessageBox.Show(owner, message, icon == MessageBoxIcon.Error ? "Error" : severity.ToString(), MessageBoxButtons.OK, icon);
		}
	}
}
