/*
 * Builds the settings panel for a channel power, ACPR or MCPR view. It holds a single Prefs tab
 * containing an ACPRPrefs bound to the measurement parameters, and that tab fills the base panel's
 * control area. The same parameters object is what the base ControlPanel receives through
 * Defaultable.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Settings of the channel power and ACPR and of the MCPR display: their preferences (ACPRPrefs).
    /// </summary>
    public class ACPRControlPanel : ControlPanel
    {
        private IACPRParameters m_parameters;

        public ACPRControlPanel(string displayName, IACPRParameters parameters)
        {
            m_parameters = parameters;
            // The title is the view's display name plus a suffix, so a display name X gives "X
            // Settings".
            this.labelControlPanelName.Text = displayName + " Settings";
            this.Name = "ACPRControlPanel";
            this.Size = new Size(800, 216);
            ACPRPrefs prefs = new ACPRPrefs();
            prefs.Parameters = parameters;
            prefs.Dock = DockStyle.Fill;
            TabPage tabPagePrefs = new TabPage("Prefs");
            tabPagePrefs.Controls.Add(prefs);
            TabControl tabControl = new TabControl();
            tabControl.Dock = DockStyle.Fill;
            tabControl.TabPages.Add(tabPagePrefs);
            this.panelControlArea.Controls.Add(tabControl);
        }

        protected override IDefaultable Defaultable
        {
            get { return m_parameters; }
        }
    }
}
