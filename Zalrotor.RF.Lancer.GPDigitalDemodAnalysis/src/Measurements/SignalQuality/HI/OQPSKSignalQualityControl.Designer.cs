namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI
{
    public class OQPSKSignalQualityControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components = null;

        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlPhaseErrPeakLocOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlPhaseErrPeakOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlPhaseErrRMSOQPSK;
        private System.Windows.Forms.Label label7OQPSK;
        private System.Windows.Forms.Label label6OQPSK;
        private System.Windows.Forms.Label label5OQPSK;
        private System.Windows.Forms.Label label3OQPSK;
        private System.Windows.Forms.Label labelPhaseErrRMSOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlMagErrPeakLocOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlMagErrPeakOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlMagErrRMSOQPSK;
        private System.Windows.Forms.Label labelMagErrRMSOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlEVMPeakDBOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlMERRMSDBOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlEVMRMSDBOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlRhoOQPSK;
        private System.Windows.Forms.Label label1OQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlQuadErrorOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlFreqErrorOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlGainImbOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlCarrierFeedThruOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlEVMPeakLocOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlEVMPeakOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlEVMRMSOQPSK;
        private System.Windows.Forms.Label label4OQPSK;
        private System.Windows.Forms.Label label9OQPSK;
        private System.Windows.Forms.Label label8OQPSK;
        internal System.Windows.Forms.Label labelBurstOQPSK;
        internal System.Windows.Forms.Label labelFreqErrorOQPSK;
        private System.Windows.Forms.Label labelMERRMSOQPSK;
        private System.Windows.Forms.Label labelEVMRMSOQPSK;
        private System.Windows.Forms.Label label2OQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlOffsetEVMPeakLocOQPSK;
        private System.Windows.Forms.Label labelOFFSETEVMOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlOffsetEVMRMSOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlOffsetEVMPeakOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlOffsetEVMPeakDBOQPSK;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlOffsetEVMRMSDBOQPSK;

        public OQPSKSignalQualityControl()
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.label7OQPSK = new System.Windows.Forms.Label();
            this.label6OQPSK = new System.Windows.Forms.Label();
            this.label5OQPSK = new System.Windows.Forms.Label();
            this.label3OQPSK = new System.Windows.Forms.Label();
            this.labelPhaseErrRMSOQPSK = new System.Windows.Forms.Label();
            this.labelMagErrRMSOQPSK = new System.Windows.Forms.Label();
            this.label1OQPSK = new System.Windows.Forms.Label();
            this.label4OQPSK = new System.Windows.Forms.Label();
            this.label9OQPSK = new System.Windows.Forms.Label();
            this.label8OQPSK = new System.Windows.Forms.Label();
            this.labelFreqErrorOQPSK = new System.Windows.Forms.Label();
            this.labelMERRMSOQPSK = new System.Windows.Forms.Label();
            this.labelEVMRMSOQPSK = new System.Windows.Forms.Label();
            this.labelBurstOQPSK = new System.Windows.Forms.Label();
            this.label2OQPSK = new System.Windows.Forms.Label();
            this.labelOFFSETEVMOQPSK = new System.Windows.Forms.Label();
            this.scalarResultsControlPhaseErrPeakLocOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlPhaseErrPeakOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlPhaseErrRMSOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlMagErrPeakLocOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlMagErrPeakOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlMagErrRMSOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlOffsetEVMPeakDBOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlEVMPeakDBOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlOffsetEVMRMSDBOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlMERRMSDBOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlEVMRMSDBOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlRhoOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlQuadErrorOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlFreqErrorOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlGainImbOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlCarrierFeedThruOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlOffsetEVMPeakLocOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlEVMPeakLocOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlOffsetEVMPeakOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlEVMPeakOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlOffsetEVMRMSOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlEVMRMSOQPSK = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.SuspendLayout();
            // 
            // label7OQPSK
            // 
            this.label7OQPSK.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7OQPSK.Location = new System.Drawing.Point(291, 2);
            this.label7OQPSK.Name = "label7OQPSK";
            this.label7OQPSK.Size = new System.Drawing.Size(80, 21);
            this.label7OQPSK.TabIndex = 33;
            this.label7OQPSK.Text = "Location";
            this.label7OQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6OQPSK
            // 
            this.label6OQPSK.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6OQPSK.Location = new System.Drawing.Point(197, 2);
            this.label6OQPSK.Name = "label6OQPSK";
            this.label6OQPSK.Size = new System.Drawing.Size(80, 21);
            this.label6OQPSK.TabIndex = 32;
            this.label6OQPSK.Text = "Peak";
            this.label6OQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5OQPSK
            // 
            this.label5OQPSK.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5OQPSK.Location = new System.Drawing.Point(103, 2);
            this.label5OQPSK.Name = "label5OQPSK";
            this.label5OQPSK.Size = new System.Drawing.Size(80, 21);
            this.label5OQPSK.TabIndex = 31;
            this.label5OQPSK.Text = "RMS";
            this.label5OQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3OQPSK
            // 
            this.label3OQPSK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label3OQPSK.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label3OQPSK.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3OQPSK.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label3OQPSK.Location = new System.Drawing.Point(4, 158);
            this.label3OQPSK.Name = "label3OQPSK";
            this.label3OQPSK.Size = new System.Drawing.Size(348, 1);
            this.label3OQPSK.TabIndex = 50;
            // 
            // labelPhaseErrRMSOQPSK
            // 
            this.labelPhaseErrRMSOQPSK.Location = new System.Drawing.Point(23, 108);
            this.labelPhaseErrRMSOQPSK.Name = "labelPhaseErrRMSOQPSK";
            this.labelPhaseErrRMSOQPSK.Size = new System.Drawing.Size(73, 18);
            this.labelPhaseErrRMSOQPSK.TabIndex = 42;
            this.labelPhaseErrRMSOQPSK.Text = "Phase Error:";
            this.labelPhaseErrRMSOQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelMagErrRMSOQPSK
            // 
            this.labelMagErrRMSOQPSK.Location = new System.Drawing.Point(31, 128);
            this.labelMagErrRMSOQPSK.Name = "labelMagErrRMSOQPSK";
            this.labelMagErrRMSOQPSK.Size = new System.Drawing.Size(64, 18);
            this.labelMagErrRMSOQPSK.TabIndex = 46;
            this.labelMagErrRMSOQPSK.Text = "Mag Error:";
            this.labelMagErrRMSOQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1OQPSK
            // 
            this.label1OQPSK.Location = new System.Drawing.Point(246, 169);
            this.label1OQPSK.Name = "label1OQPSK";
            this.label1OQPSK.Size = new System.Drawing.Size(40, 18);
            this.label1OQPSK.TabIndex = 59;
            this.label1OQPSK.Text = "Rho:";
            this.label1OQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4OQPSK
            // 
            this.label4OQPSK.Location = new System.Drawing.Point(-8, 190);
            this.label4OQPSK.Name = "label4OQPSK";
            this.label4OQPSK.Size = new System.Drawing.Size(104, 18);
            this.label4OQPSK.TabIndex = 51;
            this.label4OQPSK.Text = "IQ Origin Offset:";
            this.label4OQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label9OQPSK
            // 
            this.label9OQPSK.Location = new System.Drawing.Point(182, 210);
            this.label9OQPSK.Name = "label9OQPSK";
            this.label9OQPSK.Size = new System.Drawing.Size(104, 18);
            this.label9OQPSK.TabIndex = 57;
            this.label9OQPSK.Text = "Quadrature Error:";
            this.label9OQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label8OQPSK
            // 
            this.label8OQPSK.Location = new System.Drawing.Point(0, 210);
            this.label8OQPSK.Name = "label8OQPSK";
            this.label8OQPSK.Size = new System.Drawing.Size(96, 18);
            this.label8OQPSK.TabIndex = 55;
            this.label8OQPSK.Text = "Gain Imbalance:";
            this.label8OQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelFreqErrorOQPSK
            // 
            this.labelFreqErrorOQPSK.Location = new System.Drawing.Point(178, 190);
            this.labelFreqErrorOQPSK.Name = "labelFreqErrorOQPSK";
            this.labelFreqErrorOQPSK.Size = new System.Drawing.Size(108, 18);
            this.labelFreqErrorOQPSK.TabIndex = 53;
            this.labelFreqErrorOQPSK.Text = "Frequency Offset:";
            this.labelFreqErrorOQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelMERRMSOQPSK
            // 
            this.labelMERRMSOQPSK.Location = new System.Drawing.Point(0, 169);
            this.labelMERRMSOQPSK.Name = "labelMERRMSOQPSK";
            this.labelMERRMSOQPSK.Size = new System.Drawing.Size(97, 18);
            this.labelMERRMSOQPSK.TabIndex = 34;
            this.labelMERRMSOQPSK.Text = "MER (RMS):";
            this.labelMERRMSOQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelEVMRMSOQPSK
            // 
            this.labelEVMRMSOQPSK.Location = new System.Drawing.Point(57, 21);
            this.labelEVMRMSOQPSK.Name = "labelEVMRMSOQPSK";
            this.labelEVMRMSOQPSK.Size = new System.Drawing.Size(40, 18);
            this.labelEVMRMSOQPSK.TabIndex = 35;
            this.labelEVMRMSOQPSK.Text = "EVM:";
            this.labelEVMRMSOQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelBurstOQPSK
            // 
            this.labelBurstOQPSK.BackColor = System.Drawing.Color.Cyan;
            this.labelBurstOQPSK.Location = new System.Drawing.Point(291, 230);
            this.labelBurstOQPSK.Name = "labelBurstOQPSK";
            this.labelBurstOQPSK.Size = new System.Drawing.Size(80, 21);
            this.labelBurstOQPSK.TabIndex = 62;
            this.labelBurstOQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelBurstOQPSK.Visible = false;
            // 
            // label2OQPSK
            // 
            this.label2OQPSK.BackColor = System.Drawing.Color.Cyan;
            this.label2OQPSK.Location = new System.Drawing.Point(246, 230);
            this.label2OQPSK.Name = "label2OQPSK";
            this.label2OQPSK.Size = new System.Drawing.Size(40, 18);
            this.label2OQPSK.TabIndex = 61;
            this.label2OQPSK.Text = "Burst:";
            this.label2OQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label2OQPSK.Visible = false;
            // 
            // labelOFFSETEVMOQPSK
            // 
            this.labelOFFSETEVMOQPSK.Location = new System.Drawing.Point(11, 65);
            this.labelOFFSETEVMOQPSK.Name = "labelOFFSETEVMOQPSK";
            this.labelOFFSETEVMOQPSK.Size = new System.Drawing.Size(85, 18);
            this.labelOFFSETEVMOQPSK.TabIndex = 35;
            this.labelOFFSETEVMOQPSK.Text = "Offset EVM:";
            this.labelOFFSETEVMOQPSK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // scalarResultsControlPhaseErrPeakLocOQPSK
            // 
            this.scalarResultsControlPhaseErrPeakLocOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlPhaseErrPeakLocOQPSK.Location = new System.Drawing.Point(290, 110);
            this.scalarResultsControlPhaseErrPeakLocOQPSK.Name = "scalarResultsControlPhaseErrPeakLocOQPSK";
            this.scalarResultsControlPhaseErrPeakLocOQPSK.Result = null;
            this.scalarResultsControlPhaseErrPeakLocOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlPhaseErrPeakLocOQPSK.TabIndex = 45;
            this.scalarResultsControlPhaseErrPeakLocOQPSK.Text = "-- ";
            // 
            // scalarResultsControlPhaseErrPeakOQPSK
            // 
            this.scalarResultsControlPhaseErrPeakOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlPhaseErrPeakOQPSK.Location = new System.Drawing.Point(196, 110);
            this.scalarResultsControlPhaseErrPeakOQPSK.Name = "scalarResultsControlPhaseErrPeakOQPSK";
            this.scalarResultsControlPhaseErrPeakOQPSK.Result = null;
            this.scalarResultsControlPhaseErrPeakOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlPhaseErrPeakOQPSK.TabIndex = 44;
            this.scalarResultsControlPhaseErrPeakOQPSK.Text = "-- ";
            // 
            // scalarResultsControlPhaseErrRMSOQPSK
            // 
            this.scalarResultsControlPhaseErrRMSOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlPhaseErrRMSOQPSK.Location = new System.Drawing.Point(102, 110);
            this.scalarResultsControlPhaseErrRMSOQPSK.Name = "scalarResultsControlPhaseErrRMSOQPSK";
            this.scalarResultsControlPhaseErrRMSOQPSK.Result = null;
            this.scalarResultsControlPhaseErrRMSOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlPhaseErrRMSOQPSK.TabIndex = 43;
            this.scalarResultsControlPhaseErrRMSOQPSK.Text = "-- ";
            // 
            // scalarResultsControlMagErrPeakLocOQPSK
            // 
            this.scalarResultsControlMagErrPeakLocOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlMagErrPeakLocOQPSK.Location = new System.Drawing.Point(290, 130);
            this.scalarResultsControlMagErrPeakLocOQPSK.Name = "scalarResultsControlMagErrPeakLocOQPSK";
            this.scalarResultsControlMagErrPeakLocOQPSK.Result = null;
            this.scalarResultsControlMagErrPeakLocOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlMagErrPeakLocOQPSK.TabIndex = 49;
            this.scalarResultsControlMagErrPeakLocOQPSK.Text = "-- ";
            // 
            // scalarResultsControlMagErrPeakOQPSK
            // 
            this.scalarResultsControlMagErrPeakOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlMagErrPeakOQPSK.Location = new System.Drawing.Point(196, 130);
            this.scalarResultsControlMagErrPeakOQPSK.Name = "scalarResultsControlMagErrPeakOQPSK";
            this.scalarResultsControlMagErrPeakOQPSK.Result = null;
            this.scalarResultsControlMagErrPeakOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlMagErrPeakOQPSK.TabIndex = 48;
            this.scalarResultsControlMagErrPeakOQPSK.Text = "-- ";
            // 
            // scalarResultsControlMagErrRMSOQPSK
            // 
            this.scalarResultsControlMagErrRMSOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlMagErrRMSOQPSK.Location = new System.Drawing.Point(102, 130);
            this.scalarResultsControlMagErrRMSOQPSK.Name = "scalarResultsControlMagErrRMSOQPSK";
            this.scalarResultsControlMagErrRMSOQPSK.Result = null;
            this.scalarResultsControlMagErrRMSOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlMagErrRMSOQPSK.TabIndex = 47;
            this.scalarResultsControlMagErrRMSOQPSK.Text = "-- ";
            // 
            // scalarResultsControlOffsetEVMPeakDBOQPSK
            // 
            this.scalarResultsControlOffsetEVMPeakDBOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlOffsetEVMPeakDBOQPSK.Location = new System.Drawing.Point(196, 85);
            this.scalarResultsControlOffsetEVMPeakDBOQPSK.Name = "scalarResultsControlOffsetEVMPeakDBOQPSK";
            this.scalarResultsControlOffsetEVMPeakDBOQPSK.Result = null;
            this.scalarResultsControlOffsetEVMPeakDBOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlOffsetEVMPeakDBOQPSK.TabIndex = 41;
            this.scalarResultsControlOffsetEVMPeakDBOQPSK.Text = "-- ";
            // 
            // scalarResultsControlEVMPeakDBOQPSK
            // 
            this.scalarResultsControlEVMPeakDBOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlEVMPeakDBOQPSK.Location = new System.Drawing.Point(197, 43);
            this.scalarResultsControlEVMPeakDBOQPSK.Name = "scalarResultsControlEVMPeakDBOQPSK";
            this.scalarResultsControlEVMPeakDBOQPSK.Result = null;
            this.scalarResultsControlEVMPeakDBOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlEVMPeakDBOQPSK.TabIndex = 41;
            this.scalarResultsControlEVMPeakDBOQPSK.Text = "-- ";
            // 
            // scalarResultsControlOffsetEVMRMSDBOQPSK
            // 
            this.scalarResultsControlOffsetEVMRMSDBOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlOffsetEVMRMSDBOQPSK.Location = new System.Drawing.Point(102, 85);
            this.scalarResultsControlOffsetEVMRMSDBOQPSK.Name = "scalarResultsControlOffsetEVMRMSDBOQPSK";
            this.scalarResultsControlOffsetEVMRMSDBOQPSK.Result = null;
            this.scalarResultsControlOffsetEVMRMSDBOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlOffsetEVMRMSDBOQPSK.TabIndex = 40;
            this.scalarResultsControlOffsetEVMRMSDBOQPSK.Text = "-- ";
            // 
            // scalarResultsControlMERRMSDBOQPSK
            // 
            this.scalarResultsControlMERRMSDBOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlMERRMSDBOQPSK.Location = new System.Drawing.Point(102, 171);
            this.scalarResultsControlMERRMSDBOQPSK.Name = "scalarResultsControlMERRMSDBOQPSK";
            this.scalarResultsControlMERRMSDBOQPSK.Result = null;
            this.scalarResultsControlMERRMSDBOQPSK.Size = new System.Drawing.Size(72, 18);
            this.scalarResultsControlMERRMSDBOQPSK.TabIndex = 39;
            this.scalarResultsControlMERRMSDBOQPSK.Text = "-- ";
            // 
            // scalarResultsControlEVMRMSDBOQPSK
            // 
            this.scalarResultsControlEVMRMSDBOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlEVMRMSDBOQPSK.Location = new System.Drawing.Point(103, 43);
            this.scalarResultsControlEVMRMSDBOQPSK.Name = "scalarResultsControlEVMRMSDBOQPSK";
            this.scalarResultsControlEVMRMSDBOQPSK.Result = null;
            this.scalarResultsControlEVMRMSDBOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlEVMRMSDBOQPSK.TabIndex = 40;
            this.scalarResultsControlEVMRMSDBOQPSK.Text = "-- ";
            // 
            // scalarResultsControlRhoOQPSK
            // 
            this.scalarResultsControlRhoOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlRhoOQPSK.Location = new System.Drawing.Point(291, 171);
            this.scalarResultsControlRhoOQPSK.Name = "scalarResultsControlRhoOQPSK";
            this.scalarResultsControlRhoOQPSK.Result = null;
            this.scalarResultsControlRhoOQPSK.Size = new System.Drawing.Size(72, 18);
            this.scalarResultsControlRhoOQPSK.TabIndex = 60;
            this.scalarResultsControlRhoOQPSK.Text = "-- ";
            // 
            // scalarResultsControlQuadErrorOQPSK
            // 
            this.scalarResultsControlQuadErrorOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlQuadErrorOQPSK.Location = new System.Drawing.Point(291, 212);
            this.scalarResultsControlQuadErrorOQPSK.Name = "scalarResultsControlQuadErrorOQPSK";
            this.scalarResultsControlQuadErrorOQPSK.Result = null;
            this.scalarResultsControlQuadErrorOQPSK.Size = new System.Drawing.Size(80, 21);
            this.scalarResultsControlQuadErrorOQPSK.TabIndex = 58;
            this.scalarResultsControlQuadErrorOQPSK.Text = "-- ";
            // 
            // scalarResultsControlFreqErrorOQPSK
            // 
            this.scalarResultsControlFreqErrorOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlFreqErrorOQPSK.Location = new System.Drawing.Point(291, 192);
            this.scalarResultsControlFreqErrorOQPSK.Name = "scalarResultsControlFreqErrorOQPSK";
            this.scalarResultsControlFreqErrorOQPSK.Result = null;
            this.scalarResultsControlFreqErrorOQPSK.Size = new System.Drawing.Size(80, 21);
            this.scalarResultsControlFreqErrorOQPSK.TabIndex = 54;
            this.scalarResultsControlFreqErrorOQPSK.Text = "-- ";
            // 
            // scalarResultsControlGainImbOQPSK
            // 
            this.scalarResultsControlGainImbOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlGainImbOQPSK.Location = new System.Drawing.Point(102, 212);
            this.scalarResultsControlGainImbOQPSK.Name = "scalarResultsControlGainImbOQPSK";
            this.scalarResultsControlGainImbOQPSK.Result = null;
            this.scalarResultsControlGainImbOQPSK.Size = new System.Drawing.Size(72, 18);
            this.scalarResultsControlGainImbOQPSK.TabIndex = 56;
            this.scalarResultsControlGainImbOQPSK.Text = "-- ";
            // 
            // scalarResultsControlCarrierFeedThruOQPSK
            // 
            this.scalarResultsControlCarrierFeedThruOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlCarrierFeedThruOQPSK.Location = new System.Drawing.Point(102, 192);
            this.scalarResultsControlCarrierFeedThruOQPSK.Name = "scalarResultsControlCarrierFeedThruOQPSK";
            this.scalarResultsControlCarrierFeedThruOQPSK.Result = null;
            this.scalarResultsControlCarrierFeedThruOQPSK.Size = new System.Drawing.Size(72, 18);
            this.scalarResultsControlCarrierFeedThruOQPSK.TabIndex = 52;
            this.scalarResultsControlCarrierFeedThruOQPSK.Text = "-- ";
            // 
            // scalarResultsControlOffsetEVMPeakLocOQPSK
            // 
            this.scalarResultsControlOffsetEVMPeakLocOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlOffsetEVMPeakLocOQPSK.Location = new System.Drawing.Point(290, 67);
            this.scalarResultsControlOffsetEVMPeakLocOQPSK.Name = "scalarResultsControlOffsetEVMPeakLocOQPSK";
            this.scalarResultsControlOffsetEVMPeakLocOQPSK.Result = null;
            this.scalarResultsControlOffsetEVMPeakLocOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlOffsetEVMPeakLocOQPSK.TabIndex = 38;
            this.scalarResultsControlOffsetEVMPeakLocOQPSK.Text = "-- ";
            // 
            // scalarResultsControlEVMPeakLocOQPSK
            // 
            this.scalarResultsControlEVMPeakLocOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlEVMPeakLocOQPSK.Location = new System.Drawing.Point(291, 23);
            this.scalarResultsControlEVMPeakLocOQPSK.Name = "scalarResultsControlEVMPeakLocOQPSK";
            this.scalarResultsControlEVMPeakLocOQPSK.Result = null;
            this.scalarResultsControlEVMPeakLocOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlEVMPeakLocOQPSK.TabIndex = 38;
            this.scalarResultsControlEVMPeakLocOQPSK.Text = "-- ";
            // 
            // scalarResultsControlOffsetEVMPeakOQPSK
            // 
            this.scalarResultsControlOffsetEVMPeakOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlOffsetEVMPeakOQPSK.Location = new System.Drawing.Point(196, 67);
            this.scalarResultsControlOffsetEVMPeakOQPSK.Name = "scalarResultsControlOffsetEVMPeakOQPSK";
            this.scalarResultsControlOffsetEVMPeakOQPSK.Result = null;
            this.scalarResultsControlOffsetEVMPeakOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlOffsetEVMPeakOQPSK.TabIndex = 37;
            this.scalarResultsControlOffsetEVMPeakOQPSK.Text = "-- ";
            // 
            // scalarResultsControlEVMPeakOQPSK
            // 
            this.scalarResultsControlEVMPeakOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlEVMPeakOQPSK.Location = new System.Drawing.Point(197, 23);
            this.scalarResultsControlEVMPeakOQPSK.Name = "scalarResultsControlEVMPeakOQPSK";
            this.scalarResultsControlEVMPeakOQPSK.Result = null;
            this.scalarResultsControlEVMPeakOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlEVMPeakOQPSK.TabIndex = 37;
            this.scalarResultsControlEVMPeakOQPSK.Text = "-- ";
            // 
            // scalarResultsControlOffsetEVMRMSOQPSK
            // 
            this.scalarResultsControlOffsetEVMRMSOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlOffsetEVMRMSOQPSK.Location = new System.Drawing.Point(102, 67);
            this.scalarResultsControlOffsetEVMRMSOQPSK.Name = "scalarResultsControlOffsetEVMRMSOQPSK";
            this.scalarResultsControlOffsetEVMRMSOQPSK.Result = null;
            this.scalarResultsControlOffsetEVMRMSOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlOffsetEVMRMSOQPSK.TabIndex = 36;
            this.scalarResultsControlOffsetEVMRMSOQPSK.Text = "-- ";
            // 
            // scalarResultsControlEVMRMSOQPSK
            // 
            this.scalarResultsControlEVMRMSOQPSK.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlEVMRMSOQPSK.Location = new System.Drawing.Point(103, 23);
            this.scalarResultsControlEVMRMSOQPSK.Name = "scalarResultsControlEVMRMSOQPSK";
            this.scalarResultsControlEVMRMSOQPSK.Result = null;
            this.scalarResultsControlEVMRMSOQPSK.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlEVMRMSOQPSK.TabIndex = 36;
            this.scalarResultsControlEVMRMSOQPSK.Text = "-- ";
            // 
            // OQPSKSignalQualityControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.label7OQPSK);
            this.Controls.Add(this.label6OQPSK);
            this.Controls.Add(this.label5OQPSK);
            this.Controls.Add(this.label3OQPSK);
            this.Controls.Add(this.scalarResultsControlPhaseErrPeakLocOQPSK);
            this.Controls.Add(this.scalarResultsControlPhaseErrPeakOQPSK);
            this.Controls.Add(this.scalarResultsControlPhaseErrRMSOQPSK);
            this.Controls.Add(this.labelPhaseErrRMSOQPSK);
            this.Controls.Add(this.scalarResultsControlMagErrPeakLocOQPSK);
            this.Controls.Add(this.scalarResultsControlMagErrPeakOQPSK);
            this.Controls.Add(this.scalarResultsControlMagErrRMSOQPSK);
            this.Controls.Add(this.labelMagErrRMSOQPSK);
            this.Controls.Add(this.scalarResultsControlOffsetEVMPeakDBOQPSK);
            this.Controls.Add(this.scalarResultsControlEVMPeakDBOQPSK);
            this.Controls.Add(this.scalarResultsControlOffsetEVMRMSDBOQPSK);
            this.Controls.Add(this.scalarResultsControlMERRMSDBOQPSK);
            this.Controls.Add(this.scalarResultsControlEVMRMSDBOQPSK);
            this.Controls.Add(this.scalarResultsControlRhoOQPSK);
            this.Controls.Add(this.label1OQPSK);
            this.Controls.Add(this.scalarResultsControlQuadErrorOQPSK);
            this.Controls.Add(this.scalarResultsControlFreqErrorOQPSK);
            this.Controls.Add(this.scalarResultsControlGainImbOQPSK);
            this.Controls.Add(this.scalarResultsControlCarrierFeedThruOQPSK);
            this.Controls.Add(this.scalarResultsControlOffsetEVMPeakLocOQPSK);
            this.Controls.Add(this.scalarResultsControlEVMPeakLocOQPSK);
            this.Controls.Add(this.scalarResultsControlOffsetEVMPeakOQPSK);
            this.Controls.Add(this.scalarResultsControlEVMPeakOQPSK);
            this.Controls.Add(this.scalarResultsControlOffsetEVMRMSOQPSK);
            this.Controls.Add(this.scalarResultsControlEVMRMSOQPSK);
            this.Controls.Add(this.label4OQPSK);
            this.Controls.Add(this.label9OQPSK);
            this.Controls.Add(this.label8OQPSK);
            this.Controls.Add(this.labelFreqErrorOQPSK);
            this.Controls.Add(this.labelMERRMSOQPSK);
            this.Controls.Add(this.labelOFFSETEVMOQPSK);
            this.Controls.Add(this.labelEVMRMSOQPSK);
            this.Controls.Add(this.labelBurstOQPSK);
            this.Controls.Add(this.label2OQPSK);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "OQPSKSignalQualityControl";
            this.Size = new System.Drawing.Size(398, 278);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
