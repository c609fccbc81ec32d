// Stands in for the pulse train analyzer of the native DSP library DSPL (behind the pulse
// demodulation wrapper): detects pulses by a power threshold on the IQ envelope, measures each
// pulse (levels, edges, width, repetition, duty factor, ripple, droop, overshoot, frequency and
// phase, chirp, impulse response) and gives the train statistics and the FFT of each result's trend.
// IQ is in peak volts: power = |x|^2 / (2 * 50 ohm).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static unsafe partial class DSPL
{
    public struct PulseTrain
    {
        public IntPtr Engine;

        public static PulseTrain* New() { return Create<PulseTrain>(new PulseEngine()); }
    }

    /// <summary>One pulse as the wrapper reads it by raw offsets (state +28, 100% reference +32, sample index +468, ...).</summary>
    [StructLayout(LayoutKind.Explicit, Size = 544)]
    public struct SinglePulse
    {
        [FieldOffset(28)] public SinglePulseResultStateTag State;
        [FieldOffset(32)] public float AverageReference;
        [FieldOffset(468)] public int SampleIndex;
        [FieldOffset(476)] public sbyte IndividualReferenceValid;
        [FieldOffset(524)] public float LeftReference;
        [FieldOffset(532)] public float RightReference;
    }

    public enum SinglePulseResultStateTag
    {
        Invalid = 0,
        Incomplete = 1,
        Valid = 2
    }

    /// <summary>A trend spectrum as the wrapper reads it (same layout as VecReal32): Length bins of an FFT of 2 * Length points.</summary>
    public struct SpectrumMetadata
    {
        public float* Data;
        public int Length;
        public int Capacity;

        public static int FftLength(SpectrumMetadata* s) { return 2 * s->Length; }
    }

    /// <summary>The per-pulse values the engine measures, in the units noted.</summary>
    public enum PulseValue
    {
        AvgOn, Peak, AvgTx,                 // W
        Width, Rise, Fall, RepInt,          // s
        RepRate,                            // Hz
        DutyPct, DutyRatio,                 // %, ratio
        RippleV, RippleW, RippleDB,         // % of the top in volts, in watts; dB
        Droop, DroopDB,                     // % of the amplitude at the start of the top; dB
        OvershootV, OvershootW, OvershootDB,
        PpPhase, PpFreq,                    // deg, Hz (against the first pulse)
        RmsFreqErr, PkFreqErr, RmsPhaseErr, PkPhaseErr, FreqDev, PhaseDev,   // Hz, deg
        IprLevel, IprOffset,                // dB, s
        Time,                               // s (50% rise, against the analysis reference)
        Freq, ChirpSlope,                   // Hz, Hz/s
        Count
    }

    public sealed class PulseResult
    {
        public float[] V = new float[(int)PulseValue.Count];
        public SinglePulseResultStateTag[] S = new SinglePulseResultStateTag[(int)PulseValue.Count];
        public long GulpStart;                          // absolute sample of the gulp it was measured in
        public int First, Last;                         // first and last sample above the threshold, in the gulp
        public double Rise50, Fall50, RiseL, RiseH, FallH, FallL, XPeak, XPhase;   // positions in the gulp (samples)
        public double TopStart, TopEnd, RippleU, RippleL, XRippleU, XRippleL, XOvershoot, YOvershoot;
        public double Left, Right, Top, FitStart, FitEnd;   // 100% references, the top's fitted line at its ends (intensity units)
        public double PhaseAtPpp, FreqStart, FreqEnd;
        public bool LevelsValid, FreqValid, IprValid;
        public float[] FreqDevV = new float[0], PhaseDevV = new float[0], FreqErrV = new float[0], PhaseErrV = new float[0], IprV = new float[0];
        public double PosFreqDev, NegFreqDev, PosPhaseDev, NegPhaseDev, PosFreqErr, NegFreqErr, XPosFreqErr, XNegFreqErr;
        public double PosPhaseErr, NegPhaseErr, XPosPhaseErr, XNegPhaseErr, XMainlobe, YMainlobe, XSidelobe, ChirpLength;

        public void Set(PulseValue v, double value, bool valid)
        {
            V[(int)v] = (float)value;
            S[(int)v] = valid && !double.IsNaN(value) && !double.IsInfinity(value) ? SinglePulseResultStateTag.Valid : SinglePulseResultStateTag.Invalid;
        }
    }

    public sealed class PulseEngine
    {
        // settings (set by the wrapper)
        public double Fs = 1, ThresholdDbc = -3, MaxDip, FilterBW, ManualFreq, High = 0.9, Low = 0.1, PppOffset, ChirpSlopeSet, IprKeepOut;
        public bool Gaussian, ManualFreqMode, PowerLevels = true, AverageReference = true, ManualChirp, IprAmpCorrection, Chirp;
        public int MaxPulses = int.MaxValue;
        public double FreqRef = 0.5, FreqStart, FreqAbs, FreqRel = 0.8, OverRef = 0.9, OverStart, OverAbs, OverRel = 0.1, RipplePortion = 0.5, IprRef = 0.5, IprStart, IprAbs, IprRel = 1;
        public bool FreqAbsolute, OverAbsolute, IprAbsolute;

        public readonly List<PulseResult> Pulses = new List<PulseResult>();
        public SinglePulse* Raw;
        int m_rawCapacity;
        public int NewPulses;
        public double ThresholdW, FrequencyError, EstimatedChirpSlope;
        public bool FrequencyErrorValid, ChirpSlopeValid, Finished;
        public float[] Intensity = new float[0];
        long m_lastFall = long.MinValue, m_nextStart = -1;
        public volatile bool Abort;

        public int MinOffset { get { return Gaussian && FilterBW > 0 ? (int)Math.Ceiling(3 * Fs * Math.Sqrt(Math.Log(2)) / (Math.PI * FilterBW)) : 8; } }

        public void Reset()
        {
            Pulses.Clear();
            NewPulses = 0;
            m_lastFall = long.MinValue;
            m_nextStart = -1;
            Finished = FrequencyErrorValid = ChirpSlopeValid = false;
        }

        /// <summary>Finds and measures the pulses that start inside the window; returns false when none was found at all.</summary>
        public bool Analyze(VecCplx32* iq, long gulpStart, int winStart, int winLength)
        {
            int n = iq->Length;
            NewPulses = 0;
            Abort = false;
            double[] re = new double[n], im = new double[n];
            for (int k = 0; k < n; k++)
            {
                re[k] = iq->I[k];
                im[k] = iq->Q[k];
            }
            if (Gaussian && FilterBW > 0 && FilterBW < Fs)
            {
                Smooth(re, im);
            }
            if (ManualFreqMode && ManualFreq != 0)
            {
                for (int k = 0; k < n; k++)
                {
                    double ph = -2 * Math.PI * ManualFreq * (gulpStart + k) / Fs, c = Math.Cos(ph), s = Math.Sin(ph), r = re[k];
                    re[k] = r * c - im[k] * s;
                    im[k] = r * s + im[k] * c;
                }
            }
            double[] pw = new double[n], lev = new double[n], amp = new double[n];
            double max = 0;
            Intensity = new float[n];
            for (int k = 0; k < n; k++)
            {
                double m2 = re[k] * re[k] + im[k] * im[k];
                pw[k] = m2 / (2 * R);
                amp[k] = Math.Sqrt(m2);
                lev[k] = PowerLevels ? pw[k] : amp[k];
                Intensity[k] = (float)pw[k];
                max = Math.Max(max, pw[k]);
            }
            ThresholdW = max * Math.Pow(10, ThresholdDbc / 10);
            if (max == 0)
            {
                return false;
            }
            int dip = (int)Math.Round(MaxDip * Fs);
            bool any = false;
            m_nextStart = -1;
            int k0 = 0;
            while (k0 < n && !Abort)
            {
                while (k0 < n && pw[k0] < ThresholdW) k0++;
                if (k0 >= n) break;
                int a = k0, b = k0;
                while (true)
                {
                    while (b + 1 < n && pw[b + 1] >= ThresholdW) b++;
                    int c = b + 1;
                    while (c < n && pw[c] < ThresholdW && c - b <= dip) c++;
                    if (c < n && c - b <= dip && pw[c] >= ThresholdW) { b = c; continue; }
                    break;
                }
                k0 = b + 1;
                any = true;
                bool complete = a > 0 && b < n - 1;
                if (a < winStart || a >= winStart + winLength || gulpStart + a <= m_lastFall)
                {
                    continue;
                }
                if (!complete)
                {
                    // The fall lies past this gulp: the next gulp starts just before this pulse.
                    if (b == n - 1 && m_nextStart < 0) m_nextStart = gulpStart + Math.Max(0, a - MinOffset);
                    continue;
                }
                if (Pulses.Count >= MaxPulses) break;
                PulseResult p = new PulseResult { GulpStart = gulpStart, First = a, Last = b };
                Measure(p, re, im, pw, lev, amp);
                Pulses.Add(p);
                NewPulses++;
                m_lastFall = gulpStart + b;
                if (Pulses.Count > 1) Repetition(Pulses.Count - 2);
            }
            SyncRaw();
            return any;
        }

        /// <summary>Where the next gulp starts (absolute), or -1 when this gulp left nothing unfinished.</summary>
        public long NextStart { get { return m_nextStart; } }

        void Smooth(double[] re, double[] im)
        {
            double sigma = Fs * Math.Sqrt(Math.Log(2)) / (Math.PI * FilterBW);
            int half = MinOffset, n = re.Length;
            double[] w = new double[2 * half + 1];
            double sum = 0;
            for (int t = -half; t <= half; t++) sum += w[t + half] = Math.Exp(-0.5 * t * t / (sigma * sigma));
            double[] r = (double[])re.Clone(), q = (double[])im.Clone();
            for (int k = 0; k < n; k++)
            {
                double sr = 0, sq = 0;
                for (int t = -half; t <= half; t++)
                {
                    int j = Math.Min(n - 1, Math.Max(0, k + t));
                    sr += w[t + half] * r[j];
                    sq += w[t + half] * q[j];
                }
                re[k] = sr / sum;
                im[k] = sq / sum;
            }
        }

        /// <summary>Rising crossing of level nearest to sample a (backwards when a is above it, else forwards), interpolated.</summary>
        static double Up(double[] y, int a, double level)
        {
            int k = a;
            if (y[k] >= level)
            {
                while (k > 0 && y[k - 1] >= level) k--;
                if (k == 0) return double.NaN;
            }
            else
            {
                while (k < y.Length - 1 && y[k] < level) k++;
                if (y[k] < level) return double.NaN;
            }
            return k - 1 + (level - y[k - 1]) / (y[k] - y[k - 1]);
        }

        /// <summary>Falling crossing of level nearest to sample b, interpolated.</summary>
        static double Down(double[] y, int b, double level)
        {
            int k = b;
            if (y[k] >= level)
            {
                while (k < y.Length - 1 && y[k + 1] >= level) k++;
                if (k == y.Length - 1) return double.NaN;
            }
            else
            {
                while (k > 0 && y[k] < level) k--;
                if (y[k] < level) return double.NaN;
            }
            return k + (y[k] - level) / (y[k] - y[k + 1]);
        }

        static void Line(double[] y, int from, int to, out double a, out double b)
        {
            double sx = 0, sy = 0, sxx = 0, sxy = 0;
            int m = to - from + 1;
            for (int k = from; k <= to; k++)
            {
                sx += k; sy += y[k]; sxx += (double)k * k; sxy += k * y[k];
            }
            double d = m * sxx - sx * sx;
            b = d == 0 ? 0 : (m * sxy - sx * sy) / d;
            a = (sy - b * sx) / m;
        }

        void Measure(PulseResult p, double[] re, double[] im, double[] pw, double[] lev, double[] amp)
        {
            int a = p.First, b = p.Last;
            double top0 = 0;
            int q0 = a + (b - a) / 4, q1 = b - (b - a) / 4;
            for (int k = q0; k <= q1; k++) top0 += lev[k];
            top0 /= q1 - q0 + 1;
            double h0 = Up(lev, a, High * top0), h1 = Down(lev, b, High * top0);
            int t0 = double.IsNaN(h0) ? q0 : (int)Math.Ceiling(h0), t1 = double.IsNaN(h1) ? q1 : (int)Math.Floor(h1);
            if (t1 < t0) { t0 = q0; t1 = q1; }
            double la, lb;
            Line(lev, t0, t1, out la, out lb);
            double mean = 0;
            for (int k = t0; k <= t1; k++) mean += lev[k];
            mean /= t1 - t0 + 1;
            p.Top = mean;
            p.Left = AverageReference ? mean : la + lb * t0;
            p.Right = AverageReference ? mean : la + lb * t1;
            p.FitStart = la + lb * t0;
            p.FitEnd = la + lb * t1;
            p.TopStart = t0;
            p.TopEnd = t1;
            p.LevelsValid = t1 > t0;
            p.Rise50 = Up(lev, a, 0.5 * p.Left);
            p.Fall50 = Down(lev, b, 0.5 * p.Right);
            p.RiseL = Up(lev, a, Low * p.Left);
            p.RiseH = Up(lev, a, High * p.Left);
            p.FallH = Down(lev, b, High * p.Right);
            p.FallL = Down(lev, b, Low * p.Right);
            double ts = 1 / Fs;
            p.Set(PulseValue.Width, (p.Fall50 - p.Rise50) * ts, p.LevelsValid);
            p.Set(PulseValue.Rise, (p.RiseH - p.RiseL) * ts, p.LevelsValid);
            p.Set(PulseValue.Fall, (p.FallL - p.FallH) * ts, p.LevelsValid);
            p.Set(PulseValue.Time, p.Rise50, !double.IsNaN(p.Rise50));
            double peak = 0, on = 0;
            int non = 0;
            for (int k = a; k <= b; k++)
            {
                if (pw[k] > peak) { peak = pw[k]; p.XPeak = k; }
            }
            for (int k = (int)Math.Ceiling(p.Rise50); k <= p.Fall50; k++) { on += pw[k]; non++; }
            p.Set(PulseValue.Peak, peak, true);
            p.Set(PulseValue.AvgOn, non > 0 ? on / non : double.NaN, true);
            p.S[(int)PulseValue.AvgTx] = p.S[(int)PulseValue.RepInt] = p.S[(int)PulseValue.RepRate] = SinglePulseResultStateTag.Incomplete;
            p.S[(int)PulseValue.DutyPct] = p.S[(int)PulseValue.DutyRatio] = SinglePulseResultStateTag.Incomplete;

            // droop over the top (amplitude), ripple over its middle portion after the droop line is taken out
            double aa, ab;
            Line(amp, t0, t1, out aa, out ab);
            double ys = aa + ab * t0, ye = aa + ab * t1;
            p.Set(PulseValue.Droop, (ys - ye) / ys * 100, p.LevelsValid);
            p.Set(PulseValue.DroopDB, 20 * Math.Log10(ys / ye), p.LevelsValid);
            int len = t1 - t0, r0 = t0 + (int)(len * (1 - RipplePortion) / 2), r1 = t1 - (int)(len * (1 - RipplePortion) / 2);
            double amean = 0, umax = double.MinValue, umin = double.MaxValue;
            for (int k = r0; k <= r1; k++)
            {
                double d = amp[k] - (aa + ab * k);
                amean += amp[k];
                if (d > umax) { umax = d; p.XRippleU = k; }
                if (d < umin) { umin = d; p.XRippleL = k; }
            }
            amean /= r1 - r0 + 1;
            p.RippleU = amean + umax;
            p.RippleL = amean + umin;
            bool rv = p.LevelsValid && r1 > r0;
            p.Set(PulseValue.RippleV, (umax - umin) / amean * 100, rv);
            p.Set(PulseValue.RippleW, (p.RippleU * p.RippleU - p.RippleL * p.RippleL) / (amean * amean) * 100, rv);
            p.Set(PulseValue.RippleDB, 20 * Math.Log10(p.RippleU / p.RippleL), rv);

            // overshoot: the highest amplitude in the window after the rise, against the top
            double os = Up(lev, a, OverRef * p.Left) + OverStart * Fs, ol = OverAbsolute ? OverAbs * Fs : OverRel * (p.Fall50 - p.Rise50);
            double atop = Math.Sqrt(PowerLevels ? p.Left * 2 * R : p.Left * p.Left), omax = 0;
            for (int k = double.IsNaN(os) ? b + 1 : (int)Math.Ceiling(os); k <= Math.Min(b, os + ol); k++)
            {
                if (amp[k] > omax) { omax = amp[k]; p.XOvershoot = k; }
            }
            p.YOvershoot = omax;
            bool ov = p.LevelsValid && omax > 0 && !double.IsNaN(os);
            p.Set(PulseValue.OvershootV, (omax - atop) / atop * 100, ov);
            p.Set(PulseValue.OvershootW, (omax * omax - atop * atop) / (atop * atop) * 100, ov);
            p.Set(PulseValue.OvershootDB, 20 * Math.Log10(omax / atop), ov);
            Phase(p, re, im, lev);
        }

        void Phase(PulseResult p, double[] re, double[] im, double[] lev)
        {
            double s = Up(lev, p.First, FreqRef * p.Left) + FreqStart * Fs;
            double e = Down(lev, p.Last, FreqRef * p.Right);
            double l = FreqAbsolute && FreqAbs > 0 ? FreqAbs * Fs : FreqRel * (e - s);
            int k0 = (int)Math.Ceiling(s), k1 = Math.Min((int)Math.Floor(s + l), (int)Math.Floor(e));
            int m = k1 - k0 + 1;
            p.FreqValid = m >= 4 && !double.IsNaN(s);
            PulseValue[] fv = { PulseValue.RmsFreqErr, PulseValue.PkFreqErr, PulseValue.RmsPhaseErr, PulseValue.PkPhaseErr, PulseValue.FreqDev, PulseValue.PhaseDev, PulseValue.Freq, PulseValue.ChirpSlope };
            foreach (PulseValue v in fv) p.S[(int)v] = SinglePulseResultStateTag.Invalid;
            p.S[(int)PulseValue.PpPhase] = p.S[(int)PulseValue.PpFreq] = p.FreqValid ? SinglePulseResultStateTag.Incomplete : SinglePulseResultStateTag.Invalid;
            p.S[(int)PulseValue.IprLevel] = p.S[(int)PulseValue.IprOffset] = SinglePulseResultStateTag.Invalid;
            if (!p.FreqValid) return;
            p.FreqStart = k0;
            p.FreqEnd = k1;
            // unwrapped phase against time (s, from the window start), fitted by a line (CW) or a parabola (chirp)
            double[] ph = new double[m], t = new double[m];
            for (int j = 0; j < m; j++)
            {
                ph[j] = Math.Atan2(im[k0 + j], re[k0 + j]);
                if (j > 0) ph[j] += 2 * Math.PI * Math.Round((ph[j - 1] - ph[j]) / (2 * Math.PI));
                t[j] = j / Fs;
            }
            double[] c = Chirp ? (ManualChirp ? FitFixed(t, ph, Math.PI * ChirpSlopeSet) : MathNet.Numerics.Fit.Polynomial(t, ph, 2)) : MathNet.Numerics.Fit.Polynomial(t, ph, 1);
            double c2 = c.Length > 2 ? c[2] : 0, tm = t[m - 1] / 2;
            double f = (c[1] + 2 * c2 * tm) / (2 * Math.PI);
            p.Set(PulseValue.Freq, f, true);
            p.Set(PulseValue.ChirpSlope, c2 / Math.PI, Chirp);
            double tp = (p.Rise50 + PppOffset * Fs - k0) / Fs;
            p.PhaseAtPpp = c[0] + c[1] * tp + c2 * tp * tp;
            p.XPhase = k0 + tp * Fs;
            p.ChirpLength = t[m - 1];
            p.FreqDevV = new float[m];
            p.FreqErrV = new float[m];
            p.PhaseDevV = new float[m];
            p.PhaseErrV = new float[m];
            double rf = 0, rp = 0;
            p.PosFreqErr = p.PosPhaseErr = p.PosFreqDev = p.PosPhaseDev = double.MinValue;
            p.NegFreqErr = p.NegPhaseErr = p.NegFreqDev = p.NegPhaseDev = double.MaxValue;
            for (int j = 0; j < m; j++)
            {
                double fit = c[0] + c[1] * t[j] + c2 * t[j] * t[j];
                double pe = (ph[j] - fit) * 180 / Math.PI;
                double pd = (ph[j] - c[0] - 2 * Math.PI * f * (t[j] - 0)) * 180 / Math.PI;
                double fi = j == 0 ? (ph[1] - ph[0]) * Fs / (2 * Math.PI) : (ph[j] - ph[j - 1]) * Fs / (2 * Math.PI);
                double tj = j == 0 ? 0.5 / Fs : t[j] - 0.5 / Fs;
                double fd = fi - f, fe = fi - (c[1] + 2 * c2 * tj) / (2 * Math.PI);
                p.PhaseErrV[j] = (float)pe;
                p.PhaseDevV[j] = (float)pd;
                p.FreqErrV[j] = (float)fe;
                p.FreqDevV[j] = (float)fd;
                rf += fe * fe;
                rp += pe * pe;
                if (fe > p.PosFreqErr) { p.PosFreqErr = fe; p.XPosFreqErr = k0 + j; }
                if (fe < p.NegFreqErr) { p.NegFreqErr = fe; p.XNegFreqErr = k0 + j; }
                if (pe > p.PosPhaseErr) { p.PosPhaseErr = pe; p.XPosPhaseErr = k0 + j; }
                if (pe < p.NegPhaseErr) { p.NegPhaseErr = pe; p.XNegPhaseErr = k0 + j; }
                p.PosFreqDev = Math.Max(p.PosFreqDev, fd);
                p.NegFreqDev = Math.Min(p.NegFreqDev, fd);
                p.PosPhaseDev = Math.Max(p.PosPhaseDev, pd);
                p.NegPhaseDev = Math.Min(p.NegPhaseDev, pd);
            }
            p.Set(PulseValue.RmsFreqErr, Math.Sqrt(rf / m), true);
            p.Set(PulseValue.PkFreqErr, Math.Max(p.PosFreqErr, -p.NegFreqErr), true);
            p.Set(PulseValue.RmsPhaseErr, Math.Sqrt(rp / m), true);
            p.Set(PulseValue.PkPhaseErr, Math.Max(p.PosPhaseErr, -p.NegPhaseErr), true);
            p.Set(PulseValue.FreqDev, p.PosFreqDev - p.NegFreqDev, true);
            p.Set(PulseValue.PhaseDev, p.PosPhaseDev - p.NegPhaseDev, true);
            double si = Up(lev, p.First, IprRef * p.Left) + IprStart * Fs;
            double li = IprAbsolute && IprAbs > 0 ? IprAbs * Fs : IprRel * (Down(lev, p.Last, IprRef * p.Right) - si);
            int i0 = (int)Math.Ceiling(si), i1 = (int)Math.Floor(si + li);
            if (Chirp && i1 - i0 >= 4 && i1 - i0 < 4096) Ipr(p, re, im, i0, i1 - i0 + 1, k0, c);
        }

        static double[] FitFixed(double[] t, double[] ph, double c2)
        {
            double[] r = new double[t.Length];
            for (int j = 0; j < t.Length; j++) r[j] = ph[j] - c2 * t[j] * t[j];
            double[] c = MathNet.Numerics.Fit.Polynomial(t, r, 1);
            return new[] { c[0], c[1], c2 };
        }

        /// <summary>Impulse response: the pulse compressed by a filter matched to its fitted chirp; peak sidelobe outside the mainlobe.</summary>
        void Ipr(PulseResult p, double[] re, double[] im, int k0, int m, int kf, double[] c)
        {
            int n = 2 * m - 1;
            double[] mag = new double[n];
            double c2 = c[2], peak = 0;
            int ip = 0;
            for (int lag = -(m - 1); lag <= m - 1; lag++)
            {
                double sr = 0, si = 0;
                for (int j = Math.Max(0, lag); j < Math.Min(m, m + lag); j++)
                {
                    double tr = (k0 + j - lag - kf) / Fs, ph = c[1] * tr + c2 * tr * tr;
                    double rr = Math.Cos(ph), ri = -Math.Sin(ph), a = IprAmpCorrection ? Math.Sqrt(re[k0 + j] * re[k0 + j] + im[k0 + j] * im[k0 + j]) : 1;
                    a = a > 0 ? a : 1;
                    sr += (re[k0 + j] * rr - im[k0 + j] * ri) / a;
                    si += (re[k0 + j] * ri + im[k0 + j] * rr) / a;
                }
                mag[lag + m - 1] = Math.Sqrt(sr * sr + si * si);
                if (mag[lag + m - 1] > peak) { peak = mag[lag + m - 1]; ip = lag + m - 1; }
            }
            int l = ip, r = ip, keep = (int)Math.Round(IprKeepOut * Fs);
            while (l > 0 && mag[l - 1] < mag[l]) l--;
            while (r < n - 1 && mag[r + 1] < mag[r]) r++;
            l = Math.Min(l, ip - keep);
            r = Math.Max(r, ip + keep);
            double side = 0;
            int isd = -1;
            for (int k = 0; k < n; k++)
            {
                if ((k < l || k > r) && mag[k] > side) { side = mag[k]; isd = k; }
            }
            p.IprV = new float[n];
            for (int k = 0; k < n; k++) p.IprV[k] = (float)(20 * Math.Log10(Math.Max(mag[k], 1e-30) / peak));
            p.IprValid = isd >= 0 && peak > 0;
            p.XMainlobe = ip - (m - 1);
            p.ChirpLength = m / Fs;
            p.YMainlobe = 0;
            p.XSidelobe = isd - (m - 1);
            p.Set(PulseValue.IprLevel, p.IprValid ? 20 * Math.Log10(side / peak) : 0, p.IprValid);
            p.Set(PulseValue.IprOffset, (isd - ip) / Fs, p.IprValid);
        }

        /// <summary>Repetition results of pulse i, now that pulse i + 1 is known (rise to rise).</summary>
        void Repetition(int i)
        {
            PulseResult p = Pulses[i], q = Pulses[i + 1];
            double pri = (q.GulpStart + q.Rise50 - p.GulpStart - p.Rise50) / Fs;
            bool ok = p.LevelsValid && q.LevelsValid && pri > 0;
            p.Set(PulseValue.RepInt, pri, ok);
            p.Set(PulseValue.RepRate, 1 / pri, ok);
            double w = p.V[(int)PulseValue.Width];
            p.Set(PulseValue.DutyRatio, w / pri, ok);
            p.Set(PulseValue.DutyPct, 100 * w / pri, ok);
            p.Set(PulseValue.AvgTx, p.V[(int)PulseValue.AvgOn] * w / pri, ok);
        }

        /// <summary>Ends the analysis: the last pulse has no repetition, the train frequency, chirp slope and pulse-to-pulse results are set.</summary>
        public void Finish()
        {
            if (Pulses.Count > 0)
            {
                PulseResult last = Pulses[Pulses.Count - 1];
                foreach (PulseValue v in new[] { PulseValue.AvgTx, PulseValue.RepInt, PulseValue.RepRate, PulseValue.DutyPct, PulseValue.DutyRatio })
                {
                    last.S[(int)v] = SinglePulseResultStateTag.Invalid;
                }
            }
            double f = 0, cs = 0;
            int nf = 0;
            foreach (PulseResult p in Pulses)
            {
                if (p.FreqValid) { f += p.V[(int)PulseValue.Freq]; cs += p.V[(int)PulseValue.ChirpSlope]; nf++; }
            }
            FrequencyErrorValid = nf > 0 || ManualFreqMode;
            FrequencyError = (nf > 0 ? f / nf : 0) + (ManualFreqMode ? ManualFreq : 0);
            ChirpSlopeValid = Chirp && (nf > 0 || ManualChirp);
            EstimatedChirpSlope = ManualChirp ? ChirpSlopeSet : nf > 0 ? cs / nf : 0;
            PulseResult first = Pulses.Find(x => x.FreqValid);
            double fc = nf > 0 ? f / nf : 0;
            foreach (PulseResult p in Pulses)
            {
                if (!p.FreqValid) continue;
                double dt = (p.GulpStart + p.XPhase - first.GulpStart - first.XPhase) / Fs;
                double d = p.PhaseAtPpp - first.PhaseAtPpp - 2 * Math.PI * fc * dt;
                d = Math.IEEERemainder(d, 2 * Math.PI);
                p.Set(PulseValue.PpPhase, d * 180 / Math.PI, true);
                p.Set(PulseValue.PpFreq, p.V[(int)PulseValue.Freq] - first.V[(int)PulseValue.Freq], true);
            }
            Finished = true;
            SyncRaw();
        }

        /// <summary>Min, max and mean of a value over the pulses where it is valid, and the FFT magnitude of its trend (mean removed).</summary>
        public int Statistics(PulseValue v, out float min, out float max, out float avg, VecReal32* fft)
        {
            List<double> x = new List<double>();
            foreach (PulseResult p in Pulses)
            {
                if (p.S[(int)v] == SinglePulseResultStateTag.Valid) x.Add(p.V[(int)v]);
            }
            min = max = avg = 0;
            if (x.Count > 0)
            {
                double s = 0, lo = double.MaxValue, hi = double.MinValue;
                foreach (double y in x) { s += y; lo = Math.Min(lo, y); hi = Math.Max(hi, y); }
                min = (float)lo; max = (float)hi; avg = (float)(s / x.Count);
            }
            int n = 2;
            while (n < x.Count) n *= 2;
            System.Numerics.Complex[] c = new System.Numerics.Complex[n];
            for (int k = 0; k < x.Count; k++) c[k] = x[k] - avg;
            MathNet.Numerics.IntegralTransforms.Fourier.Forward(c, MathNet.Numerics.IntegralTransforms.FourierOptions.NoScaling);
            VecReal32.Resize(fft, n / 2);
            for (int k = 0; k < n / 2; k++) fft->Data[k] = (float)(c[k].Magnitude * (k == 0 ? 1 : 2) / Math.Max(1, x.Count));
            return x.Count;
        }

        /// <summary>Mean repetition rate of the train (Hz), 0 when no interval is known.</summary>
        public float AverageRepRate()
        {
            float min, max, avg;
            VecReal32* v = VecReal32.New(0);
            int n = Statistics(PulseValue.RepRate, out min, out max, out avg, v);
            VecReal32.Delete(v);
            return n > 0 ? avg : 0;
        }

        void SyncRaw()
        {
            if (Pulses.Count > m_rawCapacity)
            {
                m_rawCapacity = Math.Max(Pulses.Count, 2 * m_rawCapacity);
                Raw = (SinglePulse*)Reallocate(Raw, (long)m_rawCapacity * sizeof(SinglePulse));
            }
            for (int i = 0; i < Pulses.Count; i++)
            {
                PulseResult p = Pulses[i];
                SinglePulse* r = Raw + i;
                *r = default(SinglePulse);
                r->State = p.LevelsValid ? SinglePulseResultStateTag.Valid : SinglePulseResultStateTag.Invalid;
                r->AverageReference = (float)p.Top;
                r->SampleIndex = p.First;
                r->IndividualReferenceValid = (sbyte)(p.LevelsValid ? 1 : 0);
                r->LeftReference = (float)p.Left;
                r->RightReference = (float)p.Right;
            }
        }

        public void Free()
        {
            DSPL.Free(Raw);
            Raw = null;
            m_rawCapacity = 0;
        }
    }
}
