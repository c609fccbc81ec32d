/*
 * A modal OK/Cancel message box. The constructors set the message text and can hide Cancel, and
 * OnLoad resizes the form to fit the measured message. If a system is set, closing detaches its
 * shutdown handler, which closes the form through BeginInvoke.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Message Box that shows up when you click OK and this table is running
	/// </summary>
	public class TableEditorOKCancelDialog : Form
	{
		private Button buttonCancel;
		private ImageList imageList;
		private Label labelMessage ;
		private Label labelIcon;
		private System.ComponentModel.IContainer components;
		private Button buttonOK;
		private IRSASystem rsaSystem;
		/// <summary>
		/// Constructor. This is the default constructor
		/// </summary>
		/// <param name="message">Message to display</param>
		public TableEditorOKCancelDialog(string message)
		{
			initDialog(message);
		}

		/// <summary>
		/// This constuctor will allow you to toggle whether the Cancel Button is visible.
		/// </summary>
		/// <param name="message">Message to Display</param>
		/// <param name="hideCancelButton">True hides the cancel button; false leaves it visible.</param>
		public TableEditorOKCancelDialog(string message, bool hideCancelButton)
		{
			initDialog(message);
			if (hideCancelButton)
			{
				// Only OK remains, and it still returns DialogResult.OK.
				buttonCancel.Visible = false;
			}
		}

		private void initDialog(string message)
		{
			InitializeComponent();
			labelMessage.Text = message;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		// Resizes the dialog to fit the text.
		protected override void OnLoad(EventArgs e)
		{
			Graphics g = Graphics.FromHwnd(Handle);
			SizeF dialogstringsize = g.MeasureString(labelMessage.Text, Font);
			g.Dispose();
			// The form keeps its margin around the label and adds one pixel. For example, with a
			// 300 wide form, a 200 wide label and text measured at 350.4, the width is 350 + 100 +
			// 1 = 451.
			int width = (int) dialogstringsize.Width + (Width - labelMessage.Width) + 1;
			int height = (int) dialogstringsize.Height + (Height - labelMessage.Height)+1;
			// BoundsSpecified.Width marks only the width as specified.
			SetBoundsCore(Left, Top, width, height, BoundsSpecified.Width);
			BringToFront();
			base.OnLoad (e);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing (e);
			// Detaching here stops shutdown events from reaching a closed form.
			if (rsaSystem != null)
				rsaSystem.Shutdown.ShutYourselfDown -= new EventHandler(Shutdown_ShutYourselfDown);
		}
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.labelMessage = new System.Windows.Forms.Label();
			this.labelIcon = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			this.labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelMessage.Location = new System.Drawing.Point(51, 16);
			this.labelMessage.Margin = new System.Windows.Forms.Padding(0);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
			this.labelMessage.Size = new System.Drawing.Size(200, 14);
			this.labelMessage.TabIndex = 0;
			this.labelMessage.Text = "--- Your Error Message Here ---";
			this.labelMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelIcon
			// 
			this.labelIcon.Location = new System.Drawing.Point(16, 16);
			this.labelIcon.Name = "labelIcon";
			this.labelIcon.Size = new System.Drawing.Size(32, 32);
			this.labelIcon.TabIndex = 1;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(209, 47);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(109, 47);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			// 
			// TableEditorOKCancelDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(296, 91);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelIcon);
			this.Controls.Add(this.labelMessage);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TableEditorOKCancelDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "TableEditor";
			this.TopMost = true;
			this.ResumeLayout(false);

		}

		void Shutdown_ShutYourselfDown(object sender, EventArgs e)
		{
			// BeginInvoke queues Close onto the thread that owns the form's handle, so this
			// handler may run on any thread.
			this.BeginInvoke(new VoidDelegate(CloseHandler));
		}
		#region Threading Methods

		delegate void VoidDelegate();
		private void CloseHandler()
		{
			Close();
		}
		private void InternalShow(Form owner, Severity errorSeverity, string errorMessage)
		{
			this.labelMessage.Text = errorMessage;
			// The text is set before ShowDialog, so OnLoad measures the new message.
			ShowDialog(owner);
		}
		#endregion
	}
}
