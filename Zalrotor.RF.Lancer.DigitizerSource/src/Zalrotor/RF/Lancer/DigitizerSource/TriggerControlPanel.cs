/*
 * Builds a two-tab panel: a grid showing the trigger settings and the reported trigger position,
 * followed by the save on trigger page. OpenSaveOnTrigger switches the tab control to that second
 * page.
 */
namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System.Windows.Forms;
    using Zalrotor.RF.Lancer.Sources;
    using Zalrotor.RF.Lancer.Sources.SaveOnTrigger;
    using Zalrotor.RF.RSA.HI;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Trigger tab of the digitizer source: its trigger settings and the trigger position the
    /// digitizer reports, and the save on trigger page.
    /// </summary>
    public class TriggerControlPanel : ControlPanel, IProvideSaveOnTrigger
    {
        /// <summary>
        /// Kept as fields so OpenSaveOnTrigger can select the save page after construction.
        /// </summary>
        private TabControl m_tabs = new TabControl();
        private TabPage m_saveOnTriggerPage = new TabPage("Save on Trigger");

        public TriggerControlPanel(TriggerSettings trigger, IReadOnlyNumericSetting position, ISaveOnTrigger saveOnTrigger)
        {
            labelControlPanelName.Text = "Trigger";
            m_tabs.Dock = DockStyle.Fill;
            panelControlArea.Controls.Add(m_tabs);

            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            // Add puts a label and then its control, so each setting fills one row of two columns.
            table.ColumnCount = 2;
            // These casts throw InvalidCastException if a setting does not implement the expected
            // parameter interface.
            Add(table, "Source", new EnumControl<TriggerSource> { Parameter = (IEnumParameter<TriggerSource>)trigger.Source });
            Add(table, "Type", new EnumControl<TriggerType> { Parameter = (IEnumParameter<TriggerType>)trigger.SelectionSetting });
            Add(table, "Level", new ParameterLabel { Parameter = trigger.PowerLevelSetting });
            Add(table, "Position", new ParameterLabel { Parameter = position });
            // The empty label keeps the check box in the second column, in line with the other
            // controls.
            Add(table, string.Empty, new ParameterCheckBox { Text = "Free run", Parameter = (IBooleanParameter)trigger.FreeRunModeSetting });
            TabPage triggerPage = new TabPage("Trigger");
            triggerPage.Controls.Add(table);
            m_tabs.TabPages.Add(triggerPage);

            // This control does not go through Add, so it stays enabled while the trigger grid is
            // read-only.
            SaveOnTriggerControl save = new SaveOnTriggerControl();
            save.Parameters = saveOnTrigger;
            m_saveOnTriggerPage.Controls.Add(save);
            m_tabs.TabPages.Add(m_saveOnTriggerPage);
        }

        public void OpenSaveOnTrigger()
        {
            m_tabs.SelectedTab = m_saveOnTriggerPage;
        }

        private static void Add(TableLayoutPanel table, string label, Control control)
        {
            control.Dock = DockStyle.Fill;
            // Every grid control is disabled, so the panel shows the values without letting them
            // be changed.
            control.Enabled = false;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
        }
    }
}
