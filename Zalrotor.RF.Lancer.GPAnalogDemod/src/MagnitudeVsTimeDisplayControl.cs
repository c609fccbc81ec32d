/*
 * A display settings control for magnitude versus time that supplies its base class with the
 * graph, maximum trace points and decimation parameters taken from the analog demod parameters. It
 * also adds a hidden trigger level check box.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    public class MagnitudeVsTimeDisplayControl : DecimatableDisplayUserControl
    {
        public MagnitudeVsTimeDisplayControl()
        {
            InitializeComponent();
        }

        #region IControlWithInstrumentStateDatabase Members
        /// <summary>
        /// The Parameters that this control deals with.
        /// </summary>
        public IAmParameters Parameters
        {
            set
            {
                // The value is cast to IAnalogDemodVsTimeParameters, so an object that does not
                // implement it throws InvalidCastException. The property has no getter.
                GraphParameters = ((IAnalogDemodVsTimeParameters)value).Graph;
                MaxTraceParameter = ((IAnalogDemodVsTimeParameters)value).MaximumTracePoints;
                DecimationFactorParameter = ((IAnalogDemodVsTimeParameters)value).DecimationFactor;
            }
        }
        #endregion

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbShowTriggerLevel;
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.pcbShowTriggerLevel = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.SuspendLayout();
            // 
            // maxTracePointsControl
            // 
            this.maxTracePointsControl1.Size = new System.Drawing.Size(115, 22);
            // 
            // pcbShowTriggerLevel
            // 
            this.pcbShowTriggerLevel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbShowTriggerLevel.Location = new System.Drawing.Point(207, 101);
            this.pcbShowTriggerLevel.Name = "pcbShowTriggerLevel";
            this.pcbShowTriggerLevel.Size = new System.Drawing.Size(208, 24);
            this.pcbShowTriggerLevel.TabIndex = 4;
            this.pcbShowTriggerLevel.Text = "Show Power Trigger level";
            this.pcbShowTriggerLevel.Visible = false;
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
    }
}
