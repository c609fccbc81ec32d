/*
 * Binds one analysis-parameters object to a four-tab panel covering analysis time, spectrum time,
 * frequency and units. Most controls are handed their parameter object directly in the
 * AnalysisParameters setter. Spectrum mode and phase units are instead watched through the notify
 * helper, whose handlers set the radio buttons. Clicks on the Independent and Degrees buttons
 * write back to the parameters, and the inOnParameterChanged flag stops that write-back while a
 * notification is updating the buttons. Until the setter has run, both click handlers return early
 * because parameters is null.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Panel binding one ILancerAnalysisParameters object to the analysis time, spectrum time,
	/// frequency and units controls.
	/// </summary>
	public class AnalysisControlPanel : ControlPanel
	{
		private TabControl tabControlAnalysis;
		private TabPage tabPageFrequency;
		private TabPage tabPageAnalysisTime;
		private TabPage tabPageSpectrumTime;
		private TabPage tabPageUnits;
		private Label label1;
		private NumericEntryControl necMeasurementFrequency;
        private Label label7;
		private Label label9;
		private GroupBox groupBox1;
		private RadioButton radioButtonIndependent;
		private RadioButton radioButtonUseAnalysisTime;
		private GroupBox groupBox2;
		private GroupBox groupBox3;
		private RadioButton radioButtonRadians;
		private RadioButton radioButtonDegrees;
        private NumericEntryControl necSpectrumStart;
		private ParameterLabel plSpectrumLengthActual;
		private NumericParameterAutoCheckBox acbSpectrumLength;
		private NumericEntryControl necSpectrumLength;
		private Label labelActualLength;
		private GroupBox groupBoxSpectrumTime;
		private AnalysisTimeControl analysisTimeControl1;
        private AnalysisPowerUnitsControl eecPowerUnits;
        private Label label2;
        private NumericEntryControl necCenterFrequency;
		private Label label3;
        private ParameterCheckBox pcbLockMFToCF;
	 	private System.ComponentModel.Container components = null;

		#region Constructor, Dispose
        public AnalysisControlPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child controls and the helper are released only on an explicit Dispose; base.Dispose
			// runs in both cases.
			if( disposing )
			{
                // The helper holds the notification subscriptions, so it is disposed with the
                // panel.
                this.helper.Dispose();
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
            this.tabControlAnalysis = new System.Windows.Forms.TabControl();
            this.tabPageAnalysisTime = new System.Windows.Forms.TabPage();
            this.analysisTimeControl1 = new Zalrotor.RF.RSA.HI.AnalysisTimeControl();
            this.tabPageSpectrumTime = new System.Windows.Forms.TabPage();
            this.groupBoxSpectrumTime = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.labelActualLength = new System.Windows.Forms.Label();
            this.plSpectrumLengthActual = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.necSpectrumLength = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necSpectrumStart = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.acbSpectrumLength = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonUseAnalysisTime = new System.Windows.Forms.RadioButton();
            this.radioButtonIndependent = new System.Windows.Forms.RadioButton();
            this.tabPageFrequency = new System.Windows.Forms.TabPage();
            this.pcbLockMFToCF = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.necCenterFrequency = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label3 = new System.Windows.Forms.Label();
            this.necMeasurementFrequency = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPageUnits = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.eecPowerUnits = new Zalrotor.RF.RSA.HI.AnalysisPowerUnitsControl();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.radioButtonRadians = new System.Windows.Forms.RadioButton();
            this.radioButtonDegrees = new System.Windows.Forms.RadioButton();
            this.panelControlArea.SuspendLayout();
            this.tabControlAnalysis.SuspendLayout();
            this.tabPageAnalysisTime.SuspendLayout();
            this.tabPageSpectrumTime.SuspendLayout();
            this.groupBoxSpectrumTime.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageFrequency.SuspendLayout();
            this.tabPageUnits.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlAnalysis);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Size = new System.Drawing.Size(88, 48);
            this.labelControlPanelName.Text = "Analysis";
            // 
            // tabControlAnalysis
            // 
            this.tabControlAnalysis.Controls.Add(this.tabPageAnalysisTime);
            this.tabControlAnalysis.Controls.Add(this.tabPageSpectrumTime);
            this.tabControlAnalysis.Controls.Add(this.tabPageFrequency);
            this.tabControlAnalysis.Controls.Add(this.tabPageUnits);
            this.tabControlAnalysis.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlAnalysis.Location = new System.Drawing.Point(0, 0);
            this.tabControlAnalysis.Name = "tabControlAnalysis";
            this.tabControlAnalysis.SelectedIndex = 0;
            this.tabControlAnalysis.Size = new System.Drawing.Size(616, 168);
            this.tabControlAnalysis.TabIndex = 8;
            // 
            // tabPageAnalysisTime
            // 
            this.tabPageAnalysisTime.Controls.Add(this.analysisTimeControl1);
            this.tabPageAnalysisTime.Location = new System.Drawing.Point(4, 23);
            this.tabPageAnalysisTime.Name = "tabPageAnalysisTime";
            this.tabPageAnalysisTime.Size = new System.Drawing.Size(608, 141);
            this.tabPageAnalysisTime.TabIndex = 1;
            this.tabPageAnalysisTime.Text = "Analysis Time";
            // 
            // analysisTimeControl1
            // 
            this.analysisTimeControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.analysisTimeControl1.Location = new System.Drawing.Point(0, 0);
            this.analysisTimeControl1.Name = "analysisTimeControl1";
            this.analysisTimeControl1.Size = new System.Drawing.Size(608, 160);
            this.analysisTimeControl1.TabIndex = 0;
            // 
            // tabPageSpectrumTime
            // 
            this.tabPageSpectrumTime.Controls.Add(this.groupBoxSpectrumTime);
            this.tabPageSpectrumTime.Controls.Add(this.groupBox1);
            this.tabPageSpectrumTime.Location = new System.Drawing.Point(4, 23);
            this.tabPageSpectrumTime.Name = "tabPageSpectrumTime";
            this.tabPageSpectrumTime.Size = new System.Drawing.Size(608, 141);
            this.tabPageSpectrumTime.TabIndex = 2;
            this.tabPageSpectrumTime.Text = "Spectrum Time";
            // 
            // groupBoxSpectrumTime
            // 
            this.groupBoxSpectrumTime.Controls.Add(this.label7);
            this.groupBoxSpectrumTime.Controls.Add(this.label9);
            this.groupBoxSpectrumTime.Controls.Add(this.labelActualLength);
            this.groupBoxSpectrumTime.Controls.Add(this.plSpectrumLengthActual);
            this.groupBoxSpectrumTime.Controls.Add(this.necSpectrumLength);
            this.groupBoxSpectrumTime.Controls.Add(this.necSpectrumStart);
            this.groupBoxSpectrumTime.Controls.Add(this.acbSpectrumLength);
            this.groupBoxSpectrumTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxSpectrumTime.Location = new System.Drawing.Point(280, 8);
            this.groupBoxSpectrumTime.Name = "groupBoxSpectrumTime";
            this.groupBoxSpectrumTime.Size = new System.Drawing.Size(304, 128);
            this.groupBoxSpectrumTime.TabIndex = 3;
            this.groupBoxSpectrumTime.TabStop = false;
            this.groupBoxSpectrumTime.Text = "Spectrum Time";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(28, 27);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(102, 14);
            this.label7.TabIndex = 4;
            this.label7.Text = "Spectrum Offset:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(23, 75);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(107, 14);
            this.label9.TabIndex = 6;
            this.label9.Text = "Spectrum Length:";
            // 
            // labelActualLength
            // 
            this.labelActualLength.AutoSize = true;
            this.labelActualLength.Location = new System.Drawing.Point(85, 105);
            this.labelActualLength.Name = "labelActualLength";
            this.labelActualLength.Size = new System.Drawing.Size(45, 14);
            this.labelActualLength.TabIndex = 9;
            this.labelActualLength.Text = "Actual:";
            // 
            // plSpectrumLengthActual
            // 
            this.plSpectrumLengthActual.Location = new System.Drawing.Point(136, 104);
            this.plSpectrumLengthActual.Name = "plSpectrumLengthActual";
            this.plSpectrumLengthActual.Size = new System.Drawing.Size(88, 16);
            this.plSpectrumLengthActual.TabIndex = 10;
            this.plSpectrumLengthActual.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // necSpectrumLength
            // 
            this.necSpectrumLength.Location = new System.Drawing.Point(136, 72);
            this.necSpectrumLength.Name = "necSpectrumLength";
            this.necSpectrumLength.Size = new System.Drawing.Size(88, 22);
            this.necSpectrumLength.TabIndex = 7;
            this.necSpectrumLength.TabStop = false;
            // 
            // necSpectrumStart
            // 
            this.necSpectrumStart.Location = new System.Drawing.Point(136, 24);
            this.necSpectrumStart.Name = "necSpectrumStart";
            this.necSpectrumStart.Size = new System.Drawing.Size(88, 22);
            this.necSpectrumStart.TabIndex = 5;
            this.necSpectrumStart.TabStop = false;
            // 
            // acbSpectrumLength
            // 
            this.acbSpectrumLength.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.acbSpectrumLength.Location = new System.Drawing.Point(232, 72);
            this.acbSpectrumLength.Name = "acbSpectrumLength";
            this.acbSpectrumLength.Size = new System.Drawing.Size(56, 24);
            this.acbSpectrumLength.TabIndex = 8;
            this.acbSpectrumLength.Text = "Auto";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonUseAnalysisTime);
            this.groupBox1.Controls.Add(this.radioButtonIndependent);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(24, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(224, 128);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Spectrum Time Mode";
            // 
            // radioButtonUseAnalysisTime
            // 
            this.radioButtonUseAnalysisTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonUseAnalysisTime.Location = new System.Drawing.Point(24, 80);
            this.radioButtonUseAnalysisTime.Name = "radioButtonUseAnalysisTime";
            this.radioButtonUseAnalysisTime.Size = new System.Drawing.Size(184, 24);
            this.radioButtonUseAnalysisTime.TabIndex = 2;
            this.radioButtonUseAnalysisTime.Text = "Use Analysis Time settings";
            // 
            // radioButtonIndependent
            // 
            this.radioButtonIndependent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonIndependent.Location = new System.Drawing.Point(24, 32);
            this.radioButtonIndependent.Name = "radioButtonIndependent";
            this.radioButtonIndependent.Size = new System.Drawing.Size(104, 24);
            this.radioButtonIndependent.TabIndex = 1;
            this.radioButtonIndependent.Text = "Independent";
            this.radioButtonIndependent.CheckedChanged += new System.EventHandler(this.radioButtonIndependent_CheckedChanged);
            // 
            // tabPageFrequency
            // 
            this.tabPageFrequency.Controls.Add(this.pcbLockMFToCF);
            this.tabPageFrequency.Controls.Add(this.necCenterFrequency);
            this.tabPageFrequency.Controls.Add(this.label3);
            this.tabPageFrequency.Controls.Add(this.necMeasurementFrequency);
            this.tabPageFrequency.Controls.Add(this.label1);
            this.tabPageFrequency.Location = new System.Drawing.Point(4, 23);
            this.tabPageFrequency.Name = "tabPageFrequency";
            this.tabPageFrequency.Size = new System.Drawing.Size(608, 141);
            this.tabPageFrequency.TabIndex = 0;
            this.tabPageFrequency.Text = "Frequency";
            // 
            // pcbLockMFToCF
            // 
            this.pcbLockMFToCF.AutoSize = true;
            this.pcbLockMFToCF.Location = new System.Drawing.Point(77, 59);
            this.pcbLockMFToCF.Name = "pcbLockMFToCF";
            this.pcbLockMFToCF.Size = new System.Drawing.Size(424, 18);
            this.pcbLockMFToCF.TabIndex = 2;
            this.pcbLockMFToCF.Text = "Lock Center Frequency of Spectrum displays to Measurement Frequency";
            this.pcbLockMFToCF.UseVisualStyleBackColor = true;
            // 
            // necCenterFrequency
            // 
            this.necCenterFrequency.Location = new System.Drawing.Point(308, 92);
            this.necCenterFrequency.Name = "necCenterFrequency";
            this.necCenterFrequency.Size = new System.Drawing.Size(128, 22);
            this.necCenterFrequency.TabIndex = 1;
            this.necCenterFrequency.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(136, 95);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(166, 14);
            this.label3.TabIndex = 0;
            this.label3.Text = "Spectrum Center Frequency:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // necMeasurementFrequency
            // 
            this.necMeasurementFrequency.Location = new System.Drawing.Point(308, 22);
            this.necMeasurementFrequency.Name = "necMeasurementFrequency";
            this.necMeasurementFrequency.Size = new System.Drawing.Size(128, 22);
            this.necMeasurementFrequency.TabIndex = 1;
            this.necMeasurementFrequency.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(156, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(146, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "Measurement Frequency:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabPageUnits
            // 
            this.tabPageUnits.Controls.Add(this.groupBox2);
            this.tabPageUnits.Controls.Add(this.groupBox3);
            this.tabPageUnits.Location = new System.Drawing.Point(4, 23);
            this.tabPageUnits.Name = "tabPageUnits";
            this.tabPageUnits.Size = new System.Drawing.Size(608, 141);
            this.tabPageUnits.TabIndex = 3;
            this.tabPageUnits.Text = "Units";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.eecPowerUnits);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox2.Location = new System.Drawing.Point(16, 8);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(168, 128);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Amplitude";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(156, 34);
            this.label2.TabIndex = 6;
            this.label2.Text = "note: select .../m units when using antenna table";
            // 
            // eecPowerUnits
            // 
            this.eecPowerUnits.AbbreviatedNames = false;
            this.eecPowerUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eecPowerUnits.FormattingEnabled = true;
            this.eecPowerUnits.Location = new System.Drawing.Point(25, 34);
            this.eecPowerUnits.Name = "eecPowerUnits";
            this.eecPowerUnits.Size = new System.Drawing.Size(121, 22);
            this.eecPowerUnits.TabIndex = 5;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.radioButtonRadians);
            this.groupBox3.Controls.Add(this.radioButtonDegrees);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox3.Location = new System.Drawing.Point(200, 8);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(168, 128);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Phase";
            this.groupBox3.Visible = false;
            // 
            // radioButtonRadians
            // 
            this.radioButtonRadians.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonRadians.Location = new System.Drawing.Point(32, 80);
            this.radioButtonRadians.Name = "radioButtonRadians";
            this.radioButtonRadians.Size = new System.Drawing.Size(104, 24);
            this.radioButtonRadians.TabIndex = 6;
            this.radioButtonRadians.Text = "Radians";
            // 
            // radioButtonDegrees
            // 
            this.radioButtonDegrees.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonDegrees.Location = new System.Drawing.Point(32, 32);
            this.radioButtonDegrees.Name = "radioButtonDegrees";
            this.radioButtonDegrees.Size = new System.Drawing.Size(104, 24);
            this.radioButtonDegrees.TabIndex = 5;
            this.radioButtonDegrees.Text = "Degrees";
            this.radioButtonDegrees.CheckedChanged += new System.EventHandler(this.radioButtonDegrees_CheckedChanged);
            // 
            // AnalysisControlPanel
            // 
            this.Name = "AnalysisControlPanel";
            this.PanelName = "Analysis";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlAnalysis.ResumeLayout(false);
            this.tabPageAnalysisTime.ResumeLayout(false);
            this.tabPageSpectrumTime.ResumeLayout(false);
            this.groupBoxSpectrumTime.ResumeLayout(false);
            this.groupBoxSpectrumTime.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.tabPageFrequency.ResumeLayout(false);
            this.tabPageFrequency.PerformLayout();
            this.tabPageUnits.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Created with the panel rather than in the setter, so Dispose can call it even if
        /// AnalysisParameters was never assigned.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

		/// <summary>
		/// Null until the setter runs; there is no getter, so the panel only pushes values into
		/// this object and reads them back in its handlers.
		/// </summary>
		private ILancerAnalysisParameters parameters;
		/// <summary>
		/// The parameters object created by the HI engine and updated by this User Interface
		/// </summary>
		public ILancerAnalysisParameters AnalysisParameters
		{
			set
			{
				// Assigning the same object again is ignored, so rebinding and handler
				// re-registration happen only when the object changes.
				if (parameters != value)
				{
					this.parameters = value;

					this.analysisTimeControl1.SetParameters(this.parameters, null);

					// The offset and requested-length entries edit the AnalysisTiming sub-object,
					// so they only matter in Independent mode, where their group is shown.
					this.necSpectrumStart.Parameter = this.parameters.AnalysisTiming.SpectrumOffset;
					this.necSpectrumLength.Parameter = this.parameters.AnalysisTiming.SpectrumLengthRequested;
					// The length entry and its Auto check box share the requested-length
					// parameter; the actual length is shown separately as read-only.
					this.acbSpectrumLength.Parameter = this.parameters.AnalysisTiming.SpectrumLengthRequested;
                    this.plSpectrumLengthActual.Parameter = this.parameters.AnalysisTiming.SpectrumLengthActual;
					this.necMeasurementFrequency.Parameter = this.parameters.MeasurementFrequency;
                    this.necCenterFrequency.Parameter = this.parameters.SpectrumCenterFrequency;
                    this.pcbLockMFToCF.Parameter = this.parameters.LockCenterFrequencyToMeasurementFrequency;
					this.eecPowerUnits.Parameter = this.parameters.PowerUnits;

                    // Drop the subscriptions to the previous parameters object before adding the
                    // new ones, so its SpectrumMode and PhaseUnits changes no longer update this
                    // panel.
                    this.helper.RemoveAll();
                    // These are the only two parameters routed through the helper, because they
                    // drive radio buttons and group visibility rather than a self-binding control.
                    this.helper.Add(this.parameters.AnalysisTiming.SpectrumMode, OnSpectrumModeValueChanged, true);
                    this.helper.Add(this.parameters.PhaseUnits, OnPhaseUnitsValueChanged, true);
                    // Runs after both Add calls so the radio buttons and the Spectrum Time group
                    // reflect the new parameters from the start.
                    this.helper.Initialize();
				}
			}
		}
		#region Methods
        /// <summary>
        /// Call this before SelectFrequencyControl: Focus does not move to a control on a tab page
        /// that is not selected, because that control is not visible.
        /// </summary>
        internal void ShowFrequencyTab()
        {
            this.tabControlAnalysis.SelectedTab = this.tabPageFrequency;
        }
        internal void SelectFrequencyControl()
        {
            this.necMeasurementFrequency.Focus();
        }
		#endregion

		#region Events
		#region Spectrum Mode changed
		/// <summary>
		/// Set while model-driven updates change the radio buttons, so their CheckedChanged
		/// handlers do not write the same value back into the parameters and re-enter the change
		/// notification.
		/// </summary>
		private bool inOnParameterChanged;
        private void OnSpectrumModeValueChanged(object sender, EventArgs e)
		{
			// For example, if the mode is Common, isIndependent is false, so Use Analysis Time
			// ends up checked, Independent unchecked and the Spectrum Time group hidden.
			bool isIndependent = this.parameters.AnalysisTiming.SpectrumMode.Value == SpectrumAnalysisTimeMode.Independent;
			// Only radioButtonIndependent has a CheckedChanged handler, so both buttons are set
			// explicitly; the handler sees inOnParameterChanged set and returns without writing
			// back.
			inOnParameterChanged = true;
            this.radioButtonIndependent.Checked = isIndependent; 
			this.radioButtonUseAnalysisTime.Checked = !isIndependent;
			// Offset, length and actual length apply only in Independent mode, so the group is
			// shown only then.
			this.groupBoxSpectrumTime.Visible = isIndependent;
			inOnParameterChanged = false;
		}

		/// <summary>
		/// Both buttons sit in one group box, so choosing Use Analysis Time unchecks Independent
		/// and raises this handler with Checked false, which maps to Common.
		/// </summary>
		private void radioButtonIndependent_CheckedChanged(object sender, System.EventArgs e)
		{
			// The designer can raise CheckedChanged before any parameters are assigned.
			if(this.parameters == null)
				return;
			// Skipping the write here keeps a notification-driven change from being written back
			// to the parameters.
			if(inOnParameterChanged)
				return;

            SpectrumAnalysisTimeMode mode = this.radioButtonIndependent.Checked ?
                SpectrumAnalysisTimeMode.Independent : SpectrumAnalysisTimeMode.Common;

			// Writing the mode raises the SpectrumMode notification, which reruns
			// OnSpectrumModeValueChanged and updates the group visibility.
			this.parameters.AnalysisTiming.SpectrumMode.Value = mode;
		}
		#endregion

        #region Phase Units Changed
        /// <summary>
        /// The flag is set before either button changes, so radioButtonDegrees_CheckedChanged
        /// returns without writing back. The Phase group is created hidden, but its buttons are
        /// still kept in step with the parameter.
        /// </summary>
        private void OnPhaseUnitsValueChanged(object sender, EventArgs e)
        {
            this.inOnParameterChanged = true;
            // Any value other than Degrees checks Radians.
            bool isDegrees = this.parameters.PhaseUnits.Value == AnalysisPhaseUnits.Degrees;
            this.radioButtonDegrees.Checked = isDegrees;
            this.radioButtonRadians.Checked = !isDegrees;
            this.inOnParameterChanged = false;
        }

        private void radioButtonDegrees_CheckedChanged(object sender, EventArgs e)
        {
            if ( this.parameters == null )
				return;
			if( inOnParameterChanged )
				return;
            // Only the Degrees button has a handler; unchecking it while Radians becomes checked
            // yields Radians.
            AnalysisPhaseUnits units = radioButtonDegrees.Checked ?
                AnalysisPhaseUnits.Degrees : AnalysisPhaseUnits.Radians;

			// The write raises the PhaseUnits notification registered in the setter, which runs
			// OnPhaseUnitsValueChanged and sets both buttons again while the flag is set.
			this.parameters.PhaseUnits.Value = units;
        }
		#endregion
		#endregion
	}
}
