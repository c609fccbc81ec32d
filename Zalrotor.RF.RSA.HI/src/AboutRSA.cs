/*
 * Builds the About dialog entirely in code. The title and icon come from the application
 * information, and a read-only text box lists the product name, the version, the unit's serial
 * number and nomenclature, and its enabled options one per line; OK closes it with
 * DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Help/About box: product, version, serial number and the options enabled on this unit.
	/// </summary>
	public class AboutRSA : Form
	{
		public AboutRSA(ILancerSystem system)
		{
			IApplicationInformation info = ApplicationInformation.Info;
			this.Text = "About " + info.ProductType;
			this.Icon = info.AppIcon;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(420, 300);
			this.Font = new Font("Tahoma", 9F);

			TextBox text = new TextBox();
			text.Multiline = true;
			text.ReadOnly = true;
			text.ScrollBars = ScrollBars.Vertical;
			text.SetBounds(10, 10, 400, 245);
			string options = string.Empty;
			// A null system, or a null anywhere in the options chain, leaves the options list
			// empty; a null string array joins to nothing.
			if (system != null && system.Options != null && system.Options.EnabledOptions != null)
			{
				options = string.Join("\r\n", system.Options.EnabledOptions.EnabledOptionsStrings ?? new string[0]);
			}
			// With no system the serial number and nomenclature lines are left out, so only the
			// name, the version and the Options heading show.
			text.Text = info.ProductName + "\r\nVersion " + ApplicationVersionInfo.Version
				+ ((system == null) ? string.Empty : "\r\nSerial number: " + system.SerialNumber + "\r\n" + system.ProductNomenclature)
				+ "\r\n\r\nOptions:\r\n" + options;

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(335, 265, 75, 25);
			this.AcceptButton = ok;
			this.Controls.Add(text);
			this.Controls.Add(ok);
		}
	}
}
