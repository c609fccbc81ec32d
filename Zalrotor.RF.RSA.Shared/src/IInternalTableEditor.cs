/*
 * Editing contract for a table of points grouped into segments. Points are added, sorted, modified
 * and deleted, with undo, BeginPointEdit and EndPointEdit calls, and a backup of segments and
 * table information. Selection is held as segment index, row index and subitem column. Several
 * settable flags and counters carry edit-session state such as insert mode, add-point state and
 * focus loss.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IInternalTableEditor
    {
        IInternalTableEditorPoint this[int index] { get; }
        int SegmentsCount { get; }
        int PointsCount { get; }
        /// <summary>
        /// The point takes x, y and z values and goes with a PointCollectionCell passed as
        /// segToAdd; a skipSort flag accompanies the call.
        /// </summary>
        void AddPoint(double x, double y, double z, bool skipSort, InternalTableEditorCell.PointCollectionCell segToAdd);
        void FireEvent(changeReasonTableEditor changeReason);
        void FireEvent(changeReasonTableEditor changeReason, double duplicateVal);
        /// <summary>
        /// Takes range-check, clipping and duplicate-sort-key flags, the original sort key value,
        /// and the column and line to range-check, and returns an int.
        /// </summary>
        int SortPoint(bool checkValueInrange, bool doClip, bool cancelClipDuplicateSortKey, double orgSortKeyVal, bool checkRangeAllEntries, int columnToCheckRange, int lineToCheckRange);
        void DeletePoint(IInternalTableEditorPoint point, bool pushForUndoButton);
        void BeginPointEdit();
        void EndPointEdit();
        void Undo();
        void AddSegment(ISegment triplet, InitialPointsDataType allowableEmptyPointsData);
        void DeleteSegment(int segIndex);
        ISegment[] UpdatedSegments();
        
        ITableInformation BackupedTableInformation { get; }
        ISegment[] BackupedSegments { get; }
        void BackupSegmentsAndTableInfo(bool clear);
        
        int SelectedSegmentIndex { get; set; }
        int SelectedIndex { get; set; }
        int SelectedSubitemColumn { get; set; }
        InternalTableEditorCell.PointCollectionCell GetSegment(int segIndex);
        IInternalTableEditorPoint SelectedPoint { get; }
        bool UndoAvailable { get; }
        void ClearDeletedPointsStack();
        double AcquisitionSpan { get; set; }
        bool InsertMode { get; set; }
        AddPointStateMode AddPointState { get; set; }
        SegmentOpModeType SegemntOpMode { get; set; }
        ITableInformation MetaDataHolder { get; set; }
        int MinNumOfPointsEnableToDelete { get; set; }
        void SetLimitType(int segIndex, WhichLimit limitType);
        WhichLimit GetLimitType(int segIndex);
        bool AbsoluteTable { get; set; }
        XInterpolation Interpolation { get; set; }
        SortKeyColumnNo SortKeyColumn { get; }
        void ModifySelectedPoint(double x, double y, double z);
        /// <summary>
        /// Returns a bool and passes the duplicated value out through duplicateVal, matching the
        /// double taken by the second FireEvent overload.
        /// </summary>
        bool CheckDuplicateSortKeyValue(int selectedIndex, SortKeyColumnNo ColumnToCheck, out double duplicateVal);
        bool WaitePreviousAddPoint { get; set; }
        int NumOfOkToEndEditing { get; set; }
        bool LossOfFocusOccur { get; set; }
        bool CancelAddPointDone { get; set; }
        IValueInformation DetectedDataOutOfRange { get; set; }
        InternalTableEditorCell.changeRequest OnChangeRequestI { get; set; }
    }//end interface IInternalTableEditor
}//end namespace Zalrotor.RF.RSA.Shared
