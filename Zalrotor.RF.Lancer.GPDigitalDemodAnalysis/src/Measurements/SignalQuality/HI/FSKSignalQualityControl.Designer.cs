namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI
{
    partial class FSKSignalQualityControl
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
            this.labelPeakFSKErr = new System.Windows.Forms.Label();
            this.scalarResultsControlPeakFSKErr = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlRMSFSKErr = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelRMSFSKErr = new System.Windows.Forms.Label();
            this.scalarResultsControlPeakMagErr = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelPeakMagErr = new System.Windows.Forms.Label();
            this.scalarResultsControlRMSMagErr = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelRMSMagErr = new System.Windows.Forms.Label();
            this.scalarResultsControlFreqError = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelFreqError = new System.Windows.Forms.Label();
            this.scalarResultsControlFreqDev = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelFreqDev = new System.Windows.Forms.Label();
            this.labelSymTimingErr = new System.Windows.Forms.Label();
            this.labelSymbolRate = new System.Windows.Forms.Label();
            this.scalarResultsControlSymTimingErr = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlSymbolRate = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.fskSymbolDeviationTable = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI.FSKSymbolDeviationTable();
            ((System.ComponentModel.ISupportInitialize)(this.fskSymbolDeviationTable)).BeginInit();
            this.SuspendLayout();
            // 
            // labelPeakFSKErr
            // 
            this.labelPeakFSKErr.Location = new System.Drawing.Point(4, 4);
            this.labelPeakFSKErr.Name = "labelPeakFSKErr";
            this.labelPeakFSKErr.Size = new System.Drawing.Size(97, 18);
            this.labelPeakFSKErr.TabIndex = 1;
            this.labelPeakFSKErr.Text = "Peak FSK Err:";
            this.labelPeakFSKErr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // scalarResultsControlPeakFSKErr
            // 
            this.scalarResultsControlPeakFSKErr.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlPeakFSKErr.Location = new System.Drawing.Point(101, 6);
            this.scalarResultsControlPeakFSKErr.Name = "scalarResultsControlPeakFSKErr";
            this.scalarResultsControlPeakFSKErr.Result = null;
            this.scalarResultsControlPeakFSKErr.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlPeakFSKErr.TabIndex = 2;
            this.scalarResultsControlPeakFSKErr.Text = "-- ";
            // 
            // scalarResultsControlRMSFSKErr
            // 
            this.scalarResultsControlRMSFSKErr.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlRMSFSKErr.Location = new System.Drawing.Point(101, 24);
            this.scalarResultsControlRMSFSKErr.Name = "scalarResultsControlRMSFSKErr";
            this.scalarResultsControlRMSFSKErr.Result = null;
            this.scalarResultsControlRMSFSKErr.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlRMSFSKErr.TabIndex = 4;
            this.scalarResultsControlRMSFSKErr.Text = "-- ";
            // 
            // labelRMSFSKErr
            // 
            this.labelRMSFSKErr.Location = new System.Drawing.Point(4, 22);
            this.labelRMSFSKErr.Name = "labelRMSFSKErr";
            this.labelRMSFSKErr.Size = new System.Drawing.Size(97, 18);
            this.labelRMSFSKErr.TabIndex = 3;
            this.labelRMSFSKErr.Text = "RMS FSK Err:";
            this.labelRMSFSKErr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // scalarResultsControlPeakMagErr
            // 
            this.scalarResultsControlPeakMagErr.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlPeakMagErr.Location = new System.Drawing.Point(101, 42);
            this.scalarResultsControlPeakMagErr.Name = "scalarResultsControlPeakMagErr";
            this.scalarResultsControlPeakMagErr.Result = null;
            this.scalarResultsControlPeakMagErr.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlPeakMagErr.TabIndex = 6;
            this.scalarResultsControlPeakMagErr.Text = "-- ";
            // 
            // labelPeakMagErr
            // 
            this.labelPeakMagErr.Location = new System.Drawing.Point(4, 40);
            this.labelPeakMagErr.Name = "labelPeakMagErr";
            this.labelPeakMagErr.Size = new System.Drawing.Size(97, 18);
            this.labelPeakMagErr.TabIndex = 5;
            this.labelPeakMagErr.Text = "Peak Mag Err:";
            this.labelPeakMagErr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // scalarResultsControlRMSMagErr
            // 
            this.scalarResultsControlRMSMagErr.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlRMSMagErr.Location = new System.Drawing.Point(101, 60);
            this.scalarResultsControlRMSMagErr.Name = "scalarResultsControlRMSMagErr";
            this.scalarResultsControlRMSMagErr.Result = null;
            this.scalarResultsControlRMSMagErr.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlRMSMagErr.TabIndex = 8;
            this.scalarResultsControlRMSMagErr.Text = "-- ";
            // 
            // labelRMSMagErr
            // 
            this.labelRMSMagErr.Location = new System.Drawing.Point(4, 58);
            this.labelRMSMagErr.Name = "labelRMSMagErr";
            this.labelRMSMagErr.Size = new System.Drawing.Size(97, 18);
            this.labelRMSMagErr.TabIndex = 7;
            this.labelRMSMagErr.Text = "RMS Mag Err:";
            this.labelRMSMagErr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // scalarResultsControlFreqError
            // 
            this.scalarResultsControlFreqError.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlFreqError.Location = new System.Drawing.Point(291, 6);
            this.scalarResultsControlFreqError.Name = "scalarResultsControlFreqError";
            this.scalarResultsControlFreqError.Result = null;
            this.scalarResultsControlFreqError.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlFreqError.TabIndex = 10;
            this.scalarResultsControlFreqError.Text = "-- ";
            // 
            // labelFreqError
            // 
            this.labelFreqError.Location = new System.Drawing.Point(194, 4);
            this.labelFreqError.Name = "labelFreqError";
            this.labelFreqError.Size = new System.Drawing.Size(97, 18);
            this.labelFreqError.TabIndex = 9;
            this.labelFreqError.Text = "Freq Offset:";
            this.labelFreqError.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // scalarResultsControlFreqDev
            // 
            this.scalarResultsControlFreqDev.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlFreqDev.Location = new System.Drawing.Point(291, 24);
            this.scalarResultsControlFreqDev.Name = "scalarResultsControlFreqDev";
            this.scalarResultsControlFreqDev.Result = null;
            this.scalarResultsControlFreqDev.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlFreqDev.TabIndex = 12;
            this.scalarResultsControlFreqDev.Text = "-- ";
            // 
            // labelFreqDev
            // 
            this.labelFreqDev.Location = new System.Drawing.Point(194, 22);
            this.labelFreqDev.Name = "labelFreqDev";
            this.labelFreqDev.Size = new System.Drawing.Size(97, 18);
            this.labelFreqDev.TabIndex = 11;
            this.labelFreqDev.Text = "Freq Deviation:";
            this.labelFreqDev.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelSymTimingErr
            // 
            this.labelSymTimingErr.Location = new System.Drawing.Point(179, 40);
            this.labelSymTimingErr.Name = "labelSymTimingErr";
            this.labelSymTimingErr.Size = new System.Drawing.Size(112, 18);
            this.labelSymTimingErr.TabIndex = 13;
            this.labelSymTimingErr.Text = "Symbol Rate Error:";
            this.labelSymTimingErr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelSymbolRate
            // 
            this.labelSymbolRate.Location = new System.Drawing.Point(194, 58);
            this.labelSymbolRate.Name = "labelSymbolRate";
            this.labelSymbolRate.Size = new System.Drawing.Size(97, 18);
            this.labelSymbolRate.TabIndex = 14;
            this.labelSymbolRate.Text = "Symbol Rate:";
            this.labelSymbolRate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // scalarResultsControlSymTimingErr
            // 
            this.scalarResultsControlSymTimingErr.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlSymTimingErr.Location = new System.Drawing.Point(291, 42);
            this.scalarResultsControlSymTimingErr.Name = "scalarResultsControlSymTimingErr";
            this.scalarResultsControlSymTimingErr.Result = null;
            this.scalarResultsControlSymTimingErr.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlSymTimingErr.TabIndex = 15;
            this.scalarResultsControlSymTimingErr.Text = "-- ";
            // 
            // scalarResultsControlSymbolRate
            // 
            this.scalarResultsControlSymbolRate.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlSymbolRate.Location = new System.Drawing.Point(291, 60);
            this.scalarResultsControlSymbolRate.Name = "scalarResultsControlSymbolRate";
            this.scalarResultsControlSymbolRate.Result = null;
            this.scalarResultsControlSymbolRate.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlSymbolRate.TabIndex = 16;
            this.scalarResultsControlSymbolRate.Text = "-- ";
            // 
            // fskSymbolDeviationTable
            // 
            this.fskSymbolDeviationTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fskSymbolDeviationTable.ColumnHeadersHeight = 19;
            this.fskSymbolDeviationTable.Location = new System.Drawing.Point(0, 81);
            this.fskSymbolDeviationTable.MinimumSize = new System.Drawing.Size(0, 100);
            this.fskSymbolDeviationTable.Name = "fskSymbolDeviationTable";
            this.fskSymbolDeviationTable.RowTemplate.Height = 21;
            this.fskSymbolDeviationTable.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.fskSymbolDeviationTable.Size = new System.Drawing.Size(371, 100);
            this.fskSymbolDeviationTable.TabIndex = 0;
            // 
            // FSKSignalQualityControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.fskSymbolDeviationTable);
            this.Controls.Add(this.scalarResultsControlFreqDev);
            this.Controls.Add(this.labelFreqDev);
            this.Controls.Add(this.scalarResultsControlFreqError);
            this.Controls.Add(this.labelFreqError);
            this.Controls.Add(this.scalarResultsControlRMSMagErr);
            this.Controls.Add(this.labelRMSMagErr);
            this.Controls.Add(this.scalarResultsControlPeakMagErr);
            this.Controls.Add(this.labelPeakMagErr);
            this.Controls.Add(this.scalarResultsControlRMSFSKErr);
            this.Controls.Add(this.labelRMSFSKErr);
            this.Controls.Add(this.scalarResultsControlPeakFSKErr);
            this.Controls.Add(this.labelPeakFSKErr);
            this.Controls.Add(this.scalarResultsControlSymbolRate);
            this.Controls.Add(this.scalarResultsControlSymTimingErr);
            this.Controls.Add(this.labelSymbolRate);
            this.Controls.Add(this.labelSymTimingErr);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FSKSignalQualityControl";
            this.Size = new System.Drawing.Size(371, 181);
            ((System.ComponentModel.ISupportInitialize)(this.fskSymbolDeviationTable)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        internal FSKSymbolDeviationTable fskSymbolDeviationTable;
        private System.Windows.Forms.Label labelPeakFSKErr;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlPeakFSKErr;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlRMSFSKErr;
        private System.Windows.Forms.Label labelRMSFSKErr;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlPeakMagErr;
        private System.Windows.Forms.Label labelPeakMagErr;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlRMSMagErr;
        private System.Windows.Forms.Label labelRMSMagErr;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlFreqError;
        internal System.Windows.Forms.Label labelFreqError;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlFreqDev;
        private System.Windows.Forms.Label labelFreqDev;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlSymTimingErr;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlSymbolRate;
        internal System.Windows.Forms.Label labelSymTimingErr;
        internal System.Windows.Forms.Label labelSymbolRate;

    }
}
