/*
 * Start shows a modal key-entry dialog that is built afresh and disposed on each call. After
 * Install, the trimmed key is passed to the system's internal interface; a rejected key, or a
 * system without that interface, brings up a warning. Cancel or closing the dialog returns with
 * nothing changed.
 */
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Asks for a new option key and hands it to the system, which checks it.
	/// </summary>
	public class InstallUpdgradeWizard
	{
		private IRSASystem system;
		private Icon icon;

		public InstallUpdgradeWizard(IRSASystem system, Icon icon)
		{
			this.system = system;
			this.icon = icon;
		}

		public void Start()
		{
			IRSASystemInternal internalSystem = this.system as IRSASystemInternal;
			using (Form form = new Form())
			{
				form.Text = "Install Upgrades";
				form.Icon = this.icon;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				form.ClientSize = new Size(380, 110);
				Label label = new Label();
				// When the system lacks the internal interface, the label shows 0 as the unique
				// ID.
				label.Text = "Option key (unique ID " + ((internalSystem == null) ? 0 : internalSystem.UniqueId) + "):";
				label.SetBounds(10, 10, 360, 20);
				TextBox key = new TextBox();
				key.SetBounds(10, 35, 360, 22);
				Button ok = new Button();
				ok.Text = "Install";
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(210, 75, 75, 25);
				Button cancel = new Button();
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(295, 75, 75, 25);
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				form.Controls.AddRange(new Control[] { label, key, ok, cancel });
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				// Trim drops spaces copied around the key; the check itself is left to
				// SetOptionKey.
				if (internalSystem == null || !internalSystem.SetOptionKey(key.Text.Trim()))
				{
					ErrorDialog.Show(null, Severity.Warning, "The option key is not valid for this instrument.");
				}
			}
		}
	}
}
