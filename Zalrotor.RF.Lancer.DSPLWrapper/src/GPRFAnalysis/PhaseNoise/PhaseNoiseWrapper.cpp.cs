/*
 * Forwards phase-noise measurement settings and results to a native PhaseNoise engine, next to
 * small types that describe trace segments and band requirements. Every instance method passes the
 * native pointer pDSP and its arguments straight to NativeMethods, so pDSP must be valid before
 * any call. BeginSweep and EndSweep bracket a sweep, and the getters return phase noise, jitter
 * and residual FM. ComputeFSHelper relies on RF source settings and a center frequency held in
 * static fields shared by all instances, and TraceGroup keeps a static trace offset that
 * ResetTraceOffset zeroes.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    #region Multi-trace helper classes
    /// <summary>
    /// Immutable record: the constructor sets every field once, and each field is exposed through a
    /// read-only property.
    /// </summary>
    public class TraceSegment
    {
        int groupIndex;
        double offset;
        double span;
        int samples;
        double traceStart;
        double traceStop;
        int traceOffset;
        int tracePoints;

        public TraceSegment(int groupIndex, double offset, double span, int samples,
            double traceStart, double traceStop, int traceOffset, int tracePoints)
        {
            this.groupIndex = groupIndex;
            this.offset = offset;
            this.span = span;
            this.samples = samples;
            this.traceStart = traceStart;
            this.traceStop = traceStop;
            this.traceOffset = traceOffset;
            this.tracePoints = tracePoints;
        }

        public int GroupIndex { get { return groupIndex; } }
        public double Offset { get { return offset; } }
        public double Span { get { return span; } }
        public int Samples { get { return samples; } }
        public double TraceStart { get { return traceStart; } }
        public double TraceStop { get { return traceStop; } }
        public int TraceOffset { get { return traceOffset; } }
        public int TracePoints { get { return tracePoints; } }
    }

    public class TraceGroup
    {
        TraceSegment[] segments;
        /// <summary>
        /// Static, so one offset is shared by every TraceGroup and keeps its value until
        /// ResetTraceOffset sets it back to 0.
        /// </summary>
        static int traceOffset = 0;

        public static void ResetTraceOffset()
        {
            traceOffset = 0;
        }

        public TraceSegment[] Segments { get { return this.segments; } }
    }

    public class PhaseNoiseBandRequirements
    {
        public double startFrequency;
        public double stopFrequency;
        public float maxRTBW;
        public float maxSamplingFrequency;
        public bool tunedAtCarrier;

        /// <summary>
        /// Plain holder; the maxFS argument is stored as maxSamplingFrequency.
        /// </summary>
        public PhaseNoiseBandRequirements(double start, double stop, float maxRTBW,
            float maxFS, [MarshalAs(UnmanagedType.U1)]bool tunedAtCarrier)
        {
            this.startFrequency = start;
            this.stopFrequency = stop;
            this.maxRTBW = maxRTBW;
            this.maxSamplingFrequency = maxFS;
            this.tunedAtCarrier = tunedAtCarrier;
        }
    }
    #endregion

    //Phase Noise Wrapper in C++ class
    public partial class PhaseNoiseWrapper : IDisposable
    {
        unsafe DSPL.PhaseNoise* pDSP;

        unsafe DSPL.VecCplx32* m_cplxVector;

        unsafe DSPL.VecReal32* m_real32Vector;
        
        /// <summary>
        /// Static fields shared by all wrapper instances. rfSS must be assigned before
        /// ComputeFSHelper runs, and cf is the base to which each offset is added.
        /// </summary>
        static IRFInputSourceSettings rfSS;
        static double cf;

        public unsafe void SetIntegrationBandwidth(double startFrequencyOffset, double stopFrequencyOffset)
        {
            NativeMethods.PhaseNoise_SetIntegrationBandwidth(pDSP,startFrequencyOffset, stopFrequencyOffset);
        }

        public unsafe void SetTraceBandwidth(double startFrequencyOffset, double stopFrequencyOffset)
        {
            NativeMethods.PhaseNoise_SetTraceBandwidth(pDSP, startFrequencyOffset, stopFrequencyOffset);
        }

        public unsafe void SetTracePointsPerDecade(int tracePointsPerDecade)
        {
            NativeMethods.PhaseNoise_SetTracePointsPerDecade(pDSP, tracePointsPerDecade);
        }

        public unsafe void SetAverageCount(int count)
        {
            NativeMethods.PhaseNoise_SetAverageCount(pDSP, count);
        }

        public unsafe void ResetAveraging()
        {
            NativeMethods.PhaseNoise_ResetAveraging(pDSP);
        }

        public unsafe void SetCarrierTracking([MarshalAs(UnmanagedType.U1)]bool track)
        {
            NativeMethods.PhaseNoise_SetCarrierTracking(pDSP, track);
        }

        public static double ComputeFSHelper(double span, double offset)
        {
            double result, otherSL, otherSS;
            // Asks for the sample frequency for the given span when tuned to cf plus offset; for
            // example, cf 1e9 and offset 1e6 query at 1.001e9. The two span-limit outputs are
            // discarded.
            rfSS.GetSampleFreqAndSpanLimit(span, cf + offset, out result, out otherSL, out otherSS);
            return result;
        }

        public unsafe void BeginSweep()
        {
            // Starts a sweep on the native engine; EndSweep closes it, and the getters return
            // whatever the native engine holds when they are called.
            NativeMethods.PhaseNoise_BeginSweep(pDSP);
        }

        public unsafe void EndSweep()
        {
            NativeMethods.PhaseNoise_EndSweep(pDSP);
        }

        public unsafe float GetPhaseNoise()
        {
            return NativeMethods.PhaseNoise_GetPhaseNoise(pDSP);
        }

        public unsafe float GetTotalJitter()
        {
            return NativeMethods.PhaseNoise_GetTotalJitter(pDSP);
        }

        public unsafe float GetRandomJitter()
        {
            return NativeMethods.PhaseNoise_GetRandomJitter(pDSP);
        }

        public unsafe float GetResidualFM()
        {
            return NativeMethods.PhaseNoise_GetResidualFM(pDSP);
        }
        
        /// <summary>
        /// The cf parameter hides the static cf field: it is only passed to the native call and
        /// leaves the field unchanged.
        /// </summary>
        public unsafe int SetCarrierMeasurementParameters(double cf, double fs, float threshold)
        {
            // The native status integer is returned unchanged.
            return NativeMethods.PhaseNoise_SetCarrierMeasurementParameters(pDSP, cf, fs, threshold);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	    {
		    if (disposing)
		    {
			    // The native engine is released only on explicit disposal.
			    DisposeNative();
		    }
        }

        public void Dispose()
        {
		    Dispose(true);
            GC.SuppressFinalize(this);	
        }
    }
}
