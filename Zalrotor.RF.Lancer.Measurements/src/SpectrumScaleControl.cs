/*
 * Binds a power-scale panel to a spectrum-analyzer parameter object. Assigning Parameters links
 * the log checkbox, the vertical scaling entries and both reset parameters, and subscribes to the
 * frequency-axis selection through the notify helper. When that selection changes, the handler
 * relabels the two horizontal entries and rebinds them to the matching frequency parameters.
 * Parameters has to be assigned before the handler can do anything useful, because the handler
 * reads the stored parameter object.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;

using Zalrotor.RF.RSA.HI;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Adds a log-frequency checkbox to the power scale panel and lets the horizontal entries show
    /// either scale and position or zoom start and stop.
    /// </summary>
    public class SpectrumScaleControl : PowerVerticalScaleControl
    {
        public SpectrumScaleControl()
        {
            // The base constructor has already run at this point, so the inherited group boxes and
            // horizontal entries exist for the designer code to use.
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The helper holds the subscription made in the Parameters setter, so disposing it
                // here releases that handler together with the control.
                helper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region variables
        /// <summary>
        /// Stays null until Parameters is assigned; the selection handler reads it to choose which
        /// frequency parameters to bind.
        /// </summary>
        private ISpectrumAnalyzerParameters parameters;
        /// <summary>
        /// Created with the control, so it exists for RemoveAll on the first Parameters assignment
        /// and for Dispose even if Parameters is never set.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        #endregion

        #region variables
        private ParameterCheckBox pcbLog;
        private IContainer components;        
        #endregion


        #region methods
        public ISpectrumAnalyzerParameters Parameters
        {
            set
            {
                parameters = value;

                this.pcbLog.Parameter = parameters.LogFrequencyDisplay;

                // Clearing first means reassigning Parameters leaves no handler on a previously
                // assigned parameter object.
                helper.RemoveAll();
                helper.Add(parameters.FrequencyAxisControlsSelection, "ValueChanged", new System.EventHandler(this.FrequencyAxisControlsSelection_ValueChanged), true);
                helper.Initialize();

                this.VerticalResetScaleParameter = parameters.VerticalResetScale;
                this.SetPowerVerticalScaling(parameters.TopOfGraph, parameters.BottomOfGraph, parameters.VertScale, parameters.VerticalAutoScale, parameters.PowerUnits);

                this.HorizontalResetScaleParameter = parameters.FrequencyResetScale;
            }
        }   
     
        private void FrequencyAxisControlsSelection_ValueChanged(object sender, System.EventArgs e)
        {
            // A sender of another type is ignored, and enum values other than the two below leave
            // labels and bindings as they were.
            IEnumParameter<FrequencyControlsType> enumParameter = sender as IEnumParameter<FrequencyControlsType>;

            if (enumParameter != null)
            {
                FrequencyControlsType value = enumParameter.Value;

                switch (value)
                {
                    case FrequencyControlsType.CenterFrequencySpan:
                        this.labelHorizScale.Text = "Scale:";
                        this.labelHorizOffset.Text = "Position:";
                        // The offset entry is bound to FrequencyOffset and the scale entry to
                        // FrequencyScale. Both cases share FrequencyAutoScale.
                        this.SetHorizParameters(parameters.FrequencyOffset, parameters.FrequencyScale, parameters.FrequencyAutoScale);
                        break;

                    case FrequencyControlsType.StartStop:
                        this.labelHorizScale.Text = "Zoom Start:";
                        this.labelHorizOffset.Text = "Zoom Stop:";
                        // As in the Frequency case, the first argument feeds the offset entry and
                        // the second the scale entry, so Stop comes first to match the "Zoom Stop"
                        // label.
                        this.SetHorizParameters(parameters.FrequencyDisplayStop, parameters.FrequencyDisplayStart, parameters.FrequencyAutoScale);
                        break;
                }
            }
        }        
        #endregion

        #region Code added by the designer
        /// <summary>
        /// Adds the log checkbox to the inherited groupBox1, then sets child index 0 for each
        /// control in turn. Layout on both group boxes is suspended during these changes and
        /// resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.pcbLog = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pcbLog);
            this.groupBox1.Controls.SetChildIndex(this.labelHorizOffset, 0);
            this.groupBox1.Controls.SetChildIndex(this.labelHorizScale, 0);
            this.groupBox1.Controls.SetChildIndex(this.necHorizScale, 0);
            this.groupBox1.Controls.SetChildIndex(this.necHorizOffset, 0);
            this.groupBox1.Controls.SetChildIndex(this.buttonResetHorizScale, 0);
            this.groupBox1.Controls.SetChildIndex(this.pcbLog, 0);

            // 
            // pcbLog
            // 
            this.pcbLog.AutoSize = true;
            this.pcbLog.Location = new System.Drawing.Point(27, 99);
            this.pcbLog.Name = "pcbLog";
            this.pcbLog.Size = new System.Drawing.Size(46, 18);
            this.pcbLog.TabIndex = 13;
            this.pcbLog.Text = "Log";
            this.pcbLog.UseVisualStyleBackColor = true;
            // 
            // SpectrumScaleControl
            // 
            this.Name = "SpectrumScaleControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
