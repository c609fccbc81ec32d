namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    partial class ParametersControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.necMaxNumberOfPulses = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.measurementFilterControl = new PulseMeasurementFilterControl();
            this.pcbMaxNumberOfPulses = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.necMeasurementFilterBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necPowerThreshold = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label3 = new System.Windows.Forms.Label();
            this.necTimeThreshold = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // necMaxNumberOfPulses
            // 
            this.necMaxNumberOfPulses.Location = new System.Drawing.Point(494, 112);
            this.necMaxNumberOfPulses.Name = "necMaxNumberOfPulses";
            this.necMaxNumberOfPulses.Size = new System.Drawing.Size(74, 22);
            this.necMaxNumberOfPulses.TabIndex = 9;
            this.necMaxNumberOfPulses.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(55, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 14);
            this.label2.TabIndex = 2;
            this.label2.Text = "Bandwidth:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(115, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "Measurement Filter:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // measurementFilterControl
            // 
            this.measurementFilterControl.AbbreviatedNames = false;
            this.measurementFilterControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.measurementFilterControl.Location = new System.Drawing.Point(132, 16);
            this.measurementFilterControl.Name = "measurementFilterControl";
            this.measurementFilterControl.Size = new System.Drawing.Size(124, 22);
            this.measurementFilterControl.TabIndex = 1;
            // 
            // pcbMaxNumberOfPulses
            // 
            this.pcbMaxNumberOfPulses.AutoSize = true;
            this.pcbMaxNumberOfPulses.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbMaxNumberOfPulses.Location = new System.Drawing.Point(333, 114);
            this.pcbMaxNumberOfPulses.Name = "pcbMaxNumberOfPulses";
            this.pcbMaxNumberOfPulses.Size = new System.Drawing.Size(155, 19);
            this.pcbMaxNumberOfPulses.TabIndex = 8;
            this.pcbMaxNumberOfPulses.Text = "Max number of pulses:";
            // 
            // necMeasurementFilterBW
            // 
            this.necMeasurementFilterBW.Location = new System.Drawing.Point(132, 64);
            this.necMeasurementFilterBW.Name = "necMeasurementFilterBW";
            this.necMeasurementFilterBW.Size = new System.Drawing.Size(124, 22);
            this.necMeasurementFilterBW.TabIndex = 3;
            this.necMeasurementFilterBW.TabStop = false;
            // 
            // necPowerThreshold
            // 
            this.necPowerThreshold.Location = new System.Drawing.Point(487, 16);
            this.necPowerThreshold.Name = "necPowerThreshold";
            this.necPowerThreshold.Size = new System.Drawing.Size(81, 22);
            this.necPowerThreshold.TabIndex = 3;
            this.necPowerThreshold.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(286, 19);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(195, 14);
            this.label3.TabIndex = 10;
            this.label3.Text = "Power threshold to detect pulses:";
            // 
            // necTimeThreshold
            // 
            this.necTimeThreshold.Location = new System.Drawing.Point(487, 61);
            this.necTimeThreshold.Name = "necTimeThreshold";
            this.necTimeThreshold.Size = new System.Drawing.Size(81, 22);
            this.necTimeThreshold.TabIndex = 3;
            this.necTimeThreshold.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(279, 64);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(202, 14);
            this.label4.TabIndex = 11;
            this.label4.Text = "Minimum OFF time between pulses:";
            // 
            // ParametersControl
            // 
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.necMaxNumberOfPulses);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.measurementFilterControl);
            this.Controls.Add(this.pcbMaxNumberOfPulses);
            this.Controls.Add(this.necTimeThreshold);
            this.Controls.Add(this.necPowerThreshold);
            this.Controls.Add(this.necMeasurementFilterBW);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ParametersControl";
            this.Size = new System.Drawing.Size(608, 144);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Zalrotor.RF.RSA.HI.NumericEntryControl necMaxNumberOfPulses;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private PulseMeasurementFilterControl measurementFilterControl;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbMaxNumberOfPulses;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necMeasurementFilterBW;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necPowerThreshold;
        private System.Windows.Forms.Label label3;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necTimeThreshold;
        private System.Windows.Forms.Label label4;
    }
}
