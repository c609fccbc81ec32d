/*
 * A scale control for diagrams that greys out the inherited horizontal offset editor and its
 * label, so users cannot set the horizontal offset here.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class DiagramScaleControl : ScaleControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose (disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // necHorizOffset
            // 
            this.necHorizOffset.Enabled = false;
            // 
            // labelHorizOffset
            // 
            this.labelHorizOffset.Enabled = false;
            //
            // DiagramScaleControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DiagramScaleControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// InitializeComponent touches inherited controls such as groupBox1 and necHorizOffset, so
        /// it runs only after the base constructor has executed.
        /// </summary>
        public DiagramScaleControl():
            base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
    }
}
