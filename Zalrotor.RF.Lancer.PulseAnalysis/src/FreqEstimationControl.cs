/*
 * Shows the pulse frequency-estimation settings as four label/control pairs in a two-column table.
 * Setting Parameters binds each control directly to its IPulseParameters setting, with no change
 * handlers.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Frequency estimation tab of the pulse settings: the signal type, the carrier frequency
    /// offset (auto or manual) and the chirp slope.
    /// </summary>
    public class FreqEstimationControl : UserControl
    {
        EnumControl<PulseSignalType> m_signalType = new EnumControl<PulseSignalType>();
        EnumControl<PulseFrequencyOffsetType> m_offsetType = new EnumControl<PulseFrequencyOffsetType>();
        NumericEntryControl m_offset = new NumericEntryControl();
        NumericEntryControl m_chirpSlope = new NumericEntryControl();

        public FreqEstimationControl()
        {
            // With two columns, adding each label and then its control fills one row per setting.
            TableLayoutPanel t = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            t.Controls.Add(new Label { Text = "Signal type:", AutoSize = true });
            t.Controls.Add(m_signalType);
            t.Controls.Add(new Label { Text = "Freq offset:", AutoSize = true });
            t.Controls.Add(m_offsetType);
            t.Controls.Add(new Label { Text = "Manual offset:", AutoSize = true });
            t.Controls.Add(m_offset);
            t.Controls.Add(new Label { Text = "Chirp slope:", AutoSize = true });
            t.Controls.Add(m_chirpSlope);
            Controls.Add(t);
        }

        /// <summary>
        /// This property can only be set; the controls keep their own bindings, so the object is
        /// not stored here.
        /// </summary>
        public IPulseParameters Parameters
        {
            set
            {
                m_signalType.Parameter = value.SignalType;
                m_offsetType.Parameter = value.FrequencyOffsetType;
                // The manual offset stays bound whichever offset type is chosen; this control
                // neither hides nor disables it in Auto mode.
                m_offset.Parameter = value.ManualFrequencyOffset;
                m_chirpSlope.Parameter = value.ChirpSlope;
            }
        }
    }
}
