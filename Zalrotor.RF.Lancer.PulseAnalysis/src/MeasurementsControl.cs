/*
 * Builds a WinForms user control where the user picks which pulse measurements appear in the pulse
 * table, shown as 27 ParameterCheckBox rows in a scrolling panel. The constructor runs
 * InitializeComponent to create and place the boxes, then captions each one from the display text
 * of a PulseResultType. SetParameters comes next: it keeps the pulse parameters in m_pulseParams
 * and gives each box the results table's enable parameter for its result type. The Select all and
 * Clear all buttons both go through SetAllMeasurements, which writes one Checked value to every
 * box, so the box fields are the state all these steps share.
 */
#region Using directives
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PulseAnalysis;
using Zalrotor.RF.Lancer;
#endregion

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	/// <summary>
	/// Lets the user choose which measurements are shown in the pulse table.
	/// </summary>
	public class MeasurementsControl : UserControl
	{
		#region Private Member Variables

		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The panel is 312 by 128 pixels, but its 27 checkboxes sit in one column of 24-pixel rows
        /// from y = 8 to y = 632, so the list ends at 656 and AutoScroll supplies the scroll bar. A
        /// new row goes 24 pixels below the last one, with the next TabIndex.
        /// </summary>
        private Panel panel1;
        /// <summary>
        /// The fields are declared in no screen order. The visible order comes from each box's
        /// Location and TabIndex: row n, with TabIndex n from 0 to 26, sits at y = 8 + 24 × n. So
        /// this Time box, with TabIndex 26, lands at 8 + 624 = 632.
        /// </summary>
        private ParameterCheckBox pcbEnableTime;
        private ParameterCheckBox pcbEnablePhaseDev;
        private ParameterCheckBox pcbEnableFreqDev;
        private ParameterCheckBox pcbEnablePkPhaseErr;
        private ParameterCheckBox pcbEnableRMSPhaseErr;
        private ParameterCheckBox pcbEnablePkFreqErr;
        private ParameterCheckBox pcbEnableRMSFreqErr;
        /// <summary>
        /// PpFreq is declared before PpPhase, but on screen PpPhase is row 16 at y 392 and PpFreq
        /// is row 17 at y 416.
        /// </summary>
        private ParameterCheckBox pcbEnablePulseToPulseCarrierFreq;
        private ParameterCheckBox pcbEnablePulseToPulseCarrierPhase;
        private ParameterCheckBox pcbEnableDroop;
        private ParameterCheckBox pcbEnableRipple;
        private ParameterCheckBox pcbEnableDroopDB;
        private ParameterCheckBox pcbEnableRippleDB;
        private ParameterCheckBox pcbEnableOvershoot;
        private ParameterCheckBox pcbEnableOvershootDB;
        private ParameterCheckBox pcbEnableDutyFactorRatio;
        private ParameterCheckBox pcbEnableDutyFactorPercent;
        private ParameterCheckBox pcbEnableRepetitionRate;
        private ParameterCheckBox pcbEnableRepetitionInterval;
        private ParameterCheckBox pcbEnableFallTime;
        private ParameterCheckBox pcbEnableRiseTime;
        private ParameterCheckBox pcbEnablePulseWidth;
        private ParameterCheckBox pcbEnableAverageTransmittedPower;
        private ParameterCheckBox pcbEnablePeakPower;
        private ParameterCheckBox pcbEnableAverageOnPower;
        /// <summary>
        /// The two IPR sidelobe boxes are the last checkbox fields declared. They are placed at
        /// TabIndex 24 and 25, at y 584 and 608, between PhaseDev and Time.
        /// </summary>
        private ParameterCheckBox pcbEnableIPRSidelobeAmplitude;
        private ParameterCheckBox pcbEnableIPRSidelobeOffsetTime;
        /// <summary>
        /// Sits left of the panel at x 64 with width 120, right-aligned, so its text ends at x 184,
        /// just before the panel starts at x 192.
        /// </summary>
        private Label label1;
        /// <summary>
        /// Placed at x 524, right of the panel's edge at 192 + 312 = 504. Clear all sits 34 pixels
        /// below it. On the control the tab order runs label 5, panel 6, Select all 7, Clear all 8.
        /// </summary>
        private Button buttonSelectAll;
        private Button buttonClearAll;
		/// <summary>
		/// Stays null until SetParameters is called.
		/// </summary>
		private IPulseParameters m_pulseParams;

		#endregion //Private Member Variables

		#region Constructor(s)

		/// <summary>
		/// Constructor.
		/// </summary>
		public MeasurementsControl()
		{
			// The checkboxes only exist after InitializeComponent, so their labels must be set
			// after this call. The designer gives them no Text. Each label comes from the display
			// text of a PulseResultType, so the caption and the bound setting agree only if the
			// same enum value is used here and in SetParameters.
			InitializeComponent();

            //Set the text to the corresponding enum text.
            pcbEnableAverageOnPower.Text = AttributedEnum.ToString(PulseResultType.AvgON);
            // From AvgON down, the caption lines run in screen order, one row per line. PkPower is
            // row 1 at y 32, AvgTx is row 2 at y 56, and so on down to Time at row 26.
            pcbEnablePeakPower.Text = AttributedEnum.ToString(PulseResultType.PkPower);
            pcbEnableAverageTransmittedPower.Text = AttributedEnum.ToString(PulseResultType.AvgTx);
            pcbEnablePulseWidth.Text = AttributedEnum.ToString(PulseResultType.Width);
            pcbEnableRiseTime.Text = AttributedEnum.ToString(PulseResultType.Rise);
            pcbEnableFallTime.Text = AttributedEnum.ToString(PulseResultType.Fall);
            pcbEnableRepetitionInterval.Text = AttributedEnum.ToString(PulseResultType.RepInt);
            pcbEnableRepetitionRate.Text = AttributedEnum.ToString(PulseResultType.RepRate);
            pcbEnableDutyFactorPercent.Text = AttributedEnum.ToString(PulseResultType.DutyPct);
            pcbEnableDutyFactorRatio.Text = AttributedEnum.ToString(PulseResultType.DutyRatio);
            pcbEnableRipple.Text = AttributedEnum.ToString(PulseResultType.Ripple);
            pcbEnableRippleDB.Text = AttributedEnum.ToString(PulseResultType.RippleDB);
            pcbEnableDroop.Text = AttributedEnum.ToString(PulseResultType.Droop);
            pcbEnableDroopDB.Text = AttributedEnum.ToString(PulseResultType.DroopDB);
            pcbEnableOvershoot.Text = AttributedEnum.ToString(PulseResultType.Overshoot);
            pcbEnableOvershootDB.Text = AttributedEnum.ToString(PulseResultType.OvershootDB);
            // PpPhase is captioned before PpFreq to follow the rows, which is the opposite of
            // their field order.
            pcbEnablePulseToPulseCarrierPhase.Text = AttributedEnum.ToString(PulseResultType.PpPhase);
            pcbEnablePulseToPulseCarrierFreq.Text = AttributedEnum.ToString(PulseResultType.PpFreq);
            pcbEnableRMSFreqErr.Text = AttributedEnum.ToString(PulseResultType.RMSFreqErr);
            pcbEnablePkFreqErr.Text = AttributedEnum.ToString(PulseResultType.PkFreqErr);
            pcbEnableRMSPhaseErr.Text = AttributedEnum.ToString(PulseResultType.RMSPhaseErr);
            pcbEnablePkPhaseErr.Text = AttributedEnum.ToString(PulseResultType.PkPhaseErr);
            pcbEnableFreqDev.Text = AttributedEnum.ToString(PulseResultType.FreqDev);
            pcbEnablePhaseDev.Text = AttributedEnum.ToString(PulseResultType.PhaseDev);
            // Both IPR sidelobe captions come from result types of their own, so each row names
            // its own sidelobe measurement.
            pcbEnableIPRSidelobeAmplitude.Text = AttributedEnum.ToString(PulseResultType.IPRSidelobeAmplitude);
            pcbEnableIPRSidelobeOffsetTime.Text = AttributedEnum.ToString(PulseResultType.IPRSidelobeOffsetTime);
            // Time is the bottom row at y 632. It is the only row fully below y 608, so it is seen
            // only after scrolling to the end of the panel.
            pcbEnableTime.Text = AttributedEnum.ToString(PulseResultType.Time);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				// InitializeComponent never assigns components, so the container is only disposed
				// if one is created elsewhere.
				if( components != null )
					components.Dispose();
			}
			// The base call disposes the child controls, including every checkbox, the label and
			// both buttons.
			base.Dispose( disposing );
		}

		#endregion //Constructor(s)

		#region Public Methods

		/// <summary>
		/// Sets the parameters used by this class.
		/// </summary>
		public void SetParameters(
			IPulseParameters pulseParameters, 
	        IResultsTableParameters resultsTableParams, 
			Zalrotor.RF.Lancer.ILancerAnalysisParameters systemParameters)
		{
            // Store the std parameters.
			m_pulseParams = pulseParameters;
            // Each box is bound to the enable setting of the same result type whose text it shows
            // from the constructor. resultsTableParams must not be null, since it is dereferenced
            // once per box. Adding a measurement needs a field, a designer entry, a label line, a
            // binding line here and a line in SetAllMeasurements.
            pcbEnableAverageOnPower.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.AvgON);
            // The binding lines follow the same top-to-bottom order as the caption lines in the
            // constructor, so the two lists can be checked against each other row by row.
            pcbEnablePeakPower.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PkPower);
            pcbEnableAverageTransmittedPower.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.AvgTx);
            pcbEnablePulseWidth.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Width);
            pcbEnableRiseTime.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Rise);
            pcbEnableFallTime.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Fall);
            pcbEnableRepetitionInterval.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RepInt);
            pcbEnableRepetitionRate.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RepRate);
            pcbEnableDutyFactorPercent.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.DutyPct);
            pcbEnableDutyFactorRatio.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.DutyRatio);
            pcbEnableRipple.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Ripple);
            pcbEnableRippleDB.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RippleDB);
            pcbEnableDroop.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Droop);
            pcbEnableDroopDB.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.DroopDB);
            pcbEnableOvershoot.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Overshoot);
            // OvershootDB (row 15) is bound after Overshoot (row 14), the same order as the rows.
            // Each dB variant is its own result type with its own enable parameter.
            pcbEnableOvershootDB.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.OvershootDB);
            pcbEnablePulseToPulseCarrierPhase.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PpPhase);
            pcbEnablePulseToPulseCarrierFreq.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PpFreq);
            pcbEnableRMSFreqErr.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RMSFreqErr);
            pcbEnablePkFreqErr.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PkFreqErr);
            pcbEnableRMSPhaseErr.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RMSPhaseErr);
            pcbEnablePkPhaseErr.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PkPhaseErr);
            pcbEnableFreqDev.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.FreqDev);
            pcbEnablePhaseDev.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PhaseDev);
            pcbEnableIPRSidelobeAmplitude.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.IPRSidelobeAmplitude);
            pcbEnableIPRSidelobeOffsetTime.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.IPRSidelobeOffsetTime);
            // The assignments run one after another. If GetEnableParameter throws partway, the
            // boxes above the failing line already have their new Parameter, and the rest keep
            // whatever they held before. Calling SetParameters again rebinds all 27 boxes to the
            // new resultsTableParams.
            pcbEnableTime.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Time);
		}

		#endregion //Public Methods

        #region InitializeComponent

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panel1 = new System.Windows.Forms.Panel();
            this.pcbEnableIPRSidelobeAmplitude = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableOvershootDB = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableOvershoot = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableDroopDB = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRippleDB = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableTime = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePhaseDev = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableFreqDev = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePkPhaseErr = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRMSPhaseErr = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePkFreqErr = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRMSFreqErr = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePulseToPulseCarrierFreq = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePulseToPulseCarrierPhase = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableDroop = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRipple = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableDutyFactorRatio = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableDutyFactorPercent = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRepetitionRate = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRepetitionInterval = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableFallTime = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRiseTime = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePulseWidth = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableAverageTransmittedPower = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePeakPower = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableAverageOnPower = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.buttonClearAll = new System.Windows.Forms.Button();
            this.pcbEnableIPRSidelobeOffsetTime = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.pcbEnableIPRSidelobeOffsetTime);
            this.panel1.Controls.Add(this.pcbEnableIPRSidelobeAmplitude);
            this.panel1.Controls.Add(this.pcbEnableOvershootDB);
            this.panel1.Controls.Add(this.pcbEnableOvershoot);
            this.panel1.Controls.Add(this.pcbEnableDroopDB);
            this.panel1.Controls.Add(this.pcbEnableRippleDB);
            this.panel1.Controls.Add(this.pcbEnableTime);
            this.panel1.Controls.Add(this.pcbEnablePhaseDev);
            this.panel1.Controls.Add(this.pcbEnableFreqDev);
            this.panel1.Controls.Add(this.pcbEnablePkPhaseErr);
            this.panel1.Controls.Add(this.pcbEnableRMSPhaseErr);
            this.panel1.Controls.Add(this.pcbEnablePkFreqErr);
            this.panel1.Controls.Add(this.pcbEnableRMSFreqErr);
            this.panel1.Controls.Add(this.pcbEnablePulseToPulseCarrierFreq);
            this.panel1.Controls.Add(this.pcbEnablePulseToPulseCarrierPhase);
            this.panel1.Controls.Add(this.pcbEnableDroop);
            this.panel1.Controls.Add(this.pcbEnableRipple);
            this.panel1.Controls.Add(this.pcbEnableDutyFactorRatio);
            this.panel1.Controls.Add(this.pcbEnableDutyFactorPercent);
            this.panel1.Controls.Add(this.pcbEnableRepetitionRate);
            this.panel1.Controls.Add(this.pcbEnableRepetitionInterval);
            this.panel1.Controls.Add(this.pcbEnableFallTime);
            this.panel1.Controls.Add(this.pcbEnableRiseTime);
            this.panel1.Controls.Add(this.pcbEnablePulseWidth);
            this.panel1.Controls.Add(this.pcbEnableAverageTransmittedPower);
            this.panel1.Controls.Add(this.pcbEnablePeakPower);
            this.panel1.Controls.Add(this.pcbEnableAverageOnPower);
            this.panel1.Location = new System.Drawing.Point(192, 8);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(312, 128);
            this.panel1.TabIndex = 6;
            // 
            // pcbEnableIPRSidelobeAmplitude
            // 
            this.pcbEnableIPRSidelobeAmplitude.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableIPRSidelobeAmplitude.Location = new System.Drawing.Point(8, 584);
            this.pcbEnableIPRSidelobeAmplitude.Name = "pcbEnableIPRSidelobeAmplitude";
            this.pcbEnableIPRSidelobeAmplitude.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableIPRSidelobeAmplitude.TabIndex = 24;
            // 
            // pcbEnableOvershootDB
            // 
            this.pcbEnableOvershootDB.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableOvershootDB.Location = new System.Drawing.Point(8, 368);
            this.pcbEnableOvershootDB.Name = "pcbEnableOvershootDB";
            this.pcbEnableOvershootDB.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableOvershootDB.TabIndex = 15;
            // 
            // pcbEnableOvershoot
            // 
            this.pcbEnableOvershoot.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableOvershoot.Location = new System.Drawing.Point(8, 344);
            this.pcbEnableOvershoot.Name = "pcbEnableOvershoot";
            this.pcbEnableOvershoot.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableOvershoot.TabIndex = 14;
            // 
            // pcbEnableDroopDB
            // 
            this.pcbEnableDroopDB.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableDroopDB.Location = new System.Drawing.Point(8, 320);
            this.pcbEnableDroopDB.Name = "pcbEnableDroopDB";
            this.pcbEnableDroopDB.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableDroopDB.TabIndex = 13;
            // 
            // pcbEnableRippleDB
            // 
            this.pcbEnableRippleDB.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRippleDB.Location = new System.Drawing.Point(8, 272);
            this.pcbEnableRippleDB.Name = "pcbEnableRippleDB";
            this.pcbEnableRippleDB.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRippleDB.TabIndex = 11;
            // 
            // pcbEnableTime
            // 
            this.pcbEnableTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableTime.Location = new System.Drawing.Point(8, 632);
            this.pcbEnableTime.Name = "pcbEnableTime";
            this.pcbEnableTime.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableTime.TabIndex = 26;
            // 
            // pcbEnablePhaseDev
            // 
            this.pcbEnablePhaseDev.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePhaseDev.Location = new System.Drawing.Point(8, 560);
            this.pcbEnablePhaseDev.Name = "pcbEnablePhaseDev";
            this.pcbEnablePhaseDev.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePhaseDev.TabIndex = 23;
            // 
            // pcbEnableFreqDev
            // 
            this.pcbEnableFreqDev.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableFreqDev.Location = new System.Drawing.Point(8, 536);
            this.pcbEnableFreqDev.Name = "pcbEnableFreqDev";
            this.pcbEnableFreqDev.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableFreqDev.TabIndex = 22;
            // 
            // pcbEnablePkPhaseErr
            // 
            this.pcbEnablePkPhaseErr.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePkPhaseErr.Location = new System.Drawing.Point(8, 512);
            this.pcbEnablePkPhaseErr.Name = "pcbEnablePkPhaseErr";
            this.pcbEnablePkPhaseErr.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePkPhaseErr.TabIndex = 21;
            // 
            // pcbEnableRMSPhaseErr
            // 
            this.pcbEnableRMSPhaseErr.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRMSPhaseErr.Location = new System.Drawing.Point(8, 488);
            this.pcbEnableRMSPhaseErr.Name = "pcbEnableRMSPhaseErr";
            this.pcbEnableRMSPhaseErr.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRMSPhaseErr.TabIndex = 20;
            // 
            // pcbEnablePkFreqErr
            // 
            this.pcbEnablePkFreqErr.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePkFreqErr.Location = new System.Drawing.Point(8, 464);
            this.pcbEnablePkFreqErr.Name = "pcbEnablePkFreqErr";
            this.pcbEnablePkFreqErr.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePkFreqErr.TabIndex = 19;
            // 
            // pcbEnableRMSFreqErr
            // 
            this.pcbEnableRMSFreqErr.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRMSFreqErr.Location = new System.Drawing.Point(8, 440);
            this.pcbEnableRMSFreqErr.Name = "pcbEnableRMSFreqErr";
            this.pcbEnableRMSFreqErr.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRMSFreqErr.TabIndex = 18;
            // 
            // pcbEnablePulseToPulseCarrierFreq
            // 
            this.pcbEnablePulseToPulseCarrierFreq.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePulseToPulseCarrierFreq.Location = new System.Drawing.Point(8, 416);
            this.pcbEnablePulseToPulseCarrierFreq.Name = "pcbEnablePulseToPulseCarrierFreq";
            this.pcbEnablePulseToPulseCarrierFreq.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePulseToPulseCarrierFreq.TabIndex = 17;
            // 
            // pcbEnablePulseToPulseCarrierPhase
            // 
            this.pcbEnablePulseToPulseCarrierPhase.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePulseToPulseCarrierPhase.Location = new System.Drawing.Point(8, 392);
            this.pcbEnablePulseToPulseCarrierPhase.Name = "pcbEnablePulseToPulseCarrierPhase";
            this.pcbEnablePulseToPulseCarrierPhase.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePulseToPulseCarrierPhase.TabIndex = 16;
            // 
            // pcbEnableDroop
            // 
            this.pcbEnableDroop.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableDroop.Location = new System.Drawing.Point(8, 296);
            this.pcbEnableDroop.Name = "pcbEnableDroop";
            this.pcbEnableDroop.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableDroop.TabIndex = 12;
            // 
            // pcbEnableRipple
            // 
            this.pcbEnableRipple.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRipple.Location = new System.Drawing.Point(8, 248);
            this.pcbEnableRipple.Name = "pcbEnableRipple";
            this.pcbEnableRipple.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRipple.TabIndex = 10;
            // 
            // pcbEnableDutyFactorRatio
            // 
            this.pcbEnableDutyFactorRatio.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableDutyFactorRatio.Location = new System.Drawing.Point(8, 224);
            this.pcbEnableDutyFactorRatio.Name = "pcbEnableDutyFactorRatio";
            this.pcbEnableDutyFactorRatio.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableDutyFactorRatio.TabIndex = 9;
            // 
            // pcbEnableDutyFactorPercent
            // 
            this.pcbEnableDutyFactorPercent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableDutyFactorPercent.Location = new System.Drawing.Point(8, 200);
            this.pcbEnableDutyFactorPercent.Name = "pcbEnableDutyFactorPercent";
            this.pcbEnableDutyFactorPercent.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableDutyFactorPercent.TabIndex = 8;
            // 
            // pcbEnableRepetitionRate
            // 
            this.pcbEnableRepetitionRate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRepetitionRate.Location = new System.Drawing.Point(8, 176);
            this.pcbEnableRepetitionRate.Name = "pcbEnableRepetitionRate";
            this.pcbEnableRepetitionRate.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRepetitionRate.TabIndex = 7;
            // 
            // pcbEnableRepetitionInterval
            // 
            this.pcbEnableRepetitionInterval.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRepetitionInterval.Location = new System.Drawing.Point(8, 152);
            this.pcbEnableRepetitionInterval.Name = "pcbEnableRepetitionInterval";
            this.pcbEnableRepetitionInterval.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRepetitionInterval.TabIndex = 6;
            // 
            // pcbEnableFallTime
            // 
            this.pcbEnableFallTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableFallTime.Location = new System.Drawing.Point(8, 128);
            this.pcbEnableFallTime.Name = "pcbEnableFallTime";
            this.pcbEnableFallTime.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableFallTime.TabIndex = 5;
            // 
            // pcbEnableRiseTime
            // 
            this.pcbEnableRiseTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRiseTime.Location = new System.Drawing.Point(8, 104);
            this.pcbEnableRiseTime.Name = "pcbEnableRiseTime";
            this.pcbEnableRiseTime.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRiseTime.TabIndex = 4;
            // 
            // pcbEnablePulseWidth
            // 
            this.pcbEnablePulseWidth.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePulseWidth.Location = new System.Drawing.Point(8, 80);
            this.pcbEnablePulseWidth.Name = "pcbEnablePulseWidth";
            this.pcbEnablePulseWidth.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePulseWidth.TabIndex = 3;
            // 
            // pcbEnableAverageTransmittedPower
            // 
            this.pcbEnableAverageTransmittedPower.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableAverageTransmittedPower.Location = new System.Drawing.Point(8, 56);
            this.pcbEnableAverageTransmittedPower.Name = "pcbEnableAverageTransmittedPower";
            this.pcbEnableAverageTransmittedPower.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableAverageTransmittedPower.TabIndex = 2;
            // 
            // pcbEnablePeakPower
            // 
            this.pcbEnablePeakPower.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePeakPower.Location = new System.Drawing.Point(8, 32);
            this.pcbEnablePeakPower.Name = "pcbEnablePeakPower";
            this.pcbEnablePeakPower.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePeakPower.TabIndex = 1;
            // 
            // pcbEnableAverageOnPower
            // 
            this.pcbEnableAverageOnPower.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableAverageOnPower.Location = new System.Drawing.Point(8, 8);
            this.pcbEnableAverageOnPower.Name = "pcbEnableAverageOnPower";
            this.pcbEnableAverageOnPower.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableAverageOnPower.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(64, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 23);
            this.label1.TabIndex = 5;
            this.label1.Text = "Show in Pulse Table:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.Location = new System.Drawing.Point(524, 18);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(75, 23);
            this.buttonSelectAll.TabIndex = 7;
            this.buttonSelectAll.Text = "Select all";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // buttonClearAll
            // 
            this.buttonClearAll.Location = new System.Drawing.Point(524, 52);
            this.buttonClearAll.Name = "buttonClearAll";
            this.buttonClearAll.Size = new System.Drawing.Size(75, 23);
            this.buttonClearAll.TabIndex = 8;
            this.buttonClearAll.Text = "Clear all";
            this.buttonClearAll.UseVisualStyleBackColor = true;
            this.buttonClearAll.Click += new System.EventHandler(this.buttonClearAll_Click);
            // 
            // pcbEnableIPRSidelobeOffsetTime
            // 
            this.pcbEnableIPRSidelobeOffsetTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableIPRSidelobeOffsetTime.Location = new System.Drawing.Point(8, 608);
            this.pcbEnableIPRSidelobeOffsetTime.Name = "pcbEnableIPRSidelobeOffsetTime";
            this.pcbEnableIPRSidelobeOffsetTime.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableIPRSidelobeOffsetTime.TabIndex = 25;
            // 
            // MeasurementsControl
            // 
            this.Controls.Add(this.buttonClearAll);
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "MeasurementsControl";
            this.Size = new System.Drawing.Size(608, 144);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
        #endregion //InitializeComponent

        /// <summary>
        /// Checks/unchecks all the measurement fields.
        /// </summary>
        /// <param name="enable"></param>
        private void SetAllMeasurements(bool enable)
        {
            // Sets all 27 boxes in turn. This list must cover every box bound in SetParameters, or
            // Select all and Clear all will leave that measurement unchanged.
            pcbEnableAverageOnPower.Checked = enable;
            // The Checked lines follow the same row order as the caption and binding lists, so a
            // box missing from one list shows up as a gap when the three lists are compared.
            pcbEnablePeakPower.Checked = enable;
            pcbEnableAverageTransmittedPower.Checked = enable;
            pcbEnablePulseWidth.Checked = enable;
            pcbEnableRiseTime.Checked = enable;
            pcbEnableFallTime.Checked = enable;
            pcbEnableRepetitionInterval.Checked = enable;
            pcbEnableRepetitionRate.Checked = enable;
            pcbEnableDutyFactorPercent.Checked = enable;
            pcbEnableDutyFactorRatio.Checked = enable;
            pcbEnableRipple.Checked = enable;
            pcbEnableRippleDB.Checked = enable;
            pcbEnableDroop.Checked = enable;
            pcbEnableDroopDB.Checked = enable;
            // Overshoot and OvershootDB are separate boxes, so each one needs its own line here.
            pcbEnableOvershoot.Checked = enable;
            pcbEnableOvershootDB.Checked = enable;
            pcbEnablePulseToPulseCarrierPhase.Checked = enable;
            pcbEnablePulseToPulseCarrierFreq.Checked = enable;
            pcbEnableRMSFreqErr.Checked = enable;
            pcbEnablePkFreqErr.Checked = enable;
            pcbEnableRMSPhaseErr.Checked = enable;
            pcbEnablePkPhaseErr.Checked = enable;
            pcbEnableFreqDev.Checked = enable;
            pcbEnablePhaseDev.Checked = enable;
            // The IPR sidelobe boxes are set right before Time, which matches their rows 24 and
            // 25.
            pcbEnableIPRSidelobeAmplitude.Checked = enable;
            pcbEnableIPRSidelobeOffsetTime.Checked = enable;
            pcbEnableTime.Checked = enable;
        }

        /// <summary>
        /// Both button handlers are wired to their Click events in InitializeComponent, so renaming
        /// one means changing the event line there too.
        /// </summary>
        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            // Passing true leaves all 27 boxes checked, whatever state each had before.
            SetAllMeasurements(true);
        }

        /// <summary>
        /// Wired to buttonClearAll.Click in InitializeComponent, next to the Select all handler.
        /// </summary>
        private void buttonClearAll_Click(object sender, EventArgs e)
        {
            // Uses the same path as Select all with false, so the two buttons always act on the
            // same set of boxes.
            SetAllMeasurements(false);
        }
    }
}
