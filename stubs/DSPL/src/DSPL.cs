// Stands in for DSPL, the native DSP library that the DSPL wrappers (Zalrotor.RF.Lancer.DSPLWrapper, Zalrotor.RF.Lancer.PulseWrapper) call. This is a C#
// replacement: vectors and result structs are unmanaged structs in memory from Marshal.AllocHGlobal,
// engines are managed objects reached through a GCHandle kept in their opaque struct.
// IQ samples are volts; the power of an IQ sample x is |x|^2 / (2 * 50 ohm) (peak volts on 50 ohm).
using System;
using System.Runtime.InteropServices;

public static unsafe partial class DSPL
{
    public const double R = 50.0;

    #region memory and engine handles

    public static void* Allocate(long bytes)
    {
        return (void*)Marshal.AllocHGlobal((IntPtr)Math.Max(bytes, 1));
    }

    public static void* Reallocate(void* p, long bytes)
    {
        return p == null ? Allocate(bytes) : (void*)Marshal.ReAllocHGlobal((IntPtr)p, (IntPtr)Math.Max(bytes, 1));
    }

    public static void Free(void* p)
    {
        if (p != null)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }
    }

    /// <summary>Opaque engine struct: one word holding the GCHandle of the managed engine.</summary>
    public struct Handle
    {
        public IntPtr Engine;
    }

    public static T* Create<T>(object engine) where T : unmanaged
    {
        Handle* h = (Handle*)Allocate(Math.Max(sizeof(T), sizeof(Handle)));
        h->Engine = GCHandle.ToIntPtr(GCHandle.Alloc(engine));
        return (T*)h;
    }

    public static E Engine<E>(void* p)
    {
        return (E)GCHandle.FromIntPtr(((Handle*)p)->Engine).Target;
    }

    public static void Delete(void* p)
    {
        if (p != null)
        {
            GCHandle.FromIntPtr(((Handle*)p)->Engine).Free();
            Free(p);
        }
    }

    #endregion

    #region vectors

    public struct VecReal32
    {
        public float* Data;
        public int Length;
        public int Capacity;
        public int count { get { return Length; } }
        public static VecReal32* New(int n) { VecReal32* v = (VecReal32*)Allocate(sizeof(VecReal32)); *v = default(VecReal32); Resize(v, n); return v; }
        public static void Resize(VecReal32* v, int n) { if (n > v->Capacity) { v->Data = (float*)Reallocate(v->Data, 4L * n); v->Capacity = n; } v->Length = n; }
        public static void Delete(VecReal32* v) { if (v != null) { Free(v->Data); Free(v); } }
    }

    public struct VecReal64
    {
        public double* Data;
        public int Length;
        public int Capacity;
        public static VecReal64* New(int n) { VecReal64* v = (VecReal64*)Allocate(sizeof(VecReal64)); *v = default(VecReal64); Resize(v, n); return v; }
        public static void Resize(VecReal64* v, int n) { if (n > v->Capacity) { v->Data = (double*)Reallocate(v->Data, 8L * n); v->Capacity = n; } v->Length = n; }
        public static void Delete(VecReal64* v) { if (v != null) { Free(v->Data); Free(v); } }
    }

    public struct VecInt16
    {
        public short* Data;
        public int Length;
        public int Capacity;
        public static VecInt16* New(int n) { VecInt16* v = (VecInt16*)Allocate(sizeof(VecInt16)); *v = default(VecInt16); Resize(v, n); return v; }
        public static void Resize(VecInt16* v, int n) { if (n > v->Capacity) { v->Data = (short*)Reallocate(v->Data, 2L * n); v->Capacity = n; } v->Length = n; }
        public static void Delete(VecInt16* v) { if (v != null) { Free(v->Data); Free(v); } }
    }

    public struct VecInt32
    {
        public int* Data;
        public int Length;
        public int Capacity;
        public static VecInt32* New(int n) { VecInt32* v = (VecInt32*)Allocate(sizeof(VecInt32)); *v = default(VecInt32); Resize(v, n); return v; }
        public static void Resize(VecInt32* v, int n) { if (n > v->Capacity) { v->Data = (int*)Reallocate(v->Data, 4L * n); v->Capacity = n; } v->Length = n; }
        public static void Delete(VecInt32* v) { if (v != null) { Free(v->Data); Free(v); } }
    }

    public struct VecUInt32
    {
        public uint* Data;
        public int Length;
        public int Capacity;
        public static VecUInt32* New(int n) { VecUInt32* v = (VecUInt32*)Allocate(sizeof(VecUInt32)); *v = default(VecUInt32); Resize(v, n); return v; }
        public static void Resize(VecUInt32* v, int n) { if (n > v->Capacity) { v->Data = (uint*)Reallocate(v->Data, 4L * n); v->Capacity = n; } v->Length = n; }
        public static void Delete(VecUInt32* v) { if (v != null) { Free(v->Data); Free(v); } }
    }

    /// <summary>Complex vector with split I and Q arrays.</summary>
    public struct VecCplx32
    {
        public float* I;
        public float* Q;
        public int Length;
        public int Capacity;
        public static VecCplx32* New(int n) { VecCplx32* v = (VecCplx32*)Allocate(sizeof(VecCplx32)); *v = default(VecCplx32); Resize(v, n); return v; }
        public static void Resize(VecCplx32* v, int n) { if (n > v->Capacity) { v->I = (float*)Reallocate(v->I, 4L * n); v->Q = (float*)Reallocate(v->Q, 4L * n); v->Capacity = n; } v->Length = n; }
        public static void Delete(VecCplx32* v) { if (v != null) { Free(v->I); Free(v->Q); Free(v); } }
    }

    public struct VecCplx64
    {
        public double* I;
        public double* Q;
        public int Length;
        public int Capacity;
        public static VecCplx64* New(int n) { VecCplx64* v = (VecCplx64*)Allocate(sizeof(VecCplx64)); *v = default(VecCplx64); Resize(v, n); return v; }
        public static void Resize(VecCplx64* v, int n) { if (n > v->Capacity) { v->I = (double*)Reallocate(v->I, 8L * n); v->Q = (double*)Reallocate(v->Q, 8L * n); v->Capacity = n; } v->Length = n; }
        public static void Delete(VecCplx64* v) { if (v != null) { Free(v->I); Free(v->Q); Free(v); } }
    }

    /// <summary>The AssertLength calls make a vector hold exactly length elements, growing its memory when short.</summary>
    public static class Utility
    {
        public static void VecReal32AssertLength(VecReal32* v, int length) { VecReal32.Resize(v, length); }
        public static void VecReal64AssertLength(VecReal64* v, int length) { VecReal64.Resize(v, length); }
        public static void VecInt16AssertLength(VecInt16* v, int length) { VecInt16.Resize(v, length); }
        public static void VecInt32AssertLength(VecInt32* v, int length) { VecInt32.Resize(v, length); }
        public static void VecUInt32AssertLength(VecUInt32* v, int length) { VecUInt32.Resize(v, length); }
        public static void VecCplx32AssertLength(VecCplx32* v, int length) { VecCplx32.Resize(v, length); }
        public static void VecCplx64AssertLength(VecCplx64* v, int length) { VecCplx64.Resize(v, length); }
    }

    #endregion

    #region errors and shared enums

    public enum DSPLErrorCodeTag
    {
        DSPLSuccess = 0,
        DSPLAbort = 1,
        DSPLEarlyTermination = 2,
        ErrorInputDataTooShort = 8007,
        ErrorInputDataTooLong = 8008,
        ErrorInputParameters = 8046,
    }

    public class DSPLException : Exception
    {
        public DSPLErrorCodeTag ErrorCode;

        public DSPLException(DSPLErrorCodeTag code, string message) : base(message)
        {
            ErrorCode = code;
        }
    }

    /// <summary>Same numbers as the wrappers' DetectorType.</summary>
    public enum DetectorType
    {
        Average = 0, Max = 1, Min = 2, MaxMin = 3, RMS = 4, Sample = 5, CISPRQPk = 6, CISPRAvg = 7, CISPRPk = 8, Rosenfell = 9
    }

    /// <summary>Same numbers as the wrappers' WindowType.</summary>
    public enum WindowType
    {
        Rectangle = 0, BlackmanHarris = 1, Flattop = 2, Hann = 3, Gaussian = 4, CISPR = 5, Mil6dB = 6, Kaiser = 7,
        Hamming = 8, Blackman = 9, Barlett = 10, Triangular = 11, Tukey = 12, Chebyshev = 13, UserDefined = 14, None = 15, FourTermMinimumSidelobe = 16
    }

    public static bool IsCISPRDetector(DetectorType detector)
    {
        return detector == DetectorType.CISPRQPk || detector == DetectorType.CISPRAvg || detector == DetectorType.CISPRPk;
    }

    #endregion

    #region unit conversions (50 ohm)

    public static double Watt2dBm(double w) { return 10.0 * Math.Log10(w * 1000.0); }
    public static double dBm2Watt(double dBm) { return Math.Pow(10.0, dBm / 10.0) / 1000.0; }
    public static double Volt2Watt(double v) { return v * v / R; }
    public static double Watt2Volt(double w) { return Math.Sqrt(w * R); }
    public static double Volt2dBm(double v) { return Watt2dBm(Volt2Watt(v)); }
    public static double dBm2Volt(double dBm) { return Watt2Volt(dBm2Watt(dBm)); }
    public static double PeakVolt2dBm(double v) { return Watt2dBm(v * v / (2.0 * R)); }
    public static double dBm2PeakVolt(double dBm) { return Math.Sqrt(2.0 * R * dBm2Watt(dBm)); }
    public static double Volt2dBV(double v) { return 20.0 * Math.Log10(v); }
    public static double dBV2Volt(double dBV) { return Math.Pow(10.0, dBV / 20.0); }
    public static double dBm2dBV(double dBm) { return Volt2dBV(dBm2Volt(dBm)); }
    public static double dBV2dBm(double dBV) { return Volt2dBm(dBV2Volt(dBV)); }
    public static double dBV2Watt(double dBV) { return Volt2Watt(dBV2Volt(dBV)); }
    public static double Watt2dBV(double w) { return Volt2dBV(Watt2Volt(w)); }

    public static float Watt2dBm(float w) { return (float)Watt2dBm((double)w); }
    public static float dBm2Watt(float dBm) { return (float)dBm2Watt((double)dBm); }
    public static float Volt2Watt(float v) { return (float)Volt2Watt((double)v); }
    public static float Watt2Volt(float w) { return (float)Watt2Volt((double)w); }
    public static float Volt2dBm(float v) { return (float)Volt2dBm((double)v); }
    public static float dBm2Volt(float dBm) { return (float)dBm2Volt((double)dBm); }
    public static float PeakVolt2dBm(float v) { return (float)PeakVolt2dBm((double)v); }
    public static float dBm2PeakVolt(float dBm) { return (float)dBm2PeakVolt((double)dBm); }
    public static float Volt2dBV(float v) { return (float)Volt2dBV((double)v); }
    public static float dBV2Volt(float dBV) { return (float)dBV2Volt((double)dBV); }
    public static float dBm2dBV(float dBm) { return (float)dBm2dBV((double)dBm); }
    public static float dBV2dBm(float dBV) { return (float)dBV2dBm((double)dBV); }
    public static float dBV2Watt(float dBV) { return (float)dBV2Watt((double)dBV); }
    public static float Watt2dBV(float w) { return (float)Watt2dBV((double)w); }

    /// <summary>Power in dBm of an IQ sample power |x|^2 (peak volts squared).</summary>
    public static double IQPower2dBm(double magSquared)
    {
        return Watt2dBm(Math.Max(magSquared, 1e-30) / (2.0 * R));
    }

    #endregion
}
