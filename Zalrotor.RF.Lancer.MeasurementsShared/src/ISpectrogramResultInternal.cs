namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the internals of the Spectrogram Result
    /// </summary>
    public interface ISpectrogramResultInternal : ISpectrogramResult
    {
        /// <summary>
        /// Gets the lines that this spectrogram was requested to provide.
        /// Useful to determine if the results are late.
        /// </summary>
        LineRange RequestedValidRange { get; }

        /// <summary>
        /// Gets the Marker lines
        /// </summary>
        IMarkerLineInternal[] MarkerLines { get; }

        /// <summary>
        /// Gets a value indicating whether this is a frozen Spectrogram
        /// </summary>
        bool Frozen { get; }

        /// <summary>
        /// Gets or sets a valud indicating whether a range of lines requests has been outstanding
        /// </summary>
        bool OutstandingRequestRangeOfLinesRequest { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether an outstanding marker line request exists
        /// </summary>
        bool OutstandingRequestMarkerLineRequest { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether an outstanding selected line number change request exists
        /// </summary>
        bool OutstandingSelectedLineNumberChangedRequest { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether an outstanding clear request exists
        /// </summary>
        bool OutstandingRequestClear { get; set; }

        /// <summary>
        /// Resets the number of lines 
        /// </summary>
        /// <param name="silentClear">flag indicating whether or not to generate a value changed event</param>
        void ResetNumberLines(bool silentClear);

        /// <summary>
        /// Sets the number of lines per record
        /// </summary>
        /// <param name="numLinesPerRecord">The number of lines per record</param>
        void SetNumberOfLinesPerRecord(int numLinesPerRecord);

        /// <summary>
        /// Sets the trigger line number
        /// </summary>
        /// <param name="lineNumber">line number where trigger occurred</param>
        /// <param name="withinLine">whether the trigger happened within that line or not</param>
        void SetTriggerLineNumber(long lineNumber, bool withinLine);

        /// <summary>
        /// Begins a transaction to the back-end, used when inserting a line
        /// to indicate the overall transaction (possibly inserting more than one line)
        /// as well as a timestamp corresponding to the insertion is completed.
        /// </summary>
        /// <param name="referenceTimestamp">The reference time stamp</param>
        /// <param name="earliestTime">The earliest time</param>
        /// <param name="latestTime">The latest time</param>
        /// <param name="timeSpan">The time spacing between lines</param>
        /// <returns>Desired IDisposible</returns>
        IDisposable BeginInsertLine(
            TimeStamp referenceTimestamp,
            TimeStamp earliestTime,
            TimeStamp latestTime,
            AcquisitionTimeSpan timeSpan);
            
        /// <summary>
        /// Inserts a line into the measurement
        /// </summary>
        /// <param name="line">line to be inserted</param>
        void InsertLine(SpectrogramLine line);

        /// <summary>
        /// Sets the current record set id;
        /// </summary>
        /// <param name="id">id of the current record set</param>
        void SetCurrentRecordSetId(int id);

        /// <summary>
        /// Begins a transaction to request a range of lines
        /// from the view
        /// </summary>
        /// <param name="referenceTimeStamp">The reference time stamp</param>
        /// <param name="earliestTime">The earliest time</param>
        /// <param name="latestTime">The latest time</param>
        /// <param name="newRange">The new line range</param>
        /// <returns>desired IDisposable</returns>
        IDisposable BeginSetRequestedRange(
            TimeStamp referenceTimeStamp,
            TimeStamp earliestTime,
            TimeStamp latestTime,
            LineRange newRange);

        /// <summary>
        /// Called to set a requested line in the Range of Lines
        /// </summary>
        /// <param name="lineNumber">line number requested</param>
        /// <param name="line">the returned line</param>
        /// <returns>whether or not the line number was obtained</returns>
        SetVal SetRequestedLineInRange(long lineNumber, SpectrogramLine line);

        /// <summary>
        /// Begins a transaction to set a marker line
        /// </summary>
        /// <returns>desired IDisposable</returns>
        IDisposable BeginSetMarkerLine();

        /// <summary>
        /// Sets the line number associated with a marker
        /// </summary>
        /// <param name="markerNumber">Corresponds to a Marker instance</param>
        /// <param name="lineNumber">The desired line number</param>
        /// <param name="line">If available, the corresponding spectrogram line</param>
        /// <returns>Indicates whether the desired line number was available or not</returns>
        SetVal SetMarkerLine(int markerNumber, long lineNumber, SpectrogramLine line);

        /// <summary>
        /// Sets the currently selected line number and spectrogram line
        /// </summary>
        /// <param name="lineNumber">desired line number</param>
        /// <param name="line">request spectrogram line corresponding to desired line number</param>
        void SetSelectedLine(long lineNumber, SpectrogramLine line);

        /// <summary>
        /// Sets the reference time stamp for the Spectrogram.  All spectrogram line time
        /// stamps should be aligned against this time stamp.
        /// </summary>
        /// <param name="reference">The reference time stamp</param>
        void SetReferenceTimestamp(TimeStamp reference);

        /// <summary>
        /// Determines if a specified line is valid, within the current
        /// boundaries implied by the view.
        /// </summary>
        /// <param name="lineNumber">number of line to check</param>
        /// <returns>result of the specified line validity</returns>
        bool LineValid(long lineNumber);

        /// <summary>
        /// Clears the Spectrogram
        /// </summary>
        /// <param name="silent">true if change events are not desired</param>
        void Clear(bool silent);

        /// <summary>
        /// Clears the range of live requested lines from the measurement,
        /// and sets the Spectrogram to the waiting mode to receive the
        /// responses.  The caller of this request must later signal to the
        /// client whether or not it succeeded or failed by using the
        /// RequestedRangeInProcess or RequestedRangeFailed methods on
        /// the base class.
        /// </summary>
        /// <returns>
        /// Indicates Setting of val performed, or indicates a previous request is still pending
        /// </returns>
        SetVal ResetRangeOfLines(bool silent);

        /// <summary>
        /// Checks if there are any changes since the last updated request of lines 
        /// </summary>
        /// <returns>true if something has changed, false otherwise</returns>
        bool CheckAndResetRequestedRangeChanged();

        /// <summary>
        /// Signals that the requested range of lines is in process
        /// </summary>
        void RequestedRangeInProcess();

        /// <summary>
        /// Signals that the appearance of a parameter value has changed
        /// </summary>
        void AppearChanged();

        /// <summary>
        /// Changes a requested line for a spectrogram
        /// </summary>
        /// <param name="lineNumber">The number of the line that needs to be changed</param>
        /// <param name="changedLine">The new line</param>
        void ChangeLine(int lineNumber, SpectrogramLine changedLine);

        #region Events
        /// <summary>
        /// Server events - used to communicate that backend is requesting a range of lines
        /// </summary>
        event EventHandler RequestRangeOfLines;

        /// <summary>
        /// Server events - used to communicate that backend is requesting a marker line
        /// </summary>
        event EventHandler RequestMarkerLine;
        #endregion
    }
}
