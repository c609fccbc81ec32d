/*
 * Binds a trace-density settings panel to a set of IDPSAParameters so that its checkbox and four
 * numeric entry boxes edit those parameters. Setting Parameters binds the show-measurement
 * checkbox at once and registers a handler through the notify helper. When SourceSettingsProvided
 * signals, that handler binds frequency, amplitude and their tolerances from the source's trigger
 * settings. Dispose releases the helper together with the designer components.
 */
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class DPxDensityControl : UserControl
    {
        /// <summary>
        /// Read by the SourceSettingsProvided handler, so it must be assigned before that handler
        /// can run.
        /// </summary>
        private IDPSAParameters parameters;
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public DPxDensityControl()
        {
            InitializeComponent();
        }

        public IDPSAParameters Parameters
        {
            set
            {
                // Assigned first because the handler registered below dereferences this field.
                parameters = value;

                pcbShowMeasurement.Parameter = parameters.ShowDensityMeasurement;

                helper.Add(parameters.SourceSettingsProvided, new System.EventHandler(this.SourceSettingsProvided_ValueChanged), true);
                // Initialize runs after the handler is added; the helper holding this subscription
                // is disposed in Dispose.
                helper.Initialize();
            }
        }

        private void SourceSettingsProvided_ValueChanged(object sender, System.EventArgs e)
        {
            // All four boxes are rebound on each notification. A setting that is not an
            // INumericParameter reaches its box as null through the "as" cast.
            necFrequency.Parameter = parameters.SourceSettings.TriggerSettings.DPxDensityFrequencySetting as INumericParameter;
            necAmplitude.Parameter = parameters.SourceSettings.TriggerSettings.DPxDensityAmplitudeSetting as INumericParameter;
            necFrequencyTolerance.Parameter = parameters.SourceSettings.TriggerSettings.DPxDensityFrequencyToleranceSetting as INumericParameter;
            necAmplitudeTolerance.Parameter = parameters.SourceSettings.TriggerSettings.DPxDensityAmplitudeToleranceSetting as INumericParameter;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposed before the designer container, with the rest of the managed cleanup,
                // only when disposing is true.
                helper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private ParameterCheckBox pcbShowMeasurement;
        private Label label1;
        private ParameterCheckBox pcbAverage;
        private GroupBox groupBox1;
        private Label label4;
        private NumericEntryControl necAmplitude;
        private Label label3;
        private NumericEntryControl necFrequency;
        private Label label2;
        private Label label5;
        private NumericEntryControl necAmplitudeTolerance;
        private NumericEntryControl necFrequencyTolerance;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pcbShowMeasurement = new ParameterCheckBox();
            this.label1 = new Label();
            this.pcbAverage = new ParameterCheckBox();
            this.groupBox1 = new GroupBox();
            this.label5 = new Label();
            this.label4 = new Label();
            this.necAmplitudeTolerance = new NumericEntryControl();
            this.necAmplitude = new NumericEntryControl();
            this.label3 = new Label();
            this.necFrequencyTolerance = new NumericEntryControl();
            this.necFrequency = new NumericEntryControl();
            this.label2 = new Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pcbShowMeasurement
            // 
            this.pcbShowMeasurement.AutoSize = true;
            this.pcbShowMeasurement.Location = new System.Drawing.Point(24, 24);
            this.pcbShowMeasurement.Name = "pcbShowMeasurement";
            this.pcbShowMeasurement.Size = new System.Drawing.Size(136, 18);
            this.pcbShowMeasurement.TabIndex = 0;
            this.pcbShowMeasurement.Text = "Show measurement";
            this.pcbShowMeasurement.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(42, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(139, 32);
            this.label1.TabIndex = 1;
            this.label1.Text = "(measurement always visible for DPX Trigger)";
            // 
            // pcbAverage
            // 
            this.pcbAverage.AutoSize = true;
            this.pcbAverage.Location = new System.Drawing.Point(24, 90);
            this.pcbAverage.Name = "pcbAverage";
            this.pcbAverage.Size = new System.Drawing.Size(71, 18);
            this.pcbAverage.TabIndex = 2;
            this.pcbAverage.Text = "Average";
            this.pcbAverage.UseVisualStyleBackColor = true;
            this.pcbAverage.Visible = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.necAmplitudeTolerance);
            this.groupBox1.Controls.Add(this.necAmplitude);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.necFrequencyTolerance);
            this.groupBox1.Controls.Add(this.necFrequency);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(207, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(398, 134);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Measurement box";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(223, 75);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(24, 14);
            this.label5.TabIndex = 4;
            this.label5.Text = "+/-";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(223, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(24, 14);
            this.label4.TabIndex = 4;
            this.label4.Text = "+/-";
            // 
            // necAmplitudeTolerance
            // 
            this.necAmplitudeTolerance.Location = new System.Drawing.Point(253, 72);
            this.necAmplitudeTolerance.Name = "necAmplitudeTolerance";
            this.necAmplitudeTolerance.Size = new System.Drawing.Size(132, 22);
            this.necAmplitudeTolerance.TabIndex = 3;
            // 
            // necAmplitude
            // 
            this.necAmplitude.Location = new System.Drawing.Point(85, 72);
            this.necAmplitude.Name = "necAmplitude";
            this.necAmplitude.Size = new System.Drawing.Size(132, 22);
            this.necAmplitude.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 75);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(66, 14);
            this.label3.TabIndex = 2;
            this.label3.Text = "Amplitude:";
            // 
            // necFrequencyTolerance
            // 
            this.necFrequencyTolerance.Location = new System.Drawing.Point(253, 21);
            this.necFrequencyTolerance.Name = "necFrequencyTolerance";
            this.necFrequencyTolerance.Size = new System.Drawing.Size(132, 22);
            this.necFrequencyTolerance.TabIndex = 1;
            // 
            // necFrequency
            // 
            this.necFrequency.Location = new System.Drawing.Point(85, 21);
            this.necFrequency.Name = "necFrequency";
            this.necFrequency.Size = new System.Drawing.Size(132, 22);
            this.necFrequency.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 14);
            this.label2.TabIndex = 0;
            this.label2.Text = "Frequency:";
            // 
            // DPxDensityControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.pcbAverage);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pcbShowMeasurement);
            this.Font = new System.Drawing.Font("Tahoma", 9f);
            this.Name = "DPxDensityControl";
            this.Size = new System.Drawing.Size(608, 141);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }




}
