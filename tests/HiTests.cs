using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class HiTests
    {
        [Fact]
        public void NumericEntrySetsParameterFromTextWithUnits()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                NumericCell frequency = Number(UnitsType.Hz, 1e9m);
                NumericCell level = Number(UnitsType.dBm, 0m);
                using (Entry entry = new Entry())
                {
                    entry.Parameter = frequency;
                    Assert.Equal("1000000000 Hz", entry.Text);
                    entry.Type("1.5 GHz");
                    Assert.Equal(1.5e9, frequency.Value);
                    Assert.Equal("1500000000 Hz", entry.Text);
                    entry.Type("10 k");
                    Assert.Equal(1e4, frequency.Value);
                    entry.Type("abc");
                    Assert.Equal(1e4, frequency.Value);
                    entry.Type("12 Q");
                    Assert.Equal(1e4, frequency.Value);
                    Assert.Equal("10000 Hz", entry.Text);

                    entry.Parameter = level;
                    entry.Type("-20 dBm");
                    Assert.Equal(-20, level.Value);
                    entry.Type("-");
                    Assert.Equal(-20, level.Value);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PlotMapsWorldCoordinatesToPixels()
        {
            // World x 0..100 over 200 px, y -100..0 over 100 px: (25, -35) lands on pixel (50, 35).
            using (TestPlot plot = new TestPlot())
            using (Bitmap bitmap = new Bitmap(200, 100))
            {
                plot.Size = bitmap.Size;
                plot.SetWorld(0, -100, 100, 0);
                plot.Show(new VerticalCursorRenderer(), Number(UnitsType.Hz, 25m), Number(UnitsType.dBm, -35m));
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    plot.RenderTo(g);
                }

                Color cursor = Color.DodgerBlue;
                Assert.Equal(cursor.ToArgb(), bitmap.GetPixel(50, 80).ToArgb());
                Assert.Equal(cursor.ToArgb(), bitmap.GetPixel(45, 35).ToArgb());
                Assert.Equal(cursor.ToArgb(), bitmap.GetPixel(55, 35).ToArgb());
                Assert.NotEqual(cursor.ToArgb(), bitmap.GetPixel(44, 35).ToArgb());
                Assert.NotEqual(cursor.ToArgb(), bitmap.GetPixel(51, 80).ToArgb());
                // Graticule: ten divisions, so a vertical line every 20 px.
                Color graticule = PlotPaletteManager.GetPalette(Zalrotor.RF.Lancer.ColorSchemeSelection.Light).Graticule;
                Assert.Equal(graticule.ToArgb(), bitmap.GetPixel(20, 5).ToArgb());
                Assert.NotEqual(graticule.ToArgb(), bitmap.GetPixel(21, 5).ToArgb());
            }

            CoordinateTransform ct = new CoordinateTransform();
            ct.Update(new Rectangle(0, 0, 300, 100), 1e6, 0, 1e9, 1);
            ct.LogX = true;
            Assert.Equal(new Point(100, 50), ct.MapWorldToClientCoordinates(1e7, 0.5));
            Assert.Equal(1e8, ct.MapClientXToWorldX(200), 3);
        }

        /// <summary>
        /// Amplitude vs Time beside the Spectrum on the Spectrogram preset's acquisition (40 MHz,
        /// 10 ms) at the 21 MHz tone, Span 1 MHz: its +Peak trace, 6248 min/max points, is drawn over
        /// the whole 10 ms (it held maxima alone and drew the first 5 ms) at the tone's -10 dBm, and a
        /// paint of its plot takes a few ms of the window's thread (each minimum was put in front of
        /// the point list: about 100 ms a paint; repainted for every record, the window stopped
        /// answering).
        /// </summary>
        [Fact]
        public void AmplitudeVsTimeDrawsALongAcquisitionWholeAndQuickly()
        {
            string log = AnalogDemodTests.Live<LongAcquisitionJob>("Amplitude vs Time");
            Assert.True(log.Split(';')[1] == "0-10 ms at -10 dBm", log);
            Assert.InRange(int.Parse(log.Split(' ').Last()), 0, 40);
        }

        /// <summary>
        /// Amplitude vs Time as above, then Spectrum CF 35 MHz: past the scope's Nyquist the source
        /// delivers records without samples, 100 a second; with the window's thread held 2 s (as slow
        /// paints hold it) the displays are given one result at a time, and the window answers at once
        /// (the analysis ran on without waiting for the displays to draw partial results: their
        /// redraws queued up and no input got through).
        /// </summary>
        [Fact]
        public void AmplitudeVsTimePastNyquistLeavesTheWindowAnswering()
        {
            string log = AnalogDemodTests.Live<NyquistAnswerJob>("Amplitude vs Time");
            Assert.True(log.Split(';')[3] == "Freq/AcqBW exceed digitizer nyquist rate", log);
            Assert.InRange(int.Parse(log.Split(' ').Last()), 0, 500);
        }

        /// <summary>
        /// The marker table with the Spectrum's marker noise mode on shows its dBm/Hz readout, and
        /// with Tools > Options' hiding of values on, masks it like every other value (it was shown).
        /// </summary>
        [Fact]
        public void MarkerTableMasksTheNoiseReadoutWhenValuesAreHidden()
        {
            string log = AcquisitionTests.WithScope<MarkerRowJob>("hide");
            Assert.True(log == "noise readout True;hidden ******,", log);
        }

        /// <summary>
        /// With M1 off the table lists MR, M2, M3: selecting the row of M2 makes M2 the active marker
        /// (the row's index picked M1, the marker at that index).
        /// </summary>
        [Fact]
        public void MarkerTableRowActivatesItsMarkerWhenAMarkerIsOff()
        {
            string log = AcquisitionTests.WithScope<MarkerRowJob>("select");
            Assert.True(log == "M3;MR,M2,M3;M2 False", log);
        }

        /// <summary>
        /// Amplitude vs Time, whose markers read no trace, opened before the Spectrum: every row's
        /// Spectrum readout stands under the Spectrum header (the missing Amplitude vs Time cells
        /// moved the row's later cells left, under the wrong headers).
        /// </summary>
        [Fact]
        public void MarkerTableKeepsReadoutsUnderTheirHeadersAfterADisplayWithoutValues()
        {
            string log = AcquisitionTests.WithScope<MarkerRowJob>("columns");
            Assert.True(log == "MR True,M1 True,M2 True,M3 True", log);
        }

        static NumericCell Number(UnitsType units, decimal value)
        {
            NumericCell cell = new NumericCell(new InstrumentStateDatabase(null), "n", value, value, units);
            cell.SetMinimum(-1e12);
            cell.SetMaximum(1e12);
            return cell;
        }

        class Entry : NumericEntryControl
        {
            public void Type(string text)
            {
                Text = text;
                OnKeyDown(new KeyEventArgs(Keys.Enter));
            }
        }

        class TestPlot : Plot
        {
            public void SetWorld(double xMin, double yMin, double xMax, double yMax)
            {
                XMin = xMin;
                YMin = yMin;
                XMax = xMax;
                YMax = yMax;
            }

            public void Show(VerticalCursorRenderer cursor, INumericParameter x, INumericParameter y)
            {
                AddRenderer(new GraticuleRenderer());
                cursor.SetParameters(x, y);
                AddRenderer(cursor);
            }

            public void RenderTo(Graphics g)
            {
                Render(g, ClientRectangle);
            }
        }

    }

    /// <summary>
    /// Amplitude vs Time at the 21 MHz tone, Span 1 MHz, on a 40 MHz, 10 ms acquisition: logs the
    /// time its +Peak trace is drawn over and at which level, and the fastest of five paints of its
    /// plot (ms).
    /// </summary>
    public class LongAcquisitionJob : LiveDisplayJob
    {
        protected override string Id(string display)
        {
            return "magVsTime";
        }

        protected override void Set(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            parameters.MeasurementFrequency.Value = 21e6;
            parameters.SpectrumSpan.Value = 1e6;
            parameters.AnalysisTiming.LengthRequested.Auto = false;
            parameters.AnalysisTiming.LengthRequested.Value = 10e-3;
            Acquire(40e6, 10e-3);
        }

        protected override string Shown(IMeasurement measurement)
        {
            IWaveformResult trace = ((Zalrotor.RF.Lancer.Measurements.IMagnitudeVsTimeMeasurement)measurement).Results.Trace1;
            if (trace.Count < 6000 || !Whole(trace))
            {
                return null;
            }
            List<PointF> ink = Drawn(Id(Argument), TraceInk(p => p.Trace1));
            if (ink.Count == 0 || ink.Min(p => p.X) > 0.5e-3 || ink.Max(p => p.X) < 9.5e-3 || Math.Abs(ink.Average(p => p.Y) + 10) > 1)
            {
                return null;
            }
            long paint = Enumerable.Range(0, 5).Min(i => OnWindow(() =>
            {
                Plot plot = PlotOf(Id(Argument));
                using (Bitmap picture = new Bitmap(plot.Width, plot.Height))
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    plot.DrawToBitmap(picture, plot.ClientRectangle);
                    return watch.ElapsedMilliseconds;
                }
            }));
            return "0-10 ms at -10 dBm;paint " + paint;
        }
    }

    /// <summary>
    /// <see cref="LongAcquisitionJob"/>, then "35 MHz" entered in the Spectrum's CF: logs the status
    /// bar and, once the window's thread has been held 2 s, the time (ms) it takes to answer.
    /// </summary>
    public class NyquistAnswerJob : LongAcquisitionJob
    {
        protected override void Then(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            OnWindow(() => NarrowSpanJob.Enter(DataJobsTests.Find(View("specan"), typeof(Zalrotor.RF.Lancer.Measurements.SpectrumFrequencyAxisControl)), "tecCenter", "35 MHz"));
            string shown = null;
            Wait(() => (shown = OnWindow(() => WindowPanelTests.Field<StatusBarPanel>(DataJobsTests.Find(HISubsystem.MainWindow, typeof(Zalrotor.RF.Lancer.DigitizerSource.SourceStatusBar)), "panelHWStatusMessage").Text)).StartsWith("Freq"));
            Log(shown);
            OnWindow(() => { Thread.Sleep(2000); return 0; });
            Stopwatch watch = Stopwatch.StartNew();
            Log("answers in " + OnWindow(() => watch.ElapsedMilliseconds));
        }
    }

    /// <summary>
    /// The Spectrum at the scope's tone with markers MR, M1, M2, M3 on and the marker bar's Table
    /// shown: "hide" turns the Spectrum's marker noise (dBm/Hz) readout on, then Tools > Options'
    /// hiding of values, and logs the table's cells; "select" turns M1 off, selects the row of M2
    /// and logs the rows and the active marker; "columns" opens Amplitude vs Time first and logs,
    /// for each row, whether the cell under the Spectrum header reads dBm.
    /// </summary>
    public class MarkerRowJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            if (Argument == "columns")
            {
                Add<Zalrotor.RF.Lancer.Measurements.IMagnitudeVsTimeMeasurement>(analysis, "magVsTime");
            }
            Zalrotor.RF.Lancer.Measurements.ISpectrumAnalyzerMeasurement spectrum = Add<Zalrotor.RF.Lancer.Measurements.ISpectrumAnalyzerMeasurement>(analysis, "specan");
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            using (m_system.ISDB.BeginTransaction())
            {
                parameters.SpectrumCenterFrequency.Value = AcquisitionTests.Center;
                parameters.SpectrumSpan.Value = AcquisitionTests.Span;
            }
            IMarkers markers = parameters.Markers;
            for (int i = 0; i < 4; i++)
            {
                markers.EnableNextMarker();
            }
            // Adding the view closes the control panels: the table is shown once the view is there.
            Wait(() => (bool)HISubsystem.MainWindow.Invoke((Func<bool>)(() => HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().Any(v => v.MeasurementInformation.MeasurementIdentifier == "specan"))));
            ListView list = null;
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                WindowPanelTests.Field<CheckBox>(WindowPanelTests.Field<MarkerBar>(HISubsystem.MainWindow, "markerBar"), "checkBoxTable").Checked = true;
                list = (ListView)DataJobsTests.Find(HISubsystem.MainWindow, typeof(MarkerListView));
            });
            // The cells of every row but their marker labels.
            Func<string[]> cells = () => (string[])HISubsystem.MainWindow.Invoke((Func<string[]>)(() => list.Items.Cast<ListViewItem>().SelectMany(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(c => c.Text)).ToArray()));
            if (Argument == "hide")
            {
                using (m_system.ISDB.BeginTransaction())
                {
                    spectrum.Parameters.MarkerNoiseMode.Value = true;
                }
                Thread.Sleep(2000);
                Log("noise readout " + cells().Any(c => c.EndsWith("dBm/Hz")));
                using (m_system.ISDB.BeginTransaction())
                {
                    ((ILancerSystem)m_system).GlobalHIParameters.HideSensitiveInformation.Value = true;
                }
                Thread.Sleep(1000);
                Log("hidden " + string.Join(",", cells().Distinct()));
            }
            if (Argument == "select")
            {
                markers.Markers[1].Enabled = false;
                Thread.Sleep(500);
                Log(markers.ActiveMarker.MarkerLabel);
                HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
                {
                    Log(string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.Text)));
                    list.Items[1].Selected = true;
                });
                Thread.Sleep(500);
                Log(markers.ActiveMarker.MarkerLabel + " " + markers.Markers[1].Enabled);
            }
            if (Argument == "columns")
            {
                Func<string> readouts = () => (string)HISubsystem.MainWindow.Invoke((Func<string>)(() =>
                {
                    int column = list.Columns.Cast<ColumnHeader>().ToList().FindIndex(c => c.Text == "Spectrum");
                    return string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.Text + " " + (column > 0 && i.SubItems.Count > column && i.SubItems[column].Text.EndsWith(" dBm"))));
                }));
                string shown = null;
                Wait(() => (shown = readouts()) == "MR True,M1 True,M2 True,M3 True", 10);
                Log(shown);
            }
        }
    }
}
