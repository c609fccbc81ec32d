namespace Zalrotor.RF.RSA.HI
{
    partial class ExternalCorrectionControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                helper.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioButtonTrace = new System.Windows.Forms.RadioButton();
            this.radioButtonData = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.btnEditTable3 = new System.Windows.Forms.Button();
            this.btnEditTable2 = new System.Windows.Forms.Button();
            this.btnEditTable1 = new System.Windows.Forms.Button();
            this.tboxTable3Label = new Zalrotor.RF.RSA.HI.StringParameterText();
            this.tboxTable2Label = new Zalrotor.RF.RSA.HI.StringParameterText();
            this.tboxTable1Label = new Zalrotor.RF.RSA.HI.StringParameterText();
            this.pcbTable3Enable = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbTable2Enable = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbTable1Enable = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.necExternalGain = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.pcbExternalGain = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.SuspendLayout();
            // 
            // radioButtonTrace
            // 
            this.radioButtonTrace.Location = new System.Drawing.Point(36, 90);
            this.radioButtonTrace.Name = "radioButtonTrace";
            this.radioButtonTrace.Size = new System.Drawing.Size(273, 41);
            this.radioButtonTrace.TabIndex = 45;
            this.radioButtonTrace.TabStop = true;
            this.radioButtonTrace.Text = "Traces in Spectrum, Spectrogram, Spurious and Ampl-vs-Time";
            this.radioButtonTrace.UseVisualStyleBackColor = true;
            // 
            // radioButtonData
            // 
            this.radioButtonData.AutoSize = true;
            this.radioButtonData.Location = new System.Drawing.Point(36, 72);
            this.radioButtonData.Name = "radioButtonData";
            this.radioButtonData.Size = new System.Drawing.Size(200, 18);
            this.radioButtonData.TabIndex = 44;
            this.radioButtonData.TabStop = true;
            this.radioButtonData.Text = "All acquired data (filter method)";
            this.radioButtonData.UseVisualStyleBackColor = true;
            this.radioButtonData.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(169, 14);
            this.label1.TabIndex = 43;
            this.label1.Text = "Apply external corrections to:";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(339, 10);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(276, 17);
            this.label9.TabIndex = 42;
            this.label9.Text = "External Loss Tables (Loss > 0, Gain < 0)";
            // 
            // btnEditTable3
            // 
            this.btnEditTable3.Location = new System.Drawing.Point(496, 100);
            this.btnEditTable3.Name = "btnEditTable3";
            this.btnEditTable3.Size = new System.Drawing.Size(72, 22);
            this.btnEditTable3.TabIndex = 41;
            this.btnEditTable3.Text = "Edit...";
            // 
            // btnEditTable2
            // 
            this.btnEditTable2.Location = new System.Drawing.Point(496, 65);
            this.btnEditTable2.Name = "btnEditTable2";
            this.btnEditTable2.Size = new System.Drawing.Size(72, 22);
            this.btnEditTable2.TabIndex = 40;
            this.btnEditTable2.Text = "Edit...";
            // 
            // btnEditTable1
            // 
            this.btnEditTable1.Location = new System.Drawing.Point(496, 31);
            this.btnEditTable1.Name = "btnEditTable1";
            this.btnEditTable1.Size = new System.Drawing.Size(72, 22);
            this.btnEditTable1.TabIndex = 39;
            this.btnEditTable1.Text = "Edit...";
            // 
            // tboxTable3Label
            // 
            this.tboxTable3Label.Location = new System.Drawing.Point(342, 100);
            this.tboxTable3Label.Name = "tboxTable3Label";
            this.tboxTable3Label.Size = new System.Drawing.Size(142, 22);
            this.tboxTable3Label.TabIndex = 38;
            this.tboxTable3Label.Text = "textBox3";
            // 
            // tboxTable2Label
            // 
            this.tboxTable2Label.Location = new System.Drawing.Point(342, 65);
            this.tboxTable2Label.Name = "tboxTable2Label";
            this.tboxTable2Label.Size = new System.Drawing.Size(142, 22);
            this.tboxTable2Label.TabIndex = 37;
            this.tboxTable2Label.Text = "textBox2";
            // 
            // tboxTable1Label
            // 
            this.tboxTable1Label.Location = new System.Drawing.Point(342, 31);
            this.tboxTable1Label.Name = "tboxTable1Label";
            this.tboxTable1Label.Size = new System.Drawing.Size(142, 22);
            this.tboxTable1Label.TabIndex = 36;
            this.tboxTable1Label.Text = "textBox1";
            // 
            // pcbTable3Enable
            // 
            this.pcbTable3Enable.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbTable3Enable.Location = new System.Drawing.Point(314, 97);
            this.pcbTable3Enable.Name = "pcbTable3Enable";
            this.pcbTable3Enable.Size = new System.Drawing.Size(19, 26);
            this.pcbTable3Enable.TabIndex = 35;
            // 
            // pcbTable2Enable
            // 
            this.pcbTable2Enable.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbTable2Enable.Location = new System.Drawing.Point(314, 63);
            this.pcbTable2Enable.Name = "pcbTable2Enable";
            this.pcbTable2Enable.Size = new System.Drawing.Size(19, 26);
            this.pcbTable2Enable.TabIndex = 34;
            // 
            // pcbTable1Enable
            // 
            this.pcbTable1Enable.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbTable1Enable.Location = new System.Drawing.Point(314, 29);
            this.pcbTable1Enable.Name = "pcbTable1Enable";
            this.pcbTable1Enable.Size = new System.Drawing.Size(19, 26);
            this.pcbTable1Enable.TabIndex = 33;
            // 
            // necExternalGain
            // 
            this.necExternalGain.Location = new System.Drawing.Point(173, 19);
            this.necExternalGain.Name = "necExternalGain";
            this.necExternalGain.Size = new System.Drawing.Size(74, 22);
            this.necExternalGain.TabIndex = 32;
            // 
            // pcbExternalGain
            // 
            this.pcbExternalGain.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbExternalGain.Location = new System.Drawing.Point(36, 17);
            this.pcbExternalGain.Name = "pcbExternalGain";
            this.pcbExternalGain.Size = new System.Drawing.Size(140, 26);
            this.pcbExternalGain.TabIndex = 31;
            this.pcbExternalGain.Text = " External Gain value:";
            // 
            // ExternalCorrectionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.radioButtonTrace);
            this.Controls.Add(this.radioButtonData);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.btnEditTable3);
            this.Controls.Add(this.btnEditTable2);
            this.Controls.Add(this.btnEditTable1);
            this.Controls.Add(this.tboxTable3Label);
            this.Controls.Add(this.tboxTable2Label);
            this.Controls.Add(this.tboxTable1Label);
            this.Controls.Add(this.pcbTable3Enable);
            this.Controls.Add(this.pcbTable2Enable);
            this.Controls.Add(this.pcbTable1Enable);
            this.Controls.Add(this.necExternalGain);
            this.Controls.Add(this.pcbExternalGain);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ExternalCorrectionControl";
            this.Size = new System.Drawing.Size(608, 139);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton radioButtonTrace;
        private System.Windows.Forms.RadioButton radioButtonData;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btnEditTable3;
        private System.Windows.Forms.Button btnEditTable2;
        private System.Windows.Forms.Button btnEditTable1;
        private StringParameterText tboxTable3Label;
        private StringParameterText tboxTable2Label;
        private StringParameterText tboxTable1Label;
        private ParameterCheckBox pcbTable3Enable;
        private ParameterCheckBox pcbTable2Enable;
        private ParameterCheckBox pcbTable1Enable;
        private NumericEntryControl necExternalGain;
        private ParameterCheckBox pcbExternalGain;
    }
}
