using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Runtime.Remoting.Lifetime;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Control panel that hosts the global hardware setup UI provided by the sources.
	/// </summary>
	public class HWSetupControlPanel : ControlPanel
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private IRSASystem system;
        private Control control = null;

        public HWSetupControlPanel(IRSASystem system) 
			: base()
		{
			InitializeComponent();

            this.system = system;

            // The sources supply the setup UI; a null provider or null control leaves the panel
            // empty.
            IProvideGlobalSetupUI provider = this.system.Sources.GetClassSetupUIObject(typeof(IProvideGlobalSetupUI), null) as IProvideGlobalSetupUI;

            if (null != provider)
            {
                control = provider.CreateUI();

                if (null != control)
                {
                    this.panelControlArea.Controls.Add(control);
                    // Docked after being added so it fills the control area.
                    control.Dock = System.Windows.Forms.DockStyle.Fill;
                }
            }
        }

        /// <summary>
        /// True only when a setup view was created; callers can use it to skip showing an empty
        /// panel.
        /// </summary>
        public bool Valid
        {
            get { return null != control; }
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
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
			this.panelControlArea.Name = "panelControlArea";
			// 
			// labelControlPanelName
			// 
			this.labelControlPanelName.Name = "labelControlPanelName";
			this.labelControlPanelName.Text = "Config In/Out";
			// 
			// HWSetupControlPanel
			// 
			this.Name = "HWSetupControlPanel";
			this.PanelName = "Config In/Out";
		}
		#endregion

	}
}
