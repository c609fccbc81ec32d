using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Trace settings of the IQ vs Time measurement, for the I or the Q trace.
    /// </summary>
    public class IQTraceParametersControl : TraceParametersControl
    {
        private ComboBox comboBoxSelectedTrace = new ComboBox();
        private IIQVsTimeParameters parameters;

        public IQTraceParametersControl()
        {
            comboBoxSelectedTrace.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxSelectedTrace.Items.AddRange(new object[] { "I", "Q" });
            comboBoxSelectedTrace.Location = new Point(88, 0);
            comboBoxSelectedTrace.Size = new Size(96, 22);
            comboBoxSelectedTrace.SelectedIndexChanged += new EventHandler(comboBoxSelectedTrace_SelectedIndexChanged);
            Controls.Add(comboBoxSelectedTrace);
        }

        public IIQVsTimeParameters IQParameters
        {
            set
            {
                parameters = value;
                comboBoxSelectedTrace.SelectedIndex = 0;
            }
        }

        private void comboBoxSelectedTrace_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The user can change the list before parameters are assigned; that change is ignored.
            if (parameters != null)
            {
                // Index 1 picks Q; any other index, including -1, picks I.
                ISignalVsTimeTraceParameters trace = comboBoxSelectedTrace.SelectedIndex == 1 ? parameters.QTrace : parameters.ITrace;
                SetTraceParameters(trace, trace.MultiTraceProcessing, trace.Detection);
            }
        }
    }
}
