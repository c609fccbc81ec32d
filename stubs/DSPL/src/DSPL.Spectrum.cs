// Stands in for the spectrum part of the native DSP library DSPL: RBW windows, the stepped FFT
// spectrum with its detectors, CISPR bands and the quasi-peak detector.
using System;
using System.Collections.Generic;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;

public static unsafe partial class DSPL
{
    #region windows (the RBW filter)

    static readonly Dictionary<WindowType, double> s_widthInBins = new Dictionary<WindowType, double>();

    /// <summary>Window of n points. Chebyshev is approximated by the four-term minimum side-lobe window.</summary>
    public static double[] MakeWindow(WindowType type, int n)
    {
        double[] w = new double[n];
        for (int i = 0; i < n; i++)
        {
            double u = n > 1 ? (double)i / (n - 1) : 0.5;
            double x = 2.0 * Math.PI * u;
            switch (type)
            {
                case WindowType.Hann: w[i] = 0.5 - 0.5 * Math.Cos(x); break;
                case WindowType.Hamming: w[i] = 0.54 - 0.46 * Math.Cos(x); break;
                case WindowType.Blackman: w[i] = 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x); break;
                case WindowType.BlackmanHarris: w[i] = 0.42323 - 0.49755 * Math.Cos(x) + 0.07922 * Math.Cos(2 * x); break;
                case WindowType.FourTermMinimumSidelobe:
                case WindowType.Chebyshev:
                    w[i] = 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x); break;
                case WindowType.Flattop:
                    w[i] = 0.21557895 - 0.41663158 * Math.Cos(x) + 0.277263158 * Math.Cos(2 * x) - 0.083578947 * Math.Cos(3 * x) + 0.006947368 * Math.Cos(4 * x); break;
                case WindowType.Gaussian:
                case WindowType.CISPR:
                case WindowType.Mil6dB:
                    w[i] = Math.Exp(-0.5 * Math.Pow((u - 0.5) / 0.14, 2)); break;
                case WindowType.Kaiser:
                    w[i] = MathNet.Numerics.SpecialFunctions.BesselI0(12.0 * Math.Sqrt(Math.Max(0, 1 - Math.Pow(2 * u - 1, 2)))) / MathNet.Numerics.SpecialFunctions.BesselI0(12.0); break;
                case WindowType.Barlett:
                case WindowType.Triangular: w[i] = 1 - Math.Abs(2 * u - 1); break;
                case WindowType.Tukey: w[i] = u < 0.25 ? 0.5 - 0.5 * Math.Cos(4 * Math.PI * u) : u > 0.75 ? 0.5 - 0.5 * Math.Cos(4 * Math.PI * (1 - u)) : 1; break;
                default: w[i] = 1; break;
            }
        }
        return w;
    }

    /// <summary>True where the RBW is the -6 dB width (CISPR and MIL filters), else it is the -3 dB width.</summary>
    public static bool Is6dBWindow(WindowType type)
    {
        return type == WindowType.CISPR || type == WindowType.Mil6dB;
    }

    /// <summary>Full RBW width of the window in FFT bins of 1/N, measured on its transform.</summary>
    public static double WindowWidthInBins(WindowType type)
    {
        lock (s_widthInBins)
        {
            double width;
            if (!s_widthInBins.TryGetValue(type, out width))
            {
                const int n = 512;
                double[] w = MakeWindow(type, n);
                double level = Is6dBWindow(type) ? 0.25 : 0.5;
                Func<double, double> gain = f =>
                {
                    double re = 0, im = 0, g0 = 0;
                    for (int i = 0; i < n; i++)
                    {
                        re += w[i] * Math.Cos(2 * Math.PI * f * i / n);
                        im -= w[i] * Math.Sin(2 * Math.PI * f * i / n);
                        g0 += w[i];
                    }
                    return (re * re + im * im) / (g0 * g0);
                };
                double lo = 0, hi = 8;
                for (int k = 0; k < 40; k++)
                {
                    double mid = 0.5 * (lo + hi);
                    if (gain(mid) > level) lo = mid; else hi = mid;
                }
                width = lo + hi;
                s_widthInBins[type] = width;
            }
            return width;
        }
    }

    /// <summary>Window length giving the requested RBW at sample rate fs; actualRbw is the width it really gives.</summary>
    public static int RbwWindowLength(WindowType type, double fs, double rbw, out double actualRbw)
    {
        double k = WindowWidthInBins(type);
        int n = (int)Math.Max(8, Math.Round(k * fs / rbw));
        actualRbw = k * fs / n;
        return n;
    }

    /// <summary>Power spectrum (W, peak-volt IQ on 50 ohm) of the windowed samples, fft length m, bins in frequency order from -fs/2.</summary>
    public static double[] PowerSpectrum(float* i, float* q, int n, double[] window, int m)
    {
        Complex[] x = new Complex[m];
        double sum = 0;
        for (int k = 0; k < window.Length; k++)
        {
            sum += window[k];
            if (k < n)
            {
                x[k] = new Complex(i[k] * window[k], q[k] * window[k]);
            }
        }
        Fourier.Forward(x, FourierOptions.Matlab);
        double[] p = new double[m];
        double scale = 1.0 / (sum * sum * 2.0 * R);
        for (int k = 0; k < m; k++)
        {
            Complex c = x[(k + m / 2) % m];
            p[k] = (c.Real * c.Real + c.Imaginary * c.Imaginary) * scale;
        }
        return p;
    }

    #endregion

    #region CISPR

    /// <summary>CISPR 16 band at a frequency: 6 dB bandwidth and quasi-peak charge/discharge time constants.</summary>
    public static void CISPRBand(double f, out double rbw6dB, out double chargeTime, out double dischargeTime)
    {
        if (f < 150e3) { rbw6dB = 200; chargeTime = 45e-3; dischargeTime = 500e-3; }
        else if (f < 30e6) { rbw6dB = 9e3; chargeTime = 1e-3; dischargeTime = 160e-3; }
        else if (f < 1e9) { rbw6dB = 120e3; chargeTime = 1e-3; dischargeTime = 550e-3; }
        else { rbw6dB = 1e6; chargeTime = 1e-3; dischargeTime = 550e-3; }
    }

    public struct CISPRDetector
    {
        public IntPtr Engine;

        /// <summary>6 dB RBW for a CISPR detector: the band's own for quasi-peak, the band's up to ten times it for the others.</summary>
        public static void Get6dBBW(double f, DetectorType detector, out double auto, out double min, out double max)
        {
            double c, d;
            CISPRBand(f, out auto, out c, out d);
            min = auto;
            max = detector == DetectorType.CISPRQPk ? auto : auto * 10;
        }

        /// <summary>Observation time per piece (the discharge time constant) and the number of pieces to combine.</summary>
        public static void GetAcqParameters(double f, double rbw, int simulatedAcqs, out double t2, out int pieces)
        {
            double r, c;
            CISPRBand(f, out r, out c, out t2);
            pieces = Math.Max(1, simulatedAcqs);
        }
    }

    #endregion

    #region stepped spectrum

    public struct Segment
    {
        public double Center, Span, SegmentCenter, SegmentSpan;
        public int Samples, Points, Offset;
    }

    public struct SteppedSpectrum
    {
        public IntPtr Engine;

        public static SteppedSpectrum* New() { return Create<SteppedSpectrum>(new SpectrumEngine()); }

        public static Segment[] Initialize(SteppedSpectrum* p, double center, double span, double rbw, WindowType window, int tracePoints,
            double acqSpan, double fs, DetectorType detector, int samplesPerTune, out double actualRbw)
        {
            return Engine<SpectrumEngine>(p).Plan(center, span, rbw, window, tracePoints, acqSpan, fs, detector, samplesPerTune, out actualRbw);
        }

        /// <summary>Full-resolution spectrum of one frame of a segment, kept for the detector calls.</summary>
        public static void ComputeFrame(SteppedSpectrum* p, int segment, VecCplx32* iq)
        {
            Engine<SpectrumEngine>(p).ComputeFrame(segment, iq);
        }

        /// <summary>Folds the last frame into the segment's detector state; frame 0 of piece 0 starts it anew.</summary>
        public static void Detect(SteppedSpectrum* p, int segment, int frame, int piece, DetectorType detector)
        {
            Engine<SpectrumEngine>(p).Detect(segment, frame, piece, detector);
        }

        /// <summary>The segment's detected trace in dBm.</summary>
        public static void Finalize(SteppedSpectrum* p, int segment, DetectorType detector, VecReal32* outDbm)
        {
            Engine<SpectrumEngine>(p).Finish(segment, detector, outDbm);
        }

        /// <summary>Keeps the largest of each factor points (in place allowed); returns the new length.</summary>
        public static int Decimate(VecReal32* v, int factor)
        {
            int n = v->Length / factor;
            for (int j = 0; j < n; j++)
            {
                float m = float.MinValue;
                for (int k = 0; k < factor; k++)
                {
                    m = Math.Max(m, v->Data[j * factor + k]);
                }
                v->Data[j] = m;
            }
            v->Length = n;
            return n;
        }
    }

    public sealed class SpectrumEngine
    {
        double m_center, m_span, m_fs, m_rbw;
        int m_tracePoints, m_fftLength;
        double[] m_window;
        Segment[] m_segments;
        double[] m_frame;
        double[][] m_acc;
        int[] m_count;

        public Segment[] Plan(double center, double span, double rbw, WindowType window, int tracePoints, double acqSpan, double fs,
            DetectorType detector, int samplesPerTune, out double actualRbw)
        {
            m_center = center;
            m_span = span;
            m_fs = fs;
            m_tracePoints = Math.Max(1, tracePoints);
            int n = RbwWindowLength(window, fs, rbw, out actualRbw);
            if (samplesPerTune > 0 && samplesPerTune < n)
            {
                n = samplesPerTune;
                actualRbw = WindowWidthInBins(window) * fs / n;
            }
            m_rbw = actualRbw;
            m_window = MakeWindow(window, n);
            double pointSpacing = span > 0 && m_tracePoints > 1 ? span / (m_tracePoints - 1) : actualRbw;
            double binWanted = Math.Min(actualRbw / 8, pointSpacing);
            m_fftLength = 16;
            while (m_fftLength < n || (fs / m_fftLength > binWanted && m_fftLength < (1 << 22)))
            {
                m_fftLength *= 2;
            }
            int nSeg = acqSpan > 0 && span > acqSpan ? (int)Math.Ceiling(span / acqSpan) : 1;
            m_segments = new Segment[nSeg];
            m_acc = new double[nSeg][];
            m_count = new int[nSeg];
            for (int k = 0; k < nSeg; k++)
            {
                int offset = (int)Math.Round((double)k * m_tracePoints / nSeg);
                int next = (int)Math.Round((double)(k + 1) * m_tracePoints / nSeg);
                Segment s = new Segment();
                s.SegmentSpan = span / nSeg;
                s.SegmentCenter = center - span / 2 + (k + 0.5) * s.SegmentSpan;
                s.Center = s.SegmentCenter;
                s.Span = nSeg == 1 ? Math.Max(span, acqSpan) : acqSpan;
                s.Samples = n;
                s.Points = next - offset;
                s.Offset = offset;
                m_segments[k] = s;
            }
            return m_segments;
        }

        public void ComputeFrame(int segment, VecCplx32* iq)
        {
            m_frame = PowerSpectrum(iq->I, iq->Q, Math.Min(iq->Length, m_window.Length), m_window, m_fftLength);
        }

        /// <summary>One frame reduced to the segment's trace points with the detector (W per point).</summary>
        double[] Reduce(int segment, DetectorType detector)
        {
            Segment s = m_segments[segment];
            double[] r = new double[s.Points];
            double step = m_tracePoints > 1 ? m_span / (m_tracePoints - 1) : 0;
            double bin = m_fs / m_fftLength;
            for (int j = 0; j < s.Points; j++)
            {
                double f = m_center - m_span / 2 + (s.Offset + j) * step - s.Center;
                int lo = (int)Math.Ceiling((f - step / 2) / bin + m_fftLength / 2);
                int hi = (int)Math.Floor((f + step / 2) / bin + m_fftLength / 2 - 1e-9);
                int nearest = (int)Math.Round(f / bin + m_fftLength / 2);
                lo = Math.Max(lo, 0);
                hi = Math.Min(hi, m_fftLength - 1);
                bool max = detector == DetectorType.Max || detector == DetectorType.MaxMin || detector == DetectorType.CISPRPk || (detector == DetectorType.Rosenfell && j % 2 == 0);
                bool min = detector == DetectorType.Min || (detector == DetectorType.Rosenfell && j % 2 == 1);
                bool avg = detector == DetectorType.Average || detector == DetectorType.RMS;
                if (lo > hi || !(max || min || avg))
                {
                    r[j] = nearest >= 0 && nearest < m_fftLength ? m_frame[nearest] : 0;
                    continue;
                }
                double v = max ? 0 : min ? double.MaxValue : 0;
                for (int k = lo; k <= hi; k++)
                {
                    v = max ? Math.Max(v, m_frame[k]) : min ? Math.Min(v, m_frame[k]) : v + m_frame[k];
                }
                r[j] = avg ? v / (hi - lo + 1) : v;
            }
            return r;
        }

        public void Detect(int segment, int frame, int piece, DetectorType detector)
        {
            double[] r = Reduce(segment, detector);
            double[] acc = m_acc[segment];
            if (acc == null || (frame == 0 && piece == 0) || acc.Length != r.Length)
            {
                m_acc[segment] = r;
                m_count[segment] = 1;
                if (detector == DetectorType.CISPRAvg)
                {
                    for (int j = 0; j < r.Length; j++) r[j] = Math.Sqrt(r[j]);
                }
                return;
            }
            int count = ++m_count[segment];
            double dt = m_window.Length / m_fs, charge, discharge, bw;
            CISPRBand(m_center, out bw, out charge, out discharge);
            for (int j = 0; j < r.Length; j++)
            {
                bool useMax = detector == DetectorType.Max || detector == DetectorType.MaxMin || detector == DetectorType.CISPRPk || (detector == DetectorType.Rosenfell && j % 2 == 0);
                bool useMin = detector == DetectorType.Min || (detector == DetectorType.Rosenfell && j % 2 == 1);
                switch (detector)
                {
                    case DetectorType.Average:
                    case DetectorType.RMS:
                        acc[j] += (r[j] - acc[j]) / count;
                        break;
                    case DetectorType.CISPRAvg:
                        acc[j] += (Math.Sqrt(r[j]) - acc[j]) / count;
                        break;
                    case DetectorType.CISPRQPk:
                        {
                            // acc holds power; the weighting works on the envelope voltage.
                            double v = Math.Sqrt(r[j]), q = Math.Sqrt(acc[j]);
                            q += v > q ? (v - q) * (1 - Math.Exp(-dt / charge)) : -q * (1 - Math.Exp(-dt / discharge));
                            acc[j] = q * q;
                        }
                        break;
                    case DetectorType.Sample:
                        acc[j] = r[j];
                        break;
                    default:
                        acc[j] = useMax ? Math.Max(acc[j], r[j]) : useMin ? Math.Min(acc[j], r[j]) : r[j];
                        break;
                }
            }
        }

        public void Finish(int segment, DetectorType detector, VecReal32* outDbm)
        {
            double[] acc = m_acc[segment] ?? new double[m_segments[segment].Points];
            VecReal32.Resize(outDbm, acc.Length);
            for (int j = 0; j < acc.Length; j++)
            {
                double w = detector == DetectorType.CISPRAvg ? acc[j] * acc[j] : acc[j];
                outDbm->Data[j] = (float)Watt2dBm(Math.Max(w, 1e-30));
            }
        }
    }

    #endregion
}
