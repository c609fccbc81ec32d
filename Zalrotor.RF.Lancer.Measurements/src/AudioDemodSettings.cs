/*
 * Lays out a panel with one check box and five label-and-control rows, then binds each control to
 * one member of an audio demodulation parameter set. The write-only Parameters property does all
 * the binding, so the controls stay unbound until it is set, and each set rebinds all six.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Audio demodulation settings: on/off, AM or FM, gain, what sets the tuning and the IF bandwidth.
    /// </summary>
    public class AudioDemodSettings : UserControl
    {
        private ParameterCheckBox pcbEnabled = new ParameterCheckBox();
        private EnumControl<AudioDemodType> eecType = new EnumControl<AudioDemodType>();
        private NumericEntryControl necGain = new NumericEntryControl();
        private AudioDemodFrequencyControlControl eecFreqControl = new AudioDemodFrequencyControlControl();
        private ParameterLabel labelFrequency = new ParameterLabel();
        private NumericEntryControl necIFBandwidth = new NumericEntryControl();

        public AudioDemodSettings()
        {
            SuspendLayout();
            pcbEnabled.Text = "Audio demodulation";
            pcbEnabled.AutoSize = true;
            pcbEnabled.Location = new Point(8, 8);
            Controls.Add(pcbEnabled);
            // Rows start at 38, below the check box at y = 8.
            int y = 38;
            // Each row puts its label at x = 8 and its control at x = 100, sized 120 by 22, then
            // moves 30 pixels down.
            foreach (Control[] row in new[] {
                new Control[] { new Label { Text = "Type:", AutoSize = true }, eecType },
                new Control[] { new Label { Text = "Gain:", AutoSize = true }, necGain },
                new Control[] { new Label { Text = "Tune to:", AutoSize = true }, eecFreqControl },
                new Control[] { new Label { Text = "Frequency:", AutoSize = true }, labelFrequency },
                new Control[] { new Label { Text = "IF BW:", AutoSize = true }, necIFBandwidth } })
            {
                // The label sits 3 pixels lower than the 22-pixel control beside it, so their text
                // lines up.
                row[0].Location = new Point(8, y + 3);
                row[1].Location = new Point(100, y);
                row[1].Size = new Size(120, 22);
                Controls.AddRange(row);
                y += 30;
            }
            Name = "AudioDemodSettings";
            // After five rows y is 38 + 5 × 30 = 188, so the panel is 240 by 188.
            Size = new Size(240, y);
            ResumeLayout(false);
        }

        public IAudioDemodParameters Parameters
        {
            set
            {
                // The value must not be null; its members are read with no check.
                pcbEnabled.Parameter = value.Enabled;
                eecType.Parameter = value.DemodType;
                necGain.Parameter = value.Gain;
                eecFreqControl.Parameter = value.FreqControl;
                labelFrequency.Parameter = value.MeasurementFreq;
                necIFBandwidth.Parameter = value.IFBandwidth;
            }
        }
    }
}
