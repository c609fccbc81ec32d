/*
 * Trace-settings panel for the spectrogram that binds the spectrogram trace cells to the inherited
 * widgets. The enable control and the count checkbox are hidden, and the function-parameter box is
 * relabelled as a time in minutes and edits the trace's UpdateTime. It also shows the selected
 * line's time, and it shows or hides the time box whenever the processing cell changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Summary description for SpectrogramTraceParametersControl.
	/// </summary>
	public class SpectrogramTraceParametersControl : SpectrumSharedTraceParametersControl
	{
		private System.ComponentModel.Container components = null; 
		
        /// <summary>
        /// Kept so Processing_ValueChanged can read the current processing value.
        /// </summary>
        private ISpectrogramParameters parameters;

        private Label label1;
        private StringParameterLabel labelSelectedLineData;

        // listens for changes to trace settings
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

		public SpectrogramTraceParametersControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // No option to enable from this dialog.
            this.EnableTraceVisible = false;

            // Trace counting is irrelevant for the spectrogram.
            this.EnableCountCheckboxVisible = false;

            // Relabel the control to say "time" and not "range" in this simpler configuration.
            this.labelFunctionParameter.Text = "Time (Minutes):";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                // Releases the subscription to the processing cell.
                helper.Dispose();

				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		// <summary>
		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.labelSelectedLineData = new Zalrotor.RF.RSA.HI.StringParameterLabel();
            this.SuspendLayout();
            // 
            // eecDetection
            // 
            this.eecDetection.Size = new System.Drawing.Size(96, 22);
            // 
            // eecProcessing
            // 
            this.eecProcessing.Size = new System.Drawing.Size(96, 22);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 14);
            this.label1.TabIndex = 16;
            this.label1.Text = "Selected Line:";
            // 
            // labelSelectedLineData
            // 
            this.labelSelectedLineData.Location = new System.Drawing.Point(16, 29);
            this.labelSelectedLineData.Name = "labelSelectedLineData";
            this.labelSelectedLineData.Size = new System.Drawing.Size(160, 16);
            this.labelSelectedLineData.TabIndex = 17;
            // 
            // SpectrogramTraceParametersControl
            // 
            this.Controls.Add(this.labelSelectedLineData);
            this.Controls.Add(this.label1);
            this.Name = "SpectrogramTraceParametersControl";
            this.Controls.SetChildIndex(this.checkBoxCount, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.labelSelectedLineData, 0);
            this.Controls.SetChildIndex(this.pcbEnableTrace, 0);
            this.Controls.SetChildIndex(this.buttonBrowse, 0);
            this.Controls.SetChildIndex(this.checkBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.textBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.pcbFreezeTrace, 0);
            this.Controls.SetChildIndex(this.labelDetection, 0);
            this.Controls.SetChildIndex(this.labelFunction, 0);
            this.Controls.SetChildIndex(this.eecDetection, 0);
            this.Controls.SetChildIndex(this.buttonSaveTrace, 0);
            this.Controls.SetChildIndex(this.eecProcessing, 0);
            this.Controls.SetChildIndex(this.necFunctionParameter, 0);
            this.Controls.SetChildIndex(this.labelFunctionParameter, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		// Set up the UI gui widgets with the correct cells from the spectrogram parameters
		public ISpectrogramParameters Parameters
		{
			// Write-only; a null value throws when parameters.Traces is read.
			set {
				this.parameters = value;
                ISpectrogramTraceParameters trace = parameters.Traces.Trace;
                this.SetTraceParameters(trace, trace.Processing, trace.Detection);

                // The function-parameter box, relabelled "Time (Minutes):" in the constructor,
                // edits the update time.
                this.necFunctionParameter.Parameter = trace.UpdateTime;
                this.labelSelectedLineData.Parameter = value.SelectedLineTime;

                this.CISPRMode = parameters.CISPRMode;

                this.EnableCISPRWarning = true;

                // Subscribes by the event name "ValueChanged"; Initialize runs only after the
                // subscription is added.
                this.helper.Add(trace.Processing, "ValueChanged", this.Processing_ValueChanged, true);
                
                this.helper.Initialize();
			}
		}

        #region Private members

        // Called when processing cell changes value
        private void Processing_ValueChanged(object sender, EventArgs e)
        {
            // Reads through the stored parameters, so Parameters must be set first. None hides the
            // time box and its label, and any other processing value shows them.
            TraceProcessing value = this.parameters.Traces.Trace.Processing.Value;
            
            if (value == TraceProcessing.None)
            {
                this.necFunctionParameter.Visible = false;
                this.labelFunctionParameter.Visible = false;
            }
            else
            {
                this.necFunctionParameter.Visible = true;
                this.labelFunctionParameter.Visible = true;
            }
        }
		#endregion
	}
}
