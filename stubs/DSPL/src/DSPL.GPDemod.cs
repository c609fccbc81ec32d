// Stands in for the generic packet (GP) digital demodulation engine of the native DSP library DSPL
// (GPDemodInterface and the GPDemodResults it fills), called by the GPDemodulation wrapper of Zalrotor.RF.Lancer.DSPLWrapper.
// From a record of IQ samples: measurement filter, burst detection, carrier frequency and symbol
// timing recovery, decisions and decoded symbols, sync word search, the reference signal, and the
// signal quality figures (EVM, MER, rho, magnitude and phase error, origin offset, IQ gain imbalance
// and quadrature error); FSK, C4FM, GFSK, MSK and CPM are demodulated from the instantaneous
// frequency (deviation and its statistics). Constellations are scaled so the largest point is 1.
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;

public static unsafe partial class DSPL
{
    /// <summary>Same numbers as the wrapper's GPModulationType.</summary>
    public enum GPModulation
    {
        QPSK = 0, EightPSK = 1, D8PSK = 2, PIOverTwoDBPSK = 3, DQPSK = 4, PIOverFourDQPSK = 5, BPSK = 6, OQPSK = 7,
        QAM16 = 8, QAM32 = 9, QAM64 = 10, QAM128 = 11, QAM256 = 12, MSK = 13, FSK2 = 14, FSK4 = 15, FSK8 = 16, FSK16 = 17,
        CPM = 18, SOQPSK = 19, SBPSK = 20, C4FM = 21, Gfsk = 22, None = 23
    }

    /// <summary>Same numbers as the wrapper's GPFilterType.</summary>
    public enum GPFilter
    {
        None = 0, RootRaisedCosine = 1, RaisedCosine = 2, Gaussian = 3, HalfSine = 4, Rectangular = 5, SOQPSK_MIL = 6, SOQPSK_TG = 7,
        IS95TX_MEA = 8, IS95TXEQ_MEA = 9, IS95Ref = 10, SBPSK_MIL = 11, C4FM_P25 = 12, User1 = 13, User2 = 14, User3 = 15, UserOther = 16
    }

    public struct GPDemodInterface
    {
        public IntPtr Engine;
        public static GPDemodInterface* New() { return Create<GPDemodInterface>(new GPDemodEngine()); }
        public static GPDemodEngine Get(GPDemodInterface* p) { return Engine<GPDemodEngine>(p); }

        public static int Analyze(GPDemodInterface* p, VecCplx32* iq, GPDemodResults* r)
        {
            Complex[] x = new Complex[iq->Length];
            for (int i = 0; i < x.Length; i++) x[i] = new Complex(iq->I[i], iq->Q[i]);
            return Get(p).Analyze(x, r);
        }
    }

    public struct GPDemodResults
    {
        public float frequencyError, phaseOffset, symbolAmplitude;
        public int dataLength;
        public float originOffsetI, originOffsetQ, originOffsetIndB, iqGainImbalance, iqQuadratureError;
        public float rmsEVM, peakEVM;
        public int peakEVMIndex;
        public float rmsOffsetEVM, peakOffsetEVM;
        public int peakOffsetEVMIndex;
        public float rmsMag, peakMag;
        public int peakMagIndex;
        public float rmsPhase, peakPhase;
        public int peakPhaseIndex;
        public float rho, rmsMER;
        public int syncPos, syncPos2;
        public float syncAngle, rmsFreqError, peakFreqError;
        public int peakFreqErrorIndex;
        public double freqDev, symbolTime, symOffsetPos1, symOffsetPos2;
        public VecCplx32 dataSymbolsIQ, refIQ;
        public VecReal32 evmAtSamples, magErrorAtSamples, phaseErrorAtSamples, phaseAtSamples, phaseAtMiddle, frequencyAtSamples;
        public VecReal32 freqDevStatisticMin, freqDevStatisticMax, freqDevStatisticAve;
        public VecInt16 dataSymbolsDecoded, freqDevStatisticValid;

        /// <summary>Frees the block and the vectors it holds.</summary>
        public static void Delete(GPDemodResults* r)
        {
            if (r == null)
            {
                return;
            }
            foreach (VecCplx32* c in new[] { &r->dataSymbolsIQ, &r->refIQ }) { Free(c->I); Free(c->Q); }
            foreach (VecReal32* v in new[] { &r->evmAtSamples, &r->magErrorAtSamples, &r->phaseErrorAtSamples, &r->phaseAtSamples, &r->phaseAtMiddle,
                &r->frequencyAtSamples, &r->freqDevStatisticMin, &r->freqDevStatisticMax, &r->freqDevStatisticAve }) { Free(v->Data); }
            Free(r->dataSymbolsDecoded.Data);
            Free(r->freqDevStatisticValid.Data);
            Free(r);
        }
    }

    public class GPDemodEngine
    {
        public const int BurstNotDetected = 8009, BurstIncomplete = 8011, MaxSymbols = 20000, DefaultSymbols = 1000, MinSymbols = 10;

        // Settings, written by the wrapper.
        public GPModulation Modulation = GPModulation.QPSK;
        public double SamplingInterval = 1e-7, SymbolRate = 1e6, FrequencyError, Deviation, ChannelBandwidth, MeasTapRate, RefTapRate;
        public int PointsPerSymbol = 4, Symbols, WindowStart, WindowLength, CpmIndex;
        public short[] SyncWord;
        public int[] Map;
        public bool Differential, ManualFrequency, BurstDetection, SwapIQ, RmsNormalization, ManualDeviation, ManualCpmIndex, ChannelFilter, AutoDump;
        public volatile bool Abort;
        public float BurstThreshold = -20;
        public GPFilter MeasFilter = GPFilter.RootRaisedCosine, RefFilter = GPFilter.RaisedCosine;
        public double FilterParameter = 0.22;
        public Complex[] MeasTaps, RefTaps;
        Complex[] m_last;

        #region modulation tables

        public static bool IsFsk(GPModulation m)
        {
            return m == GPModulation.FSK2 || m == GPModulation.FSK4 || m == GPModulation.FSK8 || m == GPModulation.FSK16 || m == GPModulation.C4FM
                || m == GPModulation.Gfsk || m == GPModulation.MSK || m == GPModulation.CPM;
        }

        public static bool IsOffset(GPModulation m) { return m == GPModulation.OQPSK || m == GPModulation.SOQPSK; }

        static bool IsDifferential(GPModulation m)
        {
            return m == GPModulation.D8PSK || m == GPModulation.DQPSK || m == GPModulation.PIOverFourDQPSK || m == GPModulation.PIOverTwoDBPSK;
        }

        static bool IsQam(GPModulation m) { return m >= GPModulation.QAM16 && m <= GPModulation.QAM256; }

        /// <summary>FSK levels, or constellation points.</summary>
        public static int Order(GPModulation m)
        {
            switch (m)
            {
                case GPModulation.BPSK: case GPModulation.SBPSK: case GPModulation.FSK2: case GPModulation.Gfsk: case GPModulation.MSK: return 2;
                case GPModulation.EightPSK: case GPModulation.D8PSK: case GPModulation.PIOverFourDQPSK: case GPModulation.FSK8: return 8;
                case GPModulation.QAM16: case GPModulation.FSK16: return 16;
                case GPModulation.QAM32: return 32;
                case GPModulation.QAM64: return 64;
                case GPModulation.QAM128: return 128;
                case GPModulation.QAM256: return 256;
                default: return 4;
            }
        }

        /// <summary>Ideal points, the largest of magnitude 1. QPSK and its kin sit at 45 degrees, BPSK and the PSKs start at 0.</summary>
        public static Complex[] Points(GPModulation m)
        {
            int n = Order(m);
            if (IsQam(m))
            {
                // Square grid; the cross constellations (32, 128) leave out a square at each corner.
                int side = (int)Math.Ceiling(Math.Sqrt(n)), cut = side - 2 * (int)Math.Sqrt((side * side - n) / 4);
                var list = new System.Collections.Generic.List<Complex>();
                for (int i = 0; i < side; i++)
                {
                    for (int q = 0; q < side; q++)
                    {
                        double x = 2 * i - side + 1, y = 2 * q - side + 1;
                        if (Math.Abs(x) < cut || Math.Abs(y) < cut)
                        {
                            list.Add(new Complex(x, y));
                        }
                    }
                }
                double max = list.Max(p => p.Magnitude);
                return list.Select(p => p / max).ToArray();
            }
            double start = (m == GPModulation.QPSK || m == GPModulation.OQPSK || m == GPModulation.SOQPSK || m == GPModulation.DQPSK) ? Math.PI / 4 : 0;
            return Enumerable.Range(0, n).Select(k => Complex.FromPolarCoordinates(1, start + 2 * Math.PI * k / n)).ToArray();
        }

        static int Gray(int k) { return k ^ (k >> 1); }

        /// <summary>Symbol value of each point (of each phase step for the differential types, of each level for FSK).</summary>
        public static int[] DefaultMap(GPModulation m)
        {
            int n = Order(m);
            switch (m)
            {
                case GPModulation.QPSK: case GPModulation.OQPSK: case GPModulation.SOQPSK: case GPModulation.DQPSK: return new[] { 0, 1, 3, 2 };
                case GPModulation.PIOverFourDQPSK: return new[] { 0, 0, 0, 1, 0, 3, 0, 2 };
                case GPModulation.PIOverTwoDBPSK: return new[] { 0, 0, 0, 1 };
                case GPModulation.C4FM: return new[] { 3, 2, 0, 1 };
                case GPModulation.QAM16: case GPModulation.QAM64: case GPModulation.QAM256:
                    int side = (int)Math.Sqrt(n), bits = (int)Math.Round(Math.Log(side, 2));
                    return Enumerable.Range(0, n).Select(p => (Gray(p / side) << bits) | Gray(p % side)).ToArray();
                case GPModulation.EightPSK: case GPModulation.D8PSK: return Enumerable.Range(0, n).Select(Gray).ToArray();
                default: return Enumerable.Range(0, n).ToArray();
            }
        }

        #endregion

        #region filters

        /// <summary>Impulse response at t symbols. Filters of the standards are taken as the nearest of the basic shapes.</summary>
        public static double Pulse(GPFilter f, double a, double t)
        {
            double at = Math.Abs(t);
            switch (f)
            {
                case GPFilter.RootRaisedCosine: case GPFilter.IS95TX_MEA: case GPFilter.IS95TXEQ_MEA:
                    if (at < 1e-9) return 1 - a + 4 * a / Math.PI;
                    if (Math.Abs(at - 1 / (4 * a)) < 1e-9) return a / Math.Sqrt(2) * ((1 + 2 / Math.PI) * Math.Sin(Math.PI / (4 * a)) + (1 - 2 / Math.PI) * Math.Cos(Math.PI / (4 * a)));
                    return (Math.Sin(Math.PI * t * (1 - a)) + 4 * a * t * Math.Cos(Math.PI * t * (1 + a))) / (Math.PI * t * (1 - 16 * a * a * t * t));
                case GPFilter.RaisedCosine: case GPFilter.IS95Ref: case GPFilter.SOQPSK_TG: case GPFilter.C4FM_P25:
                    if (f == GPFilter.C4FM_P25) a = 0.2;
                    double sinc = at < 1e-9 ? 1 : Math.Sin(Math.PI * t) / (Math.PI * t);
                    return Math.Abs(2 * a * at - 1) < 1e-9 ? Math.PI / 4 * Math.Sin(Math.PI / (2 * a)) / (Math.PI / (2 * a)) : sinc * Math.Cos(Math.PI * a * t) / (1 - 4 * a * a * t * t);
                case GPFilter.Gaussian:
                    double s = Math.Sqrt(Math.Log(2)) / (2 * Math.PI * a);
                    return Math.Exp(-t * t / (2 * s * s));
                case GPFilter.HalfSine:
                    return at < 0.5 ? Math.Cos(Math.PI * t) : 0;
                default:
                    return at < 0.5 - 1e-9 ? 1 : (at < 0.5 + 1e-9 ? 0.5 : 0);
            }
        }

        static int Span(GPFilter f) { return f == GPFilter.HalfSine || f == GPFilter.Rectangular || f == GPFilter.SOQPSK_MIL || f == GPFilter.SBPSK_MIL ? 1 : 8; }

        /// <summary>Samples kept clear of the record's ends (the measurement filter's half length).</summary>
        public static int GuardSamples(GPFilter f, double sps) { return (int)Math.Ceiling(f == GPFilter.None ? 0 : Span(f) * sps) + 2; }

        /// <summary>Bandwidth the signal occupies: (1 + roll-off) times the symbol rate, plus twice the deviation for FSK.</summary>
        public static double OccupiedBW(GPModulation m, double rate, GPFilter f, double a, double deviation)
        {
            bool nyquist = f == GPFilter.RootRaisedCosine || f == GPFilter.RaisedCosine || f == GPFilter.IS95TX_MEA || f == GPFilter.IS95TXEQ_MEA || f == GPFilter.IS95Ref;
            double bw = rate * (1 + (nyquist ? a : (f == GPFilter.C4FM_P25 ? 0.2 : 1)));
            return IsFsk(m) ? bw + 2 * (deviation > 0 ? deviation : rate * (Order(m) - 1) / 2) : bw;
        }

        /// <summary>Measurement filter taps at sps samples per symbol, unity DC gain; null for none.</summary>
        Complex[] Taps(GPFilter f, double sps, Complex[] user, double userRate)
        {
            if (f == GPFilter.None)
            {
                return null;
            }
            double fs = sps * SymbolRate;
            int half = (int)Math.Ceiling(Span(f) * sps);
            if (f >= GPFilter.User1 && user != null && user.Length > 0 && userRate > 0)
            {
                half = (int)Math.Ceiling(user.Length / 2.0 * fs / userRate);
            }
            Complex[] h = new Complex[2 * half + 1];
            Complex sum = 0;
            for (int n = -half; n <= half; n++)
            {
                if (f >= GPFilter.User1 && user != null && user.Length > 0 && userRate > 0)
                {
                    double x = n * userRate / fs + (user.Length - 1) / 2.0;
                    int i = (int)Math.Floor(x);
                    h[n + half] = i < 0 || i >= user.Length - 1 ? (i == user.Length - 1 ? user[i] : Complex.Zero) : user[i] + (user[i + 1] - user[i]) * (x - i);
                }
                else
                {
                    h[n + half] = Pulse(f >= GPFilter.User1 ? GPFilter.RootRaisedCosine : f, FilterParameter, n / sps);
                }
                sum += h[n + half];
            }
            return h.Select(v => v / sum).ToArray();
        }

        static Complex[] Convolve(Complex[] x, Complex[] h)
        {
            if (h == null)
            {
                return x;
            }
            int half = h.Length / 2;
            Complex[] y = new Complex[x.Length];
            for (int n = 0; n < x.Length; n++)
            {
                Complex acc = 0;
                int k0 = Math.Max(0, n + half - x.Length + 1), k1 = Math.Min(h.Length - 1, n + half);
                for (int k = k0; k <= k1; k++)
                {
                    acc += h[k] * x[n + half - k];
                }
                y[n] = acc;
            }
            return y;
        }

        /// <summary>Reference pulse at t symbols, scaled so a constant symbol stream gives 1.</summary>
        double RefPulse(double t, double norm)
        {
            if (RefFilter >= GPFilter.User1 && RefTaps != null && RefTaps.Length > 1 && RefTapRate > 0)
            {
                double x = t * RefTapRate / SymbolRate + (RefTaps.Length - 1) / 2.0;
                int i = (int)Math.Floor(x);
                return i < 0 || i >= RefTaps.Length - 1 ? 0 : (RefTaps[i] + (RefTaps[i + 1] - RefTaps[i]) * (x - i)).Real / norm;
            }
            GPFilter f = RefFilter == GPFilter.None ? GPFilter.Rectangular : RefFilter;
            return Math.Abs(t) > Span(f) + 0.5 ? 0 : Pulse(f >= GPFilter.User1 ? GPFilter.RaisedCosine : f, FilterParameter, t) / norm;
        }

        #endregion

        #region sampling

        /// <summary>Cubic (4 point Lagrange) interpolation of y at fractional index t.</summary>
        static Complex At(Complex[] y, double t)
        {
            int i = (int)Math.Floor(t);
            if (i < 1 || i + 2 >= y.Length)
            {
                return y[Math.Max(0, Math.Min(y.Length - 1, (int)Math.Round(t)))];
            }
            double u = t - i;
            return y[i - 1] * (-u * (u - 1) * (u - 2) / 6) + y[i] * ((u + 1) * (u - 1) * (u - 2) / 2)
                + y[i + 1] * (-(u + 1) * u * (u - 2) / 2) + y[i + 2] * ((u + 1) * u * (u - 1) / 6);
        }

        /// <summary>Frequency (Hz) of the strongest line of y^m over [a, b), divided by m.</summary>
        static double PowerLine(Complex[] y, int a, int b, int m, double fs)
        {
            int nfft = 1;
            while (nfft < 4 * (b - a) && nfft < (1 << 20))
            {
                nfft <<= 1;
            }
            Complex[] z = new Complex[nfft];
            for (int n = a; n < b && n - a < nfft; n++)
            {
                z[n - a] = Complex.Pow(y[n], m);
            }
            Fourier.Forward(z, FourierOptions.Matlab);
            int k = 0;
            for (int i = 1; i < nfft; i++)
            {
                if (z[i].Magnitude > z[k].Magnitude) k = i;
            }
            double l = z[(k + nfft - 1) % nfft].Magnitude, c = z[k].Magnitude, r = z[(k + 1) % nfft].Magnitude;
            double d = (l - 2 * c + r) == 0 ? 0 : 0.5 * (l - r) / (l - 2 * c + r);
            double bin = k + d > nfft / 2 ? k + d - nfft : k + d;
            return bin * fs / nfft / m;
        }

        static int Nearest(Complex[] pts, Complex v)
        {
            int best = 0;
            double bd = double.MaxValue;
            for (int i = 0; i < pts.Length; i++)
            {
                double d = (pts[i] - v).Magnitude;
                if (d < bd) { bd = d; best = i; }
            }
            return best;
        }

        #endregion

        #region analysis

        /// <summary>Demodulates iq (the whole record; the analysis window is set apart); returns 0 or an error code.</summary>
        public int Analyze(Complex[] iq, GPDemodResults* r)
        {
            Abort = false;
            m_last = iq;
            if (AutoDump)
            {
                Dump();
            }
            double fs = 1 / SamplingInterval, sps = fs / SymbolRate;
            Complex[] x = SwapIQ ? iq.Select(v => new Complex(v.Imaginary, v.Real)).ToArray() : iq;
            int a0 = Math.Max(0, WindowStart), a1 = WindowLength > 0 ? Math.Min(x.Length, WindowStart + WindowLength) : x.Length;
            if (BurstDetection)
            {
                int win = Math.Max(1, (int)sps), first = -1, last = -1;
                double acc = 0;
                for (int i = a0; i < a1; i++)
                {
                    acc += x[i].Magnitude * x[i].Magnitude - (i - win >= a0 ? x[i - win].Magnitude * x[i - win].Magnitude : 0);
                    if (IQPower2dBm(acc / Math.Min(win, i - a0 + 1)) > BurstThreshold)
                    {
                        if (first < 0) first = Math.Max(a0, i - win + 1);
                        last = i;
                    }
                }
                if (first < 0)
                {
                    return BurstNotDetected;
                }
                if (last - first < 4 * sps)
                {
                    return BurstIncomplete;
                }
                a0 = first;
                a1 = last + 1;
            }
            if (ChannelFilter && ChannelBandwidth > 0)
            {
                x = Convolve(x, LowPass(Math.Min(0.5, ChannelBandwidth / 2 / fs), 32).Select(v => new Complex(v, 0)).ToArray());
            }
            bool fsk = IsFsk(Modulation);
            Complex[] y = fsk ? x : Convolve(x, Taps(MeasFilter, sps, MeasTaps, MeasTapRate));
            // Symbols stay clear of the record's ends by the filter length; the window may lend one symbol at its end.
            double guard = GuardSamples(MeasFilter, sps);
            double t0 = Math.Max(a0, guard), tEnd = Math.Min(a1 + sps, x.Length - guard);
            int n = (int)Math.Floor((tEnd - t0) / sps) - 2;
            n = Symbols > 0 ? Math.Min(Symbols, n) : n;
            n = Math.Min(n, MaxSymbols);
            if (n < 2)
            {
                return BurstDetection ? BurstIncomplete : (int)DSPLErrorCodeTag.ErrorInputDataTooShort;
            }
            *r = default(GPDemodResults);
            r->syncPos = r->syncPos2 = -1;
            r->dataLength = n;
            r->symbolTime = 1 / SymbolRate;
            int[] map = Map != null && Map.Length >= Order(Modulation) ? Map : DefaultMap(Modulation);
            return fsk ? AnalyzeFsk(x, a0, a1, t0, n, sps, fs, map, r) : AnalyzePsk(y, a0, a1, t0, n, sps, fs, map, r);
        }

        /// <summary>PSK, QAM and offset QPSK: carrier and timing recovery, decisions, reference and errors.</summary>
        int AnalyzePsk(Complex[] y, int a0, int a1, double t0, int n, double sps, double fs, int[] map, GPDemodResults* r)
        {
            GPModulation mod = Modulation;
            bool offset = IsOffset(mod);
            Complex[] pts = Points(mod);
            int power = IsQam(mod) || offset ? 4 : pts.Length;
            Complex pm = pts.Aggregate(Complex.Zero, (s, p) => s + Complex.Pow(p, power));
            double norm = RmsNormalization ? Math.Sqrt(pts.Average(p => p.Magnitude * p.Magnitude)) : 1;
            double fErr = ManualFrequency ? FrequencyError : PowerLine(y, a0, a1, power, fs);
            double phi = 0, tau = 0;
            int probe = Math.Min(n, 2000), grid = 32;
            // Symbols from tt on, carrier (f, ph) removed; offset QPSK takes Q half a symbol later.
            Func<double, double, double, int, Complex[]> symbols = (tt, f, ph, count) =>
            {
                Complex[] s = new Complex[count];
                for (int k = 0; k < s.Length; k++)
                {
                    double t = tt + k * sps;
                    Complex c = Complex.FromPolarCoordinates(1, -(2 * Math.PI * f * (t - tt) / fs + ph));
                    s[k] = offset ? new Complex((At(y, t) * c).Real, (At(y, t + sps / 2) * Complex.FromPolarCoordinates(1, -(2 * Math.PI * f * (t + sps / 2 - tt) / fs + ph))).Imaginary) : At(y, t) * c;
                }
                return s;
            };
            double[] metric = new double[grid];
            double[] phases = new double[grid];
            for (int g = 0; g < grid; g++)
            {
                if (Abort)
                {
                    return (int)DSPLErrorCodeTag.DSPLAbort;
                }
                double ph = 0;
                if (offset)
                {
                    Complex s4 = Complex.Zero;
                    for (int t = (int)t0; t < (int)(t0 + probe * sps); t++) s4 += Complex.Pow(y[t] * Complex.FromPolarCoordinates(1, -2 * Math.PI * fErr * (t - t0 - g * sps / grid) / fs), 4);
                    ph = Math.IEEERemainder(s4.Phase - pm.Phase, 2 * Math.PI) / 4;
                }
                Complex[] s = symbols(t0 + g * sps / grid, fErr, ph, probe);
                if (!offset)
                {
                    ph = Math.IEEERemainder(s.Aggregate(Complex.Zero, (acc, v) => acc + Complex.Pow(v, power)).Phase - pm.Phase, 2 * Math.PI) / power;
                    Complex rot = Complex.FromPolarCoordinates(1, -ph);
                    for (int k = 0; k < s.Length; k++) s[k] *= rot;
                }
                double gain = s.Average(v => v.Magnitude) / pts.Average(p => p.Magnitude), e = 0;
                foreach (Complex v in s)
                {
                    e += (v / gain - pts[Nearest(pts, v / gain)]).Magnitude * (v / gain - pts[Nearest(pts, v / gain)]).Magnitude;
                }
                metric[g] = e;
                phases[g] = ph;
            }
            int gb = Array.IndexOf(metric, metric.Min());
            double m0 = metric[(gb + grid - 1) % grid], m1 = metric[gb], m2 = metric[(gb + 1) % grid], den = m0 - 2 * m1 + m2;
            tau = (gb + (den > 0 ? 0.5 * (m0 - m2) / den : 0)) * sps / grid;
            phi = phases[gb];
            double tFirst = t0 + tau;
            // Decision directed carrier: phase of each symbol against its decision, fitted by a line.
            Complex[] sy = null;
            int[] idx = new int[n];
            Complex gainC = 1;
            for (int it = 0; it < 3; it++)
            {
                sy = symbols(tFirst, fErr, phi, n);
                double g = sy.Average(v => v.Magnitude) / pts.Average(p => p.Magnitude);
                double[] th = new double[n];
                for (int k = 0; k < n; k++)
                {
                    idx[k] = Nearest(pts, sy[k] / g);
                    th[k] = (sy[k] * Complex.Conjugate(pts[idx[k]])).Phase;
                    if (k > 0) th[k] -= 2 * Math.PI * Math.Round((th[k] - th[k - 1]) / (2 * Math.PI));
                }
                if (ManualFrequency)
                {
                    phi += th.Average();
                }
                else
                {
                    double km = (n - 1) / 2.0, tm = th.Average(), sxy = 0, sxx = 0;
                    for (int k = 0; k < n; k++) { sxy += (k - km) * (th[k] - tm); sxx += (k - km) * (k - km); }
                    double slope = sxy / sxx;
                    fErr += slope * SymbolRate / (2 * Math.PI);
                    phi += tm - slope * km;
                }
            }
            // Phase ambiguity resolved by the sync word.
            int sym = IsQam(mod) || offset ? 4 : pts.Length;
            if (SyncWord != null && SyncWord.Length > 0)
            {
                for (int rot = 0; rot < sym && r->syncPos < 0; rot++)
                {
                    Complex[] s = symbols(tFirst, fErr, phi + 2 * Math.PI * rot / sym, n);
                    double g = s.Average(v => v.Magnitude) / pts.Average(p => p.Magnitude);
                    short[] dec = Decode(s.Select(v => Nearest(pts, v / g)).ToArray(), map, pts.Length);
                    r->syncPos = Find(dec, SyncWord);
                    if (r->syncPos >= 0)
                    {
                        phi += 2 * Math.PI * rot / sym;
                        r->syncAngle = (float)(360.0 * rot / sym);
                    }
                }
                r->syncPos2 = offset ? r->syncPos : -1;
            }
            sy = symbols(tFirst, fErr, phi, n);
            double g0 = sy.Average(v => v.Magnitude) / pts.Average(p => p.Magnitude);
            for (int k = 0; k < n; k++) idx[k] = Nearest(pts, sy[k] / g0);
            // r = alpha dI + beta dQ + c: gain, IQ imbalance, quadrature error and origin offset.
            double sii = 0, sqq = 0, siq = 0, si = 0, sq = 0;
            Complex ri = 0, rq = 0, rs = 0;
            for (int k = 0; k < n; k++)
            {
                Complex d = pts[idx[k]];
                sii += d.Real * d.Real; sqq += d.Imaginary * d.Imaginary; siq += d.Real * d.Imaginary; si += d.Real; sq += d.Imaginary;
                ri += sy[k] * d.Real; rq += sy[k] * d.Imaginary; rs += sy[k];
            }
            Complex alpha, beta, c;
            if (sqq < 1e-9 * n)
            {
                double det = sii * n - si * si;
                alpha = (ri * n - rs * si) / det;
                c = (rs * sii - ri * si) / det;
                beta = Complex.ImaginaryOne * alpha;
            }
            else
            {
                var m = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseOfArray(new double[,] { { sii, siq, si }, { siq, sqq, sq }, { si, sq, n } });
                var re = m.Solve(MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(new[] { ri.Real, rq.Real, rs.Real }));
                var im = m.Solve(MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(new[] { ri.Imaginary, rq.Imaginary, rs.Imaginary }));
                alpha = new Complex(re[0], im[0]); beta = new Complex(re[1], im[1]); c = new Complex(re[2], im[2]);
            }
            Complex a = (alpha - Complex.ImaginaryOne * beta) / 2;
            phi += a.Phase;
            double amp = a.Magnitude;
            c *= Complex.FromPolarCoordinates(1, -a.Phase);
            r->iqGainImbalance = (float)(20 * Math.Log10(beta.Magnitude / alpha.Magnitude));
            r->iqQuadratureError = (float)(((beta / alpha).Phase - Math.PI / 2) * 180 / Math.PI);
            r->originOffsetI = (float)c.Real;
            r->originOffsetQ = (float)c.Imaginary;
            r->originOffsetIndB = (float)(20 * Math.Log10(Math.Max(c.Magnitude, 1e-30) / (amp * Math.Sqrt(pts.Average(p => p.Magnitude * p.Magnitude)))));
            r->frequencyError = (float)fErr;
            r->phaseOffset = (float)(Math.IEEERemainder(phi, 2 * Math.PI) * 180 / Math.PI);
            r->symbolAmplitude = (float)amp;
            sy = symbols(tFirst, fErr, phi, n);
            // Errors at the symbols (offset QPSK: I and Q instants, counted in half symbols).
            double se = 0, sm = 0, sp = 0, sd = 0, cr = 0;
            Complex cc = 0;
            float pe = 0, pmg = 0, pph = 0;
            for (int k = 0; k < n; k++)
            {
                Complex d = pts[idx[k]], v = (sy[k] - c) / amp, e = v - d;
                double ev = e.Magnitude / norm * 100, mg = (v.Magnitude - d.Magnitude) / norm * 100, ph = (v / d).Phase * 180 / Math.PI;
                se += e.Magnitude * e.Magnitude; sd += d.Magnitude * d.Magnitude; sm += mg * mg; sp += ph * ph; cc += v * Complex.Conjugate(d); cr += v.Magnitude * v.Magnitude;
                int at = offset ? 2 * k : k;
                if (ev > pe) { pe = (float)ev; r->peakEVMIndex = r->peakOffsetEVMIndex = at; }
                if (Math.Abs(mg) > Math.Abs(pmg)) { pmg = (float)mg; r->peakMagIndex = at; }
                if (Math.Abs(ph) > Math.Abs(pph)) { pph = (float)ph; r->peakPhaseIndex = at; }
            }
            r->rmsEVM = r->rmsOffsetEVM = (float)(Math.Sqrt(se / n) / norm * 100);
            r->peakEVM = r->peakOffsetEVM = pe;
            r->rmsMag = (float)Math.Sqrt(sm / n);
            r->peakMag = pmg;
            r->rmsPhase = (float)Math.Sqrt(sp / n);
            r->peakPhase = pph;
            r->rmsMER = (float)(10 * Math.Log10(sd / Math.Max(se, 1e-30)));
            r->rho = (float)(cc.Magnitude * cc.Magnitude / (cr * sd));
            short[] decoded = Decode(idx, map, pts.Length);
            // Result points: measured and reference signal, errors, phase and frequency.
            int pps = Math.Max(1, PointsPerSymbol), np = n * pps;
            double rnorm = 0;
            for (int k = -20; k <= 20; k++) rnorm += RefPulse(k, 1);
            Complex[] iqOut = new Complex[np], refOut = new Complex[np];
            float[] evm = new float[np], mag = new float[np], phe = new float[np], pha = new float[np], frq = new float[np], mid = new float[n - 1];
            Func<double, Complex> corr = t => At(y, t) * Complex.FromPolarCoordinates(1, -(2 * Math.PI * fErr * (t - tFirst) / fs + phi));
            for (int j = 0; j < np; j++)
            {
                double t = tFirst + j * sps / pps, u = (double)j / pps;
                iqOut[j] = corr(t);
                double ri2 = 0, rq2 = 0;
                for (int k = Math.Max(0, (int)u - 9); k < Math.Min(n, (int)u + 10); k++)
                {
                    ri2 += pts[idx[k]].Real * RefPulse(u - k, rnorm);
                    rq2 += pts[idx[k]].Imaginary * RefPulse(u - k - (offset ? 0.5 : 0), rnorm);
                }
                Complex rf = new Complex(ri2, rq2), v = (iqOut[j] - c) / amp;
                refOut[j] = rf * amp;
                evm[j] = (float)((v - rf).Magnitude / norm * 100);
                mag[j] = (float)((v.Magnitude - rf.Magnitude) / norm * 100);
                phe[j] = rf.Magnitude > 1e-9 ? (float)((v / rf).Phase * 180 / Math.PI) : 0;
                pha[j] = (float)(iqOut[j].Phase * 180 / Math.PI);
                frq[j] = j > 0 ? (float)((iqOut[j] * Complex.Conjugate(iqOut[j - 1])).Phase * pps * SymbolRate / (2 * Math.PI)) : 0;
            }
            if (np > 1) frq[0] = frq[1];
            for (int k = 0; k < n - 1; k++) mid[k] = (float)(corr(tFirst + (k + 0.5) * sps).Phase * 180 / Math.PI);
            if (offset)
            {
                Complex[] removed = new Complex[np];
                for (int j = 0; j < np; j++) removed[j] = new Complex(iqOut[j].Real, corr(tFirst + j * sps / pps + sps / 2).Imaginary);
                QOffsetRemoved = removed;
            }
            else
            {
                QOffsetRemoved = null;
            }
            r->symOffsetPos1 = r->symOffsetPos2 = tFirst / fs;
            Put(&r->dataSymbolsIQ, iqOut);
            Put(&r->refIQ, refOut);
            Put(&r->evmAtSamples, evm);
            Put(&r->magErrorAtSamples, mag);
            Put(&r->phaseErrorAtSamples, phe);
            Put(&r->phaseAtSamples, pha);
            Put(&r->phaseAtMiddle, mid);
            Put(&r->frequencyAtSamples, frq);
            Put(&r->dataSymbolsDecoded, decoded);
            return 0;
        }

        /// <summary>For offset QPSK: I at the result points and Q half a symbol later (null for the other types).</summary>
        public Complex[] QOffsetRemoved;

        /// <summary>The CPM index pair found (or set) by the last analysis.</summary>
        public int CpmIndexFound;

        /// <summary>FSK family: instantaneous frequency, symbol timing, carrier and deviation, decisions and statistics.</summary>
        int AnalyzeFsk(Complex[] x, int a0, int a1, double t0, int n, double sps, double fs, int[] map, GPDemodResults* r)
        {
            int m = Order(Modulation);
            Complex[] f = new Complex[x.Length];
            for (int k = 1; k < x.Length; k++) f[k] = (x[k] * Complex.Conjugate(x[k - 1])).Phase * fs / (2 * Math.PI);
            if (x.Length > 1) f[0] = f[1];
            f = Convolve(f, Taps(MeasFilter, sps, MeasTaps, MeasTapRate));
            double[] u = Enumerable.Range(0, m).Select(i => (2.0 * i - (m - 1)) / (m - 1)).ToArray();
            double fc = 0, dev = 0;
            int[] lev = new int[n];
            Func<double, int, double[]> fit = (tt, count) =>
            {
                double[] v = new double[count];
                for (int k = 0; k < count; k++) v[k] = At(f, tt + k * sps).Real;
                double c0 = ManualFrequency ? FrequencyError : v.Average();
                double d0 = ManualDeviation ? Deviation : v.Max(w => Math.Abs(w - c0));
                for (int it = 0; it < 4; it++)
                {
                    double sx = 0, sy = 0, sxx = 0, sxy = 0;
                    for (int k = 0; k < count; k++)
                    {
                        lev[k] = Math.Max(0, Math.Min(m - 1, (int)Math.Round(((v[k] - c0) / Math.Max(d0, 1e-9) + 1) * (m - 1) / 2)));
                        sx += u[lev[k]]; sy += v[k]; sxx += u[lev[k]] * u[lev[k]]; sxy += u[lev[k]] * v[k];
                    }
                    double det = count * sxx - sx * sx;
                    if (!ManualDeviation && det > 1e-12) d0 = ManualFrequency ? (sxy - c0 * sx) / sxx : (count * sxy - sx * sy) / det;
                    if (!ManualFrequency) c0 = (sy - d0 * sx) / count;
                }
                fc = c0; dev = d0;
                return v;
            };
            int probe = Math.Min(n, 2000), grid = 32, gb = 0;
            double best = double.MaxValue;
            for (int g = 0; g < grid; g++)
            {
                if (Abort)
                {
                    return (int)DSPLErrorCodeTag.DSPLAbort;
                }
                double[] v = fit(t0 + g * sps / grid, probe), e = v.Select((w, k) => w - fc - dev * u[lev[k]]).ToArray();
                double metric = e.Sum(w => w * w) / Math.Max(dev * dev, 1e-12);
                if (metric < best) { best = metric; gb = g; }
            }
            double tFirst = t0 + gb * sps / grid;
            double[] sv = fit(tFirst, n);
            r->frequencyError = (float)fc;
            r->freqDev = dev;
            double se = 0;
            float pk = 0;
            float[] mn = new float[m], mx = new float[m], av = new float[m];
            short[] valid = new short[m];
            int[] cnt = new int[m];
            for (int k = 0; k < n; k++)
            {
                double e = sv[k] - fc - dev * u[lev[k]], w = sv[k] - fc;
                se += e * e;
                if (Math.Abs(e) > Math.Abs(pk)) { pk = (float)e; r->peakFreqErrorIndex = k; }
                int l = lev[k];
                mn[l] = cnt[l] == 0 ? (float)w : Math.Min(mn[l], (float)w);
                mx[l] = cnt[l] == 0 ? (float)w : Math.Max(mx[l], (float)w);
                av[l] += (float)w;
                cnt[l]++;
            }
            for (int l = 0; l < m; l++) { valid[l] = (short)(cnt[l] > 0 ? 1 : 0); av[l] = cnt[l] > 0 ? av[l] / cnt[l] : 0; }
            r->rmsFreqError = (float)Math.Sqrt(se / n);
            r->peakFreqError = pk;
            short[] decoded = lev.Take(n).Select(l => (short)map[l]).ToArray();
            if (SyncWord != null && SyncWord.Length > 0)
            {
                r->syncPos = Find(decoded, SyncWord);
            }
            if (Modulation == GPModulation.CPM)
            {
                // Outer level 3h/2 of the symbol rate; the index pair whose mean is nearest.
                double h = 2 * dev / (3 * SymbolRate) * 16;
                int[,] pairs = { { 4, 5 }, { 5, 6 }, { 6, 7 }, { 7, 10 }, { 12, 13 }, { 8, 8 } };
                CpmIndexFound = ManualCpmIndex ? CpmIndex : Enumerable.Range(0, 6).OrderBy(i => Math.Abs((pairs[i, 0] + pairs[i, 1]) / 2.0 - h)).First();
            }
            int pps = Math.Max(1, PointsPerSymbol), np = n * pps;
            double rms = 0;
            for (int k = a0; k < a1; k++) rms += x[k].Magnitude * x[k].Magnitude;
            r->symbolAmplitude = (float)Math.Sqrt(rms / Math.Max(1, a1 - a0));
            Complex[] iqOut = new Complex[np];
            float[] frq = new float[np], pha = new float[np];
            for (int j = 0; j < np; j++)
            {
                double t = tFirst + j * sps / pps;
                iqOut[j] = At(x, t) * Complex.FromPolarCoordinates(1, -2 * Math.PI * fc * (t - tFirst) / fs);
                frq[j] = (float)(At(f, t).Real - fc);
                pha[j] = (float)(iqOut[j].Phase * 180 / Math.PI);
            }
            QOffsetRemoved = null;
            r->symOffsetPos1 = r->symOffsetPos2 = tFirst / fs;
            Put(&r->dataSymbolsIQ, iqOut);
            Put(&r->refIQ, new Complex[0]);
            Put(&r->evmAtSamples, new float[0]);
            Put(&r->magErrorAtSamples, new float[0]);
            Put(&r->phaseErrorAtSamples, new float[0]);
            Put(&r->phaseAtSamples, pha);
            Put(&r->phaseAtMiddle, new float[0]);
            Put(&r->frequencyAtSamples, frq);
            Put(&r->freqDevStatisticMin, mn);
            Put(&r->freqDevStatisticMax, mx);
            Put(&r->freqDevStatisticAve, av);
            Put(&r->freqDevStatisticValid, valid);
            Put(&r->dataSymbolsDecoded, decoded);
            return 0;
        }

        /// <summary>Symbol values of the decided points; differential types (and differential coding) decode the step between symbols.</summary>
        short[] Decode(int[] idx, int[] map, int order)
        {
            bool diff = IsDifferential(Modulation) || Differential;
            return idx.Select((p, k) => (short)map[diff ? ((p - (k > 0 ? idx[k - 1] : 0)) % order + order) % order : p]).ToArray();
        }

        static int Find(short[] symbols, short[] word)
        {
            for (int k = 0; k + word.Length <= symbols.Length; k++)
            {
                int i = 0;
                while (i < word.Length && symbols[k + i] == word[i]) i++;
                if (i == word.Length) return k;
            }
            return -1;
        }

        static void Put(VecReal32* v, float[] a) { VecReal32.Resize(v, a.Length); for (int i = 0; i < a.Length; i++) v->Data[i] = a[i]; }
        static void Put(VecInt16* v, short[] a) { VecInt16.Resize(v, a.Length); for (int i = 0; i < a.Length; i++) v->Data[i] = a[i]; }
        static void Put(VecCplx32* v, Complex[] a) { VecCplx32.Resize(v, a.Length); for (int i = 0; i < a.Length; i++) { v->I[i] = (float)a[i].Real; v->Q[i] = (float)a[i].Imaginary; } }

        /// <summary>Writes the settings and the last record (I Q per line) to GPDemodDump.txt in the temporary folder.</summary>
        public void Dump()
        {
            using (StreamWriter w = new StreamWriter(Path.Combine(Path.GetTempPath(), "GPDemodDump.txt")))
            {
                foreach (var fi in GetType().GetFields())
                {
                    object v = fi.GetValue(this);
                    w.WriteLine("# {0} = {1}", fi.Name, v is Array ? string.Join(" ", ((Array)v).Cast<object>()) : v);
                }
                foreach (Complex c in m_last ?? new Complex[0])
                {
                    w.WriteLine("{0:R} {1:R}", c.Real, c.Imaginary);
                }
            }
        }

        #endregion
    }
}
