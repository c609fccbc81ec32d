/*
 * A WinForms scale panel that extends the power vertical scale control with a colour-scale group
 * for the DPX bitmap. After construction the editors are unbound. SetScalingParameters binds the
 * inherited vertical and horizontal editors, plus the colour min, max, curve, scheme and legend
 * controls, to the given parameter objects. The Auto Color button only requests autoscaling
 * through the bitmap's ColorAutoscale parameter, and does nothing until parameters are bound.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// This control contains parameter editors for the horiziontal
    /// and vertical scales, which are displayed on either side of the
    /// trace.
    /// </summary>
    public class DPxScaleControl : Lancer.PluginsShared.PowerVerticalScaleControl
    {
        /// <summary>
        /// Privately hold the settings parameters so we know what
        /// object to set the color gamma, min, and max values for.
        /// </summary>
        private IDPSAParameters parameters;
        /// <summary>
        /// Designer container; Dispose releases it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        
        #region Designer Fields
        private GroupBox groupBoxColorScale;
        private IntensityColorControl eecColorScheme;
        private NumericEntryControl necColorMax;
        private Label label6;
        private Label label7;
        private NumericEntryControl necColorMin;
        private Label label8;
        private ColorLegend colorLegend;
        private NumericEntryControl necGamma;
        private Label label1;
        private Button buttonColorAutoscale;
        #endregion

        public DPxScaleControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the parameter objects that should be used with the front end
        /// controls. Must be called before the controls can do anything.
        /// </summary>
        /// <param name="parameters">The frontend settings parameters.</param>
        /// <param name="systemParameters">The system parameters.</param>
        /// <param name="hiParameters">The global display parameters.</param>
        public void SetScalingParameters(IDPSAParameters parameters, 
            ILancerAnalysisParameters systemParameters, 
            IGlobalHIParameters hiParameters)
        {
            this.parameters = parameters;

            // Vertical scale limits come from the DPSA parameters, while the power units come from
            // the system parameters.
            SetPowerVerticalScaling(parameters.TopOfGraph,
                parameters.BottomOfGraph,
                parameters.VertScale,
                parameters.VerticalAutoScale,
                systemParameters.PowerUnits);

            // The explicit cast throws InvalidCastException if FrequencyScale's object does not
            // implement INumericParameter.
            base.SetHorizParameters(
                parameters.FrequencyOffset,
                (INumericParameter)parameters.FrequencyScale,
                parameters.FrequencyResetScale,
                false);

            //Assign color parameters
            necColorMin.Parameter = parameters.Traces.BitmapTrace.ColorMin;
            necColorMax.Parameter = parameters.Traces.BitmapTrace.ColorMax;
            necGamma.Parameter = parameters.Traces.BitmapTrace.ColorGamma;
            // The scheme selector and the legend are bound to the same gradient parameter. The
            // curve editor and the legend likewise share ColorGamma.
            eecColorScheme.Parameter = hiParameters.IntensityColorGradient;
            colorLegend.IntensityColorParameter = hiParameters.IntensityColorGradient;
            colorLegend.GammaParameter = parameters.Traces.BitmapTrace.ColorGamma;
        }

        private void buttonColorAutoscale_Click(object sender, System.EventArgs e)
        {
            // Initialization guard
            if (parameters == null)
                return;

            // Setting the flag is the whole action; the colour range itself is not computed in
            // this control.
            parameters.Traces.BitmapTrace.ColorAutoscale.Value = true;
        }

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on an explicit dispose, not from a finalizer
            // pass.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxColorScale = new System.Windows.Forms.GroupBox();
            this.buttonColorAutoscale = new System.Windows.Forms.Button();
            this.necGamma = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label1 = new System.Windows.Forms.Label();
            this.eecColorScheme = new Zalrotor.RF.RSA.HI.IntensityColorControl();
            this.necColorMax = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.necColorMin = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label8 = new System.Windows.Forms.Label();
            this.colorLegend = new Zalrotor.RF.RSA.HI.ColorLegend();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBoxColorScale.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonResetScale
            // 
            this.buttonResetScale.Location = new System.Drawing.Point(412, 8);
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(187, 8);
            this.groupBox1.Size = new System.Drawing.Size(165, 128);
            // 
            // groupBox2
            // 
            this.groupBox2.Size = new System.Drawing.Size(165, 128);
            // 
            // buttonVertAutoScale
            // 
            this.buttonVertAutoScale.Location = new System.Drawing.Point(64, 96);
            // 
            // necVertScale
            // 
            this.necVertScale.Location = new System.Drawing.Point(64, 24);
            // 
            // necVertOffset
            // 
            this.necVertOffset.Location = new System.Drawing.Point(64, 60);
            // 
            // necHorizOffset
            // 
            this.necHorizOffset.Location = new System.Drawing.Point(64, 60);
            // 
            // necHorizScale
            // 
            this.necHorizScale.Location = new System.Drawing.Point(64, 24);
            // 
            // labelVertScale
            // 
            this.labelVertScale.AutoSize = true;
            this.labelVertScale.Location = new System.Drawing.Point(19, 28);
            this.labelVertScale.Size = new System.Drawing.Size(39, 14);
            // 
            // labelVertOffset
            // 
            this.labelVertOffset.AutoSize = true;
            this.labelVertOffset.Location = new System.Drawing.Point(5, 64);
            this.labelVertOffset.Size = new System.Drawing.Size(53, 14);
            // 
            // labelHorizScale
            // 
            this.labelHorizScale.AutoSize = true;
            this.labelHorizScale.Location = new System.Drawing.Point(16, 28);
            this.labelHorizScale.Size = new System.Drawing.Size(39, 14);
            // 
            // labelHorizOffset
            // 
            this.labelHorizOffset.AutoSize = true;
            this.labelHorizOffset.Location = new System.Drawing.Point(5, 63);
            this.labelHorizOffset.Size = new System.Drawing.Size(53, 14);
            // 
            // buttonResetHorizScale
            // 
            this.buttonResetHorizScale.Location = new System.Drawing.Point(64, 96);
            // 
            // groupBoxColorScale
            // 
            this.groupBoxColorScale.Controls.Add(this.buttonColorAutoscale);
            this.groupBoxColorScale.Controls.Add(this.necGamma);
            this.groupBoxColorScale.Controls.Add(this.label1);
            this.groupBoxColorScale.Controls.Add(this.eecColorScheme);
            this.groupBoxColorScale.Controls.Add(this.necColorMax);
            this.groupBoxColorScale.Controls.Add(this.label6);
            this.groupBoxColorScale.Controls.Add(this.label7);
            this.groupBoxColorScale.Controls.Add(this.necColorMin);
            this.groupBoxColorScale.Controls.Add(this.label8);
            this.groupBoxColorScale.Controls.Add(this.colorLegend);
            this.groupBoxColorScale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxColorScale.Location = new System.Drawing.Point(358, 8);
            this.groupBoxColorScale.Name = "groupBoxColorScale";
            this.groupBoxColorScale.Size = new System.Drawing.Size(246, 128);
            this.groupBoxColorScale.TabIndex = 14;
            this.groupBoxColorScale.TabStop = false;
            this.groupBoxColorScale.Text = "DPX Bitmap (Signal Density)";
            
            // 
            // buttonColorAutoscale
            // 
            this.buttonColorAutoscale.Location = new System.Drawing.Point(184, 77);
            this.buttonColorAutoscale.Name = "buttonColorAutoscale";
            this.buttonColorAutoscale.Size = new System.Drawing.Size(56, 39);
            this.buttonColorAutoscale.TabIndex = 17;
            this.buttonColorAutoscale.Text = "Auto Color";
            this.buttonColorAutoscale.UseVisualStyleBackColor = true;
            this.buttonColorAutoscale.Click += new System.EventHandler(this.buttonColorAutoscale_Click);
            // 
            // necGamma
            // 
            this.necGamma.Location = new System.Drawing.Point(196, 46);
            this.necGamma.Name = "necGamma";
            this.necGamma.Size = new System.Drawing.Size(44, 22);
            this.necGamma.TabIndex = 16;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(193, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 14);
            this.label1.TabIndex = 15;
            this.label1.Text = "Curve";
            // 
            // eecColorScheme
            // 
            this.eecColorScheme.AbbreviatedNames = false;
            this.eecColorScheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eecColorScheme.Location = new System.Drawing.Point(50, 28);
            this.eecColorScheme.Name = "eecColorScheme";
            this.eecColorScheme.Size = new System.Drawing.Size(126, 22);
            this.eecColorScheme.TabIndex = 9;
            // 
            // necColorMax
            // 
            this.necColorMax.Location = new System.Drawing.Point(50, 60);
            this.necColorMax.Name = "necColorMax";
            this.necColorMax.Size = new System.Drawing.Size(86, 22);
            this.necColorMax.TabIndex = 11;
            this.necColorMax.TabStop = false;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 63);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(32, 14);
            this.label6.TabIndex = 10;
            this.label6.Text = "Max:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(15, 97);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(29, 14);
            this.label7.TabIndex = 12;
            this.label7.Text = "Min:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // necColorMin
            // 
            this.necColorMin.Location = new System.Drawing.Point(50, 94);
            this.necColorMin.Name = "necColorMin";
            this.necColorMin.Size = new System.Drawing.Size(86, 22);
            this.necColorMin.TabIndex = 13;
            this.necColorMin.TabStop = false;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(38, 14);
            this.label8.TabIndex = 8;
            this.label8.Text = "Color:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // colorLegend
            // 
            this.colorLegend.BackColor = System.Drawing.Color.Black;
            this.colorLegend.Location = new System.Drawing.Point(142, 60);
            this.colorLegend.Name = "colorLegend";
            this.colorLegend.Size = new System.Drawing.Size(34, 56);
            this.colorLegend.TabIndex = 14;
            // 
            // DPxScaleControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxColorScale);
            this.Name = "DPxScaleControl";
            this.Controls.SetChildIndex(this.buttonResetScale, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.groupBoxColorScale, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBoxColorScale.ResumeLayout(false);
            this.groupBoxColorScale.PerformLayout();
            this.ResumeLayout(false);

        }
    
        #endregion
    }
}
