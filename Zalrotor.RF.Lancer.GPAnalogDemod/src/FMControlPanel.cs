/*
 * A Windows Forms settings panel for an FM frequency-versus-time measurement, with Parameters,
 * Trace, Scale and Prefs tabs whose controls are bound to members of one
 * IAnalogDemodVsTimeParameters object in the main constructor. Two ISDB parameters are watched
 * through helper: CarrierFrequencyDetection, which is mirrored onto the Auto checkbox, and
 * LoadFromMarkerPI, whose changes can start a load from the marker. The Markers setter subscribes
 * to active-marker changes through m_notifyHelper. Each change moves the Y, X and Enabled
 * subscriptions in m_markerNotifyHelper to the new measurement marker, and these events enable or
 * disable the Load from marker button. A load adds the marker's Y value to the frequency offset
 * inside an ISDB transaction, so MeasurementId should be set before Markers is assigned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;


namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Settings panel for the frequency-versus-time view. Each control is bound to a member of
    /// IAnalogDemodVsTimeParameters, and the frequency offset can also be set from the active
    /// marker.
    /// </summary>
    public class FMControlPanel : ControlPanel, IControlPanelWithTracesTab
    {
        /// <summary>
        /// Set only by the main constructor; the Auto checkbox, Defaultable and load handlers read
        /// it and assume that constructor ran.
        /// </summary>
        private  IAnalogDemodVsTimeParameters analogDemodVsTimeParams;
        
        /// <summary>
        /// Parameterless constructor, needed by the Windows Forms designer. It binds no parameters,
        /// so the panel built this way shows no settings.
        /// </summary>
        protected FMControlPanel()
            : base()
        {
            this.InitializeComponent();
        }

        private TabPage tabPageTraces;

        private TabControl tabControlSignalVsTimeAnalysisSettings;
        private Zalrotor.RF.Lancer.PluginsShared.TraceParametersControl traceParametersControl1;
        private TabPage tabPageScale;
        private Zalrotor.RF.Lancer.PluginsShared.ScaleControl scaleControl1;
        private TabPage tabPageDisplay;
        private DecimatableDisplayUserControl displayUserControl1;

        /// <summary>
        /// InitializeComponent never creates a container, so this stays null unless assigned
        /// elsewhere; Dispose checks for null before disposing it.
        /// </summary>
        private System.ComponentModel.Container components = null;


        /// <summary>
        /// Support class for managing selected notifications of ISDB setting items.
        /// Add such notications in constructor.
        /// </summary>
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper(); 
      
        
        /// <summary>
        /// Main constructor for FM control panel
        /// </summary>
        /// <param name="analogDemodVsTimeParams">AnalogDemodVsTimeParameters object</param>
        /// <param name="systemParameters">ILancerAnalysisParameters object</param>
        /// <param name="panelName">Name shown on the control panel</param>
        public FMControlPanel(IAnalogDemodVsTimeParameters analogDemodVsTimeParams, ILancerAnalysisParameters systemParameters,            
            string panelName)
            : base()
        {

            // Must run first, because it creates every control that the following lines bind to
            // parameters.
            this.InitializeComponent();
            this.analogDemodVsTimeParams = analogDemodVsTimeParams;

            // Prefs tab: the display control receives the graph, maximum trace points and
            // decimation factor parameters.
            this.displayUserControl1.GraphParameters = analogDemodVsTimeParams.Graph;
            this.displayUserControl1.MaxTraceParameter = analogDemodVsTimeParams.MaximumTracePoints;
            displayUserControl1.DecimationFactorParameter = analogDemodVsTimeParams.DecimationFactor;

            // Scale tab: horizontal start and scale with their reset parameter, then vertical
            // offset and scale with auto-scale.
            this.scaleControl1.SetHorizParameters(analogDemodVsTimeParams.HorizontalStart,
                analogDemodVsTimeParams.HorizontalScale, analogDemodVsTimeParams.ResetTimeScale);
            this.scaleControl1.SetVerticalParamters(analogDemodVsTimeParams.VerticalOffset,
                analogDemodVsTimeParams.VerticalScale, analogDemodVsTimeParams.VerticalAutoScale);

            // Trace tab: the trace parameter set is passed along with its own multi-trace
            // processing and detection members.
            this.traceParametersControl1.SetTraceParameters(analogDemodVsTimeParams.TraceParams,
                analogDemodVsTimeParams.TraceParams.MultiTraceProcessing, analogDemodVsTimeParams.TraceParams.Detection);

            // The averages entry and checkbox are bound even though InitializeComponent leaves
            // them hidden.
            this.necNumberOfAverages.Parameter = analogDemodVsTimeParams.NumberOfAverages;
            this.necBurstDetectThreshold.Parameter = analogDemodVsTimeParams.BurstDetectThreshold;
            this.pcbAverage.Parameter = analogDemodVsTimeParams.EnableAverage;
            this.necMeasurementBW.Parameter = analogDemodVsTimeParams.MeasurementBandwidth;
            // The trace tab's count checkbox is hidden for this panel.
            this.traceParametersControl1.EnableCountCheckboxVisible = false;
           
            // Registers the handlers for detection mode and marker-load requests. Initialize is
            // called after all Add calls, as m_notifyHelper does in the Markers setter.
            this.helper.Add(analogDemodVsTimeParams.CarrierFrequencyDetection, this.CarrierFrequencyDetection_ValueChanged);
            // Writing LoadFromMarkerPI from outside the panel triggers the same load path as
            // pressing the button.
            this.helper.Add(analogDemodVsTimeParams.LoadFromMarkerPI, this.LoadFromMarkerForPI_ValueChanged);
            this.helper.Initialize();

            // Binding the offset entry comes after helper.Initialize, so the entry is attached
            // once the Auto checkbox handlers are registered.
            this.numericEntryFrequencyOffset.Parameter = analogDemodVsTimeParams.FrequencyOffset;
            // Replaces the default label text that InitializeComponent sets.
            this.labelControlPanelName.Text = panelName;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Drops the two parameter registrations made in the constructor.
                this.helper.Dispose();
                
                if (components != null)
                {
                    components.Dispose();
                }
                // Both notify helpers hold event subscriptions to ISDB and marker objects, so they
                // are disposed together with the panel.
                this.m_notifyHelper.Dispose();
                this.m_markerNotifyHelper.Dispose();
            }
            // The base panel is disposed after this panel's own helpers and container.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the bound parameter set as the defaultable object for this panel.
        /// </summary>
        protected override IDefaultable Defaultable
        {
            get
            {
                // Null for a panel built with the parameterless constructor.
                return analogDemodVsTimeParams;
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabPageTraces = new System.Windows.Forms.TabPage();
            this.tabControlSignalVsTimeAnalysisSettings = new System.Windows.Forms.TabControl();
            this.tabParameters = new System.Windows.Forms.TabPage();
            this.fmFOffsetAutoCheckBox = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.necMeasurementBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.loadFromMarker = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.numericEntryFrequencyOffset = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label2 = new System.Windows.Forms.Label();
            this.necBurstDetectThreshold = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necNumberOfAverages = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.pcbAverage = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.traceParametersControl1 = new Zalrotor.RF.Lancer.PluginsShared.TraceParametersControl();
            this.scaleControl1 = new Zalrotor.RF.Lancer.PluginsShared.ScaleControl();
            this.displayUserControl1 = new Zalrotor.RF.Lancer.GPAnalogDemod.DecimatableDisplayUserControl();
            this.panelControlArea.SuspendLayout();
            this.tabPageTraces.SuspendLayout();
            this.tabControlSignalVsTimeAnalysisSettings.SuspendLayout();
            this.tabParameters.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlSignalVsTimeAnalysisSettings);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Size = new System.Drawing.Size(88, 48);
            this.labelControlPanelName.Text = "Freq vs Time Settings";
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.BackColor = System.Drawing.Color.Transparent;
            this.tabPageTraces.Controls.Add(this.traceParametersControl1);
            this.tabPageTraces.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = "tabPageTraces";
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 1;
            this.tabPageTraces.Text = "Trace";
            this.tabPageTraces.UseVisualStyleBackColor = true;
            // 
            // tabControlSignalVsTimeAnalysisSettings
            // 
            this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabParameters);
            this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageTraces);
            this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageScale);
            this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageDisplay);
            this.tabControlSignalVsTimeAnalysisSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlSignalVsTimeAnalysisSettings.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControlSignalVsTimeAnalysisSettings.ItemSize = new System.Drawing.Size(48, 19);
            this.tabControlSignalVsTimeAnalysisSettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlSignalVsTimeAnalysisSettings.Name = "tabControlSignalVsTimeAnalysisSettings";
            this.tabControlSignalVsTimeAnalysisSettings.SelectedIndex = 0;
            this.tabControlSignalVsTimeAnalysisSettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlSignalVsTimeAnalysisSettings.TabIndex = 8;
            // 
            // tabParameters
            // 
            this.tabParameters.BackColor = System.Drawing.SystemColors.Control;
            this.tabParameters.Controls.Add(this.fmFOffsetAutoCheckBox);
            this.tabParameters.Controls.Add(this.label6);
            this.tabParameters.Controls.Add(this.necMeasurementBW);
            this.tabParameters.Controls.Add(this.loadFromMarker);
            this.tabParameters.Controls.Add(this.label1);
            this.tabParameters.Controls.Add(this.label4);
            this.tabParameters.Controls.Add(this.numericEntryFrequencyOffset);
            this.tabParameters.Controls.Add(this.label2);
            this.tabParameters.Controls.Add(this.necBurstDetectThreshold);
            this.tabParameters.Controls.Add(this.necNumberOfAverages);
            this.tabParameters.Controls.Add(this.pcbAverage);
            this.tabParameters.Location = new System.Drawing.Point(4, 23);
            this.tabParameters.Name = "tabParameters";
            this.tabParameters.Padding = new System.Windows.Forms.Padding(3);
            this.tabParameters.Size = new System.Drawing.Size(608, 141);
            this.tabParameters.TabIndex = 5;
            this.tabParameters.Text = "Parameters";
            // 
            // fmFOffsetAutoCheckBox
            // 
            this.fmFOffsetAutoCheckBox.Location = new System.Drawing.Point(536, 62);
            this.fmFOffsetAutoCheckBox.Name = "fmFOffsetAutoCheckBox";
            this.fmFOffsetAutoCheckBox.Size = new System.Drawing.Size(53, 18);
            this.fmFOffsetAutoCheckBox.TabIndex = 31;
            this.fmFOffsetAutoCheckBox.Text = "Auto";
            this.fmFOffsetAutoCheckBox.UseVisualStyleBackColor = true;
            this.fmFOffsetAutoCheckBox.CheckedChanged += new System.EventHandler(this.fmFOffsetAutoCheckBox_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(51, 96);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(108, 14);
            this.label6.TabIndex = 30;
            this.label6.Text = "Measurement BW:";
            // 
            // necMeasurementBW
            // 
            this.necMeasurementBW.Location = new System.Drawing.Point(165, 93);
            this.necMeasurementBW.Name = "necMeasurementBW";
            this.necMeasurementBW.Size = new System.Drawing.Size(100, 22);
            this.necMeasurementBW.TabIndex = 29;
            // 
            // loadFromMarker
            // 
            this.loadFromMarker.Enabled = false;
            this.loadFromMarker.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.loadFromMarker.Location = new System.Drawing.Point(434, 90);
            this.loadFromMarker.Name = "loadFromMarker";
            this.loadFromMarker.Size = new System.Drawing.Size(113, 25);
            this.loadFromMarker.TabIndex = 19;
            this.loadFromMarker.Text = "Load from marker";
            this.loadFromMarker.Click += new System.EventHandler(this.loadFromMarker_Click);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.label1.Location = new System.Drawing.Point(6, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 23);
            this.label1.TabIndex = 15;
            this.label1.Text = "Averages:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label1.Visible = false;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(321, 60);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(107, 22);
            this.label4.TabIndex = 13;
            this.label4.Text = "Frequency offset:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numericEntryFrequencyOffset
            // 
            this.numericEntryFrequencyOffset.Location = new System.Drawing.Point(434, 60);
            this.numericEntryFrequencyOffset.Name = "numericEntryFrequencyOffset";
            this.numericEntryFrequencyOffset.Size = new System.Drawing.Size(96, 22);
            this.numericEntryFrequencyOffset.TabIndex = 14;
            this.numericEntryFrequencyOffset.TabStop = false;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(22, 38);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(137, 18);
            this.label2.TabIndex = 13;
            this.label2.Text = "Burst detect threshold:";
            // 
            // necBurstDetectThreshold
            // 
            this.necBurstDetectThreshold.Location = new System.Drawing.Point(165, 34);
            this.necBurstDetectThreshold.Name = "necBurstDetectThreshold";
            this.necBurstDetectThreshold.Size = new System.Drawing.Size(63, 22);
            this.necBurstDetectThreshold.TabIndex = 14;
            this.necBurstDetectThreshold.TabStop = false;
            // 
            // necNumberOfAverages
            // 
            this.necNumberOfAverages.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.necNumberOfAverages.Enabled = false;
            this.necNumberOfAverages.Location = new System.Drawing.Point(238, 3);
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
            this.pcbAverage.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbAverage.Location = new System.Drawing.Point(126, 5);
            this.pcbAverage.Name = "pcbAverage";
            this.pcbAverage.Size = new System.Drawing.Size(152, 19);
            this.pcbAverage.TabIndex = 11;
            this.pcbAverage.Text = "Average results";
            this.pcbAverage.UseVisualStyleBackColor = false;
            this.pcbAverage.Visible = false;
            this.pcbAverage.CheckedChanged += new System.EventHandler(pcbAverage_CheckedChanged);
            // 
            // tabPageScale
            // 
            this.tabPageScale.BackColor = System.Drawing.Color.Transparent;
            this.tabPageScale.Controls.Add(this.scaleControl1);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 2;
            this.tabPageScale.Text = "Scale";
            this.tabPageScale.UseVisualStyleBackColor = true;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.BackColor = System.Drawing.Color.Transparent;
            this.tabPageDisplay.Controls.Add(this.displayUserControl1);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 3;
            this.tabPageDisplay.Text = "Prefs";
            this.tabPageDisplay.UseVisualStyleBackColor = true;
            // 
            // traceParametersControl1
            // 
            this.traceParametersControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.traceParametersControl1.BackColor = System.Drawing.SystemColors.Control;
            this.traceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.traceParametersControl1.Location = new System.Drawing.Point(0, 0);
            this.traceParametersControl1.Name = "traceParametersControl1";
            this.traceParametersControl1.Size = new System.Drawing.Size(616, 144);
            this.traceParametersControl1.TabIndex = 0;
            // 
            // scaleControl1
            // 
            this.scaleControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.scaleControl1.BackColor = System.Drawing.SystemColors.Control;
            this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scaleControl1.Location = new System.Drawing.Point(0, 0);
            this.scaleControl1.Name = "scaleControl1";
            this.scaleControl1.Size = new System.Drawing.Size(608, 144);
            this.scaleControl1.TabIndex = 0;
            // 
            // displayUserControl1
            // 
            this.displayUserControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.displayUserControl1.BackColor = System.Drawing.SystemColors.Control;
            this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(624, 144);
            this.displayUserControl1.TabIndex = 1;
            // 
            // FMControlPanel
            // 
            this.Name = "FMControlPanel";
            this.PanelName = "Freq vs Time Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabPageTraces.ResumeLayout(false);
            this.tabControlSignalVsTimeAnalysisSettings.ResumeLayout(false);
            this.tabParameters.ResumeLayout(false);
            this.tabParameters.PerformLayout();
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private TabPage tabParameters;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necNumberOfAverages;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbAverage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necBurstDetectThreshold;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Enabled or disabled by the Auto checkbox handler; bound to FrequencyOffset after
        /// helper.Initialize in the constructor.
        /// </summary>
        private Zalrotor.RF.RSA.HI.NumericEntryControl numericEntryFrequencyOffset;
        /// <summary>
        /// Created disabled; marker events enable it, and NoActiveMarker disables it.
        /// </summary>
        private Button loadFromMarker;
        private System.Windows.Forms.Label label6;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necMeasurementBW;
        /// <summary>
        /// Kept in step with CarrierFrequencyDetection by the pair of handlers
        /// fmFOffsetAutoCheckBox_CheckedChanged and CarrierFrequencyDetection_ValueChanged.
        /// </summary>
        private Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox fmFOffsetAutoCheckBox;

        /// <summary>
        /// Selects the Trace tab.
        /// </summary>
        public void ShowTraceTab()
        {
            // Changing SelectedTab brings the Trace page to the front of the tab control.
            this.tabControlSignalVsTimeAnalysisSettings.SelectedTab = this.tabPageTraces;
        }

        #region IMarkerHandler Members

        /// <summary>
        /// Attach to markers
        /// </summary>
        public IMarkers Markers
        {
            set
            {
                // Assigning Markers subscribes to ActiveMarkerChanged, and MeasurementId should
                // already be set because it selects which measurement marker is read. The button
                // stays disabled until ActiveMarkerChanged fires with an active marker.
                m_markers = value;
                m_notifyHelper.Add(m_markers, "ActiveMarkerChanged", OnActiveMarkerChanged, true);
                m_notifyHelper.Initialize();
                // Reads the current active marker once, so a Y value is stored before any
                // ActiveMarkerChanged event arrives.
                IMarkerParameter marker = m_markers.ActiveMarker;
                if (null != marker)
                {
                    // A null measurement marker leaves m_YofActiveMarker at its previous value.
                    activeMeasurementMarker = marker.GetMeasurementMarker(m_measurementId);
                    if (activeMeasurementMarker != null)
                    {
                        this.m_YofActiveMarker = activeMeasurementMarker.YValue;
                    }
                }
            }
        }

        /// <summary>
        /// Measurement ID
        /// </summary>
        public string MeasurementId
        {
            set { m_measurementId = value; }
        }
        
        private void OnActiveMarkerChanged(object sender, EventArgs e)
        {
            // Reads the marker collection again instead of using the sender.
            IMarkerParameter marker = m_markers.ActiveMarker;
            if (null != marker)
            {
                if (!this.loadFromMarker.Enabled)
                {
                    // The button is enabled here without checking TracePointIndex; later value or
                    // enabled events may disable it again.
                    this.loadFromMarker.Enabled = true;
                }
                //Remove old notifications for markers
                m_markerNotifyHelper.RemoveAll();

                this.activeMeasurementMarker = marker.GetMeasurementMarker(m_measurementId);
                // The final true argument is also passed for the ActiveMarkerChanged subscription
                // in the Markers setter.
                this.m_markerNotifyHelper.Add(activeMeasurementMarker, "YValueChanged", OnActiveMarkerValueChanged, true);
                this.m_markerNotifyHelper.Add(activeMeasurementMarker, "XValueChanged", OnActiveMarkerValueChanged, true);
                this.m_markerNotifyHelper.Add(activeMeasurementMarker, "EnabledChanged", OnActiveMarkerEnabledChanged, true);
                this.m_markerNotifyHelper.Initialize();
            }
            else
            {
                NoActiveMarker();
            }
        }

        private void OnActiveMarkerValueChanged(object sender, EventArgs e)
        {
            // X and Y changes share this handler, and a sender that is not a measurement marker is
            // ignored.
            IMeasurementMarkerParameter marker = sender as IMeasurementMarkerParameter;
            if (null != marker)
            {
                UpdateMarkerValues(marker);
            }
        }

        private void UpdateMarkerValues(IMeasurementMarkerParameter marker)
        {
            // Inactive markers leave both the stored Y value and the button state as they were.
            if (marker.Active)
            {
                // -1 means the marker has no trace point, so there is no Y value to load.
                if (marker.TracePointIndex == -1)
                {
                    NoActiveMarker();
                }
                else
                {
                    // loadFromMarker_Click_func reads YValue again itself, so this stored value is
                    // replaced before any load uses it.
                    m_YofActiveMarker = marker.YValue;
                    loadFromMarker.Enabled = true;
                }
            }
        }

        private void OnActiveMarkerEnabledChanged(object sender, EventArgs e)
        {
            // Takes the Enabled state from the active marker in the collection, while the
            // trace-point test uses the sender.
            IMarkerParameter marker = m_markers.ActiveMarker;
            IMeasurementMarkerParameter measurementMarker = sender as IMeasurementMarkerParameter;
            
            // measurementMarker is the sender cast with "as". A sender of another type yields
            // null, and TracePointIndex then throws. A TracePointIndex of -1 means the marker is
            // not on a trace point, and the button is disabled.
            if (null != marker && measurementMarker.TracePointIndex != -1)
            {
                loadFromMarker.Enabled = marker.Enabled;                
            }
            else
            {
                NoActiveMarker();
            }
        }

        /// <summary>
        /// Used wherever no marker value can be loaded: no active marker, no trace point, or no
        /// usable marker.
        /// </summary>
        private void NoActiveMarker()
        {
            this.loadFromMarker.Enabled = false;
        }

       

        // Can be loaded from Marker/Button Click only
        private void LoadFromMarkerForPI_ValueChanged(object sender, EventArgs e)
        {
            // The outer transaction also encloses the nested one begun in
            // loadFromMarker_Click_func and the status write below. A Requested value that arrives
            // while the button is disabled is skipped and left unchanged.
            using (RSASystem.System.ISDB.BeginTransaction())
            {
                // Runs when the button is enabled or when the request came from a source other
                // than Plugin1. A Plugin1 request while no usable marker exists is ignored.
                if (loadFromMarker.Enabled || analogDemodVsTimeParams.LoadFromMarkerPI.Value != LoadFromMarkerPIStatusType.Requested)
                {
                    // Only requests that are not Idle, Plugin2 or Plugin3 perform the load.
                    // Afterwards the parameter is reset to Idle, so the same request is not
                    // handled twice.
                    if (analogDemodVsTimeParams.LoadFromMarkerPI.Value != LoadFromMarkerPIStatusType.Waite &&
                        analogDemodVsTimeParams.LoadFromMarkerPI.Value != LoadFromMarkerPIStatusType.NotAvailable
                        && analogDemodVsTimeParams.LoadFromMarkerPI.Value != LoadFromMarkerPIStatusType.Done)
                    {
                        // The load runs only when the value is none of Waite, NotAvailable and
                        // Done. The Done written next therefore fails this test when the handler
                        // is raised again.
                        loadFromMarker_Click_func();
                        // This SetValue raises this handler again; the Idle value then fails the
                        // inner test, so no second load occurs.
                        analogDemodVsTimeParams.LoadFromMarkerPI.SetValue(LoadFromMarkerPIStatusType.Done);
                    }
                }
            }
        }
        #endregion IMarkerHandler Members

        #region Private Instance Variables
        /// <summary>
        /// Chooses which measurement marker GetMeasurementMarker returns; it is set only through
        /// MeasurementId.
        /// </summary>
        private string m_measurementId;

        
        private IMarkers m_markers;
        /// <summary>
        /// Reassigned by the Markers setter, OnActiveMarkerChanged and loadFromMarker_Click_func,
        /// so it follows whichever ran last.
        /// </summary>
        private IMeasurementMarkerParameter activeMeasurementMarker;
        /// <summary>
        /// The marker Y value that a load adds to FrequencyOffset.
        /// </summary>
        private double m_YofActiveMarker;
        /// <summary>
        /// Holds subscriptions for the current measurement marker only and is emptied by RemoveAll
        /// on each active-marker change, unlike m_notifyHelper.
        /// </summary>
        private IsdbNotifyHelper m_markerNotifyHelper = new IsdbNotifyHelper();
        #endregion

        /// <summary>
        /// The averages count can only be edited while averaging is checked.
        /// </summary>
        private void pcbAverage_CheckedChanged(object sender, EventArgs e)
        {
                if (this.pcbAverage.Checked == true)
                {
                    // The entry is hidden by InitializeComponent, so enabling it changes no
                    // visible control while it stays hidden.
                    this.necNumberOfAverages.Enabled = true;
                }
                else
                {
                    this.necNumberOfAverages.Enabled = false;
                }
            
        }

        private void fmFOffsetAutoCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            {
               
                    // Unchecking Auto lets the user type an offset. Checking Auto disables the
                    // entry and passes the offset to carrier detection. Both branches write
                    // CarrierFrequencyDetection, which raises
                    // CarrierFrequencyDetection_ValueChanged.
                    if (this.fmFOffsetAutoCheckBox.Checked != true)
                    {
                        this.label4.Enabled = true;
                        this.numericEntryFrequencyOffset.Enabled = true;
                        this.analogDemodVsTimeParams.CarrierFrequencyDetection.SetValue(false);
                        
                    }
                    else if (this.fmFOffsetAutoCheckBox.Checked == true)
                    {
                        
                        // Only the entry is disabled here; label4 keeps its enabled state.
                        this.numericEntryFrequencyOffset.Enabled = false;
                        this.analogDemodVsTimeParams.CarrierFrequencyDetection.SetValue(true);
                       

                        
                    }
                


            }
        }

        private void CarrierFrequencyDetection_ValueChanged(object sender, EventArgs e)
        {
            // Mirrors the parameter onto the checkbox. Setting Checked to the value it already has
            // raises no CheckedChanged, so the loop between the two handlers ends.
            if (this.analogDemodVsTimeParams.CarrierFrequencyDetection.Value != true)
            {
                this.fmFOffsetAutoCheckBox.Checked = false;
            }
            else
            {
                this.fmFOffsetAutoCheckBox.Checked = true;
            }
        }

        /// <summary>
        /// A field initializer creates it before the constructor body runs, so the constructor can
        /// call Add on it.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();


        /// <summary>
        /// Reads the active marker fresh rather than trusting activeMeasurementMarker. With no
        /// active marker, nothing changes, including the button state.
        /// </summary>
        private void loadFromMarker_Click_func()
        {
            // Groups the detection, offset and load-flag changes into one ISDB transaction, which
            // is disposed in the finally block even if a step throws.
            ITransaction LoadFromMarkerTransaction = RSASystem.System.ISDB.BeginTransaction();
            try
                
         {
                IMarkerParameter markers = m_markers.ActiveMarker;
                if (null != markers)
                {
                    activeMeasurementMarker = markers.GetMeasurementMarker(m_measurementId);
                    // A missing measurement marker, or one off a trace point, disables the button
                    // instead of loading.
                    if (activeMeasurementMarker != null && activeMeasurementMarker.TracePointIndex != -1)
                   {
                       this.m_YofActiveMarker = activeMeasurementMarker.YValue;
                       // Automatic carrier detection is switched off first, so the offset loaded
                       // from the marker stays as set instead of being driven by detection.
                       if (this.analogDemodVsTimeParams.CarrierFrequencyDetection.Value == true)
                       {
                           // Writing false raises CarrierFrequencyDetection_ValueChanged, which
                           // unchecks Auto and in turn re-enables the offset entry.
                           this.analogDemodVsTimeParams.CarrierFrequencyDetection.SetValue(false);
                       }
                       double currentOffset = this.analogDemodVsTimeParams.FrequencyOffset.Value;
                       // The marker's Y value is added to the current offset rather than replacing
                       // it. Example: offset 1000 and marker Y 250 give a new offset of 1250;
                       // pressing the button again adds 250 more.
                       this.analogDemodVsTimeParams.FrequencyOffset.SetValue(currentOffset + this.m_YofActiveMarker);
                       // LoadFromMarker, which is separate from LoadFromMarkerPI, is set in the
                       // same transaction right after the offset write.
                       this.analogDemodVsTimeParams.LoadFromMarker.SetValue(true);
                   }
                   else
                    {
                        NoActiveMarker();
                    }
                }
          }
            finally
            {
                // Disposing ends the transaction whether the try block finished or threw.
                if (LoadFromMarkerTransaction != null)
                {
                    LoadFromMarkerTransaction.Dispose();
                }
                
            }
        }

        private void loadFromMarker_Click(object sender, EventArgs e)
        {
            // The button path never writes LoadFromMarkerPI; only the parameter-driven path sets
            // it to Done.
            this.loadFromMarker_Click_func();         

               
        }
    }
}
