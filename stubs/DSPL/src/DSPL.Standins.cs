// Stands in for the parts of the native DSP library DSPL whose engines are not rebuilt here: the
// wrappers of hardware normalization, dither detection, CW amplitude estimation, DPX support,
// digital zoom, audio demodulation and the IQT reader are reached by no job, and OBW and phase noise
// have no measurement that calls them. Here they are only the types the wrappers compile against.
using System;
using System.Runtime.InteropServices;

public static unsafe partial class DSPL
{
    public struct IFNormalization { public IntPtr Engine; }
    public struct HiResIFNormalization { public IntPtr Engine; }
    public struct HiResLFNormalization { public IntPtr Engine; }
    public struct LFNormalization { public IntPtr Engine; }
    public struct WidebandIFNormalization { public IntPtr Engine; }
    public struct NarrowbandIFNormalization { public IntPtr Engine; }
    public struct WidebandPingPongNormalization { public IntPtr Engine; }
    public struct DitherSignalDetector { public IntPtr Engine; }
    public struct CWSignalAmplitudeEstimator { public IntPtr Engine; }
    public struct LancerDpsaSupport { public IntPtr Engine; }
    public struct EastwoodDPXSupport { public IntPtr Engine; }
    public struct DigitalZoom { public IntPtr Engine; }
    public struct IQTReader { public IntPtr Engine; }
    public struct RBWFilter { public IntPtr Engine; }
    public struct CCDFParameters { public IntPtr Engine; }
    public struct CCDFResults { public IntPtr Engine; }
    public struct OBWxdBBW { public IntPtr Engine; }
    public struct PhaseNoise { public IntPtr Engine; }

    public static void WidebandPingPongNormalization_SaveChannelResp(WidebandPingPongNormalization* p)
    {
        throw new NotSupportedException("Wideband ping-pong normalization is hardware calibration; no hardware here.");
    }

    public static void WidebandPingPongNormalization_LoadChannelResp(WidebandPingPongNormalization* p)
    {
        throw new NotSupportedException("Wideband ping-pong normalization is hardware calibration; no hardware here.");
    }

    public struct AudioDemodSupport
    {
        public IntPtr Engine;
        public static void __delDtor(AudioDemodSupport* p, uint flags) { Delete(p); }
    }

    public struct Spline
    {
        public IntPtr Engine;

        public static Spline* New() { return Create<Spline>(new object()); }

        /// <summary>Natural cubic spline through (x, y), evaluated at xo.</summary>
        public static void Interpolate(double[] x, double[] y, double[] xo, double[] yo)
        {
            MathNet.Numerics.Interpolation.CubicSpline s = MathNet.Numerics.Interpolation.CubicSpline.InterpolateNatural(x, y);
            for (int k = 0; k < xo.Length; k++)
            {
                yo[k] = s.Interpolate(xo[k]);
            }
        }
    }
}
