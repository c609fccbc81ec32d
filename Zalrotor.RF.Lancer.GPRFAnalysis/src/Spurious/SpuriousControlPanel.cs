/*
 * Builds the spurious settings panel. A tab control fills the base panel's control area and holds
 * two pages: a Ranges page, whose ranges control gets both the system and the spurious parameters,
 * and a Traces page, whose trace control gets the spurious parameters alone.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Settings of the spurious display: its frequency ranges (RangesControlBase) and its trace.
    /// </summary>
    public class SpuriousControlPanel : ControlPanel
    {
        private ISpuriousParameters m_parameters;

        public SpuriousControlPanel(ILancerAnalysisParameters systemParameters, ISpuriousParameters parameters)
        {
            m_parameters = parameters;
            this.labelControlPanelName.Text = "Spurious Settings";
            this.Name = "SpuriousControlPanel";
            this.Size = new Size(800, 216);
            RangesControlBase ranges = new RangesControlBase();
            ranges.SetParameters(systemParameters, parameters);
            TabPage tabPageRanges = new TabPage("Ranges");
            tabPageRanges.Controls.Add(ranges);
            SpuriousTraceParametersControl traces = new SpuriousTraceParametersControl();
            traces.Parameters = parameters;
            TabPage tabPageTraces = new TabPage("Traces");
            tabPageTraces.Controls.Add(traces);
            TabControl tabControl = new TabControl();
            tabControl.Dock = DockStyle.Fill;
            tabControl.TabPages.Add(tabPageRanges);
            tabControl.TabPages.Add(tabPageTraces);
            this.panelControlArea.Controls.Add(tabControl);
        }

        /// <summary>
        /// Hands the base panel the spurious parameters as the object to default, so defaulting
        /// from this panel acts on them and not on the system parameters.
        /// </summary>
        protected override IDefaultable Defaultable
        {
            get { return m_parameters; }
        }
    }
}
