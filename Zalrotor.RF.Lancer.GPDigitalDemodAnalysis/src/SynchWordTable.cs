/*
 * A list-view symbol table used as an editor for the sync word, holding up to 256 symbols. A
 * floating TextBox is placed over the clicked cell. Keystrokes are checked against the binary or
 * hex readout and the digits per symbol, and a filled cell moves editing on to the next slot. Each
 * commit packs the non-empty cells into a short array and writes it to the SyncWord parameter.
 * Changes to SyncWord and the modulation type reach the table through IsdbNotifyHelper.
 * DemodParameters must be set before any editing, since most handlers read it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    [System.Drawing.ToolboxBitmap(typeof(ListView))]
    public class SynchWordTable : SymbolTable
    {
        private const int MaxNumberOfSynchWord = 256;
        private TextBox editBox;
        /// <summary>
        /// While set, TextChanged skips its auto-advance and auto-clear; Leave and the scroll
        /// handler set it around their commit.
        /// </summary>
        private bool FocusChanged;
        /// <summary>
        /// Set by Enter or auto-advance; Leave and scrolling copy the edit box text back to the
        /// cell only when it is set.
        /// </summary>
        private bool EditCell;
        private int currentRow;
        private int currentColumn;
        /// <summary>
        /// Editing starts on mouse up only if the left press began on this control.
        /// </summary>
        private bool m_onMouseDown;
        private IGPDigitalDemodParameters demodParameters;
        private Zalrotor.RF.RSA.Shared.IsdbNotifyHelper helper = new Zalrotor.RF.RSA.Shared.IsdbNotifyHelper();

        public bool isValidSynchWord = true;

        public SynchWordTable()
        {
            // create and position the edit box
            editBox = new TextBox();
            editBox.Visible = false;
            Controls.Add(editBox);
            editBox.KeyPress += new KeyPressEventHandler(editBox_KeyPress);
            editBox.Leave += new EventHandler(editBox_Leave);
            editBox.TextChanged += new EventHandler(editBox_TextChanged);
            FixedNumberOfSubitems = MaxNumberOfSynchWord;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                helper.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left)
            {
                m_onMouseDown = true;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button == MouseButtons.Left && m_onMouseDown)
            {
                m_onMouseDown = false;

                int row;
                int col;

                GetRowColAt(e.X, e.Y, out row, out col);
                if (ArrayIndex(row, col) >= 0)
                {
                    // Clicking a filled cell edits it. Clicking an empty cell jumps to the first
                    // empty slot, so symbols stay contiguous.
                    if (Items[row].SubItems[col].Text != "")
                    {
                        currentRow = row;
                        currentColumn = col;
                    }
                    else
                    {
                        this.FindNextAvailableCell();
                    }

                    StartEditing(currentRow, currentColumn, false);
                }
            }
        }

        public void StartEditing(int row, int col, bool Scrolling)
        {
            // Scrolling tells if we just want to edit the cell without moving EnsureVisible
            if (Scrolling == false)
                EnsureVisible(currentRow);

            Rectangle r;
            r = GetSubItemBounds(row, col);
            //handling left location when editbox is out of display boundary
            if (r.X < 0)
            {
                r.Width = (r.X + r.Width);
                r.X = 0;
            }
            //handling right location when editbox is out of display boundary
            if ((r.X + r.Width) > this.Width)
                r.Width = this.Width - (r.Left);

            // Offsets into parent coordinates, then corrects by the difference between the screen
            // origins of the table's parent and the edit box's parent.
            r.Offset(Left, Top);

            Point pTxt = new Point(0, 0);
            Point pThis = Parent.PointToScreen(pTxt);
            Point p2 = editBox.Parent.PointToScreen(pTxt);
            r.Offset(pThis.X - p2.X, pThis.Y - p2.Y);

            editBox.Bounds = r;
            editBox.Text = Items[row].SubItems[col].Text;

            editBox.SelectAll();
            editBox.Visible = true;
            editBox.BringToFront();
            editBox.Focus();
        }

        public Rectangle GetSubItemBounds(int row, int col)
        {
            Rectangle subItemRect = Rectangle.Empty;
            // Returns an empty rectangle for an out-of-range row or column.
            if (col >= Columns.Count)
                return subItemRect;
            if (row >= Items.Count)
                return subItemRect;

            Rectangle rect = Items[currentRow].GetBounds(ItemBoundsPortion.Entire);
            int x = rect.Left;

            ColumnHeader colHeader;
            int i;
            // The left edge is the item's left plus the widths of all earlier columns; with
            // 50-pixel columns, column 2 starts 100 pixels in.
            for (i = 0; i < Columns.Count; i++)
            {
                colHeader = Columns[i];

                if (colHeader.Index == col)
                    break;

                x += colHeader.Width;

            }

            subItemRect = new Rectangle(x, rect.Top, Columns[i].Width, rect.Height);

            return subItemRect;
        }

        private void MoveRight()
        {
            // Commits the typed text and rewrites SyncWord before moving on.
            Items[currentRow].SubItems[currentColumn].Text = editBox.Text;
            editBox.Visible = false;
            PopulateSyncWordArray();

            int currentArrayPosition = ArrayIndex(currentRow, currentColumn);
            // At the last of the 256 slots, or when the next slot falls outside the table, the
            // position stays and the same cell is reopened.
            if (currentArrayPosition < MaxNumberOfSynchWord - 1)
            {
                int newRow;
                int newCol;

                RowCol(currentArrayPosition + 1, out newRow, out newCol);
                if (0 <= newRow && newRow <= Items.Count - 1 && 0 <= newCol && newCol <= Columns.Count - 1)
                {
                    currentRow = newRow;
                    currentColumn = newCol;
                }
            }
            StartEditing(currentRow, currentColumn, false);
        }

        private void MoveLeft()
        {
            // Moves back one linear slot without committing the current text.
            int currentArrayPosition = ArrayIndex(currentRow, currentColumn);
            
            if (currentArrayPosition > 0)
            {
                int newRow;
                int newCol;

                RowCol(currentArrayPosition - 1, out newRow, out newCol);
                if (0 <= newRow && newRow <= Items.Count - 1 && 0 <= newCol && newCol <= Columns.Count - 1)
                {
                    currentRow = newRow;
                    currentColumn = newCol;
                }
            }
            StartEditing(currentRow, currentColumn, false); 
        }

        #region Bind to data
        [System.ComponentModel.Browsable(false)]
        public IGPDigitalDemodParameters DemodParameters
        {
            set
            {
                demodParameters = value;
                // Also hands the parameters to the base table before the notifications are
                // registered.
                this.Parameters = demodParameters;

                // Listen to the parameter cells
                helper.Add(this.demodParameters.SyncWord, new EventHandler(this.SyncWordChanged), true);
                helper.Add(this.demodParameters.SymbolReadout, "ValueChanged", new EventHandler(this.SymbolReadoutChanged), true);
                helper.Add(this.demodParameters.ModulationType, "ValueChanged", new EventHandler(this.ModulationTypeChanged), true);
                
                // Called after all three registrations.
                helper.Initialize();
            }
        }
        #endregion

        private void editBox_TextChanged(object sender, EventArgs e)
        {
            // Moves on automatically once the cell holds DigitsPerSymbol characters with the caret
            // at the end.
            if (editBox.Text.Length == demodParameters.DigitsPerSymbol && !FocusChanged && editBox.SelectionStart == editBox.Text.Length)
            {
                EditCell = true;
                MoveRight();
            }

            // Emptying the cell that holds the last defined symbol writes it back at once, which
            // drops that symbol from SyncWord.
            if (editBox.Text.Length == 0 && !FocusChanged && ArrayIndex(currentRow, currentColumn) == (demodParameters.SyncWord.Count - 1))
            {
                Items[currentRow].SubItems[currentColumn].Text = editBox.Text;
                PopulateSyncWordArray();
            } 
        }

        private void editBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter commits the cell and hides the box without moving.
            if (e.KeyChar == (char)13)
            {
                EditCell = true;
                editBox.Visible = false;
                PopulateSyncWordArray();
                e.Handled = true;
            }
            // Backspace in an empty box moves left only when the current slot lies past the end of
            // the defined sync word.
            if (e.KeyChar == (char)8 && editBox.Text.Length == 0 && ((demodParameters.SyncWord.Count - 1) < ArrayIndex(currentRow, currentColumn)))
            {
                MoveLeft();
                e.Handled = true;
            }
            // Backspace is always let through; other characters must pass CheckFormat.
            if (!CheckFormat(e.KeyChar) && e.KeyChar != (char)8)
            {
                e.Handled = true;
            }
            // Blocks a letter or digit once the text, minus any selected text it would replace,
            // already holds DigitsPerSymbol characters.
            if (Char.IsLetterOrDigit(e.KeyChar) && ((editBox.Text.Length - editBox.SelectionLength) >= demodParameters.DigitsPerSymbol))
            {
                e.Handled = true;
            }

            base.OnKeyPress(e);
        }

        private void editBox_Leave(object sender, EventArgs e)
        {
            FocusChanged = true;
            if (EditCell)
            {
                Items[currentRow].SubItems[currentColumn].Text = editBox.Text;
            }
            editBox.Visible = false;
            EditCell = false;
            FocusChanged = false;

            base.OnLeave(e);
        }

        // Hide the edit box when the table scrolls
        protected override void WndProc(ref Message m)
        {
            // The standard Win32 vertical scroll message; the same commit-and-hide steps as Leave
            // run while the box is visible.
            const int WM_VSCROLL = 0x0115;

            switch (m.Msg)
            {
                case WM_VSCROLL:
                    if (editBox.Visible)
                    {
                        FocusChanged = true;
                        if (EditCell)
                        {
                            Items[currentRow].SubItems[currentColumn].Text = editBox.Text;
                        }
                        editBox.Visible = false;
                        EditCell = false;
                        FocusChanged = false;
                    } break;
            }
            base.WndProc(ref m);
        }

        private bool CheckFormat(char c)
        {
            int cursorPos = editBox.SelectionStart;
            // Binary allows 1 bit per digit. In hex the first digit carries the leftover bits and
            // the others 4: BitsPerSymbol 6 gives (5 % 4) + 1 = 2 bits, so 0-3 first and then 0-F.
            int validBitCount = this.demodParameters.SymbolReadout.Value == GPSymbolReadout.Binary ? 1 : cursorPos == 0 ? (this.demodParameters.BitsPerSymbol - 1) % 4 + 1 : 4;
            char formattedChar = Char.ToUpper(c);
            ArrayList valid = new ArrayList();

            // Every hex digit from 0 up to the mask is accepted, for example 0x3 allows 0, 1, 2
            // and 3.
            short bitMask = (short) ((1 << validBitCount) - 1);

            for (int i = 0; i <= bitMask; i++)
            {
                char symbol = i.ToString("X")[0];

                valid.Add(symbol);
            }

            if (!valid.Contains(formattedChar))
                return false;

            // Also rejects a character that would push the text, minus selected text, past
            // DigitsPerSymbol.
            if ((editBox.Text.Length + 1 - editBox.SelectionLength) > this.demodParameters.DigitsPerSymbol)
                return false;

            return true;
        }

        private void SymbolReadoutChanged(object sender, EventArgs e)
        {
        }

        private void ModulationTypeChanged(object sender, EventArgs e)
        {
            // Moves the edit position to the first empty slot.
            FindNextAvailableCell();
        }

        private void SyncWordChanged(object sender, EventArgs e)
        {
            // Copies the parameter's array into the table and redraws it.
            SymbolArray = demodParameters.SyncWord.GetValue();
            
            PopulateTable();
        }

        private void PopulateSyncWordArray()
        {
            int index = 0;
            short[] points = new short[this.CountElements()];

            GPSymbolReadout readout = demodParameters.SymbolReadout.Value;

            // Scans row by row and column by column; empty cells are skipped, so later symbols
            // move up to close any gap.
            for (int row = 0; row < Items.Count; row++)
            {
                for (int col = 0; col < Columns.Count; col++)
                {
                    int arrayIndex = ArrayIndex(row, col);
                    if (arrayIndex >= 0)
                    {
                        short value = 0;
                        // Each filled cell is parsed as binary or hex, following the current
                        // readout setting.
                        if (readout == GPSymbolReadout.Binary)
                        {
                            if (this.GetSubItem(arrayIndex).Text != "")
                            {
                                value = SymbolFormatter.ConvertFromBinary(this.GetSubItem(arrayIndex).Text);
                                points[index++] = value;
                            }
                        }
                        else
                        {
                            if (this.GetSubItem(arrayIndex).Text != "")
                            {
                                value = SymbolFormatter.ConvertFromHex(this.GetSubItem(arrayIndex).Text);
                                points[index++] = value;
                            }
                        }
                    }
                }
            }

            demodParameters.SyncWord.SetValue(points);

        }

        // Find next available empty cell
        private void FindNextAvailableCell()
        {
            for (int row = 0; row < Items.Count; row++)
            {
                for (int col = 0; col < Columns.Count; col++)
                {
                    int arrayIndex = ArrayIndex(row, col);
                    // Picks the first empty slot in row-major order within the 256 slots; if none
                    // is empty, the position is unchanged.
                    if (0 <= (arrayIndex) && (arrayIndex) <= (MaxNumberOfSynchWord - 1))
                    {
                        if (this.GetSubItem(arrayIndex).Text == "")
                        {
                            currentRow = row;
                            currentColumn = col;

                            return;
                        }
                    }

                  }
            }
        }

        // Reset table, no sync words defined
        public void ClearTable()
        {
            // Writes a zero-length sync word and returns editing to the first cell.
            short[] points = new short[0];
            demodParameters.SyncWord.SetValue(points);
            currentRow = 0;
            currentColumn = 0;
        }

    }
}
