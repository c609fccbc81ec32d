// Stands in for the signal-versus-time part of the native DSP library DSPL: software zero span
// (magnitude through a Gaussian RBW filter), instantaneous frequency/phase, cubic Hermite interpolation.
using System;

public static unsafe partial class DSPL
{
    /// <summary>Gaussian low-pass with the given -3 dB (two-sided) bandwidth at rate fs, unity DC gain.</summary>
    public static float[] GaussianFilter(double bw3dB, double fs)
    {
        double sigmaF = (bw3dB / 2) / Math.Sqrt(Math.Log(2));
        double sigmaT = fs / (2 * Math.PI * sigmaF);
        int half = (int)Math.Ceiling(4 * sigmaT);
        float[] h = new float[2 * half + 1];
        double sum = 0;
        for (int k = -half; k <= half; k++)
        {
            sum += h[k + half] = (float)Math.Exp(-0.5 * k * k / (sigmaT * sigmaT));
        }
        for (int k = 0; k < h.Length; k++)
        {
            h[k] = (float)(h[k] / sum);
        }
        return h;
    }

    public struct SWZeroSpan
    {
        public IntPtr Engine;

        /// <summary>Output rate is at least this many RBWs.</summary>
        public const double RatePerRbw = 4.0;

        public static double GetMaxRBW(double sampleFreq, double maxSampleFreq)
        {
            return Math.Min(sampleFreq, maxSampleFreq) / RatePerRbw;
        }

        public static double GetMaxRBW(double maxSampleFreq)
        {
            return maxSampleFreq / RatePerRbw;
        }

        /// <summary>Power-of-two decimation of maxFs keeping at least RatePerRbw samples per RBW.</summary>
        public static void GetDecimationRate(double maxFs, double maxSpan, double rbw, out long decimation, out double minFs, out double fs)
        {
            minFs = rbw * RatePerRbw;
            decimation = 1;
            while (maxFs / (decimation * 2) >= minFs)
            {
                decimation *= 2;
            }
            fs = maxFs / decimation;
        }

        /// <summary>Zero span without filter (span mode): magnitude of each sample.</summary>
        public static SWZeroSpan* New()
        {
            return Create<SWZeroSpan>(new ZeroSpanEngine());
        }

        /// <summary>Zero span with a Gaussian RBW filter on data at maxFs/decimation, followed by software decimation.</summary>
        public static SWZeroSpan* New(double maxFs, double rbw, long decimation, out double outFs, out int precharge)
        {
            ZeroSpanEngine e = new ZeroSpanEngine();
            double inFs = maxFs / decimation;
            double minFs;
            long swDecimation;
            GetDecimationRate(inFs, 0, rbw, out swDecimation, out minFs, out outFs);
            e.Filter = GaussianFilter(rbw, inFs);
            e.Decimation = (int)swDecimation;
            precharge = e.Filter.Length / 2;
            return Create<SWZeroSpan>(e);
        }

        /// <summary>Magnitude of the (filtered) IQ in dBm, or in W when linear is set.</summary>
        public static void Apply(SWZeroSpan* p, VecCplx32* iq, VecReal32* output, bool linear)
        {
            ZeroSpanEngine e = Engine<ZeroSpanEngine>(p);
            float[] h = e.Filter ?? new float[] { 1f };
            int d = e.Filter == null ? 1 : e.Decimation;
            int n = iq->Length < h.Length ? 0 : (iq->Length - h.Length) / d + 1;
            VecReal32.Resize(output, n);
            for (int k = 0; k < n; k++)
            {
                double re = 0, im = 0;
                float* i = iq->I + k * d, q = iq->Q + k * d;
                for (int t = 0; t < h.Length; t++)
                {
                    re += h[t] * i[t];
                    im += h[t] * q[t];
                }
                double w = (re * re + im * im) / (2 * R);
                output->Data[k] = (float)(linear ? w : Watt2dBm(Math.Max(w, 1e-30)));
            }
        }
    }

    public sealed class ZeroSpanEngine
    {
        public float[] Filter;
        public int Decimation = 1;
    }

    public struct InstantVectorMeas
    {
        public IntPtr Engine;

        public static InstantVectorMeas* New() { return Create<InstantVectorMeas>(new object()); }

        /// <summary>Instantaneous frequency (Hz) from the phase step between neighbouring samples; the first repeats the second.</summary>
        public static void Frequency(VecCplx32* iq, VecReal32* output, double fs)
        {
            int n = iq->Length;
            VecReal32.Resize(output, n);
            for (int k = 1; k < n; k++)
            {
                double re = iq->I[k] * iq->I[k - 1] + iq->Q[k] * iq->Q[k - 1];
                double im = iq->Q[k] * iq->I[k - 1] - iq->I[k] * iq->Q[k - 1];
                output->Data[k] = (float)(Math.Atan2(im, re) * fs / (2 * Math.PI));
            }
            if (n > 0)
            {
                output->Data[0] = n > 1 ? output->Data[1] : 0f;
            }
        }

        /// <summary>Phase in degrees, wrapped to +-180 or unwrapped.</summary>
        public static void Phase(VecCplx32* iq, VecReal32* output, bool unwrap)
        {
            int n = iq->Length;
            VecReal32.Resize(output, n);
            double last = 0, turns = 0;
            for (int k = 0; k < n; k++)
            {
                double ph = Math.Atan2(iq->Q[k], iq->I[k]) * 180.0 / Math.PI;
                if (unwrap && k > 0)
                {
                    if (ph - last > 180) turns -= 360;
                    else if (ph - last < -180) turns += 360;
                }
                last = ph;
                output->Data[k] = (float)(unwrap ? ph + turns : ph);
            }
        }
    }

    public struct CubicHermiteInterpolation
    {
        public IntPtr Engine;

        public static CubicHermiteInterpolation* New() { return Create<CubicHermiteInterpolation>(new object()); }

        /// <summary>Cubic Hermite through (x, y) with finite-difference slopes, evaluated at xo; outside the ends the end cubics extend.</summary>
        public static void Interpolate(double[] x, double[] y, double[] xo, double[] yo)
        {
            int n = x.Length;
            int seg = 0;
            for (int j = 0; j < xo.Length; j++)
            {
                double t = xo[j];
                if (n < 2)
                {
                    yo[j] = n == 1 ? y[0] : 0;
                    continue;
                }
                if (seg > n - 2 || t < x[seg]) seg = 0;
                while (seg < n - 2 && t > x[seg + 1]) seg++;
                yo[j] = Hermite(x, y, seg, t);
            }
        }

        static double Slope(double[] x, double[] y, int k)
        {
            int a = Math.Max(k - 1, 0), b = Math.Min(k + 1, x.Length - 1);
            return (y[b] - y[a]) / (x[b] - x[a]);
        }

        static double Hermite(double[] x, double[] y, int k, double t)
        {
            double h = x[k + 1] - x[k], s = (t - x[k]) / h;
            double s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * y[k] + (s3 - 2 * s2 + s) * h * Slope(x, y, k)
                + (-2 * s3 + 3 * s2) * y[k + 1] + (s3 - s2) * h * Slope(x, y, k + 1);
        }

        /// <summary>
        /// Evenly spaced samples (spacing increment) shifted by offset: output[k - 1] is the value at
        /// sample k plus offset, for k from pos + 1 to pos + count - 2.
        /// </summary>
        public static void InterpolateShift(float* input, int inputLength, float* output, int pos, int count, double increment, double offset)
        {
            double shift = offset / increment;
            for (int k = pos + 1; k < pos + count - 1 && k < inputLength; k++)
            {
                double p = k + shift;
                int i = (int)Math.Floor(p);
                i = Math.Max(0, Math.Min(i, inputLength - 2));
                double s = p - i, s2 = s * s, s3 = s2 * s;
                double m0 = 0.5 * (input[Math.Min(i + 1, inputLength - 1)] - input[Math.Max(i - 1, 0)]);
                double m1 = 0.5 * (input[Math.Min(i + 2, inputLength - 1)] - input[i]);
                output[k - 1] = (float)((2 * s3 - 3 * s2 + 1) * input[i] + (s3 - 2 * s2 + s) * m0 + (-2 * s3 + 3 * s2) * input[i + 1] + (s3 - s2) * m1);
            }
        }
    }
}
