/*
 * A Windows Forms settings panel that shows one IAmParameters object across four tabs (parameters,
 * trace, scale and display preferences) and edits it. The constructor hands the parameter object,
 * or parts of it, to each child control, then subscribes to the carrier amplitude detect
 * parameter. That subscription and the rbAverage handler keep the Average/Median radio buttons and
 * the stored value in step in both directions. The subscription lives in helper, which Dispose
 * releases.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    // ***********************************************************************
    // Panel Declaration
    // ***********************************************************************
    public class AMControlPanel : ControlPanel, IControlPanelWithTracesTab
    {
        private TabControl tabControl1;
        private TabPage tabPageScale;
        private TabPage tabPageTraces;
        private TabPage tabPageDisplay;
        private ScaleControl scaleControl1;
        private TraceParametersControl traceParametersControl1;
        private MagnitudeVsTimeDisplayControl displayUserControl1;
        private TabPage tabParameters;
        private Label label1;
        private NumericEntryControl necNumberOfAverages;
        private ParameterCheckBox pcbAverage;

        private GroupBox GroupBoxCarrierAmpDetect;
        private RadioButton rbMedian;
        private RadioButton rbAverage;
        private Label label3;
        private NumericEntryControl necBurstDetectThreshold;
        private System.ComponentModel.IContainer components;
        private Label label2;
        private NumericEntryControl necMeasurementBW;
        private CarrierAmplitudeDetectControl CarrierAmplitudeDetectControl1;

        /// <summary>
        /// The one parameter object that the child controls and handlers read and write. It is also
        /// what Defaultable returns.
        /// </summary>
        private IAmParameters m_AnalogDemodVsTimeParams;

        /// <summary>
        /// Created at field initialization so it exists under both constructors. Dispose can
        /// therefore call it even on a panel built by the designer constructor.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        /// <summary>
        /// The designer needs this constructor. A panel built with it has no parameters, and
        /// handlers that read m_AnalogDemodVsTimeParams would fail on null.
        /// </summary>
        public AMControlPanel()
        {
            InitializeComponent(); //required method that Visual Studio's Control Designer uses
        }

        public AMControlPanel(IAmParameters AnalogDemodVsTimeParams, ILancerAnalysisParameters systemParameters)
        {
            // Must run first, because every following line assigns to controls that
            // InitializeComponent creates and that are null before it.
            InitializeComponent();
            m_AnalogDemodVsTimeParams = AnalogDemodVsTimeParams;
            // The display tab gets the whole parameter object, while the scale and trace controls
            // below get individual values.
            displayUserControl1.Parameters = AnalogDemodVsTimeParams;

            // Set the initial values of the controls using the isdb
            scaleControl1.SetVerticalParamters(
                AnalogDemodVsTimeParams.VerticalOffset,
                AnalogDemodVsTimeParams.VerticalScale,
                AnalogDemodVsTimeParams.VerticalAutoScale);

            // ResetTimeScale is passed in the position that SetVerticalParamters gives to the
            // auto-scale flag.
            scaleControl1.SetHorizParameters(
                AnalogDemodVsTimeParams.HorizontalStart,
                AnalogDemodVsTimeParams.HorizontalScale,
                AnalogDemodVsTimeParams.ResetTimeScale);

            // The trace parameter block is passed along with two of its own members.
            traceParametersControl1.SetTraceParameters(
                AnalogDemodVsTimeParams.TraceParams,
                AnalogDemodVsTimeParams.TraceParams.MultiTraceProcessing,
                AnalogDemodVsTimeParams.TraceParams.Detection);

            // These controls are bound through their Parameter property, so their values track the
            // parameter objects directly.
            necNumberOfAverages.Parameter = AnalogDemodVsTimeParams.NumberOfAverages;
            pcbAverage.Parameter = AnalogDemodVsTimeParams.EnableAverage;
            necMeasurementBW.Parameter = AnalogDemodVsTimeParams.MeasurementBandwidth;

            // This control is bound to the same parameter that the radio buttons represent.
            CarrierAmplitudeDetectControl1.Parameter = AnalogDemodVsTimeParams.CarrierAmplitudeDetectType;
            // Registers the handler so that changes made to the parameter elsewhere also move the
            // radio buttons.
            helper.Add(AnalogDemodVsTimeParams.CarrierAmplitudeDetectType, CarrierAmplitudeDetectType_ValueChanged);
            // Initialize comes after every Add so the registered handlers start from the current
            // parameter values.
            helper.Initialize();
        }

        // **************************************
        // Disposing
        // **************************************
        #region Custom Dispose functionality

        protected override void Dispose(bool disposing)
        {
            // When disposing is false, only the base dispose runs and the managed members are left
            // alone.
            if (disposing)
            {
                // Releases the parameter subscriptions before the base dispose so no change
                // notification reaches a panel that is being disposed.
                helper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// The base panel's default handling acts on this object. With the designer constructor it
        /// is null.
        /// </summary>
        protected override IDefaultable Defaultable { get { return m_AnalogDemodVsTimeParams; } }

        // ***********************************************************************
        // Panel Controls' Initialization
        // ***********************************************************************

        #region Project Designer: Generated code. Do not modify
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabParameters = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.necMeasurementBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.GroupBoxCarrierAmpDetect = new System.Windows.Forms.GroupBox();
            this.rbMedian = new System.Windows.Forms.RadioButton();
            this.rbAverage = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.necBurstDetectThreshold = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necNumberOfAverages = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.pcbAverage = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.tabPageTraces = new System.Windows.Forms.TabPage();
            this.traceParametersControl1 = new Zalrotor.RF.Lancer.PluginsShared.TraceParametersControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.scaleControl1 = new Zalrotor.RF.Lancer.PluginsShared.ScaleControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.displayUserControl1 = new Zalrotor.RF.Lancer.GPAnalogDemod.MagnitudeVsTimeDisplayControl();
            this.CarrierAmplitudeDetectControl1 = new CarrierAmplitudeDetectControl();
            this.panelControlArea.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabParameters.SuspendLayout();
            this.GroupBoxCarrierAmpDetect.SuspendLayout();
            this.tabPageTraces.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControl1);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "AM Settings";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabParameters);
            this.tabControl1.Controls.Add(this.tabPageTraces);
            this.tabControl1.Controls.Add(this.tabPageScale);
            this.tabControl1.Controls.Add(this.tabPageDisplay);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.TabIndex = 8;
            // 
            // tabParameters
            // 
            this.tabParameters.BackColor = System.Drawing.SystemColors.Control;
            this.tabParameters.Controls.Add(this.label2);
            this.tabParameters.Controls.Add(this.necMeasurementBW);
            this.tabParameters.Controls.Add(this.GroupBoxCarrierAmpDetect);
            this.tabParameters.Controls.Add(this.label1);
            this.tabParameters.Controls.Add(this.label3);
            this.tabParameters.Controls.Add(this.necBurstDetectThreshold);
            this.tabParameters.Controls.Add(this.necNumberOfAverages);
            this.tabParameters.Controls.Add(this.pcbAverage);
            this.tabParameters.Location = new System.Drawing.Point(4, 23);
            this.tabParameters.Name = "tabParameters";
            this.tabParameters.Padding = new System.Windows.Forms.Padding(3);
            this.tabParameters.Size = new System.Drawing.Size(608, 141);
            this.tabParameters.TabIndex = 6;
            this.tabParameters.Text = "Parameters";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(376, 34);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(108, 14);
            this.label2.TabIndex = 19;
            this.label2.Text = "Measurement BW:";
            // 
            // necMeasurementBW
            // 
            this.necMeasurementBW.Location = new System.Drawing.Point(487, 31);
            this.necMeasurementBW.Name = "necMeasurementBW";
            this.necMeasurementBW.Size = new System.Drawing.Size(100, 22);
            this.necMeasurementBW.TabIndex = 18;
            // 
            // GroupBoxCarrierAmpDetect
            // 
            this.GroupBoxCarrierAmpDetect.Controls.Add(this.rbMedian);
            this.GroupBoxCarrierAmpDetect.Controls.Add(this.rbAverage);
            this.GroupBoxCarrierAmpDetect.Location = new System.Drawing.Point(30, 6);
            this.GroupBoxCarrierAmpDetect.Name = "GroupBoxCarrierAmpDetect";
            this.GroupBoxCarrierAmpDetect.Size = new System.Drawing.Size(192, 130);
            this.GroupBoxCarrierAmpDetect.TabIndex = 17;
            this.GroupBoxCarrierAmpDetect.TabStop = false;
            this.GroupBoxCarrierAmpDetect.Text = "Carrier Amplitude Detection";
            //
            // rbMedian
            //
            rbMedian.AutoSize = true;
            this.rbMedian.Location = new System.Drawing.Point(46, 86);
            this.rbMedian.Name = "rbMedian";
            this.rbMedian.Size = new System.Drawing.Size(63, 18);
            this.rbMedian.TabIndex = 1;
            this.rbMedian.TabStop = true;
            this.rbMedian.Text = "Median";
            this.rbMedian.UseVisualStyleBackColor = true;
            // 
            // rbAverage
            // 
            this.rbAverage.AutoSize = true;
            this.rbAverage.Location = new System.Drawing.Point(46, 35);
            this.rbAverage.Name = "rbAverage";
            this.rbAverage.Size = new System.Drawing.Size(70, 18);
            this.rbAverage.TabIndex = 0;
            this.rbAverage.TabStop = true;
            this.rbAverage.Text = "Average";
            this.rbAverage.UseVisualStyleBackColor = true;
            this.rbAverage.CheckedChanged += new EventHandler(rbAverage_CheckedChanged);
            //
            // label1
            //
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.label1.Location = new System.Drawing.Point(535, 98);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 23);
            this.label1.TabIndex = 15;
            this.label1.Text = "Averages:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label1.Visible = false;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.label3.Location = new System.Drawing.Point(401, 65);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(77, 35);
            this.label3.TabIndex = 13;
            this.label3.Text = "burst detect threshold:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.label3.Visible = false;
            // 
            // necBurstDetectThreshold
            // 
            this.necBurstDetectThreshold.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.necBurstDetectThreshold.Location = new System.Drawing.Point(484, 78);
            this.necBurstDetectThreshold.Name = "necBurstDetectThreshold";
            this.necBurstDetectThreshold.Size = new System.Drawing.Size(124, 22);
            this.necBurstDetectThreshold.TabIndex = 14;
            this.necBurstDetectThreshold.TabStop = false;
            this.necBurstDetectThreshold.Visible = false;
            // 
            // necNumberOfAverages
            // 
            this.necNumberOfAverages.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.necNumberOfAverages.Enabled = false;
            this.necNumberOfAverages.Location = new System.Drawing.Point(531, 124);
            this.necNumberOfAverages.Name = "necNumberOfAverages";
            this.necNumberOfAverages.Size = new System.Drawing.Size(74, 22);
            this.necNumberOfAverages.TabIndex = 12;
            this.necNumberOfAverages.TabStop = false;
            this.necNumberOfAverages.Visible = false;
            // 
            // pcbAverage
            // 
            this.pcbAverage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.pcbAverage.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.pcbAverage.FlatStyle = FlatStyle.System;
            this.pcbAverage.Location = new System.Drawing.Point(373, 123);
            this.pcbAverage.Name = "pcbAverage";
            this.pcbAverage.Size = new System.Drawing.Size(152, 19);
            this.pcbAverage.TabIndex = 11;
            this.pcbAverage.Text = "Average results";
            this.pcbAverage.UseVisualStyleBackColor = false;
            this.pcbAverage.Visible = false;
            this.pcbAverage.CheckedChanged += new System.EventHandler(this.pcbAverage_CheckedChanged);
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.BackColor = System.Drawing.Color.Transparent;
            this.tabPageTraces.Controls.Add(this.traceParametersControl1);
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = "tabPageTraces";
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 3;
            this.tabPageTraces.Text = "Trace";
            this.tabPageTraces.UseVisualStyleBackColor = true;
            // 
            // traceParametersControl1
            // 
            this.traceParametersControl1.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            this.traceParametersControl1.BackColor = System.Drawing.SystemColors.Control;
            this.traceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.traceParametersControl1.Location = new System.Drawing.Point(0, 0);
            this.traceParametersControl1.Name = "traceParametersControl1";
            this.traceParametersControl1.Size = new System.Drawing.Size(608, 141);
            this.traceParametersControl1.TabIndex = 0;
            // 
            // tabPageScale
            // 
            this.tabPageScale.Controls.Add(this.scaleControl1);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 2;
            this.tabPageScale.Text = "Scale";
            this.tabPageScale.UseVisualStyleBackColor = true;
            // 
            // scaleControl1
            // 
            this.scaleControl1.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            this.scaleControl1.BackColor = System.Drawing.SystemColors.Control;
            this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scaleControl1.Location = new System.Drawing.Point(0, 0);
            this.scaleControl1.Name = "scaleControl1";
            this.scaleControl1.Size = new System.Drawing.Size(608, 141);
            this.scaleControl1.TabIndex = 0;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.BackColor = System.Drawing.Color.Transparent;
            this.tabPageDisplay.Controls.Add(this.displayUserControl1);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 4;
            this.tabPageDisplay.Text = "Prefs";
            this.tabPageDisplay.UseVisualStyleBackColor = true;
            // 
            // displayUserControl1
            // 
            this.displayUserControl1.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            this.displayUserControl1.BackColor = System.Drawing.SystemColors.Control;
            this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(608, 141);
            this.displayUserControl1.TabIndex = 0;
            //
            // CarrierAmplitudeDetectControl
            //
            this.CarrierAmplitudeDetectControl1.AbbreviatedNames = false;
            this.CarrierAmplitudeDetectControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CarrierAmplitudeDetectControl1.Location = new System.Drawing.Point(0, 0);
            this.CarrierAmplitudeDetectControl1.Name = "CarrierAmplitudeDetectControl1";
            this.CarrierAmplitudeDetectControl1.Size = new System.Drawing.Size(121, 19);
            this.CarrierAmplitudeDetectControl1.TabIndex = 0;
            //
            // AMControlPanel
            //
            this.Name = "AMControlPanel";
            this.PanelName = "AM Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabParameters.ResumeLayout(false);
            this.tabParameters.PerformLayout();
            this.GroupBoxCarrierAmpDetect.ResumeLayout(false);
            this.GroupBoxCarrierAmpDetect.PerformLayout();
            this.tabPageTraces.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Project Designer: Generated code. Do not modify

        #region IControlPanelWithTracesTab Members

        public void ShowTraceTab()
        {
            // Only changes which page is selected. No parameter values are touched.
            this.tabControl1.SelectedTab = this.tabPageTraces;
        }

        #endregion

        /// <summary>
        /// Keeps the two radio buttons in step with the stored carrier amplitude detect type. Any
        /// value other than Median shows as Average.
        /// </summary>
        private void CarrierAmplitudeDetectType_ValueChanged(object sender, EventArgs e)
        {
            // For example, a stored Median leaves rbMedian checked and rbAverage unchecked, while
            // a stored Average gives the reverse.
            if (m_AnalogDemodVsTimeParams.CarrierAmplitudeDetectType.Value == CarrierAmplitudeDetect.Median)
            {
                this.rbMedian.Checked = true;
            }
            else {
                this.rbMedian.Checked = false;
            }
            // Setting rbAverage here raises rbAverage_CheckedChanged, which writes the same value
            // back to the parameter, so the write-back must not change the value or the two
            // handlers would keep triggering each other.
            this.rbAverage.Checked = !this.rbMedian.Checked;
        }

        /// <summary>
        /// The number of averages can only be edited while averaging is turned on.
        /// </summary>
        private void pcbAverage_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking disables the entry but leaves the stored number of averages unchanged.
            if (this.pcbAverage.Checked)
            {
                this.necNumberOfAverages.Enabled = true;
            }
            else
            {
                this.necNumberOfAverages.Enabled = false;
            }
        }

        /// <summary>
        /// Only rbAverage is subscribed, but checking either button unchecks the other one and
        /// raises this handler, so both choices reach the parameter.
        /// </summary>
        private void rbAverage_CheckedChanged(object sender, EventArgs e)
        {
            // Example: the user clicks Median, so rbAverage becomes unchecked and this handler
            // runs with Checked false. It stores Median, then sets rbMedian.Checked to true, which
            // it already is, so no further CheckedChanged follows.
            m_AnalogDemodVsTimeParams.CarrierAmplitudeDetectType.Value = this.rbAverage.Checked ? CarrierAmplitudeDetect.Average : CarrierAmplitudeDetect.Median;

            // Setting rbMedian keeps the pair consistent when rbAverage is changed from code
            // rather than by a click.
            if (this.rbAverage.Checked)
            {
                this.rbMedian.Checked = false;
            }
            else
            {
                this.rbMedian.Checked = true;
            }
        }
    }
}
