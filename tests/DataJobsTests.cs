using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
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
            ExternalCorrectionsCells corrections = new ExternalCorrectionsCells(new InstrumentStateDatabase(null), "extCorr", null);
            ICorrectionTable table = corrections.CorrectionTables[0];
            string file = Path.Combine(Path.GetTempPath(), "gain10.csv");
            File.WriteAllText(file, "abs,lin,2,1,Hz,dBm,\nupper,2\n1e9,10,\n3e9,10,\n");
            Assert.Equal(SetVal.OK, table.LoadTable(file));
            table.Enabled.Value = true;
            FloatArray trace = new FloatArray(5);
            trace.AddRange(new float[] { -50, -40, -30, -20, -10 });
            using (ITraceCorrector corrector = corrections.GetTraceCorrector())
            {
                corrector.Correct(trace, UnitsType.dBm, 1.5e9, 2.5e9);
            }
            Assert.Equal(new float[] { -40, -30, -20, -10, 0 }, trace.ToArray());
            string stored = Path.ChangeExtension(file, ".stored.csv");
            table.StoreTable(stored);
            Assert.Equal(new[] { 10.0, 10.0 }, Array.ConvertAll(table.Load(stored).Segments[0].Points, p => p.Val2));
        }

        [Fact]
        public void LimitMaskLoadedFromCsvFindsTheTracePointsAboveIt()
        {
            string log = ProgramRunner.Start<LimitMaskJob>();
            Assert.True(log == "above 2000000000,4000000000;picture True run False", log);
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
            string log = ProgramRunner.Start<SaveOnTriggerJob>();
            Assert.True(log == "saved 1;saved 2;saved 2", log);
        }

        [Fact]
        public void MarkerTableListsTheEnabledMarkersOfTheDisplay()
        {
            string log = ProgramRunner.Start<MarkerTableJob>();
            Assert.True(log == "MR,M1", log);
        }

        internal static Control Find(Control parent, System.Type type)
        {
            return type.IsInstanceOfType(parent) ? parent : parent.Controls.Cast<Control>().Select(c => Find(c, type)).FirstOrDefault(c => c != null);
        }
    }

    /// <summary>
    /// A known trace as the search source of the analysis; its node's mask loaded from CSV and
    /// applied as the search panel's table editor does (SearchControlPanel's TableHelper).
    /// </summary>
    public class LimitMaskJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            ExplicitXWaveform waveform = new ExplicitXWaveform(5, false);
            waveform.XUnitsInternal = UnitsType.Hz;
            waveform.YUnitsInternal = UnitsType.dBm;
            waveform.SetCount(5);
            float[] y = { -50, -20, -50, -10, -50 };
            for (int i = 0; i < 5; i++)
            {
                waveform.SetPoint(i, new WaveformPoint((i + 1) * 1e9, y[i], y[i]));
            }
            ResultLimitInformation info = new ResultLimitInformation("Spectrum", "Spectrum", 1, new DisplayAttributes("Trace 1"), ArrayLimitType.Mask, 0, 0, 0, null);
            WaveformCell trace = new WaveformCell((InstrumentStateDatabase)m_system.ISDB, "trace", new ExplicitXWaveform(5, false), MarkerX.Frequency, null, info);
            trace.SetValue(waveform, AcquisitionTimeSpan.InvalidTimeSpan);
            SearchSystemCell search = (SearchSystemCell)((ILancerAnalysisParameters)analysis.SystemParameters).SearchSystem;
            search.SetSources(new IResult[] { trace });
            ISearchNode node = search.CurrentSearch.AddNode(info, search.GetOperations(info)[0]);
            ILimitMask mask = (ILimitMask)node.SearchOperation.LimitObject.LimitValue;
            System.Type panel = typeof(AnalysisWindow).Assembly.GetType("Zalrotor.RF.RSA.HI.SearchControlPanel");
            object helper = Activator.CreateInstance(panel.GetNestedType("TableHelper", BindingFlags.NonPublic), mask);
            object[] load = { Path.Combine(Path.GetTempPath(), "mask.csv"), Activator.CreateInstance(panel.GetNestedType("MaskTableInformation", BindingFlags.NonPublic), mask), null };
            File.WriteAllText((string)load[0], "abs,2,1,Hz,dBm,\nupper,2\n0,-30,\n6e9,-30,\n");
            helper.GetType().GetMethod("Load").Invoke(helper, load);
            helper.GetType().GetMethod("Apply").Invoke(helper, new[] { load[2] });
            bool newResults;
            ISearchResult[] found = ((SearchDefinitionCell)search.CurrentSearch).Search(out newResults);
            Log("above " + string.Join(",", found.SelectMany(r => r.Matches).Select(m => m.Begin)));
            // On a match, the search actions save a picture, then stop.
            string picture = FileNames.GenerateSaveFilename(analysis.ID, null, null, search.SearchActions.SavePictureFormat.Value.ToString(), false);
            File.Delete(picture);
            analysis.SystemParameters.Run.Value = true;
            search.SearchActions.SavePicture.Value = true;
            search.SearchActions.Stop.Value = true;
            search.PerformMatchActions(found);
            Log("picture " + File.Exists(picture) + " run " + analysis.SystemParameters.Run.Value);
        }
    }

    /// <summary>File > Save As picture: the system's screen export calls the window's capture.</summary>
    public class PictureJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            string png = Path.Combine(Path.GetTempPath(), "lancer-window.png");
            File.Delete(png);
            m_system.Export(png, SaveSubset.Screen, ExportFormat.TXT, analysis.ID);
            using (Image image = Image.FromFile(png))
            {
                Log("png " + (image.RawFormat.Equals(ImageFormat.Png) && image.Size == HISubsystem.MainWindow.Size));
            }
        }
    }

    /// <summary>A trigger client of the save-on-trigger cell: three triggers, at most two pictures.</summary>
    public class SaveOnTriggerJob : ProgramRunner, ISaveOnTriggerClient
    {
        private AutoResetEvent m_complete = new AutoResetEvent(false);

        public MethodInvoker PerformActionDelegate { private get; set; }
        public bool ShouldSaveData(string fileExtension) { return true; }
        public bool ShouldSavePicture(ImageFileFormat format) { return true; }
        public void ActionComplete() { m_complete.Set(); }

        protected override void Job(IAnalysis analysis)
        {
            DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lancer-save-on-trigger"));
            Array.ForEach(dir.GetFiles(), f => f.Delete());
            // Saving once there makes it the folder of the generated names.
            m_system.Export(Path.Combine(dir.FullName, "first.png"), SaveSubset.Screen, ExportFormat.TXT, analysis.ID);
            SaveOnTriggerCell cell = new SaveOnTriggerCell((InstrumentStateDatabase)m_system.ISDB, "saveOnTrigger");
            cell.SetClient(this);
            cell.AnalysisId = analysis.ID;
            cell.SavePicture.Value = true;
            cell.MaxSaves.Value = 2;
            for (int i = 0; i < 3; i++)
            {
                PerformActionDelegate();
                m_complete.WaitOne(10000);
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
            Thread.Sleep(1000);
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                ListView list = (ListView)DataJobsTests.Find(HISubsystem.MainWindow, typeof(MarkerListView));
                Log(string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.Text)));
            });
        }
    }
}
