/*
 * Edits measurement frequency and measurement bandwidth, offers a span-link check box, and
 * provides a button that asks for the maximum realtime bandwidth. Assigning AnalysisParameters
 * binds the entry controls and check box to parameters of the analysis set. The button click calls
 * the virtual SetBWToMax only after that assignment has happened. Several controls are protected
 * so subclasses can adjust them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Control for Frequency and MBW
	/// </summary>
	public class FrequencyAndBWControl : UserControl
	{ 
        /// <summary>
        /// Null until AnalysisParameters is assigned; the button handler depends on this to skip
        /// clicks made before binding.
        /// </summary>
        Zalrotor.RF.Lancer.ILancerAnalysisParameters analysisParameters;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label2;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necMF;
        protected Zalrotor.RF.RSA.HI.NumericEntryControl necMBW;
        protected Zalrotor.RF.RSA.HI.ParameterCheckBox pcbLinkSpanToMBW;
        protected System.Windows.Forms.Button buttonSetMaxMBW;
        protected System.Windows.Forms.Label labelMBW;

		public FrequencyAndBWControl()
		{
			InitializeComponent();
		}

        public Zalrotor.RF.Lancer.ILancerAnalysisParameters AnalysisParameters
        {
            // Set-only; a null value throws at the first member access. The label reading Center
            // Frequency is bound to MeasurementFrequency.
            set
            {
                analysisParameters = value;
                necMF.Parameter = analysisParameters.MeasurementFrequency;
                necMBW.Parameter = analysisParameters.MeasurementBandwidth;
                pcbLinkSpanToMBW.Parameter = analysisParameters.LockSpanToMeasurementBandwidth;
            }
        }

        /// <summary>
        /// Override point for subclasses; the default writes true to the analysis set's
        /// SetMaximumRealtimeBandwidth flag.
        /// </summary>
        protected virtual void SetBWToMax()
        {
            analysisParameters.SetMaximumRealtimeBandwidth.Value = true;
        }

        private void buttonSetMaxMBW_Click(object sender, EventArgs e)
        {
            // Guard for a click before AnalysisParameters is set, which would otherwise
            // dereference a null field.
            if (analysisParameters == null)
                return;

            SetBWToMax();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.labelMBW = new System.Windows.Forms.Label();
            this.necMBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.pcbLinkSpanToMBW = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.buttonSetMaxMBW = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.necMF = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.SuspendLayout();
            // 
            // labelMBW
            // 
            this.labelMBW.AutoSize = true;
            this.labelMBW.Location = new System.Drawing.Point(179, 23);
            this.labelMBW.Name = "labelMBW";
            this.labelMBW.Size = new System.Drawing.Size(158, 14);
            this.labelMBW.TabIndex = 2;
            this.labelMBW.Text = "Measurement BW, no filter:";
            // 
            // necMBW
            // 
            this.necMBW.Location = new System.Drawing.Point(343, 19);
            this.necMBW.Name = "necMBW";
            this.necMBW.Size = new System.Drawing.Size(116, 22);
            this.necMBW.TabIndex = 3;
            // 
            // pcbLinkSpanToMBW
            // 
            this.pcbLinkSpanToMBW.AutoSize = true;
            this.pcbLinkSpanToMBW.Location = new System.Drawing.Point(466, 22);
            this.pcbLinkSpanToMBW.Name = "pcbLinkSpanToMBW";
            this.pcbLinkSpanToMBW.Size = new System.Drawing.Size(94, 18);
            this.pcbLinkSpanToMBW.TabIndex = 4;
            this.pcbLinkSpanToMBW.Text = "Link to Span";
            this.pcbLinkSpanToMBW.UseVisualStyleBackColor = true;
            // 
            // buttonSetMaxMBW
            // 
            this.buttonSetMaxMBW.Location = new System.Drawing.Point(343, 49);
            this.buttonSetMaxMBW.Name = "buttonSetMaxMBW";
            this.buttonSetMaxMBW.Size = new System.Drawing.Size(117, 25);
            this.buttonSetMaxMBW.TabIndex = 5;
            this.buttonSetMaxMBW.Text = "Set to max BW";
            this.buttonSetMaxMBW.UseVisualStyleBackColor = true;
            this.buttonSetMaxMBW.Click += new System.EventHandler(this.buttonSetMaxMBW_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(109, 14);
            this.label2.TabIndex = 0;
            this.label2.Text = "Center Frequency:";
            // 
            // necMF
            // 
            this.necMF.Location = new System.Drawing.Point(16, 60);
            this.necMF.Name = "necMF";
            this.necMF.Size = new System.Drawing.Size(116, 22);
            this.necMF.TabIndex = 1;
            // 
            // FrequencyAndBWControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonSetMaxMBW);
            this.Controls.Add(this.pcbLinkSpanToMBW);
            this.Controls.Add(this.necMF);
            this.Controls.Add(this.necMBW);
            this.Controls.Add(this.labelMBW);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FrequencyAndBWControl";
            this.Size = new System.Drawing.Size(608, 141);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
