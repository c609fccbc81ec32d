using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Runtime.Remoting.Lifetime;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Summary description for BlankControlPanel.
	/// </summary>
	public class BlankControlPanel : ControlPanel
	{
		#region Private Data Members
		/// <summary>
		/// Sole child of the control area, docked to fill it so the message stays centred however
		/// the panel is sized.
		/// </summary>
		private System.Windows.Forms.Label labelNoSettings;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion
		#region Constructor / Disposer
		public BlankControlPanel() 
			: base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only disposes owned components on an explicit dispose; finalizer calls skip managed
			// cleanup.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			// Always called last so the base panel releases its own controls after ours.
			base.Dispose( disposing );
		}
		#endregion 

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.labelNoSettings = new System.Windows.Forms.Label();
			this.panelControlArea.SuspendLayout();
			base.SuspendLayout();
			// 
			// buttonRestoreDefaults
			// 
			this.buttonRestoreDefaults.Name = "buttonRestoreDefaults";
			// 
			// buttonClose
			// 
			this.buttonClose.Name = "buttonClose";
			// 
			// panelControlArea
			// 
			this.panelControlArea.Controls.Add(this.labelNoSettings);
			this.panelControlArea.Name = "panelControlArea";
			// 
			// labelControlPanelName
			// 
			this.labelControlPanelName.Name = "labelControlPanelName";
			// 
			// labelNoSettings
			// 
			this.labelNoSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelNoSettings.Location = new System.Drawing.Point(0, 0);
			this.labelNoSettings.Name = "labelNoSettings";
			this.labelNoSettings.Size = new System.Drawing.Size(616, 184);
			this.labelNoSettings.TabIndex = 10;
			this.labelNoSettings.Text = "No settings available";
			this.labelNoSettings.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// BlankControlPanel
			// 
			this.Name = "BlankControlPanel";
			this.panelControlArea.ResumeLayout(false);
			base.ResumeLayout(false);
		}
		#endregion

	}
}
