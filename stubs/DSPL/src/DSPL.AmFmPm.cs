// Stands in for the AM/FM/PM demodulation engine (AMFMPMDemod) of the native DSP library DSPL:
// burst detection on a power threshold, carrier amplitude (average or median of the magnitude),
// carrier frequency and phase detection, the AM (percent), FM (Hz) and PM (degrees) traces, and
// their statistics (+peak, -peak, RMS, peak-peak, centre).
using System;

public static unsafe partial class DSPL
{
    public struct AMFMPMDemod
    {
        public IntPtr Engine;

        public static AMFMPMDemod* New() { return Create<AMFMPMDemod>(new object()); }

        /// <summary>
        /// AM in percent of the carrier amplitude, one point per sample; depth gets one value, the
        /// modulation depth (max - min) / (max + min) in percent. A zero carrier gives no output.
        /// </summary>
        public static void Am(AMFMPMDemod* p, VecCplx32* iq, VecReal32* am, VecReal32* depth, bool median, out int offset, out int bursts)
        {
            int n = iq->Length;
            double[] mag = new double[n];
            double sum = 0, max = 0, min = double.MaxValue;
            for (int k = 0; k < n; k++)
            {
                mag[k] = Math.Sqrt(iq->I[k] * iq->I[k] + iq->Q[k] * iq->Q[k]);
                sum += mag[k];
                max = Math.Max(max, mag[k]);
                min = Math.Min(min, mag[k]);
            }
            double carrier = n == 0 ? 0 : sum / n;
            if (median && n > 0)
            {
                double[] sorted = (double[])mag.Clone();
                Array.Sort(sorted);
                carrier = n % 2 == 1 ? sorted[n / 2] : 0.5 * (sorted[n / 2 - 1] + sorted[n / 2]);
            }
            offset = 0;
            bursts = carrier > 0 ? 1 : 0;
            VecReal32.Resize(am, bursts * n);
            VecReal32.Resize(depth, bursts);
            if (bursts == 0)
            {
                return;
            }
            for (int k = 0; k < n; k++)
            {
                am->Data[k] = (float)(100.0 * (mag[k] / carrier - 1.0));
            }
            depth->Data[0] = (float)(100.0 * (max - min) / (max + min));
        }

        /// <summary>
        /// FM: instantaneous frequency in Hz of the first burst (n - 1 points for n samples), less
        /// the carrier frequency: detected (mean frequency of the burst) when autoFreq, else freqHz.
        /// </summary>
        public static void Fm(AMFMPMDemod* p, VecCplx32* iq, VecReal32* output, double fs, double thresholdDbm, bool autoFreq, bool autoPhase,
            out int offset, out int bursts, ref double freqHz, ref double phaseDeg)
        {
            double[] ph = Phase(iq, fs, thresholdDbm, autoFreq, autoPhase, -1, out offset, out bursts, ref freqHz, ref phaseDeg);
            int n = Math.Max(ph.Length - 1, 0);
            VecReal32.Resize(output, n);
            for (int k = 0; k < n; k++)
            {
                output->Data[k] = (float)((ph[k + 1] - ph[k]) * fs / (2 * Math.PI));
            }
        }

        /// <summary>
        /// PM: unwrapped phase in degrees of the first burst, less the carrier frequency (detected
        /// when autoFreq, else freqHz) and the carrier phase: its mean under a Hann window when
        /// autoPhase, else the phase at sample refIndex of the input plus phaseDeg.
        /// </summary>
        public static void Pm(AMFMPMDemod* p, VecCplx32* iq, VecReal32* output, double fs, double thresholdDbm, bool autoFreq, bool autoPhase, int refIndex,
            out int offset, out int bursts, ref double freqHz, ref double phaseDeg)
        {
            double[] ph = Phase(iq, fs, thresholdDbm, autoFreq, autoPhase, refIndex, out offset, out bursts, ref freqHz, ref phaseDeg);
            VecReal32.Resize(output, ph.Length);
            for (int k = 0; k < ph.Length; k++)
            {
                output->Data[k] = (float)(ph[k] * 180.0 / Math.PI);
            }
        }

        /// <summary>
        /// Unwrapped phase (radians) of the first run of samples whose power (dBm, peak volts on
        /// 50 ohm) reaches the threshold, with the carrier frequency and phase taken out; bursts is
        /// the number of such runs, offset the first one's start. Detected carrier frequency and
        /// phase (wrapped to +-180 degrees) come back in freqHz and phaseDeg; those not detected
        /// are taken from them (manual values).
        /// </summary>
        static double[] Phase(VecCplx32* iq, double fs, double thresholdDbm, bool autoFreq, bool autoPhase, int refIndex,
            out int offset, out int bursts, ref double freqHz, ref double phaseDeg)
        {
            int n = 0;
            bool inside = false;
            offset = bursts = 0;
            for (int k = 0; k < iq->Length; k++)
            {
                bool on = IQPower2dBm(iq->I[k] * iq->I[k] + iq->Q[k] * iq->Q[k]) >= thresholdDbm;
                if (on && !inside && ++bursts == 1)
                {
                    offset = k;
                }
                if (on && bursts == 1)
                {
                    n = k - offset + 1;
                }
                inside = on;
            }
            double[] ph = new double[n];
            for (int k = 0; k < n; k++)
            {
                double raw = Math.Atan2(iq->Q[offset + k], iq->I[offset + k]);
                ph[k] = k == 0 ? raw : ph[k - 1] + Math.IEEERemainder(raw - ph[k - 1], 2 * Math.PI);
            }
            if (autoFreq)
            {
                // The mean instantaneous frequency under a Hann window: a record that holds no whole
                // number of modulation periods leaves next to none of the modulation in it.
                double sum = 0, weights = 0;
                for (int k = 1; k < n; k++)
                {
                    double w = Math.Pow(Math.Sin(Math.PI * (k - 0.5) / (n - 1)), 2);
                    sum += w * (ph[k] - ph[k - 1]);
                    weights += w;
                }
                freqHz = n > 1 ? sum / weights * fs / (2 * Math.PI) : 0;
            }
            // The carrier phase is the mean phase under a Hann window too: a plain mean of no whole
            // number of modulation periods moves the +peak and -peak apart.
            double step = 2 * Math.PI * freqHz / fs, phase = 0, phaseWeights = 0;
            for (int k = 0; k < n; k++)
            {
                double w = Math.Pow(Math.Sin(Math.PI * (k + 0.5) / n), 2);
                ph[k] -= step * k;
                phase += w * ph[k];
                phaseWeights += w;
            }
            phase = n > 0 ? phase / phaseWeights : 0;
            if (!autoPhase)
            {
                phase = phaseDeg * Math.PI / 180.0 + (refIndex >= 0 && n > 0 ? ph[Math.Max(0, Math.Min(n - 1, refIndex - offset))] : 0);
            }
            for (int k = 0; k < n; k++)
            {
                ph[k] -= phase;
            }
            if (autoPhase)
            {
                phaseDeg = Math.IEEERemainder(phase, 2 * Math.PI) * 180.0 / Math.PI;
            }
            return ph;
        }

        /// <summary>+peak, -peak, RMS, peak-peak and centre ((+peak + -peak) / 2) of a trace.</summary>
        public static void Statistics(VecReal32* data, out double pkPls, out double pkNeg, out double rms, out double pkPk, out double centre)
        {
            double max = double.MinValue, min = double.MaxValue, sq = 0;
            int n = data->Length;
            for (int k = 0; k < n; k++)
            {
                double v = data->Data[k];
                max = Math.Max(max, v);
                min = Math.Min(min, v);
                sq += v * v;
            }
            pkPls = n == 0 ? 0 : max;
            pkNeg = n == 0 ? 0 : min;
            rms = n == 0 ? 0 : Math.Sqrt(sq / n);
            pkPk = pkPls - pkNeg;
            centre = (pkPls + pkNeg) / 2;
        }
    }
}
