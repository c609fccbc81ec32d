/*
 * A preferences panel for a DPX display binds a trace-points selector and a "show only trigger
 * frames" checkbox to an IDPSAParameters object. Setting Parameters wires the controls, registers
 * handlers through an IsdbNotifyHelper and then initializes it. The handlers hide the trace-points
 * controls when there is no real choice, and hide the checkbox unless density is supported. The
 * helper is disposed with the control.
 */
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class DPxPrefsControl : DisplayUserControl
	{
		/// <summary>
		/// The value is dereferenced at once, so it must not be null; handlers are registered
		/// before helper.Initialize runs them.
		/// </summary>
		public IDPSAParameters Parameters
		{
			set
			{
				parameters = value;

				GraphParameters = parameters.Graph;
				
				dpxTracePointsControl1.Parameter = parameters.DPxTracePoints;
				
				showOnlyTriggerFramesCheckBox.Parameter = parameters.ShowOnlyTriggerFrames;

				// We want to make sure we respond to changes to the following parameter
				helper.Add(parameters.DPxTracePoints, "RangeChanged", new EventHandler(DPxTracePoints_RangeChanged), true);

				// make sure we update the visibility of the Show Only Trigger Frames control when this changes
				helper.Add(parameters.SupportsDensity, new EventHandler(DPxPrefsControl_ValueChanged), true);

				// make the helper initialize all the above dependencies
				helper.Initialize();
			}
		}

		private void DPxPrefsControl_ValueChanged(object sender, EventArgs e)
		{
			if (parameters == null)
			{
				return;
			}

			// show the Only Trigger Frames option when the instrument supports Density traces
			bool visible = parameters.SupportsDensity.Value;
			showOnlyTriggerFramesCheckBox.Visible = visible;
		}

		// this method will update the visibility of the controls for DPX trace points
		private void DPxTracePoints_RangeChanged(object sender, EventArgs e)
		{
			if( parameters == null )
			{
				return;
			}

			// With a range of zero or one entry there is nothing to choose, so the label and
			// selector are hidden; two entries show them.
			bool visible = parameters.DPxTracePoints.Range.Length > 1;
			labelDPxTracePoints.Visible = visible; 
			dpxTracePointsControl1.Visible = visible;
		}

		/// <summary>
		/// Stays null until Parameters is set; both handlers return early while it is null.
		/// </summary>
		IDPSAParameters parameters = null;
		IsdbNotifyHelper helper = new IsdbNotifyHelper();

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelDPxTracePoints;
		private Zalrotor.RF.Lancer.Measurements.DPxTracePointsControl dpxTracePointsControl1;
		private Zalrotor.RF.RSA.HI.ParameterCheckBox showOnlyTriggerFramesCheckBox;

		public DPxPrefsControl()
		{
			InitializeComponent();
			ShowTraceLegendControl = true;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Disposing the helper releases the handlers registered in the Parameters setter.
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
			this.labelDPxTracePoints = new System.Windows.Forms.Label();
			this.dpxTracePointsControl1 = new Zalrotor.RF.Lancer.Measurements.DPxTracePointsControl();
			this.showOnlyTriggerFramesCheckBox = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
			this.SuspendLayout();
			// 
			// labelDPxTracePoints
			// 
			this.labelDPxTracePoints.AutoSize = true;
			this.labelDPxTracePoints.Location = new System.Drawing.Point(203, 22);
			this.labelDPxTracePoints.Name = "labelTracePoints";
			this.labelDPxTracePoints.Size = new System.Drawing.Size(79, 14);
			this.labelDPxTracePoints.TabIndex = 4;
			this.labelDPxTracePoints.Text = "Trace Points:";
			// 
			// dpxTracePointsControl1
			// 
			this.dpxTracePointsControl1.AbbreviatedNames = false;
			this.dpxTracePointsControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.dpxTracePointsControl1.FormattingEnabled = true;
			this.dpxTracePointsControl1.Location = new System.Drawing.Point(288, 19);
			this.dpxTracePointsControl1.Name = "eecTracePoints";
			this.dpxTracePointsControl1.Size = new System.Drawing.Size(78, 22);
			this.dpxTracePointsControl1.TabIndex = 5;
			// 
			// showOnlyTriggerFramesCheckBox
			// 
			this.showOnlyTriggerFramesCheckBox.AutoSize = true;
			this.showOnlyTriggerFramesCheckBox.Location = new System.Drawing.Point(207, 99);
			this.showOnlyTriggerFramesCheckBox.Name = "pcbFreeRun";
			this.showOnlyTriggerFramesCheckBox.Size = new System.Drawing.Size(192, 18);
			this.showOnlyTriggerFramesCheckBox.TabIndex = 6;
			this.showOnlyTriggerFramesCheckBox.Text = "DPX shows only trigger frames";
			this.showOnlyTriggerFramesCheckBox.UseVisualStyleBackColor = true;
			// 
			// DPxPrefsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.showOnlyTriggerFramesCheckBox);
			this.Controls.Add(this.labelDPxTracePoints);
			this.Controls.Add(this.dpxTracePointsControl1);
			this.Name = "DPxPrefsControl";
			this.Controls.SetChildIndex(this.dpxTracePointsControl1, 0);
			this.Controls.SetChildIndex(this.labelDPxTracePoints, 0);
			this.Controls.SetChildIndex(this.showOnlyTriggerFramesCheckBox, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		
	}
}
