/*
 * Drives the analyser program's data features end to end: correction tables applied by the trace
 * corrector, search masks and their actions, screen and save-on-trigger pictures, the marker
 * table, and the recall, save, export and replay of acquisition data. Most facts start a job class
 * through ProgramRunner.Start, RecallJob.Run or AcquisitionTests.WithScope, with an argument
 * naming the variant, and compare the one log string the job builds. Jobs change parameters inside
 * ISDB transactions and reach window controls on the UI thread through Invoke. They use reflection
 * for the window's non-public fields, nested types and methods, so renaming any of those breaks
 * these tests. Output files are deleted before each save, so their existence shows this run's own
 * output.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalrotor.Data;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.Sources.SaveOnTrigger;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// The main window's data jobs that need no acquisition: limit masks, external corrections,
    /// save on trigger, the window picture and the markers table.
    /// </summary>
    public class DataJobsTests
    {
        [Fact]
        public void TenDbGainTableLoadedFromCsvRaisesATraceByTenDbAndStoresAsCsv()
        {
            // Built on its own InstrumentStateDatabase, outside any running program; table 0 is
            // the first correction table.
            ExternalCorrectionsCells corrections = new ExternalCorrectionsCells(new InstrumentStateDatabase(null), "extCorr", null);
            ICorrectionTable table = corrections.CorrectionTables[0];
            string file = Path.Combine(Path.GetTempPath(), "gain10.csv");
            // A flat 10 dB table from 1 GHz to 3 GHz. The trace below spans 1.5 to 2.5 GHz, inside
            // it, so every point gains 10 dB: -50 becomes -40 and -10 becomes 0.
            File.WriteAllText(file, "abs,lin,2,1,Hz,dBm,\nupper,2\n1e9,10,\n3e9,10,\n");
            Assert.Equal(SetVal.OK, table.LoadTable(file));
            table.Enabled.Value = true;
            FloatArray trace = new FloatArray(5);
            trace.AddRange(new float[] { -50, -40, -30, -20, -10 });
            // The corrector is disposed as soon as the trace is corrected.
            using (ITraceCorrector corrector = corrections.GetTraceCorrector())
            {
                corrector.Correct(trace, UnitsType.dBm, 1.5e9, 2.5e9);
            }
            Assert.Equal(new float[] { -40, -30, -20, -10, 0 }, trace.ToArray());
            // The table is stored beside the loaded file and parsed back through Load, so the
            // check covers the written CSV and not the table in memory.
            string stored = Path.ChangeExtension(file, ".stored.csv");
            table.StoreTable(stored);
            Assert.Equal(new[] { 10.0, 10.0 }, Array.ConvertAll(table.Load(stored).Segments[0].Points, p => p.Val2));
        }

        /// <summary>
        /// A loss table of 2 dB at 25 MHz and 4.5 dB at 35 MHz, its interpolation switched as the table editor or
        /// SENS:CORR:EXT:EDIT1:INT does: the trace corrector adds 3.25 dB at 30 MHz when Linear, 3.35 dB when Log.
        /// </summary>
        [Fact]
        public void LossTableInterpolatesLinearlyInFrequencyOrInLogFrequency()
        {
            ExternalCorrectionsCells corrections = new ExternalCorrectionsCells(new InstrumentStateDatabase(null), "extCorr", null);
            corrections.CreateDependencies();
            ICorrectionTable table = corrections.CorrectionTables[0];
            string file = Path.Combine(Path.GetTempPath(), "lancer-loss-interpolation.csv");
            File.WriteAllText(file, "abs,lin,2,1,Hz,dBm,\nupper,2\n25e6,2,\n35e6,4.5,\n");
            Assert.Equal(SetVal.OK, table.LoadTable(file));
            table.Enabled.Value = true;
            string log = "";
            using (ITraceCorrector corrector = corrections.GetTraceCorrector())
            {
                // One corrector serves both passes. Each pass sets the interpolation first and
                // then corrects a fresh flat trace.
                foreach (TraceCorrectionInterpolationType interpolation in new[] { TraceCorrectionInterpolationType.Linear, TraceCorrectionInterpolationType.Logarithmic })
                {
                    table.Interpolation.Value = interpolation;
                    FloatArray trace = new FloatArray(3);
                    trace.AddRange(new float[] { 0, 0, 0 });
                    // Three points from 25 to 35 MHz put trace[1] at 30 MHz. Linear gives 2 + 2.5
                    // × (30−25)/(35−25) = 3.25. Logarithmic gives 2 + 2.5 × ln(30/25)/ln(35/25) ≈
                    // 2 + 2.5 × 0.542 ≈ 3.35.
                    corrector.Correct(trace, UnitsType.dBm, 25e6, 35e6);
                    log += interpolation + " " + trace[1].ToString("0.00") + ";";
                }
            }
            // Both results go into one string, so a failure message shows the value from each
            // pass.
            Assert.True(log == "Linear 3.25;Logarithmic 3.35;", log);
        }

        /// <summary>
        /// A table of 0, 1, 2 and 3 dB at 10, 20, 30 and 40 MHz, denser than a 3-point trace from 0 to 40 MHz:
        /// the trace gets 0, 1 and 3 dB, the last point on the table's last entry.
        /// </summary>
        [Fact]
        public void LossTableDenserThanTheTraceAddsEachPointsOwnSegment()
        {
            ExternalCorrectionsCells corrections = new ExternalCorrectionsCells(new InstrumentStateDatabase(null), "extCorr", null);
            ICorrectionTable table = corrections.CorrectionTables[0];
            string file = Path.Combine(Path.GetTempPath(), "lancer-loss-dense.csv");
            File.WriteAllText(file, "abs,lin,2,1,Hz,dBm,\nupper,4\n10e6,0,\n20e6,1,\n30e6,2,\n40e6,3,\n");
            Assert.Equal(SetVal.OK, table.LoadTable(file));
            table.Enabled.Value = true;
            FloatArray trace = new FloatArray(3);
            trace.AddRange(new float[] { 0, 0, 0 });
            using (ITraceCorrector corrector = corrections.GetTraceCorrector())
            {
                // The 30 MHz entry's 2 dB shows in no point. With the points 20 MHz apart, each
                // takes the table value at its own frequency and not an average over the 20 MHz it
                // covers.
                corrector.Correct(trace, UnitsType.dBm, 0, 40e6);
            }
            Assert.Equal(new float[] { 0, 1, 3 }, trace.ToArray());
        }

        [Fact]
        public void SearchPanelMaskMatchesTheToneAboveItTakesTheActionsAndAMaskAboveTheToneMatchesNothing()
        {
            // The job logs the match frequencies, which of the three files exist and Run after the
            // -30 dBm mask, then the match count and Run after the 0 dBm mask.
            string log = AcquisitionTests.WithScope<SearchPanelJob>();
            Assert.True(log == "matches at 21 MHz;data, trace, picture True,True,True;run False;mask above the tone: matches 0, run True", log);
        }

        /// <summary>
        /// Save data, Save trace and Stop set by a client other than the window (none has read the data formats),
        /// on a match of Trace 1 after a result with no match list: the data and the trace are saved and the run stops.
        /// </summary>
        [Fact]
        public void SearchActionsSetWithoutTheWindowSaveDataAndTraceAndStopPastAResultWithNoMatchList()
        {
            // The "actions" argument makes the job skip the panel's checkboxes and call
            // SearchActionsCell.PerformActions itself.
            string log = AcquisitionTests.WithScope<SearchPanelJob>("actions");
            Assert.True(log == "data, trace True,True;run False", log);
        }

        [Fact]
        public void WindowPictureSavesAsPng()
        {
            string log = ProgramRunner.Start<PictureJob>();
            Assert.True(log == "png True", log);
        }

        [Fact]
        public void EachTriggerSavesAPictureUpToTheMaximumCount()
        {
            // The expected counts are 1, 2 and 2: the third trigger saves nothing because MaxSaves
            // is 2.
            string log = ProgramRunner.Start<SaveOnTriggerJob>();
            Assert.True(log == "saved 1;saved 2;saved 2", log);
        }

        [Fact]
        public void MarkerTableListsTheEnabledMarkersOfTheDisplay()
        {
            // The compare is order-sensitive, so MR must be listed before M1.
            string log = ProgramRunner.Start<MarkerTableJob>();
            Assert.True(log == "MR,M1", log);
        }

        [Fact]
        public void SpanChangeReanalysesTheRecalledRecord()
        {
            // Width is the trace's x range rounded to MHz: 2 at the recall's span, then 4 after
            // Span is set to 4 MHz on the same record.
            string log = RecallJob.Run("span");
            Assert.True(log == "width 2;width 4", log);
        }

        [Fact]
        public void SavedAcquisitionDataRecallsToTheSameSamplesAndRecallRunsTheDisplays()
        {
            string log = RecallJob.Run("saveas");
            // The saved file must hold the same volts within 1e-6. Recalling the tone 250 kHz
            // below and then the saved file moves the peak to -250 kHz and back to 500 kHz.
            Assert.True(log == "same True;peak -250;peak 500", log);
        }

        [Fact]
        public void SavedTraceRecallsAsTheRecalledTraceWithTheTonesPeak()
        {
            string log = RecallJob.Run("trace");
            // The peak is -250 after another tone is recalled. Naming the saved trace file as
            // Trace 1's source then brings back the 500 kHz peak at -10 dBm, with TraceContent
            // reading RestoreFromFile.
            Assert.True(log == "peak -250;RestoreFromFile peak 500 dBm -10", log);
        }

        [Fact]
        public void SavedTraceNamedAsTrace2sRecalledTraceIsDrawnAsTrace2()
        {
            // Two program runs share the trace file: "savetrace" writes it in the first run, and
            // "trace2" loads it into Trace 2 in the second while Trace 1 keeps the other tone's
            // -250 kHz peak.
            string log = RecallJob.Run("savetrace") + RecallJob.Run("trace2");
            Assert.True(log == "trace 2 drawn at 500 kHz -10 dBm;trace 1 -250", log);
        }

        [Fact]
        public void AcquisitionDataExportsAsCsvAndMatHoldTheRecordsSamples()
        {
            string log = RecallJob.Run("export");
            // Each export is read back and must equal the .tiq samples within 1e-6.
            Assert.True(log == "csv True;mat True", log);
        }

        [Fact]
        public void HistoryKeepsTheRecordsAndReplaysSelectsStepsStopsAndDeletes()
        {
            string log = RecallJob.Run("history");
            // Three records at -500, 0 and +500 kHz: replaying the first shows -500, the next 0,
            // and all of them ends on the last at 500. Stop ends reanalysis and Clear leaves 0
            // records.
            Assert.True(log == "acquisitions 3;first -500;next 0;all 500;stopped True;deleted 0", log);
        }

        [Fact]
        public void TenDbGainTableRaisesTheRecalledTonesPeakByTenDb()
        {
            string log = RecallJob.Run("gain");
            // The tone reads -10 dBm before the table and 0 dBm once the 10 dB gain table is
            // loaded and enabled.
            Assert.True(log == "dBm -10;dBm 0", log);
        }

        [Fact]
        public void ResultsExportAsCsv()
        {
            // Writes the recording that the job later recalls under the same "export" name.
            AnalogDemodTests.Write("export", 25e3, 0, 10);
            string log = ProgramRunner.Start<ResultsExportJob>();
            Assert.True(log == "results True;kHz 25", log);
        }

        /// <summary>
        /// A measurement's results as its export reads them: an empty spectrogram, then one as the spectrogram
        /// cell writes it (RefTimestamp before Lines), each followed by a scalar result: both results are in the CSV.
        /// </summary>
        [Fact]
        public void ResultsAfterASpectrogramExportAsCsv()
        {
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(new StringReader("<CompositeCell name=\"meas\"><SpectrogramResult name=\"empty\"/>"
                + "<ScalarResult name=\"a\"><Value>1</Value><Units>Hz</Units></ScalarResult><SpectrogramResult name=\"ogram\"><RefTimestamp>0</RefTimestamp><Lines/></SpectrogramResult>"
                + "<ScalarResult name=\"b\"><Value>2</Value><Units>Hz</Units></ScalarResult></CompositeCell>"));
            // Places the reader on the CompositeCell element, where ExportResultsCSV starts
            // reading.
            reader.MoveToContent();
            ExportResultsCSV csv = new ExportResultsCSV(reader);
            Assert.True(csv.Transform());
            // Only the scalars become rows. Each row is name, value and units followed by two
            // empty fields, and the section ends with a blank line.
            Assert.Equal("[Results]\na,1,Hz,,\nb,2,Hz,,\n\n", System.Text.Encoding.ASCII.GetString(csv.Exported));
        }

        [Fact]
        public void FrequencyVsTimeOpenedAgainAfterARecallAnalysesTheRecordAtOnceAndFollowsTheFrequency()
        {
            string log = AcquisitionTests.WithScope<VsTimeRecallJob>();
            // The values are -100 at 21.1 MHz, 200 at 20.8 MHz and -200 at 21.2 MHz: the 21 MHz
            // tone's offset from each measurement frequency.
            Assert.True(log == "kHz -100;kHz 200;kHz -200", log);
        }

        [Fact]
        public void FrequencyVsTimeStoppedBeforeARecordAtItsFrequencyAnalysesARecallWhenOpenedAgain()
        {
            string log = AcquisitionTests.WithScope<VsTimeRecallJob>("stopped");
            // The expected values are the same as the previous test's; the "stopped" argument
            // turns Run off before the frequency and bandwidth are entered.
            Assert.True(log == "kHz -100;kHz 200;kHz -200", log);
        }

        /// <summary>
        /// Depth-first search for the first control of the type, the parent itself included; it
        /// returns null if none is found. Select is lazy, so FirstOrDefault stops descending once a
        /// match is found.
        /// </summary>
        internal static Control Find(Control parent, System.Type type)
        {
            return type.IsInstanceOfType(parent) ? parent : parent.Controls.Cast<Control>().Select(c => Find(c, type)).FirstOrDefault(c => c != null);
        }
    }

    /// <summary>
    /// File > Save As results, as the window's Save does it, with an FM display on a recalled
    /// carrier 25 kHz above the measurement frequency (10 kHz deviation): its scalar results,
    /// the carrier's offset among them, are in the CSV file.
    /// </summary>
    public class ResultsExportJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            // AddAndRecall returns the FM measurement on the recording; only its results are kept.
            IAnalogDemodVsTimeResults fm = AddAndRecall<IAnalogDemodVsTimeMeasurement>(analysis, "fmDemod", AnalogDemodTests.Tiq("export"), AnalogDemodTests.Cf, 1e6).Results;
            // All three parameters change in one transaction, so the analysis gets the new
            // frequency and the fixed 20 ms length together.
            using (m_system.ISDB.BeginTransaction())
            {
                ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
                parameters.MeasurementFrequency.Value = AnalogDemodTests.Cf;
                parameters.AnalysisTiming.LengthRequested.Auto = false;
                parameters.AnalysisTiming.LengthRequested.Value = 20e-3;
            }
            // Waits for an offset value and a pulse result covering more than 19 ms, so the
            // results come from an analysis at the new 20 ms length.
            Wait(() => fm.FrequencyOffsetOut.NewValueCount > 0 && fm.PkPls.TimeSpan.Length > 19e-3);
            string results = Path.Combine(Path.GetTempPath(), "lancer-results.csv");
            // SaveSubset.Result with ExportFormat.CSV writes this analysis's results to the file.
            m_system.Export(results, SaveSubset.Result, ExportFormat.CSV, analysis.ID);
            string[] lines = File.ReadAllLines(results);
            Log("results " + lines.Contains("[Results]"));
            string offset = lines.FirstOrDefault(l => l.StartsWith("frequencyOffsetOut,"));
            // The second CSV field is the offset in Hz: 25000 rounds to 25. The log shows "none"
            // if no row starts with frequencyOffsetOut.
            Log("kHz " + (offset == null ? "none" : Math.Round(double.Parse(offset.Split(',')[1]) / 1e3).ToString()));
        }
    }

    /// <summary>
    /// Tools > Search... as its controls set it, on the Spectrum display of the stand-in scope's
    /// 21 MHz tone (-10 dBm): Trace 1 chosen in Search in, a flat upper mask loaded from CSV and
    /// applied by the mask editor's Load and Apply (the panel's TableHelper), the actions and
    /// Enable Search ticked, then Run as the Run button sets it; first a mask at -30 dBm, then
    /// one at 0 dBm.
    /// </summary>
    public class SearchPanelJob : ProgramRunner
    {
        /// <summary>
        /// The window's search control panel. Field and Mask read its non-public members through
        /// it, so it must be found before either is called.
        /// </summary>
        private Control m_panel;

        protected override void Job(IAnalysis analysis)
        {
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            using (m_system.ISDB.BeginTransaction())
            {
                // Adds the Spectrum display (specan, index 0) and centres it on
                // AcquisitionTests.Center in one transaction.
                m_system.AnalysisChains.GetAnalysisChain(analysis.ID).RequestAddMeasurementView(MeasurementViewParser.MeasurementViewIdentifier("specan", 0), false);
                parameters.SpectrumCenterFrequency.Value = AcquisitionTests.Center;
            }
            ISearchSystem search = parameters.SearchSystem;
            ISearchActions actions = search.SearchActions;
            // Retried until the panel exists and its Search in list offers Trace 1; both lookups
            // run on the UI thread.
            Wait(() => OnWindow(() =>
            {
                m_panel = DataJobsTests.Find(HISubsystem.MainWindow, typeof(AnalysisWindow).Assembly.GetType("Zalrotor.RF.RSA.HI.SearchControlPanel"));
                ComboBox source = Field<ComboBox>("comboBoxSource");
                source.SelectedItem = source.Items.Cast<object>().FirstOrDefault(i => i.ToString() == "Trace 1: Trace 1");
                return source.SelectedItem != null;
            }));
            // The names the data, trace and picture saves will use. The order matters because
            // Actions checks only the first two.
            string[] files = { FileNames.GenerateSaveFilename(analysis.ID, null, null, actions.AvailableSaveDataFormats[0], false),
                FileNames.GenerateSaveFilename(analysis.ID, "specan", null, m_system.Analyses.GetSaveTraceFileExtension(analysis.ID, "specan"), false),
                FileNames.GenerateSaveFilename(analysis.ID, null, null, actions.SavePictureFormat.Value.ToString(), false) };
            // Deleted first, so File.Exists afterwards shows only this run's saves.
            Array.ForEach(files, File.Delete);
            if (Argument == "actions")
            {
                Actions(analysis, search, files);
                return;
            }
            OnWindow(() =>
            {
                // The -30 dBm mask lies below the -10 dBm tone, so the tone matches.
                Mask(search, -30);
                // The checkboxes are set by field name. Stop is among them, and it is what turns
                // Run off after the match.
                foreach (string box in new[] { "pcbSaveData", "pcbSaveTrace", "pcbSavePicture", "pcbStop", "pcbSearchEnabled" })
                {
                    Field<CheckBox>(box).Checked = true;
                }
                return true;
            });
            parameters.Run.Value = true;
            // Run going false shows that the Stop action ran.
            Wait(() => !parameters.Run.Value);
            // Each match's Begin, rounded to MHz; Distinct collapses the repeats over all results
            // to one value, 21.
            Log("matches at " + string.Join(",", search.CurrentSearch.LatestSearchResults.SelectMany(r => r.Matches).Select(m => Math.Round(m.Begin / 1e6)).Distinct()) + " MHz");
            Log("data, trace, picture " + string.Join(",", files.Select(File.Exists)));
            Log("run " + parameters.Run.Value);
            // The 0 dBm mask lies above the tone, so nothing matches and Stop never fires. The
            // wait below therefore polls the results, not Run, and Run is set false at the end.
            OnWindow(() => Mask(search, 0));
            parameters.Run.Value = true;
            Wait(() => search.CurrentSearch.LatestSearchResults.All(r => r.Matches.Length == 0));
            Log("mask above the tone: matches " + search.CurrentSearch.LatestSearchResults.Sum(r => r.Matches.Length) + ", run " + parameters.Run.Value);
            parameters.Run.Value = false;
        }

        /// <summary>
        /// The search actions cell as the search system makes it, its actions set as a remote client sets them,
        /// given a result of Trace 1 with no match list, then one with a match, while running.
        /// </summary>
        private void Actions(IAnalysis analysis, ISearchSystem search, string[] files)
        {
            // A new cell on the program's ISDB, separate from the one the panel uses. SavePicture
            // stays off, so only the data and trace files are checked.
            SearchActionsCell actions = new SearchActionsCell((InstrumentStateDatabase)m_system.ISDB, "srchActions", analysis.ID);
            actions.SaveData.Value = actions.SaveTrace.Value = actions.Stop.Value = true;
            // The Spectrum display's Trace 1, the same source the panel's Search in selects.
            ResultLimitInformation trace = search.Sources.First(s => s.MeasurementId == "specan" && s.Name == "Trace 1");
            SearchResult match = new SearchResult(trace);
            // A single-frequency match at AcquisitionTests.Tone.
            match.AddContext(new SearchContext("match", AcquisitionTests.Tone, AcquisitionTests.Tone, new TimeStamp(true), new TimeStamp(true)));
            analysis.SystemParameters.Run.Value = true;
            // Waits for a complete Trace 1, so there is a trace to save while running.
            Wait(() => Whole(((ISpectrumAnalyzerMeasurement)((IAnalysisInternal)analysis).GetMeasurement("specan")).Results.Trace1));
            // The null-match result comes first: the actions must still run for the match that
            // follows it.
            actions.PerformActions(new ISearchResult[] { new NoMatchList(trace), match });
            Log("data, trace " + string.Join(",", files.Take(2).Select(File.Exists)));
            Log("run " + analysis.SystemParameters.Run.Value);
        }

        /// <summary>A search result whose match list is null.</summary>
        private class NoMatchList : ISearchResult
        {
            private readonly ResultLimitInformation m_source;
            public NoMatchList(ResultLimitInformation source) { m_source = source; }
            /// <summary>
            /// Returns null rather than an empty array; Identifier and CompareTo return fixed
            /// values.
            /// </summary>
            public ISearchContext[] Matches { get { return null; } }
            public ResultLimitInformation Source { get { return m_source; } }
            public int Identifier { get { return 0; } }
            public int CompareTo(ISearchResult other) { return 0; }
        }

        /// <summary>
        /// Reads a non-public instance field of the panel by name. If the name is wrong, GetField
        /// returns null and this call throws.
        /// </summary>
        private T Field<T>(string name)
        {
            return (T)m_panel.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_panel);
        }

        /// <summary>
        /// Runs the delegate on the main window's UI thread through Control.Invoke and unboxes the
        /// bool it returns, so Wait can poll it.
        /// </summary>
        private static bool OnWindow(Func<bool> action)
        {
            return (bool)HISubsystem.MainWindow.Invoke(action);
        }

        /// <summary>The mask editor's Load of a flat upper mask at the level, then its Apply.</summary>
        private bool Mask(ISearchSystem search, int dBm)
        {
            // The limit of the current search's first node, used as a limit mask.
            ILimitMask mask = (ILimitMask)search.CurrentSearch.Nodes[0].SearchOperation.LimitObject.LimitValue;
            // TableHelper and MaskTableInformation are the panel's non-public nested types,
            // created through reflection with the mask as the constructor argument.
            object helper = Activator.CreateInstance(m_panel.GetType().GetNestedType("TableHelper", BindingFlags.NonPublic), mask);
            object[] load = { Path.Combine(Path.GetTempPath(), "lancer-mask.csv"), Activator.CreateInstance(m_panel.GetType().GetNestedType("MaskTableInformation", BindingFlags.NonPublic), mask), null };
            // A flat upper mask: two points, at 0 Hz and 6 GHz, both at the given level.
            File.WriteAllText((string)load[0], "abs,2,1,Hz,dBm,\nupper,2\n0," + dBm + ",\n6e9," + dBm + ",\n");
            // The third argument starts null. MethodInfo.Invoke copies ref and out results back
            // into the argument array, so load[2] then holds whatever Load produced, and Apply
            // receives it.
            helper.GetType().GetMethod("Load").Invoke(helper, load);
            helper.GetType().GetMethod("Apply").Invoke(helper, new[] { load[2] });
            // Always true, so it fits OnWindow's Func<bool>.
            return true;
        }
    }

    /// <summary>File > Save As picture: the system's screen export calls the window's capture.</summary>
    public class PictureJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            string png = Path.Combine(Path.GetTempPath(), "lancer-window.png");
            // Deleted first, so a picture left by an earlier run can't pass.
            File.Delete(png);
            m_system.Export(png, SaveSubset.Screen, ExportFormat.TXT, analysis.ID);
            using (Image image = Image.FromFile(png))
            {
                // The picture must be PNG and exactly the main window's size.
                Log("png " + (image.RawFormat.Equals(ImageFormat.Png) && image.Size == HISubsystem.MainWindow.Size));
            }
        }
    }

    /// <summary>A trigger client of the save-on-trigger cell: three triggers, at most two pictures.</summary>
    public class SaveOnTriggerJob : ProgramRunner, ISaveOnTriggerClient
    {
        /// <summary>
        /// Signalled by ActionComplete; each loop pass waits on it for up to 10 s.
        /// </summary>
        private AutoResetEvent m_complete = new AutoResetEvent(false);

        /// <summary>
        /// Stays null until the cell gives it a value; Job calls it as a trigger once SetClient has
        /// run.
        /// </summary>
        public MethodInvoker PerformActionDelegate { private get; set; }
        /// <summary>
        /// Both answers are yes, so MaxSaves alone limits how many pictures are saved.
        /// </summary>
        public bool ShouldSaveData(string fileExtension) { return true; }
        public bool ShouldSavePicture(ImageFileFormat format) { return true; }
        public void ActionComplete() { m_complete.Set(); }

        protected override void Job(IAnalysis analysis)
        {
            DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lancer-save-on-trigger"));
            Array.ForEach(dir.GetFiles(), f => f.Delete());
            // Saving once there makes it the folder of the generated names.
            m_system.Export(Path.Combine(dir.FullName, "first.png"), SaveSubset.Screen, ExportFormat.TXT, analysis.ID);
            // A new cell on the program's ISDB, disposed at the end of Job.
            SaveOnTriggerCell cell = new SaveOnTriggerCell((InstrumentStateDatabase)m_system.ISDB, "saveOnTrigger");
            cell.SetClient(this);
            cell.AnalysisId = analysis.ID;
            cell.SavePicture.Value = true;
            cell.MaxSaves.Value = 2;
            for (int i = 0; i < 3; i++)
            {
                PerformActionDelegate();
                // WaitOne returns false after 10 s without ActionComplete; the count is logged
                // either way.
                m_complete.WaitOne(10000);
                // Minus one for first.png.
                Log("saved " + (dir.GetFiles().Length - 1));
            }
            cell.Dispose();
        }
    }

    /// <summary>Two markers on: the marker table of the window lists them.</summary>
    public class MarkerTableJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            IMarkers markers = ((ILancerAnalysisParameters)analysis.SystemParameters).Markers;
            markers.EnableNextMarker();
            markers.EnableNextMarker();
            // Gives the window time to show the markers before the list is read.
            Thread.Sleep(1000);
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                // The list view is found by type and read on the UI thread.
                ListView list = (ListView)DataJobsTests.Find(HISubsystem.MainWindow, typeof(MarkerListView));
                Log(string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.Text)));
            });
        }
    }

    /// <summary>
    /// Recalls a tone 500 kHz above 20 MHz at -10 dBm into the Spectrum display, then runs the
    /// job of the argument on the recalled data.
    /// </summary>
    public class RecallJob : ProgramRunner
    {
        /// <summary>
        /// A 20 MHz centre and a 6.25 MHz sampling rate, shared by every file this class writes.
        /// </summary>
        internal const double Cf = 20e6, Fs = 6.25e6;
        /// <summary>
        /// One path, rewritten by Run before each program start.
        /// </summary>
        internal static readonly string Tiq = Path.Combine(Path.GetTempPath(), "lancer-datajobs.tiq");
        /// <summary>
        /// Shared between the "savetrace" and "trace2" runs, so the file outlives one program
        /// start.
        /// </summary>
        private static readonly string SavedTrace = Path.Combine(Path.GetTempPath(), "lancer-trace2.Specan");

        /// <summary>
        /// Writes the recording the job recalls, then starts the program with the job name as its
        /// argument. "history" gets three records at -500, 0 and +500 kHz; every other job gets one
        /// 100000-sample tone 500 kHz above the centre.
        /// </summary>
        internal static string Run(string job)
        {
            if (job == "history")
            {
                WriteFrames(Tiq, -0.5e6, 0, 0.5e6);
            }
            else
            {
                double[] i, q;
                Tone(0.5e6, 0, 100000, out i, out q);
                WriteTiq(Tiq, Cf, Fs, i, q);
            }
            return Start<RecallJob>(job);
        }

        /// <summary>
        /// A complex tone of amplitude 0.1 at offset Hz from the centre, with sample n at phase
        /// 2π·offset/Fs·n. For example, 0.5 MHz at 6.25 MHz is 0.08 cycle per sample, 12.5 samples
        /// per cycle. first starts the phase at a later sample index.
        /// </summary>
        private static void Tone(double offset, int first, int count, out double[] i, out double[] q)
        {
            i = new double[count];
            q = new double[count];
            for (int k = 0; k < count; k++)
            {
                i[k] = 0.1 * Math.Cos(2 * Math.PI * offset / Fs * (first + k));
                q[k] = 0.1 * Math.Sin(2 * Math.PI * offset / Fs * (first + k));
            }
        }

        /// <summary>A .tiq holding one data set (acquisition) of 40000 samples per tone offset, as WriteTiq writes one.</summary>
        private static void WriteFrames(string path, params double[] offsets)
        {
            using (RSA6100DataFile file = new RSA6100DataFile())
            {
                // The same header fields as WriteTiq, but Source and AcquisitionBandwidth get real
                // values and there is one data set per offset.
                file.OpenWrite(path, DataFile.SaveFormat.Internal);
                DataSetsHeader header = file.GetDataSetsHeader(0);
                header.Version = "0.2";
                header.SamplingFrequency = Fs;
                header.NumberSamples = 40000;
                header.SampleType = DataSamplesType.IQ;
                header.NumberFormat = DataNumberFormat.Int32;
                // 1e-7 V per count: an amplitude of 0.1 becomes 1000000 counts, well inside Int32.
                header.Scaling = 1e-7;
                header.ProductSpecificIdentifer = "Test";
                header.AddProductSpecificElement("Frequency", Cf, Units.Hz);
                header.AddProductSpecificElement("ReferenceLevel", 0.0, Units.dBm);
                header.AddProductSpecificElement("Source", "Zalrotor.RF.Lancer.Sources.RFInputSource", Units.None);
                // 6.25 MHz / 1.25 = 5 MHz.
                header.AddProductSpecificElement("AcquisitionBandwidth", Fs / 1.25, Units.Hz);
                foreach (string name in new string[] { "SerialNumber", "FirmwareVersion", "OptionKey", "MaxBoardSpan", "MaxBoardSamplingFrequency", "MaxSpan", "HighResolutionMode", "PreAcquisitionLength", "PostAcquisitionLength", "RFAttenuation", "DitherOn", "Preamp", "TriggerOutputOffset", "Status" })
                {
                    header.AddProductSpecificElement(name, "0", Units.None);
                }
                // One data set header per offset, in the same order as the samples written below.
                for (int f = 0; f < offsets.Length; f++)
                {
                    header.AddDataSet(new DataSetHeader(0M, f * 0.01M, -1, -1, 0));
                }
                // Samples are written in the order of the offsets, so data set k holds offset k.
                foreach (double offset in offsets)
                {
                    double[] i, q;
                    Tone(offset, 0, 40000, out i, out q);
                    int[] iq = new int[2 * i.Length];
                    for (int k = 0; k < i.Length; k++)
                    {
                        // Volts divided by the 1e-7 scaling and rounded to the nearest count.
                        iq[2 * k] = (int)Math.Round(i[k] / 1e-7);
                        iq[2 * k + 1] = (int)Math.Round(q[k] / 1e-7);
                    }
                    file.WriteSamples(iq, 0, iq.Length);
                }
            }
        }

        protected override void Job(IAnalysis analysis)
        {
            // The Spectrum display recalls the Tiq file written by Run; 2e6 matches the 2 MHz
            // width that the span job logs first.
            ISpectrumAnalyzerMeasurement specan = AddAndRecall<ISpectrumAnalyzerMeasurement>(analysis, "specan", Tiq, Cf, 2e6);
            IWaveformResult trace = specan.Results.Trace1;
            // If no trace arrives within Wait's time, the job ends with an empty log, which fails
            // the caller's compare.
            if (!Wait(() => trace.Count > 0))
            {
                return;
            }
            switch (Argument)
            {
                // Width is 2 for the recall's span, then 4 once the 4 MHz span is applied to the
                // same record.
                case "span":
                    Log("width " + Width(trace));
                    using (m_system.ISDB.BeginTransaction())
                    {
                        specan.Parameters.Span.Value = 4e6;
                    }
                    Wait(() => Width(trace) == 4);
                    Log("width " + Width(trace));
                    break;
                case "saveas":
                    // File > Save As acquisition data, then File > Recall of another tone and of
                    // the saved file, as the window does them.
                    string saved = Path.Combine(Path.GetTempPath(), "lancer-saved.tiq");
                    // Save runs on the UI thread; the empty array passes no recordset range.
                    OnWindow(() => SaveDataForm.Save(HISubsystem.MainWindow, saved, true, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0]));
                    double[] a = Volts(Tiq), b = Volts(saved);
                    // The saved file's volts must equal the recalled file's, sample for sample,
                    // within 1e-6.
                    Log("same " + (a.Length == b.Length && a.Zip(b, (x, y) => Math.Abs(x - y)).Max() < 1e-6));
                    foreach (string file in new[] { Other(), saved })
                    {
                        // Each recall is awaited as a change of peak: -250 after Other, then 500
                        // after the saved file.
                        double before = Peak(trace);
                        OnWindow(() => SaveDataForm.Restore(HISubsystem.MainWindow, file, false, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0]));
                        Wait(() => Peak(trace) != before);
                        Log("peak " + Peak(trace));
                    }
                    break;
                case "trace":
                    // Trace 1's panel: Save Trace As, then (another tone recalled) the trace file
                    // named as its recalled trace.
                    ISavableTraceParameters trace1 = specan.Parameters.Traces.Trace1;
                    // The saved trace must hold the 500 kHz peak.
                    Wait(() => Peak(trace) == 500);
                    // The file takes the trace's own save extension.
                    string traceFile = Path.Combine(Path.GetTempPath(), "lancer-trace." + trace1.SaveFileExtension);
                    m_system.Save(traceFile, SaveSubset.SelectedTrace, null);
                    // Recalling Other moves the live peak to -250 kHz.
                    m_system.RestoreData(Other(), false, true, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0]);
                    Wait(() => Peak(trace) == -250);
                    Log("peak " + Peak(trace));
                    using (m_system.ISDB.BeginTransaction())
                    {
                        // Naming the saved file as Trace 1's source brings back its 500 kHz peak
                        // over the live -250 kHz tone.
                        trace1.SourceFilename.Value = traceFile;
                    }
                    Wait(() => Peak(trace) == 500);
                    // Later results leave the recalled trace as it is.
                    Thread.Sleep(1000);
                    // Logs TraceContent, the peak's offset in kHz and its level rounded to dBm.
                    Log(trace1.TraceContent.Value + " peak " + Peak(trace) + " dBm " + Math.Round(Max(trace).yMaximum));
                    break;
                case "savetrace":
                    // File > Save As trace.
                    Wait(() => Peak(trace) == 500);
                    // Deleted so that the "trace2" run can only find this run's save.
                    File.Delete(SavedTrace);
                    SaveAs(SavedTrace, SaveAction.SaveTrace);
                    break;
                case "trace2":
                    // A later session: another tone recalled, then Trace 2's panel names the trace
                    // file as its recalled trace and Show is ticked.
                    m_system.RestoreData(Other(), false, true, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0]);
                    Wait(() => Peak(trace) == -250);
                    ISavableTraceParameters trace2 = specan.Parameters.Traces.Trace2;
                    using (m_system.ISDB.BeginTransaction())
                    {
                        // The source is set and Show is ticked in separate transactions, the
                        // source first.
                        trace2.SourceFilename.Value = SavedTrace;
                    }
                    using (m_system.ISDB.BeginTransaction())
                    {
                        trace2.Enable.Value = true;
                    }
                    // Its highest ink right of the centre (its legend is at the left).
                    PointF top = PointF.Empty;
                    // The ink point with the greatest Y to the right of the 20 MHz centre; retried
                    // until one exists.
                    Wait(() => (top = Drawn("specan", TraceInk(p => p.Trace2)).Where(p => p.X > Cf).OrderBy(p => p.Y).LastOrDefault()) != PointF.Empty);
                    // X is in Hz: 20.5 MHz gives round(500000 / 1e4) × 10 = 500 kHz, so the value
                    // is rounded to 10 kHz. Y is in dBm.
                    Log("trace 2 drawn at " + Math.Round((top.X - Cf) / 1e4) * 10 + " kHz " + Math.Round(top.Y) + " dBm");
                    Log("trace 1 " + Peak(trace));
                    break;
                case "export":
                    // File > Save As "Acquisition data export (CSV)", then "(MAT)".
                    double[] input = Volts(Tiq);
                    foreach (string format in new[] { "csv", "mat" })
                    {
                        string export = Path.Combine(Path.GetTempPath(), "lancer-export." + format);
                        File.Delete(export);
                        SaveAs(export, SaveAction.SaveAcquisitionDataExport);
                        // Csv and Mat flatten each file into I, Q pairs for the compare.
                        double[] samples = format == "csv" ? Csv(export) : Mat(export);
                        Log(format + " " + (samples.Length == input.Length && samples.Zip(input, (x, y) => Math.Abs(x - y)).Max() < 1e-6));
                    }
                    break;
                case "history":
                    // The selections and buttons of the acquisition history panel and replay bar.
                    IReAnalyze replay = (IReAnalyze)analysis.SystemParameters;
                    IProvideAcquisitionHistory history = analysis.SystemParameters.AcquisitionHistoryProvider;
                    Log("acquisitions " + history.NumberAcquisitions.Value);
                    // Trace 1 as Normal (its default is Min Hold), so a replay of all shows the last record.
                    using (m_system.ISDB.BeginTransaction())
                    {
                        specan.Parameters.Traces.Trace1.MultiTraceProcessing.Value = TraceProcessing.None;
                    }
                    replay.AcquisitionStart.Value = 1;
                    Replay(replay, ReanalysisSelection.FirstOfSelected, trace, -500);
                    Replay(replay, ReanalysisSelection.NextInSelected, trace, 0);
                    replay.SelectAll();
                    // SelectAll comes before AllOfSelected. With Normal processing the trace ends
                    // on the last record, at 500 kHz.
                    Replay(replay, ReanalysisSelection.AllOfSelected, trace, 500);
                    replay.Stop.Value = true;
                    // Logs whether Reanalysing went false within Wait's time.
                    Log("stopped " + Wait(() => !analysis.SystemParameters.Reanalysing.Value));
                    // Clear deletes every record, so 0 is expected.
                    history.Clear();
                    Log("deleted " + history.NumberAcquisitions.Value);
                    break;
                case "gain":
                    Log("dBm " + Math.Round(Max(trace).yMaximum));
                    ICorrectionTable table = ((ILancerAnalysisParameters)analysis.SystemParameters).ExternalCorrections.CorrectionTables[0];
                    string csv = Path.Combine(Path.GetTempPath(), "lancer-gain10.csv");
                    // A flat +10 dB from 1 to 30 MHz, covering the displayed 19 to 21 MHz.
                    File.WriteAllText(csv, "abs,lin,2,1,Hz,dBm,\nupper,2\n1e6,10,\n30e6,10,\n");
                    using (m_system.ISDB.BeginTransaction())
                    {
                        // The table is loaded and enabled in one transaction.
                        table.LoadTable(csv);
                        table.Enabled.Value = true;
                    }
                    // A value above -5 means the 10 dB has been added to the -10 dBm tone.
                    Wait(() => Max(trace).yMaximum > -5);
                    Log("dBm " + Math.Round(Max(trace).yMaximum));
                    break;
            }
        }

        /// <summary>
        /// Sets the selection and Start together, then waits for the expected peak and the end of
        /// reanalysis. It logs the shortened selection name: FirstOfSelected becomes first,
        /// NextInSelected next, AllOfSelected all.
        /// </summary>
        private void Replay(IReAnalyze replay, ReanalysisSelection what, IWaveformResult trace, double peak)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                replay.ReanalyseWhat.Value = what;
                replay.Start.Value = true;
            }
            // Both conditions are needed: the peak can match before reanalysis ends, or reanalysis
            // can end while the trace still holds an earlier peak.
            Wait(() => Peak(trace) == peak && !((IAnalysisParameters)replay).Reanalysing.Value);
            Log(what.ToString().Replace("InSelected", "").Replace("OfSelected", "").ToLower() + " " + Peak(trace));
        }

        /// <summary>A .tiq of a tone 250 kHz below the centre.</summary>
        private static string Other()
        {
            // 50000 samples, written again on every call.
            string other = Path.Combine(Path.GetTempPath(), "lancer-other.tiq");
            double[] i, q;
            Tone(-0.25e6, 0, 50000, out i, out q);
            WriteTiq(other, Cf, Fs, i, q);
            return other;
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it through Control.Invoke.
        /// </summary>
        private static void OnWindow(MethodInvoker action)
        {
            HISubsystem.MainWindow.Invoke(action);
        }

        /// <summary>File > Save As: what the menu's handler does with the file and type its dialog names.</summary>
        private static void SaveAs(string file, SaveAction action)
        {
            // AnalysisWindow's non-public Save(string, SaveAction), picked by its parameter types
            // and invoked on the UI thread.
            MethodInfo save = typeof(AnalysisWindow).GetMethod("Save", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string), typeof(SaveAction) }, null);
            OnWindow(() => save.Invoke(HISubsystem.MainWindow, new object[] { file, action }));
        }

        /// <summary>The I and Q values of a CSV export, as a spreadsheet reads them (after its name,value header lines).</summary>
        private static double[] Csv(string path)
        {
            return File.ReadAllLines(path).Select(l => l.Split(',')).Where(f => !char.IsLetter(f[0][0]))
                .SelectMany(f => f.Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture))).ToArray();
        }

        /// <summary>The I and Q values of the complex column Y of a MATLAB level-5 file (each matrix element read as its tags say).</summary>
        private static double[] Mat(string path)
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
            {
                // Data elements start after the 128-byte file header.
                r.BaseStream.Position = 128;
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    // Element tag: the type, then the byte size; end is where the next element
                    // starts.
                    r.ReadInt32();
                    long end = r.ReadInt32() + r.BaseStream.Position;
                    // Skips the array-flags tag and flags (16 bytes) and the dimensions tag (8
                    // bytes).
                    r.ReadBytes(16 + 8);
                    // The dimensions are rows, then columns; then come the name tag's type and the
                    // name's byte length.
                    int rows = r.ReadInt32();
                    r.ReadInt32();
                    r.ReadInt32();
                    int nameLength = r.ReadInt32();
                    // The name is padded to a multiple of 8 bytes: length 1 reads 8 chars, length
                    // 9 reads 16; trailing NULs are trimmed.
                    string name = new string(r.ReadChars((nameLength + 7) / 8 * 8)).TrimEnd('\0');
                    if (name == "Y")
                    {
                        double[][] parts = new double[2][];
                        for (int part = 0; part < 2; part++)
                        {
                            // Each part, real and then imaginary, is an 8-byte tag followed by
                            // rows doubles.
                            r.ReadBytes(8);
                            parts[part] = Enumerable.Range(0, rows).Select(k => r.ReadDouble()).ToArray();
                        }
                        // Interleaves the parts: even k takes real[k/2] and odd k takes
                        // imaginary[k/2], so rows 2 gives re0, im0, re1, im1.
                        return Enumerable.Range(0, 2 * rows).Select(k => parts[k % 2][k / 2]).ToArray();
                    }
                    // Any other array is skipped whole.
                    r.BaseStream.Position = end;
                }
            }
            // Empty when there is no array named Y, so the length compare fails.
            return new double[0];
        }

        /// <summary>
        /// Scans for the highest yMaximum; the strict &gt; keeps the first of equal peaks. trace[0]
        /// is read, so the trace must not be empty.
        /// </summary>
        private static WaveformPoint Max(IWaveformResult trace)
        {
            WaveformPoint peak = trace[0];
            for (int k = 1; k < trace.Count; k++)
            {
                if (trace[k].yMaximum > peak.yMaximum) peak = trace[k];
            }
            return peak;
        }

        /// <summary>The peak's offset from the centre, kHz.</summary>
        private static double Peak(IWaveformResult trace)
        {
            // x is in Hz: a peak at 20.5 MHz gives 500 and one at 19.75 MHz gives -250.
            return Math.Round((Max(trace).x - Cf) / 1e3);
        }

        /// <summary>
        /// Reads header 0's NumberSamples I/Q pairs, twice as many ints, and multiplies each by the
        /// header's Scaling.
        /// </summary>
        private static double[] Volts(string path)
        {
            using (RSA6100DataFile file = new RSA6100DataFile())
            {
                file.OpenRead(path);
                DataSetsHeader header = file.GetDataSetsHeader(0);
                int[] iq = new int[2 * header.NumberSamples];
                file.ReadSamples(iq, 0, iq.Length);
                return Array.ConvertAll(iq, v => v * header.Scaling);
            }
        }

        private static double Width(IWaveformResult trace)
        {
            // The first-to-last x span in MHz, rounded: 19 to 21 MHz gives 2.
            return Math.Round((trace[trace.Count - 1].x - trace[0].x) / 1e6);
        }
    }

    /// <summary>
    /// Frequency vs Time run on the scope's 21 MHz tone at 21.1 MHz, 1 MHz wide (with an argument, Run
    /// is turned off before these entries), and closed; File > Recall (data only) of the tone recorded at 20.9 MHz; Setup > Displays opens it again: its
    /// trace, the tone's offset from the measurement frequency (kHz), at once and after each Freq
    /// entered in its settings' Freq & BW.
    /// </summary>
    public class VsTimeRecallJob : WindowJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Display(analysis, true);
            IAcquisitionSourceInternal source = (IAcquisitionSourceInternal)Source();
            if (Argument != null)
            {
                // Run turned off before a record comes at the display's frequency, as on a slow machine.
                Wait(() => source.Running);
                // The click toggles Run off while the source runs.
                Click("menuRunRun_Click");
                Wait(() => !source.Running);
            }
            // 21.1 MHz and 1 MHz wide, so the 21 MHz tone lies inside.
            Enter("necMF", "21.1 MHz");
            Enter("necMBW", "1 MHz");
            // Without an argument, Run is stopped only after the entries.
            if (Argument == null)
            {
                Wait(() => source.Running);
                Click("menuRunRun_Click");
            }
            // Both paths end stopped before the display is closed.
            Wait(() => !source.Running);
            Display(analysis, false);
            string tiq = Path.Combine(Path.GetTempPath(), "lancer-vstime.tiq");
            // 100000 samples of a tone 0.1 MHz above the 20.9 MHz centre at 50 MHz sampling, which
            // puts it at 21.0 MHz.
            double[] i = new double[100000], q = new double[i.Length];
            for (int k = 0; k < i.Length; k++)
            {
                i[k] = 0.1 * Math.Cos(2 * Math.PI * 0.1e6 / 50e6 * k);
                q[k] = 0.1 * Math.Sin(2 * Math.PI * 0.1e6 / 50e6 * k);
            }
            WriteTiq(tiq, 20.9e6, 50e6, i, q);
            // The recall runs on the UI thread while the display is closed, so the display opens
            // again on this record.
            OnWindow(() => { SaveDataForm.Restore(HISubsystem.MainWindow, tiq, false, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0]); return true; });
            IWaveformResult trace = Display(analysis, true).Results.ResultTrace;
            // The trace average in kHz; the trace's y values are frequency offsets in Hz.
            Func<double> kHz = () => Math.Round(Enumerable.Range(0, trace.Count).Average(k => (double)trace[k].yMaximum) / 1e3);
            foreach (string freq in new[] { null, "20.8 MHz", "21.2 MHz" })
            {
                if (freq != null)
                {
                    Enter("necMF", freq);
                }
                // The tone's 21 MHz minus the measurement frequency: 21.1 gives -100, 20.8 gives
                // 200 and 21.2 gives -200 kHz.
                double expected = Math.Round((21e6 - ((ILancerAnalysisParameters)analysis.SystemParameters).MeasurementFrequency.Value) / 1e3);
                // Waits for a complete trace at the expected value. The log then shows what was
                // reached, even if the wait ended first.
                Wait(() => Whole(trace) && kHz() == expected, 10);
                Log("kHz " + (Whole(trace) ? kHz().ToString() : "none"));
            }
        }

        /// <summary>Setup > Displays with Frequency vs Time ticked or not; its measurement while open.</summary>
        private ISignalVsTimeMeasurement Display(IAnalysis analysis, bool open)
        {
            // Returns the measurement when opening and null when closing; the Wait ends once the
            // measurement's presence matches open.
            Click("menuSetupDisplays_Click");
            Answer(f => f is SelectDisplaysForm, f =>
            {
                CheckedListBox list = f.Controls.OfType<CheckedListBox>().Single();
                list.SetItemChecked(list.Items.IndexOf("Frequency vs Time"), open);
                Press(f, "OK");
            });
            ISignalVsTimeMeasurement measurement = null;
            Wait(() => ((measurement = ((IAnalysisInternal)analysis).GetMeasurement("frequencyVsTime") as ISignalVsTimeMeasurement) != null) == open);
            return measurement;
        }

        /// <summary>The text entered in the display's Settings, Freq & BW.</summary>
        private void Enter(string name, string text)
        {
            Control panel = null;
            Wait(() => (panel = OnWindow(() =>
            {
                // Settings is clicked only when it is unticked, so a second call does not close
                // the panel.
                CheckBox settings = WindowPanelTests.Field<CheckBox>(HISubsystem.MainWindow, "checkBoxSettings");
                if (!settings.Checked)
                {
                    WindowPanelTests.Click(settings);
                }
                return DataJobsTests.Find(HISubsystem.MainWindow, typeof(FrequencyAndBWControl));
            })) != null);
            OnWindow(() =>
            {
                NumericEntryControl entry = WindowPanelTests.Field<NumericEntryControl>(panel, name);
                entry.Text = text;
                // After Text is set, the value is committed through the control's non-public
                // Commit.
                typeof(NumericEntryControl).GetMethod("Commit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(entry, null);
                return true;
            });
        }
    }
}
