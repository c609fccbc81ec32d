/*
 * Plans a stepped spectrum with the DSPL SteppedSpectrum engine and turns IQ frames into segment
 * traces. initialize must run first: it creates the engine and its working vectors, gets the
 * segment plan and caches the settings. Each frame goes through LoadFrame, then Detect folds it in
 * and Finalize writes the trace into m_vecReal32 for copying out. CleanUp deletes all native
 * objects once.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The half of SteppedSpectrumMCpp that calls the DSPL SteppedSpectrum engine.
    /// </summary>
    public unsafe partial class SteppedSpectrumMCpp
    {
        StepSegment[] initialize(double center, double span, double rbw, WindowType window, int tracePoints,
            double acqSpan, double acqSampleRate, DetectorType detector, int numActualSamplesPerTune, out double actualRBW,
            bool enquiryOnly, bool enableVBW, double vbw, int numActualCisprAcqs)
        {
            if (pSS == null)
            {
                pSS = DSPL.SteppedSpectrum.New();
                m_vecCplx32 = DSPL.VecCplx32.New(0);
                m_vecReal32 = DSPL.VecReal32.New(0);
                // The number is taken from the shared counter only when the engine is first
                // created, so re-initializing keeps it.
                m_instanceNumber = ++m_instanceCounter;
            }
            DSPL.Segment[] plan = DSPL.SteppedSpectrum.Initialize(pSS, center, span, rbw, (DSPL.WindowType)window, tracePoints,
                acqSpan, acqSampleRate, (DSPL.DetectorType)detector, numActualSamplesPerTune, out actualRBW);
            // Copies each native Segment into a new StepSegment field by field; the same array is
            // kept in m_segments and returned.
            StepSegment[] segments = new StepSegment[plan.Length];
            for (int i = 0; i < plan.Length; i++)
            {
                segments[i] = new StepSegment();
                segments[i].center = plan[i].Center;
                segments[i].span = plan[i].Span;
                segments[i].samples = plan[i].Samples;
                segments[i].points = plan[i].Points;
                segments[i].offset = plan[i].Offset;
                segments[i].segmentCenterF = plan[i].SegmentCenter;
                segments[i].segmentSpan = plan[i].SegmentSpan;
            }
            m_centerF = center;
            m_span = span;
            m_rbw = rbw;
            m_window = window;
            m_tracePoints = tracePoints;
            m_acqSpan = acqSpan;
            m_acqSampleRate = acqSampleRate;
            m_detector = detector;
            m_numActualSamplesPerTune = numActualSamplesPerTune;
            // m_actualRBW is what every compute method hands back as rbw, not the requested rbw.
            m_actualRBW = actualRBW;
            m_vbwEnabled = enableVBW;
            m_vbw = vbw;
            m_segments = segments;
            m_initialized = true;
            return segments;
        }

        void LoadFrame(int index, IQArray iqIn)
        {
            // Takes the smaller of the input count and GetNumberSamples(index): 4096 samples
            // against 2048 load only the first 2048.
            int n = Math.Min(iqIn.Count, GetNumberSamples(index));
            Helper.CopyIQ32(iqIn, m_vecCplx32, 0, n);
            DSPL.SteppedSpectrum.ComputeFrame(pSS, index, m_vecCplx32);
        }

        /// <summary>Spectrum of one segment with the detector given at initialization, in dBm.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ComputeSpectrumSegment(int index, int frame, IQArray iqIn, FloatArray spectrumOut, out double rbw)
        {
            LoadFrame(index, iqIn);
            // Uses frame 0 and CISPR piece 0 with the detector stored by initialize, so one call
            // gives a one-frame trace.
            DSPL.SteppedSpectrum.Detect(pSS, index, 0, 0, (DSPL.DetectorType)m_detector);
            DSPL.SteppedSpectrum.Finalize(pSS, index, (DSPL.DetectorType)m_detector, m_vecReal32);
            Helper.CopyFloat(m_vecReal32, spectrumOut);
            rbw = m_actualRBW;
            return true;
        }

        /// <summary>Transforms one frame of a segment; the detector calls below fold it into the trace.</summary>
        public void ComputeSpectrumSegmentNoDetector(int index, int frame, IQArray iqIn, out double rbw)
        {
            // Only loads the frame. Detect each frame with
            // ComputePartialSpectrumSegmentWithDetector, then call
            // FinalizeSpectrumSegmentWithDetector once.
            LoadFrame(index, iqIn);
            rbw = m_actualRBW;
        }

        public void ComputePartialSpectrumSegmentWithDetector(int index, int frame, int subSegment, int cisprPiece, FloatArray spectrumOut, DetectorType detector)
        {
            // Writes nothing to spectrumOut; only the finalize call fills the caller's array.
            DSPL.SteppedSpectrum.Detect(pSS, index, frame, cisprPiece, (DSPL.DetectorType)detector);
        }

        public void FinalizeSpectrumSegmentWithDetector(int index, int subSegment, FloatArray spectrumOut, DetectorType detector)
        {
            // m_vecReal32 is shared with ComputeSpectrumSegment, so each finalize overwrites the
            // previous result.
            DSPL.SteppedSpectrum.Finalize(pSS, index, (DSPL.DetectorType)detector, m_vecReal32);
            Helper.CopyFloat(m_vecReal32, spectrumOut);
        }

        /// <summary>Keeps the largest of each factor points; input and output may be the same array.</summary>
        public void DecimateSpectrum(FloatArray spectrumIn, FloatArray spectrumOut, int factor)
        {
            // Created on first use and separate from m_vecReal32, so decimating leaves the last
            // finalized trace in that vector intact.
            if (m_vecReal32_2 == null)
            {
                m_vecReal32_2 = DSPL.VecReal32.New(0);
            }
            Helper.CopyFloat(spectrumIn, m_vecReal32_2);
            DSPL.SteppedSpectrum.Decimate(m_vecReal32_2, factor);
            Helper.CopyFloat(m_vecReal32_2, spectrumOut);
        }

        void CleanUp()
        {
            // m_vecReal32_2 is still null here if DecimateSpectrum was never called.
            if (!m_disposed)
            {
                m_disposed = true;
                DSPL.Delete(pSS);
                DSPL.VecReal32.Delete(m_vecReal32);
                DSPL.VecReal32.Delete(m_vecReal32_2);
                DSPL.VecCplx32.Delete(m_vecCplx32);
                pSS = null;
                m_vecReal32 = m_vecReal32_2 = null;
                m_vecCplx32 = null;
            }
        }
    }
}
