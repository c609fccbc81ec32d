using System;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// User control to bind to a IDecimatable measurement.
    /// </summary>
    public class DecimatableDisplayUserControl : Zalrotor.RF.Lancer.PluginsShared.DisplayUserControl
    {

        /// <summary>
        /// monitors the dcimation facor.
        /// </summary>
        private IReadOnlyNumericSetting decimationFactor;

        /// <summary>
        /// This boilerplate embedded control container.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// This helps manage handlers for IRunnable parameters
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        /// <summary>
        /// Selects the maximum number of trace points.
        /// </summary>
        protected MaxTracePointsControl maxTracePointsControl1;

        /// <summary>
        /// The max points label.
        /// </summary>
        protected System.Windows.Forms.Label label1;

        /// <summary>
        /// This indicates that we are showing reduced information
        /// </summary>
        protected System.Windows.Forms.Label labelDecimating;
        /// <summary>
        /// inits the control.
        /// </summary>
        public DecimatableDisplayUserControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// the Max Trace Points parameter
        /// </summary>
        public IEnumParameter<MaxTracePoints> MaxTraceParameter
        {
            set
            {
                this.maxTracePointsControl1.Parameter = value;
            }
        }

        /// <summary>
        /// the Decimation Factor parameter
        /// </summary>
        public IReadOnlyNumericSetting DecimationFactorParameter
        {
            set
            {
                this.decimationFactor = value;
                // The handler is called on ValueChanged. Initialize runs on every assignment, so
                // the label shows the current state at once.
                this.helper.Add(this.decimationFactor, "ValueChanged", new EventHandler(this.OnDecimationFactorChange), true);
                helper.Initialize();
            }
        }

        /// <summary>
        /// called when the dcimation factor changes.
        /// </summary>
        /// <param name="sender">parameter that triggers the event</param>
        /// <param name="e">arguments</param>
        private void OnDecimationFactorChange(Object sender, EventArgs e)
        {
            // The label appears only for factors above 1; a factor of 1 or below means no
            // decimation.
            this.labelDecimating.Visible = this.decimationFactor.Value > 1;
        }

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if disposing resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The helper is disposed so that parameter handlers stop calling into a disposed
                // control.
                this.helper.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.labelDecimating = new System.Windows.Forms.Label();
            this.maxTracePointsControl1 = new MaxTracePointsControl();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(207, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 14);
            this.label1.TabIndex = 5;
            this.label1.Text = "Max trace points:";
            // 
            // labelDecimating
            // 
            this.labelDecimating.AutoSize = true;
            this.labelDecimating.Location = new System.Drawing.Point(437, 22);
            this.labelDecimating.Name = "labelDecimating";
            this.labelDecimating.Size = new System.Drawing.Size(67, 14);
            this.labelDecimating.TabIndex = 6;
            this.labelDecimating.Text = "Decimating";
            // 
            // maxTracePointsControl1
            // 
            this.maxTracePointsControl1.AbbreviatedNames = false;
            this.maxTracePointsControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.maxTracePointsControl1.FormattingEnabled = true;
            this.maxTracePointsControl1.Location = new System.Drawing.Point(316, 19);
            this.maxTracePointsControl1.Name = "maxTracePointsControl1";
            this.maxTracePointsControl1.Size = new System.Drawing.Size(115, 22);
            this.maxTracePointsControl1.TabIndex = 4;
            // 
            // DecimatableDisplayUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelDecimating);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.maxTracePointsControl1);
            this.Name = "DecimatableDisplayUserControl";
            this.Controls.SetChildIndex(this.maxTracePointsControl1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.labelDecimating, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
