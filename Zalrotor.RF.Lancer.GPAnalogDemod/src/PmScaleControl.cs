/*
 * Extends the scale control with PM controls: a Y-axis label, a phase-wrap selector and a phase
 * reference entry. All three are added to groupBox2 and start hidden. Setting PmParameters binds
 * the selector to the Y-axis behaviour and the entry to the phase reference.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Summary description for PmScaleControl.
    /// </summary>
    public class PmScaleControl : ScaleControl
    {
        private System.Windows.Forms.Label label1;
        private LeftStackedTEC tecReference;
        private PhaseWrapControl phaseWrapControl1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public PmScaleControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Property used to hook up the controls for PM Parameters
        /// </summary>
        public IPmParameters PmParameters
        {
            set
            {
                // Value is dereferenced directly, so assigning a null IPmParameters throws a
                // NullReferenceException.
                this.phaseWrapControl1.Parameter = value.YAxisBehaviour;
                this.tecReference.Parameter = value.PhaseReference;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Designer components are released only on explicit disposal, while the base Dispose
            // is called in both cases.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Designer Generated Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.tecReference = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.phaseWrapControl1 = new Zalrotor.RF.Lancer.GPAnalogDemod.PhaseWrapControl();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.phaseWrapControl1);
            this.groupBox2.Controls.Add(this.tecReference);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.SetChildIndex(this.labelVertOffset, 0);
            this.groupBox2.Controls.SetChildIndex(this.labelVertScale, 0);
            this.groupBox2.Controls.SetChildIndex(this.necVertOffset, 0);
            this.groupBox2.Controls.SetChildIndex(this.buttonVertAutoScale, 0);
            this.groupBox2.Controls.SetChildIndex(this.necVertScale, 0);
            this.groupBox2.Controls.SetChildIndex(this.label1, 0);
            this.groupBox2.Controls.SetChildIndex(this.tecReference, 0);
            this.groupBox2.Controls.SetChildIndex(this.phaseWrapControl1, 0);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(186, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 24);
            this.label1.TabIndex = 12;
            this.label1.Text = "Y axis:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.label1.Visible = false;
            // 
            // tecReference
            // 
            this.tecReference.Font = new System.Drawing.Font("Tahoma", 9F);
            this.tecReference.KnobIcon = false;
            this.tecReference.LabelText = "Y Reference:";
            this.tecReference.Location = new System.Drawing.Point(186, 64);
            this.tecReference.Name = "tecReference";
            this.tecReference.Size = new System.Drawing.Size(163, 44);
            this.tecReference.TabIndex = 14;
            this.tecReference.TabStop = false;
            this.tecReference.TextBoxVisible = true;
            this.tecReference.Visible = false;
            // 
            // phaseWrapControl1
            // 
            this.phaseWrapControl1.AbbreviatedNames = false;
            this.phaseWrapControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.phaseWrapControl1.Location = new System.Drawing.Point(186, 40);
            this.phaseWrapControl1.Name = "phaseWrapControl1";
            this.phaseWrapControl1.Size = new System.Drawing.Size(163, 22);
            this.phaseWrapControl1.TabIndex = 13;
            this.phaseWrapControl1.Visible = false;
            // 
            // PmScaleControl
            // 
            this.Name = "PmScaleControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
