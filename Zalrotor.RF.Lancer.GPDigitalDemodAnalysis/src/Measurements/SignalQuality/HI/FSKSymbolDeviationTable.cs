/*
 * Shows FSK symbol deviation statistics as a read-only, three-row grid with a Max, a Min and an
 * Avg row. The static constructor defines 17 columns: a label column and 16 deviation columns
 * headed -15 to +15 in steps of 2. Initialize creates those columns. Setting Results subscribes
 * OnResultsChanged to the deviation collection. On each change, UpdateResults shows only the
 * central columns that match the deviation count and writes values into them. The grid's layout
 * properties are set once at construction and then exposed as get-only, so they can't be changed
 * through this type.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI
{
    public class FSKSymbolDeviationTable : DataGridView
    {
        private IContainer components = null;

        private ISignalQualityResults results;

        /// <summary>
        /// Owns the change subscription made in the Results setter, and is disposed with the
        /// control.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        /// <summary>
        /// When its HideSensitiveInformation flag is set, every deviation cell is written as null
        /// instead of a value.
        /// </summary>
        private Redactor redactor = new Redactor();

        /// <summary>
        /// Shared by all instances. The static constructor builds it before any instance exists.
        /// </summary>
        private static ColumnInfo[] s_columnInfos;

        [SuppressMessage ("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]    
        private void InitializeComponent()
        {
            components = new Container();
        }

        public FSKSymbolDeviationTable()
        {
            InitializeComponent();
            // Locks the grid's appearance and behavior by writing the base properties directly,
            // because the new properties below have getters only.
            InitializeGuardedProperties();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the change subscription and the redactor before the component container
                // and the base grid.
                helper.Dispose();
                redactor.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initalizes the control
        /// </summary>
        public void Initialize()
        {
            // Must be called before results arrive. UpdateResults assumes the 17 columns exist,
            // and with zero columns its index math goes negative.
            InitializeColumnHeadings();
        }

        /// <summary>
        /// Gets the set of current GP signal quality measurement results.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ISignalQualityResults Results
        {
            set
            {
                results = value;
                // The value must be non-null, because its deviation collection is read at once.
                // Later changes to that collection reach OnResultsChanged.
                helper.Add(results.FSKSymbolDeviationCollection, 
                    new EventHandler(OnResultsChanged), true);
                helper.Initialize();
            }
        }

        private void OnResultsChanged(Object sender, EventArgs e)
        {
            // Rebuilds the rows from the current results, then repaints the control.
            UpdateResults();
            Invalidate();
        }

        [SuppressMessage ("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void InitializeGuardedProperties()
        {
            // Replaces the font with a new one of the same family and size.
            base.Font = new System.Drawing.Font(
                base.Font.FontFamily, base.Font.SizeInPoints);
            base.ReadOnly = true;
            base.ShowCellErrors = false;
            base.ShowCellToolTips = false;
            base.AllowUserToAddRows = false;
            base.AllowUserToDeleteRows = false;
            base.AllowUserToOrderColumns = false;
            base.AllowUserToResizeColumns = false;
            base.AllowUserToResizeRows = false;
            base.ColumnHeadersHeightSizeMode =
                DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            base.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            base.MultiSelect = false;
            base.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            base.RowHeadersVisible = false;
            // Setting the selection colors to the normal colors means a selected row looks the
            // same as an unselected one.
            base.DefaultCellStyle.SelectionBackColor = base.DefaultCellStyle.BackColor;
            base.DefaultCellStyle.SelectionForeColor = base.DefaultCellStyle.ForeColor;
        }

        #region Guarded Methods and Properties

        /// <summary>
        /// Gets the number of rows in the table.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        public new int RowCount
        {
            // Each member in this region hides the base member with a get-only version, so values
            // set in InitializeGuardedProperties can be read but not assigned through this type.
            get { return base.RowCount; }
        }

        /// <summary>
        /// Gets the number of columns in the table.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new int ColumnCount
        {
            get { return base.ColumnCount; }
        }

        /// <summary>
        /// Gets the columns collection.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataGridViewColumnCollection Columns
        {
            get { return base.Columns; }
        }

        /// <summary>
        /// Gets the font.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        public new Font Font
        {
            get { return base.Font; }
        }

        /// <summary>
        /// Get the cells read only state.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool ReadOnly
        {
            get { return base.ReadOnly; }
        }

        /// <summary>
        /// Gets the showcellerrors state.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool ShowCellErrors
        {
            get { return base.ShowCellErrors; }
        }

        /// <summary>
        /// Gets the show cell tool tips.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool ShowCellToolTips
        {
            get { return base.ShowCellToolTips; }
        }

        /// <summary>
        /// Gets allow user to add rows
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool AllowUserToAddRows
        {
            get { return base.AllowUserToAddRows; }
        }

        /// <summary>
        /// Gets the allow user to delete rows.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool AllowUserToDeleteRows
        {
            get { return base.AllowUserToDeleteRows; }
        }

        /// <summary>
        /// Gets the allow user to order columns.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool AllowUserToOrderColumns
        {
            get { return base.AllowUserToOrderColumns; }
        }

        /// <summary>
        /// Gets the allow user to resize columns.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool AllowUserToResizeColumns
        {
            get { return base.AllowUserToResizeColumns; }
        }

        /// <summary>
        /// Gets the allow user to resize rows.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool AllowUserToResizeRows
        {
            get { return base.AllowUserToResizeRows; }
        }

        /// <summary>
        /// Gets the column headers height size mode.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataGridViewColumnHeadersHeightSizeMode
            ColumnHeadersHeightSizeMode
        {
            get { return base.ColumnHeadersHeightSizeMode; }
        }

        /// <summary>
        /// Gets the auto size rows mode.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataGridViewAutoSizeRowsMode AutoSizeRowsMode
        {
            get { return base.AutoSizeRowsMode; }
        }

        /// <summary>
        /// Gets the multi select option.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool MultiSelect
        {
            get { return base.MultiSelect; }
        }

        /// <summary>
        /// Gets the selection mode.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataGridViewSelectionMode SelectionMode
        {
            get { return base.SelectionMode; }
        }

        /// <summary>
        /// Gets the row headers visible switch.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool RowHeadersVisible
        {
            get { return base.RowHeadersVisible; }
        }

        /// <summary>
        /// Gets the default cell styles.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataGridViewCellStyle DefaultCellStyle
        {
            get { return base.DefaultCellStyle; }
        }

        #endregion

        #region Private Methods and Properties

        private void InitializeColumnHeadings()
        {
            // Writes the base property, because ColumnCount here has no setter. The count gives 17
            // columns.
            base.ColumnCount = s_columnInfos.Length;
            for (int i = 0; i < ColumnCount; ++i)
            {
                DataGridViewColumn column = Columns[i];
                column.Name = s_columnInfos[i].Name;
                // A positive width fixes the column at that width. The label column's width of -1
                // lets it auto-size to its content.
                if (s_columnInfos[i].Width > 0)
                {
                    column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    column.Width = s_columnInfos[i].Width;
                }
                else
                {
                    column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                }
                column.SortMode = s_columnInfos[i].Sortable
                    ? DataGridViewColumnSortMode.Automatic
                    : DataGridViewColumnSortMode.NotSortable;
                // All columns start hidden. UpdateResults decides which ones are shown.
                column.Visible = s_columnInfos[i].Visible;
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void UpdateResults()
        {
            // Nothing is drawn until Results has been set.
            if (results == null)
            {
                return;
            }
            IFSKSymbolDeviations deviations =
                results.FSKSymbolDeviationCollection;

           // ASSUMPTION: The GUI does not change RowCount.
            if (RowCount != 3)
            {
                // The grid always has exactly three rows, one each for Max, Min and Avg.
                base.RowCount = 3;
            }

            // The label column is hidden in the column definitions but is shown as soon as results
            // are drawn.
            Columns[0].Visible = true;
            int lastIndex = ColumnCount - 1;
            // With 17 columns, lastIndex is 16, the number of deviation columns. numBlankColumns
            // is the number of those columns left unused by the current deviation count.
            int numBlankColumns = lastIndex - deviations.Count;

            for (int i = 0; i < lastIndex; ++i)
            {
                DataGridViewColumn column = Columns[i + 1];

                // Hides half the unused columns on each side, so the visible columns are the
                // central ones. Example: with 4 deviations, numBlankColumns is 12 and half is 6,
                // so i runs 6 to 9. That shows columns 7 to 10, headed -3, -1, +1 and +3.
                if (i < numBlankColumns / 2 ||
                    i > (lastIndex - 1) - numBlankColumns / 2)
                {
                    column.Visible = false;
                }
                else
                {
                    column.Visible = true;
                }
            }

            // Create an array to use as the new Row Data
            Object[] rowDataSource = new object[ColumnCount];

            // Start at the top of the sub-table
            for (int row = 0; row < RowCount; ++row)
            {
                // Label each row
                switch (row)
                {
                    case 0:
                        // The label in column 0 is overwritten on each pass, because the same
                        // array is reused for all three rows.
                        rowDataSource[0] = "Max";
                        break;
                    case 1:
                        rowDataSource[0] = "Min";
                        break;
                    case 2:
                        rowDataSource[0] = "Avg";
                        break;
                }

                // populate row
                for (int col = 0; col < deviations.Count; ++col)
                {
                    // Gives the same offset as the visibility loop. With 4 deviations, col 0 to 3
                    // map to indices 7 to 10, which are the visible columns.
                    int index = 1 + numBlankColumns / 2 + col;

                    // In redacted mode every deviation cell is null, and only the row labels stay.
                    if (redactor.HideSensitiveInformation)
                    {
                        rowDataSource[index] = null;
                        continue;
                    }

                    switch (row)
                    {
                        case 0:
                            rowDataSource[index] = deviations[col].Max;
                            break;
                        case 1:
                            rowDataSource[index] = deviations[col].Min;
                            break;
                        case 2:
                            rowDataSource[index] = deviations[col].Avg;
                            break;
                    }
                }
                // Writes the whole array into the row at once. Positions never written this call
                // stay null, so hidden columns hold no data.
                Rows[row].SetValues(rowDataSource);
            }
        }

        /// <summary>
        /// Describes one column: its header name, initial visibility, whether it can be sorted, and
        /// a fixed width. A width of -1 means auto-size.
        /// </summary>
        private class ColumnInfo
        {
            public string Name;
            public bool Visible;
            public bool Sortable;
            public int Width;
            public ColumnInfo(string name, bool visible, bool sortable, int width)
            {
                Name = name;
                Visible = visible;
                Sortable = sortable;
                Width = width;
            }
            public ColumnInfo(string name, bool visible, bool sortable)
            {
                Name = name;
                Visible = visible;
                Sortable = sortable;
                Width = -1;
            }
        }
        /// <summary>
        /// Defines the 17 column descriptions once for all instances. Every column is hidden and
        /// not sortable.
        /// </summary>
        static FSKSymbolDeviationTable()
        {
            s_columnInfos = new ColumnInfo[17];                        
            s_columnInfos[0] = new ColumnInfo("Deviations", false, false);            
            for (int i = 0; i < 16; ++i)
            {
                // For i from 0 to 15, this gives -15, -13, and so on up to +15: the odd values,
                // two apart.
                int value = -15 + i * 2;
                // The format gives positive values a plus sign and negative values a minus sign.
                // For example, 3 becomes "+3" and -3 becomes "-3".
                string columnName = value.ToString("+0;-0;0");
                int index = 1 + i;
                s_columnInfos[index] = new ColumnInfo(
                    columnName, false, false, 80);
            }
        }
    #endregion
    }   
}
