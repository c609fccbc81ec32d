/*
 * Builds a four-tab WinForms settings panel whose entry controls bind directly to the
 * IPmParameters members passed to the constructor. The constructor lays out the controls, then
 * binds them, then registers change notifications on the two detection flags. Those notifications
 * enable each offset entry only while its detection is off. Assigning Markers adds a notification
 * that enables the load button whenever there is an active marker. The click handler then folds
 * that marker's Y value into the phase offset. MeasurementId must be set before a click so the
 * right measurement marker is found. The single notify helper holds every registration and is
 * released in Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Settings panel for the phase-versus-time view, laid out like the FM panel: parameters
    /// (measurement BW, burst threshold, frequency and phase offsets with their Auto boxes), trace,
    /// scale (with the phase wrap and reference) and display tabs. The phase offset can be loaded
    /// from the active marker.
    /// </summary>
    public class PMControlPanel : ControlPanel, IControlPanelWithTracesTab
    {
        private IPmParameters m_params;
        private IMarkers m_markers;
        private string m_measurementId;
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        private TabControl tabControl = new TabControl();
        private TabPage tabParameters = new TabPage("Parameters");
        private TabPage tabPageTraces = new TabPage("Trace");
        private TabPage tabPageScale = new TabPage("Scale");
        private TabPage tabPageDisplay = new TabPage("Prefs");
        private NumericEntryControl necMeasurementBW = new NumericEntryControl();
        private NumericEntryControl necBurstDetectThreshold = new NumericEntryControl();
        private NumericEntryControl necFrequencyOffset = new NumericEntryControl();
        private NumericEntryControl necPhaseOffset = new NumericEntryControl();
        private ParameterCheckBox pcbFrequencyAuto = new ParameterCheckBox();
        private ParameterCheckBox pcbPhaseAuto = new ParameterCheckBox();
        private Button loadFromMarker = new Button();
        private TraceParametersControl traceParametersControl1 = new TraceParametersControl();
        private PmScaleControl scaleControl1 = new PmScaleControl();
        private DecimatableDisplayUserControl displayUserControl1 = new DecimatableDisplayUserControl();

        public PMControlPanel(IPmParameters pmParameters, ILancerAnalysisParameters systemParameters)
            : base()
        {
            InitializeComponent();
            m_params = pmParameters;

            necMeasurementBW.Parameter = pmParameters.MeasurementBandwidth;
            necBurstDetectThreshold.Parameter = pmParameters.BurstDetectThreshold;
            necFrequencyOffset.Parameter = pmParameters.FrequencyOffset;
            necPhaseOffset.Parameter = pmParameters.PhaseOffset;
            pcbFrequencyAuto.Parameter = pmParameters.CarrierFrequencyDetection;
            pcbPhaseAuto.Parameter = pmParameters.PhaseDetection;

            // The trace control receives the trace parameters together with their multi-trace
            // processing and detection members; the enable-count checkbox is hidden for this
            // panel.
            traceParametersControl1.SetTraceParameters(pmParameters.TraceParams,
                pmParameters.TraceParams.MultiTraceProcessing, pmParameters.TraceParams.Detection);
            traceParametersControl1.EnableCountCheckboxVisible = false;
            scaleControl1.SetHorizParameters(pmParameters.HorizontalStart, pmParameters.HorizontalScale, pmParameters.ResetTimeScale);
            scaleControl1.SetVerticalParamters(pmParameters.VerticalOffset, pmParameters.VerticalScale, pmParameters.VerticalAutoScale);
            scaleControl1.PmParameters = pmParameters;
            displayUserControl1.GraphParameters = pmParameters.Graph;
            displayUserControl1.MaxTraceParameter = pmParameters.MaximumTracePoints;
            displayUserControl1.DecimationFactorParameter = pmParameters.DecimationFactor;

            // The offset entries can be typed into only while their detection is off.
            m_notifyHelper.Add(pmParameters.CarrierFrequencyDetection, OnDetectionChanged, true);
            // Initialize runs after both detections are registered, and one handler serves both
            // because OnDetectionChanged refreshes both offset entries.
            m_notifyHelper.Add(pmParameters.PhaseDetection, OnDetectionChanged, true);
            m_notifyHelper.Initialize();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            labelControlPanelName.Text = "Phase vs Time Settings";
            Name = "PMControlPanel";
            PanelName = "Phase vs Time Settings";

            tabControl.Dock = DockStyle.Fill;
            tabControl.Font = new Font("Tahoma", 9F);
            tabControl.TabPages.AddRange(new TabPage[] { tabParameters, tabPageTraces, tabPageScale, tabPageDisplay });
            panelControlArea.Controls.Add(tabControl);

            AddRow("Measurement BW:", necMeasurementBW, null, 6);
            AddRow("Burst detect threshold:", necBurstDetectThreshold, null, 36);
            AddRow("Frequency offset:", necFrequencyOffset, pcbFrequencyAuto, 66);
            AddRow("Phase offset:", necPhaseOffset, pcbPhaseAuto, 96);
            loadFromMarker.Text = "Load from marker";
            loadFromMarker.Enabled = false;
            loadFromMarker.FlatStyle = FlatStyle.System;
            loadFromMarker.SetBounds(400, 93, 120, 25);
            loadFromMarker.Click += loadFromMarker_Click;
            tabParameters.Controls.Add(loadFromMarker);

            foreach (Control c in new Control[] { traceParametersControl1, scaleControl1, displayUserControl1 })
            {
                c.Dock = DockStyle.Fill;
            }
            tabPageTraces.Controls.Add(traceParametersControl1);
            tabPageScale.Controls.Add(scaleControl1);
            tabPageDisplay.Controls.Add(displayUserControl1);
            ResumeLayout(false);
        }

        /// <summary>
        /// Rows are placed 30 pixels apart (y 6, 36, 66, 96). The label spans x 6 to 156, the entry
        /// x 160 to 270, and the optional Auto box x 276 to 336; the marker button at x 400, y 93
        /// lines up with the phase row.
        /// </summary>
        private void AddRow(string label, NumericEntryControl entry, ParameterCheckBox auto, int y)
        {
            tabParameters.Controls.Add(new Label { Text = label, TextAlign = ContentAlignment.MiddleRight, Bounds = new Rectangle(6, y, 150, 22) });
            entry.SetBounds(160, y, 110, 22);
            tabParameters.Controls.Add(entry);
            if (auto != null)
            {
                auto.Text = "Auto";
                auto.SetBounds(276, y, 60, 22);
                tabParameters.Controls.Add(auto);
            }
        }

        /// <summary>
        /// Each entry is the inverse of its flag: with PhaseDetection true the phase offset entry
        /// is disabled, and once it is false the entry accepts typing again.
        /// </summary>
        private void OnDetectionChanged(object sender, EventArgs e)
        {
            necFrequencyOffset.Enabled = !m_params.CarrierFrequencyDetection.Value;
            necPhaseOffset.Enabled = !m_params.PhaseDetection.Value;
        }

        /// <summary>
        /// The base panel is handed the PM parameters as its defaultable object.
        /// </summary>
        protected override IDefaultable Defaultable
        {
            get { return m_params; }
        }

        public void ShowTraceTab()
        {
            tabControl.SelectedTab = tabPageTraces;
        }

        /// <summary>
        /// The click handler uses this identifier to get the active marker's measurement marker, so
        /// it must be assigned before the button is used.
        /// </summary>
        public string MeasurementId
        {
            set { m_measurementId = value; }
        }

        /// <summary>The button is enabled while there is an active marker.</summary>
        public IMarkers Markers
        {
            set
            {
                m_markers = value;
                // Each assignment stores the new markers object and registers its
                // ActiveMarkerChanged event before calling Initialize again.
                m_notifyHelper.Add(m_markers, "ActiveMarkerChanged", OnActiveMarkerChanged, true);
                m_notifyHelper.Initialize();
            }
        }

        private void OnActiveMarkerChanged(object sender, EventArgs e)
        {
            loadFromMarker.Enabled = m_markers.ActiveMarker != null;
        }

        /// <summary>
        /// Switches phase detection off and adds the marker's phase to the phase offset, so the
        /// marked point becomes the phase zero (as the FM panel does for the frequency offset).
        /// </summary>
        private void loadFromMarker_Click(object sender, EventArgs e)
        {
            // The detection switch, the new offset and the load flag are written inside one
            // transaction, so they are applied together.
            using (RSASystem.System.ISDB.BeginTransaction())
            {
                IMarkerParameter marker = m_markers.ActiveMarker;
                IMeasurementMarkerParameter measurementMarker = marker == null ? null : marker.GetMeasurementMarker(m_measurementId);
                // A missing active marker, a missing measurement marker and a trace point index of
                // -1 are all treated the same way: the button is disabled and no parameter
                // changes.
                if (measurementMarker == null || measurementMarker.TracePointIndex == -1)
                {
                    loadFromMarker.Enabled = false;
                    return;
                }
                m_params.PhaseDetection.SetValue(false);
                // The marker's Y value is added to the current offset rather than replacing it;
                // for example, an offset of 10 with a marker at 25 gives 35.
                m_params.PhaseOffset.SetValue(m_params.PhaseOffset.Value + measurementMarker.YValue);
                m_params.LoadFromMarker.SetValue(true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the helper releases the detection registrations and the marker
                // registration together.
                m_notifyHelper.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
