using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// This class defines the methods and properties that provide a simple way to display the 
    /// application splash screen prior to and during the initialization of the application.
    /// </summary>
    /// <seealso cref="System.Windows.Forms.Form" />
	public class SplashForm : Form
	{
        /// <summary>
        /// Delegate used by invoking threads to set the message displayed on the splash screen (about box).
        /// </summary>
        /// <param name="message">The text message to display.</param>
        private delegate void SetDemoUnitMessageDelegate(string message);

		private Label labelVersion;
		private Timer timer1;
		private Label labelCopyright1;
		private Label labelDemo;
		private IContainer components;

		private SplashControl sc;

        /// <summary>
        /// Constructor for the primary splash screen.
        /// </summary>
        /// <param name="sc">The SplashControl object that holds the state of the splash screen.</param>
		public SplashForm(SplashControl sc)
		{
			this.sc = sc;
			InitializeComponent();
			
            // The form starts fully transparent. The first timer tick makes it opaque, about 100
            // ms later because no Interval is set and the Timer default is used.
            this.Opacity = 0;

			labelCopyright1.Text = "Copyright 2009, Zalrotor, Inc. All rights reserved.  Zalrotor and Zentrix\r\nare registered trademarks and DPX is a trademark of Zalrotor, Inc.\r\nMATLAB®. © 1984 - 2006 The MathWorks, Inc.";

			labelVersion.Text = "Version 2.1.0091";

			this.BackgroundImage = ApplicationInformation.Info.SplashImage;
		}
        
        /// <summary>
        /// Sets the demo unit message that displays over the top of the image displayed 
        /// in the splash screen.
        /// </summary>
        /// <param name="message">The message to display.</param>
        public void SetDemoUnitMessage(string message)
        {
            // This can be called from any thread. Calls from a worker thread are marshalled
            // synchronously onto the UI thread through Invoke.
            if (this.InvokeRequired)
            {
                this.Invoke(new SetDemoUnitMessageDelegate(this.SetDemoUnitMessage), new object[] { message });
                return;
            }

            labelDemo.Visible = true;
            labelDemo.Text = message;

            // Center the demo unit screen
            Rectangle r = this.ClientRectangle;

            // Centering uses the label size after the new text is applied, since AutoSize is on.
            // With the 662×494 client area and the designer size 292×79, this gives (331−146,
            // 247−39) = (185, 208).
            Point center = new Point(r.Left + (this.ClientRectangle.Width / 2) - (labelDemo.Size.Width / 2),
                this.ClientRectangle.Top + (this.ClientRectangle.Height / 2) - (labelDemo.Size.Height / 2));

            labelDemo.Location = center;

            this.Invalidate();
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="SplashForm"/> is reclaimed by garbage collection.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to
        /// release only unmanaged resources.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelVersion = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer( this.components );
			this.labelCopyright1 = new System.Windows.Forms.Label();
			this.labelDemo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelVersion
			// 
			this.labelVersion.AutoSize = true;
			this.labelVersion.BackColor = System.Drawing.Color.Transparent;
			this.labelVersion.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (System.Byte)( 0 ) ) );
			this.labelVersion.ForeColor = System.Drawing.Color.LightSteelBlue;
			this.labelVersion.Location = new System.Drawing.Point( 20, 474 );
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size( 42, 13 );
			this.labelVersion.TabIndex = 3;
			this.labelVersion.Text = "Version";
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Tick += new System.EventHandler( this.timer1_Tick );
			// 
			// labelCopyright1
			// 
			this.labelCopyright1.AutoSize = true;
			this.labelCopyright1.BackColor = System.Drawing.Color.Transparent;
			this.labelCopyright1.Font = new System.Drawing.Font( "Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (System.Byte)( 0 ) ) );
			this.labelCopyright1.ForeColor = System.Drawing.Color.LightSteelBlue;
			this.labelCopyright1.Location = new System.Drawing.Point( 21, 440 );
			this.labelCopyright1.Name = "labelCopyright1";
			this.labelCopyright1.Size = new System.Drawing.Size( 38, 9 );
			this.labelCopyright1.TabIndex = 4;
			this.labelCopyright1.Text = "Copyright";
			// 
			// labelDemo
			// 
			this.labelDemo.AutoSize = true;
			this.labelDemo.BackColor = System.Drawing.Color.Transparent;
			this.labelDemo.Font = new System.Drawing.Font( "Monotype Corsiva", 48F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ( (System.Byte)( 0 ) ) );
			this.labelDemo.ForeColor = System.Drawing.Color.Snow;
			this.labelDemo.Location = new System.Drawing.Point( 130, 193 );
			this.labelDemo.Name = "labelDemo";
			this.labelDemo.Size = new System.Drawing.Size( 292, 79 );
			this.labelDemo.TabIndex = 5;
			this.labelDemo.Text = "Demo Unit";
			this.labelDemo.Visible = false;
			// 
			// SplashForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size( 662, 494 );
			this.ControlBox = false;
			this.Controls.Add( this.labelDemo );
			this.Controls.Add( this.labelCopyright1 );
			this.Controls.Add( this.labelVersion );
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashForm";
			this.Padding = new System.Windows.Forms.Padding( 5 );
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			Opacity = 1.0;

            // If dismissed, close the splash form.
            if (sc.Dismissed)
            {
                // The timer is stopped before sc is cleared and the form closed, so no later tick
                // reads the null reference.
                this.timer1.Enabled = false;

                this.sc = null;

                this.Close();
            }
		}
	}
}
