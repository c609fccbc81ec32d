/*
 * Settings panel for CCDF analysis that binds WinForms controls to an ICCDFParameters object.
 * Passing parameters to the constructor assigns the Parameters property, which binds the span and
 * total-time entries, the trace control and the display control, and subscribes to the
 * measurement-time mode and the total-time Auto flag through a notify helper. The radio-button
 * handlers write the chosen mode into the parameters, and MeasTimeMethodTypeChanged writes it back
 * to the buttons and sets whether the total-time entry is enabled. The notify helper is released
 * through a disposable container when the panel is disposed.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// Summary description for CCDFControlPanel.
    /// </summary>
    public class CCDFControlPanel : ControlPanel
    {
        #region Vars

        /// <summary>
        /// Set only through the Parameters property; the parameterless constructor leaves it
        /// unassigned.
        /// </summary>
        private ICCDFParameters m_parameters;
        /// <summary>
        /// Holds the parameter subscriptions made in the Parameters setter; the parameter
        /// constructor adds it to m_disposables so disposing the panel releases it.
        /// </summary>
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        private DisposableContainer m_disposables = new DisposableContainer();

        #endregion

        #region constructor(s)

        /// <summary>
        /// init
        /// </summary>
        public CCDFControlPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// init
        /// </summary>
        /// <param name="systemParameters">the system level parameters</param>
        /// <param name="parameters">the CCDF module parameters</param>
        public CCDFControlPanel(ILancerAnalysisParameters systemParameters, ICCDFParameters parameters)
        {
            InitializeComponent();

            // Ties the notify helper's lifetime to this panel's Dispose; the parameterless
            // constructor skips this step.
            m_disposables.Add(m_notifyHelper);

            // Must come after InitializeComponent, because the setter assigns to controls that
            // InitializeComponent creates.
            this.Parameters = parameters;
        }
        #endregion constructor(s)

        /// <summary>
        /// Clean up resources
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the notify helper before the designer components and the base class are
                // disposed.
                m_disposables.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region IControlPanel members

        /// <summary>
        /// Defaultable parameters for this control panel
        /// </summary>
        protected override IDefaultable Defaultable
        {
            get
            {
                // The base ControlPanel reaches the defaultable settings here, and they are the
                // same object the controls are bound to.
                return this.Parameters;
            }
        }
        #endregion IControlPanel members

        #region private methods

        #region InitializeComponent

        /// <summary>
        /// Designer Generated Code
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageParameters = new System.Windows.Forms.TabPage();
            this.necSpan = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelSpan = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.necTotalTime = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.radioButtonMeasTimeTotalTime = new System.Windows.Forms.RadioButton();
            this.radioButtonMeasTimeSingle = new System.Windows.Forms.RadioButton();
            this.radioButtonMeasTimeCont = new System.Windows.Forms.RadioButton();
            this.tabPageTraces = new System.Windows.Forms.TabPage();
            this.ccdfTraceParametersControl1 = new CCDFTraceParametersControl();
            this.tabPagePrefs = new System.Windows.Forms.TabPage();
            this.displayUserControl1 = new Zalrotor.RF.Lancer.PluginsShared.DisplayUserControl();
            this.panelControlArea.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageParameters.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageTraces.SuspendLayout();
            this.tabPagePrefs.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControl1);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "CCDF Settings";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageParameters);
            this.tabControl1.Controls.Add(this.tabPageTraces);
            this.tabControl1.Controls.Add(this.tabPagePrefs);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.TabIndex = 8;
            // 
            // tabPageParameters
            // 
            this.tabPageParameters.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageParameters.Controls.Add(this.groupBox1);
            this.tabPageParameters.Controls.Add(this.necSpan);
            this.tabPageParameters.Controls.Add(this.labelSpan);
            this.tabPageParameters.Location = new System.Drawing.Point(4, 23);
            this.tabPageParameters.Name = "tabPageParameters";
            this.tabPageParameters.Size = new System.Drawing.Size(608, 141);
            this.tabPageParameters.TabIndex = 1;
            this.tabPageParameters.Text = "Parameters";
            // 
            // necSpan
            // 
            this.necSpan.Location = new System.Drawing.Point(416, 68);
            this.necSpan.Name = "necSpan";
            this.necSpan.Size = new System.Drawing.Size(100, 22);
            this.necSpan.TabIndex = 6;
            this.necSpan.TabStop = false;
            // 
            // labelSpan
            // 
            this.labelSpan.Location = new System.Drawing.Point(368, 72);
            this.labelSpan.Name = "labelSpan";
            this.labelSpan.Size = new System.Drawing.Size(40, 23);
            this.labelSpan.TabIndex = 5;
            this.labelSpan.Text = "Span:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.necTotalTime);
            this.groupBox1.Controls.Add(this.radioButtonMeasTimeTotalTime);
            this.groupBox1.Controls.Add(this.radioButtonMeasTimeSingle);
            this.groupBox1.Controls.Add(this.radioButtonMeasTimeCont);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(16, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(248, 128);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Measurement Time";
            // 
            // necTotalTime
            // 
            this.necTotalTime.Location = new System.Drawing.Point(120, 60);
            this.necTotalTime.Name = "necTotalTime";
            this.necTotalTime.Size = new System.Drawing.Size(100, 22);
            this.necTotalTime.TabIndex = 3;
            this.necTotalTime.TabStop = false;
            // 
            // radioButtonMeasTimeTotalTime
            // 
            this.radioButtonMeasTimeTotalTime.Location = new System.Drawing.Point(24, 56);
            this.radioButtonMeasTimeTotalTime.Name = "radioButtonMeasTimeTotalTime";
            this.radioButtonMeasTimeTotalTime.Size = new System.Drawing.Size(96, 32);
            this.radioButtonMeasTimeTotalTime.TabIndex = 2;
            this.radioButtonMeasTimeTotalTime.TabStop = true;
            this.radioButtonMeasTimeTotalTime.Text = "Total Time:";
            this.radioButtonMeasTimeTotalTime.CheckedChanged += new System.EventHandler(this.radioButtonMeasTimeTotalTime_CheckedChanged);
            // 
            // radioButtonMeasTimeSingle
            // 
            this.radioButtonMeasTimeSingle.Location = new System.Drawing.Point(24, 20);
            this.radioButtonMeasTimeSingle.Name = "radioButtonMeasTimeSingle";
            this.radioButtonMeasTimeSingle.Size = new System.Drawing.Size(184, 24);
            this.radioButtonMeasTimeSingle.TabIndex = 1;
            this.radioButtonMeasTimeSingle.TabStop = true;
            this.radioButtonMeasTimeSingle.Text = "Single (use Analysis Length)";
            this.radioButtonMeasTimeSingle.CheckedChanged += new System.EventHandler(this.radioButtonMeasTimeSingle_CheckedChanged);
            // 
            // radioButtonMeasTimeCont
            // 
            this.radioButtonMeasTimeCont.Location = new System.Drawing.Point(24, 100);
            this.radioButtonMeasTimeCont.Name = "radioButtonMeasTimeCont";
            this.radioButtonMeasTimeCont.Size = new System.Drawing.Size(184, 24);
            this.radioButtonMeasTimeCont.TabIndex = 4;
            this.radioButtonMeasTimeCont.TabStop = true;
            this.radioButtonMeasTimeCont.Text = "Continuous";
            this.radioButtonMeasTimeCont.CheckedChanged += new System.EventHandler(this.radioButtonMeasTimeCont_CheckedChanged);
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.Controls.Add(this.ccdfTraceParametersControl1);
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = "tabPageTraces";
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 2;
            this.tabPageTraces.Text = "Traces";
            this.tabPageTraces.UseVisualStyleBackColor = true;
            // 
            // ccdfTraceParametersControl1
            // 
            this.ccdfTraceParametersControl1.BackColor = System.Drawing.SystemColors.Control;
            this.ccdfTraceParametersControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ccdfTraceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ccdfTraceParametersControl1.Location = new System.Drawing.Point(0, 0);
            this.ccdfTraceParametersControl1.Name = "ccdfTraceParametersControl1";
            this.ccdfTraceParametersControl1.Size = new System.Drawing.Size(608, 141);
            this.ccdfTraceParametersControl1.TabIndex = 0;
            // 
            // tabPagePrefs
            // 
            this.tabPagePrefs.Controls.Add(this.displayUserControl1);
            this.tabPagePrefs.Location = new System.Drawing.Point(4, 23);
            this.tabPagePrefs.Name = "tabPagePrefs";
            this.tabPagePrefs.Size = new System.Drawing.Size(608, 141);
            this.tabPagePrefs.TabIndex = 3;
            this.tabPagePrefs.Text = "Prefs";
            this.tabPagePrefs.UseVisualStyleBackColor = true;
            // 
            // displayUserControl1
            // 
            this.displayUserControl1.BackColor = System.Drawing.SystemColors.Control;
            this.displayUserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(608, 141);
            this.displayUserControl1.TabIndex = 1;
            // 
            // CCDFControlPanel
            // 
            this.Name = "CCDFControlPanel";
            this.PanelName = "CCDF Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageParameters.ResumeLayout(false);
            this.tabPageParameters.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPageTraces.ResumeLayout(false);
            this.tabPagePrefs.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion InitializeComponent

        private System.ComponentModel.IContainer components;
        private TabControl tabControl1;
        private TabPage tabPageParameters;
        private TabPage tabPageTraces;
        private NumericEntryControl necSpan;
        private Label labelSpan;
        private GroupBox groupBox1;
        private NumericEntryControl necTotalTime;
        private RadioButton radioButtonMeasTimeTotalTime;
        private RadioButton radioButtonMeasTimeSingle;
        private RadioButton radioButtonMeasTimeCont;
        private TabPage tabPagePrefs;
        private DisplayUserControl displayUserControl1;
        private CCDFTraceParametersControl ccdfTraceParametersControl1;

        /// <summary>
        /// Get or set the parameters on the Control Panel
        /// </summary>
        private ICCDFParameters Parameters
        {
            get
            {
                return m_parameters;
            }
            set
            {
                m_parameters = value;

                // Hook up controls to the parameters
                
                necSpan.Parameter = m_parameters.MeasurementBandwidth;
                necTotalTime.Parameter = m_parameters.TotalTime;

                ccdfTraceParametersControl1.Traces = m_parameters.Traces;

                // Hook up the DisplayUserControl
                this.displayUserControl1.ShowTraceLegendControl = true;
                this.displayUserControl1.ShowMarkerReadoutControl = false;
                this.displayUserControl1.GraphParameters = m_parameters.Graph;

                // set initial values
                m_notifyHelper.Add(m_parameters.MeasTimeMethodType, new EventHandler(this.MeasTimeMethodTypeChanged), true);
                // Both this handler and the mode handler set necTotalTime.Enabled, but only this
                // one also checks Auto, so whichever runs last decides the entry's state.
                m_notifyHelper.Add(m_parameters.TotalTime, "AutoChanged", new System.EventHandler(this.TotalTimeAutoChanged), true);
                
                m_notifyHelper.Initialize();
            }
        }

        
        #endregion private methods

        #region public methods

        /// <summary>
        /// Selects the Parameters Tab when being shown again
        /// </summary>
        public void ShowParametersTab()
        {
            // Lets a caller bring the Parameters tab forward, whatever tab was last selected.
            tabControl1.SelectedTab = tabPageParameters;
        }

        /// <summary>
        /// Selects the Traces Tab when being shown again
        /// </summary>
        public void ShowTracesTab()
        {
            tabControl1.SelectedTab = tabPageTraces;
        }
        #endregion public methods

        /// <summary>
        /// Acts only when the button becomes checked, because unchecking the previously selected
        /// button also raises CheckedChanged and would otherwise write that button's mode back.
        /// </summary>
        private void radioButtonMeasTimeSingle_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.radioButtonMeasTimeSingle.Checked)
            {
                m_parameters.MeasTimeMethodType.Value = MeasurementTimeMethodType.Single;
            }
        }
        /// <summary>
        /// Setting a radio button's Checked raises its CheckedChanged handler, which writes the
        /// same mode back to the parameter. A value outside the three known modes checks Single,
        /// and through that handler the parameter becomes Single. TotalTime mode enables the entry
        /// without looking at the Auto flag.
        /// </summary>
        private void MeasTimeMethodTypeChanged(object sender, System.EventArgs e)
        {
            if (m_parameters.MeasTimeMethodType.Value == MeasurementTimeMethodType.Single)
            {
                radioButtonMeasTimeSingle.Checked = true;  
                this.necTotalTime.Enabled = false;
            }
            else if (m_parameters.MeasTimeMethodType.Value == MeasurementTimeMethodType.TotalTime)
            {
                this.radioButtonMeasTimeTotalTime.Checked = true;
                this.necTotalTime.Enabled = true;
            }
              else if (m_parameters.MeasTimeMethodType.Value == MeasurementTimeMethodType.Continuous)
            {
                this.radioButtonMeasTimeCont.Checked = true;
                this.necTotalTime.Enabled = false;
            }
            else
            {
                radioButtonMeasTimeSingle.Checked = true;
                this.necTotalTime.Enabled = false;
            }
        }
        /// <summary>
        /// Same pattern as the Single handler: only the newly checked button writes its mode.
        /// </summary>
        private void radioButtonMeasTimeTotalTime_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.radioButtonMeasTimeTotalTime.Checked)
            {
                m_parameters.MeasTimeMethodType.Value = MeasurementTimeMethodType.TotalTime;
            }
        }
        /// <summary>
        /// Same pattern as the Single handler: only the newly checked button writes its mode.
        /// </summary>
        private void radioButtonMeasTimeCont_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.radioButtonMeasTimeCont.Checked)
            {
                m_parameters.MeasTimeMethodType.Value = MeasurementTimeMethodType.Continuous;
            }
        }

        /// <summary>
        /// Registered only on TotalTime's "AutoChanged" notification, so sender is that parameter.
        /// This handler enables the entry only in TotalTime mode and when total time is not auto.
        /// </summary>
        private void TotalTimeAutoChanged(object sender, System.EventArgs e)
        {
            // Example: with the mode set to TotalTime and Auto false, the entry is enabled. With
            // Auto true it is disabled even in TotalTime mode, and in Single or Continuous mode it
            // is disabled regardless of Auto.
            INumericParameter numParameter = sender as INumericParameter;
            this.necTotalTime.Enabled = !numParameter.Auto
                && m_parameters.MeasTimeMethodType.Value == MeasurementTimeMethodType.TotalTime;
        }
    }
}
