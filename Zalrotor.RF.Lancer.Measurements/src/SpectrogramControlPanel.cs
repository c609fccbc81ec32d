/*
 * Builds the spectrogram's settings panel as four tabs that fill the panel's control area:
 * frequency and span, bandwidth, traces, and a scale tab laid out by hand. The constructor binds
 * each control to the spectrogram parameters, except the colour scheme, which is bound to the
 * global display parameters. The tab methods let callers jump to a tab or focus a control inside
 * one.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Settings panel of the spectrogram: frequency and span, bandwidth, trace, and the color
    /// scale of the lines.
    /// </summary>
    public class SpectrogramControlPanel : ControlPanel, IControlPanelWithTracesTab
    {
        private ISpectrogramParameters parameters;
        private TabControl tabControl = new TabControl();
        private TabPage tabPageFreqSpan = new TabPage("Freq & Span");
        private TabPage tabPageBW = new TabPage("BW");
        private TabPage tabPageTraces = new TabPage("Traces");
        private TabPage tabPageScale = new TabPage("Scale");
        private FrequencySpanControl frequencySpanControl = new FrequencySpanControl();
        private SpectrumBWControl spectrumBWControl = new SpectrumBWControl();
        private SpectrogramTraceParametersControl traceParametersControl = new SpectrogramTraceParametersControl();
        private NumericEntryControl necColorMax = new NumericEntryControl();
        private NumericEntryControl necColorMin = new NumericEntryControl();
        private EnumControl<IntensityColor> eecColorScheme = new EnumControl<IntensityColor>();

        /// <summary>
        /// Builds an empty panel: no tabs are added and parameters stays null.
        /// </summary>
        public SpectrogramControlPanel()
        {
        }

        public SpectrogramControlPanel(ISpectrogramParameters parameters, ILancerAnalysisParameters systemParameters, IGlobalHIParameters hiParameters)
        {
            this.parameters = parameters;
            PanelName = "Spectrogram";
            frequencySpanControl.Dock = DockStyle.Fill;
            spectrumBWControl.Dock = DockStyle.Fill;
            traceParametersControl.Dock = DockStyle.Fill;
            tabPageFreqSpan.Controls.Add(frequencySpanControl);
            tabPageBW.Controls.Add(spectrumBWControl);
            tabPageTraces.Controls.Add(traceParametersControl);
            // Each scale row puts its label at x 8 and its entry at x 120. Rows start at y 12 and
            // step by 30, giving 12, 42 and 72, and each label sits 3 lower to line up with its
            // 22-high entry.
            int y = 12;
            foreach (Control[] row in new[] {
                new Control[] { new Label { Text = "Color max:", AutoSize = true }, necColorMax },
                new Control[] { new Label { Text = "Color min:", AutoSize = true }, necColorMin },
                new Control[] { new Label { Text = "Color scheme:", AutoSize = true }, eecColorScheme } })
            {
                row[0].Location = new Point(8, y + 3);
                row[1].Location = new Point(120, y);
                row[1].Size = new Size(120, 22);
                tabPageScale.Controls.AddRange(row);
                y += 30;
            }
            tabControl.TabPages.AddRange(new[] { tabPageFreqSpan, tabPageBW, tabPageTraces, tabPageScale });
            tabControl.Dock = DockStyle.Fill;
            panelControlArea.Controls.Add(tabControl);

            // Each sub-control gets the parameter objects it edits. The colour limits are the
            // ColorMappingMaxY and ColorMappingMinY members that the spectrogram renderer reads
            // for its colour range.
            frequencySpanControl.SetParameters(parameters.CenterFrequency, parameters.StartFrequency, parameters.StopFrequency,
                parameters.Span, parameters.StepSize, parameters.SetMaxSpan);
            spectrumBWControl.SetParameters(parameters.ResolutionBandwidth, parameters.ResolutionBandwidthMode, parameters.SpanToRBWRatio,
                parameters.ResolutionBandwidthWindowType, parameters.SignalPath, parameters.CISPRMode,
                parameters.VideoBandwidthEnable, parameters.VideoBandwidth);
            traceParametersControl.Parameters = parameters;
            necColorMax.Parameter = parameters.ColorMappingMaxY;
            necColorMin.Parameter = parameters.ColorMappingMinY;
            // The colour scheme is a global display parameter, so a change made here is seen by
            // anything else that reads IntensityColorGradient.
            eecColorScheme.Parameter = hiParameters.IntensityColorGradient;
        }

        /// <summary>
        /// Only the spectrogram parameters are handed to the base class as the defaultable object;
        /// the global colour scheme isn't among them.
        /// </summary>
        protected override IDefaultable Defaultable
        {
            get { return parameters; }
        }

        internal void OpenFreqAndSpanTab() { tabControl.SelectedTab = tabPageFreqSpan; }

        internal void SelectSpanControl() { frequencySpanControl.SelectSpanControl(); }

        internal void OpenBWTab() { tabControl.SelectedTab = tabPageBW; }

        internal void SelectBWControl() { spectrumBWControl.SelectBWControl(); }

        /// <summary>
        /// Implements IControlPanelWithTracesTab, which a view can call to open the Traces tab.
        /// </summary>
        public void ShowTraceTab()
        {
            tabControl.SelectedTab = tabPageTraces;
        }
    }
}
