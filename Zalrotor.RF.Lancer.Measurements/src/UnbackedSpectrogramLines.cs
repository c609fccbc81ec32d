using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Presents a view of the SpectrogramLine collection using a SpectrogramLineCollection.
    /// No additional memory is needed for a backing collection, but zoom-out must be performed
    /// at acquisition.
    /// </summary>
    public class UnbackedSpectrogramLines : SpectrogramLineCollection
    {
        /// <summary>
        /// Initial capacity of the spectrogram line collection. Should handle
        /// 11 seconds of data at maximum acquisition bandwidth.
        /// </summary>
        private const int defaultCapacity = 1000;

        /// <summary>
        /// Enumerated parameter containing combine line setting.
        /// </summary>
        private IEnumParameter<TraceProcessing> m_traceProcessing;

        /// <summary>
        /// Enumerated parameter containing add line compression method setting.
        /// </summary>
        private LineCompressionMethod m_addLineMethod = LineCompressionMethod.Undefined; //set to an invalid state to force updating.

        /// <summary>
        /// Numeric parameter containing add line compression time setting.
        /// </summary>
        private INumericParameter m_addLineCompressionTimeParameter;

        /// <summary>
        /// Time of latest line.
        /// </summary>
        private DateTime m_timeLastLineAdded = DateTime.Now;

        /// <summary>
        /// Time between lines.
        /// </summary>
        private double m_timeBetweenLines;

        /// <summary>
        /// Queue of spectrogram lines.
        /// </summary>
        private SpectrogramLineCircularQueue m_lines;

        /// <summary>
        /// Spectrogram line returned with zoom out.
        /// </summary>
        private SpectrogramLine m_getZoomedLine = new SpectrogramLine();

        /// <summary>
        /// Tool for helping manage notify for IRunnables.
        /// </summary>
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        /// <summary>
        /// Default timestamp for empty lines.
        /// </summary>
        private TimeStamp m_invalidTimestamp = new TimeStamp(0);

        /// <summary>
        /// GetTimestamp method, used in classes that search for timestamps in the line collection.
        /// </summary>
        private GetTimestamp m_getLineTimestampDelegate;

        /// <summary>
        /// Record set ID of the most recent record.
        /// </summary>
        int m_newRecordSetId = -1;

        /// <summary>
        /// Construct the SpectrogramLines with the specified capacity.
        /// </summary>
        /// <param name="capacity">Maximum number of lines this object can
        /// currently hold.</param>
        public UnbackedSpectrogramLines(int capacity)
        {
            // The capacity fixes the ring size for the life of the object; Clear empties the ring
            // but never resizes it.
            Initialize(capacity);
        }

        /// <summary>
        /// Construct the SpectrogramLines with the default capacity.
        /// </summary>
        public UnbackedSpectrogramLines()
        {
            Initialize(defaultCapacity);
        }

        /// <summary>
        /// Get the number of valid lines currently available in this collection.
        /// </summary>
        public override long Count
        {
            get
            {
                // In SingleAcq the ratio can be fractional, so the count is rounded up: 3 cached
                // lines at 0.5 lines each give 2 external lines, not 1.
                return (long)Math.Ceiling(m_lines.Count * ExternalLinesPerCachedLine);
            }
        }

        /// <summary>
        /// The capacity for external lines.  Since zoom-out is performed at
        /// acquisition time, this will match the number of cached lines possible.
        /// </summary>
        public override long MaxCount
        {
            get
            {
                // Uses the same ratio as Count, so MaxCount follows the current zoom and mode
                // rather than staying fixed at the ring capacity.
                return (long)Math.Ceiling(m_lines.Capacity * ExternalLinesPerCachedLine);
            }
        }

        /// <summary>
        /// Returns an approximate number of lines per record, without any zoom
        /// out applied.
        /// </summary>
        public override int NumberLinesPerRecord
        {
            get
            {
                int lines = 1;
                if (SingleAcq)
                {
                    double numLines = (FramesPerRecord * SingleAcqLinesPerFrame);
                    // Clamped to at least one line, so a zoom that combines several frames per
                    // line never reports zero lines per record.
                    lines = (int)Math.Max(1.0, numLines); // has to match lines per frame.
                }
                return lines;
            }
        }


        /// <summary>
        /// The maximum zoom in factor available. In Streaming this is 1, since the caching spectrogram is where the
        /// zoom in processing is done with this display (shifting to deeper zoom in
        /// when needed).
        /// </summary>
        public override int MaxZoomIn
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// The maximum zoom-out factor available, based on the current record length.
        /// </summary>
        public override int MaxZoomOut
        {
            get
            {
                if (SingleAcq)
                {
                    // A negative analysis or frame length would give a zero divisor further on, so
                    // the widest zoom range is returned instead.
                    if ((AnalysisLength < 0) || (FrameLength < 0))
                    {   // Avoid 1/0 later (MaxSingleAcqZoomMultiple was returning a divisor of 0
                        return int.MaxValue;
                    }
                    int framesPerRecord = FramesPerRecord;
                    int maxZoomMultiple = MaxSingleAcqZoomMultiple(framesPerRecord);  // in this case FramesPerRecord == AnalysisLength / FrameLength
                    int zoomAdjust = GetZoomFactor(maxZoomMultiple);  // Given a line multiple, return a zoom factor to compensate.
                    // The zoom factors add, since each step halves the line count: the ring
                    // capacity sets one part and the frames per record add the rest.
                    return GetZoomFactor(m_lines.Capacity) + zoomAdjust; // How many zooms (each a halving) to fit the line capacity
                }
                else
                {
                    return GetZoomFactor(m_lines.Capacity);
                }
            }
        }

        /// <summary>
        /// Add IQ data to this line object.
        /// </summary>
        /// <param name="record">RecordData to add to this object.</param>
        /// <param name="segmentIndex">Index of the record this line represents within its segment.</param>
        /// <param name="segmentValid">True if the segment is valid.</param>
        /// <param name="cisprPieceIndex">CISPR piece index.</param>
        /// <param name="numCisprPieces">Number of CISPR pieces.</param>
        /// <param name="numberNewLines">Out parameter, number of new lines.</param>
        /// <param name="actualAnalysisLength">Count of valid IQ samples in this line.</param>
        /// <param name="latestLineChanged">True if the data represented by the latest line has changed since
        /// the last notification.</param>
        /// <returns> LinesStatus indicating success, UnknownException, or Aborted. </returns>
        public override LinesStatus NewRecord(IIQData record, int segmentIndex, bool segmentValid,
            int cisprPieceIndex, int numCisprPieces,
            out int numberNewLines, out int actualAnalysisLength, out bool latestLineChanged)
        {
            numberNewLines = 0;
            actualAnalysisLength = 0;
            // Stored before dispatching because the zoom-out tests in MultiAcq read it to decide
            // whether this record set starts a new column.
            m_newRecordSetId = record.RecordSetID;
            latestLineChanged = false;

            if (SingleAcq)
            {
                return NewRecordSingleAcq(record, cisprPieceIndex, numCisprPieces,
                            out numberNewLines, out actualAnalysisLength, out latestLineChanged);
            }
            else
            {
                return NewRecordMultiAcq(record, segmentIndex, segmentValid, cisprPieceIndex, numCisprPieces,
                            out numberNewLines, out actualAnalysisLength, out latestLineChanged);
            }
        }

        /// <summary>
        /// Get the complete or incomplete latest line. This implementation does not support
        /// incomplete lines.
        /// </summary>
        /// <returns>Always null.</returns>
        public override SpectrogramLine GetIncompleteLatestLine()
        {
            return null;
        }

        /// <summary>
        /// Change the range of line numbers that are available. Call this
        /// anytime the linerange is changed. Note that since the UnbackedSpectrogramLines uses a LineRange just to track zoom factor, since the number of lines is changed
        /// in the NewRecord() method.
        /// </summary>
        /// <param name="lineRange">New line range to apply to this line collection.</param>
        /// <param name="abortDelegate">This parameter is ignored in this implementation.</param>
        /// <returns>LinesStatus of success.</returns>
        public override LinesStatus SetLineRange(LineRange lineRange, AbortPrepare abortDelegate)
        {
            // Here the line range only carries the zoom factor; lines are added and removed in
            // NewRecord, so nothing is rebuilt and the abort delegate is not used.
            m_lineRange = lineRange;
            SetZoomFactorRange(); // Update zoom-related information

            return LinesStatus.Success;
        }

        /// <summary>
        /// Returns the specified line.
        /// </summary>
        /// <param name="lineNumber">Line number to retrieve.</param>
        /// <param name="line">Line returned.</param>
        /// <returns>LinesStatus indicating success</returns>
        public override LinesStatus GetLine(long lineNumber, out SpectrogramLine line)
        {
            LinesStatus status = LinesStatus.Success;
            line = null;
            // Outside the valid range, and in any zoom mode other than None or Out, the result is
            // a null line with a Success status.
            if ((lineNumber >= 0) && (lineNumber < Count))
            {
                if (ZoomFactorMode == ZoomMode.None)
                {
                    // Index 0 is the newest line in the ring, so line numbers count back from the
                    // latest acquisition.
                    line = m_lines[(int)lineNumber];
                }
                else if (ZoomFactorMode == ZoomMode.Out)
                {
                    status = GetZoomedLine(lineNumber, out line);
                }
            }
            return status;
        }

        /// <summary>
        /// Given a timestamp, return the line that contains it. The timestamp may be within another line, or between
        /// two lines (in which case the number of the "later" line is returned).
        /// </summary>
        /// <param name="timestamp">Timestamp to find a line for.</param>
        /// <returns>Line number of matching line, or -1 if unable to find.</returns>
        public override long GetLineNumber(TimeStamp timestamp)
        {
            // The search starts near the middle with a quarter-count first step. With one line or
            // none it starts at 0.
            int middle = m_lines.Count > 1 ? RSAMath.RoundInt(m_lines.Count / 2d) : 0;
            int timestampContainingLineIndex = FindContainingTimestamp(middle, timestamp,
                RSAMath.RoundInt(m_lines.Count / 4d), m_lines.Count - 1, m_getLineTimestampDelegate);
            // The search index counts from the oldest line and the ring counts from the newest, so
            // the index is flipped before it is turned into a zoomed line number.
            return GetLineNumber(m_lines.Count - timestampContainingLineIndex - 1);
        }

        /// <summary>
        /// Clear the collection of all items.
        /// </summary>
        public override void Clear()
        {
            m_lines.Clear();
            // The working line and unused-line pool are reset along with the ring so that the next
            // NewRecord starts a fresh combined line.
            m_workingLine = null; // this is taken care of in the Reset()
            m_unusedLines.Clear();
            m_numberLinesCombined = 0;
            // Restarts the combine-time clock so the first line after a clear waits for the full
            // compression time.
            m_timeLastLineAdded = DateTime.Now;
            SetZoomFactorRange();
        }

        /// <summary>
        /// Returns the most recent timestamp in the collection.
        /// </summary>
        /// <returns>TimeStamp if successful, Invalid TimeStamp if not</returns>
        public override TimeStamp LatestTimestamp
        {
            get
            {
                TimeStamp latestLineTime = m_invalidTimestamp;
                // Slot 0 holds the newest line; an empty ring gives null here, and the invalid
                // timestamp is returned.
                SpectrogramLine line = m_lines[0];
                if (line != null)
                {
                    // The latest timestamp includes the line's duration, so it marks the end of
                    // the newest line, not its start.
                    latestLineTime = new TimeStamp(line.Timestamp, (decimal)line.TimeLength);
                }
                return latestLineTime;
            }
        }

        /// <summary>
        /// Returns the earliest (oldest) timestamp in the collection.
        /// </summary>
        /// <returns>TimeStamp if successful, default TimeStamp instanace if not</returns>
        public override TimeStamp EarliestTimestamp
        {
            get
            {
                TimeStamp earliestLineTime = new TimeStamp(0);
                SpectrogramLine line = null;
                try
                {
                    // With an empty ring this index is -1; any exception is swallowed, and the
                    // default zero timestamp is returned.
                    line =  m_lines[m_lines.Count - 1];
                }
                catch (Exception)
                {
                }
                if (line != null)
                {
                    earliestLineTime = line.Timestamp;
                }
                return earliestLineTime;
            }
        }



        /// <summary>
        /// In the absence of manually setting zoom, what will we attempt to zoom to, given a pixel
        /// width of numberLines?
        /// </summary>
        /// <param name="numberLines">Number of lines to try to zoom to.</param>
        /// <returns>Zoom factor to use for autoscaling initially.</returns>
        public override int GetAutoScaleZoomOut(int numberLines)
        {
            int linesPerRecord = 1;
            if (numberLines != 0)
            {
                // Rounds up so the chosen zoom never shows more lines than there are columns: 1000
                // lines into 300 columns gives 4 per column.
                linesPerRecord = (int)Math.Ceiling((double)m_lines.Count / (double)numberLines); // Doesn't work in SingleAcq as numLines could be 0
            }
            // Rounded up to a power of two because each zoom factor step doubles the lines per
            // column: 3 becomes 4, and 5 becomes 8.
            int powerOfTwoLinesPerRecord = (int)Math.Pow(2.0, Math.Ceiling(Math.Log(linesPerRecord, 2)));
            return GetZoomFactor(powerOfTwoLinesPerRecord);
        }

        /// <summary>
        /// Call this to cleanup this object's runnable and its dependent source.
        /// </summary>
        public override void Dispose()
        {
            m_notifyHelper.Dispose();
        }

        /// <summary>
        /// Sets the parameter monitored by this class to manage the Combine Lines parameter.
        /// </summary>
        public IEnumParameter<TraceProcessing> TraceProcessingParameter
        {
            set
            {
                m_traceProcessing = value;
                // Invoked once right away so the combiner matches the parameter's current value
                // without waiting for a change event.
                m_notifyHelper.Add(m_traceProcessing, new EventHandler(OnTraceProcessingChanged));
                OnTraceProcessingChanged(m_traceProcessing, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Callback to update the add line combiner determining how to combine
        /// data when zooming out.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnTraceProcessingChanged(object sender, EventArgs e)
        {
            // A trace-processing value without a case leaves this Undefined; the combiner is then
            // kept as it was, but the stored method still changes.
            LineCompressionMethod newAddLineMethod = LineCompressionMethod.Undefined;
            switch (m_traceProcessing.Value)
            {
                case TraceProcessing.None:
                    {
                        newAddLineMethod = LineCompressionMethod.None;
                        break;
                    }
                case TraceProcessing.MaxHold:
                    {
                        newAddLineMethod = LineCompressionMethod.MaxHold;
                        break;
                    }
                case TraceProcessing.MinHold:
                    {
                        newAddLineMethod = LineCompressionMethod.MinHold;
                        break;
                    }
                case TraceProcessing.Average:
                    {
                        newAddLineMethod = LineCompressionMethod.Average;
                        break;
                    }
            }
            // The combiner is rebuilt only when the method differs, so repeated notifications do
            // not discard its accumulated state. The field starts as Undefined, so the first call
            // always builds one.
            if (newAddLineMethod != m_addLineMethod)
            {
                m_addLineMethod = newAddLineMethod;
                switch (m_addLineMethod)
                {
                    case LineCompressionMethod.Average:
                        {
                            m_addLineCombiner = new AverageLineCompression();
                            break;
                        }
                    case LineCompressionMethod.MaxHold:
                        {
                            m_addLineCombiner = new MaxHoldLineCompression();
                            break;
                        }
                    case LineCompressionMethod.MinHold:
                        {
                            m_addLineCombiner = new MinHoldLineCompression();
                            break;
                        }
                    case LineCompressionMethod.None:
                        {
                            m_addLineCombiner = new NormalLineCompression();
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Sets the parameter monitored by this class to manage the line compression time setting.
        /// </summary>
        public INumericParameter AddLineCompressionTimeParameter
        {
            set
            {
                m_addLineCompressionTimeParameter = value;
                m_notifyHelper.Add(m_addLineCompressionTimeParameter, new EventHandler(OnAddLineCompressionTimeChanged));
                // Invoked once right away so the interval is loaded before the first record
                // arrives.
                OnAddLineCompressionTimeChanged(m_addLineCompressionTimeParameter, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Callback to update the add line time method.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnAddLineCompressionTimeChanged(object sender, EventArgs e)
        {
            // TimeToAddLine compares this value with elapsed minutes; zero means every record adds
            // a line.
            m_timeBetweenLines = m_addLineCompressionTimeParameter.Value;
        }



        /// <summary>
        /// Perform the object initialization.
        /// </summary>
        /// <param name="capacity">Maximum number of cached lines this line collection should hold.</param>
        private void Initialize(int capacity)
        {
            // Sizes the spectrum buffer to one line's point count before any record is processed.
            m_spectrum.Count = SpectrogramLine.Length;
            m_lines = new SpectrogramLineCircularQueue(capacity);
            m_getLineTimestampDelegate = new GetTimestamp(GetLineTimestamp);
        }

        /// <summary>
        /// Add acquired IQ data to this object in Single Acquisition mode.
        /// </summary>
        /// <param name="record">IQ data to be added to the collection.</param>
        /// <param name="cisprPieceIndex">CISPR piece that this IQRecord represents.</param>
        /// <param name="numCisprPieces">Number of CISPR pieces in this acquisition.</param>
        /// <param name="numberNewLines">Count of new lines added to the line collection by this method.</param>
        /// <param name="actualAnalysisLength">Count of valid IQ samples in this line.</param>
        /// <param name="latestLineChanged">True if the data represented by the latest line has changed since
        /// the last notification.</param>
        /// <returns>Status of success if line addition completed.</returns>
        private LinesStatus NewRecordSingleAcq(IIQData record, int cisprPieceIndex, int numCisprPieces, out int numberNewLines,
            out int actualAnalysisLength, out bool latestLineChanged)
        {
            LinesStatus status = LinesStatus.Success;
            numberNewLines = 0;
            actualAnalysisLength = 0;
            // Always true in SingleAcq, since each record rewrites the zoomed-out lines it
            // touches.
            latestLineChanged = true; // The latest line changed in this case (though it may in fact be an older zoomed out line).

            // A frame never spans more than the analysis length, so a short analysis gives one
            // spectrum covering all of it.
            int nFramesPerSpectrum = Math.Min(AnalysisLength, FrameLength);
            int nAnalysisFCount = 0;
            if (nFramesPerSpectrum != 0)
            {
                // Integer division drops a partial last frame: 1000 samples with 300-sample frames
                // give 3 spectra.
                nAnalysisFCount = AnalysisLength / nFramesPerSpectrum;
            }

            // Capped at the ring capacity so one record never pushes out its own earlier frames.
            nAnalysisFCount = Math.Min(nAnalysisFCount, m_lines.Capacity);

            double runningRbw = -1;
            int numRuns = -1;
            string runningFreqs = String.Empty;
            int? firstInRecordAnalStart = null;
            int latestInRecordAnalEnd = 0;

            for (int index = 0; index < nAnalysisFCount; index++)
            {
                int numEmptySamples;
                int segmentsLength;

                int analysisStart = this.AnalysisStart + index * nFramesPerSpectrum;

                SpectrogramLine line;
                FloatArray factors;
                status = ComputeLine(record, 0 /*unused in SingleAcq*/, true,
                    analysisStart, nFramesPerSpectrum, SamplingFrequency,
                    cisprPieceIndex, numCisprPieces,
                    out line, out factors, out numRuns, out runningFreqs, out numEmptySamples, out segmentsLength);

                if ((status == LinesStatus.Success) || (status == LinesStatus.Aborted))
                {
                    if (line != null)
                    {
                        // Set some fields specific to this data collection.
                        line.FirstInRecord = (index == 0);

                        // Enqueue returns the line that falls out of the full ring, or null;
                        // AddLineComplete must run either way so the combiner resets.
                        AddLine(line, factors);
                        SpectrogramLine lineOut = m_lines.Enqueue(this.CombinedLine);
                        // We can handle null lineOut if we decide to add lines that are empty by setting m_canAddLines to true in ZoomFactorsAreValid (prev. AddLineAllowed)
                        AddLineComplete(lineOut); // Note: should be called even if a line is not created.
                        runningRbw = line.ResolutionBandwidth;
                        if(firstInRecordAnalStart == null)
                        {
                            firstInRecordAnalStart = analysisStart;
                        }
                        // Keeps the end of the last good frame so the analysed length can be found
                        // after the loop.
                        latestInRecordAnalEnd = analysisStart + numEmptySamples - 1;
                    }
                    else
                    {
                        // On a null line or a failure the loop stops, and this index's slot is
                        // passed to Dequeue before leaving.
                        m_lines.Dequeue(index);
                        break;
                    }
                }
                else
                {
                    m_lines.Dequeue(index);
                    break;
                }
            }

            /// Update the array of structures with the information related to time beyond the array (create a new row).
            if ((status == LinesStatus.Success) || (status == LinesStatus.Aborted))
            {
                long latestLine;
                long earliestLine;
                int numberLines;

                bool lineWouldBeFirstOfCurrent;
                bool latestLineIsLastOfCurrent;

                // In the wrapping mode the record yields the whole per-record line count;
                // otherwise it yields one new line only when it starts a new zoomed-out line.
                if (GetZoomedOutLineInfoSingleAcq(0, out latestLine, out earliestLine, out latestLineIsLastOfCurrent, out lineWouldBeFirstOfCurrent, out numberLines))
                {
                    numberNewLines = numberLines;
                }
                else if (lineWouldBeFirstOfCurrent)
                {
                    numberNewLines = 1;
                }
            }

            if (firstInRecordAnalStart != null)
            {
                // Span from the first to the last successful frame, inclusive, hence the +1.
                actualAnalysisLength = latestInRecordAnalEnd - firstInRecordAnalStart.Value + 1;
            }
            
            ReportStatusConditions(status, numRuns, runningFreqs, runningRbw);
            return status;
        }

        /// <summary>
        /// Add acquired IQ data to this object in Multi Acquisition mode.
        /// </summary>
        /// <param name="record">IQ data to be added to the collection.</param>
        /// <param name="segmentIndex">Record index within the containing segment.</param>
        /// <param name="segmentValid">True if the segment is valid.</param>
        /// <param name="cisprPieceIndex">CISPR piece that this IQRecord represents.</param>
        /// <param name="numCisprPieces">Number of CISPR pieces in this acquisition.</param>
        /// <param name="numberNewLines">Count of new lines added to the line collection by this method.</param>
        /// <param name="actualAnalysisLength">Count of valid IQ samples in this line.</param>
        /// <param name="latestLineChanged">True if the data represented by the latest line has changed since
        /// the last notification.</param>
        /// <returns>Status of success if line addition completed.</returns>
        private LinesStatus NewRecordMultiAcq(IIQData record, int segmentIndex, bool segmentValid,
            int cisprPieceIndex, int numCisprPieces,
            out int numberNewLines, out int actualAnalysisLength, out bool latestLineChanged)
        {
            numberNewLines = 0;
            actualAnalysisLength = 0;
            latestLineChanged = false;

            int numRuns;
            int numEmptySamples;
            int segmentsLength;
            string runningFreqs;
            SpectrogramLine line;
            FloatArray factors;
            LinesStatus status = ComputeLine(record, segmentIndex, segmentValid,
                AnalysisStart, AnalysisLength, SamplingFrequency,
                cisprPieceIndex, numCisprPieces,
                out line, out factors, out numRuns, out runningFreqs, out numEmptySamples, out segmentsLength);

            if ((status == LinesStatus.Success) || (status == LinesStatus.Aborted))
            {
                if (line != null)
                {
                    AddLine(line, factors);
                    actualAnalysisLength = numEmptySamples;
                    // handle time intervals for line compression
                    if (TimeToAddLine(segmentsLength, out numberNewLines))
                    {
                        SpectrogramLine lineOut = m_lines.Enqueue(this.CombinedLine);
                        AddLineComplete(lineOut);
                        latestLineChanged = true;
                    }
                }
            }
            // -1 is passed because the RBW of a zoomed-out combined line is not known here.
            ReportStatusConditions(status, numRuns, runningFreqs, -1); // We pass -1 because we don't have correct zoom out RBW
            return status;
        }

        /// <summary>
        /// Return the line timestamp for the specified line, and whether the supplied timestamp lies within the line.
        /// </summary>
        /// <param name="lineIndex">Index of line within the collection.</param>
        /// <param name="ts">Timestamp to determine whether it lies within the line at lineIndex.</param>
        /// <param name="containsTs">True if the supplied timestamp lies within the line at lineIndex.</param>
        /// <param name="tsOut">Timestamp of the line at lineIndex.</param>
        /// <returns>True if this index holds a valid line.</returns>
        private bool GetLineTimestamp(int lineIndex, TimeStamp ts, out bool containsTs, out TimeStamp tsOut)
        {
            bool haveLine = false;
            containsTs = false;

            // The caller counts from the oldest line at 0, and the ring counts from the newest, so
            // the index is reversed.
            int internalLineIndex = m_lines.Count - lineIndex - 1;
            if ((internalLineIndex >= 0) && (internalLineIndex < m_lines.Count))
            {
                SpectrogramLine line = m_lines[internalLineIndex];
                // The middle timestamp is the search key; ContainsTime gives the exact hit.
                tsOut = line.MidLineTimestamp;
                containsTs = line.ContainsTime(ts);
                haveLine = true;
            }
            else
            {
                tsOut = new TimeStamp(0);
            }

            return haveLine;
        }

        /// <summary>
        /// Perform zoom out by the current zoom-out factor to retrieve a line.
        /// </summary>
        /// <param name="lineNumber">Line number to zoom, based on the current zoom factor.</param>
        /// <param name="line">Line to return.</param>
        /// <returns>A LinesStatus result of success if a line was retrieved.</returns>
        private LinesStatus GetZoomedLine(long lineNumber, out SpectrogramLine line)
        {
            LinesStatus status = LinesStatus.Success;
            line = null;

            long latestLine;
            long earliestLine;
            bool lastOfCurrent;
            GetZoomedOutLineInfo(lineNumber, out latestLine, out earliestLine, out lastOfCurrent);

            bool haveLine = false;
            /// Get a line and add it in to the previous
            //  MaxHold, MinHold or Average should be applied per pixel to this column of lines independently of the processing used to build these lines
            DetectorType detectorType = this.Detector;
            // Walks from the oldest source line toward the newest. Indices below zero end the walk
            // and indices past the ring are skipped, so a partly filled ring gives a shorter or
            // null line.
            for (long zoomLine = earliestLine; zoomLine >= latestLine; zoomLine--)
            {
                if (zoomLine < 0)
                {
                    break;
                }
                else if (zoomLine < m_lines.Count)
                {
                    SpectrogramLine currentLine;
                    currentLine = m_lines[(int)zoomLine];

                    if (currentLine != null)
                    {
                        if (haveLine == false)
                        {
                            /// initialize the zoomed-out line based on the first line we find
                            m_getZoomedLine.CopyFrom(currentLine);
                            // The first source line found sets the starting record-set ID; each
                            // later line moves the ending ID forward.
                            m_getZoomedLine.FirstRecordSetId = currentLine.RecordSetId;

                            haveLine = true;
                        }
                        else
                        {
                            switch (detectorType)
                            {
                                case DetectorType.Max:
                                    {
                                        m_getZoomedLine.MaxHoldCombine(currentLine);
                                        break;
                                    }
                                case DetectorType.Min:
                                    {
                                        m_getZoomedLine.MinHoldCombine(currentLine);
                                        break;
                                    }
                                case DetectorType.Average:
                                    {
                                        // The count passed is how many lines came before this one,
                                        // so the average is weighted by position, not by the
                                        // number actually found.
                                        m_getZoomedLine.AverageCombine(currentLine, (int)(earliestLine - zoomLine));
                                        break;
                                    }
                            }

                            // The duration runs from the start of the newest source line back to
                            // the first one, plus the newest line's own length.
                            m_getZoomedLine.TimeLength = (double)TimeStamp.Difference(currentLine.Timestamp, line.Timestamp) + currentLine.TimeLength;
                            m_getZoomedLine.LastRecordSetId = currentLine.RecordSetId;
                        }
                        // The same reused instance is returned on every call, so a caller must
                        // copy it before calling again.
                        line = m_getZoomedLine;
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Manage adding a new line in non-zoomed out lines mode to the spectrogram. Zoom out this method
        /// only affects whether enough time has elapsed (temporal length of the total data covered by the accumulated lines) that a line can be added. In the single acquisition mode,
        /// lines are 
        ///   1) always added these all fit within the maximum number of lines that this object
        ///   saves ("maxCombinedLines". If more lines than that exist in m_addLine, we may have winnowed the
        ///  number of lines down when creating those lines.
        ///
        /// In the MultiAcq mode the 
        /// lines are combined based on user settings, or zoomed based on the zoom factor.
        /// </summary>
        /// <param name="segmentsLength">
        /// The number of records captured per recordSet.
        /// The Records within a recordSet may have different
        /// lengths which makes determining a line duration
        /// based upon the number of records (segmentLength)
        /// problematic.  This will have to be addressed some
        /// time in future, but for now segmentLength will work fine.
        /// </param>
        /// <param name="numberNewLines">Set to the number of new lines added. Zero if no line added.</param>
        /// <returns> True if a new line should be added to the line table. </returns>
        private bool TimeToAddLine(int segmentsLength, out int numberNewLines)
        {
            bool addNewLine = false;
            numberNewLines = 0;

            if (m_addLineMethod == LineCompressionMethod.None)
            {
                //If combine lines is None, add a line every segmentLength
                addNewLine = true;
                numberNewLines = 1;
                // The working line is still enqueued, but with zoom on, only a record that starts
                // a new zoom column reports a new line.
                if ((ZoomFactorMode == ZoomMode.Out) && !TimeToAddZoomedOutMultiAcqLine(segmentsLength))
                {
                    numberNewLines = 0;
                }
            }
            else
            {
                //If combine lines is not None, we need to add a line only after
                //the line compression time has lapsed
                DateTime thisTime = DateTime.Now;
                TimeSpan timeDiff = thisTime.Subtract(m_timeLastLineAdded);
                // A zero interval adds every record. Otherwise the interval is in minutes and is
                // timed by the wall clock, not by acquisition time.
                if ((m_timeBetweenLines == 0) || (timeDiff.TotalMinutes > m_timeBetweenLines))
                {
                    addNewLine = true;
                    m_timeLastLineAdded = thisTime;
                    numberNewLines = 1; // This is internal to the unbacked spectrogram line collection. 1 line per zoomed-out line.
                }
            }
            return addNewLine;
        }

        /// <summary>
        /// Return information related to the zoomed-out lines.
        /// </summary>
        /// <param name="lineNumber">Line number relative to the zoomed-out display.</param>
        /// <param name="latestLine">Identifier for the latest line to process for zoom out.</param>
        /// <param name="earliestLine">Identifier for the earliest line to process for zoom out.</param>
        /// <param name="firstOfCurrent">Returns true if the line that would be the next result of NewRecord would be the first line of zoomout, else false.</param>
        private void GetZoomedOutLineInfo(long lineNumber, out long latestLine, out long earliestLine, out bool firstOfCurrent)
        {
            int numberLines;
            bool lastOfCurrent;
            GetZoomedOutLineInfoSingleAcq(lineNumber, out latestLine, out earliestLine, out lastOfCurrent, out firstOfCurrent, out numberLines);
        }

        /// <summary>
        /// Return information related to the zoomed-out lines (SingleACq only).
        /// </summary>
        /// <param name="lineNumber">Line number relative to the zoomed-out display.</param>
        /// <param name="latestLine">Identifier for the latest line to process for zoom out.</param>
        /// <param name="earliestLine">Identifier for the earliest line to process for zoom out.</param>
        /// <param name="lastOfCurrent">Returns true if the line that would be the next result of NewRecord would be the last line of zoomout, else false.</param>
        /// <param name="firstOfCurrent">Returns true if the line that would be the next result of NewRecord would be the first line of zoomout, else false.</param>
        private bool GetZoomedOutLineInfoSingleAcq(long lineNumber, out long latestLine, out long earliestLine, out bool lastOfCurrent, out bool firstOfCurrent, out int numberLines)
        {
            bool wrappingZoomOut;
            int zoomMultiple;

            int framesPerRecord = FramesPerRecord;

            if (GetSingleAcqZoomMultiple(framesPerRecord, out zoomMultiple))
            {
                wrappingZoomOut = true;  // Not usual Zoom out
                lastOfCurrent = true;
                firstOfCurrent = true;

                int linesPerRecord = 0;
                if (zoomMultiple != 0)
                {
                    // Frames are split into whole lines. With 10 frames and a multiple of 3 you
                    // get 3 lines, and the remainder of 1 becomes an extra frame.
                    linesPerRecord = (int)((double)framesPerRecord / (double)zoomMultiple);
                }
                int lineExtras = framesPerRecord - linesPerRecord * zoomMultiple;
                numberLines = linesPerRecord;

                long recordNumber = 0;
                if (linesPerRecord != 0)
                {
                    recordNumber = lineNumber / linesPerRecord;
                }

                int lineIndexInRecord = (linesPerRecord - (int)(lineNumber - (recordNumber * linesPerRecord)) - 1);
                int frameIndexInLine = zoomMultiple;

                // The first lineExtras lines of a record each take one extra frame (multiple+1);
                // the rest take exactly the multiple.
                if (lineIndexInRecord < lineExtras)
                {
                    earliestLine = ((recordNumber + 1) * framesPerRecord) - (lineIndexInRecord * (frameIndexInLine + 1)) - 1;
                    latestLine = earliestLine - zoomMultiple;
                }
                else
                {
                    earliestLine = ((recordNumber + 1) * framesPerRecord) - (lineIndexInRecord * (frameIndexInLine)) - 1 - lineExtras;
                    latestLine = earliestLine - zoomMultiple + 1;
                }
            }
            else
            {
                wrappingZoomOut = false;

                numberLines = zoomMultiple;
                // Non-wrapping: each zoomed-out line covers several whole records, and one new
                // line appears per that many records.
                GetEarliestLatestLine(framesPerRecord, zoomMultiple, lineNumber, out latestLine, out earliestLine, out lastOfCurrent, out firstOfCurrent);
            }

            return wrappingZoomOut;
        }

        /// <summary>
        /// Given the framesPerRecord, return the maximum number of lines returned by NewRecord in SingleAcq
        /// Mode. Each Record may provide data for more than one line (however this number of lines must
        /// all fit within the spectrogram), or one Record may provide partial data for a line.
        /// </summary>
        /// <param name="framesPerRecord"></param>
        /// <returns></returns>
        private int MaxSingleAcqZoomMultiple(int framesPerRecord)
        {
            return framesPerRecord;  // 1 line per line maximum (FramesPerRecord = AnalysisLength / FrameLength.
        }

        /// <summary>
        /// Called at a Record arrival, and when we are zoomedout by some factor, return whether this record
        /// being added causes the creation of a new spectrum line. For zoomed-out data, we can increment the visual
        /// data based on any record that arrives, but we want to deliver only as much data as is affected by the recordset.
        /// </summary>
        /// <param name="segmentsLength">If this is multi-record, or single acquisition processing.</param>
        /// <returns>True if a new line is to be added in response.</returns>
        private bool TimeToAddZoomedOutMultiAcqLine(int segmentsLength)
        {
            bool addNewLine = false;

            if (m_records != null)
            {
                int zoomMultiple = GetZoomMultiple(ZoomFactor - 1);
                // Record set IDs start at 1, so subtracting 1 makes the first record set column 0.
                int column = (m_newRecordSetId - 1) / segmentsLength;
                int zoomLeftOversColumn = column % zoomMultiple;
                // A new line appears only at the start of each group of zoomMultiple columns: with
                // a multiple of 4, columns 0, 4 and 8.
                addNewLine = zoomLeftOversColumn == 0;
            }
            return addNewLine;
        }

        /// <summary>
        /// Given a record number to display as a zoomed out line, provide the line numbers in the unzoomed line set.
        /// </summary>
        /// <param name="framesPerRecord">Frames per record.</param>
        /// <param name="recordsPerLine">Number of records per line.</param>
        /// <param name="lineNumber">Line number in the zoomed-out set.</param>
        /// <param name="latestLine">Latest line from the spectrogram caching that will represent the data.</param>
        /// <param name="earliestLine">Earliest line from the spectrogram caching that will represent the data.</param>
        /// <param name="lastOfCurrent">true if the latestLine is the last line of zoom out</param>
        /// <param name="firstOfCurrent">true if the latestLine is the first line of zoom out</param>
        private void GetEarliestLatestLine(int framesPerRecord, int recordsPerLine, long lineNumber, out long latestLine, out long earliestLine, out bool lastOfCurrent, out bool firstOfCurrent)
        {
            latestLine = -1;
            earliestLine = -1;
            lastOfCurrent = true;
            firstOfCurrent = false;
            if (m_records == null)
            {
                return;
            }

            long latestAcqIndex = 0;
            // Index of the last frame of the newest record set: with 5 frames per record and ID 2
            // this is 14.
            long latestLineIndex = (framesPerRecord * (m_newRecordSetId + 1L)) - 1;
            long linesPerNumber = recordsPerLine * framesPerRecord;
            long numberLeftovers = 0;
            if (linesPerNumber != 0)
            {
                // The leftover is how far the newest frame sits into the current zoomed-out group
                // of lines.
                numberLeftovers = latestLineIndex % linesPerNumber;
            }
            latestAcqIndex = latestLineIndex - numberLeftovers;
            lastOfCurrent = (numberLeftovers == (linesPerNumber - 1));
            // Leftover equal to framesPerRecord-1 means the newest record is the first one in the
            // group.
            firstOfCurrent = (numberLeftovers == (framesPerRecord - 1));
            long remainingLineIndex = latestAcqIndex - (lineNumber * linesPerNumber);

            earliestLine = latestLineIndex - remainingLineIndex;
            latestLine = earliestLine - (linesPerNumber - 1);
        }

        /// <summary>
        /// Are lines being processed in Single Acquisition mode (full range of the Spectrogram) or multiple acquisition mode (segmented spectrogram view)
        /// </summary>
        /// <returns></returns>
        private bool SingleAcq
        {
            get
            {
                // Any combine method forces the multi-acquisition path even when MultiAcq is
                // false.
                return (m_addLineMethod == LineCompressionMethod.None) && (MultiAcq == false);
            }
        }


        /// <summary>
        /// Return a multiple to be used by Zoom out processing. Essentially, this is the number of lines
        /// that comprise a single spectrogram line. It can be fractional, but in this case we return true for
        /// wrappingZoomOut(which indicates we've needed to switch multipliers).
        ///
        /// In addition, one column of spectrogram lines can be different from others, with an integer (numRecords also an integer)
        /// number of "extra" lines, or frames.
        ///
        /// For example, in a 4001 frame zoomed out spectrogram, that is zoomed into only 2x, we need to zoom out using
        /// 2x in all but 3 columns, which are zoomed out using 3x.
        ///
        /// This method will take zoom out multiples from 1 to 2 in single acq mode with span limited records.
        /// </summary>
        /// <param name="framesPerRecord"></param>
        /// <returns></returns>
        private bool GetSingleAcqZoomMultiple(int framesPerRecord, out int zoomMultiple)
        {
            int maxZoomMultiple = MaxSingleAcqZoomMultiple(framesPerRecord);
            // Zoom factor 1 is unzoomed, so the multiple is taken for the step below the current
            // factor.
            zoomMultiple = GetZoomMultiple(ZoomFactor - 1);

            if (zoomMultiple <= maxZoomMultiple)
            {
                return true;
            }
            else
            {
                // Beyond one line per frame the frames-per-record part of the zoom is removed, and
                // the rest is counted in whole records per line.
                int zoomAdjust = GetZoomFactor(maxZoomMultiple);  // Given a line multiple, return a zoom factor to compensate.
                zoomMultiple = GetZoomMultiple(ZoomFactor - zoomAdjust - 1);
                return false;
            }
        }


        /// <summary>
        /// Given a frame number, return the line number that will be assigned to it (generally after zoom out).
        /// </summary>
        /// <param name="frameIndex"></param>
        /// <returns></returns>
        private long GetLineNumber(int frameIndex)
        {
            if (SingleAcq)
            {
                return GetSingleAcqLineNumber(frameIndex);
            }
            else
            {
                return GetMultipleAcqLineNumber(frameIndex);
            }
        }

        /// <summary>
        /// Given a frame number, return the line number that will be assigned to it (generally after zoom out).
        /// </summary>
        /// <param name="frameIndex"></param>
        /// <returns></returns>
        private long GetSingleAcqLineNumber(int frameIndex)
        {
            long lineNumber;

            int framesPerRecord = FramesPerRecord;
            int currentZoomMultiple;
            if (GetSingleAcqZoomMultiple(framesPerRecord, out currentZoomMultiple))
            {  // dependency 1)
                int linesPerRecord = 0;
                if (currentZoomMultiple != 0)
                {
                    linesPerRecord = (framesPerRecord / currentZoomMultiple);  // dependency 2)
                }

                int lineExtras = framesPerRecord - linesPerRecord * currentZoomMultiple; // dependency 3
                int recordIndex = 0;
                if (framesPerRecord != 0)
                {
                    recordIndex = frameIndex / framesPerRecord;  // dependency 4
                }

                // Frames are counted back from the end of the record, since index 0 is the newest
                // frame.
                int frameNumberInRecord = framesPerRecord - 1 - (frameIndex - (framesPerRecord * recordIndex));

                int frameLineMultiple = currentZoomMultiple; // dependency 5)
                int lineIndexInRecord = 0;
                // Frames in the first extras*(multiple+1) positions belong to the wider lines;
                // those after them fall into lines of exactly the multiple.
                if (frameNumberInRecord < (lineExtras * (frameLineMultiple + 1)))
                {
                    if (frameLineMultiple != -1)
                    {
                        lineIndexInRecord = frameNumberInRecord / (frameLineMultiple + 1);
                    }
                }
                else
                {
                    if (frameLineMultiple != 0)
                    {
                        lineIndexInRecord = lineExtras + (frameNumberInRecord - (lineExtras * (frameLineMultiple + 1))) / frameLineMultiple;
                    }
                }

                // The line order within the record is reversed so the oldest line gets the lowest
                // number.
                lineNumber = recordIndex * linesPerRecord + (linesPerRecord - 1 - lineIndexInRecord);
            }
            else
            {
                return GetLineNumberFromFrameIndex(framesPerRecord, currentZoomMultiple, frameIndex);
            }
            return lineNumber;
        }

        /// <summary>
        /// Given a frame number, return the line number that will be assigned to it (generally after zoom out).
        /// </summary>
        /// <param name="frameIndex"></param>
        /// <returns></returns>
        private long GetMultipleAcqLineNumber(int frameIndex)
        {
            int framesPerRecord = 1;
            int recordsPerLine = GetZoomMultiple(ZoomFactor - 1);

            return GetLineNumberFromFrameIndex(framesPerRecord, recordsPerLine, frameIndex);
        }

        /// <summary>
        /// Given a frame number, return the line number that will be assigned to it (generally after zoom out).
        /// in any acquisition mode.
        /// </summary>
        /// <param name="frameIndex"></param>
        /// <returns></returns>
        private long GetLineNumberFromFrameIndex(int framesPerRecord, int zoomMultiple, int frameIndex)
        {
            int allFramesFromLatest = m_lines.Count;  // m_lines.Count should be the same as linesPerRecord * recordsPerLine

            // What lines do we need to build the spectrogram from? Without compression or zooming it will be
            //  latestLine, latestLine -1 ... (recordsPerLine)
            int recordsPerLine = zoomMultiple;

            /// How many frames before this FrameIndex?
            int framesFromLatest = allFramesFromLatest - frameIndex - 1;

            // how many frames does a line comprise?
            int lineFrameCount = framesPerRecord * recordsPerLine;

            /// How many whole lines before this?
            long earlierLines = 0;
            if (lineFrameCount != 0)
            {
                earlierLines = framesFromLatest / lineFrameCount;
            }

            /// How many lines in all does the spectrogram have?
            long totalSpectrogramLines = this.Count;

            // Oldest will be 0, latest will be count-1. return the line number
            long lineNumber = totalSpectrogramLines - earlierLines - 1;

            return lineNumber;
        }

        /// <summary>
        /// Return how many (on average) spectrogram zoomed-out lines will be generated per cached line.
        /// </summary>
        private double SingleAcqLinesPerFrame
        {
            get
            {
                double linesPerFrame = 1.0;

                int numberLines;
                bool lastOfCurrent, firstOfCurrent;
                long latestLine, earliestLine;

                int framesPerRecord = FramesPerRecord;
                if (GetZoomedOutLineInfoSingleAcq(0, out latestLine, out earliestLine, out lastOfCurrent, out firstOfCurrent, out numberLines))
                {
                    if (framesPerRecord != 0)
                    {
                        // Compensate for how many lines have been zoomed into, and for number of lines per record
                        linesPerFrame = (double)numberLines / (double)framesPerRecord;
                    }
                }
                else
                {
                    if ((framesPerRecord != 0) && (numberLines != 0))
                    {
                        // Otherwise one line covers several whole records: 2 records of 4 frames
                        // give 1/8 line per frame.
                        linesPerFrame = 1.0 / (numberLines * framesPerRecord);
                    }
                }
                return linesPerFrame;
            }
        }

        /// <summary>
        /// Return the lines per cached line, which will behave differently with Multi Acq and Single AcqP.
        /// </summary>
        /// <returns>Lines per cached line.</returns>
        private double ExternalLinesPerCachedLine
        {
            get
            {
                if (SingleAcq)
                {
                    return SingleAcqLinesPerFrame;
                }
                else
                {
                    int records = GetZoomMultiple(ZoomFactor - 1);
                    if (records != 0)
                    {
                        // In MultiAcq one cached line holds one record, so zooming out by N
                        // records per line gives 1/N external lines per cached line.
                        return 1.0 / records;
                    }
                    else
                    {
                        return 1.0;
                    }
                }
            }
        }


    }
}
