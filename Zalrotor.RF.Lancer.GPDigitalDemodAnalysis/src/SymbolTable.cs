/*
 * Shows demodulated symbols in a detail-mode ListView, one row per group of symbols. The number of
 * symbol columns is worked out from the control's width and the width of one formatted symbol.
 * Callers set Parameters and SymbolArray, then call Initialize. PopulateTable rebuilds every row
 * and calls the virtual SubitemInitialized for each cell so subclasses can style it. ArrayIndex,
 * RowCol, GetRowColAt and GetSubItem convert between symbol indices, cells and mouse positions. A
 * resize repopulates the table only when the column count changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// A grid of symbols (binary or hex, as the demodulation parameters say): each row starts with
    /// the index of its first symbol, then as many symbol cells as fit the width. Array index i is
    /// row i / columns, column 1 + i % columns.
    /// </summary>
    public class SymbolTable : ListView
    {
        /// <summary>
        /// Set only in Dispose; protected so derived classes can read it.
        /// </summary>
        protected bool m_disposed;
        private IGPDigitalDemodParameters m_parameters;
        private RSAArray<short> m_symbols;
        /// <summary>
        /// Starts at 1, and ComputeNumberOfColumns never lets it drop below 1, so the division in
        /// RowCol never divides by zero.
        /// </summary>
        private int m_columns = 1;

        public SymbolTable()
        {
            // Detail view with no header. Full-row select is off so single cells can be picked
            // out.
            View = View.Details;
            FullRowSelect = false;
            HeaderStyle = ColumnHeaderStyle.None;
        }

        /// <summary>Cells shown whatever the symbol count (0: one cell per symbol).</summary>
        public int FixedNumberOfSubitems { get; set; }

        public IGPDigitalDemodParameters Parameters
        {
            set { m_parameters = value; }
        }

        public RSAArray<short> SymbolArray
        {
            set { m_symbols = value; }
        }

        public void Initialize()
        {
            ComputeNumberOfColumns(CountElements());
            PopulateTable();
        }

        public int CountElements()
        {
            // FixedNumberOfSubitems, when positive, takes precedence over the array length; with
            // neither set the count is 0.
            return FixedNumberOfSubitems > 0 ? FixedNumberOfSubitems : (m_symbols == null ? 0 : m_symbols.Count);
        }

        /// <summary>Symbol columns that fit the width.</summary>
        public void ComputeNumberOfColumns(int count)
        {
            int digits = m_parameters == null ? 2 : Math.Max(1, m_parameters.DigitsPerSymbol);
            // Example: width 400, label width 46, cell width 24 gives (400 − 46) / 24 = 14 columns
            // that fit. With 10 symbols, Min gives 10 columns. With 0 symbols, or a width too
            // narrow for one cell, the outer Max keeps the result at 1.
            m_columns = Math.Max(1, Math.Min(Math.Max(1, count), (ClientSize.Width - LabelWidth) / CellWidth(digits)));
        }

        public int ArrayIndex(int row, int col)
        {
            // Example with 8 columns: row 2, col 3 gives 2 × 8 + 3 − 1 = 18. Column 0 is the row
            // label and gives −1, as does any index at or past the element count.
            int index = row * m_columns + col - 1;
            return row < 0 || col < 1 || col > m_columns || index >= CountElements() ? -1 : index;
        }

        public void RowCol(int arrayIndex, out int row, out int col)
        {
            // The inverse of ArrayIndex: index 18 with 8 columns gives row 2, col 1 + 2 = 3.
            row = arrayIndex / m_columns;
            col = 1 + arrayIndex % m_columns;
        }

        public void GetRowColAt(int x, int y, out int row, out int col)
        {
            ListViewHitTestInfo hit = HitTest(x, y);
            row = hit.Item == null ? -1 : hit.Item.Index;
            // Both are −1 when no row is under the point. Column 0 means the point is on the row
            // label.
            col = hit.Item == null || hit.SubItem == null ? -1 : hit.Item.SubItems.IndexOf(hit.SubItem);
        }

        public ListViewItem.ListViewSubItem GetSubItem(int arrayIndex)
        {
            int row, col;
            if (arrayIndex < 0)
            {
                return null;
            }
            RowCol(arrayIndex, out row, out col);
            // Returns null when RowCol points past the rows or cells that were created, for
            // example for an index beyond the count.
            return row < Items.Count && col < Items[row].SubItems.Count ? Items[row].SubItems[col] : null;
        }

        public void SetSubitemHighlight(ListViewItem.ListViewSubItem subItem, Color color, bool enable)
        {
            if (subItem != null)
            {
                // Turning the highlight off restores the control's own background.
                subItem.BackColor = enable ? color : BackColor;
            }
        }

        public void SetSubitemAlternateFont(ListViewItem.ListViewSubItem subItem, bool enable)
        {
            if (subItem != null)
            {
                // Bold plus underline when enabled; each call makes a new Font from the control's
                // font.
                subItem.Font = new Font(Font, enable ? FontStyle.Bold | FontStyle.Underline : FontStyle.Regular);
            }
        }

        /// <summary>Rebuilds the rows from the symbol array; cells past its end (or holding -1) stay empty.</summary>
        public void PopulateTable()
        {
            int count = CountElements();
            // Recomputed here so PopulateTable is correct even when it is called without
            // Initialize.
            ComputeNumberOfColumns(count);
            int digits = m_parameters == null ? 2 : Math.Max(1, m_parameters.DigitsPerSymbol);
            BeginUpdate();
            Items.Clear();
            Columns.Clear();
            Columns.Add("", LabelWidth);
            for (int c = 0; c < m_columns; c++)
            {
                Columns.Add("", CellWidth(digits));
            }
            // Each row's label is the index of its first symbol (0, 8, 16, … with 8 columns). A
            // count of 0 gives no rows.
            for (int row = 0; row * m_columns < count; row++)
            {
                ListViewItem item = new ListViewItem((row * m_columns).ToString());
                // Without this, the item's style would override per-cell colours and fonts.
                item.UseItemStyleForSubItems = false;
                Items.Add(item);
                // Stops at the first index past the count, so the last row can be shorter.
                for (int col = 1; col <= m_columns && ArrayIndex(row, col) >= 0; col++)
                {
                    int index = ArrayIndex(row, col);
                    SubitemInitialized(index, item.SubItems.Add(Format(index, digits)));
                }
            }
            EndUpdate();
        }

        /// <summary>Called for each symbol cell as the table is filled (markers, sync word).</summary>
        protected virtual void SubitemInitialized(int arrayIndex, ListViewItem.ListViewSubItem subItem)
        {
        }

        private string Format(int index, int digits)
        {
            // Gives an empty cell for a negative symbol (such as −1), for an index past the array
            // when FixedNumberOfSubitems is larger, and when no parameters are set.
            if (m_symbols == null || index >= m_symbols.Count || m_symbols[index] < 0 || m_parameters == null)
            {
                return "";
            }
            // Hex formatting also takes BitsPerSymbol; binary formatting needs only the digit
            // count.
            return m_parameters.SymbolReadout.Value == GPSymbolReadout.Binary
                ? SymbolFormatter.ConvertToBinary(m_symbols[index], digits)
                : SymbolFormatter.ConvertToHex(m_symbols[index], digits, m_parameters.BitsPerSymbol);
        }

        private int LabelWidth
        {
            // Fits a five-digit row index plus 6 pixels of padding.
            get { return TextRenderer.MeasureText("00000", Font).Width + 6; }
        }

        private int CellWidth(int digits)
        {
            // Fits one symbol's digits plus 8 pixels of padding, so cell width follows
            // DigitsPerSymbol.
            return TextRenderer.MeasureText(new string('0', digits), Font).Width + 8;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int old = m_columns;
            ComputeNumberOfColumns(CountElements());
            // Repopulates only when the column count changes, so a resize that keeps the same
            // column count costs no rebuild.
            if (old != m_columns)
            {
                PopulateTable();
            }
        }

        protected override void Dispose(bool disposing)
        {
            m_disposed = true;
            base.Dispose(disposing);
        }
    }
}
