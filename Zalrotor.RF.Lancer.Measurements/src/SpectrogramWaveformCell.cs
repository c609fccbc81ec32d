using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// This is the data that spectrogram result returns from GetValue and IIMarkerTrace interface.
    /// It stores a little extra to help the marker provide its classic HR, IQ or Time data without
    /// having the marker filter the data over again. 
    /// </summary>
    public class SpectrogramWaveformCell :
        SavableTraceCell,
        ISpectrogramResultInternal,
        IMarkerTrace
    {
        #region Marker Line Stuff Not From Interfaces

        public void InitializeYUnits(UnitsType units)
        {
            InternalSetYUnits(units);
        }

        public void SetTimeDisplayAttributes(DisplayAttributes attributes)
        {
            m_timeFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
            m_timeFormattedNumber.RoundingMode = attributes.RoundingMode;
            m_timeFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;
        }

        public void SetFrequencyDisplayAttributes(DisplayAttributes attributes)
        {
            m_freqFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
            m_freqFormattedNumber.RoundingMode = attributes.RoundingMode;
            m_freqFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;
        }

        public void SetYDisplayAttributes(DisplayAttributes attributes)
        {
            m_yFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
            m_yFormattedNumber.RoundingMode = attributes.RoundingMode;
            m_yFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;

            if (m_yUnits != attributes.BaseUnits)
            {
                InternalSetYUnits(attributes.BaseUnits);
                
                // Units are converted only when the current range holds lines. A zero range leaves
                // marker lines in their old units.
                if (m_currentRange.Range > 0)
                {
                    SpectrogramLine line;

                    for (long lineNum = m_currentRange.First; lineNum <= m_currentRange.Last; lineNum++)
                    {
                        line = GetLineSafe(GetLineIndex(lineNum));
                        if (line != null)
                        {
                            line.Units = m_yUnits;
                        }
                    }

                    // see if there are any sel line or marker lines that should be converted
                    if (m_markerLines != null)
                    {
                        MarkerLine markerLine;

                        foreach (IMarkerLineInternal iMarkerLine in m_markerLines)
                        {
                            // Every entry is assumed to be a MarkerLine. A null from the cast
                            // would throw here.
                            markerLine = iMarkerLine as MarkerLine;

                            line = markerLine.Line;
                            if (line != null)
                            {
                                line.Units = m_yUnits;
                            }
                        }
                    }
                }

                //This function is only called from the UI, so we need to
                //explicitly call for an update
                this.Changed((ChangeReason)changeReason.ValueChanged);
                FireIMarkerTraceValueChanged();
            }
        }
        #endregion Marker Line Stuff Not From Interfaces

        #region ISpectrogramResult Implementation
        #region Setters For Derived Class

        public SetVal SetRangeOfLines(LineRange range)
        {
            return SetRangeOfLines(range, false); //false indicates we shouldn't force the request
        }

        /// <summary>
        /// Tells the derived class what lines we need. This needs to be called until the correct result
        /// has been returned. I.e If the state is in a sweeping state and the lines can change. Then this
        /// needs to be called. Not all derived classes need to respond to this information. (I.E qam wants
        /// all of the lines that are there a each update)
        /// </summary>
        /// <param name="range"></param>
        /// <returns>returns a set val if it can or has a line in that range</returns>
        public SetVal SetRangeOfLines(LineRange range, bool force)
        {
            return SetRangeOfLinesInternal(range, force, false);
        }

        /// <summary>
        /// Gets the capacity of how many lines that this disable queue can hold. This is overwritten to tell
        /// the derived class how many lines it is capable of storing.
        /// </summary>
        /// <returns>number of spectrogram lines allowed in the queue</returns>
        public int Capacity
        {
            get { return m_lines.Capacity; }
        }

        /// <summary>
        /// mutator must be set with a list of Marker Parameters, make sure the Markers interfaces is set.
        /// </summary>
        public IMarkers Markers
        {
            set
            {
                m_markers = value;
                if (m_markers != null)
                {
                    int numMarkers = m_markers.Markers.Length;

                    // The array is indexed by MarkerNumber, so marker numbers must run from 0 to
                    // Length - 1.
                    m_markerLines = new IMarkerLineInternal[numMarkers];
                    IMeasurementMarkerParameter measMarker;
                    
                    foreach (IMarkerParameter marker in m_markers.Markers)
                    {
                        //all markers are guaranteed to have a measurement value from Trace
                        measMarker = marker.GetMeasurementMarker(m_measurementId);

                        m_markerLines[marker.MarkerNumber] = new MarkerLine(measMarker, this);
                    }

                    // The active marker changes are only watched once markers are set. Setting
                    // null keeps the old lines and subscription.
                    m_helper.Add(value, "ActiveMarkerChanged", new EventHandler(this.OnActiveMarkerChanged), true);
                    m_helper.Initialize();
                }
            }
        }

        /// <summary>
        /// Set the private Feature Search helper member that is created in a
        /// Spectrogram Wrapper derived class.
        /// </summary>
        public IFeatureSearch FrequencySearchHelper
        {
            get
            {
                return m_freqSearchHelper;
            }
            set
            {
                m_freqSearchHelper = value;
            }
        }

        public INumericParameter SelectedLineParameter
        {
            set
            {
                m_selectedLineParameter = value;
            }
        }

        public IStringParameter SelectedLineTime
        {
            set
            {
                m_selectedLineTimeParameter = value;
            }
        }

        public INumericParameter LineOffsetParameter
        {
            set
            {
                m_lineOffsetParameter = value;
            }
        }

        public IAnalysisTimingParameters TimingParameters
        {
            set
            {
                m_timing = value;

                if (m_timing != null)
                {
                    // One transaction covers all three dependencies, so Update sees changes to any
                    // of them.
                    using (ITransaction transaction = this.ISDB.BeginImplicitTransaction())
                    {
                        this.MakeDependentOn(m_timing.SpectrumMode);
                        this.MakeDependentOn(m_timing.SpectrumOffset);
                        this.MakeDependentOn(m_timing.Offset);
                    }
                }
            }
        }

        public IProvideAcquisitionHistory AcquisitionHistory
        {
            set
            {
                m_acqHistory = value;
            }
        }

        public LineRange RequestedValidRange
        {
            get
            {
                LineRange result;

                using (base.ISDB.BeginImplicitTransaction())
                {
                    result = m_requestedRange;
                }

                return result;
            }
        }

        /// <summary>
        /// These are the markers that are tied to marker indexes.
        /// </summary>
        public IMarkerLineInternal[] MarkerLines
        {
            get
            {
                return m_markerLines;
            }
        }

        /// <summary>
        /// Use for whether this display is frozen in view.
        /// </summary>
        public bool Frozen
        {
            get
            {
                return m_trace.FreezeInView.Value;
            }
        }

        #endregion Setters For Derived Class

        #region Transactional events for requesting line updates.

        /// <summary>
        /// Sets the number of lines per record.
        /// </summary>
        /// <param name="numLinesPerRecord">number of spectrogram lines per Zalrotor.RF.RSA.Shared.Recordset</param>
        public void SetNumberOfLinesPerRecord(int numLinesPerRecord)
        {
            using (base.ISDB.BeginImplicitTransaction())
            {
                m_numLinesPerRecord = numLinesPerRecord;
            }
        }

        /// <summary>
        /// Reset the amount of lines that the display thinks it has.
        /// </summary>
        public void ResetNumberLines(bool silentClear)
        {
            using (base.ISDB.BeginImplicitTransaction())
            {
                m_numLines = 0;

                Clear(silentClear);
            }
        }

        public void SetTriggerLineNumber(long lineNumber, bool withinLine)
        {
            using (base.ISDB.BeginImplicitTransaction())
            {
                if (!this.ReadOnly)
                {
                    m_triggerLine = lineNumber;
                    m_triggerWithinLine = withinLine;

                    base.Changed((ChangeReason)changeReason.TriggerLineNumberChanged);
                }
            }
        }

        /// <summary>
        /// Begins inserting lines into this Disable Queue
        /// </summary>
        /// <param name="reference">the reference timestamp for the lines</param>
        public IDisposable BeginInsertLine(TimeStamp reference, TimeStamp earliestTimeAvailable, TimeStamp latestTimeAvailable, AcquisitionTimeSpan timeSpan)
        {
            // A read-only cell gets a plain transaction: lines passed to InsertLine are ignored
            // and no completion runs.
            IDisposable result = base.ISDB.BeginImplicitTransaction();
            if (ReadOnly == false)
            {
                m_numberInsertedLines = 0;
                m_referenceTimestamp = reference;
                // This is the absolute time of the spec-an offset for this batch.
                // InternalInsertLine finds the line that contains it.
                m_specanOffsetTimestamp = new TimeStamp(m_referenceTimestamp, GetSpecanOffset());
                m_specanOffsetLine = -1;
                m_earliestTime = earliestTimeAvailable;
                m_latestTime = latestTimeAvailable;
                base.SetAcquisitionTimeSpan(timeSpan);

                // Disposing runs LineInsertComplete before the transaction closes, so the change
                // notices go out inside it.
                result = new InsertLineFinish(this, result);
            }

            return result;
        }

        /// <summary>
        /// Insert a line, between BeginInsertLine and LineInsertComplete this should be called sequentially for each line.
        /// </summary>
        /// <param name="line"></param>
        public void InsertLine(SpectrogramLine line)
        {
            if (this.ReadOnly == true)
            {
                return;
            }

            this.InternalInsertLine(line);
        }

        private class InsertLineFinish : IDisposable
        {
            private SpectrogramWaveformCell m_parent;
            private IDisposable m_transaction;

            public InsertLineFinish(SpectrogramWaveformCell parent, IDisposable transaction)
            {
                m_parent = parent;
                m_transaction = transaction;
            }

            public void Dispose()
            {
                m_parent.LineInsertComplete();

                m_transaction.Dispose();
            }
        }

        public void SetCurrentRecordSetId(int id)
        {
            using (base.ISDB.BeginImplicitTransaction())
            {
                m_currentRecordsetId = id;
            }
        }

        /// <summary>
        /// Reply to a LineRangeUpdateRequest event
        /// </summary>
        /// <param name="newRange"></param>
        public IDisposable BeginSetRequestedRange(TimeStamp referenceTimestamp, TimeStamp earliestTime, TimeStamp latestTime, LineRange newRange)
        {
            IDisposable result = base.ISDB.BeginImplicitTransaction();

            // An empty range or a read-only cell leaves all state untouched.
            if (!this.ReadOnly && (newRange.Range > 0))
            {
                /// Copy.
                m_referenceTimestamp = referenceTimestamp;
                m_earliestTime = earliestTime;
                m_latestTime = latestTime;
                m_currentRange = newRange;

                // Queue slot 0 is rebased; SetRequestedRangeComplete then fixes the slot count to
                // the new range.
                m_lines.SetNewBeginning(0);

                result = new SetRequestedRangeFinish(this, result);
            }

            return result;
        }

        private class SetRequestedRangeFinish : IDisposable
        {
            private SpectrogramWaveformCell m_parent;
            private IDisposable m_transaction;

            public SetRequestedRangeFinish(SpectrogramWaveformCell parent, IDisposable transaction)
            {
                m_parent = parent;
                m_transaction = transaction;
            }

            public void Dispose()
            {
                m_parent.SetRequestedRangeComplete();

                m_transaction.Dispose();
            }
        }

        /// <summary>
        /// Inserts a line that matched a request sent out with the request range of lines event.
        /// </summary>
        /// <param name="newLine"></param>
        public SetVal SetRequestedLineInRange(long lineNumber, SpectrogramLine newLine)
        {
            SetVal result = SetVal.NotSet;

            if (this.ReadOnly)
            {
                return result;
            }

            // Only lines inside the current range are taken. Others report NotSet.
            if ((lineNumber >= 0) && m_currentRange.InRange(lineNumber))
            {
                int index = GetLineIndex(lineNumber);
                SpectrogramLine line = GetLineSafe(index);
                if (line == null)
                {
                    // An empty slot gets a new line, which is then filled by copying in y units.
                    line = new SpectrogramLine();
                    m_lines[index] = line;
                }

                line.CopyFrom(newLine, m_yUnits);

                result = SetVal.OK;
            }

            return result;
        }

        /// <summary>
        /// Used to respond to the request marker line event.
        /// </summary>
        /// <returns></returns>
        public IDisposable BeginSetMarkerLine()
        {
            IDisposable result = base.ISDB.BeginImplicitTransaction();

            if (!this.ReadOnly)
            {
                m_numMarkersLinesSet = 0;

                result = new SetMarkerLineFinish(this, result);
            }

            return result;
        }

        private class SetMarkerLineFinish : IDisposable
        {
            private SpectrogramWaveformCell m_parent;
            private IDisposable m_transaction;

            public SetMarkerLineFinish(SpectrogramWaveformCell parent, IDisposable transaction)
            {
                m_parent = parent;
                m_transaction = transaction;
            }

            public void Dispose()
            {
                m_parent.SetMarkerLineComplete();

                m_transaction.Dispose();
            }
        }

        public SetVal SetMarkerLine(int markerNumber, long lineNumber, SpectrogramLine line)
        {
            SetVal result = SetVal.NotSet;

            if ((this.ReadOnly) || (m_markerLines == null))
            {
                return result;
            }

            if ((markerNumber >= 0) && (markerNumber < m_markerLines.Length)) //valid marker number
            {
                // The marker's own time x value is stored for the exact-match cache in
                // GetMarkerLine.
                double xValue = m_markerLines[markerNumber].Marker.Xs[MarkerX.Time].XValue;
                SetMarkerLineInternal(markerNumber, lineNumber, line, xValue);

                result = SetVal.OK;
                // The count lets SetMarkerLineComplete raise a notice only when something was set.
                m_numMarkersLinesSet++;
            }

            return result;
        }

        public void SetSelectedLine(long lineNumber, SpectrogramLine line)
        {
            using (base.ISDB.BeginImplicitTransaction())
            {
                if (this.ReadOnly == true)
                {
                    return;
                }

                SetSelectedLineInternal(lineNumber, line);
            }
        }

        public void SetReferenceTimestamp(TimeStamp reference)
        {
            using (base.ISDB.BeginImplicitTransaction())
            {
                if (!this.ReadOnly)
                {
                    m_referenceTimestamp = reference;

                    base.Changed((ChangeReason)changeReason.SelectedLineNumberTimeChanged); //so outsiders know update range.
                    FireIMarkerTraceValueChanged();
                }
            }
        }

        public bool LineValid(long lineNumber)
        {
            bool valid = false;
            SpectrogramLine line;
            using (base.ISDB.BeginImplicitTransaction())
            {
                if (m_currentRange.InRange(lineNumber))
                {
                    line = GetLineSafe(GetLineIndex(lineNumber));

                    if (line != null)
                    {
                        valid = line.Valid;
                    }
                }
            }

            return (valid);
        }

        public void Clear(bool silent)
        {
            using (base.ISDB.BeginImplicitTransaction())
            {
                if (!this.ReadOnly)
                {
                    m_lines.Clear();
                    // This leaves an empty range (Last = First - 1, Range 0) that starts where the
                    // requested range starts.
                    m_currentRange.First = m_requestedRange.First;
                    m_currentRange.Last = (m_requestedRange.First - 1);
                    m_numLines = 0;
                    // Clearing ends restored mode, so GetLineNumber searches history again.
                    m_restored = false;
                    this.ClearMarkerLines();

                    if (!silent)
                    {
                        base.Changed((ChangeReason)changeReason.ValueChanged);
                        FireIMarkerTraceValueChanged();
                    }
                }
            }
        }

        #endregion Transactional events for requesting line updates.

        #region OutGoing interface transactional events.

        /// <summary>
        /// Fires the InvalidateMarkerRangeOfLines event. This is for the cell to inform the derived class to start sending
        /// another marker update.
        /// </summary>
        public event EventHandler RequestRangeOfLines
        {
            add { base.addEvent(value, (ChangeReason)changeReason.RequestRangeOfLines); }
            remove { base.removeEvent(value, (ChangeReason)changeReason.RequestRangeOfLines); }
        }

        public event EventHandler RequestMarkerLine
        {
            add { base.addEvent(value, (ChangeReason)changeReason.RequestMarkerLine); }
            remove { base.removeEvent(value, (ChangeReason)changeReason.RequestMarkerLine); }
        }

        public bool OutstandingRequestRangeOfLinesRequest
        {
            get
            {
                bool value;

                using (base.ISDB.BeginImplicitTransaction())
                {
                    value = m_rolRequest;
                }

                return value;
            }

            set
            {
                using (base.ISDB.BeginImplicitTransaction())
                {
                    m_rolRequest = value;
                }
            }
        }

        public bool OutstandingRequestMarkerLineRequest
        {
            get
            {
                bool value;

                using (base.ISDB.BeginImplicitTransaction())
                {
                    value = m_mlRequest;
                }

                return value;
            }

            set
            {
                using (base.ISDB.BeginImplicitTransaction())
                {
                    m_mlRequest = value;
                }
            }
        }

        public bool OutstandingSelectedLineNumberChangedRequest
        {
            get
            {
                bool value;

                using (base.ISDB.BeginImplicitTransaction())
                {
                    value = m_selLineRequest;
                }

                return value;
            }

            set
            {
                using (base.ISDB.BeginImplicitTransaction())
                {
                    m_selLineRequest = value;
                }
            }
        }

        public bool OutstandingRequestClear
        {
            get
            {
                bool value;

                using (base.ISDB.BeginImplicitTransaction())
                {
                    value = m_clearRequest;
                }

                return value;
            }

            set
            {
                using (base.ISDB.BeginImplicitTransaction())
                {
                    m_clearRequest = value;
                }
            }
        }

        public bool OutstandingRequestAutoScale
        {
            get
            {
                bool value;

                using (base.ISDB.BeginImplicitTransaction())
                {
                    value = m_autoScaleRequest;
                }

                return value;
            }

            set
            {
                using (base.ISDB.BeginImplicitTransaction())
                {
                    m_autoScaleRequest = value;
                }
            }
        }

        public bool CheckAndResetRequestedRangeChanged()
        {
            // The counter is taken and zeroed in one atomic step. RequestedRangeInProcess can
            // drive it below 0, and that also reads as no change.
            long retVal = Interlocked.Exchange(ref m_requestedRangeChanged, 0);

            return retVal > 0;
        }

        public void RequestedRangeInProcess()
        {
            Interlocked.Decrement(ref m_requestedRangeChanged);
        }

        public SetVal ResetRangeOfLines(bool silent)
        {
            Clear(silent);

            // Forcing re-raises the request even when the requested range has not changed.
            return SetRangeOfLinesInternal(m_requestedRange, true, silent);
        }

        public void AppearChanged()
        {
            using (base.ISDB.BeginImplicitTransaction())
            {
                base.Changed((ChangeReason)changeReason.ValueChanged);
            }
        }

        public void ChangeLine(int lineNumber, SpectrogramLine changedLine)
        {
            using (base.ISDB.BeginImplicitTransaction())
            {
                InternalSetLine(lineNumber, changedLine);
                // The notice carries the line number. Lines outside the range and not held by a
                // marker are dropped.
                base.Changed(new ChangedLineEventArg(lineNumber), (ChangeReason)changeReason.LineChanged);
            }
        }
        #endregion Transactional events for informing outsiders of useful changes.

        #region Getters and Events
        public long TriggerLineNumber
        {
            get
            {
                long value;
                using (base.ISDB.BeginImplicitTransaction())
                {
                    value = m_triggerLine;
                }

                return value;
            }
        }

        public bool TriggerWithinLine
        {
            get
            {
                bool value;
                using (base.ISDB.BeginImplicitTransaction())
                {
                    value = m_triggerWithinLine;
                }

                return value;
            }
        }

        public event EventHandler TriggerLineNumberChanged
        {
            add { base.addEvent(value, (ChangeReason)changeReason.TriggerLineNumberChanged); }
            remove { base.removeEvent(value, (ChangeReason)changeReason.TriggerLineNumberChanged); }
        }

    	public long SelectedLineNumber
        {
            get
            {
                long value;
                using (base.ISDB.BeginImplicitTransaction())
                {
                    value = m_selectedLineNumber;
                }

                return value;
            }

            set
            {
                using (base.ISDB.BeginImplicitTransaction())
                {
                    if (m_selectedLineNumber != value)
                    {
                        m_selectedLineNumber = value;

                        // Both flags go out together because the selected line's time changes with
                        // its number.
                        base.Changed((ChangeReason)(changeReason.SelectedLineNumberChanged | changeReason.SelectedLineNumberTimeChanged)); //alert app plugin
                        this.OutstandingSelectedLineNumberChangedRequest = true;
                    }
                }
            }
        }

        public event EventHandler SelectedLineNumberChanged
        {
            add { base.addEvent(value, (ChangeReason)changeReason.SelectedLineNumberChanged); }
            remove { base.removeEvent(value, (ChangeReason)changeReason.SelectedLineNumberChanged); }
        }

        public decimal SelectedLineNumberTime
        {
            get
            {
                decimal result;

                using (base.ISDB.BeginImplicitTransaction())
                {
                    // A missing line reads as time 0.
                    SpectrogramLine timeLine = GetLine(m_selectedLineNumber);

                    if (timeLine != null)
                    {
                        result = GetRelativeTime(timeLine);
                    }
                    else
                    {
                        result = 0;
                    }
                }

                return result;
            }
        }

        public event EventHandler SelectedLineNumberTimeChanged
        {
            add { base.addEvent(value, (ChangeReason)changeReason.SelectedLineNumberTimeChanged); }
            remove { base.removeEvent(value, (ChangeReason)changeReason.SelectedLineNumberTimeChanged); }
        }

        public LineRange RangeOfLines
        {
            get
            {
                LineRange result;

                using (base.ISDB.BeginImplicitTransaction())
                {
                    result = m_currentRange;
                }

                return result;
            }
        }

        public event EventHandler RangeOfLinesChanged
        {
            add { base.addEvent(value, (ChangeReason)changeReason.RangeOfLinesChanged); }
            remove { base.removeEvent(value, (ChangeReason)changeReason.RangeOfLinesChanged); }
        }

        /// <summary>
        /// Returns the amount of time covered between the first and last lines.
        /// </summary>
        public decimal ValidTimeRange
        {
            get
            {
                if (m_validTimeRange.Valid)
                {
                    return m_validTimeRange.Range;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns the amount of time covered between the first and last lines.
        /// </summary>
        public string ValidTimeRangeAsString
        {
            get
            {
                // The range is formatted even when not Valid.
                string[] rangeStrings = m_timeFormatter.GetNumberString(m_validTimeRange.Range);

                return (rangeStrings[0] + " " + rangeStrings[1] + "s");
            }
        }

        /// <summary>
        /// Gives the time taken at the beginning of the trace.
        /// </summary>
        public string BottomOfTraceTime
        {
            get
            {
                return m_bottomTime;
            }
        }

        public int NumberOfLinesPerRecord
        {
            get
            {
                int value;
                using (base.ISDB.BeginImplicitTransaction())
                {
                    value = m_numLinesPerRecord;
                }

                return value;
            }
        }

        public TimeStamp ReferenceTimestamp
        {
            get
            {
                TimeStamp value;
                using (base.ISDB.BeginImplicitTransaction())
                {
                    value = m_referenceTimestamp;
                }

                return value;
            }
        }

        public int CurrentRecordSetId
        {
            get
            {
                int value;
                using (base.ISDB.BeginImplicitTransaction())
                {
                    value = m_currentRecordsetId;
                }

                return value;
            }
        }

        public event EventHandler ValidTimeRangeChanged
        {
            add { base.addEvent(value, (ChangeReason)changeReason.ValidTimeRangeChanged); }
            remove { base.removeEvent(value, (ChangeReason)changeReason.ValidTimeRangeChanged); }
        }

        public event EventHandler NewLines
        {
            add { base.addEvent(value, (ChangeReason)changeReason.NewLines); }
            remove { base.removeEvent(value, (ChangeReason)changeReason.NewLines); }
        }

        public event EventHandler ValueChanged
        {
            add { base.addEvent(value, (ChangeReason)changeReason.ValueChanged); }
            remove { base.removeEvent(value, (ChangeReason)changeReason.ValueChanged); }
        }

        public event EventHandler Recalled
        {
            add { base.addEvent(value, (ChangeReason)changeReason.Recalled); }
            remove { base.removeEvent(value, (ChangeReason)changeReason.Recalled); }
        }

        public event EventHandler LineChanged
        {
            add { base.addEvent(value, (ChangeReason)changeReason.LineChanged); }
            remove { base.removeEvent(value, (ChangeReason)changeReason.LineChanged); }
        }
        #endregion Getters and Events

        /// <summary>
        /// Returns an exact spectrogram line at the lineNumber index. Note: This will return null if that line
        /// hasn't been set.  This also means any state info that is stored in a Cell, such as markers, won't be
        /// tied to the line retreived from the queue.
        /// </summary>
        /// <param name="lineNumber"></param>
        /// <returns></returns>
        public SpectrogramLine GetLine(long lineNumber)
        {
            SpectrogramLine result = null;
            using (base.ISDB.BeginImplicitTransaction())
            {
                SpectrogramLine maybeLine = InternalGetLine(lineNumber);

                if (maybeLine != null)
                {
                    // A clone is returned so callers cannot change lines held in the queue or by
                    // markers.
                    result = maybeLine.Clone();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the line number of the oldest or newest line from a given
        /// acquisition id. Oldest = true means that the oldest line of that
        /// acquisition will be returned. Oldest = false means that the newest
        /// line will be returned
        /// </summary>
        /// <returns></returns>
        public long GetLineNumber(int acquisitionId, int fastFrameRecordId, bool oldest, out bool valid)
        {
            long lineNumber = -1;
            int recordId;
            bool entered = false;
            bool foundFirst = true;
            SpectrogramLine line;

            using (base.ISDB.BeginImplicitTransaction())
            {
                lineNumber = -1;
                valid = false;
                // No history, or restored data, gives -1 with valid false. Otherwise valid is true
                // even when no line matches.
                if ((null == m_acqHistory) || (m_restored))
                {
                    return lineNumber;
                }

                valid = true;
                // The ending record set id of the acquisition is matched against each line's
                // record set id span.
                recordId = m_acqHistory.GetRecordSetId(acquisitionId, fastFrameRecordId, WhichRecordSetId.LatestValid);
                if (recordId >= 0)
                {
                    // The scan walks from the oldest line (Last) toward the newest (First).
                    for (long i = RangeOfLines.Last; i >= RangeOfLines.First; i--)
                    {
                        line = GetLineSafe(GetLineIndex(i));

                        if (line != null)
                        {
                            if (line.FirstRecordSetId > recordId)
                            {
                                //THIS IS ODD. CODE IS SUCH THAT FOR OLDEST, WE MUST
                                //REACH A POINT WHERE THE FIRST RECORD ID IS GREATER
                                //THAN THE RECORD ID, WHICH CAN HAPPEN WHEN IT'S
                                //NOT EXPECTED.
                                if (oldest)
                                {
                                    if (foundFirst)
                                    {
                                        break;
                                    }
                                }
                                // A line whose records all follow the target ends the scan. For
                                // the newest request, the line number recorded at this point is
                                // returned.
                                lineNumber = i;
                                break;
                            }
                            else if ((recordId >= line.FirstRecordSetId) && (recordId <= line.LastRecordSetId))
                            {
                                lineNumber = i;
                                if (!entered)
                                {
                                    if (oldest)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        entered = true;
                                    }
                                }
                            }
                            foundFirst = false;
                        }
                    }
                }
            }

            return lineNumber;
        }

        private void InternalSetLine(long lineNumber, SpectrogramLine line)
        {
            if (m_currentRange.InRange(lineNumber))
            {
                // A clone is stored so the caller's line stays separate from the queue.
                this.SetLineSafe(GetLineIndex(lineNumber), line.Clone());
            }
            else if (m_selectedLine.LineNumber == lineNumber)
            {
                m_selectedLine.CopyLine(line, m_yUnits);
            }
            else if (m_markerLines != null)
            {
                for (int i = 0; i < m_markerLines.Length; i++)
                {
                    MarkerLine markerline = m_markerLines[i] as MarkerLine;

                    if ((markerline != null) && (markerline.LineNumber == lineNumber))
                    {
                        markerline.CopyLine(line, m_yUnits);
                        break;
                    }
                }
            }
        }

        private SpectrogramLine InternalGetLine(long lineNumber)
        {
            SpectrogramLine result = null;
            if (m_currentRange.InRange(lineNumber))
            {
                // This returns the stored instance itself. Public callers go through GetLine,
                // which clones it.
                result = this.GetLineSafe(GetLineIndex(lineNumber));
            }
            else if (m_selectedLine.LineNumber == lineNumber)
            {
                if (m_selectedLine.Valid && m_selectedLine.Line != null)
                {
                    result = m_selectedLine.Line;
                }
            }
            else if (m_markerLines != null)
            {
                for (int i = 0; i < m_markerLines.Length; i++)
                {
                    MarkerLine markerLine = m_markerLines[i] as MarkerLine;

                    if ((markerLine != null) && (markerLine.LineNumber == lineNumber))
                    {
                        // The first marker with this line number decides. If that marker is not
                        // valid, the search stops without a line.
                        if (markerLine.Valid && (markerLine.Line != null))
                        {
                            result = markerLine.Line;
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }

        public string[] RelativeTimeString(SpectrogramLine line)
        {
            string[] result;
            using (base.ISDB.BeginImplicitTransaction())
            {
                decimal relTime = GetRelativeTime(line);
                result = m_timeFormattedNumber.GetNumberString((double)relTime, UnitsType.s);
            }

            return result;
        }

        #endregion ISpectrogramResult Implementation
    
        #region IMarkerTrace Implementation
        string IMarkerTrace.Name { get { return ShortName; } }

        public TraceSelection Trace
        {
            get { return m_trace.Trace; }
        }

        public event EventHandler TraceEnabledChanged;

        public UnitsType YUnits
        {
            get { return m_yUnits; }
        }
        public event EventHandler XUnitsChanged2;

        private static IMarkerTraceXUnits[] s_xUnits = new IMarkerTraceXUnits[]
        {
              new MarkerTraceXUnits(MarkerX.Frequency), new MarkerTraceXUnits(MarkerX.Time)
        };
         
        public IMarkerTraceXUnits[] XUnits
        {
            get { return s_xUnits; }
        }

        /// <summary>
        /// Returns a point in the spectrogram trace.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public WaveformValue this[long index]
        {
            get
            {
                WaveformValue result = new WaveformValue(WaveformValue.InvalidValue);
                SpectrogramLine line;

            	long lineNumberOut;
            	bool beforeQueue;
            	bool afterQueue;

                // Marker -1 reads whichever held line matches the point, without moving any
                // marker.
                if (this.GetMarkerLine(-1, index, out line, out lineNumberOut, out beforeQueue, out afterQueue))
                {
                    long lineOut;
                    int pointIndex;

                    this.GetLineInfo(index, out lineOut, out pointIndex);

                    result.yMaximum = result.yMinimum = line[pointIndex];
                }

                return result;
            }
        }

        public IXDomainDescription[] SupportedDomains
        {
            get
            {
                IXDomainDescription[] d = new IXDomainDescription[2];
                d[0] = MarkerX.Time;
                d[1] = MarkerX.Frequency;

                return d;
            }
        }

        public void GetXValue(int markerNumber, long index, IMarkerXValue val)
        {
            val.Valid = false;
            if (index >= 0)
            {
                SpectrogramLine line;
                long lineNumberOut;
                bool beforeQueue;
                bool afterQueue;
                bool result;

                result = this.GetMarkerLine(markerNumber, index, out line, out lineNumberOut, out beforeQueue, out afterQueue);

                if (result)
                {
                    long lineOut;
                    int pointIndex;

                    // The time domain answers with the line's mid time relative to the reference
                    // timestamp.
                    if (val.Info.DomainID == MarkerX.Time.DomainID)
                    {
                        val.XValue = (double)GetRelativeTime(line); //inlined from IMarkerRelativeTimeValue.
                        return;
                    }

                    if (val.Info.DomainID == MarkerX.Frequency.DomainID)
                    {

                        this.GetLineInfo(index, out lineOut, out pointIndex);

                        //inlined from Marker Frequency Value, do here because we scope the knowledge of the XWaveform and time locations
                        val.XValue = line.XValue(pointIndex);
                        return;
                    }
                }
                else
                {
                    // The line for this point is not held, so it is requested, and the value stays
                    // invalid until it arrives.
                    this.IssueMarkerLineRequest(markerNumber, false);
                }
            }
        }

        public void GetValue(int markerNumber, IMarkerXValue[] xValues, out WaveformValue val, out long pointNumber)
        {
            val = WaveformValue.Invalid;
            pointNumber = -1;

            IMarkerXValue markerTime, markerFreq;
            this.GetMarkerXValues(xValues, out markerTime, out markerFreq);

            SpectrogramLine line;
            long lineNumber;
            bool beforeQueueTime;
            bool afterQueueTime;

            // The failure path with a line number of 0 or more covers a marker time outside the
            // stored lines.
            bool result = this.GetMarkerLine(markerNumber, markerTime, out line, out lineNumber, out beforeQueueTime, out afterQueueTime);

            if (!result && lineNumber >= 0)
            {
                //only give back value for the last or last line depending on whether passings out beforeQueue or
                //afterQueue correctly.
                if (!ReadOnly)
                {
                    //final state hasn't arrived yet.
                    MarkerGetValueStatus(markerNumber, false);
                    IssueMarkerLineRequest(markerNumber, false);
                }
                else
                {
                    // With read-only data, nothing more will arrive. A time older than the queue
                    // uses the oldest line and any other time uses the newest.
                    if (beforeQueueTime)
                    {
                        lineNumber = RangeOfLines.Last;
                    }
                    else
                    {
                        lineNumber = RangeOfLines.First;
                    }

                    line = GetLineSafe(GetLineIndex(lineNumber));
                }
            }

            if (line != null)
            {
                // A frequency outside the line's x range gives a negative index and leaves the
                // value invalid.
                int pointIndex = line.PointIndex(markerFreq.XValue);
                if (pointIndex >= 0)
                {
                    pointNumber = this.GetPointNumber(lineNumber, pointIndex);
                    val = new WaveformValue(line[pointIndex]);
                    MarkerGetValueStatus(markerNumber, true);
                }
            }
        }

        /// <summary>
        /// Uses the available search helper from this class to find the highest peak within
        /// the search width on either side of the current X value.
        /// The frequency x value (should be only one x value) retrieved from the xWaveform/
        /// Xunits, of a derived class, also needs to be set independent of these interfaces.
        /// This is to handle after/before exceptions, and normally isn't that much work.
        /// </summary>
        /// <param name="markerNumber"></param>
        /// <param name="currentXValues"></param>
        /// <param name="searchWidth"></param>
        /// <param name="newXValues"></param>
        /// <returns></returns>
        public bool LocalPeakSearch(int markerNumber, IMarkerXValue[] currentXValues, double searchWidth,
                                    IMarkerXValue[] newXValues)
        {
            bool result = false;

            if (m_freqSearchHelper != null)
            {
                IMarkerXValue markerTime;
                IMarkerXValue markerFreq;

                using (base.ISDB.BeginImplicitTransaction())
                {
                    GetMarkerXValues(currentXValues, out markerTime, out markerFreq);

                    IWaveform nonNullCurrentWaveform = GetWaveformAtMarker(markerNumber);

                    if ((nonNullCurrentWaveform != null) && markerFreq.Valid)
                    {
                        double xValue = 0;
                        result = m_freqSearchHelper.LocalPeakSearch(nonNullCurrentWaveform, markerFreq.XValue, searchWidth, out xValue);
                        // The frequency is overwritten even when the search fails, using whatever
                        // the helper returned.
                        markerFreq.XValue = (double)xValue;

                        this.SetMarkerXValues(newXValues, markerTime, markerFreq);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the available search helper from this class to find the peak in the trace.
        /// The frequency x value (should be only one x value) retrieved from the xWaveform/
        /// Xunits, of a derived class, also needs to be set independent of these interfaces.
        /// This is to handle after/before exceptions, and normally isn't that much work.
        /// </summary>
        /// <param name="markerNumber"></param>
        /// <param name="currentXValues"></param>
        /// <param name="newXValues"></param>
        /// <returns></returns>
        public bool PeakSearch(int markerNumber, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues)
        {
            bool result = false;

            if (m_freqSearchHelper != null)
            {
                using (base.ISDB.BeginImplicitTransaction())
                {
                    IWaveform nonNullCurrentWaveform = GetWaveformAtMarker(markerNumber);

                    if (nonNullCurrentWaveform != null)
                    {
                        double foundPeak = 0;

                        result = m_freqSearchHelper.PeakSearch(nonNullCurrentWaveform, out foundPeak);

                        //call the dynamic markerUnits with the new frequency
                        this.SetMarkerXValues(newXValues, 0, false, foundPeak, true);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the available search helper from this class to find the next peak within
        /// the search width on either side of the x value retrieved from this method (even
        /// if signal is not in view).
        /// The frequency x value (should be only one x value) retrieved from the xWaveform/
        /// Xunits, of a derived class, also needs to be set independent of these interfaces.
        /// This is to handle after/before exceptions, and normally isn't that much work.
        /// </summary>
        /// <param name="markerNumber"></param>
        /// <param name="mode"></param>
        /// <param name="currentXValues"></param>
        /// <param name="newXValues"></param>
        /// <returns></returns>
        public bool NextPeak(int markerNumber, MarkerNextPeakMode mode, IMarkerXValue[] currentXValues,
                             IMarkerXValue[] newXValues)
        {
            bool result = false;

            IMarkerXValue markerTime;
            IMarkerXValue markerFreq;
            this.GetMarkerXValues(currentXValues, out markerTime, out markerFreq);
            using (base.ISDB.BeginImplicitTransaction())
            {
                // Modes not listed leave the frequency unchanged, but the values are still written
                // to newXValues.
                switch (mode)
                {
                    case MarkerNextPeakMode.Larger:
                    case MarkerNextPeakMode.Left:
                    case MarkerNextPeakMode.Right:
                    case MarkerNextPeakMode.Smaller:

                    if (m_freqSearchHelper != null)
                    {
                        IWaveform nonNullCurrentWaveform = GetWaveformAtMarker(markerNumber);

                        if ((nonNullCurrentWaveform != null) && markerFreq.Valid)
                        {
                            double peakFrequency = 0;
                            result = m_freqSearchHelper.NextPeak(mode, nonNullCurrentWaveform, markerFreq.XValue, out peakFrequency);
                            markerFreq.XValue = peakFrequency;
                        }
                    }
                    break;
                }
                this.SetMarkerXValues(newXValues, markerTime, markerFreq);
            }

            return result;
        }

        /// <summary>
        /// Will try to take the trace to the point described in the XValue. In this class, if the trace it describes
        /// has a line that matches the x-value's time, then that is matched up with the trace. Otherwise it will set
        /// the marker to the first or last line that is currently available for local info. If the time doesn't match
        /// and the state of the data isn't updated. An update message is sent out and will try to update the XValue
        /// when the proper line is available.
        /// </summary>
        /// <param name="markerNumber"></param>
        /// <param name="proposedNewValues"></param>
        /// <param name="newXValues"></param>
        /// <param name="quantized"></param>
        /// <returns></returns>
        public bool SetXValue(int markerNumber, IMarkerXValue[] proposedNewValues, IMarkerXValue[] newXValues,
                              out bool quantized)
        {
            quantized = false;
            IMarkerXValue markerTime;
            IMarkerXValue markerFreq;
            GetMarkerXValues(proposedNewValues, out markerTime, out markerFreq);

            bool freqQuantized = false;
            // Documentation aside, this stays false.
            bool timeQuantized = false; //never quantized. Will always make it to a valid line.
            double newXValue = markerFreq.XValue;

            // Frequency is first snapped to the x grid of queue slot 0. It is snapped again below
            // if a matching line is found.
            if (markerFreq.Valid && (m_lines.Count > 0))
            {
                // This assumes all lines share the same x grid as slot 0.
                freqQuantized = m_lines[0].GetNearestXValue(markerFreq.XValue, out newXValue);
            }

            if (markerTime.Valid)
            {
                TimeStamp timestamp = GetAbsoluteTime(markerTime.XValue);
                bool timestampBeforeRange;
                bool timestampAfterRange;
                bool notInCellRange = true;
                SpectrogramLine line;

                //it might be in a line that the cell doesn't currently have. So let's look through the markers
                //real quick, if it finds it then just adjust to that, requesting the line to be updated would just
                //take longer after this round of commands from the Qam App Plugin.

                if (TimeWithinRange(timestamp, out timestampBeforeRange, out timestampAfterRange) &&
                    (m_markerLines != null))
                {
                    ((MarkerLine)m_markerLines[markerNumber]).XValue = double.NaN; //invalidate this marker location.
                    long lineNumber;
                    //now the marker line getter will provide the accurate information.
                    if (this.GetMarkerLine(markerNumber, markerTime, out line, out lineNumber, out timestampBeforeRange,
                                           out timestampAfterRange))
                    {
                        markerTime.XValue = (double)GetRelativeTime(line); //markerTime might be set to itself
                        if (markerFreq.Valid)
                        {
                            freqQuantized = line.GetNearestXValue((double)markerFreq.XValue, out newXValue);
                        }
                        notInCellRange = false;
                    }
                }

                if (notInCellRange)
                {
                    //still need to return a new marker X value, so we can give it the best result, and then request
                    //an accurate update from the cell.
                    long lineNumber;
                    // Outside the cell's range the marker takes the newest line when the time is
                    // after the range, otherwise the oldest line.
                    if (timestampAfterRange)
                    {
                        lineNumber = RangeOfLines.First;
                    }
                    else
                    {
                        lineNumber = RangeOfLines.Last;
                    }

                    if (this.GetMarkerLine(markerNumber, GetPointNumber(lineNumber, 0), out line, out lineNumber,
                                           out timestampBeforeRange, out timestampAfterRange))
                    {
                        markerTime.XValue = (double)GetRelativeTime(line); //markerTime might be set to itself
                    }
                    else
                    {
                        IssueMarkerLineRequest(markerNumber, false);
                    }
                }
            }

            if (markerFreq.Valid)
            {
                markerFreq.XValue = newXValue; //if not valid let the current value pass
            }
            SetMarkerXValues(newXValues, markerTime, markerFreq);

            // Time is never quantized, so only the frequency snap is reported.
            quantized = timeQuantized ? true : freqQuantized;

            return true;
        }

        public IMarkerXValue[] IncrementXValue(int markerNumber, long incrementAmount, IXDomainDescription domain,
                                               IMarkerXValue[] currentXValues)
        {
            // The long amount is cast to int, so values beyond int range wrap.
            return this.AdjustXValue(markerNumber, (int)incrementAmount, domain, currentXValues);
        }

        /// <summary>
        /// Moves the pointer the given amount assuming we are moving in time, move to the current lines marker number -1.
        /// </summary>
        /// <param name="decrementAmount"></param>
        public IMarkerXValue[] DecrementXValue(int markerNumber, long decrementAmount, IXDomainDescription domain,
                                               IMarkerXValue[] currentXValues)
        {
            return this.AdjustXValue(markerNumber, (int)(-decrementAmount), domain, currentXValues);
        }

        string[] IMarkerTrace.ToStrings(int markerNumber, double val, MarkerAttribute attribute)
        {
            string[] result = null;

            switch (attribute)
            {
                case MarkerAttribute.MarkerY:
             
                    result = m_yFormattedNumber.GetNumberString(val);
                    // The unit name is appended to the prefix part of the formatted pair.
                    result[1] = result[1] + AttributedEnum.ToString(YUnits);
                    break;
            }

            // Attributes other than amplitude give two empty strings.
            if (result == null)
            {
                result = new string[2];
                result[0] = result[1] = string.Empty;
            }

            return result;
        }

        public string[] ToStrings(int markerNumber, IMarkerXValue xValue, MarkerAttribute attribute)
        {
            string[] result = null;

            using (base.ISDB.BeginImplicitTransaction())
            {
                switch (attribute)
                {
                    case MarkerAttribute.MarkerX:

                        if (MarkerX.Time.DomainID == xValue.Info.DomainID)
                        {
                            result = m_timeFormattedNumber.GetNumberString(xValue.XValue);
                            result[1] = result[1] + AttributedEnum.ToString(UnitsType.s);
                        }
                        else if (MarkerX.Frequency.DomainID == xValue.Info.DomainID)
                        {
                            result = m_freqFormattedNumber.GetNumberString(xValue.XValue);
                            result[1] = result[1] + AttributedEnum.ToString(UnitsType.Hz);
                        }

                        break;
                }
            }

            // Attributes or domains not handled here return null.
            return result;
        }

        public double ConvertXFromTrace(int markerNumber, IMarkerXValue x, UnitsType toUnits)
        {
            // Markers already hold x values in trace units, so all three conversions pass the
            // value through.
            return x.XValue; //all values come to us already in time.
        }

        public double ConvertXToTrace(int markerNumber, IMarkerXValue x, UnitsType fromUnits)
        {
            return x.XValue;
        }

        public double ConvertX(int markerNumber, IMarkerXValue x, UnitsType fromUnits, UnitsType toUnits)
        {
            return x.XValue;
        }

        event EventHandler IMarkerTrace.ValueChanged
        {
            add { ValueChangedEvent2 += value; }
            remove { ValueChangedEvent2 -= value; }
        }

        /// <summary>
        /// This is here because markers currently use GetValueNonIsdb (the class underlying a spectrogram trace)
        /// </summary>
        private EventHandler ValueChangedEvent2;
        #endregion IMarkerTrace Implementation


        #region SavableTraceCell Overrides

        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);

            XmlArchive xmlArchive = archive;
            // A range with Last not above First saves a line count of 0.
            int numLines = (m_currentRange.Last > m_currentRange.First) ? m_numLines : 0;

            // Header
            xmlArchive.Writer.WriteElementString(s_currentRangeFirstElementName, XmlConvert.ToString(m_currentRange.First));
            xmlArchive.Writer.WriteElementString(s_currentRangeLastElementName, XmlConvert.ToString(m_currentRange.Last));
            xmlArchive.Writer.WriteElementString(s_triggerLineElementName, XmlConvert.ToString(m_triggerLine));
            xmlArchive.Writer.WriteElementString(s_numLinesElementName, XmlConvert.ToString(numLines));
            xmlArchive.Writer.WriteElementString(s_refTimestampElementName, XmlConvert.ToString(m_referenceTimestamp.Seconds));

            decimal s1Time = 0;
            decimal s2Time = 0;
            long firstLineNum = Math.Max(0, m_currentRange.First);
            SpectrogramLine line;
            long i;
            SpectrogramLine lineToSave;

            if (numLines != 0)
            {
                // The earliest element gets the time of line Last and the latest element the time
                // of the first line. Restore reads them back in the same order.
                line = GetLineSafe(GetLineIndex(m_currentRange.Last));

                if (line != null)
                {
                    s1Time = line.Timestamp.Seconds;
                }

                line = GetLineSafe(GetLineIndex(firstLineNum));

                if (line != null)
                {
                    s2Time = line.Timestamp.Seconds;
                }
            }

            xmlArchive.Writer.WriteElementString(s_earliestTimestampElementName, XmlConvert.ToString(s1Time));
            xmlArchive.Writer.WriteElementString(s_latestTimestampElementName, XmlConvert.ToString(s2Time));

            // Added 9/8/2005 to support fastframe regular measurements for a2xx and a4xx spectrogram cells
            xmlArchive.Writer.WriteElementString(s_currentRecordsetIdElementName, XmlConvert.ToString(m_currentRecordsetId));

            // Lines
            xmlArchive.Writer.WriteStartElement(s_linesCollectionName);
            // Lines are written from Last down to the first line, and Restore enqueues them in
            // that order. A slot with no line (one the measurement could not supply) is written
            // as an invalid line, so the lines after it keep their numbers.
            for (i = m_currentRange.Last; i >= firstLineNum; --i)
            {
                xmlArchive.Writer.WriteStartElement(s_linesElementName);
                lineToSave = GetLineSafe(GetLineIndex(i)) ?? new SpectrogramLine();
                lineToSave.Save(xmlArchive.Writer);
                xmlArchive.Writer.WriteEndElement();
            }
            xmlArchive.Writer.WriteEndElement();

        }
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // The range in effect before the restore is kept, so the display keeps its first line.
            // Only the saved span is applied.
            LineRange savedRange = m_currentRange; //save pre restored range

            Clear(false);

            base.Restore(archive, restoreWhat);

            XmlArchive xmlArchive = archive;

            // Header
            int savedRangeFirst = Math.Max(0, XmlConvert.ToInt32(xmlArchive.Reader.ReadElementString(s_currentRangeFirstElementName)));
            int savedRangeLast = XmlConvert.ToInt32(xmlArchive.Reader.ReadElementString(s_currentRangeLastElementName));
            m_currentRange.First = savedRange.First; //we force the y axis to keep it's value from
            // For example, with a pre-restore First of 5 and a saved range of 0..9, the restored
            // range is 5..14. A negative saved First counts as 0.
            m_currentRange.Last = Math.Max(0, savedRange.First) + (savedRangeLast - savedRangeFirst); //when the measurement resumes or not if
            //it was stopped.

            m_triggerLine = XmlConvert.ToInt64(xmlArchive.Reader.ReadElementString(s_triggerLineElementName));
            m_numLines = XmlConvert.ToInt32(xmlArchive.Reader.ReadElementString(s_numLinesElementName));
            m_referenceTimestamp.Seconds = XmlConvert.ToDecimal(xmlArchive.Reader.ReadElementString(s_refTimestampElementName));
            m_earliestTime.Seconds = XmlConvert.ToDecimal(xmlArchive.Reader.ReadElementString(s_earliestTimestampElementName));
            m_latestTime.Seconds = XmlConvert.ToDecimal(xmlArchive.Reader.ReadElementString(s_latestTimestampElementName));

            // Added 9/8/2005 to support fastframe regular measurements for a2xx and a4xx spectrogram cells
            if (xmlArchive.Reader.Name == s_currentRecordsetIdElementName)
            {
                m_currentRecordsetId = XmlConvert.ToInt32(xmlArchive.Reader.ReadElementString(s_currentRecordsetIdElementName));
            }
            else
            {
                m_currentRecordsetId = -1;
            }

            // Lines
            SpectrogramLine line = new SpectrogramLine();
            XmlTextReader textReader = xmlArchive.Reader as XmlTextReader;
            // Line.Restore needs an XmlTextReader, so any other reader type throws.
            if (null == textReader)
            {
                throw new InvalidOperationException("Invalid XML reader");
            }
            int numLinesPerRecord = 0;

            xmlArchive.Reader.ReadStartElement(s_linesCollectionName);
            if (xmlArchive.Reader.NodeType != XmlNodeType.EndElement) // Empty element
            {
                while (XmlHelpers.SkipToNextChildInComplexElement(xmlArchive.Reader, s_linesCollectionName, s_linesElementName))
                {
                    xmlArchive.Reader.ReadStartElement(s_linesElementName);
                    line.Restore(textReader);

                    // This counts lines since the last line marked FirstInRecord. The value kept
                    // is the length of the final run.
                    if (line.FirstInRecord)
                    {
                        numLinesPerRecord = 1;
                    }
                    else
                    {
                        numLinesPerRecord++;
                    }
                    // Each restored line is copied into the queue, so the one scratch line can be
                    // reused for every element.
                    this.InternalInsertLine(line);
                }
                xmlArchive.Reader.ReadEndElement(); // lines collection
            }

            SetTimeRange();
            SetNumberOfLinesPerRecord(numLinesPerRecord);

            Changed((ChangeReason)(changeReason.ValueChanged | changeReason.TriggerLineNumberChanged | changeReason.RangeOfLinesChanged | changeReason.SelectedLineNumberTimeChanged | changeReason.Recalled));

            UpdateRestoreParameters(archive, restoreWhat);

            // Once restored, GetLineNumber reports no line, because acquisition history does not
            // match restored lines.
            m_restored = true;

            FireIMarkerTraceValueChanged();
        }

        private void IncrementRequestedRangeChanged()
        {
            Interlocked.Increment(ref m_requestedRangeChanged);
        }

        public override void Update()
        {
            if (base.ISDB.ParameterChangeReasonIncludes(m_trace.Enable, (ChangeReason)changeReason.ValueChanged))
            {
                base.Changed((ChangeReason)changeReason.TraceEnabledChanged);
                if (null != TraceEnabledChanged)
                {
                    TraceEnabledChanged(this, EventArgs.Empty);
                }
            }

            // Unfreezing clears the lines and re-requests the full requested range.
            if (ISDB.ParameterChangeReasonIncludes(m_trace.FreezeInView, (ChangeReason)changeReason.ValueChanged) && m_trace.FreezeInView.Value == false)
            {
                ResetRangeOfLines(false);
            }

            if (m_timing != null)
            {
                if (ISDB.ParameterChangeReasonIncludes(m_timing.SpectrumMode, (ChangeReason)changeReason.ValueChanged) ||
                    ISDB.ParameterChangeReasonIncludes(m_timing.SpectrumOffset, (ChangeReason)changeReason.ValueChanged) ||
                    ISDB.ParameterChangeReasonIncludes(m_timing.Offset, (ChangeReason)changeReason.ValueChanged))
                {
                    // A timing change moves the spec-an offset. It only moves the selected line
                    // when no marker is active.
                    if (m_activeMarkerNumber < 0)
                    {
                        this.SetSelectedLine();
                    }
                }
            }

            base.Update();
        }

        public override void Dispose()
        {
            base.Dispose();
            m_helper.Dispose();
        }
        #endregion SavableTraceCell Overrides

        #region Private/Helper Methods

        public SpectrogramWaveformCell(InstrumentStateDatabase db, string name, string measId, IProcessedTraceParameters trace, int capacity)
            : base(db, name, trace, null)
        {
            Initialize(measId, trace, capacity);
        }

        public SpectrogramWaveformCell(InstrumentStateDatabase db, string name, string measId, IProcessedTraceParameters trace)
            : base(db, name, trace, null)
        {
            Initialize(measId, trace, minimumLineRange);
        }

        static SpectrogramWaveformCell()
        {
            m_timeFormatter = new FormattedDecimalNumber();
            m_timeFormatter.UnitsPrefix = MetricPrefix.Auto;
            m_timeFormatter.RoundingMode = RoundMode.Significant;
            m_timeFormatter.NumberDigits = 4;
        }

        private void Initialize(string measId, IProcessedTraceParameters trace, int capacity)
        {
            m_cellType = s_saveType;
            m_trace = trace;
            m_measurementId = measId;

            if (m_trace != null)
            {
                base.MakeDependentOn(m_trace.Enable);
                base.MakeDependentOn(m_trace.FreezeInView);
            }

            // (0, -1) is an empty range, so no line is in range until lines arrive.
            m_currentRange = new LineRange(0, -1); //default range goes nowhere

            m_lines = new SpectrogramLineCircularQueue(capacity);
            m_requestedRange = new LineRange(0, 0); //important for state changing.
            // The requested range starts at zero size, so the first real request always differs
            // and is sent.
            m_requestedRange.ResetRangeToZero();

            m_markerSearchWaveform = new ImplicitXSpectrumWaveform(SpectrogramLine.Length, false);

            this.InternalSetYUnits(UnitsType.dBm);

            m_selectedLine = new MarkerLine(null, this);
        }

        private void MarkerXValueChanged(IMarkerParameter marker)
        {
        }

        /// <summary>
        /// Note: must be called within an isdb transaction
        /// </summary>
        /// <param name="line"></param>
        private void InternalInsertLine(SpectrogramLine line)
        {
            SpectrogramLine newLine;
            // Lines evicted from the full circular queue are kept and reused, so steady inserting
            // allocates no new lines.
            if (m_unusedLines.Count > 0)
            {
                newLine = m_unusedLines[0] as SpectrogramLine;
                m_unusedLines.RemoveAt(0);
            }
            else
            {
                newLine = new SpectrogramLine();
            }

            newLine.CopyFrom(line, m_yUnits);

            // Enqueue returns the line pushed out when the queue is at capacity, or null.
            SpectrogramLine testLine = m_lines.Enqueue(newLine);

            if (testLine != null)
            {
                m_unusedLines.Add(testLine);
            }

            // ContainsTime also updates m_specanOffsetPrecedes. The last inserted line that
            // contains the offset wins, recorded by its position in this batch.
            if (line.ContainsTime(m_specanOffsetTimestamp, ref m_specanOffsetPrecedes))
            {
                m_specanOffsetLine = m_numberInsertedLines;
            }

            m_numberInsertedLines++;

            //changed must still be called, but don't do it for every line insert, do it once when all are done.
        }

        /// <summary>
        /// Finishes the inserting of the line and calls the events.
        /// </summary>
        private void LineInsertComplete()
        {
            if (this.ReadOnly == true)
            {
                return;     // filter out this event if replaying from history
            }

            ChangeReason changeReason = (ChangeReason)(
                Measurements.SpectrogramWaveformCell.changeReason.NewLines |
                Measurements.SpectrogramWaveformCell.changeReason.SelectedLineNumberTimeChanged);

            // m_numLines accumulates across insert batches. It is reset only by Clear,
            // ResetNumberLines or SetRequestedRangeComplete.
            m_numLines += m_numberInsertedLines;

            long firstLineNum = Math.Max(0, m_currentRange.First);
            // Grows the range while the cell is still filling, capped at the requested size. For
            // example, with First = 0, 600 lines counted and a requested Range of 500, Last
            // becomes 499.
            long testLast = firstLineNum + m_numLines - 1;

            //so see if now the range can move forward (case when the cell is just starting to fill up):
            if ((testLast - m_currentRange.First + 1) > m_requestedRange.Range)
            {
                testLast = m_currentRange.First + m_requestedRange.Range - 1;
            }

            //if so tell that to the app plugin
            if (testLast != m_currentRange.Last)
            {
                m_currentRange.Last = testLast;
                changeReason |= (ChangeReason)Measurements.SpectrogramWaveformCell.changeReason.RangeOfLinesChanged;
            }

            // A single notice covers the whole batch, carrying the inserted count.
            // RangeOfLinesChanged is added only when Last moved.
            this.Changed(new Measurements.NewLinesEventArg(m_numberInsertedLines), changeReason);

            this.SetTimeRange();

            // Without an active marker, the selected line follows the spec-an offset line.
            if ((m_selectedLineParameter != null) && (m_activeMarkerNumber < 0))
            {
                long newSelectLine = 0;
                if (m_specanOffsetLine >= 0)
                {
                    // The offset line index counts from the oldest line inserted in the batch,
                    // while line numbers count from the newest. For example, with 10 lines
                    // inserted, the offset found in the 4th (index 3) and First = 0, the selected
                    // line is 9 - 3 = 6.
                    newSelectLine = Math.Max(0, (m_numberInsertedLines - 1) - m_specanOffsetLine + Math.Max(0, m_currentRange.First));
                }
                else
                {
                    // No inserted line contained the offset. If the lines preceded it, the oldest
                    // inserted line is chosen; otherwise line 0 is chosen.
                    if (m_specanOffsetPrecedes)
                    {
                        newSelectLine = (m_numberInsertedLines - 1) + m_currentRange.First;
                    }
                    else
                    {
                        newSelectLine = 0;
                    }
                }

                m_selectedLineParameter.Value = (double)newSelectLine;
            }
            // This must be reset here because InternalInsertLine counts from it for the next
            // batch.
            m_numberInsertedLines = 0;

            FireIMarkerTraceValueChanged();
        }

        private void SetRequestedRangeComplete()
        {
            if (this.ReadOnly == true)
            {
                return;     // filter out this event if replaying from history
            }

            //fix queue to match.
            m_lines.SetCount((int)m_currentRange.Range);

            //now update num lines to be accurate
            long firstLineNum = Math.Max(0, m_currentRange.First);
            // For example, with First = 100 and Last = 599, this gives 500 lines. A negative First
            // counts from 0.
            m_numLines = (int)(m_currentRange.Last - firstLineNum + 1);

            SetTimeRange();

            Measurements.SpectrogramWaveformCell.changeReason reason =
                Measurements.SpectrogramWaveformCell.changeReason.SelectedLineNumberTimeChanged |
                Measurements.SpectrogramWaveformCell.changeReason.RangeOfLinesChanged;
            this.Changed((ChangeReason)reason);
        }

        private void SetMarkerLineComplete()
        {
            if (this.ReadOnly == true)
            {
                return;     // filter out this event if replaying from history
            }

            //this is mainly for when the state is tuning, or a apply wasn't pressed. Also
            //for continuous tuning. the app plugin may need to know that the state has changed
            if (m_numMarkersLinesSet != 0)
            {
                this.FireIMarkerTraceValueChanged();
            }
        }

        private void FireIMarkerTraceValueChanged()
        {
            if (this.ValueChangedEvent2 != null)
            {
                this.ValueChangedEvent2(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Converts a absolute point number to a line number and point index within that line (index is basically mod of point length).
        /// </summary>
        /// <param name="pointNumber">this is sent in like Time, I.e.: 0 is valid or first, 1 is second ...</param>
        /// <param name="lineNumber"></param>
        /// <param name="pointIndex"></param>
        private void GetLineInfo(long pointNumber, out long lineNumber, out int pointIndex)
        {
            // The point number packs line and column as line * SpectrogramLine.Length + index.
            // With a line length of L, point 2L+3 gives line 2 and index 3. Negative point numbers
            // are turned away by callers before they reach here.
            lineNumber = pointNumber / SpectrogramLine.Length;
            pointIndex = (int)(pointNumber - (lineNumber * SpectrogramLine.Length));
        }

        private long GetPointNumber(long lineNumber, int pointIndex)
        {
            // This is the inverse of GetLineInfo. Line 3, index 5 with length L gives 3L + 5.
            return (lineNumber * SpectrogramLine.Length) + pointIndex;
        }

        private int GetPointIndex(long pointNumber)
        {
            long lineNumber;
            int pointIndex;

            GetLineInfo(pointNumber, out lineNumber, out pointIndex);

            return pointIndex;
        }

        /// <summary>
        /// Returns the index into the queue for a certain line.
        /// </summary>
        /// <param name="lineNumber"></param>
        private int GetLineIndex(long lineNumber)
        {
            // Queue slot 0 holds line max(0, First), so a negative First counts as 0. With First =
            // 10, line 12 maps to slot 2. A line below the range gives a negative index, which
            // GetLineSafe turns into null.
            return (int)(lineNumber - Math.Max(0, m_currentRange.First));
        }

        private void GetMarkerXValues(
            IMarkerXValue[] xValues, out IMarkerXValue markerTime, out IMarkerXValue markerFreq)
        {
            markerTime = null;
            markerFreq = null;

            foreach (IMarkerXValue val in xValues)
            {
                if (val.Info.DomainID == MarkerX.Frequency.DomainID)
                {
                    markerFreq = val;
                }
                else if (val.Info.DomainID == MarkerX.Time.DomainID)
                {
                    markerTime = val;
                }
            }
        }

        private void SetMarkerXValues(IMarkerXValue[] xValues, IMarkerXValue markerTime, IMarkerXValue markerFreq)
        {
            SetMarkerXValues(xValues, markerTime.XValue, markerTime.Valid, markerFreq.XValue, markerFreq.Valid);
        }

        private void SetMarkerXValues(
            IMarkerXValue[] xValues, double time, bool timeValid, double freq, bool freqValid)
        {
            foreach (IMarkerXValue val in xValues)
            {
                if (val.Info.DomainID == MarkerX.Frequency.DomainID)
                {
                    val.XValue = (double)freq;
                    val.Valid = freqValid;
                }
                else if (val.Info.DomainID == MarkerX.Time.DomainID)
                {
                    val.XValue = (double)time;
                    val.Valid = timeValid;
                }
            }
        }

        /// <summary>
        /// For use for movingFast left/right. I.E increment and decrement.
        /// </summary>
        /// <param name="delta"></param>
        /// <param name="domain"></param>
        /// <param name="currentXValues"></param>
        private IMarkerXValue[] AdjustXValue(int markerNumber, int delta, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            // Only x values in the requested domain are returned. When none match, the original
            // array is returned unchanged.
            ArrayList newXValuesList = new ArrayList();

            if (m_markerLines != null)
            {
                MarkerLine myMarkerLine = m_markerLines[markerNumber] as MarkerLine;

                for (int i = 0; i < currentXValues.Length; i++)
                {
                    IMarkerXValue xValue = currentXValues[i];

                    if (xValue.Info.DomainID == domain.DomainID)
                    {
                        if (xValue.Info.DomainID == MarkerX.Frequency.DomainID)
                        {
                            // Frequency steps use the marker's held line, which must already be
                            // set.
                            SpectrogramLine line = myMarkerLine.Line;
                            //ask how long?
                            double newFreq = line.IncrementXValue(xValue.XValue, delta);
                            newXValuesList.Add(new MarkerXValue(xValue.Info, newFreq));
                        }
                        else if (xValue.Info.DomainID == MarkerX.Time.DomainID)
                        {
                            MarkerXValue newTime = new MarkerXValue(MarkerX.Time, xValue.XValue);
                            // move from the current line.
                            MoveMarkerNextLine(markerNumber, newTime, -delta);
                            newXValuesList.Add(new MarkerXValue(xValue.Info, newTime.XValue));
                        }
                    }
                }
            }

            if (newXValuesList.Count > 0)
            {
                return (MarkerXValue[])newXValuesList.ToArray(typeof(MarkerXValue));
            }

            return currentXValues;
        }

        private decimal GetRelativeTime(SpectrogramLine line)
        {
            return TimeStamp.Difference(line.MidLineTimestamp, m_referenceTimestamp);
        }

        private TimeStamp GetAbsoluteTime(double relativeTime)
        {
            return new TimeStamp(m_referenceTimestamp, RSAMath.SafeConvert(relativeTime));
        }

        private TimeStamp GetAbsoluteTime(TimeStamp relativeTimestamp)
        {
            decimal diff = TimeStamp.Difference(relativeTimestamp, m_referenceTimestamp);
            return new TimeStamp(m_referenceTimestamp, diff);
        }

        /// <summary>
        /// Returns the line that is closest to the markerTime in this cell. This is mainly used by GetValue().
        /// </summary>
        /// <param name="markerNumber"></param>
        /// <param name="markerTime"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private bool GetMarkerLine(int markerNumber, IMarkerXValue markerTime, out SpectrogramLine line, out long lineNumberOut,
            out bool beforeQueueTime, out bool afterQueueTime)
        {
            line = null;
            lineNumberOut = 0;
            beforeQueueTime = afterQueueTime = false;

            if (m_markerLines == null)
            {
                // With no marker lines this reports success while line stays null.
                return true;
            }

            MarkerLine myMarkerLine = m_markerLines[markerNumber] as MarkerLine;
            // The cached line is reused only when the requested time equals the stored XValue
            // exactly. Clearing Valid sets XValue to NaN, and NaN never compares equal, so an
            // invalidated marker always falls through to the search below.
            if ((myMarkerLine != null) && (myMarkerLine.XValue == markerTime.XValue))
            {
                lineNumberOut = myMarkerLine.LineNumber;

                if (!myMarkerLine.Valid)
                {
                    line = GetLine(myMarkerLine.LineNumber);

                    if (line != null)
                    {
                        this.SetMarkerLineInternal(markerNumber, lineNumberOut, line, markerTime.XValue);
                    }
                }
                else
                {
                    line = myMarkerLine.Line;
                }
            }

            if (line == null)
            {
                TimeStamp time = this.GetAbsoluteTime(markerTime.XValue);
                // The valid time range runs from the oldest line's start (Beginning) to the newest
                // line's end (End). A time before Beginning is older than anything kept. A time
                // past End is newer than anything kept.
                beforeQueueTime = TimeStamp.Difference(time, m_validTimeRange.Beginning) < 0;
                afterQueueTime = TimeStamp.Difference(time, m_validTimeRange.End) > 0;

                if (!beforeQueueTime && !afterQueueTime)
                {
                    // Line First is the newest and Last the oldest. The scan therefore walks from
                    // newest to oldest and stops at the first line whose mid time is not after the
                    // requested time, allowing a MinimumTimeDifference tolerance.
                    long low = Math.Max(0, m_currentRange.First);
                    //find nearest line, may have to switch to actual times, instead of just ticks(offsetting by +1 ticks to avoid all these problems)
                    for (long i = low; i <= m_currentRange.Last; i++)
                    {
                        SpectrogramLine compLine = GetLineSafe(GetLineIndex(i));

                        if ((compLine != null) && (TimeStamp.Difference(time, compLine.MidLineTimestamp) >= -SpectrogramLine.MinimumTimeDifference))
                        {
                            //we want one offset to the left of the current line (such that the application plugin can use markers set on times it isn't expecting)
                            if (compLine.ContainsTime(time))
                            {
                                line = compLine;
                                lineNumberOut = i;
                            }
                            else
                            {
                                // The time fell between lines or before this line's start, so the
                                // marker takes the next newer line (number i - 1). That line is
                                // null when i is the first line in range.
                                compLine = GetLineSafe(GetLineIndex(i - 1));

                                //we had gone too far, or something funny happened.
                                if (compLine != null)
                                {
                                    line = compLine;
                                    lineNumberOut = i - 1;
                                }
                            }

                            if (line == null)
                                break;

                            SetMarkerLineInternal(markerNumber, lineNumberOut, line, (double)GetRelativeTime(line));
                            break;
                        }
                    }

                    // something odd happened, just set the last value queued last.
                    if ((line == null) && (m_lines.Count > 0))
                    {
                        line = GetLineSafe(GetLineIndex(m_currentRange.Last));
                        if (line != null)
                        {
                            lineNumberOut = m_currentRange.Last;
                            this.SetMarkerLineInternal(markerNumber, lineNumberOut, line, (double)GetRelativeTime(line));
                        }
                    }
                }
            }

            return (line != null);
        }

        /// <summary>
        /// Returns the line that is closest to the markerTime in this cell. This is mainly used by GetXValue() and GetXWaveform().
        /// </summary>
        /// <param name="markerNumber"></param>
        /// <param name="pointNumber"></param>
        /// <param name="line"></param>
        /// <param name="lineNumberOut"></param>
        /// <param name="beforeQueueTime"></param>
        /// <param name="afterQueueTime"></param>
        /// <returns>true if trace contains line and out param line is valid.</returns>
        private bool GetMarkerLine(int markerNumber, long pointNumber, out SpectrogramLine line, out long lineNumberOut,
            out bool beforeQueueTime, out bool afterQueueTime)
        {
            line = null;
            lineNumberOut = 0;
            beforeQueueTime = afterQueueTime = false;

            if ((pointNumber < 0) || (m_markerLines == null))
            {
                return false;
            }

            long lineNumber;
            int pointIndex;
            GetLineInfo(pointNumber, out lineNumber, out pointIndex);
            lineNumberOut = lineNumber;
            // A line inside the current range is read from the queue, and the marker with a
            // non-negative number is re-tied to it using the marker's own time x value.
            if (m_currentRange.InRange(lineNumber))
            {
                line = GetLineSafe(GetLineIndex(lineNumber));
                lineNumberOut = lineNumber;
                if (markerNumber >= 0)
                {
                    double xValue = m_markerLines[markerNumber].Marker.Xs[MarkerX.Time].XValue;
                    this.SetMarkerLineInternal(markerNumber, lineNumber, line, xValue);
                }
            }
            else if (markerNumber < 0)
            {
                // Marker number -1 (used by the indexer) means any marker. The first valid marker
                // line held for this line number answers.
                foreach (IMarkerLineInternal i in m_markerLines)
                {
                    MarkerLine candidate = i as MarkerLine;
                    if ((candidate != null) && candidate.Valid && (candidate.LineNumber == lineNumber))
                    {
                        line = candidate.Line;
                        lineNumberOut = candidate.LineNumber;
                        break;
                    }
                }
            }
            else
            {
                MarkerLine myMarkerLine = m_markerLines[markerNumber] as MarkerLine;

                if ((myMarkerLine != null) && (myMarkerLine.Valid))
                {
                    if (myMarkerLine.LineNumber == lineNumber)
                    {
                        line = myMarkerLine.Line;
                        lineNumberOut = myMarkerLine.LineNumber;
                    }
                    else
                    {
                        // Line numbers grow toward older data. A number below First is newer than
                        // the queue (afterQueueTime), and one above Last is older
                        // (beforeQueueTime).
                        if (lineNumber < RangeOfLines.First)
                        {
                            afterQueueTime = true;
                        }
                        else if (lineNumber > RangeOfLines.Last)
                        {
                            beforeQueueTime = true;
                        }

                        // The marker's held line no longer matches the requested line, so it is
                        // dropped. That also resets its XValue to NaN.
                        myMarkerLine.Valid = false;
                    }
                }
            }

            return (line != null);
        }

        /// <summary>
        ///  Note: must be called within an isdb transaction
        /// </summary>
        private void SetTimeRange()
        {
            // -1 stands for "no valid range before". Any new valid range, even one of zero length,
            // then differs from it and raises ValidTimeRangeChanged.
            decimal oldValidTimeRange = m_validTimeRange.Valid ? m_validTimeRange.Range : -1;
            m_validTimeRange.Valid = false;

            if (m_lines.Count > 0)
            {
                SpectrogramLine first = GetLineSafe(GetLineIndex(Math.Max(0, m_currentRange.First)));

                if ((first != null) && (first.Valid))
                {
                    //end is 1 past the last line, b/c I am trying to match the beginning of a line with the end of another
                    m_validTimeRange.End = new TimeStamp(first.Timestamp, RSAMath.SafeConvert(first.TimeLength));

                    SpectrogramLine last = GetLineSafe(GetLineIndex(m_currentRange.Last));

                    // The range becomes Valid only when both the newest and the oldest line in
                    // range exist and are valid.
                    if ((last != null) && (last.Valid))
                    {
                        m_validTimeRange.Beginning = last.Timestamp;
                        m_validTimeRange.Valid = true;
                    }

                    // A negative First means the range has not started at line 0 yet, so no bottom
                    // time is shown.
                    if (m_currentRange.First >= 0)
                    {

                        TimeStamp refTimeStamp = this.ReferenceTimestamp;
                        decimal time = TimeStamp.Difference(first.MidLineTimestamp, refTimeStamp);
                        string[] bottomTime = m_timeFormatter.GetNumberString(time);
                        m_bottomTime = (bottomTime[0] + " " + bottomTime[1] + "s");
                    }
                    else
                    {
                        m_bottomTime = "--";
                    }
                }

                // The event fires on each change of range length, even when the previous range was
                // already reported.
                if (m_validTimeRange.Range != oldValidTimeRange)
                {
                    // shouldn't just set - may be changes that the client may of missed.
                    this.Changed((ChangeReason)changeReason.ValidTimeRangeChanged);
                }
            }
        }

        private bool TimeWithinRange(TimeStamp time, out bool beforeRange, out bool afterRange)
        {
            bool inTimeRange = false;
            beforeRange = afterRange = false;

            if (m_lines.Count > 0)
            {
                inTimeRange = true;

                //check time stamps
                if (TimeStamp.Difference(time, m_earliestTime) < 0)
                {
                    beforeRange = true;
                }
                else if (TimeStamp.Difference(time, m_latestTime) >= 0)
                {
                    afterRange = true;
                }
            }

            if (inTimeRange && !beforeRange && !afterRange)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Informs of the error scheme used in the internal GetValue of the sawv
        /// </summary>
        /// <param name="markerNumber"></param>
        private void MarkerGetValueStatus(int markerNumber, bool success)
        {
            if (m_markerLines == null)
            {
                return;
            }

            MarkerLine myMarkerLine = m_markerLines[markerNumber] as MarkerLine;

            if (success)
            {
                myMarkerLine.NumberGetValueFailures = 0;
            }
            else
            {
                myMarkerLine.NumberGetValueFailures++;
            }
        }

        private void IssueMarkerLineRequest(int markerNumber, bool stickOnLinenumber)
        {
            if (m_markerLines == null)
            {
                return;
            }

            MarkerLine myMarkerLine = m_markerLines[markerNumber] as MarkerLine;

            // Only one request is outstanding per marker. After two failed GetValue calls,
            // requests stop until a success or SetMarkerLineInternal resets the count.
            if (!myMarkerLine.RequestPending)
            {
                //allow two requests to do the necessary steps of locking onto the line
                if (myMarkerLine.NumberGetValueFailures > 1)
                {
                    return;
                }

                myMarkerLine.RequestPending = true;
                myMarkerLine.Valid = stickOnLinenumber;
                using (base.ISDB.BeginImplicitTransaction())
                {
                    // Raising RequestMarkerLine and setting the outstanding flag together lets the
                    // derived class answer through BeginSetMarkerLine/SetMarkerLine.
                    base.Changed((ChangeReason)Measurements.SpectrogramWaveformCell.changeReason.RequestMarkerLine);
                    OutstandingRequestMarkerLineRequest = true;
                }
            }
        }

        /// <summary>
        /// Clears the marker lines out (no time or x-value stuff, because that info doesn't get wiped out).
        /// </summary>
        private void ClearMarkerLines()
        {
            if (m_markerLines != null)
            {
                MarkerLine myMarkerLine;
                foreach (IMarkerLineInternal i in m_markerLines)
                {
                    myMarkerLine = i as MarkerLine;
                    myMarkerLine.Valid = false;
                }
            }
        }

        private SetVal SetRangeOfLinesInternal(LineRange range, bool force, bool silent)
        {
            SetVal result;

            using (base.ISDB.BeginImplicitTransaction())
            {
                result = SetVal.NotSet;

                if (!this.ReadOnly && (range.Range > 0))
                {
                    result = SetVal.OK;

                    // Requests are raised only when the range changes or are forced. Non-forced
                    // repeats still return Set.
                    if (force || m_requestedRange != range)
                    {
                        /// Copy.
                        m_requestedRange = range;
                        if (!silent)
                        {
                            Changed((ChangeReason)changeReason.RequestRangeOfLines);
                        }
                        OutstandingRequestRangeOfLinesRequest = true;
                    }
                }

                // A read-only cell just reports its range again to listeners.
                if (this.ReadOnly)
                {
                    base.Changed((ChangeReason)changeReason.RangeOfLinesChanged);
                }
            }
            return result;
        }

        private void SetMarkerLineInternal(int markerNumber, long lineNumber, SpectrogramLine line, double markerCellXValue)
        {
            if (m_markerLines != null)
            {
                MarkerLine myMarkerLine = m_markerLines[markerNumber] as MarkerLine;

                if (lineNumber >= 0)
                {
                    // A line inside the range is referenced, not copied, so later writes to that
                    // queue slot show through the marker. Lines outside the range are copied
                    // because the queue does not hold them.
                    if (m_currentRange.InRange(lineNumber))
                    {
                        myMarkerLine.ReferenceLine(this.GetLineSafe(GetLineIndex(lineNumber)));
                        myMarkerLine.Valid = true;
                    }
                    else if (line != null)
                    {
                        myMarkerLine.CopyLine(line, m_yUnits);
                        myMarkerLine.Valid = true;
                    }
                    else
                    {
                        myMarkerLine.Valid = false;
                    }
                    // A successful set clears the pending request and the failure count, and
                    // records the time x value used for the exact-match cache in GetMarkerLine.
                    myMarkerLine.LineNumber = lineNumber;
                    myMarkerLine.RequestPending = false;
                    myMarkerLine.NumberGetValueFailures = 0;
                    myMarkerLine.XValue = markerCellXValue;
                }
                else
                {
                    // Negative line numbers invalidate the marker and leave its line number
                    // untouched.
                    myMarkerLine.Valid = false;
                }

                // Moving the active marker moves the selected line with it.
                if (markerNumber == m_activeMarkerNumber)
                {
                    SetSelectedLine();
                }
            }
        }

        private void SetSelectedLineInternal(long lineNumber, SpectrogramLine line)
        {
            if (lineNumber >= 0)
            {
                // The same reference-or-copy rule applies as for marker lines.
                if (m_currentRange.InRange(lineNumber))
                {
                    m_selectedLine.ReferenceLine(this.GetLineSafe(GetLineIndex(lineNumber)));
                    m_selectedLine.Valid = true;
                }
                else if (line != null)
                {
                    m_selectedLine.CopyLine(line, m_yUnits);
                    m_selectedLine.Valid = true;
                }
                else
                {
                    m_selectedLine.Valid = false;
                }
                m_selectedLine.LineNumber = lineNumber;
                m_selectedLine.RequestPending = false;
                m_selectedLine.NumberGetValueFailures = 0;
            }
            else
            {
                m_selectedLine.Valid = false;
            }
            if (m_selectedLineTimeParameter != null)
            {
                // GetLine searches the range, then the selected line, then the marker lines. This
                // runs after m_selectedLine is updated, so it also finds an out-of-range copy just
                // stored.
                SpectrogramLine selLine = GetLine(lineNumber);
                m_selectedLineTimeParameter.Value = (selLine != null) ? selLine.MidLineTimestamp.Time.ToString("hh:mm:ss.ffffff tt") : "invalid";
            }
        }

        /// <summary>
        /// This will try to move the marker to the next line. This doesn't plug into SetXValue because it is used by the 
        /// Increment X and Decrement X methods.
        /// </summary>
        /// <param name="markerNumber"></param>
        /// <param name="markerTime"></param>
        /// <param name="lineNumberStep"></param>
        private bool MoveMarkerNextLine(int markerNumber, IMarkerXValue markerTime, int lineNumberStep)
        {
            bool result = false;
            SpectrogramLine line;
            long lineNumberOut;
            bool beforeQueueTime;
            bool afterQueueTime;

            bool lineFound;
            lineFound = GetMarkerLine(markerNumber, markerTime, out line, out lineNumberOut,
                                      out beforeQueueTime, out afterQueueTime);
            if (!lineFound)
            {
                if (beforeQueueTime)
                {
                    lineNumberOut = RangeOfLines.Last;
                }
                else
                {
                    lineNumberOut = RangeOfLines.First;
                }
            }

            // The result is clamped so stepping never goes below line 0.
            lineNumberOut += lineNumberStep;
            lineNumberOut = Math.Max(0, lineNumberOut);

            lineFound = GetMarkerLine(markerNumber, GetPointNumber(lineNumberOut, 0), out line, out lineNumberOut,
                                      out beforeQueueTime, out afterQueueTime);
            if (lineFound)
            {
                markerTime.XValue = (double)GetRelativeTime(line);
                result = true;
            }
            else
            {
                // The target line is missing. The marker falls back to the newest line when the
                // target was newer than the queue, or to the oldest line otherwise.
                if (afterQueueTime)
                {
                    lineNumberOut = RangeOfLines.First;    //none available take the first or last that is available.
                }
                else
                {
                    lineNumberOut = RangeOfLines.Last;
                }

                lineFound = GetMarkerLine(markerNumber, GetPointNumber(lineNumberOut, 0), out line, out lineNumberOut,
                          out beforeQueueTime, out afterQueueTime);
                if (lineFound)
                {
                    markerTime.XValue = (double)GetRelativeTime(line);
                    result = true;
                }
                else if (m_markerLines != null)
                {
                    // As a last resort the marker is parked on the target line number, and a
                    // request is raised with Valid kept true so the marker sticks to that line
                    // when it arrives.
                    m_markerLines[markerNumber].LineNumber = lineNumberOut;
                    IssueMarkerLineRequest(markerNumber, true);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a the waveform at the marker location. Since this is only for this cell, we don't use
        /// the other bool parameters from the GetMarkerLine method.
        /// </summary>
        /// <param name="markerNumber"></param>
        /// <returns></returns>
        private IWaveform GetWaveformAtMarker(int markerNumber)
        {
            IWaveform result = null;
            if (m_markerLines == null)
            {
                return result;
            }
            // Get Line
            MarkerLine markerLine = m_markerLines[markerNumber] as MarkerLine;

            // Valid does not guarantee a line (see MarkerLine.Valid). The waveform instance is
            // shared, so each call overwrites the previous result.
            if (markerLine.Valid)
            {
                // Get Waveform for found Y value
                markerLine.Line.GetWaveform(m_markerSearchWaveform);
                result = m_markerSearchWaveform;
            }

            return result;
        }

        private void OnActiveMarkerChanged(object sender, EventArgs e)
        {
            if (m_markers != null)
            {
                IMarkerParameter marker;
                using (base.ISDB.BeginImplicitTransaction())
                {
                    marker = m_markers.ActiveMarker;

                    if (marker != null)
                    {
                        this.ActiveMarkerNumber = marker.MarkerNumber;
                    }
                    else
                    {
                        this.ActiveMarkerNumber = -1;
                    }
                }
            }
            else
            {
                this.ActiveMarkerNumber = -1;
            }
        }

        /// <summary>
        /// Set or get the active marker number.
        /// </summary>
        public int ActiveMarkerNumber
        {
            get
            {
                return m_activeMarkerNumber;
            }

            set
            {
                if (m_activeMarkerNumber != value)
                {
                    m_activeMarkerNumber = value;
                    this.SetSelectedLine();
                }
            }
        }

        private void SetSelectedLine()
        {
            if (m_selectedLineParameter != null)
            {
                long lineNum = -1;
                if (m_activeMarkerNumber >= 0)
                {
                    lineNum = this.GetActiveMarkerLineNumber();
                }
                else
                {
                    // The offset line found here is also cached for the next insert batch.
                    lineNum = this.GetSpecanOffsetLine();
                    m_specanOffsetLine = lineNum;
                }

                // -1 (no line) is shown as line 0.
                m_selectedLineParameter.Value = (double)Math.Max(0, lineNum);
            }
        }

        /// <summary>
        /// Retuns the line number the current active marker is on.
        /// </summary>
        /// <returns></returns>
        private long GetActiveMarkerLineNumber()
        {
            long lineNum = -1;

            if (m_markerLines == null)
            {
                return lineNum;
            }

            MarkerLine markerLine = m_markerLines[m_activeMarkerNumber] as MarkerLine;
            if (markerLine != null)
            {
                lineNum = markerLine.LineNumber;
            }

            return lineNum;
        }

        /// <summary>
        /// Retuns the line number the SpecanOffset falls within, otherwise the cloest line before.
        /// </summary>
        /// <returns></returns>
        private long GetSpecanOffsetLine()
        {
            long specLineIndex = 0;

            decimal specanOffset = GetSpecanOffset();
            m_specanOffsetTimestamp = new TimeStamp(m_referenceTimestamp, specanOffset);

            bool beforeSpecanIndex = false; //returns true when the line precedes spec-an offset
            long i = 0; //intentionally setting this here instead of in the next directive
            SpectrogramLine line;
            // The walk runs from line 0 until a slot is missing. It stops at the line holding the
            // offset, at the first line that starts after the offset, or at the first line of a
            // record. The last line visited is returned.
            for (; (line = GetLineSafe(GetLineIndex(i))) != null; ++i)
            {
                specLineIndex = i;
                if (line.ContainsTime(m_specanOffsetTimestamp, ref beforeSpecanIndex))
                {
                    break;
                }

                if (!beforeSpecanIndex) //line starts after spec an offset so just pick the previous
                {
                    break;
                }

                if (line.FirstInRecord)
                {
                    break;
                }
            }

            return specLineIndex;
        }

        private decimal GetSpecanOffset()
        {
            decimal specanOffset = 0;

            if (m_timing != null)
            {
                // Physical mode takes the offset from Offset; every other mode uses
                // SpectrumOffset.
                if (m_timing.SpectrumMode.Value == SpectrumAnalysisTimeMode.Independent)
                {
                    specanOffset = m_timing.Offset.ValueDecimal;
                }
                else
                {
                    specanOffset = m_timing.SpectrumOffset.ValueDecimal;
                }
            }

            return specanOffset;
        }

        private void InternalSetYUnits(UnitsType units)
        {
            m_yUnits = units;
            m_markerSearchWaveform.SetYUnits(units);
        }

        /// <summary>
        /// This is necessary because a client side cell copy may be slightly different than the server side copy, in which
        /// case the client side copy may not have a line that the server side copy has. We must check to make sure the line
        /// exists before returning it.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private SpectrogramLine GetLineSafe(int index)
        {
            SpectrogramLine line = null;
            try
            {
                // Negative indexes and out-of-range indexes both give null. Any exception from the
                // queue is swallowed.
                if (index >= 0)
                {
                    line = m_lines[index];
                }
            }
            catch (Exception)
            {
                line = null;
            }
        
            return line;
        }

        /// <summary>
        /// This is necessary because a client side cell copy may be slightly different than the server side copy, in which
        /// case the client side copy may not have a line that the server side copy has. We must check to make sure the line
        /// exists before setting it.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private void SetLineSafe(int index, SpectrogramLine line)
        {
            try
            {
                // Out-of-range writes are silently dropped.
                if (index >= 0)
                {
                    m_lines[index] = line;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion Normal Private/Helper Methods

        #region Private/Helper Methods Not From Interfaces, (Internal Marker Stuff)
        /// <summary>
        /// This holds the line a marker (or the selected line) sits on. It is either a reference
        /// into the queue or a private copy kept in m_line.
        /// </summary>
        private class MarkerLine : IMarkerLineInternal
        {
            public bool RequestPending;
            public int NumberGetValueFailures;

            private Cell m_parent;

            private IMeasurementMarkerParameter m_marker;
            private bool m_valid;
            private SpectrogramLine m_line = new SpectrogramLine();
            private SpectrogramLine m_lineRef;
            private long m_lineNumber = -1;

            private double m_xValue = double.NaN;

            public MarkerLine(IMeasurementMarkerParameter marker, Cell parent)
            {
                m_marker = marker;
                m_parent = parent;
            }

            public IMeasurementMarkerParameter Marker
            {
                get
                {
                    return m_marker;
                }
            }

            /// <summary>
            /// Make sure to check for null on line even if valid is true!!
            /// </summary>
            public bool Valid
            {
                get
                {
                    bool result;

                    using (m_parent.ISDB.BeginImplicitTransaction())
                    {
                        result = m_valid;
                    }

                    return result;
                }

                // Clearing Valid also sets the cached x value to NaN, so the next GetMarkerLine by
                // time always searches again.
                set
                {
                    using (m_parent.ISDB.BeginImplicitTransaction())
                    {
                        m_valid = value;
                        if (!m_valid)
                        {
                            m_xValue = double.NaN;
                        }
                    }
                }
            }

            public long LineNumber
            {
                get
                {
                    long result;
                    using (m_parent.ISDB.BeginImplicitTransaction())
                    {
                        result = m_lineNumber;
                    }

                    return result;
                }

                set
                {
                    using (m_parent.ISDB.BeginImplicitTransaction())
                    {
                        m_lineNumber = value;
                    }
                }
            }

            public TimeStamp Timestamp
            {
                get
                {
                    // This reads the private copy only, even while a reference is held.
                    return m_line.MidLineTimestamp;
                }
            }

            internal SpectrogramLine Line
            {
                get
                {
                    //don't need to be within a transaction, since callers are only reading values from there
                    if (m_lineRef != null)
                    {
                        return m_lineRef;
                    }

                    return m_line;
                }
            }

            internal void CopyLine(SpectrogramLine line, UnitsType unitsTo)
            {
                m_line.CopyFrom(line, unitsTo);
                m_lineRef = null;
            }

            internal void ReferenceLine(SpectrogramLine line)
            {
                m_lineRef = line;
            }

            internal double XValue
            {
                get
                {
                    return m_xValue;
                }
                set
                {
                    m_xValue = value;
                }
            }
        }

        #endregion //Private/Helper Methods Not From Interfaces, (Internal Marker Stuff)

        #region ISpectrogramResult Variables
        #region these variables aren't in a transaction are they generally have atomic types, and are rarely changed.

        /// <summary>
        /// This counts lines within one insert batch; LineInsertComplete resets it to 0.
        /// </summary>
        private int m_numberInsertedLines; //only used within the Begin/End InsertLine and the transaction.

        private IProcessedTraceParameters m_trace;

        /// <summary>
        /// These are bit flags, so several reasons are OR-ed into one ChangeReason.
        /// </summary>
        [Flags()]
        public enum changeReason
        {
            NoChange = 1 << 0, //0x0001,
            ValueChanged = 1 << 1, //0x0002,
            TriggerLineNumberChanged = 1 << 5, //0x0020,
            RangeOfLinesChanged = 1 << 6, //0x0040,
            NewLines = 1 << 7, //0x0080,
            SelectedLineNumberChanged = 1 << 8, //0x0100,
            SelectedLineNumberTimeChanged = 1 << 9, //0x0200,
            RequestRangeOfLines = 1 << 10, //0x0400
            RequestMarkerLine = 1 << 12, //0x1000
            TraceEnabledChanged = 1 << 13, //0x2000
            Recalled = 1 << 14, //0x4000
            ValidTimeRangeChanged = 1 << 15, //0x8000
            LineChanged = 1 << 16
        }

        /// <summary>
        /// This is updated only through Interlocked.
        /// </summary>
        private int m_requestedRangeChanged;
        #endregion these variables aren't in a transaction are they generally have atomic types, and are rarely changed.

        #region these variables share some kind of lock mechanism
        private SpectrogramLineCircularQueue m_lines;
        private IMarkerLineInternal[] m_markerLines;
        private IMarkers m_markers;
        private IProvideAcquisitionHistory m_acqHistory;

        /// <summary>
        /// For use of trying to sich onto the marker at a specific point in time on a line when dataReady is returning interimresults
        /// that are mutable from their last state.  A return of true, signals the numbers are stable
        /// </summary>
        private int m_numMarkersLinesSet;

        #region guarded values
        private LineRange m_requestedRange;
        private LineRange m_currentRange;
        private long m_triggerLine;
        private bool m_triggerWithinLine;
        private int m_numLines; //needed for client side code, and the need to count lines returned correctly from the cell.
        private int m_numLinesPerRecord = 1;

        private long m_selectedLineNumber;
        #region special line information for selectedLine(used by marker stuff)
        private MarkerLine m_selectedLine;
        #endregion special line information for selectedLine(used by marker stuff)

        /// <summary>
        /// Used to tell when the set spec-an offset line in time.
        /// </summary>
        private bool m_specanOffsetPrecedes;
        #endregion guarded values
        #endregion these variables share some kind of lock mechanism

        #region these variables lock on themselves
        /// <summary>
        /// This is specifically thrown to the markers.
        /// </summary>
        private UnitsType m_yUnits;

        private TimeStamp m_referenceTimestamp;

        private TimeStamp m_earliestTime;

        private TimeStamp m_latestTime;

        private TimeStamp m_specanOffsetTimestamp;
        #endregion these variables lock on themselves
        #endregion ISpectrogramResult Variables

        #region IMarkers Private Static Data
        private string m_measurementId;
        #endregion IMarkers Private Static Data

        #region Not in any transactions, and there exclusively for internal uses
        /// <summary>
        /// This is a pool of lines pushed out of the queue, reused by InternalInsertLine.
        /// </summary>
        private ArrayList m_unusedLines = new ArrayList();
        #region marker Stuff

        private IFeatureSearch m_freqSearchHelper;
        /// <summary>
        /// -1 means no active marker, and then the selected line follows the spec-an offset.
        /// </summary>
        private int m_activeMarkerNumber = -1; //used to define what spec-an offset means.

        private INumericParameter m_selectedLineParameter;

        private IStringParameter m_selectedLineTimeParameter;

        private TimeRange m_validTimeRange = new TimeRange(0);

        private INumericParameter m_lineOffsetParameter;
        #endregion marker Stuff
        #endregion Not in any transactions, and there exclusively for internal uses

        #region private members needed to handle spec-an offset
        private IAnalysisTimingParameters m_timing;
        #endregion private members needed to handle spec-an offset

        #region private per marker search and marker waveform
        private ImplicitXSpectrumWaveform m_markerSearchWaveform = null;
        #endregion private per marker search and marker waveform

        #region Flags/private variables for marker/selected line interface request
        private bool m_rolRequest;
        private bool m_mlRequest;
        private bool m_selLineRequest;
        private bool m_clearRequest;
        private bool m_autoScaleRequest;
        private bool m_restored;
        #endregion Flags/private variables for marker/selected line interface request

        #region outgoingResults
        /// <summary>
        /// -1 means no record set id is known.
        /// </summary>
        private int m_currentRecordsetId = -1; //last one stored in a Recordset

        /// <summary>
        /// This is the position within the insert batch of the line holding the spec-an offset, or
        /// -1 when none does.
        /// </summary>
        private long m_specanOffsetLine = -1;
        #endregion outgoingResults

        #region private fields for storing time range info

        private string m_bottomTime;
        private static FormattedDecimalNumber m_timeFormatter;
        #endregion private fields for storing time range info
        
        #region private fields for IsdbNotifyHelper
        private IsdbNotifyHelper m_helper = new IsdbNotifyHelper();
        #endregion private fields for IsdbNotifyHelper

        #region private fields for Archive Info
        private static string s_saveType = "SpectrogramResult";
        private static string s_currentRangeFirstElementName = "RangeFirst";
        private static string s_currentRangeLastElementName = "RangeLast";
        private static string s_triggerLineElementName = "TriggerLine";
        private static string s_numLinesElementName = "NumLines";
        private static string s_refTimestampElementName = "RefTimestamp";
        private static string s_earliestTimestampElementName = "EarliestTS";
        private static string s_latestTimestampElementName = "LatestTS";
        private static string s_currentRecordsetIdElementName = "CurrentRS";
        private static string s_linesCollectionName = "Lines";
        private static string s_linesElementName = "Line";
        #endregion private fields for Archive Info

        //display attributes for markers.
        private FormattedDoubleNumber m_timeFormattedNumber = new FormattedDoubleNumber();
        private FormattedDoubleNumber m_freqFormattedNumber = new FormattedDoubleNumber();
        private FormattedDoubleNumber m_yFormattedNumber = new FormattedDoubleNumber();

        /// <summary>
        /// This is the default queue capacity when none is given.
        /// </summary>
        const int minimumLineRange = 500;
    }
}
