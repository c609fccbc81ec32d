namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the Spectrogram Result
    /// </summary>
    public interface ISpectrogramResult : IResult, IDisposed2
    {
        /// <summary>
        /// Gets the trigger line number
        /// </summary>
        long TriggerLineNumber { get; }

        /// <summary>
        /// Gets a value indicating whether the source trigger occurred within
        /// a line.
        /// </summary>
        bool TriggerWithinLine { get; }

        /// <summary>
        /// Gets or sets the selected line number
        /// </summary>
        long SelectedLineNumber { get; set; }

        /// <summary>
        /// Gets the selected line number time
        /// </summary>
        decimal SelectedLineNumberTime { get; }

        /// <summary>
        /// Gets the number of valid lines, [ m,n ], that are displayed
        /// </summary>
        LineRange RangeOfLines { get; }

        /// <summary>
        /// Gets the valid time span over range of lines
        /// </summary>
        decimal ValidTimeRange { get; }

        /// <summary>
        /// Gets the valid time range as a string that e.g. [start:stop]
        /// </summary>
        string ValidTimeRangeAsString { get; }

        /// <summary>
        /// Gets the bottom of the trace time
        /// </summary>
        string BottomOfTraceTime { get; }

        /// <summary>
        /// Gets the number of lines contained in each 
        /// consecutive record of a fast frame record set.
        /// If &lt;= 1, then there is no fast frame utlization,
        /// only consecutive acquisitions
        /// </summary>
        int NumberOfLinesPerRecord { get; }

        /// <summary>
        /// Gets the reference time stamp of the Spectrogram.  This time stamp must
        /// represent a point in time which synchronizes all Spectrogram line
        /// time stamps
        /// </summary>
        TimeStamp ReferenceTimestamp { get; }

        /// <summary>
        /// Gets the current record set id
        /// </summary>
        int CurrentRecordSetId { get; }

        /// <summary>
        /// Gets the line in the Spectogram associated with a
        /// use selected line number
        /// </summary>
        /// <param name="lineNumber">line number requested</param>
        /// <returns>SpectrogramLine associated with requested line number</returns>
        SpectrogramLine GetLine(long lineNumber);

        /// <summary>
        /// Gets a line number, which can be used to map into the array
        /// offering views on data.
        /// </summary>
        /// <param name="acquisitionId">id of desired acq (if recordId == -1)</param>
        /// <param name="fastFrameRecordId">record id of desired acq (not -1)</param>
        /// <param name="earliest">
        /// if specific acq/record combo is not valid, true means that the
        /// earliest lineNumber available should be passed back, false means
        /// that the latest (i.e. most current line number should be passed back
        /// </param>
        /// <param name="valid">indicates that the returned line number is valid</param>
        /// <returns>recommended line number</returns>
        long GetLineNumber(
            int acquisitionId,
            int fastFrameRecordId,
            bool earliest,
            out bool valid);

        /// <summary>
        /// Gets the timestamp of the selected line number.
        /// </summary>
        /// <param name="line">line to process to get the relative time</param>
        /// <returns>string of the relative time</returns>
        string[] RelativeTimeString(SpectrogramLine line);

        /// <summary>
        /// Gets or sets a value indicating whether an outstanding auto scale request exists
        /// </summary>
        bool OutstandingRequestAutoScale { get; set; }

        #region events
        /// <summary>
        /// Event indicating that the trigger line number has changed
        /// </summary>
        event EventHandler TriggerLineNumberChanged;

        /// <summary>
        /// Event indicating that the selected line number has changed
        /// </summary>
        event EventHandler SelectedLineNumberChanged;

        /// <summary>
        /// Event indicating that the selected line number time has changed
        /// </summary>
        event EventHandler SelectedLineNumberTimeChanged;

        /// <summary>
        /// Event indicating that the range of lines has changed
        /// </summary>
        event EventHandler RangeOfLinesChanged;

        /// <summary>
        /// Event indicating that the valid time range has changed
        /// </summary>
        event EventHandler ValidTimeRangeChanged;

        /// <summary>
        /// Event with the arrival of new lines in the Spectrogram result,
        /// this (Result) is being updated
        /// </summary>
        event EventHandler NewLines;

        /// <summary>
        /// Event indicating that a line has changed
        /// </summary>
        event EventHandler LineChanged;

        /// <summary>
        /// Result has a new value
        /// </summary>
        event EventHandler ValueChanged;

        /// <summary>
        /// Event indicating that this Result's value was recalled from a file 
        /// </summary>
        event EventHandler Recalled;
        #endregion
    }
}
