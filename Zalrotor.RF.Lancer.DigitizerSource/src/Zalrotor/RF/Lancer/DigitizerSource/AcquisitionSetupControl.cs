/*
 * Builds a two-column settings panel where each row pairs a text label with a control bound to one
 * parameter. Editable parameters get entry, combo or enum controls. Computed ones, such as
 * sampling rate, interval and memory use, get read-only labels. The last four rows are check boxes
 * with an empty label. Rows appear in the order of the Add calls.
 */
namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System.Windows.Forms;
    using Zalrotor.RF.RSA.HI;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Acquisition setup of the digitizer source: input, termination, acquisition mode, bandwidth, length and samples,
    /// reference level, the digitizer controls, and the resulting rate and memory use.
    /// </summary>
    public class AcquisitionSetupControl : UserControl
    {
        private TableLayoutPanel m_table = new TableLayoutPanel();

        public AcquisitionSetupControl(IAcquisitionParametersInternal acq, IRFInputSourceSettingsInternal settings, INumericParameter refLevel)
        {
            m_table.Dock = DockStyle.Fill;
            // With two columns and no fixed row count, each pair of added controls fills one row.
            // Add therefore has to add the label first and its control second, or every later row
            // shifts.
            m_table.ColumnCount = 2;
            // AutoScroll lets the rows scroll when the panel is shorter than the table.
            m_table.AutoScroll = true;
            Controls.Add(m_table);

            Add("Input", new ParameterComboBox { ArrayParameter = settings.Inputs, SelectionParameter = settings.SelectedInput });
            Add("Termination", new EnumControl<InputTermination> { Parameter = settings.Termination });
            Add("Acquisition", new EnumControl<AcqControl> { Parameter = acq.AcquisitionControl });
            Add("Acq BW", new NumericEntryControl { Parameter = acq.AcquisitionSpan });
            Add("Acq Length", new NumericEntryControl { Parameter = acq.AcquisitionLength });
            Add("Acq Samples", new NumericEntryControl { Parameter = acq.AcquisitionSamples });
            Add("Ref Level", new NumericEntryControl { Parameter = refLevel });
            Add("Sampling Rate", new ParameterLabel { Parameter = acq.SamplingRate });
            Add("Sampling Interval", new ParameterLabel { Parameter = acq.SamplingInterval });
            Add("Memory Capacity", new ParameterLabel { Parameter = acq.MemoryCapacitySamples });
            Add("Memory Used", new ParameterLabel { Parameter = acq.MemoryUsedPercent });
            // The check box rows still pass an empty label so the first column stays occupied and
            // each box lands in the second column.
            Add(string.Empty, new ParameterCheckBox { Text = "Control sample rate", Parameter = acq.ControlSampleRate });
            Add(string.Empty, new ParameterCheckBox { Text = "Control acquisition", Parameter = acq.ControlAcquisitionParameters });
            Add(string.Empty, new ParameterCheckBox { Text = "Control vertical", Parameter = acq.ControlVerticalParameters });
            Add(string.Empty, new ParameterCheckBox { Text = "Reset digitizer", Parameter = acq.ResetDigitizerToDefaults });
        }

        private void Add(string label, Control control)
        {
            // The control stretches to fill its cell, while the label keeps its own size and sits
            // against the left edge.
            control.Dock = DockStyle.Fill;
            m_table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            m_table.Controls.Add(control);
        }
    }
}
