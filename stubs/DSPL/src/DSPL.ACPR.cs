// Stands in for the channel power / ACPR engine (ACLR) of the native DSP library DSPL: an averaged
// RBW spectrum of IQ samples, the power in each channel (optionally weighted by a root-raised-cosine
// channel filter) and the spectrum trace, averaged over a set number of calls.
using System;

public static unsafe partial class DSPL
{
    public struct ACLR
    {
        public IntPtr Engine;

        public static ACLR* New() { return Create<ACLR>(new ACLREngine()); }
        public static void __delDtor(ACLR* p, uint flags) { Delete(p); }
        public static void SetAverageCount(ACLR* p, int count) { Engine<ACLREngine>(p).AverageCount = Math.Max(1, count); }
        public static void ResetAveraging(ACLR* p) { Engine<ACLREngine>(p).Reset(); }
        public static float GetRBWGuardFactor(ACLR* p) { return ACLREngine.RBWGuardFactor; }
    }

    public sealed class ACLREngine
    {
        /// <summary>RBWs of span kept beyond the outermost channel edges so the RBW filter skirts stay inside the acquisition.</summary>
        public const float RBWGuardFactor = 2f;
        const WindowType Window = WindowType.Kaiser;

        public int AverageCount = 1;
        int m_averaged;
        double[] m_trace, m_channels;

        public void Reset()
        {
            m_averaged = 0;
            m_trace = m_channels = null;
        }

        /// <summary>
        /// Spectrum (dBm per point, tracePoints over span around the IQ center) and channel powers (W) of
        /// channels given by offset and bandwidth (Hz); rrc weights each channel by a root-raised-cosine
        /// filter of chipRate and rolloff. Results are averaged (power) over AverageCount calls.
        /// </summary>
        public void Compute(VecCplx32* iq, double fs, double rbw, int tracePoints, double span, double[] offsets, double[] bandwidths,
            bool rrc, double rolloff, double chipRate, float[] traceDbm, double[] channelW, out double actualRbw)
        {
            int n = Math.Min(RbwWindowLength(Window, fs, rbw, out actualRbw), iq->Length);
            if (n < 8)
            {
                throw new DSPLException(DSPLErrorCodeTag.ErrorInputDataTooShort, "Too few samples for the RBW.");
            }
            actualRbw = WindowWidthInBins(Window) * fs / n;
            double[] w = MakeWindow(Window, n);
            double step = tracePoints > 1 ? span / (tracePoints - 1) : span;
            int m = 16;
            while (m < n || (fs / m > Math.Min(actualRbw / 4, step) && m < (1 << 20)))
            {
                m *= 2;
            }
            double[] p = new double[m];
            int frames = 0;
            for (int start = 0; start + n <= iq->Length; start += n / 2)
            {
                double[] f = PowerSpectrum(iq->I + start, iq->Q + start, n, w, m);
                for (int k = 0; k < m; k++)
                {
                    p[k] += f[k];
                }
                frames++;
            }
            double sw = 0, sw2 = 0;
            foreach (double v in w)
            {
                sw += v;
                sw2 += v * v;
            }
            double enbw = m * sw2 / (sw * sw), bin = fs / m;
            double[] ch = new double[offsets.Length];
            for (int c = 0; c < ch.Length; c++)
            {
                int lo = Math.Max(0, (int)Math.Ceiling((offsets[c] - bandwidths[c] / 2) / bin) + m / 2);
                int hi = Math.Min(m - 1, (int)Math.Floor((offsets[c] + bandwidths[c] / 2) / bin) + m / 2);
                for (int k = lo; k <= hi; k++)
                {
                    ch[c] += p[k] / frames * (rrc ? RaisedCosine((k - m / 2) * bin - offsets[c], chipRate, rolloff) : 1.0);
                }
                ch[c] /= enbw;
            }
            double[] tr = new double[tracePoints];
            for (int j = 0; j < tracePoints; j++)
            {
                double f = -span / 2 + j * step;
                int lo = Math.Max(0, (int)Math.Ceiling((f - step / 2) / bin) + m / 2);
                int hi = Math.Min(m - 1, (int)Math.Floor((f + step / 2) / bin - 1e-9) + m / 2);
                if (lo > hi)
                {
                    lo = hi = Math.Max(0, Math.Min(m - 1, (int)Math.Round(f / bin) + m / 2));
                }
                for (int k = lo; k <= hi; k++)
                {
                    tr[j] += p[k] / frames / (hi - lo + 1);
                }
            }
            m_averaged = Math.Min(m_averaged + 1, AverageCount);
            m_trace = Average(m_trace, tr);
            m_channels = Average(m_channels, ch);
            for (int j = 0; j < traceDbm.Length && j < tracePoints; j++)
            {
                traceDbm[j] = (float)Watt2dBm(Math.Max(m_trace[j], 1e-30));
            }
            Array.Copy(m_channels, channelW, Math.Min(channelW.Length, m_channels.Length));
        }

        double[] Average(double[] acc, double[] now)
        {
            if (acc == null || acc.Length != now.Length || m_averaged <= 1)
            {
                m_averaged = 1;
                return now;
            }
            for (int i = 0; i < now.Length; i++)
            {
                acc[i] += (now[i] - acc[i]) / m_averaged;
            }
            return acc;
        }

        /// <summary>Power response of a root-raised-cosine filter (the raised-cosine shape) at offset f.</summary>
        static double RaisedCosine(double f, double rate, double alpha)
        {
            double a = Math.Abs(f), f1 = (1 - alpha) * rate / 2, f2 = (1 + alpha) * rate / 2;
            return a <= f1 ? 1.0 : a > f2 ? 0.0 : 0.5 * (1 + Math.Cos(Math.PI / (alpha * rate) * (a - f1)));
        }
    }
}
