using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Specifies the record ids that should be reanalyzed and in what order.
    /// </summary>
    [Serializable()]
    public enum ReanalysisSelection
    {
        /// <summary>
        /// Reanalyze the latest record from the latest completed FastFrame.
        /// </summary>
        LatestFastFrame = 0,

        /// <summary>
        /// Reanalyze the latest record from the database.
        /// </summary>
        LatestRecord = 1,

        /// <summary>
        /// Reanalyze the database records selected in the history window in the displayed order; good for reordering records.
        /// </summary>
        FirstOfSelected = 2,

        /// <summary>
        /// Reanalyze the previous record from the selected records.
        /// </summary>
        PreviousInSelected = 3,

        /// <summary>
        /// Reanalyze the current record in the database; good for re-reading the data from the database file and reorganize ordering/selection per the history window.
        /// </summary>
        Current = 4,

        /// <summary>
        /// Reanalyze the next record from the selected records.
        /// </summary>
        NextInSelected = 5,

        /// <summary>
        /// Reanalyze the database records selected in the history window in the displayed order; good for reordering records.
        /// </summary>
        LastOfSelected = 6,

        /// <summary>
        /// Reanalyze all the records selected in the history window in the displayed order; good for reordering records.
        /// </summary>
        AllOfSelected = 7,

        /// <summary>
        /// Reanalyze every record in the database, from the earliest.
        /// </summary>
        All = 8,

        /// <summary>
        /// Reanalyze a single record; one pass is a complete result.
        /// </summary>
        SingleRecord = 9,
        /// <summary>
        /// No selection made yet.
        /// </summary>
        None = 10
    }
}
