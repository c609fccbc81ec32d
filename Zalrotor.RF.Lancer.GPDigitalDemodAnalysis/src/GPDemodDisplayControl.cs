using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Summary description for GPDemodDisplayControl.
	/// </summary>
	public class GPDemodDisplayControl : DisplayUserControl
	{
		protected System.Windows.Forms.Label labelRadix;
		public GPSymbolReadoutControl symbolReadoutControl;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GPDemodDisplayControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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
		private void InitializeComponent()
		{
			this.labelRadix = new System.Windows.Forms.Label();
			this.symbolReadoutControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPSymbolReadoutControl();
			this.SuspendLayout();
			// 
			// labelRadix
			// 
			this.labelRadix.Location = new System.Drawing.Point(207, 17);
			this.labelRadix.Name = "labelRadix";
			this.labelRadix.Size = new System.Drawing.Size(40, 22);
			this.labelRadix.TabIndex = 4;
			this.labelRadix.Text = "Radix:";
			this.labelRadix.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// symbolReadoutControl
			// 
			this.symbolReadoutControl.AbbreviatedNames = false;
			this.symbolReadoutControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.symbolReadoutControl.Location = new System.Drawing.Point(247, 17);
			this.symbolReadoutControl.Name = "symbolReadoutControl";
			this.symbolReadoutControl.Size = new System.Drawing.Size(112, 22);
			this.symbolReadoutControl.TabIndex = 5;
			// 
			// GPDemodDisplayControl
			// 
			this.Controls.Add(this.symbolReadoutControl);
			this.Controls.Add(this.labelRadix);
			this.Name = "GPDemodDisplayControl";
			this.Controls.SetChildIndex(this.labelRadix, 0);
			this.Controls.SetChildIndex(this.symbolReadoutControl, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Setup the parameters used by this control for manual analaysis control
		/// </summary>
		public IGPDigitalDemodParameters AnalysisParameters
		{
			set
			{
				// Passes on only the symbol readout choice; the rest of the parameters are not
				// kept, and a null value throws here.
				this.symbolReadoutControl.Parameter = value.SymbolReadout;
			}
		}
		
 
	}
}
