namespace Zalrotor.RF.Lancer.Measurements
{
    partial class AVTFreqAndBWControl
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.necTimeDomainBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label3 = new System.Windows.Forms.Label();
            this.labelActualTDBW = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.radioButtonMBW = new System.Windows.Forms.RadioButton();
            this.radioButtonTDBW = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // buttonSetMaxMBW
            // 
            this.buttonSetMaxMBW.Location = new System.Drawing.Point(343, 98);
            // 
            // necTimeDomainBW
            // 
            this.necTimeDomainBW.Location = new System.Drawing.Point(343, 60);
            this.necTimeDomainBW.Name = "necTimeDomainBW";
            this.necTimeDomainBW.Size = new System.Drawing.Size(116, 22);
            this.necTimeDomainBW.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(466, 63);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(43, 14);
            this.label3.TabIndex = 8;
            this.label3.Text = "actual:";
            // 
            // labelActualTDBW
            // 
            this.labelActualTDBW.AutoSize = true;
            this.labelActualTDBW.Location = new System.Drawing.Point(515, 63);
            this.labelActualTDBW.Name = "labelActualTDBW";
            this.labelActualTDBW.Size = new System.Drawing.Size(58, 14);
            this.labelActualTDBW.TabIndex = 9;
            this.labelActualTDBW.Text = "--TDBW--";
            // 
            // radioButtonMBW
            // 
            this.radioButtonMBW.AutoSize = true;
            this.radioButtonMBW.Location = new System.Drawing.Point(161, 21);
            this.radioButtonMBW.Name = "radioButtonMBW";
            this.radioButtonMBW.Size = new System.Drawing.Size(176, 18);
            this.radioButtonMBW.TabIndex = 10;
            this.radioButtonMBW.TabStop = true;
            this.radioButtonMBW.Text = "Measurement BW, no filter:";
            this.radioButtonMBW.UseVisualStyleBackColor = true;
            this.radioButtonMBW.CheckedChanged += new System.EventHandler(this.radioButtonMBW_CheckedChanged);
            // 
            // radioButtonTDBW
            // 
            this.radioButtonTDBW.AutoSize = true;
            this.radioButtonTDBW.Location = new System.Drawing.Point(161, 61);
            this.radioButtonTDBW.Name = "radioButtonTDBW";
            this.radioButtonTDBW.Size = new System.Drawing.Size(150, 18);
            this.radioButtonTDBW.TabIndex = 10;
            this.radioButtonTDBW.TabStop = true;
            this.radioButtonTDBW.Text = "Time-domain BW filter:";
            this.radioButtonTDBW.UseVisualStyleBackColor = true;
            this.radioButtonTDBW.CheckedChanged += new System.EventHandler(this.radioButtonTDBW_CheckedChanged);
            // 
            // AVTFreqAndBWControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.radioButtonTDBW);
            this.Controls.Add(this.radioButtonMBW);
            this.Controls.Add(this.labelActualTDBW);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.necTimeDomainBW);
            this.Name = "AVTFreqAndBWControl";
            this.Controls.SetChildIndex(this.labelMBW, 0);
            this.Controls.SetChildIndex(this.necMBW, 0);
            this.Controls.SetChildIndex(this.pcbLinkSpanToMBW, 0);
            this.Controls.SetChildIndex(this.buttonSetMaxMBW, 0);
            this.Controls.SetChildIndex(this.necTimeDomainBW, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.labelActualTDBW, 0);
            this.Controls.SetChildIndex(this.radioButtonMBW, 0);
            this.Controls.SetChildIndex(this.radioButtonTDBW, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Zalrotor.RF.RSA.HI.NumericEntryControl necTimeDomainBW;
        private System.Windows.Forms.Label label3;
        private Zalrotor.RF.RSA.HI.ParameterLabel labelActualTDBW;
        private System.Windows.Forms.RadioButton radioButtonMBW;
        private System.Windows.Forms.RadioButton radioButtonTDBW;
    }
}
