/*
 * Tests the table editor on a two-column frequency and gain table. The direct tests check that
 * points stay sorted by frequency, that duplicate frequencies are refused, that a deleted point
 * can be undone, and that out-of-range gains are reported or clipped. Each test builds its own
 * editor with NewEditor, whose handler records every change request and duplicate value in the
 * events and duplicates lists for the assertions to read. The two jobs run inside the program
 * through ProgramRunner, open the real TableEditor on loss table 1, and log what it lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class TableEditorTests
    {
        /// <summary>
        /// Plain settable implementation of IValueInformation, so that Info can describe each
        /// column with an object initializer.
        /// </summary>
        class Column : IValueInformation
        {
            public bool Absolute { get; set; }
            public string DisplayName { get; set; }
            public bool Sort { get; set; }
            public double Minimum { get; set; }
            public double Maximum { get; set; }
            public UnitsType Units { get; set; }
            public MetricPrefix UnitsPrefix { get; set; }
            public RoundMode RoundingMode { get; set; }
            public int NumberDigits { get; set; }
            public bool DuplicatesAllowed { get; set; }
        }

        /// <summary>
        /// Fixed table description: two columns, 2 to 10 points and one segment, with no relative
        /// values and no interpolation support.
        /// </summary>
        class Info : ITableInformation
        {
            public bool LimitSegments { get { return false; } }
            public bool SupportRelative { get { return false; } }
            public bool SupportInterpolation { get { return false; } }
            public int NumberColumns { get { return 2; } }
            public int MaxNumberPoints { get { return 10; } }
            public int MinNumberPoints { get { return 2; } }
            public int MaxNumberSegments { get { return 1; } }
            /// <summary>
            /// The frequency column is the sort key, ranges from 0 to 6 GHz and rounds to 3
            /// significant digits with an automatic prefix.
            /// </summary>
            public IValueInformation Val1Information { get; } = new Column { DisplayName = "Frequency", Sort = true, Minimum = 0, Maximum = 6e9, Units = UnitsType.Hz, UnitsPrefix = MetricPrefix.Auto, RoundingMode = RoundMode.Significant, NumberDigits = 3 };
            /// <summary>
            /// Gain may repeat between points, and its maximum of 50 is the limit that
            /// ValuesOutOfRangeAreReportedOrClipped reads back.
            /// </summary>
            public IValueInformation Val2Information { get; } = new Column { DisplayName = "Gain", Minimum = -50, Maximum = 50, Units = UnitsType.dB, DuplicatesAllowed = true };
            public IValueInformation Val3Information { get; } = new Column { DisplayName = "-", Units = UnitsType.None, DuplicatesAllowed = true };
        }

        /// <summary>
        /// Filled by the OnChangeRequest handler in NewEditor; the tests read the last entry or
        /// search the whole list.
        /// </summary>
        List<changeReasonTableEditor> events = new List<changeReasonTableEditor>();
        List<double> duplicates = new List<double>();

        InternalTableEditorCell NewEditor()
        {
            // Starts from an empty table; AddSegment then creates segment 0 with no points, which
            // every later AddPoint targets.
            InternalTableEditorCell editor = new InternalTableEditorCell(new Info(), new Table(new ISegment[0], true));
            editor.AddSegment(null, InitialPointsDataType.AllowEmptyPointsData);
            // Attached before the points are added, so requests raised while adding them are
            // recorded too.
            editor.OnChangeRequest += (s, e) => { events.Add(e.Request); duplicates.Add(e.DuplicateVal); };
            // Added out of order with gain equal to the frequency in GHz (3, 1, 2), so a test can
            // check that each gain follows its frequency, for example gain 2 at 2 GHz.
            foreach (double f in new[] { 3e9, 1e9, 2e9 })
                editor.AddPoint(f, f / 1e9, 0, false, editor.GetSegment(0));
            return editor;
        }

        static double[] Frequencies(InternalTableEditorCell editor)
        {
            // Reads the frequency of each point in the editor's current order.
            return Enumerable.Range(0, editor.PointsCount).Select(i => editor[i].X.Value).ToArray();
        }

        [Fact]
        public void PointsAreKeptSortedOnFrequencyAndDuplicatesRefused()
        {
            InternalTableEditorCell editor = NewEditor();
            // Sorted despite being added as 3, 1, 2 GHz.
            Assert.Equal(new[] { 1e9, 2e9, 3e9 }, Frequencies(editor));
            string[] text = editor[0].X.ToStrings();
            // The second and third strings hold the prefix and unit; with the automatic prefix,
            // 1e9 Hz reads as GHz.
            Assert.Equal("GHz", text[1] + text[2]);

            // A second 2 GHz point is not added; the editor raises SortKeyValIsDuplicated carrying
            // the duplicated value.
            editor.AddPoint(2e9, 7, 0, false, editor.GetSegment(0));
            Assert.Equal(3, editor.PointsCount);
            Assert.Equal(changeReasonTableEditor.SortKeyValIsDuplicated, events.Last());
            Assert.Equal(2e9, duplicates.Last());

            // a point added for in-place entry goes last until SortPoint puts it in its place
            editor.AddPointState = AddPointStateMode.Start;
            editor.AddPoint(1.5e9, 0, 0, true, editor.GetSegment(0));
            editor.InsertMode = true;
            // The point entered in place sits at index 3, after the three sorted points.
            Assert.Equal(3, editor.SelectedIndex);
            // SortPoint returns 0, moves 1.5 GHz to index 1, carries the selection with it and
            // advances the add state to EditXDone.
            Assert.Equal(0, editor.SortPoint(true, true, false, 0, false, 0, editor.SelectedIndex));
            Assert.Equal(new[] { 1e9, 1.5e9, 2e9, 3e9 }, Frequencies(editor));
            Assert.Equal(1, editor.SelectedIndex);
            Assert.Equal(AddPointStateMode.EditXDone, editor.AddPointState);
            editor.InsertMode = false;
            editor.AddPointState = AddPointStateMode.AddPointDone;
            // Leaving insert mode and marking the add as done raises EditDoneToRefreshDisplay.
            Assert.Equal(changeReasonTableEditor.EditDoneToRefreshDisplay, events.Last());
            double dup;
            // 1.5 GHz with gain 0 matches no other point.
            Assert.False(editor.CheckDuplicateSortKeyValue(1, SortKeyColumnNo.AnyColumn, out dup));
            // The selected point, index 1, becomes 3 GHz and now duplicates the last point's
            // frequency.
            editor.ModifySelectedPoint(3e9, 0, 0);
            Assert.True(editor.CheckDuplicateSortKeyValue(1, SortKeyColumnNo.FirstColumn, out dup));
            Assert.Equal(3e9, dup);
        }

        [Fact]
        public void LossTableLoadedFromCsvShowsItsPointsAsEnteredInTheEditor()
        {
            // Runs LossTableJob in the program; the log lists the CSV's four points in file order,
            // with frequencies in Hz.
            string log = ProgramRunner.Start<LossTableJob>();
            Assert.True(log == "1000000 Hz 0 dBm;21000000 Hz 6 dBm;30000000 Hz 3 dBm;40000000 Hz 3 dBm", log);
        }

        /// <summary>
        /// The table editor on loss table 1 (linear, 1 and 40 MHz), Load... of a logarithmic table
        /// with two points at 1 MHz: after the duplicate error the table and its linear
        /// interpolation stay (the rejected file's logarithmic interpolation was taken).
        /// </summary>
        [Fact]
        public void TableRefusedForDuplicatePointsKeepsTheInterpolation()
        {
            // The log holds the error text, then the two original points, then whether the linear
            // button is still checked.
            string log = ProgramRunner.Start<DuplicateLoadJob>();
            Assert.True(log == "Error: file not loaded. Table contains multiple points at the same X axis value.;1000000 Hz 0 dBm;40000000 Hz 3 dBm;linear True", log);
        }

        [Fact]
        public void DeletedPointComesBackWithUndo()
        {
            InternalTableEditorCell editor = NewEditor();
            editor.SelectedIndex = 1;
            // Deletes the 2 GHz point; SegmentIsFewToDeletePoint is among the raised requests, yet
            // the point is still removed.
            editor.DeletePoint(editor.SelectedPoint, true);
            Assert.Equal(new[] { 1e9, 3e9 }, Frequencies(editor));
            Assert.True(editor.UndoAvailable);
            Assert.Contains(changeReasonTableEditor.SegmentIsFewToDeletePoint, events);

            // Undo restores 2 GHz with its gain of 2, both in the editor and in the segments it
            // hands back, and leaves nothing more to undo.
            editor.Undo();
            Assert.Equal(new[] { 1e9, 2e9, 3e9 }, Frequencies(editor));
            Assert.Equal(2, editor[1].Y.Value);
            Assert.False(editor.UndoAvailable);
            Assert.Equal(2, editor.UpdatedSegments()[0].Points[1].Val2);
        }

        [Fact]
        public void ValuesOutOfRangeAreReportedOrClipped()
        {
            InternalTableEditorCell editor = NewEditor();
            // A gain of 80 exceeds the column's maximum of 50.
            editor.ModifySelectedPoint(2e9, 80, 0);
            // This call returns 1, and DetectedDataOutOfRange names the limit that was passed.
            Assert.Equal(1, editor.SortPoint(true, false, true, 0, true, 0, 0));
            Assert.Equal(50, editor.DetectedDataOutOfRange.Maximum);
            // With other flags the call returns 0 and the gain is held at the maximum of 50.
            Assert.Equal(0, editor.SortPoint(true, true, true, 1e9, false, 1, editor.SelectedIndex));
            Assert.Equal(50, editor.SelectedPoint.Y.Value);
        }
    }

    /// <summary>
    /// Ampl > External Gain: loss table 1 loaded from CSV (1, 21, 30, 40 MHz; 0, 6, 3, 3 dB), then
    /// its Edit... button: the table editor lists the points.
    /// </summary>
    public class LossTableJob : WindowJob
    {
        protected override void Job(IAnalysis analysis)
        {
            // The first correction table of the external corrections is loss table 1.
            ICorrectionTable table = ((ILancerAnalysisParameters)analysis.SystemParameters).ExternalCorrections.CorrectionTables[0];
            string csv = Path.Combine(Path.GetTempPath(), "lancer-loss.csv");
            // A header row and an "upper,4" row, then four frequency and gain rows.
            File.WriteAllText(csv, "abs,lin,2,1,Hz,dBm,\nupper,4\n1e6,0,\n21e6,6,\n30e6,3,\n40e6,3,\n");
            using (m_system.ISDB.BeginTransaction())
            {
                table.LoadTable(csv);
            }
            Click("menuSetupAmplitude_Click");
            Control panel = null;
            // Waits on the window's thread until the amplitude panel holding
            // ExternalCorrectionControl exists.
            Wait(() => (panel = OnWindow(() => DataJobsTests.Find(HISubsystem.MainWindow, typeof(ExternalCorrectionControl)))) != null);
            Button edit = OnWindow(() => (Button)panel.Controls.Find("btnEditTable1", true).Single());
            // BeginInvoke is used because the click opens a modal dialog and would block; Answer
            // handles the dialog, and EndInvoke waits until the click returns after Cancel.
            IAsyncResult edited = HISubsystem.MainWindow.BeginInvoke((MethodInvoker)edit.PerformClick);
            Answer(f => f is TableEditor, f =>
            {
                ListView list = (ListView)DataJobsTests.Find(f, typeof(ExtGainTable));
                // Logs the first two subitems of each row, the frequency and the gain.
                Log(string.Join(";", list.Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + " " + i.SubItems[1].Text)));
                ((Button)f.Controls.Find("buttonCancel", true).Single()).PerformClick();
            });
            HISubsystem.MainWindow.EndInvoke(edited);
        }
    }

    /// <summary>
    /// The table editor opened on loss table 1 as its Edit... button opens it, with a load that
    /// gives the table of <see cref="TableEditorTests.TableRefusedForDuplicatePointsKeepsTheInterpolation"/>;
    /// Load... and the file chosen: logs the error shown, the points listed and the linear button.
    /// </summary>
    public class DuplicateLoadJob : WindowJob
    {
        static Table Points(XInterpolation interpolation, params double[] frequencies)
        {
            // Builds a one-segment upper-limit table with gain 3 times the point index, so 1 and
            // 40 MHz get gains 0 and 3.
            TableEditor.Segment segment = new TableEditor.Segment("gain/loss") { Number = 1, LimitType = WhichLimit.Upper };
            segment.Points = frequencies.Select((f, i) => new Triplet(f, 3 * i, 0)).ToArray();
            return new Table(new ISegment[] { segment }, true, interpolation);
        }

        protected override void Job(IAnalysis analysis)
        {
            ICorrectionTable table = ((ILancerAnalysisParameters)analysis.SystemParameters).ExternalCorrections.CorrectionTables[0];
            // An empty file in the folder the file dialog opens in, so that it can be picked by
            // name; the load delegate never reads it.
            string file = Path.Combine(OnWindow(() => FileNames.GeneratedSaveFilenameFolder), "lancer-duplicate.csv");
            File.WriteAllText(file, "");
            IAsyncResult edited = HISubsystem.MainWindow.BeginInvoke((MethodInvoker)(() =>
            {
                using (TableEditor editor = new TableEditor())
                {
                    // Whatever file is chosen, the load returns a logarithmic table with 1 MHz
                    // listed twice.
                    LoadTableDelegate load = (string name, ITableInformation info, out Table loaded) => loaded = Points(XInterpolation.Logarithmic, 1e6, 1e6, 40e6);
                    // The editor starts with two identical linear tables of 1 and 40 MHz.
                    editor.Initialize("Table Editor", " Table 1", table, Points(XInterpolation.Linear, 1e6, 40e6), Points(XInterpolation.Linear, 1e6, 40e6), load, null, t => { });
                    editor.ShowDialog();
                }
            }));
            // The click returns once the load is done: the editor is read then.
            Answer(f => f is TableEditor, f => f.BeginInvoke((MethodInvoker)(() =>
            {
                ((Button)f.Controls.Find("buttonLoad", true).Single()).PerformClick();
                ListView list = (ListView)DataJobsTests.Find(f, typeof(ExtGainTable));
                Log(string.Join(";", list.Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + " " + i.SubItems[1].Text)));
                Log("linear " + ((RadioButton)f.Controls.Find("radioButtonLinearInterpolation", true).Single()).Checked);
                ((Button)f.Controls.Find("buttonCancel", true).Single()).PerformClick();
            })));
            // The file dialog is found by its Open button, with the access-key ampersand removed
            // from the text; the file name goes into its editable combo box.
            Answer(f => f.Controls.OfType<Button>().Any(b => b.Text.Replace("&", "") == "Open"), f =>
            {
                f.Controls.OfType<ComboBox>().First(b => b.DropDownStyle != ComboBoxStyle.DropDownList).Text = Path.GetFileName(file);
                f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            });
            // The error dialog raised by the duplicate load: its message is logged, then it is
            // closed with OK.
            Answer(f => f is TableEditorOKCancelDialog, f =>
            {
                Log(f.Controls.OfType<Label>().First(l => l.Name == "labelMessage").Text);
                Press(f, "OK");
            });
            // Returns once the editor is cancelled and disposed.
            HISubsystem.MainWindow.EndInvoke(edited);
        }
    }
}
