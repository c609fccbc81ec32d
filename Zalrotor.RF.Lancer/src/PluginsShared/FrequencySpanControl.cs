/*
 * Binds five numeric parameters to labelled edit controls and adds two controls of its own: an
 * Auto check box mirroring the step-size parameter's Auto flag, and a max-span button that writes
 * a boolean parameter. The Auto state flows both ways. Parameter changes reach the box through the
 * notify helper, and user clicks write back to the parameter. The button and the check-box
 * handlers use references stored by SetParameters, so they are null until it runs.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Zalrotor.RF.RSA.HI;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Panel that edits center, start, stop, span and step size, and requests the maximum span.
    /// </summary>
    public class FrequencySpanControl : UserControl
    {
        private Button buttonMaxSpan;
        protected UnstackedTEC tecCenter;
        protected UnstackedTEC tecStart;
        protected UnstackedTEC tecStop;
        protected UnstackedTEC tecSpan;
        protected CheckBox checkBoxAutoStepSize;
        protected UnstackedTEC tecStepSize; 
        private System.ComponentModel.Container components = null; 
        /// <summary>
        /// Kept so its Auto flag can be both read into and written from the check box.
        /// </summary>
        private INumericParameter m_stepSize;
        private IBooleanParameter m_maxRTSpan;
        /// <summary>
        /// Created with the control so Dispose can call it even when SetParameters was never
        /// called.
        /// </summary>
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        
        public FrequencySpanControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Releases the parameter notifications registered in SetParameters.
                m_notifyHelper.Dispose();

                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        public void SelectSpanControl()
        {
            this.tecSpan.Focus();
        }

        /// <summary>
        /// Must be called before the step-size check box or max-span button is used, since their
        /// handlers use the stored parameters.
        /// </summary>
        public void SetParameters(INumericParameter cf, INumericParameter startF, INumericParameter stopF,
            INumericParameter span, INumericParameter stepSize, IBooleanParameter maxRealtimeSpan)
        {
            tecCenter.Parameter = cf;
            tecStart.Parameter = startF;
            tecStop.Parameter = stopF;
            tecSpan.Parameter = span;
            tecStepSize.Parameter = stepSize;
            m_stepSize = stepSize;
            m_maxRTSpan = maxRealtimeSpan;

            // Keeps the Auto check box in step with the step-size parameter's Auto flag when it
            // changes elsewhere.
            m_notifyHelper.Add(stepSize, "AutoChanged", new EventHandler(OnStepsizeAutoChanged), true);
            m_notifyHelper.Initialize();
        }

        private void OnStepsizeAutoChanged(Object sender, EventArgs e)
        {
            // Reads the flag from the stored parameter rather than the sender, so the box shows
            // the parameter's current state.
            checkBoxAutoStepSize.Checked = m_stepSize.Auto;
        }

        /// <summary>
        /// Click rather than CheckedChanged, so setting Checked from OnStepsizeAutoChanged does not
        /// write back to the parameter.
        /// </summary>
        private void checkBoxStepSize_Click(object sender, EventArgs e)
        {
            m_stepSize.Auto = checkBoxAutoStepSize.Checked;
        }

        /// <summary>
        /// Write-only and excluded from designer serialization, so the caption set in
        /// InitializeComponent stays until a host assigns a mode.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MaxSpanType MaxSpanMode
        {
            // Changes only the button caption; the click always sets the max realtime span
            // parameter.
            set 
            {
                switch(value)
                {
                    case MaxSpanType.MaxRealtimeSpan:
                        buttonMaxSpan.Text = "Max Realtime Span";
                        break;
                    default:
                        buttonMaxSpan.Text = "Max Span";
                        break;
                }
            }
        }

        private void buttonMaxSpan_Click(object sender, System.EventArgs e)
        {
            // Writes true on every click.
            m_maxRTSpan.Value = true;
        }

        #region Component Designer generated code
        /// <summary>
        /// The max-span button is anchored top and right, so it follows the right edge when the
        /// panel is resized. The editors keep fixed positions.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxAutoStepSize = new System.Windows.Forms.CheckBox();
            this.buttonMaxSpan = new System.Windows.Forms.Button();
            this.tecCenter = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecStart = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecStop = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecSpan = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecStepSize = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.SuspendLayout();
            // 
            // checkBoxAutoStepSize
            // 
            this.checkBoxAutoStepSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxAutoStepSize.Location = new System.Drawing.Point(224, 112);
            this.checkBoxAutoStepSize.Name = "checkBoxAutoStepSize";
            this.checkBoxAutoStepSize.Size = new System.Drawing.Size(56, 24);
            this.checkBoxAutoStepSize.TabIndex = 4;
            this.checkBoxAutoStepSize.Text = "Auto";
            this.checkBoxAutoStepSize.Click += new System.EventHandler(this.checkBoxStepSize_Click);
            // 
            // buttonMaxSpan
            // 
            this.buttonMaxSpan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonMaxSpan.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonMaxSpan.Location = new System.Drawing.Point(468, 14);
            this.buttonMaxSpan.Name = "buttonMaxSpan";
            this.buttonMaxSpan.Size = new System.Drawing.Size(112, 32);
            this.buttonMaxSpan.TabIndex = 6;
            this.buttonMaxSpan.Text = "Max Realtime Span";
            this.buttonMaxSpan.Click += new System.EventHandler(this.buttonMaxSpan_Click);
            // 
            // tecCenter
            // 
            this.tecCenter.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecCenter.KnobIcon = false;
            this.tecCenter.LabelText = "Center:";
            this.tecCenter.LabelWidth = 72;
            this.tecCenter.Location = new System.Drawing.Point(22, 16);
            this.tecCenter.Name = "tecCenter";
            this.tecCenter.Size = new System.Drawing.Size(186, 22);
            this.tecCenter.TabIndex = 0;
            this.tecCenter.TabStop = false;
            this.tecCenter.TextBoxVisible = true;
            // 
            // tecStart
            // 
            this.tecStart.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecStart.KnobIcon = false;
            this.tecStart.LabelText = "Start:";
            this.tecStart.LabelWidth = 72;
            this.tecStart.Location = new System.Drawing.Point(22, 48);
            this.tecStart.Name = "tecStart";
            this.tecStart.Size = new System.Drawing.Size(186, 22);
            this.tecStart.TabIndex = 59;
            this.tecStart.TabStop = false;
            this.tecStart.TextBoxVisible = true;
            // 
            // tecStop
            // 
            this.tecStop.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecStop.KnobIcon = false;
            this.tecStop.LabelText = "Stop:";
            this.tecStop.LabelWidth = 72;
            this.tecStop.Location = new System.Drawing.Point(22, 80);
            this.tecStop.Name = "tecStop";
            this.tecStop.Size = new System.Drawing.Size(186, 22);
            this.tecStop.TabIndex = 2;
            this.tecStop.TabStop = false;
            this.tecStop.TextBoxVisible = true;
            // 
            // tecSpan
            // 
            this.tecSpan.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecSpan.KnobIcon = false;
            this.tecSpan.LabelText = "Span:";
            this.tecSpan.LabelWidth = 54;
            this.tecSpan.Location = new System.Drawing.Point(248, 16);
            this.tecSpan.Name = "tecSpan";
            this.tecSpan.Size = new System.Drawing.Size(168, 22);
            this.tecSpan.TabIndex = 5;
            this.tecSpan.TabStop = false;
            this.tecSpan.TextBoxVisible = true;
            // 
            // tecStepSize
            // 
            this.tecStepSize.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecStepSize.KnobIcon = false;
            this.tecStepSize.LabelText = "Step Size:";
            this.tecStepSize.LabelWidth = 72;
            this.tecStepSize.Location = new System.Drawing.Point(22, 112);
            this.tecStepSize.Name = "tecStepSize";
            this.tecStepSize.Size = new System.Drawing.Size(186, 22);
            this.tecStepSize.TabIndex = 2;
            this.tecStepSize.TabStop = false;
            this.tecStepSize.TextBoxVisible = true;
            // 
            // FrequencySpanControl
            // 
            this.Controls.Add(this.tecSpan);
            this.Controls.Add(this.tecStepSize);
            this.Controls.Add(this.tecStop);
            this.Controls.Add(this.tecStart);
            this.Controls.Add(this.tecCenter);
            this.Controls.Add(this.checkBoxAutoStepSize);
            this.Controls.Add(this.buttonMaxSpan);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FrequencySpanControl";
            this.Size = new System.Drawing.Size(608, 141);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
