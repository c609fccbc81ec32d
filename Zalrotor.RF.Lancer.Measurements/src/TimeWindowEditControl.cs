/*
 * A Windows Forms strip that lets the user pick one of four time-window values (analysis offset,
 * analysis length, spectrum offset, spectrum length) with image radio buttons and edit it in one
 * shared numeric entry control. The current choice is held in an enum parameter. Button presses
 * write that parameter, and its ValueChanged notification rebinds the editor and the actual-value
 * label, checks the matching button and recomputes visibility. Spectrum mode changes also
 * recompute visibility. Both parameter setters register their handlers with one notify helper, and
 * the trace readout only receives a collection and forwards click subscriptions.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

using Zalrotor.RF.Lancer.Measurements.Properties;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class TimeWindowEditControl : UserControl
	{
		private System.Windows.Forms.RadioButton rbAnalysisOffset;
		private System.Windows.Forms.RadioButton rbAnalysisLength;
		private System.Windows.Forms.RadioButton rbSpectrumOffset;
		private System.Windows.Forms.RadioButton rbSpectrumLength;
		private Zalrotor.RF.RSA.HI.NumericEntryControl necTimingParameter;
		private System.Windows.Forms.Label labelActual;
		private Zalrotor.RF.RSA.HI.ParameterLabel labelActualValue;
		private System.Windows.Forms.Label labelLockedToAnalysisTime;
		private PluginsShared.TraceReadoutControl traceReadoutControl;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Null until AnalysisTimingParameters is assigned; overview_ValueChanged and
		/// ShowTimeControl return early while it is null.
		/// </summary>
		private IAnalysisTimingParameters timing;
		/// <summary>
		/// Which of the four timing values is being edited; the radio button handlers write it, and
		/// overview_ValueChanged and ShowTimeControl read it.
		/// </summary>
		private IEnumParameter<OverviewControl> overview;

		/// <summary>
		/// ISDB notification helper.
		/// </summary>
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();

		public TimeWindowEditControl()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The helper is disposed only on the explicit disposing path, together with the
				// designer components.
				helper.Dispose();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelActual = new System.Windows.Forms.Label();
            this.necTimingParameter = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelLockedToAnalysisTime = new System.Windows.Forms.Label();
            this.rbSpectrumLength = new System.Windows.Forms.RadioButton();
            this.rbSpectrumOffset = new System.Windows.Forms.RadioButton();
            this.rbAnalysisLength = new System.Windows.Forms.RadioButton();
            this.rbAnalysisOffset = new System.Windows.Forms.RadioButton();
            this.labelActualValue = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.traceReadoutControl = new Zalrotor.RF.Lancer.PluginsShared.TraceReadoutControl();
            this.SuspendLayout();
            // 
            // labelActual
            // 
            this.labelActual.AutoSize = true;
            this.labelActual.Location = new System.Drawing.Point(212, 4);
            this.labelActual.Name = "labelActual";
            this.labelActual.Size = new System.Drawing.Size(40, 13);
            this.labelActual.TabIndex = 45;
            this.labelActual.Text = "Actual:";
            this.labelActual.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // necTimingParameter
            // 
            this.necTimingParameter.Location = new System.Drawing.Point(120, 0);
            this.necTimingParameter.Name = "necTimingParameter";
            this.necTimingParameter.Size = new System.Drawing.Size(90, 20);
            this.necTimingParameter.TabIndex = 1;
            this.necTimingParameter.TabStop = false;
            // 
            // labelLockedToAnalysisTime
            // 
            this.labelLockedToAnalysisTime.Location = new System.Drawing.Point(120, 4);
            this.labelLockedToAnalysisTime.Name = "labelLockedToAnalysisTime";
            this.labelLockedToAnalysisTime.Size = new System.Drawing.Size(232, 16);
            this.labelLockedToAnalysisTime.TabIndex = 2;
            this.labelLockedToAnalysisTime.Text = "Using Analysis Time";
            this.labelLockedToAnalysisTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rbSpectrumLength
            // 
            this.rbSpectrumLength.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbSpectrumLength.Image = global::Zalrotor.RF.Lancer.Measurements.Properties.Resources.SaLength_Normal;
            this.rbSpectrumLength.Location = new System.Drawing.Point(88, 0);
            this.rbSpectrumLength.Name = "rbSpectrumLength";
            this.rbSpectrumLength.Size = new System.Drawing.Size(28, 24);
            this.rbSpectrumLength.TabIndex = 46;
            this.rbSpectrumLength.TabStop = true;
            this.rbSpectrumLength.UseVisualStyleBackColor = true;
            this.rbSpectrumLength.CheckedChanged += new System.EventHandler(this.rbSpectrumLength_CheckedChanged);
            // 
            // rbSpectrumOffset
            // 
            this.rbSpectrumOffset.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbSpectrumOffset.Image = global::Zalrotor.RF.Lancer.Measurements.Properties.Resources.SaOS_Normal;
            this.rbSpectrumOffset.Location = new System.Drawing.Point(61, 0);
            this.rbSpectrumOffset.Name = "rbSpectrumOffset";
            this.rbSpectrumOffset.Size = new System.Drawing.Size(28, 24);
            this.rbSpectrumOffset.TabIndex = 46;
            this.rbSpectrumOffset.TabStop = true;
            this.rbSpectrumOffset.UseVisualStyleBackColor = true;
            this.rbSpectrumOffset.CheckedChanged += new System.EventHandler(this.rbSpectrumOffset_CheckedChanged);
            // 
            // rbAnalysisLength
            // 
            this.rbAnalysisLength.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbAnalysisLength.Image = global::Zalrotor.RF.Lancer.Measurements.Properties.Resources.AnLength_Normal;
            this.rbAnalysisLength.Location = new System.Drawing.Point(30, 0);
            this.rbAnalysisLength.Name = "rbAnalysisLength";
            this.rbAnalysisLength.Size = new System.Drawing.Size(28, 24);
            this.rbAnalysisLength.TabIndex = 46;
            this.rbAnalysisLength.TabStop = true;
            this.rbAnalysisLength.UseVisualStyleBackColor = true;
            this.rbAnalysisLength.CheckedChanged += new System.EventHandler(this.rbAnalysisLength_CheckedChanged);
            // 
            // rbAnalysisOffset
            // 
            this.rbAnalysisOffset.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbAnalysisOffset.Image = global::Zalrotor.RF.Lancer.Measurements.Properties.Resources.AnOS_Normal;
            this.rbAnalysisOffset.Location = new System.Drawing.Point(3, 0);
            this.rbAnalysisOffset.Name = "rbAnalysisOffset";
            this.rbAnalysisOffset.Size = new System.Drawing.Size(28, 24);
            this.rbAnalysisOffset.TabIndex = 46;
            this.rbAnalysisOffset.TabStop = true;
            this.rbAnalysisOffset.UseVisualStyleBackColor = true;
            this.rbAnalysisOffset.CheckedChanged += new System.EventHandler(this.rbAnalysisOffset_CheckedChanged);
            // 
            // labelActualValue
            // 
            this.labelActualValue.Location = new System.Drawing.Point(253, 4);
            this.labelActualValue.Name = "labelActualValue";
            this.labelActualValue.Size = new System.Drawing.Size(75, 16);
            this.labelActualValue.TabIndex = 45;
            // 
            // traceReadoutControl
            // 
            this.traceReadoutControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.traceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.traceReadoutControl.Location = new System.Drawing.Point(330, 0);
            this.traceReadoutControl.Name = "traceReadoutControl";
            this.traceReadoutControl.RightJustified = true;
            this.traceReadoutControl.Size = new System.Drawing.Size(198, 24);
            this.traceReadoutControl.TabIndex = 47;
            // 
            // TimeWindowEditControl
            // 
            this.Controls.Add(this.traceReadoutControl);
            this.Controls.Add(this.rbSpectrumLength);
            this.Controls.Add(this.rbSpectrumOffset);
            this.Controls.Add(this.rbAnalysisLength);
            this.Controls.Add(this.rbAnalysisOffset);
            this.Controls.Add(this.labelActualValue);
            this.Controls.Add(this.labelActual);
            this.Controls.Add(this.necTimingParameter);
            this.Controls.Add(this.labelLockedToAnalysisTime);
            this.Name = "TimeWindowEditControl";
            this.Size = new System.Drawing.Size(528, 24);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        public IAnalysisTimingParameters AnalysisTimingParameters
        {
            set
            {
                timing = value;

                // The setter dereferences value.SpectrumMode at once, so the assigned value must
                // not be null.
                helper.Add(timing.SpectrumMode,
                    "ValueChanged",
                    new EventHandler(this.SpectrumMode_ValueChanged), true);

                // Initialize follows each Add, so it runs once in each of the two setters.
                helper.Initialize();
            }
        }

        public IEnumParameter<OverviewControl> OverviewControlParameter
        {
            set
            {
                // The two setters may run in either order: ShowTimeControl does nothing until both
                // fields are set.
                overview = value;

                helper.Add(overview,
                        "ValueChanged",
                        new EventHandler(overview_ValueChanged), true);

                helper.Initialize();
            }
        }

        public RSA.Shared.ITraceParametersCollection TraceCollection
        {
            set
            {
                // Passed straight to the readout control; this control keeps no copy.
                traceReadoutControl.TraceCollection = value;
            }
        }

        /// <summary>
        /// Example: overview becomes SpectrumLength, so the editor is bound to
        /// SpectrumLengthRequested, the label to SpectrumLengthActual, and rbSpectrumLength is
        /// checked, whose CheckedChanged handler assigns the same value back to overview.
        /// </summary>
        private void overview_ValueChanged(object sender, EventArgs e)
        {
            if (timing == null)
            {
                return;
            }

            switch (overview.Value)
            {
            case OverviewControl.AnalysisLength:
                this.necTimingParameter.Parameter = this.timing.LengthRequested;
                this.labelActualValue.Parameter = this.timing.LengthActual;
                this.rbAnalysisLength.Checked = true;
                break;

            case OverviewControl.AnalysisOffset:
                this.necTimingParameter.Parameter = this.timing.Offset;
                // Offsets have no actual readback, so the actual-value label is unbound.
                this.labelActualValue.Parameter = null;
                this.rbAnalysisOffset.Checked = true;
                break;

            case OverviewControl.SpectrumLength:
                this.necTimingParameter.Parameter = this.timing.SpectrumLengthRequested;
                this.labelActualValue.Parameter = this.timing.SpectrumLengthActual;
                this.rbSpectrumLength.Checked = true;
                break;

            case OverviewControl.SpectrumOffset:
                this.necTimingParameter.Parameter = this.timing.SpectrumOffset;
                this.labelActualValue.Parameter = null;
                this.rbSpectrumOffset.Checked = true;
                break;
            }
            // Visibility depends on the newly selected value, so it is recomputed after rebinding.
            ShowTimeControl();
        }

        private void SpectrumMode_ValueChanged(object sender, EventArgs e)
        {
            ShowTimeControl();
        }

        private void ShowTimeControl()
        {
            if (overview == null || timing == null)
            {
                return;
            }

            OverviewControl control = overview.Value;
            // Analysis selections fall outside the switch and keep the editor visible.
            bool show = true;

            switch (control)
            {
                case OverviewControl.SpectrumLength:
                    /* fall through */
                case OverviewControl.SpectrumOffset:
                    // Example: SpectrumOffset with a spectrum mode other than Independent gives
                    // show false, which hides the editor and the actual readout and shows the
                    // locked label instead.
                    show = (timing.SpectrumMode.Value == SpectrumAnalysisTimeMode.Independent);
                    break;
            }
            necTimingParameter.Visible = show;

            // The locked label sits where the editor sits, and shows in its place when the
            // spectrum time is locked to the analysis time.
            labelLockedToAnalysisTime.Visible = !show;

            // The actual readout appears only for the two length selections, and only while the
            // editor is visible.
            bool showActual = show && 
                        ((control == OverviewControl.AnalysisLength) || (control == OverviewControl.SpectrumLength));
            labelActual.Visible = showActual;
            labelActualValue.Visible = showActual;
        }

        private void rbAnalysisOffset_CheckedChanged(object sender, System.EventArgs e)
        {
            // The image is swapped on both checking and unchecking. Only the newly checked button
            // writes overview, because unchecking the previous button also raises CheckedChanged.
            rbAnalysisOffset.Image = rbAnalysisOffset.Checked ? Resources.AnOS_Pressed : Resources.AnOS_Normal;
            if (rbAnalysisOffset.Checked)
            {
                overview.Value = OverviewControl.AnalysisOffset;
            }
        }

        private void rbAnalysisLength_CheckedChanged(object sender, System.EventArgs e)
        {
            // Same pattern as the analysis offset button, for the analysis length value.
            rbAnalysisLength.Image = rbAnalysisLength.Checked ? Resources.AnLength_Pressed : Resources.AnLength_Normal;
            if (rbAnalysisLength.Checked)
            {
                overview.Value = OverviewControl.AnalysisLength;
            }
        }

        private void rbSpectrumOffset_CheckedChanged(object sender, System.EventArgs e)
        {
            // Same pattern, for the spectrum offset value.
            rbSpectrumOffset.Image = rbSpectrumOffset.Checked ? Resources.SaOS_Pressed : Resources.SaOS_Normal;
            if (rbSpectrumOffset.Checked)
            {
                overview.Value = OverviewControl.SpectrumOffset;
            }
        }

        private void rbSpectrumLength_CheckedChanged(object sender, System.EventArgs e)
        {
            // Same pattern, for the spectrum length value.
            rbSpectrumLength.Image = rbSpectrumLength.Checked ? Resources.SaLength_Pressed : Resources.SaLength_Normal;
            if (rbSpectrumLength.Checked)
            {
                overview.Value = OverviewControl.SpectrumLength;
            }
        }

        /// <summary>
        /// Mouse down for any of the readout objects in the panel.
        /// </summary>
        public event EventHandler ReadoutControlClicked
        {
            // Subscriptions go straight to the readout control's Click event, so clicks elsewhere
            // on this control do not raise it.
            add
            {
                this.traceReadoutControl.Click += value;
            }
            remove
            {
                this.traceReadoutControl.Click -= value;
            }
        }
	}
}
