/*
 * Shows a RemotePIClient's current ClientState in a single label, refreshing it each time the
 * client raises ClientStateChanged and detaching from that event when the form is disposed.
 */
namespace Zalrotor.RF.Lancer.PI
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;

    public class StatusForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private RemotePIClient client;

        public StatusForm()
        {
            InitializeComponent();
        }

        public StatusForm(RemotePIClient client)
        {
            InitializeComponent();
            this.client = client;

            client.ClientStateChanged += new EventHandler(client_ClientStateChanged);

            label1.Text = client.State.ToString();

        }

        private void client_ClientStateChanged(object sender, System.EventArgs e)
        {
            // The client raises ClientStateChanged on whichever thread changed the state, so the
            // handler re-posts itself to the form's thread before touching the label.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(client_ClientStateChanged));
                return;
            }

            label1.Text = client.State.ToString();

        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && client != null)
            {
                // A new delegate with the same target and method matches the one added in the
                // constructor, so the form stops receiving state changes after disposal.
                client.ClientStateChanged -= new EventHandler(client_ClientStateChanged);
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(65, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            // 
            // StatusForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(172, 108);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Name = "StatusForm";
            this.Text = "Remote PI Client Status";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
