/*
 * Keeps the points of one or more segments of a limit mask or correction table, each point holding
 * three numeric values checked against per-column limits from the table metadata. Selection is
 * two-level: SelectedSegmentIndex picks the current segment, and each segment keeps its own
 * LocalSelectedIndex; most point operations act only on the current segment. Every change is
 * reported to listeners through FireEvent as a change reason, with the clashing value for
 * duplicate reasons. Deleted points can go on a stack that Undo pops. SortPoint range-checks,
 * clips and reorders. BeginPointEdit and EndPointEdit group edits so ModifySelectedPoint raises
 * one ValueChanged at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Editing model of a limit mask or correction table: points by segment, sorting, range and
    /// duplicate checks, undo.
    /// </summary>
    public partial class InternalTableEditorCell : IInternalTableEditor, IReadOnlyInternalTableEditor
    {
        public delegate void changeRequest(object sender, ChangeRequestEventArgs e);

        /// <summary>
        /// Every notification from the editor goes through FireEvent, which passes the reason and,
        /// for duplicate reasons, the clashing sort key value.
        /// </summary>
        public event changeRequest OnChangeRequest;

        /// <summary>
        /// Segments in the order they were added; SelectedSegmentIndex indexes this list, and -1 or
        /// any out-of-range index means there is no current segment.
        /// </summary>
        private List<PointCollectionCell> m_segments = new List<PointCollectionCell>();
        /// <summary>
        /// Each entry keeps the owning segment, the index the point had and the Point object
        /// itself, so Undo reinserts that same object into that same segment.
        /// </summary>
        private Stack<Tuple<PointCollectionCell, int, Point>> m_deleted = new Stack<Tuple<PointCollectionCell, int, Point>>();
        private int m_selectedSegment = -1;
        private int m_subitemColumn;
        private bool m_insertMode;
        /// <summary>
        /// Set by BeginPointEdit so that ModifySelectedPoint holds back ValueChanged until
        /// EndPointEdit.
        /// </summary>
        private bool m_editing;
        private AddPointStateMode m_addPointState = AddPointStateMode.AddPointDone;

        /// <summary>
        /// Segments are not taken from the table: the editor adds them with AddSegment.
        /// </summary>
        public InternalTableEditorCell(ITableInformation metaData, Table table)
        {
            MetaDataHolder = metaData;
            // After a delete, a segment with this many points or fewer raises
            // SegmentIsFewToDeletePoint; the delete itself is not prevented.
            MinNumOfPointsEnableToDelete = metaData.MinNumberPoints;
            // Read once here; SortPoint copies it to the first column's Absolute flag before each
            // range check.
            AbsoluteTable = table.Absolute;
            Interpolation = table.XInterpolationType;
        }

        /// <summary>
        /// The points of one segment.
        /// </summary>
        public partial class PointCollectionCell
        {
            /// <summary>
            /// Ordered by ascending sort key after AddPoint without skipSort and after SortPoint.
            /// </summary>
            internal List<Point> Points = new List<Point>();
            internal int Number;
            internal WhichLimit LimitType;

            public IInternalTableEditorPoint this[int index] { get { return Points[index]; } }

            /// <summary>
            /// Each segment keeps its own selection, so switching segments and back restores the
            /// earlier selected point; -1 means none.
            /// </summary>
            public int LocalSelectedIndex { get; set; } = -1;
        }

        internal class Point : IInternalTableEditorPoint, IReadOnlyInternalTableEditorPoint
        {
            private PointCollectionCell m_segment;
            internal PointValue[] Values;

            public Point(InternalTableEditorCell owner, PointCollectionCell segment, Triplet t)
            {
                m_segment = segment;
                // Each value is paired with its column's value information, so range limits and
                // duplicate rules come from that column.
                Values = new PointValue[] { new PointValue(owner.Info(0), t.Val1), new PointValue(owner.Info(1), t.Val2), new PointValue(owner.Info(2), t.Val3) };
            }

            public INumericParameter X { get { return Values[0]; } }
            public INumericParameter Y { get { return Values[1]; } }
            public INumericParameter Z { get { return Values[2]; } }

            public bool Selected
            {
                get
                {
                    // Looked up by position each time, so the flag follows the point through
                    // sorting, inserts and deletes.
                    int index = m_segment.Points.IndexOf(this);
                    return index >= 0 && index == m_segment.LocalSelectedIndex;
                }
            }

            public Triplet ToTriplet()
            {
                return new Triplet(Values[0].Value, Values[1].Value, Values[2].Value);
            }
        }

        /// <summary>
        /// A snapshot: the points are copied to new Triplets at construction, so later edits in the
        /// editor do not change a returned Segment.
        /// </summary>
        private class Segment : ISegment
        {
            public Segment(PointCollectionCell s)
            {
                Number = s.Number;
                LimitType = s.LimitType;
                Points = s.Points.Select(p => p.ToTriplet()).ToArray();
            }

            public int Number { get; private set; }
            public WhichLimit LimitType { get; private set; }
            public Triplet[] Points { get; private set; }
        }

        #region Points

        /// <summary>
        /// Reads from the current segment; with no segment selected, Points is an empty list.
        /// </summary>
        public IInternalTableEditorPoint this[int index] { get { return Points[index]; } }

        IReadOnlyInternalTableEditorPoint IReadOnlyInternalTableEditor.this[int index] { get { return Points[index]; } }

        public int PointsCount { get { return Points.Count; } }

        /// <summary>
        /// Null when nothing is selected or the stored index is past the end of the list.
        /// </summary>
        public IInternalTableEditorPoint SelectedPoint { get { int i = SelectedIndex; return (i >= 0 && i < Points.Count) ? Points[i] : null; } }

        /// <summary>
        /// Without skipSort the point goes to its sorted place, and a sort key that repeats an
        /// existing one is refused; with skipSort it is appended and the caller sorts later.
        /// </summary>
        public void AddPoint(double x, double y, double z, bool skipSort, PointCollectionCell segToAdd)
        {
            List<Point> pts = segToAdd.Points;
            // A full segment is left unchanged; the event tells listeners the add was refused.
            if (pts.Count >= MetaDataHolder.MaxNumberPoints)
            {
                FireEvent(changeReasonTableEditor.SegemntIsFullPoints);
                return;
            }
            Point p = new Point(this, segToAdd, new Triplet(x, y, z));
            int key = (int)SortKeyColumn;
            int index = pts.Count;
            double dup;
            if (!skipSort)
            {
                // Only refuses when the sort key column disallows duplicates; the clashing value
                // goes out with the event.
                if (IsDuplicate(pts, p, key, out dup))
                {
                    FireEvent(changeReasonTableEditor.SortKeyValIsDuplicated, dup);
                    return;
                }
                // Keys 1, 3, 5 and new key 4: the first larger key is 5 at index 2, so the point
                // goes there; new key 6 finds none, gets -1 and is appended. Equal keys, where
                // allowed, land after the existing ones because the test is strict.
                index = pts.FindIndex(q => q.Values[key].Value > p.Values[key].Value);
                if (index < 0)
                    index = pts.Count;
            }
            pts.Insert(index, p);
            // The new point becomes the selected point of the segment it was added to.
            SetLocalSelectedIndex(segToAdd, index);
            PointsNumChanged();
            // Fired again once the insert fills the segment, so listeners can stop offering adds.
            if (pts.Count >= MetaDataHolder.MaxNumberPoints)
                FireEvent(changeReasonTableEditor.SegemntIsFullPoints);
        }

        public void DeletePoint(IInternalTableEditorPoint point, bool pushForUndoButton)
        {
            // Only the current segment is searched; a point from another segment gives -1 and
            // nothing is removed.
            PointCollectionCell seg = CurrentSegment;
            int index = (seg == null) ? -1 : seg.Points.IndexOf(point as Point);
            if (index < 0)
                return;
            seg.Points.RemoveAt(index);
            int sel = seg.LocalSelectedIndex;
            // Keeps the same point selected: with points 0..4, selection 3 and index 1 deleted,
            // the selection becomes 2. Deleting selected index 4 clamps to 3, and emptying the
            // segment gives -1.
            SetLocalSelectedIndex(seg, Math.Min(sel > index ? sel - 1 : sel, seg.Points.Count - 1));
            PointsNumChanged();
            if (pushForUndoButton)
            {
                m_deleted.Push(Tuple.Create(seg, index, (Point)point));
                FireEvent(changeReasonTableEditor.UndoAvailableChanged);
            }
            if (seg.Points.Count <= MinNumOfPointsEnableToDelete)
                FireEvent(changeReasonTableEditor.SegmentIsFewToDeletePoint);
        }

        /// <summary>
        /// Puts the last deleted point back where it was.
        /// </summary>
        public void Undo()
        {
            if (m_deleted.Count == 0)
                return;
            var lastDeleted = m_deleted.Pop();
            // Clamped because the segment may have shrunk since: deleted at index 4 with two
            // points now left, the point is inserted at 2. No re-sort or capacity check is done
            // here.
            int index = Math.Min(lastDeleted.Item2, lastDeleted.Item1.Points.Count);
            lastDeleted.Item1.Points.Insert(index, lastDeleted.Item3);
            SetLocalSelectedIndex(lastDeleted.Item1, index);
            PointsNumChanged();
            FireEvent(changeReasonTableEditor.UndoAvailableChanged);
        }

        public bool UndoAvailable { get { return m_deleted.Count > 0; } }

        public void ClearDeletedPointsStack()
        {
            m_deleted.Clear();
            FireEvent(changeReasonTableEditor.UndoAvailableChanged);
        }

        public void BeginPointEdit()
        {
            m_editing = true;
        }

        /// <summary>
        /// Ends the edit group with one refresh for all its changes.
        /// </summary>
        public void EndPointEdit()
        {
            m_editing = false;
            // Fired even when no value changed during the edit group.
            FireEvent(changeReasonTableEditor.ValueChanged);
        }

        public void ModifySelectedPoint(double x, double y, double z)
        {
            Point p = SelectedPoint as Point;
            if (p == null)
                return;
            p.Values[0].Value = x;
            p.Values[1].Value = y;
            p.Values[2].Value = z;
            if (!m_editing)
                FireEvent(changeReasonTableEditor.ValueChanged);
        }

        /// <summary>
        /// Checks the range of every value (or only of lineToCheckRange/columnToCheckRange), clips
        /// values out of range when doClip is set, and sorts on the sort key column. Returns the
        /// number of values found out of range without clipping; the points are not sorted then.
        /// In insert mode a sorted column sets AddPointState to that column's Edit?Done.
        /// </summary>
        public int SortPoint(bool checkValueInrange, bool doClip, bool cancelClipDuplicateSortKey, double orgSortKeyVal, bool checkRangeAllEntries, int columnToCheckRange, int lineToCheckRange)
        {
            PointCollectionCell seg = CurrentSegment;
            if (seg == null)
                return 0;
            List<Point> pts = seg.Points;
            int key = (int)SortKeyColumn;
            int bad = 0;
            // column 1 limits follow the table's absolute/relative mode, as in TableLoader
            Info(0).Absolute = AbsoluteTable;
            for (int i = 0; i < pts.Count; i++)
            {
                for (int c = 0; c < MetaDataHolder.NumberColumns; c++)
                {
                    // Without checkRangeAllEntries only the single cell at lineToCheckRange and
                    // columnToCheckRange is checked, but the sort below still covers the whole
                    // segment.
                    if (!checkRangeAllEntries && (i != lineToCheckRange || c != columnToCheckRange))
                        continue;
                    IValueInformation info = Info(c);
                    double val = pts[i].Values[c].Value;
                    // With limits 0 to 10, a value of 12 becomes 10, -3 becomes 0, and 5 is
                    // unchanged and skipped.
                    double clipped = Math.Max(info.Minimum, Math.Min(info.Maximum, val));
                    if (clipped == val)
                        continue;
                    if (doClip)
                    {
                        double dup;
                        pts[i].Values[c].Value = clipped;
                        FireEvent(changeReasonTableEditor.ClippedValueOutOfRange);
                        // Only the sort key column is restored, to orgSortKeyVal, when clipping
                        // made its value repeat another point's; the restored value is not
                        // range-checked again.
                        if (c == key && cancelClipDuplicateSortKey && IsDuplicate(pts, pts[i], c, out dup))
                        {
                            pts[i].Values[c].Value = orgSortKeyVal;
                            FireEvent(changeReasonTableEditor.SortKeyValIsDuplicatedAfterAdjusted, dup);
                        }
                    }
                    else if (checkValueInrange)
                    {
                        // Holds the information of the last out-of-range column found. With
                        // neither doClip nor checkValueInrange set, out-of-range values pass
                        // uncounted.
                        DetectedDataOutOfRange = info;
                        bad++;
                    }
                }
            }
            if (bad > 0)
            {
                FireEvent(changeReasonTableEditor.DetectedValueOutOfRange);
                // Returns before sorting, so the points keep their current order.
                return bad;
            }
            // Taken before reordering so the selection can follow the same point object
            // afterwards.
            Point sel = SelectedPoint as Point;
            // OrderBy is a stable sort, so points with equal keys keep their relative order.
            List<Point> sorted = pts.OrderBy(p => p.Values[key].Value).ToList();
            pts.Clear();
            pts.AddRange(sorted);
            if (sel != null)
                SetLocalSelectedIndex(seg, pts.IndexOf(sel));
            // while a point is being added, a checked column is done and the add moves on
            if (m_insertMode)
                AddPointState = (columnToCheckRange == 0) ? AddPointStateMode.EditXDone : (columnToCheckRange == 1) ? AddPointStateMode.EditYDone : AddPointStateMode.EditZDone;
            FireEvent(changeReasonTableEditor.ValueChanged);
            return 0;
        }

        /// <summary>
        /// Only columns whose values must not repeat are checked; AnyColumn checks all of them.
        /// </summary>
        public bool CheckDuplicateSortKeyValue(int selectedIndex, SortKeyColumnNo ColumnToCheck, out double duplicateVal)
        {
            // Stays 0 when the index is outside the current segment.
            duplicateVal = 0;
            List<Point> pts = Points;
            if (selectedIndex < 0 || selectedIndex >= pts.Count)
                return false;
            for (int c = 0; c < MetaDataHolder.NumberColumns; c++)
            {
                // IsDuplicate returns false for columns that allow duplicates; with AnyColumn the
                // first clashing column, in column order, gives the value.
                if ((ColumnToCheck == SortKeyColumnNo.AnyColumn || (int)ColumnToCheck == c)
                    && IsDuplicate(pts, pts[selectedIndex], c, out duplicateVal))
                    return true;
            }
            return false;
        }

        public SortKeyColumnNo SortKeyColumn
        {
            get
            {
                // The first column whose Sort flag is set; the enum is cast to and compared with
                // column numbers.
                for (int c = 0; c < MetaDataHolder.NumberColumns; c++)
                {
                    if (Info(c).Sort)
                        return (SortKeyColumnNo)c;
                }
                return SortKeyColumnNo.FirstColumn;
            }
        }

        #endregion

        #region Segments

        public int SegmentsCount { get { return m_segments.Count; } }

        /// <summary>
        /// Points beyond MaxNumberPoints are dropped (TooManyPoints); with ExhibitEmptyPointsData a
        /// segment given without points gets default points spread over the sort key range.
        /// </summary>
        public void AddSegment(ISegment triplet, InitialPointsDataType allowableEmptyPointsData)
        {
            PointCollectionCell seg = new PointCollectionCell();
            // A null segment gets the next number after the current count and an Upper limit type.
            seg.Number = (triplet != null) ? triplet.Number : m_segments.Count + 1;
            seg.LimitType = (triplet != null) ? triplet.LimitType : WhichLimit.Upper;
            Triplet[] src = (triplet != null) ? triplet.Points : null;
            // Defaults are used only when the caller allows it; otherwise a segment without points
            // stays empty.
            if ((src == null || src.Length == 0) && allowableEmptyPointsData == InitialPointsDataType.ExhibitEmptyPointsData)
                src = DefaultPoints();
            src = src ?? new Triplet[0];
            // Points past MaxNumberPoints are dropped here and reported after the segment is
            // added.
            foreach (Triplet t in src.Take(MetaDataHolder.MaxNumberPoints))
                seg.Points.Add(new Point(this, seg, t));
            seg.LocalSelectedIndex = (seg.Points.Count > 0) ? 0 : -1;
            m_segments.Add(seg);
            // The new segment becomes current; the setter only fires when the index actually
            // changes.
            SelectedSegmentIndex = m_segments.Count - 1;
            PointsNumChanged();
            if (src.Length > MetaDataHolder.MaxNumberPoints)
                FireEvent(changeReasonTableEditor.TooManyPoints);
        }

        public void DeleteSegment(int segIndex)
        {
            m_segments.RemoveAt(segIndex);
            // With three segments and index 2 selected, deleting any one leaves Min(2, 1) = 1;
            // deleting the only segment leaves -1.
            SelectedSegmentIndex = Math.Min(m_selectedSegment, m_segments.Count - 1);
            PointsNumChanged();
        }

        public PointCollectionCell GetSegment(int segIndex)
        {
            return m_segments[segIndex];
        }

        public ISegment[] UpdatedSegments()
        {
            // Each call returns new snapshots of every segment.
            return m_segments.Select(s => (ISegment)new Segment(s)).ToArray();
        }

        public void SetLimitType(int segIndex, WhichLimit limitType)
        {
            m_segments[segIndex].LimitType = limitType;
            // Fired even when the limit type is unchanged.
            FireEvent(changeReasonTableEditor.SelectedLimitTypeChanged);
        }

        public WhichLimit GetLimitType(int segIndex)
        {
            return m_segments[segIndex].LimitType;
        }

        public ITableInformation BackupedTableInformation { get; private set; }
        public ISegment[] BackupedSegments { get; private set; }

        public void BackupSegmentsAndTableInfo(bool clear)
        {
            // A clear drops both; otherwise segments are snapshotted while the metadata object
            // itself is kept.
            BackupedSegments = clear ? null : UpdatedSegments();
            BackupedTableInformation = clear ? null : MetaDataHolder;
        }

        #endregion

        #region Selection and state

        public int SelectedSegmentIndex
        {
            get { return m_selectedSegment; }
            set
            {
                if (value == m_selectedSegment)
                    return;
                m_selectedSegment = value;
                FireEvent(changeReasonTableEditor.SelectedSegmentIndexChanged);
            }
        }

        public int SelectedIndex
        {
            get { return (CurrentSegment != null) ? CurrentSegment.LocalSelectedIndex : -1; }
            set
            {
                if (CurrentSegment != null)
                    SetLocalSelectedIndex(CurrentSegment, value);
            }
        }

        public int SelectedSubitemColumn
        {
            get { return m_subitemColumn; }
            set
            {
                if (value == m_subitemColumn)
                    return;
                m_subitemColumn = value;
                FireEvent(changeReasonTableEditor.SelectedSubitemPosChanged);
            }
        }

        public bool InsertMode
        {
            get { return m_insertMode; }
            set
            {
                if (value == m_insertMode)
                    return;
                m_insertMode = value;
                FireEvent(changeReasonTableEditor.InsertModeChecked);
            }
        }

        /// <summary>
        /// Coming back to AddPointDone outside insert mode ends an add or edit: EditDone is fired.
        /// </summary>
        public AddPointStateMode AddPointState
        {
            get { return m_addPointState; }
            set
            {
                // Going from EditXDone to AddPointDone with insert mode off fires EditDone;
                // setting AddPointDone again, or doing it in insert mode, does not.
                bool done = value == AddPointStateMode.AddPointDone && m_addPointState != value && !m_insertMode;
                m_addPointState = value;
                if (done)
                    FireEvent(changeReasonTableEditor.EditDoneToRefreshDisplay);
            }
        }

        int IReadOnlyInternalTableEditor.SelectedSegmentReadOnly { get { return m_selectedSegment; } }

        int IReadOnlyInternalTableEditor.SelectedIndexReadOnly { get { return SelectedIndex; } }

        public double AcquisitionSpan { get; set; }
        public SegmentOpModeType SegemntOpMode { get; set; }
        public ITableInformation MetaDataHolder { get; set; }
        public int MinNumOfPointsEnableToDelete { get; set; }
        public bool AbsoluteTable { get; set; }
        public XInterpolation Interpolation { get; set; }
        public bool WaitePreviousAddPoint { get; set; }
        public int NumOfOkToEndEditing { get; set; }
        public bool LossOfFocusOccur { get; set; }
        public bool CancelAddPointDone { get; set; }
        public IValueInformation DetectedDataOutOfRange { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Unlike the event, this lets a caller read or replace the whole handler list at once.
        /// </summary>
        public changeRequest OnChangeRequestI
        {
            get { return OnChangeRequest; }
            set { OnChangeRequest = value; }
        }

        public void FireEvent(changeReasonTableEditor changeReason)
        {
            FireEvent(changeReason, 0);
        }

        public void FireEvent(changeReasonTableEditor changeReason, double duplicateVal)
        {
            // Copied to a local before the null test so the test and the call use the same handler
            // list.
            changeRequest handler = OnChangeRequest;
            if (handler != null)
                handler(this, new ChangeRequestEventArgs(changeReason, duplicateVal));
        }

        #endregion

        #region Helpers

        private PointCollectionCell CurrentSegment { get { return (m_selectedSegment >= 0 && m_selectedSegment < m_segments.Count) ? m_segments[m_selectedSegment] : null; } }

        /// <summary>
        /// With no current segment this is a new empty list, so callers see zero points.
        /// </summary>
        private List<Point> Points { get { return (CurrentSegment != null) ? CurrentSegment.Points : new List<Point>(); } }

        private IValueInformation Info(int column)
        {
            // Any column other than 0 or 1 maps to the third value's information.
            return (column == 0) ? MetaDataHolder.Val1Information : (column == 1) ? MetaDataHolder.Val2Information : MetaDataHolder.Val3Information;
        }

        private void SetLocalSelectedIndex(PointCollectionCell seg, int index)
        {
            // Unchanged indexes raise nothing, and only the current segment's change is reported.
            if (seg.LocalSelectedIndex == index)
                return;
            seg.LocalSelectedIndex = index;
            if (seg == CurrentSegment)
                FireEvent(changeReasonTableEditor.SelectedIndexChanged);
        }

        private void PointsNumChanged()
        {
            // ValueChanged is raised before PointsNumChanged.
            FireEvent(changeReasonTableEditor.ValueChanged);
            FireEvent(changeReasonTableEditor.PointsNumChanged);
        }

        private bool IsDuplicate(List<Point> pts, Point p, int column, out double duplicateVal)
        {
            // Set to the point's own value even when false is returned, since callers pass it on
            // in events.
            duplicateVal = p.Values[column].Value;
            if (Info(column).DuplicatesAllowed)
                return false;
            foreach (Point q in pts)
            {
                // The point itself is skipped by reference; values must be exactly equal to count
                // as duplicates.
                if (q != p && q.Values[column].Value == duplicateVal)
                    return true;
            }
            return false;
        }

        private Triplet[] DefaultPoints()
        {
            // At least one point is made even when the metadata asks for zero.
            int n = Math.Max(MetaDataHolder.MinNumberPoints, 1);
            int key = (int)SortKeyColumn;
            Triplet[] pts = new Triplet[n];
            for (int i = 0; i < n; i++)
            {
                double[] v = new double[3];
                for (int c = 0; c < MetaDataHolder.NumberColumns; c++)
                {
                    IValueInformation info = Info(c);
                    // With three points and key limits 0 to 10 the keys are 0, 5 and 10. Other
                    // columns take 0 clamped to their limits, so limits 2 to 8 give 2; a single
                    // point also clamps its key. Columns past NumberColumns stay 0.
                    v[c] = (c == key && n > 1) ? info.Minimum + i * (info.Maximum - info.Minimum) / (n - 1)
                        : Math.Max(info.Minimum, Math.Min(info.Maximum, 0));
                }
                pts[i] = new Triplet(v[0], v[1], v[2]);
            }
            return pts;
        }

        #endregion
    }
}
