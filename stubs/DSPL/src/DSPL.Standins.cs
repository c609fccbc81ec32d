// Stands in for the parts of the native DSP library DSPL whose engines are not rebuilt here: the
// wrappers of hardware normalization, dither detection, CW amplitude estimation, DPX support,
// digital zoom, audio demodulation and the IQT reader are reached by no job, and the engines of the
// measurement plug-ins (GP demodulation, AM/FM/PM, spurious, OBW, ACPR, phase noise, pulse)
// are filled by the plug-in issues. Here they are only the types the wrappers compile against.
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
    public struct GPDemodInterface { public IntPtr Engine; }
    public struct AMFMPMDemod { public IntPtr Engine; }
    public struct CCDFParameters { public IntPtr Engine; }
    public struct CCDFResults { public IntPtr Engine; }
    public struct OBWxdBBW { public IntPtr Engine; }
    public struct PhaseNoise { public IntPtr Engine; }
    public struct Spurious { public IntPtr Engine; }
    public struct PulseTrain { public IntPtr Engine; }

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

    /// <summary>ACPR engine: filled by the plug-in issue; only the calls the wrapper makes are here.</summary>
    public struct ACLR
    {
        public IntPtr Engine;
        public static void __delDtor(ACLR* p, uint flags) { Delete(p); }
        public static void SetAverageCount(ACLR* p, int count) { }
        public static void ResetAveraging(ACLR* p) { }
        public static float GetRBWGuardFactor(ACLR* p) { return 1f; }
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

    public enum RangeType
    {
        Reference = 0,
        Spurious = 1
    }

    /// <summary>One range of the spurious search; 64 bytes per entry, the stride the wrapper uses.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RangeSettingTag
    {
        public double StartFrequency;
        public double StopFrequency;
        public double AcqSamplingFrequency;
        public float AcqSpan;
        public float ResolutionBandwidth;
        public double VideoBandwidth;
        public RangeType Type;
        public WindowType FilterShape;
        public DetectorType Detector;
        public int TracePoints;
        public long Reserved;
    }

    public struct RangeTuningInfoTag
    {
        public VecReal64 TuningFrequency;
        public VecReal64 TuningSpan;
        public VecReal64 TraceStartFrequency;
        public VecReal64 TraceStopFrequency;
        public VecInt32 Samples;
        public VecInt32 Points;
        public double SamplingRate;
        public float ActualRBW;
        public double T2;
        public int NumberOfPieces;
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
    }

    /// <summary>Pulse results read by raw byte offsets in the pulse wrapper (state +28, sample index +468, ...).</summary>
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

    /// <summary>A spectrum vector as the pulse wrapper reads it (same layout as VecReal32).</summary>
    public struct SpectrumMetadata
    {
        public float* Data;
        public int Length;
        public int Capacity;
    }
}
