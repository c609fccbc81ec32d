/*
 * Lists the .Setup files of the presets folder by name, without extension, and closes with OK only
 * when one is selected, whether by OK or by a double click. FileName then rebuilds the full path
 * from the selected name.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Lets the user pick one of the application preset setup files kept in RSA\Presets.
	/// </summary>
	public class AppPresets : Form
	{
		private ListBox list = new ListBox();
		private string folder = Path.Combine(RSASystem.RSADirectory, "Presets");

		public AppPresets()
		{
			this.Text = "Application Presets";
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(320, 260);
			this.Font = new Font("Tahoma", 9F);
			list.SetBounds(10, 10, 300, 205);
			// A missing folder leaves the list empty, so OK can't close the dialog and only Cancel
			// can.
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder, "*.Setup"))
				{
					list.Items.Add(Path.GetFileNameWithoutExtension(file));
				}
			}
			list.DoubleClick += delegate { if (list.SelectedIndex >= 0) { this.DialogResult = DialogResult.OK; } };
			Button ok = new Button();
			ok.Text = "OK";
			ok.SetBounds(150, 225, 75, 25);
			// The OK button has no DialogResult of its own, so with nothing selected a click does
			// nothing and the dialog stays open.
			ok.Click += delegate { if (list.SelectedIndex >= 0) { this.DialogResult = DialogResult.OK; } };
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(235, 225, 75, 25);
			this.CancelButton = cancel;
			this.Controls.AddRange(new Control[] { list, ok, cancel });
		}

		/// <summary>
		/// Full path of the chosen preset.
		/// </summary>
		public string FileName
		{
			get { return (list.SelectedIndex < 0) ? null : Path.Combine(folder, list.SelectedItem + ".Setup"); }
		}
	}
}
