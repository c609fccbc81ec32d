/*
 * A Windows Forms user control that arranges fixed labels and result readouts into a
 * signal-quality table: RMS, Peak and Location columns over EVM, EVM in dB, phase error and
 * magnitude error rows, then a divider and two-column readouts for MER, Rho, IQ origin offset,
 * frequency offset, gain imbalance and quadrature error.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI
{
    public class SignalQualityControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelPhaseErrRMS;
        private System.Windows.Forms.Label labelMagErrRMS;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label labelMERRMS;
        private System.Windows.Forms.Label labelEVMRMS;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// The readouts are internal so other code in the same assembly can fill in their results
        /// after construction.
        /// </summary>
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlPhaseErrPeakLoc;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlPhaseErrPeak;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlPhaseErrRMS;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlMagErrPeakLoc;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlMagErrPeak;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlMagErrRMS;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlEVMPeakDB;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlMERRMSDB;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlEVMRMSDB;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlRho;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlQuadError;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlFreqError;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlGainImb;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlCarrierFeedThru;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlEVMPeakLoc;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlEVMPeak;
        internal Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlEVMRMS;
        /// <summary>
        /// labelBurst and its caption label2 start hidden and stay hidden until other code sets
        /// them visible.
        /// </summary>
        internal System.Windows.Forms.Label labelBurst;
        internal System.Windows.Forms.Label labelFreqError;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Readout x positions 103, 197 and 291 match the RMS, Peak and Location headers. The rows
        /// sit at y 23, 43, 63 and 83. label3 is a 1-pixel dark line at y 105, anchored left and
        /// right so it stretches with the control's width. Each readout starts with a null Result
        /// and the text "-- ".
        /// </summary>
        private void InitializeComponent()
        {
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.labelPhaseErrRMS = new System.Windows.Forms.Label();
            this.labelMagErrRMS = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.labelFreqError = new System.Windows.Forms.Label();
            this.labelMERRMS = new System.Windows.Forms.Label();
            this.labelEVMRMS = new System.Windows.Forms.Label();
            this.labelBurst = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.scalarResultsControlPhaseErrPeakLoc = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlPhaseErrPeak = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlPhaseErrRMS = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlMagErrPeakLoc = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlMagErrPeak = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlMagErrRMS = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlEVMPeakDB = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlMERRMSDB = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlEVMRMSDB = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlRho = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlQuadError = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlFreqError = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlGainImb = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlCarrierFeedThru = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlEVMPeakLoc = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlEVMPeak = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlEVMRMS = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.SuspendLayout();
            // 
            // label7
            //
            this.label7.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(291, 2);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(80, 21);
            this.label7.TabIndex = 33;
            this.label7.Text = "Location";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            //
            this.label6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(197, 2);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(80, 21);
            this.label6.TabIndex = 32;
            this.label6.Text = "Peak";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            //
            this.label5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(103, 2);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(80, 21);
            this.label5.TabIndex = 31;
            this.label5.Text = "RMS";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            //
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right)));
            this.label3.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label3.Location = new System.Drawing.Point(8, 105);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(355, 1);
            this.label3.TabIndex = 50;
            // 
            // labelPhaseErrRMS
            //
            this.labelPhaseErrRMS.Location = new System.Drawing.Point(24, 61);
            this.labelPhaseErrRMS.Name = "labelPhaseErrRMS";
            this.labelPhaseErrRMS.Size = new System.Drawing.Size(73, 18);
            this.labelPhaseErrRMS.TabIndex = 42;
            this.labelPhaseErrRMS.Text = "Phase Error:";
            this.labelPhaseErrRMS.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelMagErrRMS
            //
            this.labelMagErrRMS.Location = new System.Drawing.Point(32, 81);
            this.labelMagErrRMS.Name = "labelMagErrRMS";
            this.labelMagErrRMS.Size = new System.Drawing.Size(64, 18);
            this.labelMagErrRMS.TabIndex = 46;
            this.labelMagErrRMS.Text = "Mag Error:";
            this.labelMagErrRMS.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            //
            this.label1.Location = new System.Drawing.Point(246, 109);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 18);
            this.label1.TabIndex = 59;
            this.label1.Text = "Rho:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4
            //
            this.label4.Location = new System.Drawing.Point(-8, 130);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(104, 18);
            this.label4.TabIndex = 51;
            this.label4.Text = "IQ Origin Offset:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label9
            //
            this.label9.Location = new System.Drawing.Point(182, 150);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(104, 18);
            this.label9.TabIndex = 57;
            this.label9.Text = "Quadrature Error:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label8
            //
            this.label8.Location = new System.Drawing.Point(0, 150);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(96, 18);
            this.label8.TabIndex = 55;
            this.label8.Text = "Gain Imbalance:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelFreqError
            //
            this.labelFreqError.Location = new System.Drawing.Point(178, 130);
            this.labelFreqError.Name = "labelFreqError";
            this.labelFreqError.Size = new System.Drawing.Size(108, 18);
            this.labelFreqError.TabIndex = 53;
            this.labelFreqError.Text = "Frequency Offset:";
            this.labelFreqError.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelMERRMS
            //
            this.labelMERRMS.Location = new System.Drawing.Point(0, 109);
            this.labelMERRMS.Name = "labelMERRMS";
            this.labelMERRMS.Size = new System.Drawing.Size(97, 18);
            this.labelMERRMS.TabIndex = 34;
            this.labelMERRMS.Text = "MER (RMS):";
            this.labelMERRMS.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelEVMRMS
            //
            this.labelEVMRMS.Location = new System.Drawing.Point(57, 21);
            this.labelEVMRMS.Name = "labelEVMRMS";
            this.labelEVMRMS.Size = new System.Drawing.Size(40, 18);
            this.labelEVMRMS.TabIndex = 35;
            this.labelEVMRMS.Text = "EVM:";
            this.labelEVMRMS.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelBurst
            //
            this.labelBurst.Location = new System.Drawing.Point(291, 170);
            this.labelBurst.Name = "labelBurst";
            this.labelBurst.Size = new System.Drawing.Size(80, 21);
            this.labelBurst.TabIndex = 62;
            this.labelBurst.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelBurst.Visible = false;
            // 
            // label2
            //
            this.label2.Location = new System.Drawing.Point(246, 170);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 18);
            this.label2.TabIndex = 61;
            this.label2.Text = "Burst:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label2.Visible = false;
            // 
            // scalarResultsControlPhaseErrPeakLoc
            //
            this.scalarResultsControlPhaseErrPeakLoc.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlPhaseErrPeakLoc.Location = new System.Drawing.Point(291, 63);
            this.scalarResultsControlPhaseErrPeakLoc.Name = "scalarResultsControlPhaseErrPeakLoc";
            this.scalarResultsControlPhaseErrPeakLoc.Result = null;
            this.scalarResultsControlPhaseErrPeakLoc.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlPhaseErrPeakLoc.TabIndex = 45;
            this.scalarResultsControlPhaseErrPeakLoc.Text = "-- ";
            // 
            // scalarResultsControlPhaseErrPeak
            //
            this.scalarResultsControlPhaseErrPeak.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlPhaseErrPeak.Location = new System.Drawing.Point(197, 63);
            this.scalarResultsControlPhaseErrPeak.Name = "scalarResultsControlPhaseErrPeak";
            this.scalarResultsControlPhaseErrPeak.Result = null;
            this.scalarResultsControlPhaseErrPeak.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlPhaseErrPeak.TabIndex = 44;
            this.scalarResultsControlPhaseErrPeak.Text = "-- ";
            // 
            // scalarResultsControlPhaseErrRMS
            //
            this.scalarResultsControlPhaseErrRMS.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlPhaseErrRMS.Location = new System.Drawing.Point(103, 63);
            this.scalarResultsControlPhaseErrRMS.Name = "scalarResultsControlPhaseErrRMS";
            this.scalarResultsControlPhaseErrRMS.Result = null;
            this.scalarResultsControlPhaseErrRMS.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlPhaseErrRMS.TabIndex = 43;
            this.scalarResultsControlPhaseErrRMS.Text = "-- ";
            // 
            // scalarResultsControlMagErrPeakLoc
            //
            this.scalarResultsControlMagErrPeakLoc.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlMagErrPeakLoc.Location = new System.Drawing.Point(291, 83);
            this.scalarResultsControlMagErrPeakLoc.Name = "scalarResultsControlMagErrPeakLoc";
            this.scalarResultsControlMagErrPeakLoc.Result = null;
            this.scalarResultsControlMagErrPeakLoc.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlMagErrPeakLoc.TabIndex = 49;
            this.scalarResultsControlMagErrPeakLoc.Text = "-- ";
            // 
            // scalarResultsControlMagErrPeak
            //
            this.scalarResultsControlMagErrPeak.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlMagErrPeak.Location = new System.Drawing.Point(197, 83);
            this.scalarResultsControlMagErrPeak.Name = "scalarResultsControlMagErrPeak";
            this.scalarResultsControlMagErrPeak.Result = null;
            this.scalarResultsControlMagErrPeak.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlMagErrPeak.TabIndex = 48;
            this.scalarResultsControlMagErrPeak.Text = "-- ";
            // 
            // scalarResultsControlMagErrRMS
            //
            this.scalarResultsControlMagErrRMS.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlMagErrRMS.Location = new System.Drawing.Point(103, 83);
            this.scalarResultsControlMagErrRMS.Name = "scalarResultsControlMagErrRMS";
            this.scalarResultsControlMagErrRMS.Result = null;
            this.scalarResultsControlMagErrRMS.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlMagErrRMS.TabIndex = 47;
            this.scalarResultsControlMagErrRMS.Text = "-- ";
            // 
            // scalarResultsControlEVMPeakDB
            //
            this.scalarResultsControlEVMPeakDB.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlEVMPeakDB.Location = new System.Drawing.Point(197, 43);
            this.scalarResultsControlEVMPeakDB.Name = "scalarResultsControlEVMPeakDB";
            this.scalarResultsControlEVMPeakDB.Result = null;
            this.scalarResultsControlEVMPeakDB.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlEVMPeakDB.TabIndex = 41;
            this.scalarResultsControlEVMPeakDB.Text = "-- ";
            // 
            // scalarResultsControlMERRMSDB
            //
            this.scalarResultsControlMERRMSDB.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlMERRMSDB.Location = new System.Drawing.Point(102, 111);
            this.scalarResultsControlMERRMSDB.Name = "scalarResultsControlMERRMSDB";
            this.scalarResultsControlMERRMSDB.Result = null;
            this.scalarResultsControlMERRMSDB.Size = new System.Drawing.Size(72, 18);
            this.scalarResultsControlMERRMSDB.TabIndex = 39;
            this.scalarResultsControlMERRMSDB.Text = "-- ";
            // 
            // scalarResultsControlEVMRMSDB
            //
            this.scalarResultsControlEVMRMSDB.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlEVMRMSDB.Location = new System.Drawing.Point(103, 43);
            this.scalarResultsControlEVMRMSDB.Name = "scalarResultsControlEVMRMSDB";
            this.scalarResultsControlEVMRMSDB.Result = null;
            this.scalarResultsControlEVMRMSDB.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlEVMRMSDB.TabIndex = 40;
            this.scalarResultsControlEVMRMSDB.Text = "-- ";
            // 
            // scalarResultsControlRho
            //
            this.scalarResultsControlRho.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlRho.Location = new System.Drawing.Point(291, 111);
            this.scalarResultsControlRho.Name = "scalarResultsControlRho";
            this.scalarResultsControlRho.Result = null;
            this.scalarResultsControlRho.Size = new System.Drawing.Size(72, 18);
            this.scalarResultsControlRho.TabIndex = 60;
            this.scalarResultsControlRho.Text = "-- ";
            // 
            // scalarResultsControlQuadError
            //
            this.scalarResultsControlQuadError.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlQuadError.Location = new System.Drawing.Point(291, 152);
            this.scalarResultsControlQuadError.Name = "scalarResultsControlQuadError";
            this.scalarResultsControlQuadError.Result = null;
            this.scalarResultsControlQuadError.Size = new System.Drawing.Size(80, 21);
            this.scalarResultsControlQuadError.TabIndex = 58;
            this.scalarResultsControlQuadError.Text = "-- ";
            // 
            // scalarResultsControlFreqError
            //
            this.scalarResultsControlFreqError.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlFreqError.Location = new System.Drawing.Point(291, 132);
            this.scalarResultsControlFreqError.Name = "scalarResultsControlFreqError";
            this.scalarResultsControlFreqError.Result = null;
            this.scalarResultsControlFreqError.Size = new System.Drawing.Size(80, 21);
            this.scalarResultsControlFreqError.TabIndex = 54;
            this.scalarResultsControlFreqError.Text = "-- ";
            // 
            // scalarResultsControlGainImb
            //
            this.scalarResultsControlGainImb.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlGainImb.Location = new System.Drawing.Point(102, 152);
            this.scalarResultsControlGainImb.Name = "scalarResultsControlGainImb";
            this.scalarResultsControlGainImb.Result = null;
            this.scalarResultsControlGainImb.Size = new System.Drawing.Size(72, 18);
            this.scalarResultsControlGainImb.TabIndex = 56;
            this.scalarResultsControlGainImb.Text = "-- ";
            // 
            // scalarResultsControlCarrierFeedThru
            //
            this.scalarResultsControlCarrierFeedThru.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlCarrierFeedThru.Location = new System.Drawing.Point(102, 132);
            this.scalarResultsControlCarrierFeedThru.Name = "scalarResultsControlCarrierFeedThru";
            this.scalarResultsControlCarrierFeedThru.Result = null;
            this.scalarResultsControlCarrierFeedThru.Size = new System.Drawing.Size(72, 18);
            this.scalarResultsControlCarrierFeedThru.TabIndex = 52;
            this.scalarResultsControlCarrierFeedThru.Text = "-- ";
            // 
            // scalarResultsControlEVMPeakLoc
            //
            this.scalarResultsControlEVMPeakLoc.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlEVMPeakLoc.Location = new System.Drawing.Point(291, 23);
            this.scalarResultsControlEVMPeakLoc.Name = "scalarResultsControlEVMPeakLoc";
            this.scalarResultsControlEVMPeakLoc.Result = null;
            this.scalarResultsControlEVMPeakLoc.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlEVMPeakLoc.TabIndex = 38;
            this.scalarResultsControlEVMPeakLoc.Text = "-- ";
            // 
            // scalarResultsControlEVMPeak
            //
            this.scalarResultsControlEVMPeak.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlEVMPeak.Location = new System.Drawing.Point(197, 23);
            this.scalarResultsControlEVMPeak.Name = "scalarResultsControlEVMPeak";
            this.scalarResultsControlEVMPeak.Result = null;
            this.scalarResultsControlEVMPeak.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlEVMPeak.TabIndex = 37;
            this.scalarResultsControlEVMPeak.Text = "-- ";
            // 
            // scalarResultsControlEVMRMS
            //
            this.scalarResultsControlEVMRMS.BackColor = System.Drawing.SystemColors.Control;
            this.scalarResultsControlEVMRMS.Location = new System.Drawing.Point(103, 23);
            this.scalarResultsControlEVMRMS.Name = "scalarResultsControlEVMRMS";
            this.scalarResultsControlEVMRMS.Result = null;
            this.scalarResultsControlEVMRMS.Size = new System.Drawing.Size(80, 18);
            this.scalarResultsControlEVMRMS.TabIndex = 36;
            this.scalarResultsControlEVMRMS.Text = "-- ";
            // 
            // SignalQualityControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.scalarResultsControlPhaseErrPeakLoc);
            this.Controls.Add(this.scalarResultsControlPhaseErrPeak);
            this.Controls.Add(this.scalarResultsControlPhaseErrRMS);
            this.Controls.Add(this.labelPhaseErrRMS);
            this.Controls.Add(this.scalarResultsControlMagErrPeakLoc);
            this.Controls.Add(this.scalarResultsControlMagErrPeak);
            this.Controls.Add(this.scalarResultsControlMagErrRMS);
            this.Controls.Add(this.labelMagErrRMS);
            this.Controls.Add(this.scalarResultsControlEVMPeakDB);
            this.Controls.Add(this.scalarResultsControlMERRMSDB);
            this.Controls.Add(this.scalarResultsControlEVMRMSDB);
            this.Controls.Add(this.scalarResultsControlRho);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.scalarResultsControlQuadError);
            this.Controls.Add(this.scalarResultsControlFreqError);
            this.Controls.Add(this.scalarResultsControlGainImb);
            this.Controls.Add(this.scalarResultsControlCarrierFeedThru);
            this.Controls.Add(this.scalarResultsControlEVMPeakLoc);
            this.Controls.Add(this.scalarResultsControlEVMPeak);
            this.Controls.Add(this.scalarResultsControlEVMRMS);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.labelFreqError);
            this.Controls.Add(this.labelMERRMS);
            this.Controls.Add(this.labelEVMRMS);
            this.Controls.Add(this.labelBurst);
            this.Controls.Add(this.label2);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SignalQualityControl";
            this.Size = new System.Drawing.Size(400, 236);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The fields are only created inside InitializeComponent, so it must run before any field
        /// is read.
        /// </summary>
        public SignalQualityControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
    }
}
