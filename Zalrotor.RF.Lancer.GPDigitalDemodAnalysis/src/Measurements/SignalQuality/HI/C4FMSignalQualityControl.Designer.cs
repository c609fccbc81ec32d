namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI
{
    partial class C4FMSignalQualityControl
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
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.label1 = new System.Windows.Forms.Label();
            this.scalarResultsControlNumSymbols = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelNumSymbols = new System.Windows.Forms.Label();
            this.scalarResultsControlFreqDev = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelFreqDev = new System.Windows.Forms.Label();
            this.scalarResultsControlFreqError = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelFreqError = new System.Windows.Forms.Label();
            this.scalarResultsControlRMSMagErr = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelRMSMagErr = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(13, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(148, 18);
            this.label1.TabIndex = 2;
            this.label1.Text = "Modulation Fidelity";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // scalarResultsControlNumSymbols
            // 
            this.scalarResultsControlNumSymbols.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlNumSymbols.Location = new System.Drawing.Point(167, 99);
            this.scalarResultsControlNumSymbols.Name = "scalarResultsControlNumSymbols";
            this.scalarResultsControlNumSymbols.Result = null;
            this.scalarResultsControlNumSymbols.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlNumSymbols.TabIndex = 16;
            this.scalarResultsControlNumSymbols.Text = "-- ";
            // 
            // labelNumSymbols
            // 
            this.labelNumSymbols.Location = new System.Drawing.Point(13, 97);
            this.labelNumSymbols.Name = "labelNumSymbols";
            this.labelNumSymbols.Size = new System.Drawing.Size(148, 18);
            this.labelNumSymbols.TabIndex = 15;
            this.labelNumSymbols.Text = "Length:";
            this.labelNumSymbols.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // scalarResultsControlFreqDev
            // 
            this.scalarResultsControlFreqDev.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlFreqDev.Location = new System.Drawing.Point(167, 81);
            this.scalarResultsControlFreqDev.Name = "scalarResultsControlFreqDev";
            this.scalarResultsControlFreqDev.Result = null;
            this.scalarResultsControlFreqDev.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlFreqDev.TabIndex = 14;
            this.scalarResultsControlFreqDev.Text = "-- ";
            // 
            // labelFreqDev
            // 
            this.labelFreqDev.Location = new System.Drawing.Point(13, 79);
            this.labelFreqDev.Name = "labelFreqDev";
            this.labelFreqDev.Size = new System.Drawing.Size(148, 18);
            this.labelFreqDev.TabIndex = 13;
            this.labelFreqDev.Text = "Deviation:";
            this.labelFreqDev.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // scalarResultsControlFreqError
            // 
            this.scalarResultsControlFreqError.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlFreqError.Location = new System.Drawing.Point(167, 63);
            this.scalarResultsControlFreqError.Name = "scalarResultsControlFreqError";
            this.scalarResultsControlFreqError.Result = null;
            this.scalarResultsControlFreqError.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlFreqError.TabIndex = 12;
            this.scalarResultsControlFreqError.Text = "-- ";
            // 
            // labelFreqError
            // 
            this.labelFreqError.Location = new System.Drawing.Point(13, 61);
            this.labelFreqError.Name = "labelFreqError";
            this.labelFreqError.Size = new System.Drawing.Size(148, 18);
            this.labelFreqError.TabIndex = 11;
            this.labelFreqError.Text = "Carrier Frequency Offset:";
            this.labelFreqError.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // scalarResultsControlRMSMagErr
            // 
            this.scalarResultsControlRMSMagErr.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlRMSMagErr.Location = new System.Drawing.Point(167, 45);
            this.scalarResultsControlRMSMagErr.Name = "scalarResultsControlRMSMagErr";
            this.scalarResultsControlRMSMagErr.Result = null;
            this.scalarResultsControlRMSMagErr.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlRMSMagErr.TabIndex = 10;
            this.scalarResultsControlRMSMagErr.Text = "-- ";
            // 
            // labelRMSMagErr
            // 
            this.labelRMSMagErr.Location = new System.Drawing.Point(13, 43);
            this.labelRMSMagErr.Name = "labelRMSMagErr";
            this.labelRMSMagErr.Size = new System.Drawing.Size(148, 18);
            this.labelRMSMagErr.TabIndex = 9;
            this.labelRMSMagErr.Text = "RMS Error Magnitude:";
            this.labelRMSMagErr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // C4FMSignalQualityControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.scalarResultsControlNumSymbols);
            this.Controls.Add(this.labelNumSymbols);
            this.Controls.Add(this.scalarResultsControlFreqDev);
            this.Controls.Add(this.labelFreqDev);
            this.Controls.Add(this.scalarResultsControlFreqError);
            this.Controls.Add(this.labelFreqError);
            this.Controls.Add(this.scalarResultsControlRMSMagErr);
            this.Controls.Add(this.labelRMSMagErr);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "C4FMSignalQualityControl";
            this.Size = new System.Drawing.Size(454, 214);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlNumSymbols;
        private System.Windows.Forms.Label labelNumSymbols;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlFreqDev;
        private System.Windows.Forms.Label labelFreqDev;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlFreqError;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlRMSMagErr;
        private System.Windows.Forms.Label labelRMSMagErr;
        internal System.Windows.Forms.Label labelFreqError;

    }
}
