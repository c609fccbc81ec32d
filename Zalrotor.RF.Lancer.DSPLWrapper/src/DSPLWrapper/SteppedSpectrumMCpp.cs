using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
   /// <summary>
   /// Utility class for managine the native SteppedSpectrum object
   /// </summary>
    public unsafe partial class SteppedSpectrumMCpp : IDisposable
    {
       /// <summary>
       /// Shared across all instances; it is not synchronized.
       /// </summary>
       private static int m_instanceCounter = 0;
        #region private fields
       /// <summary>
       /// Pointer to the native engine, owned by this instance; it must not be used after Dispose.
       /// </summary>
       private DSPL.SteppedSpectrum* pSS;

       /// <summary>
       /// Native working vectors owned by this instance; they start as null until allocated.
       /// </summary>
       private DSPL.VecReal32* m_vecReal32 = null;
       private DSPL.VecReal32* m_vecReal32_2 = null;
       private DSPL.VecCplx32* m_vecCplx32 = null;
       private DSPL.VecReal32** m_vecReal32Array = null;

       private bool m_disposed = false;
       private double m_centerF;
       private double m_span;
       private double m_rbw;
       private WindowType m_window;
       private double m_acqSpan;
       private double m_acqSampleRate;
       private DetectorType m_detector;
       private int m_tracePoints;
       private int m_numActualSamplesPerTune;
       private double m_actualRBW;
       private bool m_vbwEnabled;
       private double m_vbw;
       private StepSegment[] m_segments;
       /// <summary>
       /// Set once a full initialize has stored the parameters below; the quick-start overloads
       /// read these fields from this or another instance and return an empty plan while it is
       /// false.
       /// </summary>
       private bool m_initialized;
       private int m_instanceNumber;
       public Int32 m_thisIsNew;
        #endregion

        public StepSegment[] Initialize(double center, double span, double
            rbw, WindowType window, int tracePoints, 
            double acqSpan, double acqSampleRate)
        {
            // Video bandwidth processing is disabled here; the vbw value of zero is passed only to
            // fill the parameter.
            StepSegment[] segments = Initialize(center, span, rbw,
                window, tracePoints, acqSpan, acqSampleRate, false, 0);

            return segments;
        }

        /// <summary>
        /// Initializes the SteppedSpectrum based on trace parameters and ADC parameters. Uses a detector type of Max. Returns the optimized StepSegment results.
        /// </summary>
        /// <param name="center">SA Center Frequency of trace</param>
        /// <param name="span">Frequency Span of trace</param>
        /// <param name="rbw">Requested RBW filter. Actual realized RBW is generally different</param>
        /// <param name="window">WindowType for post-FFT windowing</param>
        /// <param name="tracePoints">Frequency domain points in trace</param>
        /// <param name="acqSpan">Nyquist span of data that will arrive from ADC</param>
        /// <param name="acqSampleRate">Sample rate of ADC. Does not account for any further IQBlock decimation</param>
        /// <param name="enableVBW">Enable or disable Video Bandwidth postprocessing</param>
        /// <param name="vbw">Video Bandwidth in Hz</param>
        /// <returns>
        /// StepSegment[] structure. Length will be number of steps to be performed in the data capture based on input parameters. Array is sorted by increasing acqCenter.
        /// </returns>
        public StepSegment[] Initialize(double center, double span, double
            rbw, WindowType window, int tracePoints, 
            double acqSpan, double acqSampleRate, [MarshalAs(UnmanagedType.U1)] bool enableVBW, double vbw)
        {
            double actualRBW = 0; // unused for now
            // Detector is fixed to Max and the per-tune sample and CISPR acquisition counts are
            // passed as zero; the realized RBW comes back through actualRBW but is discarded here.
            StepSegment[] segments = initialize(center, span, rbw,
                window, tracePoints, acqSpan, acqSampleRate, DetectorType.Max, 0, out actualRBW, false, enableVBW, vbw, 0);

            return segments;
        }

        /// <summary>
        /// Quick Start initialization of the SteppedSpectrum based on trace parameters and ADC parameters stored in initFrom data member. Uses the given detector type and the Video BW settings of initFrom. Returns the optimized StepSegment results.
        /// </summary>
        /// <param name="initFrom">SteppedSpectrumMCpp object containing valid initialization parameters</param>
        /// <returns>
        /// StepSegment[] structure. Length will be number of IQBlock captures required to complete the full span of the analysis based on the quick start input parameter. Array is sorted by increasing acqCenter.
        /// </returns>
        /// <remarks>
        /// Use this method to by-pass the processing for locating peaks when working with SSA and IQBlock systems only. The intended workflow for use of this method is to find the center, span, rbw, window, acqSpan, and acqSampleRate variables from the initialized SteppedSpectrumMCpp object contained in either an SAMode or PlotState object.
        /// </remarks>
        public StepSegment[] Initialize(SteppedSpectrumMCpp initFrom, DetectorType detector, int numActualSamplesPerTune, 
            int numActualCisprAcqs)
        {
            StepSegment[] segments;
            // When initFrom has not been initialized, no native call is made and an empty array is
            // returned, so callers must treat a zero-length result as "nothing planned" rather
            // than as a failure.
            if (initFrom.m_initialized)
            {
                double actualRBW = 0; // unused
                segments = initialize(initFrom.m_centerF, initFrom.m_span, initFrom.m_rbw,
                initFrom.m_window, initFrom.m_tracePoints, initFrom.m_acqSpan, initFrom.m_acqSampleRate, 
                detector, numActualSamplesPerTune, out actualRBW, false, initFrom.m_vbwEnabled, initFrom.m_vbw, numActualCisprAcqs);
            }
            else
            {
                segments = new StepSegment[0];
            }

            return segments;

        }

        /// <summary>
        /// Re-initializes from the parameters captured by an earlier Initialize call on this same
        /// instance.
        /// </summary>
        public StepSegment[] Initialize(int numActualSamplesPerTune, 
            int numActualCisprAcqs)
        {
            StepSegment[] segments;
            // Re-plans with this object's own stored settings and detector, only changing the
            // per-tune sample count and the CISPR acquisition count; before a first successful
            // initialize it returns an empty array.
            if (m_initialized)
            {
                double actualRBW = 0; // unused
                segments = initialize(m_centerF, m_span, m_rbw,
                m_window, m_tracePoints, m_acqSpan, m_acqSampleRate, 
                m_detector, numActualSamplesPerTune, out actualRBW, false, m_vbwEnabled, m_vbw, numActualCisprAcqs);
            }
            else
            {
                segments = new StepSegment[0];
            }

            return segments;

        }

        
        /// <summary>
        /// Early initialization of the SteppedSpectrum for purposes of determining the parameters in preparation for a final Initialize call. Meant to be able to ask questions about the acquisition to be initialized in the future. Based on trace parameters and ADC parameters. Uses a detector type of Max. Video BW is disabled. Returns the optimized StepSegment results.
        /// </summary>
        /// <param name="center">SA Center Frequency of trace</param>
        /// <param name="span">Frequency Span of trace</param>
        /// <param name="rbw">Requested RBW filter. Actual realized RBW is generally different</param>
        /// <param name="window">WindowType for post-FFT windowing</param>
        /// <param name="tracePoints">Frequency domain points in trace</param>
        /// <param name="acqSpan">Nyquist span of data that will arrive from ADC</param>
        /// <param name="acqSampleRate">Sample rate of ADC. Does not account for any further IQBlock decimation</param>
        /// <returns>
        /// StepSegment[] structure. Length will be number of steps to be performed in the data capture based on input parameters. Array is sorted by increasing acqCenter.
        /// </returns>
        public StepSegment[] InitializeEnquiryOnly(double center, double span, double rbw, WindowType window, int tracePoints, 
            double acqSpan, double acqSampleRate)
        {
            // Video bandwidth processing is disabled here; the vbw value of zero is passed only to
            // fill the parameter.
            StepSegment[] segments = InitializeEnquiryOnly(center, span, rbw,
                window, tracePoints, acqSpan, acqSampleRate, false, 0);

            return segments;
        }

        /// <summary>
        /// Early initialization of the SteppedSpectrum for purposes of determining the parameters in preparation for a final Initialize call. Meant to be able to ask questions about the acquisition to be initialized in the future. Based on trace parameters and ADC parameters. Returns the optimized StepSegment results.
        /// </summary>
        /// <param name="center">SA Center Frequency of trace</param>
        /// <param name="span">Frequency Span of trace</param>
        /// <param name="rbw">Requested RBW filter. Actual realized RBW is generally different</param>
        /// <param name="window">WindowType for post-FFT windowing</param>
        /// <param name="tracePoints">Frequency domain points in trace</param>
        /// <param name="acqSpan">Nyquist span of data that will arrive from ADC</param>
        /// <param name="acqSampleRate">Sample rate of ADC. Does not account for any further IQBlock decimation</param>
        /// <param name="enableVBW">Enable or disable Video Bandwidth postprocessing</param>
        /// <param name="vbw">Video Bandwidth in Hz</param>
        /// <returns>
        /// StepSegment[] structure. Length will be number of steps to be performed in the data capture based on input parameters. Array is sorted by increasing acqCenter.
        /// </returns>
        public StepSegment[] InitializeEnquiryOnly(double center, double span, double rbw, WindowType window, int tracePoints, 
            double acqSpan, double acqSampleRate, [MarshalAs(UnmanagedType.U1)] bool enableVBW, double vbw)
        {
            double actualRBW = 0; // unused for now
            // The true argument marks this as an enquiry-only plan, which the other Initialize
            // overloads pass as false.
            StepSegment[] segments = initialize(center, span, rbw,
                window, tracePoints, acqSpan, acqSampleRate, DetectorType.Max, 0, out actualRBW, true, enableVBW, vbw, 0);

            return segments;
        }

        /// <summary>
        ///  Early Quick Start initialization of the SteppedSpectrum for purposes of determining the parameters in preparation for a final Initialize call. Meant to be able to ask questions about the acquisition to be initialized in the future. Based on trace parameters and ADC parameters contained in the initFrom data member. Uses the given detector type. Returns the optimized StepSegment results.
        /// </summary>
        /// <param name="initFrom">SteppedSpectrumMCpp object containing valid initialization parameters</param>
        /// <returns>
        /// StepSegment[] structure. Length will be number of IQBlock captures required to complete the full span of the analysis based on the quick start input parameter. Array is sorted by increasing acqCenter.
        /// </returns>  
        /// <remarks>
        /// Use this method to by-pass the processing for locating peaks when working with SSA and IQBlock systems only. The intended workflow for use of this method is to find the center, span, rbw, window, acqSpan, and acqSampleRate variables from the initialized SteppedSpectrumMCpp object contained in either an SAMode or PlotState object.
        /// </remarks>
        public StepSegment[] InitializeEnquiryOnly(SteppedSpectrumMCpp initFrom, DetectorType detector)
        {
            StepSegment[] segments;
            // Enquiry re-plan taking center, span, RBW, window, trace points, converter span and
            // rate and the VBW settings from initFrom, with the caller's detector; sample and
            // CISPR counts are passed as zero.
            if (initFrom.m_initialized)
            {
                double actualRBW = 0; // unused
                segments = initialize(initFrom.m_centerF, initFrom.m_span, initFrom.m_rbw,
                    initFrom.m_window, initFrom.m_tracePoints, initFrom.m_acqSpan, initFrom.m_acqSampleRate, 
                    detector, 0, out actualRBW, true, initFrom.m_vbwEnabled, initFrom.m_vbw, 0);
            }
            else
            {
                segments = new StepSegment[0];
            }

            return segments;

        }

        public double CenterFrequency { get { return m_centerF; } }
        public double Span { get { return m_span; } }
        public double SamplingFrequency { get { return m_acqSampleRate; } }

        /// <summary>
        /// After successfully initialized, will return the number of StepSegment objects contained in the processed span of frequency to be analyzed. This is equivalent to the length of the StepSegment[] arrays returned from an Initialize call.
        /// </summary>
        public int SegmentsLength
        {
            get
            {
                // Before any successful initialize there are no segments, so the count is zero.
                if (m_segments != null)
                    return m_segments.Length;
                return 0;
            }
        }

        /// <summary>
        /// The number of points in the output trace
        /// </summary>
        public int TracePoints { get { return m_tracePoints; } }
        public double ActualRBW { get { return m_actualRBW; } }
        public double VideoBandwidth { get { return m_vbw; } }

        /// <summary>
        /// segmentIndex is not range-checked; an index outside the planned segments throws
        /// IndexOutOfRangeException, while an uninitialized object returns 0 for any index.
        /// </summary>
        public int GetSpectrumOffset(int segmentIndex)
        {
            if (m_segments != null)
                return m_segments[segmentIndex].offset;
            return 0;
        }

        /// <summary>
        /// segmentIndex is not range-checked; an index outside the planned segments throws
        /// IndexOutOfRangeException, while an uninitialized object returns 0 for any index.
        /// </summary>
        public int GetNumberSamples(int segmentIndex)
        {
            if (m_segments != null)
                return m_segments[segmentIndex].samples;
            return 0;
        }

        /// <summary>
        /// Returns the minimum number of SpectrumResults that will be returned based on analysisLength.
        /// </summary>
        public int MinimumNumberSpectrumsInLength(int analysisLength)
        {
            // The block size is kept as a double so the division is done in floating point; an
            // integer division would truncate before Math.Ceiling could round up.
            const double igorBlockSize = 2.0e6;
            // Rounds up to whole 2e6-sample blocks, so 2,000,001 samples give 2 and 4,000,000 give
            // exactly 2; the result is never below 1, so a length of zero or less still counts as
            // one spectrum.
            double c = Math.Ceiling(analysisLength / igorBlockSize);
            return (int)Math.Max(1, c);
        }

        /// <summary>
        /// Based on available segments, starting spectrum without vector output
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ComputeSpectrumSegment(int index, IQArray iqIn, FloatArray spectrumOut)
        {
            double rbw;

            // Segment computation with the second argument as zero; the realized RBW reported
            // through the out parameter is dropped.
            return ComputeSpectrumSegment(index, 0, iqIn, spectrumOut, out rbw);
        }

        /// <summary>
        /// Native resources are released only when disposing is true, so a call with false releases
        /// nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if(disposing)
            {
                CleanUp();
            }

        }

        #region IDisposable implementation
        /// <summary>
        /// IDisposable implementation
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose has already released everything, so finalization is suppressed to avoid a
            // second release pass.
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
