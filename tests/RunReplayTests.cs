/*
 * Runs menu scenarios against a running program with a scope acquisition source: each fact hands a
 * job class and an argument to AcquisitionTests.WithScope and compares the returned log with an
 * exact string. RunReplayJob branches on Argument, so one job class serves most facts, while
 * SaveTiqNowJob saves a TIQ file through the Options panel. Private window fields and the
 * save-on-trigger object are reached by reflection on AnalysisWindow and AcqSource. The expected
 * strings show the Log entries of a job joined by semicolons, so a fact's string lists them in the
 * order the job logs them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DigitizerSource;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.Sources.SaveOnTrigger;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.RTL;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// The Run and Replay menus on the stand-in scope, through the main window's menu handlers.
    /// </summary>
    public class RunReplayTests
    {
        [Fact]
        public void SaveOnTriggerSavesEachAcquisitionAsCsvUpToItsCount()
        {
            // Three files with a CSV header were written while more than three acquisitions were
            // taken, so MaxSaves caps the saving.
            string log = AcquisitionTests.WithScope<RunReplayJob>("saveontrigger");
            Assert.True(log == "saved 3 of True", log);
        }

        [Fact]
        public void SaveTiqFileNowAfterSaveOnTriggerWritesTheTiqWithTheData()
        {
            string log = AcquisitionTests.WithScope<SaveTiqNowJob>();
            // Samples were in the TIQ file while no .Setup file existed next to it.
            Assert.True(log == "tiq samples True;setup False", log);
        }

        [Fact]
        public void StatusBarShowsTheRunStateAndDigitizerRateAndHides()
        {
            string log = AcquisitionTests.WithScope<RunReplayJob>("statusbar");
            // Bar visible, menu item checked, panel 0 Stopped and panel 3 the digitizer rate;
            // after the click the bar is hidden.
            Assert.True(log == "True True Stopped, Scope sample rate 100.000 MHz;hidden True", log);
        }

        [Fact]
        public void TriggerTabShowsTheDigitizersTriggerAndOffersSaveOnTrigger()
        {
            string log = AcquisitionTests.WithScope<RunReplayJob>("trigger");
            // Trigger panel displayed, Save on trigger available, trigger checkbox visible and the
            // trigger level label reading -10.
            Assert.True(log == "True True True -10 ", log);
        }

        [Fact]
        public void InstallUpgradesIsOfferedAndRefusesAKey()
        {
            string log = AcquisitionTests.WithScope<RunReplayJob>("upgrades");
            // The menu item is available, the dialogs seen were Install Upgrades then Warning, and
            // GPDemod stays disabled.
            Assert.True(log == "offered True;Install Upgrades,Warning False", log);
        }

        [Fact]
        public void AllAutoAcquisitionLengthensForASmallerRbw()
        {
            string log = AcquisitionTests.WithScope<RunReplayJob>("length");
            // With automatic RBW the control is Auto at 239 samples; a manual 1 kHz RBW raises the
            // length to 11924 samples.
            Assert.True(log == "Auto 239;samples 11924", log);
        }

        [Fact]
        public void ReplayPausesAndResumes()
        {
            string log = AcquisitionTests.WithScope<RunReplayJob>("pause");
            // More than five acquisitions were kept; while paused the record stays put and the
            // menu is checked; after resuming Paused is false and the record moves on.
            Assert.True(log == "acquisitions True;paused True True True;resumed False True", log);
        }

        /// <summary>
        /// Replay > Current clicked while Replay > All runs: the Replay menu's Stop stays enabled
        /// (the bar's mirror of the new selection unchecked All last and took the replay for ended).
        /// </summary>
        [Fact]
        public void ReplayCurrentDuringReplayAllKeepsStopEnabled()
        {
            string log = AcquisitionTests.WithScope<RunReplayJob>("switch");
            // During Replay All, Stop is enabled and Reanalysing true; after Current, Stop is
            // still enabled, Reanalysing true, Current checked and All unchecked.
            Assert.True(log == "all True True;current True True True False", log);
        }

        [Fact]
        public void SingleSequenceTakesOneAcquisitionAndStops()
        {
            string log = AcquisitionTests.WithScope<RunReplayJob>("single");
            // Run ends false and exactly one DataReady was counted.
            Assert.True(log == "run False;acquisitions 1", log);
        }
    }

    /// <summary>
    /// Adds the Spectrum display tuned to the scope's tone, stops the run and does the job of the
    /// argument through the window's menu handlers.
    /// </summary>
    public class RunReplayJob : ProgramRunner
    {
        /// <summary>
        /// Reads a private instance field of the main window by reflection; an unknown name makes
        /// GetField return null and the GetValue call throw NullReferenceException.
        /// </summary>
        private object Field(string name)
        {
            return typeof(AnalysisWindow).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(HISubsystem.MainWindow);
        }

        /// <summary>
        /// Throws InvalidCastException if the field is not a menu item.
        /// </summary>
        private ToolStripMenuItem Item(string name)
        {
            return (ToolStripMenuItem)Field(name);
        }

        /// <summary>
        /// Common setup first, then one branch per Argument; an argument matching no branch only
        /// stops the run.
        /// </summary>
        protected override void Job(IAnalysis analysis)
        {
            ISpectrumAnalyzerMeasurement spectrum = Add<ISpectrumAnalyzerMeasurement>(analysis, "specan");
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            // The transaction applies the trace and frequency settings together.
            using (m_system.ISDB.BeginTransaction())
            {
                // Trace 1 holds the minimum of 10 acquisitions by default: one acquisition is a whole result here.
                spectrum.Parameters.Traces.Trace1.MultiTraceProcessing.Value = TraceProcessing.None;
                parameters.SpectrumCenterFrequency.Value = AcquisitionTests.Center;
                parameters.SpectrumSpan.Value = AcquisitionTests.Span;
            }
            // The program starts running: Run stops it.
            IAcquisitionSourceInternal source = (IAcquisitionSourceInternal)Source();
            Wait(() => source.Running);
            Click("menuRunRun_Click");
            // Every branch starts from a stopped source.
            Wait(() => !source.Running);
            IProvideAcquisitionHistory history = parameters.AcquisitionHistoryProvider;
            IReAnalyze replay = (IReAnalyze)parameters;
            if (Argument == "single")
            {
                int records = 0;
                ((IAcqSource)source).DataSrc.GetEventsObject(analysis.ID).DataReady += (sender, e) => records++;
                // Single Sequence is chosen before Run starts acquiring.
                Click("menuRunSingleSequence_Click");
                Click("menuRunRun_Click");
                // The pause lets the run begin before the wait, which would otherwise pass on the
                // Run value from before the click.
                Thread.Sleep(500);
                Wait(() => !parameters.Run.Value);
                Log("run " + parameters.Run.Value);
                // A further second lets any extra acquisition reach the count, so 1 shows that the
                // sequence stopped after one.
                Thread.Sleep(1000);
                Log("acquisitions " + records);
            }
            if (Argument == "saveontrigger")
            {
                // A fixed temp folder, emptied so that only this run's files are counted.
                DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lancer-digitizer-save-on-trigger"));
                Array.ForEach(dir.GetFiles(), f => f.Delete());
                // Saving once there makes it the folder of the generated names.
                m_system.Export(Path.Combine(dir.FullName, "first.png"), SaveSubset.Screen, ExportFormat.TXT, analysis.ID);
                Click("menuFileSaveOnTrigger_Click");
                // The save-on-trigger object is a private field of AcqSource.
                ISaveOnTrigger save = (ISaveOnTrigger)typeof(AcqSource).GetField("m_saveOnTrigger", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(source);
                using (m_system.ISDB.BeginTransaction())
                {
                    save.SaveData.Value = true;
                    // Index of CSV among the offered formats; First throws if CSV is not offered.
                    save.SelectedSaveDataFormat.Value = Enumerable.Range(0, save.AvailableSaveDataFormats.Count).First(i => save.AvailableSaveDataFormats[i] == "CSV");
                    save.MaxSaves.Value = 3;
                }
                Click("menuRunRun_Click");
                Thread.Sleep(3000);
                // About three seconds of acquisition, more than the three saves allowed.
                Click("menuRunRun_Click");
                Wait(() => !source.Running);
                // Each file is a CSV export: its header lines, then I,Q lines.
                Log("saved " + dir.GetFiles().Count(f => File.ReadLines(f.FullName).First().StartsWith("SamplingFrequency,")) + " of " + (history.NumberAcquisitions.Value > 3));
            }
            if (Argument == "length")
            {
                // The acquisition settings are logged before and after the RBW change.
                IAcquisitionParametersInternal acquisition = ((IAcqSource)source).Settings.AcquisitionSettings;
                Log(acquisition.AcquisitionControl.Value + " " + acquisition.AcquisitionSamples.Value);
                using (m_system.ISDB.BeginTransaction())
                {
                    spectrum.Parameters.ResolutionBandwidth.Auto = false;
                    spectrum.Parameters.ResolutionBandwidth.Value = 1e3;
                }
                // The length is polled because the new value is not assumed to be in place when
                // the transaction ends.
                Wait(() => acquisition.AcquisitionSamples.Value > 239);
                Log("samples " + acquisition.AcquisitionSamples.Value);
            }
            if (Argument == "statusbar")
            {
                // The stop reaches the status bar through the window's own updates.
                Wait(() => (bool)HISubsystem.MainWindow.Invoke((Func<bool>)(() => ((StatusBar)Field("statusBar")).Panels[0].Text == "Stopped")));
                HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
                {
                    StatusBar bar = (StatusBar)Field("statusBar");
                    // Panel 0 holds the run state and panel 3 the digitizer rate.
                    Log(bar.Visible + " " + Item("menuViewStatusBar").Checked + " " + bar.Panels[0].Text + ", " + bar.Panels[3].Text);
                });
                // Toggles the bar; the next read checks it is hidden.
                Click("menuViewStatusBar_Click");
                HISubsystem.MainWindow.Invoke((MethodInvoker)(() => Log("hidden " + !((StatusBar)Field("statusBar")).Visible)));
            }
            if (Argument == "trigger")
            {
                Click("menuSetupTrigger_Click");
                HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
                {
                    ControlPanel panel = (ControlPanel)Field("triggerControlPanel");
                    // Takes the first ParameterLabel found in the trigger panel as the level.
                    ParameterLabel level = (ParameterLabel)DataJobsTests.Find(panel, typeof(ParameterLabel));
                    Log(panel.IsDisplayed + " " + Item("menuFileSaveOnTrigger").Available + " " + ((Control)Field("checkBoxTrigger")).Visible + " " + level.Text);
                });
            }
            if (Argument == "upgrades")
            {
                // Titles of the dialogs handled, in the order they appeared.
                List<string> shown = new List<string>();
                HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
                {
                    // Created inside Invoke, so the timer ticks on the window's thread while the
                    // click's dialogs are open; every 50 ms it scans visible forms not yet
                    // handled.
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                    timer.Tick += delegate
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !shown.Contains(f.Text)).ToArray())
                        {
                            if (f.Text == "Install Upgrades")
                            {
                                // Single throws unless the dialog has exactly one TextBox; the key
                                // is typed and the accept button pressed.
                                f.Controls.OfType<TextBox>().Single().Text = "1A2B-3C4D-5E6F-7A8B-9C0D";
                                ((Button)f.AcceptButton).PerformClick();
                            }
                            else if (f.GetType().Name.Contains("MessageBox"))
                            {
                                f.DialogResult = DialogResult.OK;
                            }
                            else
                            {
                                // Forms of any other kind are not recorded, so later ticks look at
                                // them again.
                                continue;
                            }
                            shown.Add(f.Text);
                        }
                    };
                    timer.Start();
                });
                Log("offered " + Item("menuToolsInstallUpgrades").Available);
                Click("menuToolsInstallUpgrades_Click");
                // Joins the handled titles and reports whether the refused key enabled GPDemod.
                Log(string.Join(",", shown) + " " + m_system.Options.EnabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.GPDemod));
            }
            if (Argument == "switch")
            {
                Click("menuRunRun_Click");
                // One second of acquisitions for the replay.
                Thread.Sleep(1000);
                Click("menuRunRun_Click");
                Wait(() => !source.Running);
                // Slow replay keeps Replay All still running after the 300 ms pause.
                replay.ReplaySpeed.Value = (int)ReAnalysisReplaySpeed.Slow100ms;
                Item("menuReplayAll").PerformClick();
                Thread.Sleep(300);
                // Read on the window's thread at once, before the one-record replay of Current ends.
                HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
                {
                    Log("all " + Item("menuReplayStop").Enabled + " " + parameters.Reanalysing.Value);
                    Item("menuReplayCurrent").PerformClick();
                    // Read straight after the Current click, before its one-record replay can end.
                    bool stop = Item("menuReplayStop").Enabled;
                    Log("current " + stop + " " + parameters.Reanalysing.Value + " " + Item("menuReplayCurrent").Checked + " " + Item("menuReplayAll").Checked);
                });
            }
            if (Argument == "pause")
            {
                // A second of acquisitions replayed one per 100 ms.
                Click("menuRunRun_Click");
                // Slow speed stretches the replay of these acquisitions beyond the pauses below.
                Thread.Sleep(1000);
                Click("menuRunRun_Click");
                Wait(() => !source.Running);
                replay.ReplaySpeed.Value = (int)ReAnalysisReplaySpeed.Slow100ms;
                Log("acquisitions " + (history.NumberAcquisitions.Value > 5));
                Item("menuReplayAll").PerformClick();
                Thread.Sleep(300);
                Item("menuReplayPause").PerformClick();
                Thread.Sleep(300);
                // The record set reached once the pause has had 300 ms to take hold.
                decimal paused = replay.CurrentRecordSetId.ValueDecimal;
                Thread.Sleep(1000);
                // One second later the record set must be unchanged.
                Log("paused " + replay.Paused.Value + " " + (replay.CurrentRecordSetId.ValueDecimal == paused) + " " + Item("menuReplayPause").Checked);
                Item("menuReplayPause").PerformClick();
                // Resuming must move the replay past the paused record set.
                Wait(() => replay.CurrentRecordSetId.ValueDecimal > paused);
                Log("resumed " + replay.Paused.Value + " " + (replay.CurrentRecordSetId.ValueDecimal > paused));
            }
        }
    }

    /// <summary>
    /// File > Save on trigger of TIQ data while it runs, then Tools > Options, "Save TIQ file now",
    /// a name ending .tiq typed in the dialog and Save: the file written.
    /// </summary>
    public class SaveTiqNowJob : WindowJob
    {
        /// <summary>
        /// Sets save-on-trigger to TIQ while the program runs, waits for a .tiq file, stops, then
        /// presses the Options panel's Save TIQ button and names the file in the save dialog.
        /// </summary>
        protected override void Job(IAnalysis analysis)
        {
            Add<ISpectrumAnalyzerMeasurement>(analysis, "specan");
            using (m_system.ISDB.BeginTransaction())
            {
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumCenterFrequency.Value = AcquisitionTests.Center;
            }
            IAcquisitionSourceInternal source = (IAcquisitionSourceInternal)Source();
            Wait(() => source.Running);
            Click("menuFileSaveOnTrigger_Click");
            // The save-on-trigger object is a private field of AcqSource.
            ISaveOnTrigger save = (ISaveOnTrigger)typeof(AcqSource).GetField("m_saveOnTrigger", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(source);
            DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lancer-save-tiq-now"));
            Array.ForEach(dir.GetFiles(), f => f.Delete());
            // Saving once there makes it the folder of the generated names.
            m_system.Export(Path.Combine(dir.FullName, "first.png"), SaveSubset.Screen, ExportFormat.TXT, analysis.ID);
            using (m_system.ISDB.BeginTransaction())
            {
                save.SaveData.Value = true;
                // Index of TIQ among the offered formats; First throws if it is absent.
                save.SelectedSaveDataFormat.Value = Enumerable.Range(0, save.AvailableSaveDataFormats.Count).First(i => save.AvailableSaveDataFormats[i] == "TIQ");
            }
            // A .tiq file in the folder shows that save on trigger is writing while the source
            // runs.
            Wait(() => dir.GetFiles().Any(f => f.Extension.ToLower() == ".tiq"));
            Click("menuRunRun_Click");
            Wait(() => !source.Running);
            string tiq = Path.Combine(FileNames.GeneratedSaveFilenameFolder, "lancer-now.tiq");
            // Clears any TIQ file and .Setup file left by an earlier run, so the waits below see
            // only new files; File.Delete does not throw for a missing file.
            Array.ForEach(new[] { tiq, tiq + ".Setup" }, File.Delete);
            Click("menuToolsOptions_Click");
            Control options = null;
            // Polls on the window's thread until the Options panel exists, keeping it through the
            // assignment in the lambda.
            Wait(() => (options = OnWindow(() => DataJobsTests.Find(HISubsystem.MainWindow, typeof(OptionsControlPanel)))) != null);
            // BeginInvoke returns at once, so the test thread is free to answer the dialog the
            // button opens.
            HISubsystem.MainWindow.BeginInvoke((MethodInvoker)WindowPanelTests.Field<Button>(options, "buttonSaveTIQ").PerformClick);
            // The save dialog is the form with a Save button; its editable combo box, not the
            // drop-down list, takes the file name.
            Answer(f => f.Controls.OfType<Button>().Any(b => b.Text.Replace("&", "") == "Save"), f =>
            {
                f.Controls.OfType<ComboBox>().First(b => b.DropDownStyle != ComboBoxStyle.DropDownList).Text = Path.GetFileName(tiq);
                f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
            });
            Wait(() => File.Exists(tiq) || File.Exists(tiq + ".Setup"));
            // The file shows as its samples are written, and its header only when it is closed.
            bool samples = false;
            // Polls until the file opens and its first data set header reports samples; the last
            // polled value is kept in samples.
            Wait(() =>
            {
                using (Zalrotor.Data.RSA6100DataFile file = new Zalrotor.Data.RSA6100DataFile())
                {
                    return samples = File.Exists(tiq) && file.OpenRead(tiq) && file.GetDataSetsHeader(0).NumberSamples > 0;
                }
            }, 10);
            Log("tiq samples " + samples);
            // A .Setup file is reported as well; the fact expects none.
            Log("setup " + File.Exists(tiq + ".Setup"));
        }
    }
}
