/*
 * Provides a two-tab panel for marker settings: one tab attaches a reference marker and four delta
 * markers to traces of the selected display, the other edits amplitude and DPX peak-definition
 * values. Setting Markers binds every entry control to parameters of the given IMarkers and builds
 * the array of five attach controls. ActiveView then passes the selected view's name and traces to
 * each attach control, so Markers must be set before ActiveView. DPX threshold and excursion
 * controls are rebound from markers whenever the DPX density mode changes.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

#endregion

namespace Zalrotor.RF.RSA.HI
{
	public class MarkerSettingsControl : System.Windows.Forms.UserControl
	{
		#region Private Data

		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageMarkerProp;
		private System.Windows.Forms.TabPage tabPageThresholds;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private MarkerAttachToControl markerAttachToControl0;
		private MarkerAttachToControl markerAttachToControl1;
		private MarkerAttachToControl markerAttachToControl2;
		private MarkerAttachToControl markerAttachToControl3;
		private MarkerAttachToControl markerAttachToControl4;
		private MarkerModeControl eecMarkerMode;
		private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
		private System.ComponentModel.Container components = null;

		private IMarkers markers;
		private RSAView view;
		IsdbNotifyHelper helper = new IsdbNotifyHelper();
		/// <summary>
		/// Attach controls in marker order, reference first; filled by the Markers setter and read
		/// by ActiveView.
		/// </summary>
		private MarkerAttachToControl[] markerAttachToControls;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBox3;
		private NumericEntryControl necPeakThreshold;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label8;
		private Zalrotor.RF.RSA.HI.NumericEntryControl necDPxSmoothing;
		private Zalrotor.RF.RSA.HI.NumericEntryControl necDPxExcursion;
		private Zalrotor.RF.RSA.HI.NumericEntryControl necDPxThreshold;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
        private NumericEntryControl necPeakExcursion;
        private Label label5;

        #endregion

        #region Constructor, Destructor

		public MarkerSettingsControl()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                // The helper holds the DPX density mode subscription made in the Markers setter.
                helper.Dispose();

				if (components != null) 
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
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageMarkerProp = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.eecMarkerMode = new Zalrotor.RF.RSA.HI.MarkerModeControl();
            this.label1 = new System.Windows.Forms.Label();
            this.markerAttachToControl1 = new Zalrotor.RF.RSA.HI.MarkerAttachToControl();
            this.markerAttachToControl2 = new Zalrotor.RF.RSA.HI.MarkerAttachToControl();
            this.markerAttachToControl3 = new Zalrotor.RF.RSA.HI.MarkerAttachToControl();
            this.markerAttachToControl4 = new Zalrotor.RF.RSA.HI.MarkerAttachToControl();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.markerAttachToControl0 = new Zalrotor.RF.RSA.HI.MarkerAttachToControl();
            this.tabPageThresholds = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.necDPxSmoothing = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necDPxExcursion = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necDPxThreshold = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.necPeakExcursion = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label5 = new System.Windows.Forms.Label();
            this.necPeakThreshold = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label4 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tabPageMarkerProp.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageThresholds.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPageMarkerProp);
            this.tabControl1.Controls.Add(this.tabPageThresholds);
            this.tabControl1.Font = new System.Drawing.Font("Tahoma", 9F);
            this.tabControl1.HotTrack = true;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.TabIndex = 2;
            // 
            // tabPageMarkerProp
            // 
            this.tabPageMarkerProp.Controls.Add(this.label3);
            this.tabPageMarkerProp.Controls.Add(this.label2);
            this.tabPageMarkerProp.Controls.Add(this.groupBox2);
            this.tabPageMarkerProp.Controls.Add(this.groupBox1);
            this.tabPageMarkerProp.Location = new System.Drawing.Point(4, 23);
            this.tabPageMarkerProp.Name = "tabPageMarkerProp";
            this.tabPageMarkerProp.Size = new System.Drawing.Size(608, 141);
            this.tabPageMarkerProp.TabIndex = 0;
            this.tabPageMarkerProp.Text = "Marker Properties";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 64);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 56);
            this.label3.TabIndex = 1;
            this.label3.Text = "Attach to: (in selected display)";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(32, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 16);
            this.label2.TabIndex = 0;
            this.label2.Text = "Marker:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.eecMarkerMode);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.markerAttachToControl1);
            this.groupBox2.Controls.Add(this.markerAttachToControl2);
            this.groupBox2.Controls.Add(this.markerAttachToControl3);
            this.groupBox2.Controls.Add(this.markerAttachToControl4);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox2.Location = new System.Drawing.Point(208, 8);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(392, 128);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Delta Markers";
            // 
            // eecMarkerMode
            // 
            this.eecMarkerMode.AbbreviatedNames = false;
            this.eecMarkerMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eecMarkerMode.Location = new System.Drawing.Point(136, 96);
            this.eecMarkerMode.Name = "eecMarkerMode";
            this.eecMarkerMode.Size = new System.Drawing.Size(121, 22);
            this.eecMarkerMode.TabIndex = 10;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(64, 96);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 9;
            this.label1.Text = "Readouts:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // markerAttachToControl1
            // 
            this.markerAttachToControl1.Font = new System.Drawing.Font("Tahoma", 9F);
            this.markerAttachToControl1.Location = new System.Drawing.Point(16, 24);
            this.markerAttachToControl1.Name = "markerAttachToControl1";
            this.markerAttachToControl1.Size = new System.Drawing.Size(80, 56);
            this.markerAttachToControl1.TabIndex = 5;
            // 
            // markerAttachToControl2
            // 
            this.markerAttachToControl2.Font = new System.Drawing.Font("Tahoma", 9F);
            this.markerAttachToControl2.Location = new System.Drawing.Point(109, 24);
            this.markerAttachToControl2.Name = "markerAttachToControl2";
            this.markerAttachToControl2.Size = new System.Drawing.Size(80, 56);
            this.markerAttachToControl2.TabIndex = 6;
            // 
            // markerAttachToControl3
            // 
            this.markerAttachToControl3.Font = new System.Drawing.Font("Tahoma", 9F);
            this.markerAttachToControl3.Location = new System.Drawing.Point(202, 24);
            this.markerAttachToControl3.Name = "markerAttachToControl3";
            this.markerAttachToControl3.Size = new System.Drawing.Size(80, 56);
            this.markerAttachToControl3.TabIndex = 7;
            // 
            // markerAttachToControl4
            // 
            this.markerAttachToControl4.Font = new System.Drawing.Font("Tahoma", 9F);
            this.markerAttachToControl4.Location = new System.Drawing.Point(295, 24);
            this.markerAttachToControl4.Name = "markerAttachToControl4";
            this.markerAttachToControl4.Size = new System.Drawing.Size(80, 56);
            this.markerAttachToControl4.TabIndex = 8;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.markerAttachToControl0);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(88, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(112, 128);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Reference";
            // 
            // markerAttachToControl0
            // 
            this.markerAttachToControl0.Font = new System.Drawing.Font("Tahoma", 9F);
            this.markerAttachToControl0.Location = new System.Drawing.Point(16, 24);
            this.markerAttachToControl0.Name = "markerAttachToControl0";
            this.markerAttachToControl0.Size = new System.Drawing.Size(80, 56);
            this.markerAttachToControl0.TabIndex = 3;
            // 
            // tabPageThresholds
            // 
            this.tabPageThresholds.Controls.Add(this.groupBox4);
            this.tabPageThresholds.Controls.Add(this.groupBox3);
            this.tabPageThresholds.Location = new System.Drawing.Point(4, 23);
            this.tabPageThresholds.Name = "tabPageThresholds";
            this.tabPageThresholds.Size = new System.Drawing.Size(608, 141);
            this.tabPageThresholds.TabIndex = 1;
            this.tabPageThresholds.Text = "Define Peaks";
            this.tabPageThresholds.Visible = false;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label8);
            this.groupBox4.Controls.Add(this.necDPxSmoothing);
            this.groupBox4.Controls.Add(this.necDPxExcursion);
            this.groupBox4.Controls.Add(this.necDPxThreshold);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Controls.Add(this.label6);
            this.groupBox4.Location = new System.Drawing.Point(303, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(282, 117);
            this.groupBox4.TabIndex = 2;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "DPX Signal Density";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(27, 89);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(160, 14);
            this.label8.TabIndex = 2;
            this.label8.Text = "Smoothing (pixels squared):";
            // 
            // necDPxSmoothing
            // 
            this.necDPxSmoothing.Location = new System.Drawing.Point(193, 86);
            this.necDPxSmoothing.Name = "necDPxSmoothing";
            this.necDPxSmoothing.Size = new System.Drawing.Size(63, 22);
            this.necDPxSmoothing.TabIndex = 1;
            // 
            // necDPxExcursion
            // 
            this.necDPxExcursion.Location = new System.Drawing.Point(143, 53);
            this.necDPxExcursion.Name = "necDPxExcursion";
            this.necDPxExcursion.Size = new System.Drawing.Size(113, 22);
            this.necDPxExcursion.TabIndex = 1;
            // 
            // necDPxThreshold
            // 
            this.necDPxThreshold.Location = new System.Drawing.Point(143, 21);
            this.necDPxThreshold.Name = "necDPxThreshold";
            this.necDPxThreshold.Size = new System.Drawing.Size(113, 22);
            this.necDPxThreshold.TabIndex = 1;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(24, 56);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(113, 14);
            this.label7.TabIndex = 0;
            this.label7.Text = "Minimum Excursion:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(28, 24);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(109, 14);
            this.label6.TabIndex = 0;
            this.label6.Text = "Density Threshold:";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.necPeakExcursion);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.necPeakThreshold);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Location = new System.Drawing.Point(15, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(272, 117);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Amplitude";
            // 
            // necPeakExcursion
            // 
            this.necPeakExcursion.Location = new System.Drawing.Point(138, 72);
            this.necPeakExcursion.Name = "necPeakExcursion";
            this.necPeakExcursion.Size = new System.Drawing.Size(113, 22);
            this.necPeakExcursion.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(19, 75);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(113, 14);
            this.label5.TabIndex = 0;
            this.label5.Text = "Minimum Excursion:";
            // 
            // necPeakThreshold
            // 
            this.necPeakThreshold.Location = new System.Drawing.Point(138, 31);
            this.necPeakThreshold.Name = "necPeakThreshold";
            this.necPeakThreshold.Size = new System.Drawing.Size(113, 22);
            this.necPeakThreshold.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(37, 34);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(95, 14);
            this.label4.TabIndex = 0;
            this.label4.Text = "Peak Threshold:";
            // 
            // MarkerSettingsControl
            // 
            this.Controls.Add(this.tabControl1);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.Name = "MarkerSettingsControl";
            this.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.ResumeLayout(false);
            this.tabPageMarkerProp.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.tabPageThresholds.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Write-only; assigning it wires the whole panel to one marker set.
		/// </summary>
		public IMarkers Markers
		{
			set
			{
				markers = value;

				// Index 0 is the reference control and 1 to 4 the delta controls, matching
				// markers.Markers[0] to [4], so markers.Markers needs at least five entries.
				markerAttachToControls = new MarkerAttachToControl[] { markerAttachToControl0, markerAttachToControl1, 
                    markerAttachToControl2, markerAttachToControl3, markerAttachToControl4 };

                necPeakThreshold.Parameter = markers.PeakThreshold;
                necPeakExcursion.Parameter = markers.PeakExcursion;

                necDPxSmoothing.Parameter = markers.DPxSmoothing;
                // DPX threshold and excursion are not bound here but left to
                // DPxDensityMode_ValueChanged, which this subscription runs when the mode changes.
                helper.Add(markers.DPxDensityMode, new EventHandler(DPxDensityMode_ValueChanged), true);

                helper.Initialize();

				eecMarkerMode.Parameter = markers.Mode;
				for( int i = 0; i < markerAttachToControls.Length; i++ )
				{
					markerAttachToControls[i].Marker = markers.Markers[i];
				}
			}
		}

		public RSAView ActiveView
		{
			set
			{
				view = value;

				// A null view sends a null name and a null trace collection to every attach
				// control.
				string viewName = null;
				ITraceParametersCollection traceCollection = null;
				if( view != null )
				{
					// The view's measurement is reduced to an identifier string that the attach
					// controls receive with the traces.
					viewName = MeasurementViewParser.MeasurementIdentifier(view.MeasurementView);
					traceCollection = view.Traces;
				}

				for( int i = 0; i < markerAttachToControls.Length; i++ )
				{
					markerAttachToControls[i].TraceCollection(viewName, traceCollection);
				}
			}
		}
		#endregion

        #region IsdbNotify Handlers

        private void DPxDensityMode_ValueChanged(object sender, System.EventArgs e)
        {
            // Both parameters are read again from markers at each mode change, so the entry
            // controls follow whatever objects markers returns for the current mode.
            necDPxThreshold.Parameter = markers.DPxThreshold;
            necDPxExcursion.Parameter = markers.DPxExcursion;
        }
        #endregion
    }
}
