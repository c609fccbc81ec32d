/*
 * Converts managed spurious-search range settings into a native array of 64-byte records. It
 * copies the per-range tuning plans that native code computes back into reusable managed RangePlan
 * objects, and estimates memory use to choose a mode. CopyAllSettingsIn reports whether anything
 * changed, so callers can skip recomputing plans. AllocateRangePlans must size rangePlans before
 * CopyOneRangePlanOut indexes it, and the factor CopyOneRangePlanOut returns feeds DetermineMode.
 * Reference-power parameters are cached so a change can be detected, and a registry value can turn
 * on simulated acquisitions that change a plan's piece count.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Used to hold range plan computed by DSPL
    /// </summary>
    public class RangePlan
    {
        /// <summary>
        /// Every array is created up front so a plan object can be refilled in place on each copy.
        /// </summary>
        public RangePlan()
        {
            TuningFrequency = new DoubleArray();
            TuningSpan = new DoubleArray();
            TraceStartFrequency = new DoubleArray();
            TraceStopFrequency = new DoubleArray();
            Samples = new IntArray();
            Points = new IntArray();
        }

        public DoubleArray TuningFrequency;
        public DoubleArray TuningSpan;
        public DoubleArray TraceStartFrequency;
        public DoubleArray TraceStopFrequency;
        public IntArray Samples;
        public IntArray Points;
        public double SamplingRate;
        public float ActualRBW;
    public double T2;
        public int NumberOfPieces;
    }

    public class RangeSettings
    {
        public double StartFrequency;
        public double StopFrequency;
        public double AcqSamplingFrequency;
        public double AcqSpan;
        public float ResolutionBandwidth;
        public double VideoBandwidth;
        public bool VideoBandwidthEnabled;
        public RangeType RangeType;
        public Filter FilterShape;
        public DetectorType Detector;
        public int TracePoints;
    }

    //Spurious DSP in C# class
    public partial class SpuriousDSP : IDisposable
    {
        bool disposed;

		#pragma warning disable 0169
        unsafe DSPL.Spurious* pDSP;

		#pragma warning restore 0169
        /// <summary>
        /// Native block of numRangeSettings records, each treated as 64 bytes; it is reallocated
        /// only when the number of ranges changes.
        /// </summary>
        unsafe DSPL.RangeSettingTag* pRangeSettings;
        int numRangeSettings;
        unsafe DSPL.RangeTuningInfoTag* pRangePlans;
        int numRangePlans;
        int currentRangeIndex;
        bool slowMode;
        bool rangeSettingsChanged;
        /// <summary>
        /// Managed plans, resized by AllocateRangePlans and refilled in place by
        /// CopyOneRangePlanOut.
        /// </summary>
        List<RangePlan> rangePlans;

		#pragma warning disable 0649, 0169
        unsafe DSPL.VecCplx32* vecCplx32;

		#pragma warning restore 0649, 0169
        unsafe DSPL.VecReal32* vecReal32;

        /// <summary>
        /// Last reference parameters seen by CacheReferenceParameters. With these defaults, a first
        /// call with manual off and all values zero reports no change.
        /// </summary>
        bool m_referenceManual = false;
        double m_referenceManualPower = 0d;
        double m_referenceDetectionThreshold = 0d;
        double m_referenceIntStartFreq = 0d;
        double m_referenceIntStopFreq = 0d;
        bool m_simulation = false;
        int m_simAcqs = 0;

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe bool CopyAllSettingsIn(RangeSettings[] input)
        {
            bool result = false;
            DSPL.RangeSettingTag* p;

            RangeSettings s = null;
            // Reallocation happens only when the count changes, and a new block counts as a change
            // even if every field then matches.
            if (numRangeSettings != input.Length)
		    {
                if (null != pRangeSettings)
                {
                    NativeMethods.Free(pRangeSettings);
                }

                uint size = (uint) input.Length;
			    uint bytes;
                // 67108863 is the largest count whose byte size fits in a uint: 67108863 * 64 =
                // 4294967232, and one more would pass 4294967295. Larger counts request
                // uint.MaxValue instead.
                if (size <= 67108863)
                {
                    bytes = size * 64;
                }
                else
                {
                   bytes = uint.MaxValue;
                }
			    DSPL.RangeSettingTag* tmp = (DSPL.RangeSettingTag*) NativeMethods.Allocate(bytes);

			    pRangeSettings = tmp;
			    numRangeSettings = input.Length;
			    result = true;
		    }

		    for (int i = 0; i < input.Length; ++i)
		    {
			    s = input[i];
			    // Records are addressed with a fixed stride of 64 bytes, matching the allocation
			    // size above.
			    p = (DSPL.RangeSettingTag*)((byte*)pRangeSettings + (i * 64));

                DSPL.WindowType filterShape = ConvertToWindowType(s.FilterShape);

                double vbw;

                // A disabled VBW is both compared and stored as 0.0.
                if (s.VideoBandwidthEnabled == true)
                {
                    vbw = s.VideoBandwidth;
                }
                else
                {
                    vbw = 0.0;
                }
			    
                // Each field is compared before it is overwritten, so result becomes true if any
                // field differs from what the native block already held.
                if (p->StartFrequency != s.StartFrequency)
				     result = true;
			    if (p->StopFrequency != s.StopFrequency)
				     result = true;
			    if (p->AcqSamplingFrequency != s.AcqSamplingFrequency)
				     result = true;
			    if (p->AcqSpan != s.AcqSpan)
				     result = true;
			    if (p->ResolutionBandwidth != s.ResolutionBandwidth)
				     result = true;
			    if (p->VideoBandwidth != vbw)
				     result = true;
			    if (p->Type != (DSPL.RangeType)s.RangeType)
				     result = true;
			    if (p->FilterShape != filterShape)
				     result = true;
			    if (p->Detector != (DSPL.DetectorType)s.Detector)
				     result = true;
			    if (p->TracePoints != s.TracePoints)
				     result = true;

			    p->StartFrequency = s.StartFrequency;
			    p->StopFrequency = s.StopFrequency;
			    p->AcqSamplingFrequency = s.AcqSamplingFrequency;
			    // The native record holds AcqSpan narrowed to float.
			    p->AcqSpan = (float) s.AcqSpan;
			    p->ResolutionBandwidth = s.ResolutionBandwidth;
			    p->VideoBandwidth = vbw;
			    p->Type = (DSPL.RangeType)s.RangeType;
			    p->FilterShape = filterShape;
			    p->Detector = (DSPL.DetectorType)s.Detector;
			    p->TracePoints = s.TracePoints;
			    p->Reserved = 0; //Not used by DSP
            }

            return result;
        }

        /// <summary>
        /// Grows by appending new plans or trims from the end, keeping the existing objects; for
        /// example, Count 5 with n 3 removes the plans at indices 3 and 4.
        /// </summary>
        void AllocateRangePlans(int n)
        {
            if (rangePlans.Count < n)
            {
                for (int i=rangePlans.Count; i<n; i++)
                {
                    rangePlans.Add(new RangePlan());
                }
            }
            else if (rangePlans.Count > n)
            {
                rangePlans.RemoveRange(n, rangePlans.Count - n);
            }
        }

        /// <summary>
        /// Copies native plan p into rangePlans[j], which must already exist, and returns that
        /// plan's memory usage factor.
        /// </summary>
        unsafe int CopyOneRangePlanOut(RangeSettings rangeSettings, DSPL.RangeTuningInfoTag* p, int j)
        {
            RangePlan plan = rangePlans[j];

            Helper.CopyDouble(&p->TuningFrequency, plan.TuningFrequency);
            Helper.CopyInt(&p->Points, plan.Points);
            Helper.CopyDouble(&p->TuningSpan, plan.TuningSpan);
            Helper.CopyInt(&p->Samples, plan.Samples);
            Helper.CopyDouble(&p->TraceStartFrequency, plan.TraceStartFrequency);
            Helper.CopyDouble(&p->TraceStopFrequency, plan.TraceStopFrequency);
            plan.SamplingRate = p->SamplingRate;
            plan.ActualRBW = p->ActualRBW;
            plan.T2 = p->T2;
            // The RBW filter shape always gets one piece. Other shapes take the native count,
            // which simulation replaces with m_simAcqs when there is more than one piece; for
            // example, 4 pieces become 10 with the default.
            if (rangeSettings.FilterShape == Filter.RBW)
            {
                plan.NumberOfPieces = 1;
            }
            else
            {
                plan.NumberOfPieces = p->NumberOfPieces;
                if (m_simulation && p->NumberOfPieces > 1)
                {
                    plan.NumberOfPieces = m_simAcqs;
                }
            }
          	int memoryUsageFactor = GetMemoryUsageFactor(plan);
            return memoryUsageFactor;
        }

        //Lets us know when to send the message down
        //to update the reference power inside the DSP.
        [return: MarshalAs(UnmanagedType.U1)]
        bool CacheReferenceParameters([MarshalAs(UnmanagedType.U1)] bool referenceManual, float referenceManualPower, 
            float referenceDetectionThreshold_dBm, double referenceFrequency, double referenceIntegrationBW)
        {
            // The integration window is centered on referenceFrequency: 1e9 with a bandwidth of
            // 2e6 gives 999e6 to 1001e6.
            double deltaHalf = referenceIntegrationBW / 2.0;

            // The new values are compared with the cached ones before replacing them, so true
            // means at least one parameter changed since the previous call.
            bool diff = (m_referenceManual != referenceManual || m_referenceManualPower != referenceManualPower
                || m_referenceDetectionThreshold != referenceDetectionThreshold_dBm
                || m_referenceIntStartFreq != referenceFrequency - deltaHalf || m_referenceIntStopFreq != referenceFrequency + deltaHalf);

            m_referenceManual = referenceManual;
            m_referenceManualPower = referenceManualPower;
            m_referenceDetectionThreshold = referenceDetectionThreshold_dBm;
            m_referenceIntStartFreq  = referenceFrequency - deltaHalf;
            m_referenceIntStopFreq = referenceFrequency + deltaHalf;

            return diff;
        }

        /// <summary>
        /// Takes the largest tuning span in the plan, divides it by the actual RBW, then scales the
        /// result.
        /// </summary>
        int GetMemoryUsageFactor(RangePlan plan)
        {
           	double maxSpan = 0.0;
			for (int i = 0; i<plan.TuningSpan.Count; i++)
			{
				maxSpan = Math.Max(maxSpan, plan.TuningSpan[i]);
			}
			      
			double maxSpanKHz = maxSpan/(plan.ActualRBW);
			// Example: a maximum span of 2e8 with ActualRBW 100 gives 2e6, so 0.7 * (2000 - 10) =
			// 1393. Any span below ten thousand times the RBW gives a negative factor.
			double memoryUsageFactor = 0.7 * (maxSpanKHz/1000.0 - 10.0);
			return RSAMath.RoundInt(memoryUsageFactor);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool DetermineMode(int memoryUsageFactor)
        {
            // Factors above 750 return true: the 1393 from the example above does, while exactly
            // 750 does not.
            int TraceShareWaterMark = 750;
            if (memoryUsageFactor > TraceShareWaterMark)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool InSimulationMode()
        {
            Microsoft.Win32.RegistryKey SWKey = null;
            Microsoft.Win32.RegistryKey RSAKey = null;
            Microsoft.Win32.RegistryKey regKey = null;
            // Cleared before the lookup, so an early return for a missing key leaves 0 rather than
            // the default of 10 set further down.
            m_simAcqs = 0;
            try
            {
                SWKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software");
                if (null == SWKey)
                {
                    return false;
                }

                RSAKey = SWKey.OpenSubKey("Zalrotor");
                if (null == RSAKey)
                {
                    return false;
                }

                regKey = RSAKey.OpenSubKey("RSA");
                if (null == regKey)
                {
                   return false;
                }

                // Only the presence of the value turns simulation on. A value that is not a boxed
                // int throws on the cast and is caught as false, leaving 0.
                object regValue = regKey.GetValue(@"CISPRSimulation");
                if (regValue != null)
                {
                    m_simAcqs = (int)regValue;
                }

                // A stored 0, or a missing value, becomes the default of 10 acquisitions.
                if (m_simAcqs == 0)
                {
                    m_simAcqs = 10;
                }
                return regValue != null;
               
            }
            catch (Exception e)
            {
                return false;
            }
            finally
            {
                // Keys are closed innermost first, and each only if it was opened.
                if (null != regKey)
                {
                    regKey.Close();
                }
                if (null != RSAKey)
                {
                    RSAKey.Close();
                }
                if (null != SWKey)
                {
                    SWKey.Close();
                }
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	    {
		    if (disposing)
		    {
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
