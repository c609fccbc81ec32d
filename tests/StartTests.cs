using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DigitizerSource;
using Zalrotor.RF.Lancer.GPRFAnalysis.CCDF;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// Setups through the window's File menu: settings and displays kept over File > Exit and a new
    /// start of the program, setups recalled with other displays, the settings exported as text, and
    /// an Exit while a Preset waits for its displays.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void SettingsAndDisplaysComeBackAfterExitAndARestart()
        {
            string log = AcquisitionTests.WithScope<PersistJob>("fresh");
            Assert.True(log == "set;shutdown;persist.xml", log);
            Stopwatch start = Stopwatch.StartNew();
            // The scope now serves 80 MS/s: the status bar shows its rate, not the one saved.
            log = AcquisitionTests.WithScope<PersistJob>(null, 80e6);
            // A start that waits out a failed restore takes a minute more.
            Assert.True(log == "specan,spectrogram;BWSamples,20000000,-7;Scope BW 40.000 MHz, Scope sample rate 80.000 MHz;shutdown;persist.xml" && start.Elapsed.TotalSeconds < 50, log + " " + start.Elapsed);
        }

        /// <summary>
        /// A start after File > Exit at CF 20 MHz, on an 80 MS/s scope now (the Spectrum's 40 MHz span
        /// is wider than it acquires at once): the toolbar Freq shows 20 MHz and the Spectrum the 12 MHz
        /// tone (Freq came up at 10 kHz, the Spectrum with "Can't get acquisition data record").
        /// </summary>
        [Fact]
        public void CentreKeptOverExitHoldsOnAScopeOfAnotherRate()
        {
            string log = AcquisitionTests.WithScope<PersistedCentreJob>("fresh");
            Assert.True(log == "shutdown;persist.xml", log);
            log = AcquisitionTests.WithScope<PersistedCentreJob>(null, 80e6, 12e6);
            Assert.True(log == "20 MHz;peak 12000 kHz;shutdown;persist.xml", log);
        }

        /// <summary>
        /// Spectrum and Amplitude vs Time at 20 MHz, All Auto, saved as a setup; then Acq BW 5 MHz set
        /// while a record is held, and the setup recalled: the acquisition is back at 40 MHz and the
        /// Spectrum shows the tone (it stayed at "Can't get acquisition data record").
        /// </summary>
        [Fact]
        public void SetupRecalledWhileRunningBringsItsAcquisitionBack()
        {
            string log = AcquisitionTests.WithScope<RecallRunningSetupJob>();
            Assert.True(log == "Acq BW: 40 MHz;running;peak 21000 kHz;shutdown;persist.xml", log);
        }

        /// <summary>
        /// Spectrum and Spectrogram at CF 22 MHz, running, saved with File > Save; Amplitude vs Time
        /// opened, the setup recalled: both displays' source proxies were saved at 22 MHz (the
        /// Spectrogram's kept the 40 MHz it was made with, and the recall set the source to it now and
        /// then: 2 to 42 MHz exceeds the scope's Nyquist) and the Spectrum shows the 21 MHz tone.
        /// </summary>
        [Fact]
        public void SetupOfSpectrumAndSpectrogramRecallsAtItsFreq()
        {
            string log = AcquisitionTests.WithScope<RecallSpectrogramSetupJob>();
            Assert.True(log == "proxies at 22 MHz, 22 MHz;peak 21000 kHz;Acq BW: 40 MHz;shutdown;persist.xml", log);
        }

        [Fact]
        public void RecalledSetupsGiveEachDisplayItsSettings()
        {
            string log = ProgramRunner.Start<RecallSetupJob>();
            Assert.True(log == "saved;A specan;B ccdf 0.0042;shutdown;persist.xml", log);
        }

        [Fact]
        public void TextExportListsTheDisplaysAndAcquisitionSettings()
        {
            string log = ProgramRunner.Start<ExportSetupJob>();
            Assert.True(log == "Spectrum;Spectrogram;[Measurement Settings];DigSource.acqSet.acqSpan;shutdown;persist.xml", log);
        }

        /// <summary>
        /// A first start (no persist.xml) shows the toolbar Freq and the status bar's Acq BW that File >
        /// Preset gives: the analysis follows the scope's range from the start (it showed 1.5 GHz, 0 Hz),
        /// its centre 50 kHz below the highest usable frequency.
        /// </summary>
        [Fact]
        public void FirstStartShowsThePresetFreqAndAcqBw()
        {
            string log = AcquisitionTests.WithScope<FirstStartJob>();
            Assert.True(log == "39.95 MHz, Acq BW: 40 MHz;preset 39.95 MHz, Acq BW: 40 MHz", log);
        }

        /// <summary>
        /// Left by File > Exit on an 80 MS/s scope (Acq BW 32 MHz), started on a 100 MS/s one: Acq BW
        /// is the scope's 40 MHz (it stayed at the 32 MHz kept). The Spectrum at CF 23 MHz, Span 5 MHz
        /// saved with File > Save and recalled, then File > Preset: the status bar, Acq BW, sampling
        /// rate and Acq Length are a first start's, and so is the Acq BW kept for the next start
        /// (they stayed at 5 MHz, 6.25 MS/s; the Acq Length at 10 ms).
        /// </summary>
        [Fact]
        public void PresetAfterARecalledSetupGivesTheFirstStartAcquisition()
        {
            string log = AcquisitionTests.WithScope<PresetRecalledSetupJob>("fresh", 80e6);
            Assert.True(log == "Acq BW: 32 MHz, Acq Length: 0.000 s 32000000 40000000 0;shutdown;persist.xml;acqSpan 32000000", log);
            log = AcquisitionTests.WithScope<PresetRecalledSetupJob>();
            Assert.True(log == "Acq BW: 40 MHz, Acq Length: 0.000 s 40000000 50000000 0;recalled 5000000;preset Acq BW: 40 MHz, Acq Length: 0.000 s 40000000 50000000 0;shutdown;persist.xml;acqSpan 40000000", log);
        }

        /// <summary>
        /// Two markers added on the Spectrum, File > Preset: the markers are off; File > Exit and a new
        /// start, the Spectrum at CF 22 MHz: it acquires a first start's 4.780 us (10 ms: the Preset
        /// turned the Analysis Length's Auto off, and the Exit kept it).
        /// </summary>
        [Fact]
        public void PresetGivesTheFirstStartAnalysisLengthAndNoMarkers()
        {
            string log = AcquisitionTests.WithScope<PresetLengthMarkersJob>("fresh");
            Assert.True(log == "2 markers;0 markers;shutdown;persist.xml", log);
            log = AcquisitionTests.WithScope<PresetLengthMarkersJob>();
            Assert.True(log == "Acq BW: 40 MHz, Acq Length: 4.780 us;shutdown;persist.xml", log);
        }

        /// <summary>
        /// Spectrum and Spectrogram at 21 MHz, 12 MHz on the scope's tones, the Spectrogram selected:
        /// the Spectrum draws trace 5; File > Preset, then the Spectrum alone, twice: it draws no trace 5
        /// (it drew the closed Spectrogram's last line, frozen).
        /// </summary>
        [Fact]
        public void SpectrumOpenedAloneAfterPresetDrawsNoSpectrogramTrace()
        {
            string log = AcquisitionTests.WithScope<PresetSpectrogramTraceJob>(null, AcquisitionTests.ScopeRate, 21e6, 23.5e6);
            Assert.True(log == "t5 True;preset t5 gone;preset t5 gone;shutdown;persist.xml", log);
        }

        [Fact]
        public void ExitWhilePresetWaitsEndsTheProgram()
        {
            string log = ProgramRunner.Start<ExitInPresetJob>();
            Assert.True(log == "exited in preset;shutdown", log);
        }
    }

    /// <summary>A job on setups: the window's menu handlers, the displays and the File > Save folder.</summary>
    public abstract class SetupJob : ProgramRunner
    {
        /// <summary>Calls the window's handler of a menu item (menuFileSave_Click, ...) on its thread.</summary>
        protected static void Click(string handler)
        {
            AnalysisWindow window = HISubsystem.MainWindow;
            window.Invoke((MethodInvoker)(() => Handler(window, handler)()));
        }

        protected static MethodInvoker Handler(AnalysisWindow window, string handler)
        {
            MethodInfo method = typeof(AnalysisWindow).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
            return () => method.Invoke(window, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Opens the displays of the analysis's chain as Setup > Displays does, waiting for them.</summary>
        protected void Displays(IAnalysis analysis, params string[] measurementIds)
        {
            IAnalysisChainParameter chain = m_system.AnalysisChains.GetAnalysisChain(analysis.ID);
            using (m_system.ISDB.BeginTransaction())
            {
                foreach (string view in chain.MeasurementViews)
                {
                    if (Array.IndexOf(measurementIds, MeasurementViewParser.MeasurementIdentifier(view)) < 0)
                    {
                        chain.RequestRemoveMeasurementView(view, false);
                    }
                }
                foreach (string id in measurementIds)
                {
                    chain.RequestAddMeasurementView(MeasurementViewParser.MeasurementViewIdentifier(id, 0), false);
                }
            }
            Wait(() => Array.TrueForAll(measurementIds, id => ((IAnalysisInternal)analysis).GetMeasurement(id) != null) && !m_system.AnalysisChains.PendingChanges);
        }

        /// <summary>Has File > Save write the default action's file (a generated name) in an empty folder.</summary>
        protected string SaveFolder(SaveAction action)
        {
            string folder = Path.Combine(Path.GetTempPath(), "lancer-setups");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            IGlobalHIParameters hi = ((ILancerSystem)m_system).GlobalHIParameters;
            hi.GeneratedSaveFilenameEnable.Value = true;
            hi.GeneratedSaveFilenameFolder.Value = folder;
            FileNames.DefaultSaveAction = action;
            return folder;
        }

        protected override void ShutDown()
        {
            Log("shutdown");
            if (File.Exists(PersistFile))
            {
                Log("persist.xml");
            }
        }
    }

    /// <summary>
    /// Fresh: opens Spectrum and Spectrogram, sets the acquisition mode and bandwidth (the
    /// simulated digitizer has 50 ohm only) and the reference level, and leaves by File > Exit.
    /// Else: opens the Acquire panel and reads the displays and settings the new start restored,
    /// and the scope's bandwidth and rate on the status bar.
    /// </summary>
    public class PersistJob : SetupJob
    {
        protected override bool Fresh
        {
            get { return Argument == "fresh"; }
        }

        protected override void Job(IAnalysis analysis)
        {
            IRFInputSourceSettingsInternal settings = Source().Settings;
            INumericParameter refLevel = ((ILancerAnalysisParameters)analysis.SystemParameters).RFReferenceLevel;
            if (Fresh)
            {
                Displays(analysis, "specan", "spectrogram");
                using (m_system.ISDB.BeginTransaction())
                {
                    settings.AcquisitionSettings.AcquisitionControl.Value = AcqControl.BWSamples;
                    settings.AcquisitionSettings.AcquisitionSpan.Value = 20e6;
                    refLevel.Value = -7;
                }
                Log("set");
                HISubsystem.MainWindow.BeginInvoke(Handler(HISubsystem.MainWindow, "menuFileExit_Click"));
                return;
            }
            // The Acquire panel shows the restored settings without changing them.
            Click("menuSetupAcquire_Click");
            Log(string.Join(",", m_system.AnalysisChains.GetAnalysisChain(analysis.ID).MeasurementViews).Replace("|0", ""));
            Log(settings.AcquisitionSettings.AcquisitionControl.Value + "," + settings.AcquisitionSettings.AcquisitionSpan.Value + "," + refLevel.Value);
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                StatusBar bar = (StatusBar)typeof(AnalysisWindow).GetField("statusBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(HISubsystem.MainWindow);
                Log(bar.Panels[2].Text + ", " + bar.Panels[3].Text);
            });
        }
    }

    /// <summary>
    /// Fresh: the Spectrum at CF 20 MHz, left by File > Exit. Else: the toolbar Freq the new start
    /// shows and the Spectrum's peak, once near the 12 MHz tone.
    /// </summary>
    public class PersistedCentreJob : SetupJob
    {
        protected override bool Fresh
        {
            get { return Argument == "fresh"; }
        }

        protected override void Job(IAnalysis analysis)
        {
            if (Fresh)
            {
                Displays(analysis, "specan");
                using (m_system.ISDB.BeginTransaction())
                {
                    ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumCenterFrequency.Value = 20e6;
                }
                HISubsystem.MainWindow.BeginInvoke(Handler(HISubsystem.MainWindow, "menuFileExit_Click"));
                return;
            }
            ISpectrumAnalyzerMeasurement specan = null;
            Wait(() => (specan = ((IAnalysisInternal)analysis).GetMeasurement("specan") as ISpectrumAnalyzerMeasurement) != null);
            IWaveformResult trace = specan.Results.Trace1;
            WaveformPoint peak = new WaveformPoint();
            Wait(() => Whole(trace) && Math.Abs((peak = Enumerable.Range(0, trace.Count).Select(i => trace[i]).OrderBy(p => p.yMaximum).Last()).x - 12e6) < 200e3);
            Log((string)HISubsystem.MainWindow.Invoke((Func<string>)(() => WindowPanelTests.Field<Control>(HISubsystem.MainWindow, "tecFrequency").Controls.OfType<NumericEntryControl>().Single().Text)));
            Log("peak " + Math.Round(peak.x / 1e5) * 100 + " kHz");
        }
    }

    /// <summary>
    /// Saves the Spectrum and Amplitude vs Time at 20 MHz, running, with File > Save; sets Acq BW 5 MHz
    /// while a record is held, then recalls the setup as File > Recall does; logs the status bar's Acq
    /// BW, whether the run goes on and the Spectrum's peak once it shows the tone.
    /// </summary>
    public class RecallRunningSetupJob : SetupJob
    {
        protected override void Job(IAnalysis analysis)
        {
            string folder = SaveFolder(SaveAction.SaveSetup);
            Displays(analysis, "specan", "magVsTime");
            using (m_system.ISDB.BeginTransaction())
            {
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumCenterFrequency.Value = 20e6;
                analysis.SystemParameters.Run.Value = true;
            }
            Click("menuFileSave_Click");
            IAcquisitionParametersInternal acquisition = Source().Settings.AcquisitionSettings;
            AcquisitionTests.HoldNextRecord(Source(), analysis.ID);
            using (m_system.ISDB.BeginTransaction())
            {
                acquisition.AcquisitionControl.Value = AcqControl.BWLength;
                acquisition.AcquisitionSpan.Value = 5e6;
            }
            Thread.Sleep(4000);
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => m_system.Restore(Directory.GetFiles(folder, "*.Setup")[0], SaveSubset.SavedSetup, HISubsystem.MainWindow.AnalysisChainID)));
            WaveformPoint peak = new WaveformPoint();
            Wait(() =>
            {
                ISpectrumAnalyzerMeasurement specan = ((IAnalysisInternal)analysis).GetMeasurement("specan") as ISpectrumAnalyzerMeasurement;
                IWaveformResult trace = specan == null ? null : specan.Results.Trace1;
                return trace != null && Whole(trace) && trace[0].x < 1e6 && Math.Abs((peak = Enumerable.Range(0, trace.Count).Select(i => trace[i]).OrderBy(p => p.yMaximum).Last()).x - 21e6) < 200e3;
            });
            Log((string)HISubsystem.MainWindow.Invoke((Func<string>)(() => WindowPanelTests.Field<StatusBar>(HISubsystem.MainWindow, "statusBar").Panels[1].Text.Split(',')[0])));
            Log(analysis.SystemParameters.Run.Value && ((IAcquisitionSourceInternal)Source()).Running ? "running" : "stopped");
            Log("peak " + Math.Round(peak.x / 1e5) * 100 + " kHz");
        }
    }

    /// <summary>
    /// Saves Spectrum and Spectrogram at CF 22 MHz, running, with File > Save, opens Amplitude vs Time
    /// and recalls the setup as File > Recall does; logs the CFs of the source proxies in the file, the
    /// Spectrum's peak once it shows the tone and the status bar's Acq BW.
    /// </summary>
    public class RecallSpectrogramSetupJob : SetupJob
    {
        protected override void Job(IAnalysis analysis)
        {
            string folder = SaveFolder(SaveAction.SaveSetup);
            Displays(analysis, "specan", "spectrogram");
            using (m_system.ISDB.BeginTransaction())
            {
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumCenterFrequency.Value = 22e6;
                analysis.SystemParameters.Run.Value = true;
            }
            Thread.Sleep(4000);
            Click("menuFileSave_Click");
            string setup = Directory.GetFiles(folder, "*.Setup")[0];
            System.Xml.XmlDocument saved = new System.Xml.XmlDocument();
            saved.Load(setup);
            Log("proxies at " + string.Join(", ", saved.SelectNodes("//*[@name='cfRFP']/Value").Cast<System.Xml.XmlNode>().Select(v => double.Parse(v.InnerText, System.Globalization.CultureInfo.InvariantCulture) / 1e6 + " MHz")));
            Displays(analysis, "specan", "spectrogram", "magVsTime");
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => m_system.Restore(setup, SaveSubset.SavedSetup, HISubsystem.MainWindow.AnalysisChainID)));
            WaveformPoint peak = new WaveformPoint();
            Wait(() =>
            {
                ISpectrumAnalyzerMeasurement specan = ((IAnalysisInternal)analysis).GetMeasurement("specan") as ISpectrumAnalyzerMeasurement;
                IWaveformResult trace = specan == null ? null : specan.Results.Trace1;
                return trace != null && Whole(trace) && trace[0].x < 3e6 && Math.Abs((peak = Enumerable.Range(0, trace.Count).Select(i => trace[i]).OrderBy(p => p.yMaximum).Last()).x - 21e6) < 200e3;
            });
            Log("peak " + Math.Round(peak.x / 1e5) * 100 + " kHz");
            Log((string)HISubsystem.MainWindow.Invoke((Func<string>)(() => WindowPanelTests.Field<StatusBar>(HISubsystem.MainWindow, "statusBar").Panels[1].Text.Split(',')[0])));
        }
    }

    /// <summary>
    /// Saves setup A (Spectrum) and setup B (CCDF with its own measurement time) with File > Save,
    /// then recalls A and B as File > Recall does.
    /// </summary>
    public class RecallSetupJob : SetupJob
    {
        protected override void Job(IAnalysis analysis)
        {
            IAnalysisInternal a = (IAnalysisInternal)analysis;
            // Stopped, a recall does not wait for the acquisition to stop.
            using (m_system.ISDB.BeginTransaction())
            {
                analysis.SystemParameters.Run.Value = false;
            }
            string folder = SaveFolder(SaveAction.SaveSetup);
            Displays(analysis, "specan");
            Click("menuFileSave_Click");
            Displays(analysis, "ccdf");
            ICCDFParameters ccdf = ((ICCDFMeasurement)a.GetMeasurement("ccdf")).Parameters;
            using (m_system.ISDB.BeginTransaction())
            {
                ccdf.MeasTimeMethodType.Value = MeasurementTimeMethodType.TotalTime;
                ccdf.MeasTime.Value = 0.0042;
            }
            Click("menuFileSave_Click");
            string[] setups = Directory.GetFiles(folder, "*.Setup");
            Array.Sort(setups);
            Log(setups.Length == 2 ? "saved" : "saved " + setups.Length);
            Recall(setups[0]);
            Wait(() => a.GetMeasurement("specan") != null && a.GetMeasurement("ccdf") == null && m_system.RestoreInProgress == RestoreTypeInProgress.None);
            Log("A " + string.Join(",", Array.ConvertAll(a.Measurements, m => m.Type.MeasurementIdentifier)));
            Recall(setups[1]);
            Wait(() => a.GetMeasurement("specan") == null && a.GetMeasurement("ccdf") != null && m_system.RestoreInProgress == RestoreTypeInProgress.None);
            Log("B " + string.Join(",", Array.ConvertAll(a.Measurements, m => m.Type.MeasurementIdentifier)) + " " + ((ICCDFMeasurement)a.GetMeasurement("ccdf")).Parameters.MeasTime.Value);
        }

        /// <summary>
        /// File > Recall of a setup file: what the menu's handler does with the file its dialog names
        /// (the dialog itself is left out).
        /// </summary>
        private void Recall(string file)
        {
            AnalysisWindow window = HISubsystem.MainWindow;
            window.Invoke((MethodInvoker)(() => m_system.Restore(file, SaveSubset.SavedSetup, window.AnalysisChainID)));
        }
    }

    /// <summary>File > Save with the text export of the settings as its action, Spectrum and Spectrogram open.</summary>
    public class ExportSetupJob : SetupJob
    {
        protected override void Job(IAnalysis analysis)
        {
            string folder = SaveFolder(SaveAction.ExportSetup);
            Displays(analysis, "specan", "spectrogram");
            Click("menuFileSave_Click");
            string[] lines = File.ReadAllLines(Directory.GetFiles(folder, "*.txt")[0]);
            foreach (string line in new[] { "Spectrum", "Spectrogram", "[Measurement Settings]" })
            {
                // Each display's section holds its settings (the spectrum's trace points among them).
                int at = Array.IndexOf(lines, line);
                if (at >= 0 && (line != "Spectrum" || Array.FindIndex(lines, at, l => l.StartsWith("tracePoints\t")) > at))
                {
                    Log(line);
                }
            }
            string acquisition = Array.Find(lines, l => l.StartsWith("DigSource.acqSet.acqSpan\t"));
            Log(acquisition == null ? "no acquisition settings" : "DigSource.acqSet.acqSpan");
        }
    }

    /// <summary>
    /// File > Exit chosen while File > Preset waits for its displays to close: the Exit runs in the
    /// wait's message pumping, and the program still ends.
    /// </summary>
    public class ExitInPresetJob : SetupJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Displays(analysis, "specan");
            AnalysisWindow window = HISubsystem.MainWindow;
            window.Invoke((MethodInvoker)delegate
            {
                window.BeginInvoke(Handler(window, "menuFileExit_Click"));
                Handler(window, "menuFilePreset_Click")();
                Log(m_system.Shutdown.ShuttingDown ? "exited in preset" : "preset done");
            });
        }
    }

    /// <summary>
    /// Spectrum and Spectrogram at 21 MHz, 12 MHz, the Spectrogram's view activated (selected); logs
    /// whether the Spectrum draws trace 5, then after File > Preset and the Spectrum alone, twice (the
    /// first Preset's displays may leave before or after its defaults; the second has no Spectrogram).
    /// </summary>
    public class PresetSpectrogramTraceJob : SetupJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Displays(analysis, "specan", "spectrogram");
            using (m_system.ISDB.BeginTransaction())
            {
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumCenterFrequency.Value = 21e6;
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumSpan.Value = 12e6;
            }
            Func<RSAView[]> views = () => (RSAView[])HISubsystem.MainWindow.Invoke((Func<RSAView[]>)(() => HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().ToArray()));
            Wait(() => views().Length == 2);
            HISubsystem.MainWindow.Invoke((MethodInvoker)views().Single(v => v.MeasurementInformation.MeasurementIdentifier == "spectrogram").Activate);
            Func<bool> t5 = () => Drawn("specan", TraceInk(p => p.Trace5)).Count > 0;
            Log("t5 " + Wait(t5));
            for (int i = 0; i < 2; i++)
            {
                Click("menuFilePreset_Click");
                Displays(analysis, "specan");
                Wait(() => views().Length == 1);
                Thread.Sleep(2000);
                Log("preset t5 " + (t5() ? "drawn" : "gone"));
            }
        }
    }

    /// <summary>
    /// Reads the status bar's Acq BW and Acq Length, the acquisition's Acq BW, sampling rate and
    /// Acq Length. Fresh: leaves by
    /// File > Exit. Else: saves the Spectrum at CF 23 MHz, Span 5 MHz with File > Save, recalls the
    /// setup as File > Recall does and chooses File > Preset; reads them again. Logs the Acq BW kept
    /// for the next start.
    /// </summary>
    public class PresetRecalledSetupJob : SetupJob
    {
        protected override bool Fresh
        {
            get { return Argument == "fresh"; }
        }

        private string Shown()
        {
            IAcquisitionParametersInternal acquisition = Source().Settings.AcquisitionSettings;
            string bar = (string)HISubsystem.MainWindow.Invoke((Func<string>)(() => WindowPanelTests.Field<StatusBar>(HISubsystem.MainWindow, "statusBar").Panels[1].Text));
            return bar + " " + acquisition.AcquisitionSpan.Value + " " + acquisition.SamplingRate.Value + " " + acquisition.AcquisitionLength.Value;
        }

        protected override void Job(IAnalysis analysis)
        {
            Log(Shown());
            if (Fresh)
            {
                HISubsystem.MainWindow.BeginInvoke(Handler(HISubsystem.MainWindow, "menuFileExit_Click"));
                return;
            }
            string folder = SaveFolder(SaveAction.SaveSetup);
            Displays(analysis, "specan");
            using (m_system.ISDB.BeginTransaction())
            {
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumCenterFrequency.Value = 23e6;
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumSpan.Value = 5e6;
            }
            IAcquisitionParametersInternal acquisition = Source().Settings.AcquisitionSettings;
            Wait(() => acquisition.AcquisitionSpan.Value == 5e6);
            Click("menuFileSave_Click");
            Click("menuFilePreset_Click");
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => m_system.Restore(Directory.GetFiles(folder, "*.Setup")[0], SaveSubset.SavedSetup, HISubsystem.MainWindow.AnalysisChainID)));
            Wait(() => acquisition.AcquisitionSpan.Value == 5e6);
            Log("recalled " + acquisition.AcquisitionSpan.Value);
            Click("menuFilePreset_Click");
            Wait(() => Shown() == "Acq BW: 40 MHz, Acq Length: 0.000 s 40000000 50000000 0");
            // Nothing after the Preset brings the recalled acquisition back.
            Thread.Sleep(2000);
            Log("preset " + Shown());
        }

        protected override void ShutDown()
        {
            base.ShutDown();
            System.Xml.XmlDocument persist = new System.Xml.XmlDocument();
            persist.Load(PersistFile);
            Log("acqSpan " + persist.SelectSingleNode("//*[@name='acqSpan']/Value").InnerText);
        }
    }

    /// <summary>
    /// Fresh: the Spectrum, the marker bar's Add clicked twice, File > Preset, File > Exit; logs the
    /// markers on before and after the Preset. Else: the Spectrum at CF 22 MHz; logs the status bar's
    /// acquisition once at 4.780 us.
    /// </summary>
    public class PresetLengthMarkersJob : SetupJob
    {
        protected override bool Fresh
        {
            get { return Argument == "fresh"; }
        }

        protected override void Job(IAnalysis analysis)
        {
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            Displays(analysis, "specan");
            if (Fresh)
            {
                HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
                {
                    Button add = DataJobsTests.Find(HISubsystem.MainWindow, typeof(MarkerBar)).Controls[0].Controls.OfType<Button>().First(b => b.Text == "Add");
                    WindowPanelTests.Click(add);
                    WindowPanelTests.Click(add);
                });
                Log(parameters.Markers.Markers.Count(m => m.Enabled) + " markers");
                Click("menuFilePreset_Click");
                Log(parameters.Markers.Markers.Count(m => m.Enabled) + " markers");
                HISubsystem.MainWindow.BeginInvoke(Handler(HISubsystem.MainWindow, "menuFileExit_Click"));
                return;
            }
            using (m_system.ISDB.BeginTransaction())
            {
                parameters.SpectrumCenterFrequency.Value = 22e6;
            }
            string shown = null;
            Wait(() => (shown = (string)HISubsystem.MainWindow.Invoke((Func<string>)(() => WindowPanelTests.Field<StatusBar>(HISubsystem.MainWindow, "statusBar").Panels[1].Text))) == "Acq BW: 40 MHz, Acq Length: 4.780 us");
            Log(shown);
        }
    }

    /// <summary>Reads the toolbar Freq and the status bar's Acq BW on a first start, then after File > Preset.</summary>
    public class FirstStartJob : ProgramRunner
    {
        private string Shown()
        {
            return (string)HISubsystem.MainWindow.Invoke((Func<string>)delegate
            {
                Control freq = WindowPanelTests.Field<Control>(HISubsystem.MainWindow, "tecFrequency");
                StatusBar bar = WindowPanelTests.Field<StatusBar>(HISubsystem.MainWindow, "statusBar");
                return freq.Controls.OfType<NumericEntryControl>().Single().Text + ", " + bar.Panels[1].Text.Split(',')[0];
            });
        }

        protected override void Job(IAnalysis analysis)
        {
            string shown = null;
            Wait(() => (shown = Shown()) == "39.95 MHz, Acq BW: 40 MHz");
            Log(shown);
            Click("menuFilePreset_Click");
            Wait(() => (shown = Shown()) == "39.95 MHz, Acq BW: 40 MHz");
            Log("preset " + shown);
        }
    }
}
