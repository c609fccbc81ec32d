/*
 * Read-only dialog that shows a text block handed in by the caller, with an OK button docked along
 * the bottom.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Shows the acquisition data properties of the active measurement as read-only text.
	/// </summary>
	public class AcquisitionDataPropertiesForm : Form
	{
		public AcquisitionDataPropertiesForm(string info)
		{
			this.Text = "Measurement Data Information";
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(400, 300);
			this.Font = new Font("Tahoma", 9F);
			TextBox text = new TextBox();
			text.Multiline = true;
			text.ReadOnly = true;
			text.ScrollBars = ScrollBars.Both;
			text.Dock = DockStyle.Fill;
			// A null string shows a fixed notice instead of a blank box.
			text.Text = (info == null) ? "No acquisition data information available." : info;
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			// The button is added after the fill-docked box, so it is docked first and the box
			// fills the space above it.
			ok.Dock = DockStyle.Bottom;
			this.AcceptButton = ok;
			this.Controls.Add(text);
			this.Controls.Add(ok);
		}
	}
}
