/*
 * Shows the points of an IInternalTableEditor as list-view rows of up to three formatted columns
 * and edits cells in place with three numeric entry controls, one per column. The editor object
 * assigned through ExtGain holds the shared state: selected index and segment, InsertMode,
 * AddPointState and NumOfOkToEndEditing. This control reads and writes that state and reacts to
 * the editor's OnChangeRequestI requests. A click opens a column editor and sets a Start state.
 * Ending the edit records a Done, MoveIndexTo or Complete state. InformEndEditingDone and the
 * RealTimeValueChanged request then hand that state to
 * UpdateTableAndLookAfterAddPoint2nd3rdColumn, which sorts, checks for duplicate sort-key values,
 * restores or cancels, and repaints. In insert mode a new point is filled X, then Y, then Z, up to
 * the editor's NumberColumns.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Builds on ListViewEx, which supplies the in-place editing hooks overridden here:
    /// StartEditing, EndEditing, OkToEndEditing, the subitem begin/end events and
    /// InformEndEditingDone. Many of these overrides dereference extGain without a null check, so
    /// ExtGain must be assigned before the user can click or edit.
    /// </summary>
    public class ExtGainTable : ListViewEx
    {
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private Container components;
        /// <summary>
        /// Null until the ExtGain setter runs; after that it is the model behind every row and the
        /// holder of the editing state machine.
        /// </summary>
        private IInternalTableEditor extGain;
        /// <summary>
        /// Owned by this control: it is recreated on every font change, shared by all rows and the
        /// three editors, and disposed when replaced or when the control is disposed.
        /// </summary>
        private Font itemFont;
        /// <summary>
        /// Holds the cell's value from before the edit. Enable*Editor captures it only outside
        /// insert mode. It is written back into the edited coordinate when a duplicate is detected,
        /// and it is passed to every SortPoint and CancelAddPoint call.
        /// </summary>
        private double m_valToRestore;
        /// <summary>
        /// Remembers the point whose X/Y/Z ValueChanged events were hooked when editing began, so
        /// the unhook in OnSubItemEndEditing targets that same point even if SelectedPoint has
        /// moved since.
        /// </summary>
        private IInternalTableEditorPoint m_editingPoint;

        /// <summary>
        /// Editor for column 0 (X). It starts hidden, and EnableXEditor hands it to StartEditing.
        /// </summary>
        private NumericEntryControl necX = new BasicNumericEntryControl();

        /// <summary>
        /// Editor for column 1 (Y), opened by EnableYEditor.
        /// </summary>
        private NumericEntryControl necY = new BasicNumericEntryControl();

        /// <summary>
        /// Editor for column 2 (Z), opened by EnableZEditor.
        /// </summary>
        private NumericEntryControl necZ = new BasicNumericEntryControl();

        /// <summary>
        /// Result of the duplicate sort-key check made when editing ends. Outside insert mode it is
        /// cleared in the same call. In insert mode it carries over to InformEndEditingDone and the
        /// Complete branch, and only the cancel path there clears it.
        /// </summary>
        private bool m_duplicated;
        /// <summary>
        /// Set when an insert-mode edit ends while the list itself still has focus, meaning another
        /// cell was clicked. InformEndEditingDone then ends the add as Complete, and the Complete
        /// branch resets the flag.
        /// </summary>
        private bool m_lossFocusByClickOtherCell;
        /// <summary>
        /// Set by WndProc when a vertical scroll arrives during insert-mode column editing. It
        /// makes InformEndEditingDone end the add, and it makes the Complete branch cancel the new
        /// point before the flag is reset.
        /// </summary>
        private bool m_LossFocusByWM_VSCROLL;
        /// <summary>
        /// Tracks which numeric editor is open. The enum's None value is 3, not 0, so this explicit
        /// initializer is what makes "no editor open" the starting state.
        /// </summary>
        private InPlaceEditingMode mode = InPlaceEditingMode.None;
        /// <summary>
        /// Controls registered by AddPeer. If one of them has focus when editing would end,
        /// OkToEndEditing accepts the focus loss instead of pulling focus back into the editor.
        /// </summary>
        private ArrayList peers = new ArrayList();
        /// <summary>
        /// Disposed together with this control in Dispose.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        
        /// <summary>
        /// The editors are created hidden, with a fixed-single border and AutoSize off, so their
        /// size comes from the code that places them. They receive a parent only later, in
        /// OnParentChanged.
        /// </summary>
        public ExtGainTable()
        {
            InitializeComponent();
            necX.AutoSize = false;
            necX.BorderStyle = BorderStyle.FixedSingle;
            necX.Visible = false;
            necY.AutoSize = false;
            necY.BorderStyle = BorderStyle.FixedSingle;
            necY.Visible = false;
            necZ.AutoSize = false;
            necZ.BorderStyle = BorderStyle.FixedSingle;
            necZ.Visible = false;
        }

        /// <summary>
        /// Releases the helper, the designer container and the owned item font only when disposing
        /// is true, then lets the base list view clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                helper.Dispose();
                if (null != components) components.Dispose();
                if (null != itemFont) itemFont.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
        }
        // Event handling
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // The editors live in this list's parent rather than inside the list, so every
            // reparenting of the list moves all three editors with it.
            necX.Parent = Parent;
            necY.Parent = Parent;
            necZ.Parent = Parent;
        }

        /// <summary>
        /// Outside insert mode, a click records the clicked column in the model and opens that
        /// column's editor. The AddPointState is then set to the matching Start value, which is
        /// what OnSubItemEndEditing reads later.
        /// </summary>
        protected override void OnSubItemClicked(SubItemEventArgs e)
        {
            base.OnSubItemClicked(e);

            // In insert mode, clicks do not choose the column: the state machine opens X, then Y,
            // then Z on its own.
            if (extGain.InsertMode)
            {
                return;
            }

            extGain.SelectedSubitemColumn = e.SubItem;

            // Column 0 opens X and column 1 opens Y; any other index, not only 2, opens Z.
            if (e.SubItem == 0)
            {
                EnableXEditor();
                extGain.AddPointState = AddPointStateMode.EditXStart;
            }
            else if (e.SubItem == 1)
            {
                EnableYEditor();
                extGain.AddPointState = AddPointStateMode.EditYStart;
            }
            else
            {
                EnableZEditor();
                extGain.AddPointState = AddPointStateMode.EditZStart;
            }
        }

        /// <summary>
        /// Fires SelectedSubitemPosChanged before the insert-mode check, so listeners hear about
        /// every selection change, including those made while inserting.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);

            extGain.FireEvent(changeReasonTableEditor.SelectedSubitemPosChanged);
            if (extGain.InsertMode)
            {
                return;
            }

            // With nothing selected, indexNew becomes 0, but the check below returns before that 0
            // reaches the model, so a deselect leaves the model's SelectedIndex unchanged.
            int indexNew = (SelectedIndices.Count > 0) ? SelectedIndices[0] : 0;

            if (indexNew == -1)
            {
                return;
            }

            if (SelectedIndices.Count == 0 && !extGain.InsertMode)
            {
                return;
            }

            // Pushes the list's first selected row into the model as its SelectedIndex.
            extGain.SelectedIndex = indexNew;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            Font oldFont = itemFont;
            // The row and editor font is 3 points smaller than the control font, for example a 12
            // pt control font gives 9 pt rows. A control font of 3 pt or less gives a non-positive
            // size, which the Font constructor rejects with ArgumentException.
            itemFont = new Font(
                Font.FontFamily,
                Font.Size - 3f);
            necX.Font = itemFont;
            necY.Font = itemFont;
            necZ.Font = itemFont;
            foreach (ListViewItem item in Items)
            {
                item.Font = itemFont;
            }
            // The old font is disposed only after every row and editor has been switched to the
            // new one.
            if (null != oldFont) oldFont.Dispose();
        }

        protected override void OnSubItemBeginEditing(SubItemEventArgs e)
        {
            // The confirmation messages should popup only once
            // while you are racing in the table. 
            extGain.NumOfOkToEndEditing = 0;
            base.OnSubItemBeginEditing(e);
            // Opens a model-side edit session that OnSubItemEndEditing closes with EndPointEdit.
            extGain.BeginPointEdit();
            IInternalTableEditorPoint selPoint = extGain.SelectedPoint;
            // Each editor is bound directly to the matching parameter of the selected point, so
            // typing changes the model value itself, not a copy held by the list.
            necX.Parameter = selPoint.X;
            necY.Parameter = selPoint.Y;
            necZ.Parameter = selPoint.Z;
            // The handlers attached here are removed in OnSubItemEndEditing from this same point.
            m_editingPoint = selPoint;
            // Every value change during the edit repaints the rows through UpdateTable(false),
            // giving live feedback without rebuilding the list.
            selPoint.X.ValueChanged += EditingValue_Changed;
            selPoint.Y.ValueChanged += EditingValue_Changed;
            selPoint.Z.ValueChanged += EditingValue_Changed;
        }

        /// <summary>
        /// Unhooks the begin-edit handlers before any early return, so a handler can never stay
        /// attached to a point after its edit ends.
        /// </summary>
        protected override void OnSubItemEndEditing(SubItemEndEditingEventArgs e)
        {
            if (null != m_editingPoint)
            {
                m_editingPoint.X.ValueChanged -= EditingValue_Changed;
                m_editingPoint.Y.ValueChanged -= EditingValue_Changed;
                m_editingPoint.Z.ValueChanged -= EditingValue_Changed;
                m_editingPoint = null;
            }

            // With no selected point, nothing else runs: neither EndPointEdit nor the base
            // end-edit handler is called.
            if (null == extGain.SelectedPoint)
            {
                return;
            }

            // Once an add has finished, the cell text is blanked and the base handler runs. The
            // duplicate check, EndPointEdit and the state changes are all skipped.
            if (extGain.AddPointState == AddPointStateMode.AddPointDone)
            {
                e.DisplayText = "";
                base.OnSubItemEndEditing(e);
                return;
            }

            // Stays FirstColumn when no editor was open, so the duplicate check below then tests
            // column 0.
            SortKeyColumnNo sortKeyColumn = SortKeyColumnNo.FirstColumn;

            if (mode != InPlaceEditingMode.None)
            {
                if (mode == InPlaceEditingMode.X)
                {
                    // The cell text is taken from the editor's current value, formatted with
                    // column 1's metadata (rounding, digit count, prefix and units). The Y and Z
                    // branches below do the same with Val2 and Val3.
                    e.DisplayText = FitLongStrToCell(
                           necX.ValueHolder.Value,
                           extGain.MetaDataHolder.Val1Information.RoundingMode,
                           extGain.MetaDataHolder.Val1Information.NumberDigits,
                           extGain.MetaDataHolder.Val1Information.UnitsPrefix,
                           extGain.MetaDataHolder.Val1Information.Units);
                    sortKeyColumn = SortKeyColumnNo.FirstColumn;
                }

                if (mode == InPlaceEditingMode.Y)
                {
                    e.DisplayText = FitLongStrToCell(
                           necY.ValueHolder.Value,
                           extGain.MetaDataHolder.Val2Information.RoundingMode,
                           extGain.MetaDataHolder.Val2Information.NumberDigits,
                           extGain.MetaDataHolder.Val2Information.UnitsPrefix,
                           extGain.MetaDataHolder.Val2Information.Units);
                    sortKeyColumn = SortKeyColumnNo.SecondColumn;
                }

                if (mode == InPlaceEditingMode.Z)
                {
                    e.DisplayText = FitLongStrToCell(
                           necZ.ValueHolder.Value,
                           extGain.MetaDataHolder.Val3Information.RoundingMode,
                           extGain.MetaDataHolder.Val3Information.NumberDigits,
                           extGain.MetaDataHolder.Val3Information.UnitsPrefix,
                           extGain.MetaDataHolder.Val3Information.Units);
                    sortKeyColumn = SortKeyColumnNo.ThirdColumn;
                }

            }
            double firstNonDuplicatePointVal = 0;
            // Tests whether the selected row now shares its sort-key value in the edited column
            // with another point. The out value is the first non-duplicate value, which is
            // forwarded to listeners with the warning.
            m_duplicated = extGain.CheckDuplicateSortKeyValue(
                extGain.SelectedIndex,
                sortKeyColumn,
                out firstNonDuplicatePointVal);
            extGain.EndPointEdit();
            // The editor mode is cleared before the base handler runs, so any request handled
            // during it sees no open editor.
            mode = InPlaceEditingMode.None;
            base.OnSubItemEndEditing(e);
            // The edited point is read after the base handler finishes, so x, y and z are its
            // current coordinates. They let the point be rebuilt with only the edited coordinate
            // restored.
            var pt = extGain.GetSegment(extGain.SelectedSegmentIndex)[extGain.SelectedIndex];
            double x = pt.X.Value;
            double y = pt.Y.Value;
            double z = pt.Z.Value;

            // Outside insert mode, a duplicate warns and then writes the pre-edit value back into
            // only the edited coordinate. Example: Y of (1, 5, 0) was 3 before the edit, and 5
            // duplicates another row, so ModifySelectedPoint(1, 3, 0). Each Start state then
            // becomes its Done state, which InformEndEditingDone turns into FocusedIndexTo.
            if (extGain.InsertMode == false)
            {
                if (m_duplicated)
                {
                    extGain.FireEvent(changeReasonTableEditor.SortKeyValIsDuplicatedAfterAdjusted, firstNonDuplicatePointVal);
                }
                if (extGain.AddPointState == AddPointStateMode.EditXStart)
                {
                    if (m_duplicated)
                    {
                        extGain.ModifySelectedPoint(m_valToRestore, y, z);
                    }
                    extGain.AddPointState = AddPointStateMode.EditXDone;
                    
                }
                else if (extGain.AddPointState == AddPointStateMode.EditYStart)
                {
                    if (m_duplicated)
                    {
                        extGain.ModifySelectedPoint(x, m_valToRestore, z);
                    }

                    extGain.AddPointState = AddPointStateMode.EditYDone;
                }
                else if (extGain.AddPointState == AddPointStateMode.EditZStart)
                {
                    if (m_duplicated)
                    {
                        extGain.ModifySelectedPoint(x, y, m_valToRestore);
                    }
                    extGain.AddPointState = AddPointStateMode.EditZDone;
                }
                // The duplicate result is consumed here, so no later insert-mode check sees a
                // stale true.
                m_duplicated = false;
                // The state is now a Done value, which is neither Start nor FocusedIndexTo, so the
                // non-insert refresh takes its plain UpdateTable path.
                extGain.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
            }

            if (extGain.InsertMode)
            {
                // Returning here leaves AddPointState at its Start value. InformEndEditingDone
                // then sees the click or duplicate flag and ends the add as Complete.
                if (Focused || m_duplicated == true)
                {
                    if (Focused == true)
                    {
                        //Click other cell to finish inputting
                        m_lossFocusByClickOtherCell = true;
                    }
                    if (m_duplicated == true)
                    {
                        //To show duplicate warning,if print duplicate warning, preNumbercolumns will induce mistake calculation.
                        extGain.FireEvent(changeReasonTableEditor.SortKeyValIsDuplicatedAfterAdjusted, firstNonDuplicatePointVal);
                    }
                    // Remain the editing state to deal with confirmation mess.
                    // Because the confirmation mess might force to quit input mode.
                    return;
                }

                // For column X, an empty editor or an OkToEndEditing query already made in this
                // edit session ends the add as Complete. Otherwise MoveIndexToEditX makes the
                // refresh sort the new point into place and check it for duplicates.
                if (extGain.AddPointState == AddPointStateMode.EditXStart)
                {
                    if (necX.Text == "" || extGain.NumOfOkToEndEditing > 0)
                    {
                        extGain.AddPointState = AddPointStateMode.Complete;
                        // There are three cases here.
                        // 1. probably, this row is last "X" edit. Cell editing is done so "ToEndEditing" may not happen again ever.
                        // 2. macroscopically last but there may be another point addition by WaitePreviousAddPoint, mostly "ToEndEditing" unhooked.
                        // 3. No inhibition by inputting 2nd or 3rd point or more, so "ToEndEditing" will happen
                    }
                    else
                    {
                        extGain.AddPointState = AddPointStateMode.MoveIndexToEditX;
                        // This line and end of "OkToEndEditing" can work as switch
                        // to turn off the invalid audio warning.
                    }
                    return;
                }

                // Because Num 1st column is not finished yet, here inputting state has to wait "ToEndEditing" again
                if (extGain.AddPointState == AddPointStateMode.EditYStart)
                {
                    // Same rule as X: an empty Y editor or an earlier OkToEndEditing query ends
                    // the add; otherwise MoveIndexToEditY sorts and checks by column 1.
                    if (necY.Text == "" || extGain.NumOfOkToEndEditing > 0)
                    {
                        extGain.AddPointState = AddPointStateMode.Complete;
                    }
                    else
                    {
                        extGain.AddPointState = AddPointStateMode.MoveIndexToEditY;
                    }
                    return;
                }

                // The net rule matches X and Y, written the other way round: Complete is set first
                // and replaced with MoveIndexToEditZ only when text was typed and OkToEndEditing
                // has not yet been queried.
                if (extGain.AddPointState == AddPointStateMode.EditZStart)
                {
                    // End of 3rd column input independent of NumOfOkToEndEditing
                    extGain.AddPointState = AddPointStateMode.Complete;
                    if (necZ.Text != "" && extGain.NumOfOkToEndEditing <= 0)
                    {
                        extGain.AddPointState = AddPointStateMode.MoveIndexToEditZ;
                    }
                }
            }
        }

        /// <summary>
        /// Each call that reaches the counter increments NumOfOkToEndEditing, and ending is allowed
        /// only when the count becomes exactly 1 and the base agrees. Example: the counter is reset
        /// to 0 at begin-edit, the first query makes it 1 and may allow the end, and a second query
        /// makes it 2 and refuses. The early focus-recovery returns below skip the increment
        /// entirely.
        /// </summary>
        protected override bool OkToEndEditing
        {
            get
            {
                // In case of adding point, until pressing even "x", "y" and "z" key
                // Or to detect os mouse action (click to change editing cell)
                // Even though the click "rotary knob", focus.Cotanins should work so far (2013.09.02)
                if (Focused == false && extGain.InsertMode == true)
                {
                    // Applies only while a column of a new point is being entered and the list
                    // itself has lost focus.
                    if (extGain.AddPointState == AddPointStateMode.EditXStart
                    || extGain.AddPointState == AddPointStateMode.EditYStart
                    || extGain.AddPointState == AddPointStateMode.EditZStart)
                    {
                        // otherControlFocused stays true only when no registered peer has focus.
                        // When a peer is focused, the model's LossOfFocusOccur is set and the code
                        // falls through to the counter, accepting the end.
                        bool otherControlFocused = true;
                        foreach (Control c in peers)
                        {
                            if (c.Focused == true)
                            {
                                otherControlFocused = false;
                                extGain.LossOfFocusOccur = true;
                                break;
                            }
                        }
                        // With no peer focused, focus is pulled back into the editor of the column
                        // being entered, and ending is refused without touching the counter.
                        if (otherControlFocused==true 
                            && extGain.AddPointState != AddPointStateMode.Complete
                            && extGain.AddPointState != AddPointStateMode.AddPointDone)
                        {
                            // If this "if" is true, this case is loss of focus, 
                            // because normal key and mouse inputting return event control to cell (e.g. Focused == 1)
                            if (extGain.AddPointState == AddPointStateMode.EditXStart)
                            {
                                necX.Focus();
                                return false;
                            }
                            else if (extGain.AddPointState == AddPointStateMode.EditYStart)
                            {
                                necY.Focus();
                                return false;
                            }
                            else if (extGain.AddPointState == AddPointStateMode.EditZStart)
                            {
                                necZ.Focus();
                                return false;
                            }
                        }

                    }
                }
                extGain.NumOfOkToEndEditing++;
                // The result is true at most once per edit session, which keeps confirmation
                // prompts from repeating while the user moves through the table.
                return (extGain.NumOfOkToEndEditing == 1) && base.OkToEndEditing;
            }
        }

        /// <summary>
        /// Runs after the base has finished ending an edit, and turns the state left by
        /// OnSubItemEndEditing into a RealTimeValueChanged request. It does nothing before ExtGain
        /// is set or after an add has finished.
        /// </summary>
        protected override void InformEndEditingDone()
        {
            if (null == extGain)
                return;

            if (extGain.AddPointState == AddPointStateMode.AddPointDone)
            {
                return;
            }

            if (extGain.InsertMode == true)
            {
                // A duplicate, a click on another cell or a scroll ends the add as Complete. The
                // refresh that follows cancels the new point when a duplicate or scroll flag is
                // set; otherwise it sorts the point and re-checks all columns.
                if (m_duplicated == true || m_lossFocusByClickOtherCell == true || m_LossFocusByWM_VSCROLL == true)
                {
                    // If this event comes from inputting same point
                    // or by click a difference cell, this event is handled as CancelEditing
                    extGain.AddPointState = AddPointStateMode.Complete;
                    extGain.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
                    return;
                }
                else if (extGain.AddPointState == AddPointStateMode.MoveIndexToEditX
                    || extGain.AddPointState == AddPointStateMode.MoveIndexToEditY
                    || extGain.AddPointState == AddPointStateMode.MoveIndexToEditZ
                    || extGain.AddPointState == AddPointStateMode.Complete
                    )
                {
                    // These states were decided in OnSubItemEndEditing, and the refresh does the
                    // sorting and duplicate checking for them.
                    extGain.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
                    return;
                }

            }
            if (extGain.InsertMode == false)
            {
                //EditingValue_changed() is fired apart from InformEndEditingDone(), but those 2 Mode have to be checked
                // because some time InformEndEditingDone() is late one click.
                if (extGain.AddPointState == AddPointStateMode.EditXDone)
                {
                    // Outside insert mode, each Done state becomes its FocusedIndexTo state. The
                    // refresh then sorts the edited point back into order, checks the edited
                    // column for duplicates and closes the edit with AddPointDone.
                    extGain.AddPointState = AddPointStateMode.FocusedIndexToEditX;
                    extGain.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
                    return;
                }
                else if (extGain.AddPointState == AddPointStateMode.EditYDone)
                {
                    extGain.AddPointState = AddPointStateMode.FocusedIndexToEditY;
                    extGain.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
                    return;
                }
                else if (extGain.AddPointState == AddPointStateMode.EditZDone)
                {
                    extGain.AddPointState = AddPointStateMode.FocusedIndexToEditZ;
                    extGain.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
                    return;
                }
            }
        }

        /// <summary>
        /// Handles two Win32 messages by their standard codes: vertical scroll and mouse wheel.
        /// </summary>
        protected override void WndProc(ref Message msg)
        {
            const int WM_VSCROLL = 0x0115;
            const int WM_MOUSEWHEEL = 0x020A;

            // Disable mouse wheel while editing
            if (msg.Msg == WM_MOUSEWHEEL && mode != InPlaceEditingMode.None)
            {
                // Wheel messages are dropped while any editor is open, so the rows do not move
                // under the in-place editor.
                return;
            }

            if (null != extGain)
            {
                // A vertical scroll during X, Y or Z entry of a new point, before OkToEndEditing
                // has been queried, is recorded as a loss of focus. The message still reaches the
                // base, so the list does scroll.
                if (extGain.InsertMode == true && extGain.NumOfOkToEndEditing == 0)
                {
                    if ((msg.Msg == WM_VSCROLL && extGain.AddPointState == AddPointStateMode.EditXStart)
                       || (msg.Msg == WM_VSCROLL && (extGain.AddPointState == AddPointStateMode.EditYStart))
                       || (msg.Msg == WM_VSCROLL && (extGain.AddPointState == AddPointStateMode.EditZStart)))
                    {
                        m_LossFocusByWM_VSCROLL = true;
                    }
                }
            }

            base.WndProc(ref msg);
        }

        /// <summary>
        /// Registers a control whose focus counts as a legitimate place to move to during
        /// insert-mode entry. Nothing prevents adding the same control twice.
        /// </summary>
        public void AddPeer(Control c)
        {
            peers.Add(c);
        }

        /// <summary>
        /// The -= before += keeps exactly one subscription when the same editor is assigned again.
        /// A null value throws at the unsubscribe. The closing RealTimeValueChanged request fills
        /// the list right away.
        /// </summary>
        public IInternalTableEditor ExtGain
        {
            set
            {
                extGain = value;
                extGain.OnChangeRequestI -= extGainCell_OnChangeRequestI;
                extGain.OnChangeRequestI += extGainCell_OnChangeRequestI;
                extGain.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
            }
        }

        private void EditingValue_Changed(object sender, EventArgs e)
        {
            // Live repaint while the user types, updating only changed texts without rebuilding
            // the rows.
            UpdateTable(false);
        }

        private void extGainCell_OnChangeRequestI(object sender, ChangeRequestEventArgs e)
        {
            // Dispatches model requests. RealTimeValueChanged runs the state machine and then
            // scrolls to the selected row if its index is inside the point range. ValueChanged
            // only repaints. SelectedSubitemPosChanged and PointsNumChanged are accepted and
            // ignored.
            switch (e.Request)
            {
                case changeReasonTableEditor.RealTimeValueChanged:
                    UpdateTableAndLookAfterAddPoint2nd3rdColumn();
                    if (extGain.SelectedIndex != -1 && extGain.SelectedIndex < extGain.PointsCount)
                    {
                        EnsureVisible(extGain.SelectedIndex);
                    }
                    break;
                case changeReasonTableEditor.SelectedIndexChanged:

                    // A selection request is ignored while the rows and the model disagree in
                    // count, since the index loop below would then address missing or wrong rows.
                    if (extGain.PointsCount != Items.Count)
                    {
                        break;
                    }
                    // Any open editor is closed with EndEditing(false) before the row selection
                    // moves. The three branches behave identically.
                    if (mode == InPlaceEditingMode.X)
                    {
                        EndEditing(false);
                        mode = InPlaceEditingMode.None;
                    }
                    else if (mode == InPlaceEditingMode.Y)
                    {
                        EndEditing(false);
                        mode = InPlaceEditingMode.None;
                    }
                    else if (mode == InPlaceEditingMode.Z)
                    {
                        EndEditing(false);
                        mode = InPlaceEditingMode.None;
                    }

                    // Mirrors the model's selection onto the rows: exactly the row at
                    // SelectedIndex is selected, or none when it is -1.
                    for (int i = 0; i < extGain.PointsCount; i++)
                    {
                        Items[i].Selected = i == extGain.SelectedIndex;
                    }
                    if (extGain.SelectedIndex != -1)
                    {
                        EnsureVisible(extGain.SelectedIndex);
                    }
                    break;
                case changeReasonTableEditor.InsertModeChecked:
                    // Entering insert mode starts at column X and requests a refresh. Once the
                    // rows match the point count, that refresh's EditXStart branch opens the X
                    // editor.
                    if (extGain.InsertMode)
                    {
                        extGain.AddPointState = AddPointStateMode.EditXStart;
                        extGain.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
                    }
                    break;
                case changeReasonTableEditor.ValueChanged:
                    UpdateTable(false);
                    break;
                case changeReasonTableEditor.SelectedSubitemPosChanged:
                    break;
                case changeReasonTableEditor.PointsNumChanged:
                    break;
            }
        }

        private void extGain_ValueChanged(object sender, EventArgs e)
        {
            // Runs the same state-driven refresh as the RealTimeValueChanged request.
            UpdateTableAndLookAfterAddPoint2nd3rdColumn();
        }

        private void extGain_RealTimeValueChanged(object sender, EventArgs e)
        {
            // Same refresh as above, for a real-time value change.
            UpdateTableAndLookAfterAddPoint2nd3rdColumn();
        }

        /// <summary>
        /// Central state machine, run on every RealTimeValueChanged request. It clears
        /// CancelAddPointDone and LossOfFocusOccur on entry, then handles the current
        /// AddPointState. Outside insert mode it finishes an edit of an existing point. In insert
        /// mode it steps a new point through X, Y and Z, finishing with InsertMode off and
        /// AddPointDone. Several branches end by firing RealTimeValueChanged again, so the state
        /// must have moved on or the repeated call must reach a branch that does no further firing.
        /// </summary>
        private void UpdateTableAndLookAfterAddPoint2nd3rdColumn()
        {
            extGain.CancelAddPointDone = false;
            extGain.LossOfFocusOccur = false;
            double firstNonDuplicatePointVal = 0;
            SortKeyColumnNo sortKeyColumn=new SortKeyColumnNo();//initializing
            IInternalTableEditorPoint pt;
            double x,y,z;

            if (extGain.InsertMode == false)
            {
                // An editor is still open in a non-insert edit, so nothing is redrawn; the edit
                // continues.
                if (extGain.AddPointState == AddPointStateMode.EditXStart
                    || extGain.AddPointState == AddPointStateMode.EditYStart
                    || extGain.AddPointState == AddPointStateMode.EditZStart)
                {
                    //even if cell mode can change to others.
                    return;
                }
                //"else if"does not work here, because editing mode can change to others
                if (extGain.AddPointState == AddPointStateMode.FocusedIndexToEditX
                    || extGain.AddPointState == AddPointStateMode.FocusedIndexToEditY
                    || extGain.AddPointState == AddPointStateMode.FocusedIndexToEditZ)
                {
                    firstNonDuplicatePointVal = 0;
                    // Re-inserts the edited point with add=true, the stored pre-edit value and the
                    // clicked column, at the selected index, without sorting.
                    extGain.SortPoint(/*sort = */false, /*undoPoints = */true, /*add = */true,
                            m_valToRestore, /* goDelEditMode = */false, extGain.SelectedSubitemColumn, extGain.SelectedIndex);
                    sortKeyColumn = SortKeyColumnNo.FirstColumn;
                    if (extGain.AddPointState == AddPointStateMode.FocusedIndexToEditX)
                    {
                        sortKeyColumn = SortKeyColumnNo.FirstColumn;
                    }
                    if (extGain.AddPointState == AddPointStateMode.FocusedIndexToEditY)
                    {
                        sortKeyColumn = SortKeyColumnNo.SecondColumn;
                    }
                    if (extGain.AddPointState == AddPointStateMode.FocusedIndexToEditZ)
                    {
                        sortKeyColumn = SortKeyColumnNo.ThirdColumn;
                    }
                    // Checks only the edited column: X maps to FirstColumn, Y to SecondColumn and
                    // Z to ThirdColumn.
                    if (extGain.CheckDuplicateSortKeyValue(extGain.SelectedIndex, sortKeyColumn, out firstNonDuplicatePointVal))
                    {
                        pt = extGain.GetSegment(extGain.SelectedSegmentIndex)[extGain.SelectedIndex];
                        x = pt.X.Value;
                        y = pt.Y.Value;
                        z = pt.Z.Value;
                        if (extGain.AddPointState == AddPointStateMode.EditXStart)
                        {
                            extGain.ModifySelectedPoint(m_valToRestore, y, z);
                        }
                        else if (extGain.AddPointState == AddPointStateMode.EditYStart)
                        {
                            extGain.ModifySelectedPoint(x, m_valToRestore, z);
                        }
                        else if (extGain.AddPointState == AddPointStateMode.EditZStart)
                        {
                            extGain.ModifySelectedPoint(x, y, m_valToRestore);
                        }
                        // Tells listeners about the duplicate, passing along the first
                        // non-duplicate value.
                        extGain.FireEvent(changeReasonTableEditor.SortKeyValIsDuplicated, firstNonDuplicatePointVal);
                    }
                    // Closes the edit. The forced repopulate rebuilds every row because the point
                    // may have moved. The RealTimeValueChanged fired next re-enters here with
                    // AddPointDone, which in non-insert mode takes the plain-refresh branch and
                    // stops.
                    extGain.AddPointState = AddPointStateMode.AddPointDone;
                    extGain.NumOfOkToEndEditing = 0;
                    UpdateTable(true);
                    extGain.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
                    extGain.FireEvent(changeReasonTableEditor.SelectedSubitemPosChanged);
                    return;
                }
                else
                {
                    // Any other non-insert state only repaints and tells listeners the selected
                    // cell may have changed.
                    UpdateTable(false);
                    extGain.FireEvent(changeReasonTableEditor.SelectedSubitemPosChanged);
                    return;

                }
            }

            // Number of value columns the table uses; the code treats 1, 2 and 3 as the possible
            // counts.
            int preNumberColumns = extGain.MetaDataHolder.NumberColumns;
            // This pattern is only for insert mode.

            if (Items == null || Items.Count == 0 || Items.Count < extGain.PointsCount)
            {
                // While the list has fewer rows than the model has points, only a repaint happens,
                // and UpdateTable rebuilds the rows because the counts differ. On a fresh Start,
                // column 0 is selected and the state drops to None.
                if (extGain.AddPointState == AddPointStateMode.Start)
                {
                    extGain.SelectedSubitemColumn = 0;
                    UpdateTable(false);
                    extGain.AddPointState = AddPointStateMode.None;
                }
                else
                {
                    UpdateTable(false);
                }
                return;
            }

            // Shows the new point's row and opens the X editor. The state is set to EditXStart
            // again after the editor opens, so the next end of editing is handled as column X.
            if (extGain.AddPointState == AddPointStateMode.EditXStart)
            {
                UpdateTable(false);
                EnsureVisible(extGain.SelectedIndex);
                EnableXEditor();
                extGain.AddPointState = AddPointStateMode.EditXStart;
                return;
            }

            // After X was typed, the new point is sorted into place by column 0. A duplicate X
            // cancels the add, which also sets AddPointDone. Only a surviving add requests another
            // refresh.
            if (extGain.AddPointState == AddPointStateMode.MoveIndexToEditX)
            {
                firstNonDuplicatePointVal = 0;
                //m_valToRestore is not referred in this case
                extGain.SortPoint(/* sort = */true, /* undoPoints = */true,
                        /* add = */false, m_valToRestore, /* goDelEditMode = */false, 0, extGain.SelectedIndex);
                if (extGain.CheckDuplicateSortKeyValue(
                    extGain.SelectedIndex,
                    SortKeyColumnNo.FirstColumn,
                    out firstNonDuplicatePointVal))
                {
                    CancelAddPoint();
                    extGain.FireEvent(changeReasonTableEditor.SortKeyValIsDuplicated, firstNonDuplicatePointVal);
                }
                UpdateTable(false);
                if (extGain.AddPointState != AddPointStateMode.AddPointDone)
                {
                    extGain.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
                }
                return;
            }

            // X is complete. A one-column table finishes the add here: insert mode off, counter
            // reset, AddPointDone. Otherwise entry moves on to column 1 with the Y editor.
            if (extGain.AddPointState == AddPointStateMode.EditXDone)
            {
                extGain.AddPointState = AddPointStateMode.FocusedIndexToEditX;
                UpdateTable(true);
                if (preNumberColumns == 1)
                {
                    extGain.AddPointState = AddPointStateMode.Complete;
                    extGain.InsertMode = false;
                    extGain.FireEvent(changeReasonTableEditor.SelectedSubitemPosChanged);
                    extGain.NumOfOkToEndEditing = 0;
                    extGain.AddPointState = AddPointStateMode.AddPointDone;
                    return;
                }
                // Switch to the 2nd column input
                extGain.SelectedSubitemColumn = 1;
                extGain.AddPointState = AddPointStateMode.EditYStart;
                EnableYEditor();
                return;
            }

            // Only repaints; no sorting or state change happens in this branch.
            if (extGain.AddPointState == AddPointStateMode.FocusedIndexToEditX)
            {
                UpdateTable(false);
                return;
            }

            // The Y editor is open and waiting for input, so there is nothing to do yet.
            if (extGain.AddPointState == AddPointStateMode.EditYStart)
            {
                return;
            }

            // Same as the X step, using column 1 for both the sort and the duplicate check.
            if (extGain.AddPointState == AddPointStateMode.MoveIndexToEditY)
            {
                firstNonDuplicatePointVal = 0;
                extGain.SortPoint(/* sort = */true, /* undoPoints = */true,
                        /* add = */false, m_valToRestore, /* goDelEditMode = */false, 1, extGain.SelectedIndex);

                if (extGain.CheckDuplicateSortKeyValue(
                    extGain.SelectedIndex,
                    SortKeyColumnNo.SecondColumn,
                    out firstNonDuplicatePointVal))
                {
                    CancelAddPoint();
                    extGain.FireEvent(changeReasonTableEditor.SortKeyValIsDuplicated, firstNonDuplicatePointVal);
                }
                UpdateTable(false);
                if (extGain.AddPointState != AddPointStateMode.AddPointDone)
                {
                    extGain.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
                }
                return;
            }
            // Y is complete. A two-column table finishes the add; otherwise entry moves on to
            // column 2 with the Z editor. Unlike the X step, this repaint is not forced.
            if (extGain.AddPointState == AddPointStateMode.EditYDone)
            {
                extGain.AddPointState = AddPointStateMode.FocusedIndexToEditY;
                UpdateTable(false);
                if (preNumberColumns == 2)
                {
                    extGain.AddPointState = AddPointStateMode.Complete;
                    extGain.InsertMode = false;
                    extGain.FireEvent(changeReasonTableEditor.SelectedSubitemPosChanged);
                    extGain.NumOfOkToEndEditing = 0;
                    extGain.AddPointState = AddPointStateMode.AddPointDone;
                    return;
                }
                // Switch to 3rd column input
                extGain.SelectedSubitemColumn = 2;
                extGain.AddPointState = AddPointStateMode.EditZStart;
                EnableZEditor();
                return;
            }

            // Only repaints.
            if (extGain.AddPointState == AddPointStateMode.FocusedIndexToEditY)
            {
                UpdateTable(false);
                return;
            }

            // The Z editor is open and waiting for input.
            if (extGain.AddPointState == AddPointStateMode.EditZStart)
            {
                return;
            }

            // Same as the X step, using column 2 (ThirdColumn).
            if (extGain.AddPointState == AddPointStateMode.MoveIndexToEditZ)
            {
                firstNonDuplicatePointVal = 0;
                extGain.SortPoint(/* sort = */true, /* undoPoints = */true,
                        /* add = */false, m_valToRestore, /* goDelEditMode = */false, 2, extGain.SelectedIndex);
                if (extGain.CheckDuplicateSortKeyValue(
                    extGain.SelectedIndex,
                    SortKeyColumnNo.ThirdColumn,
                    out firstNonDuplicatePointVal))
                {
                    CancelAddPoint();
                    extGain.FireEvent(changeReasonTableEditor.SortKeyValIsDuplicated, firstNonDuplicatePointVal);
                }
                UpdateTable(false);
                if (extGain.AddPointState != AddPointStateMode.AddPointDone)
                {
                    extGain.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
                }
                return;
            }

            // Z is the last column, so the add always finishes here, with no sort or duplicate
            // check.
            if (extGain.AddPointState == AddPointStateMode.EditZDone)
            {
                extGain.AddPointState = AddPointStateMode.FocusedIndexToEditZ;
                UpdateTable(false);
                extGain.AddPointState = AddPointStateMode.Complete;
                extGain.InsertMode = false;
                extGain.NumOfOkToEndEditing = 0;
                extGain.AddPointState = AddPointStateMode.AddPointDone;
                // 3rd column is inputted
                extGain.FireEvent(changeReasonTableEditor.SelectedSubitemPosChanged);
                return;
            }

            // Sorts by column 2 and checks ThirdColumn for duplicates, cancelling on a hit. Then
            // it always leaves insert mode and finishes the add, whatever the check found.
            if (extGain.AddPointState == AddPointStateMode.FocusedIndexToEditZ)
            {
                double firstNonDuplicatePointVal2 = 0;
                extGain.SortPoint(/* sort = */true, /* undoPoints = */true,
                        /* add = */false, m_valToRestore, /* goDelEditMode = */false, 2, extGain.SelectedIndex);
                if (extGain.CheckDuplicateSortKeyValue(
                    extGain.SelectedIndex,
                    SortKeyColumnNo.ThirdColumn,
                    out firstNonDuplicatePointVal2))
                {
                    CancelAddPoint();
                    extGain.FireEvent(changeReasonTableEditor.SortKeyValIsDuplicated, firstNonDuplicatePointVal2);
                }
                UpdateTable(false);
                extGain.AddPointState = AddPointStateMode.Complete;
                extGain.InsertMode = false;
                extGain.NumOfOkToEndEditing = 0;
                extGain.AddPointState = AddPointStateMode.AddPointDone;
                // 3rd column is inputted
                extGain.FireEvent(changeReasonTableEditor.SelectedSubitemPosChanged);
                return;
            }

            // End of an add. A recorded duplicate or a scroll cancels the point first, and
            // CancelAddPointDone keeps the any-column check below from cancelling a second time.
            // Afterwards the counter, both focus flags and insert mode are reset, and the state
            // becomes AddPointDone.
            if (extGain.AddPointState == AddPointStateMode.Complete)
            {
                if ((extGain.InsertMode && m_duplicated == true) || m_LossFocusByWM_VSCROLL == true)
                {
                    // duplicate exception warning and cancel add point case
                    CancelAddPoint();
                    m_duplicated = false;
                    extGain.CancelAddPointDone = true;
                }
                double firstNonDuplicatePointVal2 = 0;
                // Sorts using the column selected last and the selected index. After a cancel,
                // CancelAddPoint has already reset that column to 0.
                extGain.SortPoint(/* sort = */true, /* undoPoints = */true,
                        /* add = */false, m_valToRestore, /* goDelEditMode = */false,
                        extGain.SelectedSubitemColumn, extGain.SelectedIndex);
                if (extGain.CheckDuplicateSortKeyValue(extGain.SelectedIndex,
                        SortKeyColumnNo.AnyColumn, out firstNonDuplicatePointVal2)
                    && extGain.CancelAddPointDone == false)
                {
                    // Only if glitch of cell is printed, cancel add point method is called again
                    // (is because error does not return a cell but may reselect non-default cell).
                    CancelAddPoint();
                    extGain.FireEvent(changeReasonTableEditor.SortKeyValIsDuplicated, firstNonDuplicatePointVal2);
                }
                UpdateTable(false);
                extGain.NumOfOkToEndEditing = 0;
                m_lossFocusByClickOtherCell = false;
                m_LossFocusByWM_VSCROLL = false;
                extGain.InsertMode = false;
                extGain.AddPointState = AddPointStateMode.AddPointDone;
                // If Y or Z, background cell is reselected, but no need to set Z (AddPointStateMode.EditZStart again),
                // Because AddpointStateMode is controled by each "if".
                // 3rd column is inputted
                extGain.FireEvent(changeReasonTableEditor.SelectedSubitemPosChanged);
                return;
            }

        }

        /// <summary>
        /// Keeps the rows in step with the model. When the counts differ or forceRepopulate is set,
        /// the rows are cleared and re-added; otherwise only changed texts are written, to avoid
        /// repainting cells. Example: 5 rows and 6 points means a full rebuild with 6 rows.
        /// </summary>
        private void UpdateTable(bool forceRepopulate)
        {
            if (null == extGain)
                return;

            bool needRepopulate = Items.Count != extGain.PointsCount;

            // If MetaData has changed, entire ListView MUST be repopulated regardless.
            if (forceRepopulate)
                needRepopulate = true;

            if (needRepopulate == true)
            {
                // List View's data doesn't match extGain.  We'll have to clear and
                // repopulate the list view.
                Items.Clear();
            }

            for (int i = 0; i < extGain.PointsCount; i++)
            {
                IInternalTableEditorPoint pt = extGain[i];
                ListViewItem lvItem = CreateLVItem(pt);
                if (needRepopulate)
                {
                    lvItem.Font = itemFont;
                    Items.Add(lvItem);

                    // stop any unnecessary cell repainting
                    ListViewItem currItem = Items[i];
                    if (currItem.Text != lvItem.Text)
                    {
                        currItem.Text = lvItem.Text;
                    }
                    for (int j = 0; j < lvItem.SubItems.Count; j++)
                    {
                        // Replaces the cell text from CreateLVItem with text formatted from column
                        // metadata, for columns inside NumberColumns. Columns beyond that keep
                        // CreateLVItem's text.
                        FitLongStrToCellAllColumn(j, lvItem, pt);
                        if (currItem.SubItems[j].Text != lvItem.SubItems[j].Text)
                        {
                            currItem.SubItems[j].Text = lvItem.SubItems[j].Text;
                        }
                    }
                }
                else
                {
                    ListViewItem currItem = Items[i];
                    if (currItem.Text != lvItem.Text)
                    {
                        currItem.Text = lvItem.Text;
                    }
                    for (int j = 0; j < lvItem.SubItems.Count; j++)
                    {
                        FitLongStrToCellAllColumn(j, lvItem, pt);
                        if (currItem.SubItems[j].Text != lvItem.SubItems[j].Text)
                        {
                            currItem.SubItems[j].Text = lvItem.SubItems[j].Text;
                        }
                    }
                }

                // Row selection follows each point's own Selected flag.
                Items[i].Selected = pt.Selected;

                // While a multi-column point is being added, cells not yet entered are shown
                // blank. The ranges use the numeric order of AddPointStateMode. Example with 3
                // columns: at EditYStart, column 2 is blanked and column 1 keeps its text; at
                // EditXStart, both columns 1 and 2 are blanked.
                if (extGain.InsertMode
                    && extGain.MetaDataHolder.NumberColumns > 1
                    && pt.Selected)
                {
                    // don't erase cell value until add point is done
                    if (extGain.AddPointState >= AddPointStateMode.EditXStart
                    && extGain.AddPointState < AddPointStateMode.EditZStart)
                    {
                        if (extGain.MetaDataHolder.NumberColumns == 3)
                        {
                            Items[i].SubItems[2].Text = "";
                        }
                    }                   
                    if (extGain.AddPointState >= AddPointStateMode.EditXStart
                         && extGain.AddPointState < AddPointStateMode.EditYStart)
                    {
                        Items[i].SubItems[1].Text = "";
                    }
                }

                // Scrolls every selected row into view.
                if (pt.Selected)
                    Items[i].EnsureVisible();
            }
        }

        /// <summary>
        /// Builds all three columns whatever NumberColumns is. Each cell is part 0, a space, then
        /// parts 1 and 2 of the parameter's ToStrings result, so at least three strings are
        /// required.
        /// </summary>
        private ListViewItem CreateLVItem(IInternalTableEditorPoint point)
        {
            string[] p_descriptions = point.X.ToStrings();
            string col1 = p_descriptions[0] + " " + p_descriptions[1] + p_descriptions[2];
            p_descriptions = point.Y.ToStrings();
            string col2 = p_descriptions[0] + " " + p_descriptions[1] + p_descriptions[2];
            p_descriptions = point.Z.ToStrings();
            string col3 = p_descriptions[0] + " " + p_descriptions[1] + p_descriptions[2];
            string[] values = { col1, col2, col3 };

            return new ListViewItem(values);
        }

        /// <summary>
        /// Opens the X editor on the selected row. It does nothing when no row is selected or when
        /// X is already open, and it closes a Y or Z editor first with EndEditing(true). Outside
        /// insert mode the cell shows the old value with 16 significant digits and keeps it for a
        /// later restore; in insert mode the cell is blanked instead.
        /// </summary>
        private void EnableXEditor()
        {
            if (extGain.SelectedIndex == -1)
            {
                return;
            }
            extGain.ClearDeletedPointsStack();
            if (mode == InPlaceEditingMode.Y || mode == InPlaceEditingMode.Z)
            {
                EndEditing(true);
            }
            if (mode != InPlaceEditingMode.X)
            {
                if (extGain.InsertMode)
                {
                    // The cell index comes from SelectedSubitemColumn, while StartEditing below
                    // always targets column 0.
                    Items[extGain.SelectedIndex].SubItems[extGain.SelectedSubitemColumn].Text = "";
                }
                else
                {
                    IInternalTableEditorPoint selectedPoint =
                        extGain.GetSegment(extGain.SelectedSegmentIndex)[extGain.SelectedIndex];
                    m_valToRestore = selectedPoint.X.Value;
                    Items[extGain.SelectedIndex].SubItems[extGain.SelectedSubitemColumn].Text
                        = FitLongStrToCell(m_valToRestore, RoundMode.Significant, 16,
                        extGain.MetaDataHolder.Val1Information.UnitsPrefix,
                        extGain.MetaDataHolder.Val1Information.Units);
                }
                EnsureVisible(extGain.SelectedIndex);
                StartEditing(necX, Items[extGain.SelectedIndex], 0);
                mode = InPlaceEditingMode.X;
            }
        }

        /// <summary>
        /// Same as EnableXEditor for column 1, but the old value is shown with 6 significant
        /// digits.
        /// </summary>
        private void EnableYEditor()
        {
            if (extGain.SelectedIndex == -1)
            {
                return;
            }
            extGain.ClearDeletedPointsStack();
            if (mode == InPlaceEditingMode.X || mode == InPlaceEditingMode.Z)
            {
                EndEditing(true);
            }
            if (mode != InPlaceEditingMode.Y)
            {
                if (extGain.InsertMode)
                {
                    // Insert mode blanks the cell and leaves the stored restore value untouched.
                    Items[extGain.SelectedIndex].SubItems[extGain.SelectedSubitemColumn].Text = "";
                }
                else
                {
                    IInternalTableEditorPoint selectedPoint =
                        extGain.GetSegment(extGain.SelectedSegmentIndex)[extGain.SelectedIndex];
                    m_valToRestore = selectedPoint.Y.Value;
                    Items[extGain.SelectedIndex].SubItems[extGain.SelectedSubitemColumn].Text
                        = FitLongStrToCell(m_valToRestore, RoundMode.Significant, 6,
                        extGain.MetaDataHolder.Val2Information.UnitsPrefix,
                        extGain.MetaDataHolder.Val2Information.Units);
                }
                EnsureVisible(extGain.SelectedIndex);
                StartEditing(necY, Items[extGain.SelectedIndex], 1);
                mode = InPlaceEditingMode.Y;
            }
        }

        /// <summary>
        /// Same as EnableXEditor for column 2, again with 16 significant digits for the old value.
        /// </summary>
        private void EnableZEditor()
        {
            if (extGain.SelectedIndex == -1)
            {
                return;
            }
            extGain.ClearDeletedPointsStack();
            if (mode == InPlaceEditingMode.X || mode == InPlaceEditingMode.Y)
            {
                EndEditing(true);
            }
            if (mode != InPlaceEditingMode.Z)
            {
                if (extGain.InsertMode)
                {
                    Items[extGain.SelectedIndex].SubItems[extGain.SelectedSubitemColumn].Text = "";
                }
                else
                {
                    IInternalTableEditorPoint selectedPoint =
                        extGain.GetSegment(extGain.SelectedSegmentIndex)[extGain.SelectedIndex];
                    m_valToRestore = selectedPoint.Z.Value;
                    Items[extGain.SelectedIndex].SubItems[extGain.SelectedSubitemColumn].Text
                        = FitLongStrToCell(m_valToRestore, RoundMode.Significant, 16,
                        extGain.MetaDataHolder.Val3Information.UnitsPrefix,
                        extGain.MetaDataHolder.Val3Information.Units);
                }
                EnsureVisible(extGain.SelectedIndex);
                StartEditing(necZ, Items[extGain.SelectedIndex], 2);
                mode = InPlaceEditingMode.Z;
            }
        }

        /// <summary>
        /// Moves the model's selection through every index from 0 to PointsCount - 1, then puts
        /// back the original index and scrolls to it. With no points, only the restore and scroll
        /// happen.
        /// </summary>
        private void RefreshListView()
        {
            int pointCount = extGain.PointsCount;
            int i;
            int prevIndex = extGain.SelectedIndex;
            for (i = 0; (i + 1) <= pointCount; ++i)
            {
                extGain.SelectedIndex = i;
            }
            extGain.SelectedIndex = prevIndex;
            EnsureVisible(extGain.SelectedIndex);
        }

        /// <summary>
        /// Abandons the point being added. It leaves insert mode with AddPointDone, deletes the
        /// selected point and resets the column to 0. It then re-adds the stored value at index 0
        /// with add=true and no sort or undo, and clears any pending WaitePreviousAddPoint.
        /// </summary>
        private void CancelAddPoint()
        {
            extGain.AddPointState = AddPointStateMode.AddPointDone;
            extGain.InsertMode = false;           
            //Must exact search delete because of Focus changing.
            extGain.DeletePoint(extGain.SelectedPoint, false);
            extGain.SelectedSubitemColumn = 0;
             extGain.SortPoint(/* sort = */false, /* undoPoints = */false,
                        /* add = */true, m_valToRestore, /* goDelEditMode = */false, 0, 0);

            // scenario:
            // when there are two Power Aux Level duplicate errors, when the second is processed, the
            // first disappears, but the firing of the second error results in the first reappearing
            // when the second error is cleared. June 2015
            if (extGain.WaitePreviousAddPoint)
            {
                extGain.WaitePreviousAddPoint = false;
            }
        }

        /// <summary>
        /// Formats one value for a cell using the given rounding mode, digit count and metric
        /// prefix. Only the first two strings returned by GetNumberString are used, joined by a
        /// space, followed by the units' ToString text.
        /// </summary>
        private string FitLongStrToCell(
           double val,
           RoundMode RoundingMode,
           int NumberDigits,
           MetricPrefix UnitsPrefix,
           UnitsType Units)
        {
            FormattedDoubleNumber formattedDouble = new FormattedDoubleNumber();
            formattedDouble.RoundingMode = RoundingMode;
            formattedDouble.NumberDigits = NumberDigits;
            formattedDouble.UnitsPrefix = UnitsPrefix;

            string[] p_descriptions = formattedDouble.GetNumberString(val);
            return p_descriptions[0] + " " + p_descriptions[1] + Units.ToString();
        }

        /// <summary>
        /// Formats one cell of a row. Column 0 is written when at least one column is in use,
        /// column 1 when at least two are, and column 2 only when exactly three are. Example: with
        /// NumberColumns 2, column 2 keeps its CreateLVItem text.
        /// </summary>
        private void FitLongStrToCellAllColumn(
            int currentColumn,
            ListViewItem lvItem,
            IInternalTableEditorPoint point)
        {
            int attribute = currentColumn;

            if (attribute == 0 && extGain.MetaDataHolder.NumberColumns >= 1)
            {
                lvItem.SubItems[attribute].Text = FitLongStrToCell(
                           point.X.Value,
                           extGain.MetaDataHolder.Val1Information.RoundingMode,
                           extGain.MetaDataHolder.Val1Information.NumberDigits,
                           extGain.MetaDataHolder.Val1Information.UnitsPrefix,
                           extGain.MetaDataHolder.Val1Information.Units);
            }
            if (attribute == 1 && extGain.MetaDataHolder.NumberColumns >= 2)
            {
                lvItem.SubItems[attribute].Text = FitLongStrToCell(
                          point.Y.Value,
                          extGain.MetaDataHolder.Val2Information.RoundingMode,
                          extGain.MetaDataHolder.Val2Information.NumberDigits,
                          extGain.MetaDataHolder.Val2Information.UnitsPrefix,
                          extGain.MetaDataHolder.Val2Information.Units);
            }
            if (attribute == 2 && extGain.MetaDataHolder.NumberColumns == 3)
            {
                lvItem.SubItems[attribute].Text =
                    FitLongStrToCell(
                          point.Z.Value,
                          extGain.MetaDataHolder.Val3Information.RoundingMode,
                          extGain.MetaDataHolder.Val3Information.NumberDigits,
                          extGain.MetaDataHolder.Val3Information.UnitsPrefix,
                          extGain.MetaDataHolder.Val3Information.Units);
            }
        }

        #region Nested type: InPlaceEditingMode
        /// <summary>
        /// The X, Y and Z values 0, 1 and 2 equal the column indices the editors are started on.
        /// Because None is 3, the type's default value is X, so fields of this type need an
        /// explicit None.
        /// </summary>
        private enum InPlaceEditingMode
        {
            X = 0,
            Y = 1,
            Z = 2,
            None = 3,
        }

        #endregion
    }
}
