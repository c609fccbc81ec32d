using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// A button that sets the vertical and horizontal autoscale parameters when clicked.
	/// </summary>
	public class AutoScaleButton : System.Windows.Forms.Button
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Neither parameter is set by the constructor; a click does nothing until
		/// SetAutoScaleParameters is called.
		/// </summary>
		public AutoScaleButton()
		{
			InitializeComponent();
		}

		#region ivars
		private IBooleanParameter m_vertAutoScale;
		private IBooleanParameter m_horizAutoScale;
		#endregion

		#region API
		/// <summary>
		/// Either parameter may be null, and then only the other axis is autoscaled.
		/// </summary>
		public void SetAutoScaleParameters(IBooleanParameter vertical, IBooleanParameter horizontal)
		{
			m_vertAutoScale = vertical;
			m_horizAutoScale = horizontal;
		}
		#endregion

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
			this.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Text = "Autoscale";
		   
		}
		#endregion

		protected override void OnClick(EventArgs e)
		{
			// Click handlers attached to the base run before the autoscale flags are set.
			base.OnClick(e);

			// Each flag is set to true on every click; the receiving side has to treat every set
			// as a new request.
			if(m_vertAutoScale!=null)
				m_vertAutoScale.Value = true;
			if(m_horizAutoScale!=null)
				m_horizAutoScale.Value = true;
		}
	}
}
