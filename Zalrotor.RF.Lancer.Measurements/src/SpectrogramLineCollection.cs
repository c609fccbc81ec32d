namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using System.Collections;
    using Lancer.DSPLWrapper;
    using RSA.Shared;
    using Lancer.Sources;

    /// <summary>
    /// Abstract class providing a generic representation of a collection of spectrum lines
    /// </summary>
    public abstract class SpectrogramLineCollection : ISpectrogramLineCollection, IDisposable
    {
        #region data

        /// <summary> Protected data item with the collection of iq samples </summary>
        protected IQArray m_iqSamples = new IQArray();
        /// <summary> Working output array with the calculated spectrum values </summary>
        protected FloatArray m_spectrum = new FloatArray();
        /// <summary> the array used as a return from the sub spectrum calc. </summary>
        protected FloatArray m_subSpectrum = new FloatArray();
        /// <summary> Data item holding a line without a spectrum </summary>
        protected SpectrogramLine m_lineNoSpectrum = new SpectrogramLine();
        /// <summary> internal list of candidates for cache allocation </summary>
        protected ArrayList m_unusedLines = new ArrayList();

        #endregion

        #region declarations

        /// <summary> The line currently being combined </summary>
        protected SpectrogramLine m_workingLine;

        //DSP instances for spectrum analysis and settings queries
        /// <summary> DSP instance for spectrum analysis </summary>
        protected DSPLWrapper.SteppedSpectrumMCpp m_dsp;
        private DSPLWrapper.SteppedSpectrumMCpp m_dspForSettings;

        private Aborting m_abortDelegate;

        //Input Parameters
        private INumericParameter m_zoomInParameter;
        private INumericParameter m_zoomOutParameter;
        private IBooleanParameter m_overlapEnableParameter;
        private INumericParameter m_overlapAmountParameter;
        private IAnalysisTimingParameters m_timingParams;


        //status
        private bool m_multiAcq;
        /// <summary> The record sets </summary>
        protected IRecordSetCollection m_records;
        /// <summary> Number of lines combined into the working line </summary>
        protected int m_numberLinesCombined;
        private int m_zoomFactor = 1;
        private ZoomMode m_zoomMode = 0;
        private int m_maxNumFrames;
        private DetectorType m_detector = DetectorType.Max;
        private ITraceCorrector m_traceCorrector;
        private int m_analysisStart;
        private int m_analysisLength = -1;
        private int m_frameLength = -1;
        /// <summary> Combiner used when adding lines </summary>
        protected ISpectrogramLineCompression m_addLineCombiner;

        private double m_samplingFrequency;

        /// <summary> The current line range </summary>
        protected LineRange m_lineRange;

        //status condition delegate
        private SetStatusCondition m_statConditionDelegate;

        #endregion

        #region properties

        /// <summary>
        /// Number of lines.
        /// </summary>
        public abstract long Count { get; }

        /// <summary>
        /// Maximum number of lines.
        /// </summary>
        public abstract long MaxCount { get; }

        /// <summary>
        /// Maximum zoom in factor.
        /// </summary>
        public abstract int MaxZoomIn { get; }

        /// <summary>
        /// Maximum zoom out factor.
        /// </summary>
        public abstract int MaxZoomOut { get; }

        /// <summary>
        /// Delegate for aborting an analysis.
        /// </summary>
        public Aborting AbortingDelegate
        {
            set { m_abortDelegate = value; }
        }

        /// <summary>
        /// TraceCorrector for applying correction to sub on the collections of lines
        /// </summary>
        public ITraceCorrector TraceCorrector
        {
            set { m_traceCorrector = value; }
        }

        /// <summary>
        /// Maximum number of frames
        /// </summary>
        public int MaxNumberFrames
        {
            get { return m_maxNumFrames; }
            set { m_maxNumFrames = value; }
        }

        /// <summary>
        /// Mode for determining the zoom factor.
        /// </summary>
        public ZoomMode ZoomFactorMode
        {
            get { return m_zoomMode; }
            set { m_zoomMode = value; }
        }

        /// <summary>
        /// Spectrogram trace detector
        /// </summary>
        public Lancer.DSPLWrapper.DetectorType Detector
        {
            get { return m_detector; }
            set { m_detector = value; }
        }

        /// <summary>
        /// Zoom in factor parameter.
        /// </summary>
        public INumericParameter ZoomInParameter
        {
            set { m_zoomInParameter = value; }
        }

        /// <summary>
        /// Zoom factor resolution multiple (>= 0).
        /// </summary>
        public int ZoomFactor
        {
            get { return m_zoomFactor; }
            set { m_zoomFactor = value; }
        }

        /// <summary>
        /// Zoom out factor parameter.
        /// </summary>
        public INumericParameter ZoomOutParameter
        {
            set { m_zoomOutParameter = value; }
        }

        /// <summary>
        /// Overlap Enable parameter.
        /// </summary>
        public IBooleanParameter OverlapEnableParameter
        {
            set { m_overlapEnableParameter = value; }
        }

        /// <summary>
        /// Sets the SteppedSpectrumMCpp object to be used in computing the spectrum
        /// </summary>
        public DSPLWrapper.SteppedSpectrumMCpp SpectrumDSP
        {
            set { m_dsp = value; }
        }

        /// <summary>
        /// Sets the SteppedSpectrumMCpp object that supplies the settings
        /// used in computing the spectrum
        /// </summary>
        public DSPLWrapper.SteppedSpectrumMCpp DSPForSettings
        {
            set { m_dspForSettings = value; }
        }

        /// <summary>
        /// Gets or sets the sampling frequency of the data in the SteppedSpectrumMCpp object
        /// </summary>
        public double SamplingFrequency
        {
            get { return m_samplingFrequency; }
            set { m_samplingFrequency = value; }
        }

        /// <summary>
        /// Timing parameters.
        /// </summary>
        public IAnalysisTimingParameters TimingParameters
        {
            set { m_timingParams = value; }
        }

        /// <summary>
        /// Get/Set the length of the frame.
        /// </summary>
        public int FrameLength
        {
            get { return m_frameLength; }
            set { m_frameLength = value; }
        }

        /// <summary>
        /// Get the current line collections range
        /// </summary>
        public LineRange CurrentLineRange
        {
            get { return m_lineRange; }
        }

        /// <summary>
        /// The analysis band width in samples
        /// </summary>
        public Int32 AnalysisLength
        {
            get { return m_analysisLength; }
            set { m_analysisLength = value; }
        }

        /// <summary>
        /// Overlap Amount parameter.
        /// </summary>
        public INumericParameter OverlapAmountParameter
        {
            set { m_overlapAmountParameter = value; }
        }

        /// <summary>
        /// Number of lines per record.
        /// </summary>
        public virtual int NumberLinesPerRecord
        {
            get { return 1; }
        }

        /// <summary>
        /// Sets the range and resolution of the Zoom in and out factor parameters.
        /// </summary>
        public void SetZoomFactorRange()
        {
            if (m_zoomInParameter != null)
            {
                m_zoomInParameter.SetRange(1, MaxZoomIn, UnitsType.None);
            }

            if (m_zoomOutParameter != null)
            {
                m_zoomOutParameter.SetRange(1, MaxZoomOut, UnitsType.None);
            }
        }

        /// <summary>
        /// Sets the Overlap Amount
        /// </summary>
        public void SetOverlapAmount()
        {
            if (m_overlapEnableParameter != null)
            {
                m_overlapAmountParameter.Value = OverlapAmount;
            }
        }

        /// <summary>
        /// Method for segment analysis
        /// </summary>
        /// <param name="analysisStart"> start the new segment</param>
        /// <param name="analysisLength"> length </param>
        public void SetAnalysisWindow(int analysisStart, int analysisLength)
        {
            m_analysisStart = analysisStart;
            m_analysisLength = analysisLength;
        }

        /// <summary>
        /// Gets or sets the status condition update delegate
        /// </summary>
        public SetStatusCondition StatusConditionDelegate
        {
            get { return m_statConditionDelegate; }
            set { m_statConditionDelegate = value; }
        }

        /// <summary>
        /// Gets or sets the Multi Acq flag
        /// </summary>
        public bool MultiAcq
        {
            get { return m_multiAcq; }
            set { m_multiAcq = value; }
        }

        /// <summary>
        /// Gets or sets the Record Sets
        /// </summary>
        public IRecordSetCollection RecordSets
        {
            get { return m_records; }
            set { m_records = value; }
        }

        /// <summary>
        /// Current timestamp of the most recent line.
        /// </summary>
        public abstract TimeStamp LatestTimestamp { get; }

        /// <summary>
        /// Current timestamp of the earliest line.
        /// </summary>
        public abstract TimeStamp EarliestTimestamp { get; }

        /// <summary>
        /// Gets the zoom out factor to use for autoscale for a number of lines.
        /// </summary>
        public abstract int GetAutoScaleZoomOut(int numberLines);

        /// <summary>
        /// Returns the actual amount of overlap.
        /// </summary>
        public virtual double OverlapAmount { get { return 0; } }

        /// <summary>
        /// Gets the number of FFT frames 
        /// </summary>
        protected int FramesPerRecord
        {
            get
            {
                // make it at least one
                return (FrameLength > 0) ? Math.Max(1, AnalysisLength / FrameLength) : 1;
            }
        }

        /// <summary>
        /// Gets an indication of whether the current analysis should be aborted.
        /// This is needed to abort from within a long analysis.
        /// </summary>
        protected bool AbortAnalysis
        {
            get { return m_abortDelegate != null && m_abortDelegate.Invoke(); }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Normal constructor.
        /// </summary>
        public SpectrogramLineCollection()
        {
            m_spectrum.Count = SpectrogramLine.Length;
        }

        #endregion

        #region methods

        /// <summary>
        /// Return the line at a specific line number.
        /// </summary>
        /// <param name="lineNumber"> The line number, starting with 0 at the first line. </param>
        /// <param name="line"> The line to return. </param>
        /// <returns> LinesStatus indicating the success of retrieving the line. </returns>
        public abstract LinesStatus GetLine(long lineNumber, out SpectrogramLine line);

        /// <summary>
        /// Return the line that contains the most of a specified timestamp.
        /// </summary>
        /// <param name="timestamp"> The timestamp to find. </param>
        /// <returns> The line number of the first line containing the timestamp. </returns>
        public abstract long GetLineNumber(TimeStamp timestamp);

        /// <summary>
        /// Adds a new record to the collection.
        /// </summary>
        /// <returns>LinesStatus indicating the status of the operation</returns>
        public abstract LinesStatus NewRecord(IIQData record, int segmentIndex, bool segmentValid, int cisprPieceIndex, int numCisprPieces, out int numberNewLines, out int actualAnalysisLength, out bool latestLineChanged);

        /// <summary>
        /// Gets the latest line that is not yet complete.
        /// </summary>
        /// <returns>The incomplete line</returns>
        public abstract SpectrogramLine GetIncompleteLatestLine();

        /// <summary>
        /// Sets the current line range.
        /// </summary>
        /// <param name="lineRange">The line range to become current</param>
        /// <param name="abortDelegate">Delegate for aborting the modification if possible</param>
        /// <returns>LinesStatus indicating the status of the operation</returns>
        public abstract LinesStatus SetLineRange(LineRange lineRange, AbortPrepare abortDelegate);

        /// <summary>
        /// Clear all lines and the spectrogram display.
        /// </summary>
        public abstract void Clear();

        /// <summary>
        /// Dispose the object
        /// </summary>
        public virtual void Dispose()
        {
        }

        #endregion

        #region implementation

        /// <summary>
        /// Compute a spectrum line from a record.
        /// </summary>
        /// <param name="record"> The record from which to take data. </param>
        /// <param name="segmentIndex"> The segment for analysis </param>
        /// <param name="start">The start index of the IQ data.</param>
        /// <param name="segmentValid"> indicator that the segment is valid</param>
        /// <param name="length">How many samples from the record to use.</param>
        /// <param name="samplingFrequency"> sampling frequency</param>
        /// <param name="cisprPieceIndex">Sub spectrum index for CISPR segment processing</param>
        /// <param name="numCisprPieces">Total number sub spectra to be combined</param>
        /// <param name="errorCode"> error code out value</param>
        /// <param name="errorMessage"> error message</param>
        /// <param name="lineNoSpectrum">out the spectogram line</param>
        /// <param name="spectrumArray">out the un-combined spectogram array</param>
        /// <param name="actualFrameLength"> the actualy number of frame samples used for computing the spectrogram line</param>
        /// <param name="segmentsCount"> number of segments (Spans)</param>
        /// <returns> LinesStatus indicating success or failure. </returns>
        protected LinesStatus ComputeLine(IIQData record, int segmentIndex, bool segmentValid, int start, int length, double samplingFrequency, int cisprPieceIndex, int numCisprPieces, out SpectrogramLine lineNoSpectrum, out FloatArray spectrumArray, out int errorCode, out string errorMessage, out int actualFrameLength, out int segmentsCount)
        {
            lineNoSpectrum = null;
            spectrumArray = null;

            errorCode = 2345;
            LinesStatus status = LinesStatus.Success;
            errorMessage = String.Empty;

            actualFrameLength = 0;
            segmentsCount = 1;

            double resolutionbandwidth = 0;

            // Number of samples per frame comes from the settings DSP for this segment, capped at
            // the requested length so that a frame never reads past the window the caller gave.
            int numberSamples = m_dspForSettings.GetNumberSamples(segmentIndex);
            numberSamples = Math.Min(numberSamples, length);

            int numberFrames = 0;
            int segmentStartIndex = 0;
            // compute number of possible frames
            if (numberSamples > 0)
            {
                // Only whole frames are analysed; leftover samples are dropped. For example, a
                // length of 10000 with 4096 samples per frame gives 2 frames and 1808 unused
                // samples.
                numberFrames = length / numberSamples;
                // Starts one frame before start, because the loop adds numberSamples before each
                // read, so the first frame begins exactly at start.
                segmentStartIndex = start - numberSamples;
            }

            bool cisprOn = false;

            // accumulate each segment of the line into a spectrum
            for (int frame = 0; frame < numberFrames; frame++)
            {
                // Moves to the next frame before reading; this must stay ahead of GetData to match
                // the pre-decrement above.
                segmentStartIndex += numberSamples;

                // An abort only marks the status; the loop keeps going, and the partial line is
                // still finalized below, since Aborted is handled like Success.
                if (AbortAnalysis)
                {
                    status = LinesStatus.Aborted;
                }

                // read and copy a segment of IQ data into an array
                if (record.GetData(segmentStartIndex, numberSamples, m_iqSamples) == false)
                {
                    status = LinesStatus.CantGetIQData;
                    break;
                }

                // try each spectrum segment for this overall line
                try
                {
                    // The DSP is reinitialized for each frame from the settings instance with the
                    // actual sample count. A null or empty step list means no spectrum can be
                    // produced.
                    StepSegment[] steps = m_dsp.Initialize(m_dspForSettings,
                             DetectorType.Rosenfell,
                             m_iqSamples.Count, numCisprPieces);

                    if ((steps == null) || (steps.Length == 0))
                    {
                        status = LinesStatus.Failure;
                        break;
                    }

                    m_dsp.ComputeSpectrumSegmentNoDetector(segmentIndex, frame, m_iqSamples, out resolutionbandwidth);
                    // Adds this frame into the CISPR piece through the detector, writing into
                    // m_subSpectrum, which is read later by CombineSubSpectrums.
                    m_dsp.ComputePartialSpectrumSegmentWithDetector(segmentIndex, frame, 0, cisprPieceIndex, m_subSpectrum, m_detector);

                    segmentsCount = steps.Length;
                    // More than one step means the line is built from several sub-spectra; this
                    // becomes the line's MultipleRecords flag.
                    cisprOn = steps.Length > 1;
                    actualFrameLength += numberSamples;
                }
                catch (Exception ex)
                {
                    // computing error
                    if (ex is DSPLWrapperException)
                    {
                        errorMessage = (ex as DSPLWrapperException).Message;
                        // Only DSPLWrapperException carries a code and message. Other exceptions
                        // keep the default code and an empty message but still end as
                        // AnalysisFailure.
                        errorCode = (ex as DSPLWrapperException).ErrorCode;
                    }
                    status = LinesStatus.AnalysisFailure;
                    break;
                }
            }

            // Finalization and line output happen only on the last CISPR piece; earlier pieces
            // just accumulate and return with both outputs null.
            if (cisprPieceIndex >= (numCisprPieces - 1))
            {
                m_dsp.FinalizeSpectrumSegmentWithDetector(segmentIndex, 0, m_subSpectrum, m_detector);

                // no problems
                if (status == LinesStatus.Success || status == LinesStatus.Aborted)
                {
                    // Only record ID 0 sets the line timestamp and RBW, so a line combined from
                    // several records keeps the timing of its first record. The offset is start
                    // divided by the sampling rate, so start 2000 at 1e6 Hz gives 0.002 s.
                    if (record.ID == 0)
                    {
                        m_lineNoSpectrum.SetTimestamp(record.Timestamp, (decimal)(start / samplingFrequency));
                        m_lineNoSpectrum.ResolutionBandwidth = resolutionbandwidth;
                    }

                    // combine all the spectrum frames across the analysis bandwidth
                    FloatArray updateSpectrum = CombineSubSpectrums(m_dsp.GetSpectrumOffset(segmentIndex), m_dsp.SegmentsLength, segmentIndex, segmentValid);
                    if ((updateSpectrum != null))
                    {
                        // decimate the spectrum to the length of line
                        int decimationFactor = GetDecimationFactor(updateSpectrum.Count);
                        if (decimationFactor > 1)
                        {
                            // Decimates in place; the input and output are the same array.
                            m_dsp.DecimateSpectrum(updateSpectrum, updateSpectrum, decimationFactor);
                        }

                        // current span could have shifted since initialization
                        double startFrequency = (m_dsp.CenterFrequency - (m_dsp.Span / 2));
                        double stopFrequency = (startFrequency + m_dsp.Span);

                        // apply a trace correction if it's available
                        CorrectTrace(updateSpectrum, startFrequency, stopFrequency);

                        // update line
                        m_lineNoSpectrum.XStart = startFrequency;
                        m_lineNoSpectrum.XRange = m_dsp.Span;
                        m_lineNoSpectrum.RecordSetId = record.RecordSetID;
                        // Uses only the samples actually analysed, so a line cut short by a break
                        // reports a shorter time.
                        m_lineNoSpectrum.TimeLength = actualFrameLength / samplingFrequency;
                        m_lineNoSpectrum.Valid = true;

                        m_lineNoSpectrum.MultipleRecords = cisprOn;

                        // The same m_lineNoSpectrum instance is returned on every call, so callers
                        // must copy it before the next ComputeLine.
                        lineNoSpectrum = m_lineNoSpectrum;
                        spectrumArray = updateSpectrum;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Corrects a Spectrogram Trace vector
        /// </summary>
        /// <param name="trace">spectrogram trace</param>
        /// <param name="start">start of trace frequency</param>
        /// <param name="stop">stop of trace frequency</param>
        private void CorrectTrace(FloatArray trace, double start, double stop)
        {
            if (m_traceCorrector != null)
            {
                m_traceCorrector.Correct(trace, UnitsType.Hz, start, stop);
            }
        }

        /// <summary>
        /// Add a line (without spectrum) and spectrum to the collection, going through the line combine object
        /// </summary>
        /// <param name="lineWithoutSpectrum"> The line to add with an invalid spectrum </param>
        /// <param name="spectrum"> The spectrum corresponding to the line to add </param>
        protected void AddLine(SpectrogramLine lineWithoutSpectrum, FloatArray spectrum)
        {
            // The working line is taken from the recycle pool when possible, so a new object is
            // allocated only when the pool is empty.
            if (m_workingLine == null)
            {
                if (m_unusedLines.Count > 0)
                {
                    m_workingLine = m_unusedLines[0] as SpectrogramLine;
                    m_unusedLines.RemoveAt(0);
                }
                else
                {
                    m_workingLine = new SpectrogramLine();
                }
            }

            // The first line of a combination supplies the metadata; later lines contribute only
            // spectrum data through the combiner.
            if (m_numberLinesCombined == 0)
            {
                m_workingLine.SetValues(lineWithoutSpectrum, null);
            }

            // The count is pre-incremented, so the combiner receives 1 for the first line, which
            // it can use as the divisor for averaging.
            m_addLineCombiner.AddLine(spectrum, m_workingLine, ++m_numberLinesCombined);
        }

        /// <summary>
        /// Complies an added line and returns the unused object to the available pool
        /// </summary>
        /// <param name="unusedLine"> The line to recycle </param>
        protected void AddLineComplete(SpectrogramLine unusedLine)
        {
            // recycle extra line
            if (unusedLine != null)
            {
                // Returns the line to the pool that AddLine draws from.
                m_unusedLines.Add(unusedLine);
            }

            // end of a new line
            m_numberLinesCombined = 0;
            // Clearing the working line makes the next AddLine start a fresh combination.
            m_workingLine = null;
        }

        /// <summary>
        /// The delegate used by FindContainingTimestamp() to get the timestamp
        /// </summary>
        /// <param name="itemIndex"> The index to get </param>
        /// <param name="ts"> The timestamp desired (input) </param>
        /// <param name="containsTs"> A value indicating whether the timestamp found contained
        /// the timestamp input </param>
        /// <param name="tsOut"> The timestamp found </param>
        /// <returns> Success or failure of the timestamp found. </returns>
        protected delegate bool GetTimestamp(int itemIndex, TimeStamp ts, out bool containsTs, out TimeStamp tsOut);

        /// <summary>
        /// Utility for binary searches that search for a specified timestamp within a collection of items.
        /// </summary>
        /// <param name="itemIndex"> The initial item index to check for the timestamp. </param>
        /// <param name="ts"> The timestamp to find. </param>
        /// <param name="step"> The index step to make for the next item to check. </param>
        /// <param name="maxItemIndex"> The maximum index that can be checked. </param>
        /// <param name="getDelegate"> The delegate to use to get timestamps. </param>
        /// <returns> The item containing the timestamp. </returns>
        protected int FindContainingTimestamp(
            int itemIndex,
            TimeStamp ts,
            int step,
            int maxItemIndex,
            GetTimestamp getDelegate)
        {
            TimeStamp lineTimestamp;
            bool containsTimestamp;
            int originalIndex = itemIndex;

            // at end of search
            if (step == 0 || (!getDelegate(itemIndex, ts, out containsTimestamp, out lineTimestamp)))
            {
                return itemIndex;
            }

            // found timestamp
            if (containsTimestamp)
            {
                return itemIndex;
            }

            // timestamp is later, is it in the next record?
            if (ts >= lineTimestamp)
            {
                TimeStamp nextLineTimestamp;
                // Checks the neighbour first, so targets one item away resolve without recursing.
                bool nextHit = getDelegate(itemIndex + 1, ts, out containsTimestamp, out nextLineTimestamp);

                if (containsTimestamp)
                {
                    return itemIndex + 1;
                }
                else if (!nextHit || ts < nextLineTimestamp)
                {
                    return itemIndex;
                }
                else
                {
                    // halve the remainder
                    return FindContainingTimestamp(
                        Math.Min(maxItemIndex, itemIndex + step),
                        ts,
                        RSAMath.RoundInt(step / 2.0),
                        maxItemIndex,
                        getDelegate);
                }
            }
            else if (ts < lineTimestamp)
            {
                // timestamp is earlier, is it in the previous record?
                TimeStamp prevLineTimestamp;
                bool prevHit = getDelegate(itemIndex - 1, ts, out containsTimestamp, out prevLineTimestamp);

                if (containsTimestamp)
                {
                    return itemIndex - 1;
                }
                else if (!prevHit || ts >= prevLineTimestamp)
                {
                    // A missing previous item, or one that starts at or before ts, resolves to
                    // that previous item. This can return -1 when itemIndex is 0.
                    return itemIndex - 1;
                }
                else
                {
                    // halve the remainder
                    return FindContainingTimestamp(
                    Math.Max(0, itemIndex - step),
                    ts,
                    RSAMath.RoundInt(step / 2.0),
                    maxItemIndex,
                    getDelegate);
                }
            }

            // Reached only when ts compares as neither >= nor < lineTimestamp.
            return originalIndex;
        }

        /// <summary>
        /// Report Status Conditions
        /// </summary>
        /// <param name="status"> LinesStatus of the report </param>
        /// <param name="errorCode"> Error code from the report </param>
        /// <param name="errorMessage"> Error message from the report </param>
        /// <param name="actualRBW"> the resolution band width from the analysis </param>
        protected void ReportStatusConditions(LinesStatus status, int errorCode, string errorMessage, double actualRBW)
        {
            if (StatusConditionDelegate != null)
            {
                bool analysisFailure = status == LinesStatus.AnalysisFailure;
                bool cantGetIQData = status == LinesStatus.CantGetIQData;

                // Every condition is reported on every call, both set and cleared, so a condition
                // that has ended is cleared by the next report.
                StatusConditionDelegate(SanityItem.SpectrogramAnalysisFailue, errorCode, analysisFailure, errorMessage);
                StatusConditionDelegate(SanityItem.SpectrogramCantGetIQData, errorCode, cantGetIQData, string.Empty);
                // Both RBW conditions receive the same RBW and flag; telling more from less is
                // left to the delegate.
                StatusConditionDelegate(SanityItem.SpectrogramMoreRBW, actualRBW, actualRBW > 0.0, string.Empty);
                StatusConditionDelegate(SanityItem.SpectrogramLessRBW, actualRBW, actualRBW > 0.0, string.Empty);
            }
        }

        /// <summary>
        /// Return the zoom factor corresponding to a given zoom multiple
        /// </summary>
        /// <param name="zoomFactor"> The zoom factor.</param>
        /// <returns> The zoom multiple. </returns>
        protected int GetZoomMultiple(int zoomFactor)
        {
            if (zoomFactor > 0)
            {
                // The factor is a power-of-two exponent: a factor of 3 gives a multiple of 8. Zero
                // or negative factors give 1.
                return 1 << zoomFactor; // 2 ^ zoomFactor
            }
            return 1;
        }

        /// <summary>
        /// Determines a zoom factor for a given zoom multiple.
        /// </summary>
        /// <param name="zoomMultiple"> The zoom multiple. Must be 1 or greater. </param>
        /// <returns> The zoom factor corresponding to the zoom multiple. </returns>
        protected int GetZoomFactor(int zoomMultiple)
        {
            int zoomFactor = -1;
            // Computes floor(log2) by shifting: a multiple of 8 gives 3, 12 gives 3, and 1 or less
            // gives 0.
            while (zoomMultiple > 0)
            {
                zoomMultiple >>= 1;
                zoomFactor++;
            }

            return Math.Max(0, zoomFactor);
        }

        /// <summary>
        /// Accessor for the currently combining line.
        /// </summary>
        protected SpectrogramLine CombinedLine
        {
            get { return m_workingLine; }
        }

        /// <summary>
        /// Property indicating whether the Overlap parameter is enabled.
        /// </summary>
        protected bool OverlapEnable
        {
            get { return m_overlapEnableParameter.Value; }
        }

        /// <summary>
        /// Gets and sets the start of an analysis segment
        /// </summary>
        protected int AnalysisStart
        {
            get { return m_analysisStart; }
            set { m_analysisStart = value; }
        }

        /// <summary>
        /// Number of segments in the analysis.
        /// </summary>
        protected int SegmentsLength
        {
            get { return m_dsp.SegmentsLength; }
        }

        /// <summary>
        /// Debug output hook.
        /// </summary>
        /// <param name="msg"> The message to write </param>
        protected void DebugWrite(string msg)
        {
        }

        #endregion

        /// <summary>
        /// Combines all the sub spectrums in the np segments in m_spectrum array
        /// </summary>
        /// <param name="spectrumOffset"> Starting sample for the array index
        /// This offset is to handle where each spectrum overlaps</param>
        /// <param name="numSubSpectrums">number of the sub spectrums to be combined</param>
        /// <param name="subSpectrumIndex"> index from 0 to numSubSpectrums - 1</param>
        /// <param name="segmentValid"> segment valid indicator</param>
        /// <returns> completed spectrogram line</returns>
        private FloatArray CombineSubSpectrums(int spectrumOffset, int numSubSpectrums, int subSpectrumIndex, bool segmentValid)
        {
            // fill out the current spectrum
            FloatArray retArray = null;

            if (numSubSpectrums > 1)
            {
                // The shared m_spectrum grows to fit this piece at its offset, and keeps its
                // contents across calls so that pieces accumulate.
                if ((m_spectrum.Count) < (m_subSpectrum.Count + spectrumOffset))
                {
                    m_spectrum.Count = m_subSpectrum.Count + spectrumOffset;
                }
                if (segmentValid == true)
                {
                    // normal operation
                    for (int i = 0; i < m_subSpectrum.Count; i++)
                    {
                        m_spectrum[i + spectrumOffset] = m_subSpectrum[i];
                    }
                }
                else
                {
                    for (int i = 0; i < m_subSpectrum.Count; i++)
                    {
                        // An invalid segment is filled with float.MinValue so it is shown at the
                        // bottom rather than with stale data.
                        m_spectrum[i + spectrumOffset] = float.MinValue;
                    }
                }
                // wrap up when all segments are covered
                if (subSpectrumIndex == numSubSpectrums - 1)
                {
                    // The index number of CISPR spectrums to pass FinalizeSpectrumSegmentWithDetector may be known by 
                    // the rounding of numbers.because numbers of CISPR segments may be different.
                    m_spectrum.Count = spectrumOffset + m_subSpectrum.Count;
                    // The whole-line array is returned only after the last sub-spectrum; before
                    // that, null is returned and the caller skips the update.
                    retArray = m_spectrum;
                }
            }
            else
            {
                // A single segment needs no stitching, so the sub-spectrum itself is the line.
                retArray = m_subSpectrum;
            }
            return retArray;
        }

        /// <summary>
        /// Gets the decimation factor required to make the input FFT frame match the length of a Spectrogram
        /// Line that can be display via IPC.
        /// </summary>
        /// <param name="inputCount"> The number of samples in the frame.</param>
        /// <returns> The factor that the FFT data needs to be decimated in order to fix 
        /// SpectrogramLine.Length</returns>
        private int GetDecimationFactor(int inputCount)
        {
            int factor = 1;

            // if there is an odd number of samples, remove one for calculations
            if (inputCount % 2 != 0)
            {
                // Odd counts are made even on both sides so that, for example, 1601 against 800 is
                // treated as 1600/800 = 2.
                inputCount--;
            }

            // if the line length is odd, remove one for calculations
            int spectrogramLineLength = SpectrogramLine.Length;
            if (spectrogramLineLength % 2 != 0)
            {
                spectrogramLineLength--;
            }

            double exactFactor = (double)(inputCount) / (double)(spectrogramLineLength);

            //round to the nearest whole number
            factor = RSAMath.RoundInt(exactFactor);

            // don't use fractional factor
            if ((factor != (int)exactFactor) || (factor == 0))
            {
                factor = 1;
            }

            return factor;
        }
    }
}
