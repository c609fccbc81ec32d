/*
 * Builds the DPX spectrum settings panel: a tab control whose pages each carry an editor bound to
 * the shared DPSA parameter set. The public constructor binds each editor and takes a snapshot of
 * the tab pages in designer order. It then registers two change handlers with the helper and
 * initializes it. One handler adds or removes the Density tab and the other enables the span/RBW
 * ratio entry. Small navigation methods select a tab or focus the control on it, and Dispose
 * releases the helper's subscriptions.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Summary description for DPSAControlPanel.
    /// </summary>
    public class DPSAControlPanel : ControlPanel, IControlPanelWithTracesTab
    {

        #region Private Data
        private System.Windows.Forms.TabPage tabPageBW;
        private System.Windows.Forms.TabControl tabControlDPSASettings;
        private System.Windows.Forms.TabPage tabPageTraces;
        private DPSATraceParametersControl dpsaTPCTraces;
        private System.Windows.Forms.TabPage tabPageDisplay;
        private System.Windows.Forms.TabPage tabPageScale;
        private System.Windows.Forms.TabPage tabPageFreqSpan;
        private DPxFrequencyControl dpxFrequencyControl;
        private System.Windows.Forms.Label label3;
        private SignalPathSelectionControl eecSignalPath;
        private Zalrotor.RF.RSA.HI.UnstackedTEC tecRBW;
        private Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox acbRBW;
        private System.Windows.Forms.TabPage tabPageAudioDemod;
        private AudioDemodSettings audioDemodSettings1;
        private DPxScaleControl dPxScaleControl1;
        private DPxPrefsControl dpxPrefsControl;
        private TabPage tabPageDensity;
        private DPxDensityControl dpxDensityControl;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necSpanToRBW;
        private Label label1;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Stays null under the protected constructor; both change handlers test for that before
        /// reading it.
        /// </summary>
        private IDPSAParameters dpsaParams;
        /// <summary>
        /// Filled only in the public constructor and never changed afterwards, so it keeps the
        /// designer order used to restore the Density tab.
        /// </summary>
        private List<TabPage> originalTabPabes = new List<TabPage>();
        /// <summary>
        /// Created by a field initializer, so it exists under either constructor and Dispose can
        /// release it unconditionally.
        /// </summary>
        private Zalrotor.RF.RSA.Shared.IsdbNotifyHelper helper = new Zalrotor.RF.RSA.Shared.IsdbNotifyHelper(); 

        #endregion

        #region Public Constructors
        /// <summary>
        /// Designer-only path: no parameters are bound and no notifications are registered.
        /// </summary>
        protected DPSAControlPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binds every tab's controls to the shared DPSA parameters and registers change
        /// notifications, then initializes the helper once all are added.
        /// </summary>
        public DPSAControlPanel(ILancerAnalysisParameters systemParameters,
                                IDPSAParameters dpsaParams, 
                                IGlobalHIParameters hiParameters)
        {
            // Must run first: it creates every control that the bindings below assign to.
            InitializeComponent();

            // save the DPSA parameters
            this.dpsaParams = dpsaParams;
            
            // The Freq & Span, Prefs and Density editors take the whole parameter set; the other
            // editors take only one member of it.
            dpxFrequencyControl.Parameters = dpsaParams;

            // BW tab
            tecRBW.Parameter = dpsaParams.ResolutionBandwidth;  
            // The entry box and the Auto check box are bound to the same ResolutionBandwidth
            // object, so both edit one parameter.
            acbRBW.Parameter = this.dpsaParams.ResolutionBandwidth;
            necSpanToRBW.Parameter = this.dpsaParams.SpanToRBWRatio;
            this.eecSignalPath.Parameter = this.dpsaParams.SignalPath;
            // Keeps the span/RBW ratio entry enabled only while RBW is automatic.
            helper.Add(dpsaParams.ResolutionBandwidth, 
                       "AutoChanged", 
                       ResolutionBandwidth_AutoChanged, 
                       true);  
            
            // The Traces tab editor works on the Traces member only.
            dpsaTPCTraces.Traces = this.dpsaParams.Traces;

            // The Scale tab is the only one that also needs the system and global HI parameters,
            // so it is set through a method rather than a property.
            this.dPxScaleControl1.SetScalingParameters(dpsaParams,
                                                       systemParameters,
                                                       hiParameters);

            dpxPrefsControl.Parameters = dpsaParams;

            // Audio demod settings get the AudioDemod sub-object, not the full parameter set.
            audioDemodSettings1.Parameters = this.dpsaParams.AudioDemod;
            dpxDensityControl.Parameters = dpsaParams;

            // For swapping in and out the density tab.
            foreach (TabPage page in this.tabControlDPSASettings.TabPages)
            {
                // Snapshot of all pages, density included, taken before the SupportsDensity
                // handler can remove it; the density handler rebuilds the tab order from this
                // list.
                this.originalTabPabes.Add(page);
            }

            // Registered after the snapshot so that a first call which removes the density tab
            // cannot leave it out of originalTabPabes.
            helper.Add(dpsaParams.SupportsDensity, SupportsDensity_ValueChanged, true);

            // initialize isdb helper
            helper.Initialize();
        }

        /// <summary>
        /// The helper holds the notification subscriptions made in the constructor, so it is
        /// disposed before the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, only the base class cleanup below runs; the helper and
            // components are left alone.
            if (disposing)
            {
                this.helper.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }

            // The base class is disposed last, after this panel's own resources.
            base.Dispose(disposing);
        }

        #endregion

        #region Methods and Properties (implement abstract in ControlPanel)

        /// <summary>
        /// Restoring defaults on this panel resets the whole DPSA parameter set shared by every
        /// tab.
        /// </summary>
        protected override IDefaultable Defaultable
        {
            get
            {
                return this.dpsaParams;
            }
        }

        #endregion


        #region Windows Form Designer generated code

        /// <summary> 
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlDPSASettings = new System.Windows.Forms.TabControl();
            this.tabPageFreqSpan = new System.Windows.Forms.TabPage();
            this.dpxFrequencyControl = new DPxFrequencyControl();
            this.tabPageBW = new System.Windows.Forms.TabPage();
            this.necSpanToRBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.acbRBW = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
            this.tecRBW = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.eecSignalPath = new SignalPathSelectionControl();
            this.tabPageTraces = new System.Windows.Forms.TabPage();
            this.dpsaTPCTraces = new DPSATraceParametersControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.dPxScaleControl1 = new DPxScaleControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.dpxPrefsControl = new DPxPrefsControl();
            this.tabPageDensity = new System.Windows.Forms.TabPage();
            this.dpxDensityControl = new DPxDensityControl();
            this.tabPageAudioDemod = new System.Windows.Forms.TabPage();
            this.audioDemodSettings1 = new AudioDemodSettings();
            this.panelControlArea.SuspendLayout();
            this.tabControlDPSASettings.SuspendLayout();
            this.tabPageFreqSpan.SuspendLayout();
            this.tabPageBW.SuspendLayout();
            this.tabPageTraces.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.tabPageDensity.SuspendLayout();
            this.tabPageAudioDemod.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            
            this.panelControlArea.Controls.Add(this.tabControlDPSASettings);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "DPX Spectrum Settings";
            // 
            // tabControlDPSASettings
            // 
            this.tabControlDPSASettings.Controls.Add(this.tabPageFreqSpan);
            this.tabControlDPSASettings.Controls.Add(this.tabPageBW);
            this.tabControlDPSASettings.Controls.Add(this.tabPageTraces);
            this.tabControlDPSASettings.Controls.Add(this.tabPageScale);
            this.tabControlDPSASettings.Controls.Add(this.tabPageDisplay);
            this.tabControlDPSASettings.Controls.Add(this.tabPageDensity);
            this.tabControlDPSASettings.Controls.Add(this.tabPageAudioDemod);
            this.tabControlDPSASettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlDPSASettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlDPSASettings.Name = @"tabControlDPSASettings";
            this.tabControlDPSASettings.SelectedIndex = 0;
            this.tabControlDPSASettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlDPSASettings.TabIndex = 8;
            // 
            // tabPageFreqSpan
            // 
            this.tabPageFreqSpan.Controls.Add(this.dpxFrequencyControl);
            this.tabPageFreqSpan.Location = new System.Drawing.Point(4, 23);
            this.tabPageFreqSpan.Name = @"tabPageFreqSpan";
            this.tabPageFreqSpan.Size = new System.Drawing.Size(608, 141);
            this.tabPageFreqSpan.TabIndex = 9;
            this.tabPageFreqSpan.Text = "Freq & Span";
            // 
            // dpxFrequencyControl
            // 
            this.dpxFrequencyControl.BackColor = System.Drawing.SystemColors.Control;
            this.dpxFrequencyControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dpxFrequencyControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dpxFrequencyControl.Location = new System.Drawing.Point(0, 0);
            this.dpxFrequencyControl.Name = @"dpxFrequencyControl";
            this.dpxFrequencyControl.Size = new System.Drawing.Size(608, 141);
            this.dpxFrequencyControl.TabIndex = 0;
            // 
            // tabPageBW
            // 
            this.tabPageBW.BackColor = System.Drawing.Color.Transparent;
            this.tabPageBW.Controls.Add(this.necSpanToRBW);
            this.tabPageBW.Controls.Add(this.label1);
            this.tabPageBW.Controls.Add(this.label3);
            this.tabPageBW.Controls.Add(this.acbRBW);
            this.tabPageBW.Controls.Add(this.tecRBW);
            this.tabPageBW.Controls.Add(this.eecSignalPath);
            this.tabPageBW.Location = new System.Drawing.Point(4, 23);
            this.tabPageBW.Name = @"tabPageBW";
            this.tabPageBW.Size = new System.Drawing.Size(608, 141);
            this.tabPageBW.TabIndex = 2;
            this.tabPageBW.Text = "BW";
            // 
            // necSpanToRBW
            // 
            this.necSpanToRBW.Location = new System.Drawing.Point(462, 15);
            this.necSpanToRBW.Name = "necSpanToRBW";
            this.necSpanToRBW.Size = new System.Drawing.Size(80, 22);
            this.necSpanToRBW.TabIndex = 43;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(359, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 14);
            this.label1.TabIndex = 42;
            this.label1.Text = "Span/RBW ratio:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(399, 63);
            this.label3.Name = @"label3";
            this.label3.Size = new System.Drawing.Size(121, 14);
            this.label3.TabIndex = 41;
            this.label3.Text = @"RF && IF Optimization:";
            // 
            // acbRBW
            // 
            this.acbRBW.Location = new System.Drawing.Point(208, 63);
            this.acbRBW.Name = @"acbRBW";
            this.acbRBW.Size = new System.Drawing.Size(56, 24);
            this.acbRBW.TabIndex = 39;
            this.acbRBW.Text = @"Auto";
            // 
            // tecRBW
            // 
            this.tecRBW.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecRBW.KnobIcon = false;
            this.tecRBW.LabelText = "RBW:  ";
            this.tecRBW.Location = new System.Drawing.Point(64, 66);
            this.tecRBW.Name = @"tecRBW";
            this.tecRBW.Size = new System.Drawing.Size(128, 22);
            this.tecRBW.TabIndex = 38;
            this.tecRBW.TabStop = false;
            this.tecRBW.TextBoxVisible = true;
            // 
            // eecSignalPath
            // 
            this.eecSignalPath.AbbreviatedNames = false;
            this.eecSignalPath.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eecSignalPath.Location = new System.Drawing.Point(402, 84);
            this.eecSignalPath.Name = @"eecSignalPath";
            this.eecSignalPath.Size = new System.Drawing.Size(140, 22);
            this.eecSignalPath.TabIndex = 40;
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.Controls.Add(this.dpsaTPCTraces);
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = @"tabPageTraces";
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 6;
            this.tabPageTraces.Text = @"Traces";
            // 
            // dpsaTPCTraces
            // 
            this.dpsaTPCTraces.BackColor = System.Drawing.SystemColors.Control;
            this.dpsaTPCTraces.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dpsaTPCTraces.Font = new System.Drawing.Font(@"Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dpsaTPCTraces.Location = new System.Drawing.Point(0, 0);
            this.dpsaTPCTraces.Name = @"dpsaTPCTraces";
            this.dpsaTPCTraces.Size = new System.Drawing.Size(608, 141);
            this.dpsaTPCTraces.TabIndex = 0;
            // 
            // tabPageScale
            // 
            this.tabPageScale.BackColor = System.Drawing.Color.Transparent;
            this.tabPageScale.Controls.Add(this.dPxScaleControl1);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = @"tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 8;
            this.tabPageScale.Text = @"Scale";
            // 
            // dPxScaleControl1
            // 
            this.dPxScaleControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dPxScaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dPxScaleControl1.Location = new System.Drawing.Point(0, 0);
            this.dPxScaleControl1.Name = @"dPxScaleControl1";
            this.dPxScaleControl1.Size = new System.Drawing.Size(608, 141);
            this.dPxScaleControl1.TabIndex = 0;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.Controls.Add(this.dpxPrefsControl);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = @"tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 7;
            this.tabPageDisplay.Text = "Prefs";
            // 
            // dpxPrefsControl
            // 
            this.dpxPrefsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dpxPrefsControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dpxPrefsControl.Location = new System.Drawing.Point(0, 0);
            this.dpxPrefsControl.Name = @"dpxPrefsControl";
            this.dpxPrefsControl.Size = new System.Drawing.Size(608, 141);
            this.dpxPrefsControl.TabIndex = 0;
            // 
            // tabPageDensity
            // 
            this.tabPageDensity.Controls.Add(this.dpxDensityControl);
            this.tabPageDensity.Location = new System.Drawing.Point(4, 23);
            this.tabPageDensity.Name = "tabPageDensity";
            this.tabPageDensity.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDensity.Size = new System.Drawing.Size(608, 141);
            this.tabPageDensity.TabIndex = 11;
            this.tabPageDensity.Text = "Density";
            // 
            // dpxDensityControl
            // 
            this.dpxDensityControl.AutoSize = true;
            this.dpxDensityControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dpxDensityControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dpxDensityControl.Location = new System.Drawing.Point(3, 3);
            this.dpxDensityControl.Name = "dpxDensityControl";
            this.dpxDensityControl.Size = new System.Drawing.Size(602, 135);
            this.dpxDensityControl.TabIndex = 0;
            // 
            // tabPageAudioDemod
            // 
            this.tabPageAudioDemod.Controls.Add(this.audioDemodSettings1);
            this.tabPageAudioDemod.Location = new System.Drawing.Point(4, 23);
            this.tabPageAudioDemod.Name = @"tabPageAudioDemod";
            this.tabPageAudioDemod.Size = new System.Drawing.Size(608, 141);
            this.tabPageAudioDemod.TabIndex = 10;
            this.tabPageAudioDemod.Text = @"Audio Demod";
            // 
            // audioDemodSettings1
            // 
            this.audioDemodSettings1.BackColor = System.Drawing.SystemColors.Control;
            this.audioDemodSettings1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.audioDemodSettings1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.audioDemodSettings1.Location = new System.Drawing.Point(0, 0);
            this.audioDemodSettings1.Name = "audioDemodSettings1";
            this.audioDemodSettings1.Size = new System.Drawing.Size(608, 141);
            this.audioDemodSettings1.TabIndex = 0;
            // 
            // DPSAControlPanel
            // 

            this.Name = @"DPSAControlPanel";
            this.PanelName = @"DPX Spectrum Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlDPSASettings.ResumeLayout(false);
            this.tabPageFreqSpan.ResumeLayout(false);
            this.tabPageBW.ResumeLayout(false);
            this.tabPageBW.PerformLayout();
            this.tabPageTraces.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.tabPageDensity.ResumeLayout(false);
            this.tabPageDensity.PerformLayout();
            this.tabPageAudioDemod.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Shows the density tab only while the instrument reports density support.
        /// </summary>
        private void SupportsDensity_ValueChanged(object sender, EventArgs e)
        {
            // A null parameter set is treated as no density support, so the tab is removed.
            if (this.dpsaParams != null && this.dpsaParams.SupportsDensity.Value)
            {
                // This guard makes repeated true notifications do nothing; without it each one
                // would clear and rebuild the whole tab control.
                if (!tabControlDPSASettings.Controls.Contains(this.tabPageDensity))
                {
                    // Clearing and re-adding every page from the saved list puts the density tab
                    // back in its designer position; adding it alone would append it after Audio
                    // Demod.
                    tabControlDPSASettings.TabPages.Clear();

                    // Example: with Density absent the tabs are Freq & Span, BW, Traces, Scale,
                    // Prefs, Audio Demod; after this loop Density sits again between Prefs and
                    // Audio Demod.
                    foreach (TabPage page in this.originalTabPabes)
                    {
                        tabControlDPSASettings.Controls.Add(page);
                    }
                }
            }
            else
            {
                // Removing an already-absent page is guarded, so repeated false notifications are
                // harmless.
                if(tabControlDPSASettings.Controls.Contains(this.tabPageDensity))
                    tabControlDPSASettings.Controls.Remove(this.tabPageDensity);
            }
        }


        /// <summary>
        /// Registered in the constructor for the AutoChanged notification of ResolutionBandwidth.
        /// </summary>
        private void ResolutionBandwidth_AutoChanged(object sender, EventArgs e)
        {
            // The protected constructor leaves dpsaParams null; without this check the handler
            // would throw.
            if (this.dpsaParams == null)
                return;

            // Example: Auto true leaves the Span/RBW ratio box editable; when Auto turns false the
            // box is disabled but stays bound to SpanToRBWRatio.
            this.necSpanToRBW.Enabled = this.dpsaParams.ResolutionBandwidth.Auto;
        }
        #endregion

        #region egging
        /// <summary>
        /// Pairs with SelectSpanControl: the span entry it targets lives on this tab.
        /// </summary>
        internal void OpenFreqAndSpanTab()
        {
            tabControlDPSASettings.SelectedTab = tabPageFreqSpan;
        }

        internal void SelectSpanControl()
        {
            // The span entry belongs to the frequency control, so focus handling is delegated to
            // it.
            dpxFrequencyControl.SelectSpanControl();
        }

        internal void OpenBWTab()
        {
            // Makes the BW tab visible so that the RBW entry focused by SelectBWControl can be
            // seen.
            tabControlDPSASettings.SelectedTab = tabPageBW;
        }

        internal void SelectBWControl()
        {
            // Focuses the RBW entry box; its Auto check box is a separate control on the same tab.
            tecRBW.Focus();
        }

        public void ShowTraceTab()
        {
            // Public, unlike the internal navigation methods beside it; brings the trace parameter
            // editor into view.
            tabControlDPSASettings.SelectedTab = tabPageTraces;
        }
        #endregion
    }
}
