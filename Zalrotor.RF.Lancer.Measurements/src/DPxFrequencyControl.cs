/*
 * Extends the frequency span control with a dwell time entry, its Auto check box and two labels.
 * These are shown or hidden together depending on whether the parameter set supports stitching.
 * Assigning Parameters binds the inherited center, start, stop, span, step size and max span
 * fields, and binds both dwell controls to the same dwell time parameter. It then registers a
 * change handler for the stitching flag with the notify helper. That handler also switches the
 * inherited maximum span mode between the swept and realtime limits.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using System.Drawing;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class DPxFrequencyControl : FrequencySpanControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelDwellTime;
		private Zalrotor.RF.RSA.HI.NumericEntryControl necDwellTime;
		private Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox pcbDwellAuto;
		private System.Windows.Forms.Label labelDwellInfo;
		private IDPSAParameters parameters;

		/// <summary>
		/// Owned by this control and disposed in Dispose along with the designer components.
		/// </summary>
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();

		public DPxFrequencyControl()
			: base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				helper.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.necDwellTime = new Zalrotor.RF.RSA.HI.NumericEntryControl();
			this.labelDwellTime = new System.Windows.Forms.Label();
			this.pcbDwellAuto = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
			this.labelDwellInfo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// checkBoxAutoStepSize
			// 
			this.checkBoxAutoStepSize.AutoSize = true;
			this.checkBoxAutoStepSize.Size = new System.Drawing.Size(59, 19);
			// 
			// necDwellTime
			// 
			this.necDwellTime.Location = new System.Drawing.Point(342, 64);
			this.necDwellTime.Name = "necDwellTime";
			this.necDwellTime.Size = new System.Drawing.Size(74, 22);
			this.necDwellTime.TabIndex = 60;
			// 
			// labelDwellTime
			// 
			this.labelDwellTime.AutoSize = true;
			this.labelDwellTime.Location = new System.Drawing.Point(264, 67);
			this.labelDwellTime.Name = "labelDwellTime";
			this.labelDwellTime.Size = new System.Drawing.Size(68, 14);
			this.labelDwellTime.TabIndex = 61;
			this.labelDwellTime.Text = "Dwell time:";
			// 
			// pcbDwellAuto
			// 
			this.pcbDwellAuto.AutoSize = true;
			this.pcbDwellAuto.Location = new System.Drawing.Point(422, 67);
			this.pcbDwellAuto.Name = "pcbDwellAuto";
			this.pcbDwellAuto.Size = new System.Drawing.Size(53, 18);
			this.pcbDwellAuto.TabIndex = 62;
			this.pcbDwellAuto.Text = "Auto";
			this.pcbDwellAuto.UseVisualStyleBackColor = true;
			// 
			// labelDwellInfo
			// 
			this.labelDwellInfo.AutoSize = true;
			this.labelDwellInfo.Location = new System.Drawing.Point(264, 81);
			this.labelDwellInfo.Name = "labelDwellInfo";
			this.labelDwellInfo.Size = new System.Drawing.Size(77, 14);
			this.labelDwellInfo.TabIndex = 63;
			this.labelDwellInfo.Text = "(swept only)";
			// 
			// DPxFrequencyControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.necDwellTime);
			this.Controls.Add(this.pcbDwellAuto);
			this.Controls.Add(this.labelDwellInfo);
			this.Controls.Add(this.labelDwellTime);
			this.Name = "DPxFrequencyControl";
			this.Controls.SetChildIndex(this.labelDwellTime, 0);
			this.Controls.SetChildIndex(this.labelDwellInfo, 0);
			this.Controls.SetChildIndex(this.pcbDwellAuto, 0);
			this.Controls.SetChildIndex(this.necDwellTime, 0);
			this.Controls.SetChildIndex(this.checkBoxAutoStepSize, 0);
			this.Controls.SetChildIndex(this.tecCenter, 0);
			this.Controls.SetChildIndex(this.tecStart, 0);
			this.Controls.SetChildIndex(this.tecStop, 0);
			this.Controls.SetChildIndex(this.tecStepSize, 0);
			this.Controls.SetChildIndex(this.tecSpan, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public IDPSAParameters Parameters
		{
			// Set-only; a null value throws NullReferenceException at the first member access.
			set
			{
                // Stored before the handler is registered, because SupportsStitching_ValueChanged
                // reads the stitching flag through this field rather than through sender.
                parameters = value;
                SetParameters(parameters.CenterFrequency, 
                    parameters.StartFrequency, 
                    parameters.StopFrequency, 
                    parameters.Span, 
                    parameters.StepSize, 
                    parameters.MaxSpan);
                necDwellTime.Parameter = parameters.DwellTime;
                // Same parameter as the entry box, so toggling Auto and typing a value act on one
                // dwell time setting.
                pcbDwellAuto.Parameter = parameters.DwellTime;

                helper.Add(parameters.SupportsStitching, SupportsStitching_ValueChanged, true);
                helper.Initialize();
			}
		}

        private void SupportsStitching_ValueChanged(object sender, EventArgs e)
        {
            bool doStitch = parameters.SupportsStitching.Value;

            this.labelDwellTime.Visible = doStitch;
            this.labelDwellInfo.Visible = doStitch;
            this.necDwellTime.Visible = doStitch;
            this.pcbDwellAuto.Visible = doStitch;

            // With stitching the span may grow to the swept maximum; without it the span is capped
            // at the realtime maximum.
            MaxSpanMode = doStitch ? MaxSpanType.MaxSweptSpan : MaxSpanType.MaxRealtimeSpan;
        }
    }
}
