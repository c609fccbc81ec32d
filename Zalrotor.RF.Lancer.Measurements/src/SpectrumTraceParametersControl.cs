/*
 * Adds a trace selector to the shared trace settings. Whenever the selection changes or a new
 * trace set is assigned, the chosen trace's parameters are loaded into the base control. List
 * entries 0 to 2 map to Trace1 to Trace3 and pass along their multi-trace processing and
 * detection. Entries 3 and 4 map to Trace4 and Trace5 and pass neither.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Trace settings of the spectrum measurement, for the trace chosen in the list
    /// (traces 1-3 with their function and detection, the math trace and the spectrogram trace).
    /// </summary>
    public class SpectrumTraceParametersControl : SpectrumSharedTraceParametersControl
    {
        private ComboBox comboBoxSelectedTrace = new ComboBox();
        private ISpectrumAnalyzerTraces traces;

        public SpectrumTraceParametersControl()
        {
            comboBoxSelectedTrace.DropDownStyle = ComboBoxStyle.DropDownList;
            // The order of these entries must match the index mapping in the selection handler.
            comboBoxSelectedTrace.Items.AddRange(new object[] { "Trace 1", "Trace 2", "Trace 3", "Math", "Spectrogram" });
            comboBoxSelectedTrace.Location = new Point(88, 0);
            comboBoxSelectedTrace.Size = new Size(120, 22);
            comboBoxSelectedTrace.SelectedIndexChanged += new EventHandler(comboBoxSelectedTrace_SelectedIndexChanged);
            Controls.Add(comboBoxSelectedTrace);
        }

        public ISpectrumAnalyzerTraces Traces
        {
            set
            {
                traces = value;
                // WinForms raises SelectedIndexChanged only when the index actually changes. The
                // explicit call below therefore reloads the parameters even when index 0 was
                // already selected.
                comboBoxSelectedTrace.SelectedIndex = 0;
                comboBoxSelectedTrace_SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        public ISpectrumAnalyzerParameters Parameters { get; set; }

        private void comboBoxSelectedTrace_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selections made before Traces is set are ignored.
            if (traces == null)
            {
                return;
            }
            // Indexes 0 to 2 pick from this array; for example, index 1 loads Trace2 with its own
            // processing and detection.
            ISpectrumAnalyzerTraceParameters[] spectrumTraces = { traces.Trace1, traces.Trace2, traces.Trace3 };
            int index = comboBoxSelectedTrace.SelectedIndex;
            if (index >= 0 && index < spectrumTraces.Length)
            {
                SetTraceParameters(spectrumTraces[index], spectrumTraces[index].MultiTraceProcessing, spectrumTraces[index].Detection);
            }
            else if (index == 3)
            {
                SetTraceParameters(traces.Trace4);
            }
            else if (index == 4)
            {
                SetTraceParameters(traces.Trace5);
            }
        }
    }
}
