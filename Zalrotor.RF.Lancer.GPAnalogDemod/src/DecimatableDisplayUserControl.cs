/*
 * Display settings panel that adds a max-trace-points selector and a "Decimating" label to the
 * base DisplayUserControl. The label follows a decimation-factor setting whose change
 * notifications arrive through an IsdbNotifyHelper, and the control disposes that helper when it
 * is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Decimating DisplayUserControl for use by spectrum, AM, FM, PM (AnalogDemodMeasViews).  Not for any other measurements.
    /// </summary>
    public class DecimatableDisplayUserControl : DisplayUserControl
    {
        public DecimatableDisplayUserControl()
        {
            InitializeComponent();
        }

        #region public fields/properties

        /// <summary>
        /// Set a reference to the parameter to find the Max Trace Points
        /// </summary>
        public IEnumParameter<MaxTracePoints> MaxTraceParameter
        {
            // Binds the selector to the parameter. The property has no getter.
            set
            {
                maxTracePointsControl1.Parameter = value;
            }
        }

        /// <summary>
        /// Holds the decimation-factor subscription and is disposed in Dispose.
        /// </summary>
        IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public IReadOnlyNumericSetting DecimationFactorParameter
        {
            // Stores the setting, subscribes OnDecimationFactorChange to its ValueChanged event
            // and initializes the helper.
            set
            {
                decimationFactor = value;
                helper.Add(decimationFactor, nameof(IReadOnlyNumericSetting.ValueChanged), OnDecimationFactorChange, true);
                helper.Initialize();
            }
        }

        private IReadOnlyNumericSetting decimationFactor;

        #endregion public fields/properties

        #region Event Handlers

        /// <summary>
        /// event handler for changes to the decimation factor - show/hide the 'decimating' label.
        /// </summary>
        private void OnDecimationFactorChange(object sender, System.EventArgs e)
        {
            // Shows the label only while the factor exceeds 1, e.g. a factor of 1 hides it and 4
            // shows it.
            labelDecimating.Visible = decimationFactor.Value > 1;
        }

        #endregion Event Handlers

        #region GUI Stuff

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Releases the ISDB subscription together with the designer components.
                helper.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the caption, the selector and the decimating label from left to right in one
        /// row near the top of the control.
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

        protected MaxTracePointsControl maxTracePointsControl1;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label labelDecimating;

        #endregion GUI Stuff
    }
}
