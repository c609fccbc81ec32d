/*
 * A fixed-size modal dialog with one check box, preset from the constructor argument, and OK and
 * Cancel buttons that close it with their DialogResult. Enter and Escape act as OK and Cancel
 * through AcceptButton and CancelButton.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Asks whether the setup stored with an acquisition data file is recalled with the data.
	/// </summary>
	public class RecallAcquisitionDataForm : Form
	{
		private CheckBox checkBoxSetup = new CheckBox();

		public RecallAcquisitionDataForm(bool recallSetup)
		{
			this.Text = "Recall Acquisition Data";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(300, 90);
			this.Font = new Font("Tahoma", 9F);
			checkBoxSetup.Text = "Recall the setup stored with the data";
			checkBoxSetup.Checked = recallSetup;
			checkBoxSetup.SetBounds(12, 12, 280, 24);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(130, 55, 75, 25);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(215, 55, 75, 25);
			this.AcceptButton = ok;
			this.CancelButton = cancel;
			this.Controls.AddRange(new Control[] { checkBoxSetup, ok, cancel });
		}

		public bool RecallSetup
		{
			// This reads the box at the moment of the call, so it also answers after Cancel, and
			// the caller has to check the dialog result itself.
			get { return checkBoxSetup.Checked; }
		}
	}
}
