using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Describes exactly what changed, to be put out by an event "changeReason".
    /// </summary>
    [Flags]
    public enum changeReasonTableEditor
    {
        /// <summary>
        /// Not true flags: the values are sequential, so bitwise OR would mix reasons. Compare with
        /// equality only.
        /// </summary>
        ValueChanged = 0, //a value is changed
        RealTimeValueChanged = 1, // The value is made by realtime edit in non-limitline mode
        SelectedIndexChanged = 2, // SelectedIndex is changed
        SelectedSubitemPosChanged = 3, // SelectedSubitemPos is changed
        SelectedSegmentIndexChanged = 4, // SelectedSegmentIndex is changed
        /// <summary>
        /// InsertModeChecked has no note.
        /// </summary>
        InsertModeChecked = 5,
        SelectedLimitTypeChanged = 6, // SelectedLimitType is changed
        SegemntIsFullPoints = 7, // The edited segment is full points
        SegmentIsFewToDeletePoint = 8, // The edited segment has so few points that a point cannot be deleted
        PointsNumChanged = 9, // the number of the points is changed
        TooManyPoints = 10, // Too many points
        UndoAvailableChanged = 11, //Undo is used 
        //Following are some events to inform caller of the inside changes mainly about input values
        ClippedValueOutOfRange = 12,
        DetectedValueOutOfRange = 13, 
        /// <summary>
        /// Raised so callers refresh even when clipping leaves the value unchanged.
        /// </summary>
        EditDoneToRefreshDisplay = 14, //If clipping of input values by the underline rule causes no value changed, the caller cannot get to refresh display that they have done edition. SO EditDone event is out.
        SortKeyValIsDuplicated = 15, //Input SortKey Value is duplicated with one in existence table 
        /// <summary>
        /// The duplicate only shows up once the table has been reordered.
        /// </summary>
        SortKeyValIsDuplicatedAfterAdjusted = 16 //Input SortKey Value is duplicated with one in existence table after adjusting the orders of the table
    }
}
