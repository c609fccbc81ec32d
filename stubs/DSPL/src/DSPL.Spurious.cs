// Stands in for the spurious search engine of the native DSP library DSPL: the tuning plan of each
// frequency range (tunings no wider than the acquisition span; at the carrier where that acquisition
// holds the range), the RBW/detector spectrum trace of every tuning, the detection of the carrier
// above its threshold and its power in the integration band.
// The spurs above the limits are then searched in the stitched trace by the measurement's result cells.
using System;
using System.Runtime.InteropServices;

public static unsafe partial class DSPL
{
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

    public const int ErrorSpuriousCarrierNotFound = 8042;

    public struct Spurious
    {
        public IntPtr Engine;

        public static Spurious* New() { return Create<Spurious>(new SpuriousEngine()); }
    }

    public sealed class SpuriousEngine
    {
        RangeSettingTag[] m_settings = new RangeSettingTag[0];
        SpectrumEngine[] m_spectra = new SpectrumEngine[0];
        RangeTuningInfoTag* m_plans;
        int m_planCount;
        bool m_manualReference;
        double m_referenceW, m_thresholdDbm, m_carrierF, m_integrationBw;
        double[] m_carrierW = new double[0];

        ~SpuriousEngine()
        {
            FreePlans();
        }

        /// <summary>
        /// Plans every range: tunings of at most the range's acquisition span (one at the carrier when
        /// that span around it holds the range), each with its trace points (the range's points spread
        /// over the range), FFT samples and the actual RBW.
        /// </summary>
        public RangeTuningInfoTag* Plan(RangeSettingTag* settings, int n, bool manualReference, double referenceW, double thresholdDbm,
            double carrierF, double integrationBw)
        {
            FreePlans();
            m_manualReference = manualReference;
            m_referenceW = referenceW;
            m_thresholdDbm = thresholdDbm;
            m_carrierF = carrierF;
            m_integrationBw = integrationBw;
            m_settings = new RangeSettingTag[n];
            m_spectra = new SpectrumEngine[n];
            m_carrierW = new double[n];
            m_plans = (RangeTuningInfoTag*)Allocate((long)Math.Max(n, 1) * sizeof(RangeTuningInfoTag));
            m_planCount = n;
            for (int r = 0; r < n; r++)
            {
                RangeSettingTag s = m_settings[r] = settings[r];
                RangeTuningInfoTag* p = m_plans + r;
                *p = default(RangeTuningInfoTag);
                double span = s.StopFrequency - s.StartFrequency, actualRbw;
                m_spectra[r] = new SpectrumEngine();
                Segment[] segs = m_spectra[r].Plan((s.StartFrequency + s.StopFrequency) / 2, span, s.ResolutionBandwidth, s.FilterShape,
                    s.TracePoints, s.AcqSpan, s.AcqSamplingFrequency, s.Detector, 0, out actualRbw);
                // A range that the acquisition at the carrier holds is tuned at the carrier, so one
                // acquisition serves the carrier and every such range (compared in the float the
                // acquisition span is given in).
                if (segs.Length == 1 && (float)(2 * Math.Max(Math.Abs(s.StartFrequency - carrierF), Math.Abs(s.StopFrequency - carrierF))) <= s.AcqSpan)
                {
                    segs[0].Center = carrierF;
                }
                double step = s.TracePoints > 1 ? span / (s.TracePoints - 1) : 0;
                VecReal64.Resize(&p->TuningFrequency, segs.Length);
                VecReal64.Resize(&p->TuningSpan, segs.Length);
                VecReal64.Resize(&p->TraceStartFrequency, segs.Length);
                VecReal64.Resize(&p->TraceStopFrequency, segs.Length);
                VecInt32.Resize(&p->Samples, segs.Length);
                VecInt32.Resize(&p->Points, segs.Length);
                for (int t = 0; t < segs.Length; t++)
                {
                    p->TuningFrequency.Data[t] = segs[t].Center;
                    p->TuningSpan.Data[t] = segs[t].Span;
                    p->TraceStartFrequency.Data[t] = s.StartFrequency + segs[t].Offset * step;
                    p->TraceStopFrequency.Data[t] = s.StartFrequency + (segs[t].Offset + segs[t].Points - 1) * step;
                    p->Samples.Data[t] = segs[t].Samples;
                    p->Points.Data[t] = segs[t].Points;
                }
                p->SamplingRate = s.AcqSamplingFrequency;
                p->ActualRBW = (float)actualRbw;
                p->NumberOfPieces = 1;
                if (IsCISPRDetector(s.Detector))
                {
                    CISPRDetector.GetAcqParameters((s.StartFrequency + s.StopFrequency) / 2, actualRbw, 0, out p->T2, out p->NumberOfPieces);
                }
            }
            return m_plans;
        }

        /// <summary>
        /// Spectrum of one acquisition (frame) of a tuning. On the reference range it also finds the carrier:
        /// not found when its peak (at the RBW, in the 0.01 dB levels are set and shown in) is below the
        /// threshold; else its power in the integration band.
        /// </summary>
        public int SetData(VecCplx32* iq, int dataSet, int tuning, int range)
        {
            RangeSettingTag s = m_settings[range];
            m_spectra[range].ComputeFrame(tuning, iq);
            m_piece = dataSet;
            if (s.Type != RangeType.Reference)
            {
                return 0;
            }
            double actualRbw;
            int n = Math.Min(RbwWindowLength(s.FilterShape, s.AcqSamplingFrequency, s.ResolutionBandwidth, out actualRbw), iq->Length);
            double[] w = MakeWindow(s.FilterShape, n);
            int m = 16;
            while (m < 4 * n)
            {
                m *= 2;
            }
            double[] p = PowerSpectrum(iq->I, iq->Q, n, w, m);
            double sw = 0, sw2 = 0, peak = 0, band = 0;
            foreach (double v in w)
            {
                sw += v;
                sw2 += v * v;
            }
            double bin = s.AcqSamplingFrequency / m, tuned = m_plans[range].TuningFrequency.Data[tuning];
            for (int k = 0; k < m; k++)
            {
                double f = tuned + (k - m / 2) * bin;
                if (f >= s.StartFrequency && f <= s.StopFrequency)
                {
                    peak = Math.Max(peak, p[k]);
                }
                if (Math.Abs(f - m_carrierF) <= m_integrationBw / 2)
                {
                    band += p[k];
                }
            }
            m_carrierW[range] = band / (m * sw2 / (sw * sw));
            return Math.Round(Watt2dBm(Math.Max(peak, 1e-30)), 2) < Math.Round(m_thresholdDbm, 2) ? ErrorSpuriousCarrierNotFound : 0;
        }

        int m_piece;

        /// <summary>
        /// The trace (dBm) of a tuning: trace 0 starts the detection, later traces (further frames of the
        /// same acquisition) are combined with the detector.
        /// </summary>
        public void GetTrace(VecReal32* trace, int range, int tuning, int traceIndex, DetectorType detector)
        {
            m_spectra[range].Detect(tuning, traceIndex, m_piece, detector);
            m_spectra[range].Finish(tuning, detector, trace);
        }

        /// <summary>Carrier power (W) found on the reference range; the manual reference power where the carrier is not measured.</summary>
        public double CarrierPower(int range)
        {
            return range >= 0 && range < m_carrierW.Length && m_settings[range].Type == RangeType.Reference ? m_carrierW[range] : m_referenceW;
        }

        void FreePlans()
        {
            for (int r = 0; r < m_planCount; r++)
            {
                RangeTuningInfoTag* p = m_plans + r;
                Free(p->TuningFrequency.Data);
                Free(p->TuningSpan.Data);
                Free(p->TraceStartFrequency.Data);
                Free(p->TraceStopFrequency.Data);
                Free(p->Samples.Data);
                Free(p->Points.Data);
            }
            Free(m_plans);
            m_plans = null;
            m_planCount = 0;
        }
    }
}
