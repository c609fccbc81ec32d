/*
 * Settings panel for the digitizer source. It shows three parameter check boxes, bound to the
 * sample-rate, acquisition and vertical control cells of an acquisition-parameters object, and a
 * button that requests a reset of the digitizer to its defaults. The caller sets DigitizerType to
 * fill in the label and button text, and must set Parameters before the check boxes or the button
 * have any effect.
 */
namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Zalrotor.RF.RSA.HI;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Summary description for DigitizerSettings.
    /// </summary>
    public class DigitizerSettings : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        private ParameterCheckBox pcbSampleRate;
        private ParameterCheckBox pcbVertParams;
        private ParameterCheckBox pcbAcqParams;
        private Label labelCheckBoxes;
        private Button buttonReset;

        private IAcquisitionParametersInternal parameters;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout. The label and button text set here are replaced once
        /// DigitizerType is assigned.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelCheckBoxes = new System.Windows.Forms.Label();
            this.pcbSampleRate = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbVertParams = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbAcqParams = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.buttonReset = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelCheckBoxes
            // 
            this.labelCheckBoxes.Location = new System.Drawing.Point(5, 4);
            this.labelCheckBoxes.Name = "labelCheckBoxes";
            this.labelCheckBoxes.Size = new System.Drawing.Size(254, 23);
            this.labelCheckBoxes.TabIndex = 4;
            this.labelCheckBoxes.Text = "checkbox label placed here:";
            this.labelCheckBoxes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pcbSampleRate
            // 
            this.pcbSampleRate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbSampleRate.Location = new System.Drawing.Point(150, 30);
            this.pcbSampleRate.Name = "pcbSampleRate";
            this.pcbSampleRate.Size = new System.Drawing.Size(125, 24);
            this.pcbSampleRate.TabIndex = 5;
            this.pcbSampleRate.Text = "Sample Rate";
            // 
            // pcbVertParams
            // 
            this.pcbVertParams.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbVertParams.Location = new System.Drawing.Point(150, 90);
            this.pcbVertParams.Name = "pcbVertParams";
            this.pcbVertParams.Size = new System.Drawing.Size(125, 24);
            this.pcbVertParams.TabIndex = 6;
            this.pcbVertParams.Text = "Vertical settings";
            // 
            // pcbAcqParams
            // 
            this.pcbAcqParams.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbAcqParams.Location = new System.Drawing.Point(150, 60);
            this.pcbAcqParams.Name = "pcbAcqParams";
            this.pcbAcqParams.Size = new System.Drawing.Size(223, 24);
            this.pcbAcqParams.TabIndex = 7;
            this.pcbAcqParams.Text = "Other acquisition/horizontal settings";
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(413, 27);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(152, 37);
            this.buttonReset.TabIndex = 8;
            this.buttonReset.Text = "Reset all scope settings to default values";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // DigitizerSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.pcbAcqParams);
            this.Controls.Add(this.pcbVertParams);
            this.Controls.Add(this.pcbSampleRate);
            this.Controls.Add(this.labelCheckBoxes);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "DigitizerSettings";
            this.Size = new System.Drawing.Size(709, 143);
            this.ResumeLayout(false);
        }

        #region public members
        public DigitizerSettings()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();
        }

        public string DigitizerType
        {
            set
            {
                this.labelCheckBoxes.Text = "SignalVu sets " + value + " controls:";
                this.buttonReset.Text = "Reset all " + value + " settings to default values";
            }
        }

        /// <summary>
        /// The value must not be null, since its members are read immediately, and the check boxes
        /// then edit those cells directly.
        /// </summary>
        public IAcquisitionParametersInternal Parameters
        {
            set
            {
                this.parameters = value;
                this.pcbSampleRate.Parameter = value.ControlSampleRate;
                this.pcbAcqParams.Parameter = value.ControlAcquisitionParameters;
                this.pcbVertParams.Parameter = value.ControlVerticalParameters;
            }
        }
        #endregion public members

        #region protected members
        #endregion protected members

        #region private members
        #endregion private members

        #region private controls code
        private void buttonReset_Click(object sender, EventArgs e)
        {
            if (this.parameters != null)
            {
                // Writing true to this cell is the reset request. Until Parameters is set, a click
                // is ignored.
                this.parameters.ResetDigitizerToDefaults.Value = true;
            }
        }
        #endregion
    }
}
