using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// User control to bind to a magnitude vs time measurement.
    /// </summary>
    public class MagnitudeVsTimeDisplayControl : DecimatableDisplayUserControl
    {

        /// <summary>
        /// this control allows the user to specify whether to show a marker for the rf power trigger
        /// </summary>
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbShowTriggerLevel;
        /// <summary>
        /// The derived class has its own designer container separate from the base one, and each
        /// Dispose frees its own.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Constructor for the MagnitudeVsTimeDisplayControl class.
        /// </summary>
        public MagnitudeVsTimeDisplayControl() : base()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Set after InitializeComponent so that the designer code does not override it.
            this.ShowTraceLegendControl = true;
        }

        #region Component Designer generated code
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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pcbShowTriggerLevel = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.SuspendLayout();
            // 
            // maxTracePointsControl1
            // 
            this.maxTracePointsControl1.Location = new System.Drawing.Point(313, 21);
            this.maxTracePointsControl1.Size = new System.Drawing.Size(115, 22);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(204, 24);
            // 
            // labelDecimating
            // 
            this.labelDecimating.Location = new System.Drawing.Point(434, 24);
            // 
            // pcbShowTriggerLevel
            // 
            this.pcbShowTriggerLevel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbShowTriggerLevel.Location = new System.Drawing.Point(207, 101);
            this.pcbShowTriggerLevel.Name = "pcbShowTriggerLevel";
            this.pcbShowTriggerLevel.Size = new System.Drawing.Size(208, 24);
            this.pcbShowTriggerLevel.TabIndex = 4;
            this.pcbShowTriggerLevel.Text = "Show Power Trigger level";
            // 
            // MagnitudeVsTimeDisplayControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.Controls.Add(this.pcbShowTriggerLevel);
            this.Name = "MagnitudeVsTimeDisplayControl";
            this.Controls.SetChildIndex(this.maxTracePointsControl1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.labelDecimating, 0);
            this.Controls.SetChildIndex(this.pcbShowTriggerLevel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// the magnitude vs time parameters
        /// </summary>
        public IMagnitudeVsTimeParameters Parameters
        {
            set
            {
                // Assigning the decimation parameter attaches the base class handler and sets the
                // label right away.
                this.GraphParameters = value.Graph;
                this.MaxTraceParameter = value.MaximumTracePoints;
                this.DecimationFactorParameter = value.DecimationFactor;
                this.pcbShowTriggerLevel.Parameter = value.ShowTriggerLevel;
            }
        }
    }
}
