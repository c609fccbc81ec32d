// Stands in for the CCDF engine of the native DSP library DSPL: power statistics of IQ samples
// (through a measurement-bandwidth filter) accumulated over calls, and the Gaussian reference curve.
using System;

public static unsafe partial class DSPL
{
    public const float CCDFNoValue = -999f;

    public struct CCDF
    {
        public IntPtr Engine;

        public static CCDF* New() { return Create<CCDF>(new CCDFEngine()); }
    }

    public sealed class CCDFEngine
    {
        const double BinDb = 0.01, MinDbm = -200;
        float[] m_filter = new float[] { 1f };
        long[] m_histogram = new long[30000];
        double m_sum, m_max;
        long m_count;

        /// <summary>Measurement bandwidth filter; false when the acquired span is narrower than the bandwidth.</summary>
        public bool Init(double fs, double acqSpan, double measBW, out int chargeTime)
        {
            chargeTime = 0;
            Reset();
            if (measBW > acqSpan * 1.001)
            {
                return false;
            }
            // A record holds a band as wide as its rate (the downconverter's reaches past its span): flat over
            // the bandwidth, the Blackman transition (about 5.5/L of fs) within a tenth of it beyond.
            if (measBW < fs * 0.999)
            {
                m_filter = LowPass(0.55 * measBW / fs, (int)Math.Ceiling(27.5 * fs / measBW));
                chargeTime = m_filter.Length / 2;
            }
            else
            {
                m_filter = new float[] { 1f };
            }
            return true;
        }

        public void Reset()
        {
            Array.Clear(m_histogram, 0, m_histogram.Length);
            m_sum = m_max = 0;
            m_count = 0;
        }

        public void Apply(VecCplx32* iq)
        {
            int len = m_filter.Length;
            for (int k = 0; k + len <= iq->Length; k++)
            {
                double re = 0, im = 0;
                for (int t = 0; t < len; t++)
                {
                    re += m_filter[t] * iq->I[k + t];
                    im += m_filter[t] * iq->Q[k + t];
                }
                double w = (re * re + im * im) / (2 * R);
                int bin = (int)((Watt2dBm(Math.Max(w, 1e-30)) - MinDbm) / BinDb);
                m_histogram[Math.Max(0, Math.Min(bin, m_histogram.Length - 1))]++;
                m_sum += w;
                m_max = Math.Max(m_max, w);
                m_count++;
            }
        }

        /// <summary>
        /// Average power (dBm), percent of samples at or above it (from the 0.01 dB bin that holds
        /// it, so a tone's curve starts at 100 %), peak-to-average (dB), the CCDF curve (dB above
        /// average vs percent) and the dB at 10, 1, 0.1, 0.01, 0.001 and 0.0001 percent.
        /// </summary>
        public void Results(out float average, out float averageProbability, out float peakToAverage, out float[] x, out float[] y, out float[] table)
        {
            table = new float[] { CCDFNoValue, CCDFNoValue, CCDFNoValue, CCDFNoValue, CCDFNoValue, CCDFNoValue };
            if (m_count == 0)
            {
                average = averageProbability = peakToAverage = CCDFNoValue;
                x = y = new float[0];
                return;
            }
            double avgDbm = Watt2dBm(m_sum / m_count);
            average = (float)avgDbm;
            peakToAverage = (float)(Watt2dBm(m_max) - avgDbm);
            int start = (int)Math.Floor((avgDbm - MinDbm) / BinDb);
            // Up to the first bin above the peak's, where the curve reaches 0.
            int n = Math.Max(2, (int)Math.Floor(peakToAverage / BinDb) + 3);
            x = new float[n];
            y = new float[n];
            long above = 0;
            for (int b = Math.Max(start, 0); b < m_histogram.Length; b++)
            {
                above += m_histogram[b];
            }
            averageProbability = (float)(100.0 * above / m_count);
            double[] levels = { 10, 1, 0.1, 0.01, 0.001, 0.0001 };
            for (int i = 0; i < n; i++)
            {
                x[i] = (float)(i * BinDb);
                y[i] = (float)(100.0 * above / m_count);
                for (int t = 0; t < levels.Length; t++)
                {
                    if (table[t] == CCDFNoValue && y[i] <= levels[t])
                    {
                        table[t] = x[i];
                    }
                }
                int b = start + i;
                if (b >= 0 && b < m_histogram.Length)
                {
                    above -= m_histogram[b];
                }
            }
        }

        /// <summary>CCDF of Gaussian noise: percent of samples more than x dB above average.</summary>
        public static void GaussianReference(float maxDb, out float[] x, out float[] y)
        {
            int n = (int)Math.Ceiling(Math.Max(maxDb, 12f) / BinDb) + 1;
            x = new float[n];
            y = new float[n];
            for (int i = 0; i < n; i++)
            {
                x[i] = (float)(i * BinDb);
                y[i] = (float)(100.0 * Math.Exp(-Math.Pow(10, x[i] / 10.0)));
            }
        }
    }

    /// <summary>Blackman-windowed sinc low-pass, cut-off fc (of the sample rate), 2 half + 1 taps, unity DC gain.</summary>
    public static float[] LowPass(double fc, int half)
    {
        float[] h = new float[2 * half + 1];
        double sum = 0;
        for (int k = -half; k <= half; k++)
        {
            double sinc = k == 0 ? 2 * fc : Math.Sin(2 * Math.PI * fc * k) / (Math.PI * k);
            double u = (double)(k + half) / (2 * half);
            sum += h[k + half] = (float)(sinc * (0.42 - 0.5 * Math.Cos(2 * Math.PI * u) + 0.08 * Math.Cos(4 * Math.PI * u)));
        }
        for (int k = 0; k < h.Length; k++)
        {
            h[k] = (float)(h[k] / sum);
        }
        return h;
    }
}
