using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Beltara.Scope.WaveformIO;
using Xunit;
using Zalrotor.Data;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DigitizerSource;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.Sources.SaveOnTrigger;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// The digitizer source in the running program (Lancer's output folder, as StartTests): the RF
    /// input source of the default analysis chain acquires from the stand-in scope, and recalls
    /// .tiq and .wfm files into its data cache.
    /// </summary>
    public class AcquisitionTests
    {
        // A real 21 MHz tone sampled at 100 MS/s, acquired at 20 MHz centre and 5 MHz span.
        internal const double ScopeRate = 100e6, Tone = 21e6, Center = 20e6, Span = 5e6;

        /// <summary>Runs the program with the stand-in scope pointed at a recorded tone, for this run only.</summary>
        internal static string WithScope<T>(string argument = null, double rate = ScopeRate, params double[] tones) where T : ProgramRunner
        {
            string wav = Path.Combine(Path.GetTempPath(), "lancer-scope-tone.wav");
            WriteWav(wav, rate, 1000000, tones.Length > 0 ? tones : new[] { Tone });
            Environment.SetEnvironmentVariable("BELTARA_SCOPE_WAVEFORM", wav);
            try
            {
                return ProgramRunner.Start<T>(argument);
            }
            finally
            {
                Environment.SetEnvironmentVariable("BELTARA_SCOPE_WAVEFORM", null);
            }
        }

        /// <summary>
        /// Holds the next record the source delivers 3 s in a data-ready handler, as a slow machine
        /// takes over it; returns once it is held.
        /// </summary>
        internal static void HoldNextRecord(IAcqSource source, Identifier analysisId)
        {
            ManualResetEvent held = new ManualResetEvent(false);
            int once = 0;
            source.DataSrc.GetEventsObject(analysisId).DataReady += delegate
            {
                if (Interlocked.Exchange(ref once, 1) == 0)
                {
                    held.Set();
                    Thread.Sleep(3000);
                }
            };
            held.WaitOne(30000);
        }

        private static string Run(string job, string file)
        {
            return WithScope<SourceRecallJob>(job + "|" + file);
        }

        [Fact]
        public void ScopeToneArrivesAsIqAtItsOffsetAndStopEndsTheRun()
        {
            string log = WithScope<AcquisitionJob>();
            Assert.True(log.Contains("spectrum;peak=1000;stopped"), log);
        }

        /// <summary>
        /// Spectrum CF 13.5 MHz, Span 10 MHz (the acquisition's 40 MHz would start below 0 Hz):
        /// Run shows the 12 and 15 MHz tones at their level, and Save As writes them.
        /// </summary>
        [Fact]
        public void CentreBelowHalfTheAcquisitionBandwidthShowsAndSavesBothTones()
        {
            string log = WithScope<LowCentreJob>(null, ScopeRate, 12e6, 15e6);
            Assert.True(log == "peaks 12000,15000 dBm -10,-10;saved dBm -10,-10", log);
        }

        /// <summary>
        /// Spectrum CF 40 MHz, Span 40 MHz (past the scope's 50 MHz Nyquist): the status bar says so
        /// and Single Sequence ends; Run > Continuous runs it again, and CF 20 MHz entered while it runs reaches the source: the marker bar's
        /// Peak finds the tone.
        /// </summary>
        [Fact]
        public void BandPastNyquistSaysSoAndSingleSequenceEndsThenPeakFindsTheTone()
        {
            string log = WithScope<PastNyquistJob>();
            Assert.True(log == "Freq/AcqBW exceed digitizer nyquist rate;stopped;running;peak 21000 dBm -10", log);
        }

        /// <summary>
        /// Spectrum and Spectrogram on an 80 MS/s scope, File > Preset, then Spectrum alone and its CF
        /// entered as 20 MHz: it draws both tones, as on a first start (the Preset left the removed
        /// Spectrogram as the chain's primary; the Spectrum, not primary, got no record).
        /// </summary>
        [Fact]
        public void ASpectrumOpenedAfterPresetDrawsTheTonesOfAnEightyMsScope()
        {
            string log = WithScope<PresetReopenJob>(null, 80e6, 12e6, 30e6);
            Assert.True(log == "drawn True", log);
        }

        /// <summary>
        /// File > Application Presets > Spectrogram (saved on a 100 MS/s scope, Acq BW 40 MHz) on an
        /// 80 MS/s scope, then the Spectrogram's CF 20 MHz: the Spectrum draws both tones (Acq BW
        /// stayed at 40 MHz, past the 32 MHz its field allows: nothing was drawn).
        /// </summary>
        [Fact]
        public void AnApplicationPresetOnAnEightyMsScopeDrawsTheTones()
        {
            string log = WithScope<AppPresetDrawJob>(null, 80e6, 12e6, 30e6);
            Assert.True(log == "drawn True", log);
        }

        /// <summary>
        /// The same, then the Spectrogram selected, File > Preset, and the preset and CF 20 MHz again:
        /// the Spectrum draws both tones again (the Preset left the source at the 25.6 MHz span and
        /// 22 MHz CF that the Spectrogram, set up running while the Preset closed the displays, took;
        /// the preset's Span 40 MHz then stayed, past the scope's span: nothing was drawn).
        /// </summary>
        [Fact]
        public void AnApplicationPresetAfterPresetOnAnEightyMsScopeDrawsTheTones()
        {
            string log = WithScope<AppPresetAgainDrawJob>(null, 80e6, 12e6, 30e6);
            Assert.True(log == "drawn True;drawn True", log);
        }

        /// <summary>
        /// The Spectrum's CF and Span entered below its graph as 21 MHz and 100 kHz, then Run: the
        /// acquisition narrows to the span and the tone shows at 21 MHz and -10 dBm.
        /// </summary>
        [Fact]
        public void NarrowSpanShowsTheToneAtItsLevel()
        {
            string log = WithScope<NarrowSpanJob>();
            Assert.True(log == "Acq BW: 100 kHz;peak 21000 kHz -10 dBm", log);
        }

        /// <summary>
        /// Run > Continuous, then the Spectrum's CF entered while a record holds the data source
        /// longer than the source waits for its stop (as on a slow machine): the run goes on, at
        /// the new centre.
        /// </summary>
        [Fact]
        public void CentreEnteredWhileARecordIsSlowKeepsTheRunGoing()
        {
            string log = WithScope<SlowStopJob>();
            Assert.True(log == "running;peak 21000 dBm -10", log);
        }

        /// <summary>
        /// Run > Continuous, CF entered, and another CF while the data source, restarted by its stop
        /// for the first, is slow to leave that stop (as on a loaded machine): the run goes on at the
        /// second centre (its stop was dropped, the source stayed at the first centre with the
        /// Spectrum at "Can't get acquisition data record", and later stops restarted it).
        /// </summary>
        [Fact]
        public void CentreEnteredWhileTheSourceRestartsReachesIt()
        {
            string log = WithScope<HeldStopJob>();
            Assert.True(log == "running;peak 21000 dBm -10", log);
        }

        /// <summary>
        /// Spectrum and Amplitude vs Time running: 20 entries in the Spectrum's CF and Span, one of them
        /// no number, keep the run going: after each a new record comes with Run on.
        /// </summary>
        [Fact]
        public void EntriesWhileRunningBesideAmplitudeVsTimeKeepTheRunGoing()
        {
            string log = WithScope<EntriesBesideTimeJob>();
            Assert.True(log == "20 of 20 entries running", log);
        }

        /// <summary>
        /// Spectrum and Amplitude vs Time at 22 MHz, 10 MHz, Markers > Peak on the 21 MHz tone, Run
        /// off while a record is held, Markers > Marker to Center Frequency, Run: the Spectrum draws
        /// the tone at its new centre (it stayed at "Can't get acquisition data record").
        /// </summary>
        [Fact]
        public void MarkerToCenterWithTheRunStoppedShowsTheToneAtTheNewCentre()
        {
            string log = WithScope<MarkerToCenterJob>();
            Assert.True(log == "centre 21000 kHz;peak 21000 dBm -10", log);
        }

        /// <summary>
        /// A .tiq recalled as File > Recall does, Run, CF 22 MHz entered while a record is held, Run
        /// off and on: the Spectrum shows the scope's tone at the new centre (every display stayed at
        /// "Can't get acquisition data record").
        /// </summary>
        [Fact]
        public void RunOnRecalledDataFollowsACentreEnteredWhileRunning()
        {
            string log = WithScope<RecallRunJob>();
            Assert.True(log == "peak 21000 dBm -10", log);
        }

        /// <summary>
        /// Run at CF 35 MHz, Span 20 MHz, stop, recall a .wfm of a 26 MHz tone, enter CF 20 MHz and
        /// Span 40 MHz, recall it again: the Spectrum shows its tone from 0 to 40 MHz (the record was
        /// made at the old 20 MHz span: "Can't get acquisition data record").
        /// </summary>
        [Fact]
        public void WfmRecalledAfterEntriesIsMadeAtTheNewSpan()
        {
            string log = WithScope<WfmRecallEntryJob>(WriteWfm(26e6));
            Assert.True(log == "peak 26000 dBm 10", log);
        }

        /// <summary>
        /// The Spectrum at 35 MHz, 20 MHz, stopped; a .tiq at 25 MS/s recalled as File > Recall does
        /// (data only), CF 20 MHz and Span 40 MHz entered, Amplitude vs Time added, Run: the
        /// acquisition takes the 40 MHz span and the Spectrum shows the tone (it stayed at Acq BW
        /// 20 MHz, "Can't get acquisition data record").
        /// </summary>
        [Fact]
        public void RunAfterRecallEntriesAndADisplayAddedAcquiresTheDisplaysSpan()
        {
            string tiq = Path.Combine(Path.GetTempPath(), "lancer-recall-25M.tiq");
            ProgramRunner.WriteTiq(tiq, 35e6, 25e6, new double[50000], new double[50000]);
            string log = WithScope<RecallAddRunJob>(tiq);
            Assert.True(log == "Acq BW: 40 MHz;peak 21000 dBm -10", log);
        }

        [Fact]
        public void TiqRecallFillsTheDataCacheAndAFileWithoutDataSetsIsRefused()
        {
            int[] iq = new int[2000];
            double[] i = new double[iq.Length / 2], q = new double[i.Length];
            for (int k = 0; k < iq.Length; k++)
            {
                iq[k] = (k * 7919) % 20001 - 10000;
                (k % 2 == 0 ? i : q)[k / 2] = iq[k] * 1e-7;
            }
            string tiq = Path.Combine(Path.GetTempPath(), "lancer-recall.tiq");
            ProgramRunner.WriteTiq(tiq, 2.4e9, 10e6, i, q);
            string log = Run("tiq", tiq);
            Assert.True(log.Contains("source;record;cf=2400000000;fs=10000000;samples=" + Checksum(iq)), log);

            string empty = Path.Combine(Path.GetTempPath(), "lancer-empty.tiq");
            ProgramRunner.WriteTiq(empty, 2.4e9, 10e6, new double[0], new double[0]);
            log = Run("tiq", empty);
            Assert.True(log.Contains("error Restore error - 0 frames not supported"), log);
        }

        [Fact]
        public void WfmRecallGoesThroughTheDownconverterLikeAnAcquisition()
        {
            string log = Run("wfm", WriteWfm());
            Assert.True(log.Contains("source;record;cf=20000000;span=5000000;offset=1000"), log);
        }

        /// <summary>
        /// File > Recall, answered as a user would: two .tiq files (asked about their setup, recalled
        /// without it), a .wfm (not asked) and a text file (refused); the spectrum shows each tone.
        /// </summary>
        [Fact]
        public void FileRecallOpensTiqAndWfmFilesAndRefusesATextFile()
        {
            string text = Path.Combine(Path.GetTempPath(), "lancer-notes.txt");
            File.WriteAllText(text, "not data");
            string log = WithScope<FileRecallJob>(string.Join("|", FileRecallJob.Tiq(500e3) + ">500", FileRecallJob.Tiq(-250e3) + ">-250", WriteWfm() + ">1000", text + ">"));
            Assert.True(log == "types Setup files,Trace,Acquisition data (with Setup),Scope waveform (wfm);setup?;peak 500;setup?;peak -250;peak 1000;Invalid Filename", log);
        }

        /// <summary>
        /// The trace panel's Save Trace As, under a generated name, then File > Recall of that file:
        /// the trace shows it as its recalled trace.
        /// </summary>
        [Fact]
        public void SavedTraceTakesItsExtensionAndFileRecallShowsItAsTheRecalledTrace()
        {
            string log = WithScope<FileRecallJob>(FileRecallJob.Tiq(500e3) + ">500|" + FileRecallJob.Tiq(-250e3) + ">-250");
            Assert.True(log == "setup?;peak 500;setup?;peak -250;.Specan;peak 500;RestoreFromFile True", log);
        }

        /// <summary>
        /// MMEM:LOAD:IQ through the PI client with the spectrogram open, as a remote user would.
        /// </summary>
        [Fact]
        public void RemoteIqLoadWorksWithTheSpectrogramOpen()
        {
            string log = ProgramRunner.Start<RemoteSpectrogramJob>("MMEM:LOAD:IQ '" + FileRecallJob.Tiq(500e3) + "'\nSYST:ERR?");
            Assert.True(log.StartsWith("spectrogram;0,\"No error\";"), log);
        }

        /// <summary>A real tone (21 MHz unless given) of the scope's rate, as the scope saves a .wfm.</summary>
        private static string WriteWfm(double tone = Tone)
        {
            double[] samples = new double[1000000];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = Math.Cos(2 * Math.PI * tone / ScopeRate * i);
            }
            NormalizedVector vector = new NormalizedVector(samples);
            vector.XIncr = 1 / ScopeRate;
            string wfm = Path.Combine(Path.GetTempPath(), "lancer-recall.wfm");
            using (FileStream f = new FileStream(wfm, FileMode.Create, FileAccess.ReadWrite))
            {
                WfmWriter.Write(vector, f);
            }
            return wfm;
        }

        [Fact]
        public void SaveDataWritesAllSelectedOrCurrentRecordsWholeOrOverTheAnalysisLength()
        {
            // Three acquisitions (I = 1, 2, 3 mV; Q counts the samples in uV) recalled into the history.
            using (RSA6100DataFile file = new RSA6100DataFile())
            {
                file.OpenWrite(SaveDataJob.Tiq, DataFile.SaveFormat.Internal);
                DataSetsHeader header = file.GetDataSetsHeader(0);
                header.Version = "0.2";
                header.SamplingFrequency = 1e6;
                header.NumberSamples = 10000;
                header.SampleType = DataSamplesType.IQ;
                header.NumberFormat = DataNumberFormat.Int32;
                header.Scaling = 1e-6;
                header.ProductSpecificIdentifer = "Test";
                header.AddProductSpecificElement("Frequency", 1e9, Units.Hz);
                header.AddProductSpecificElement("ReferenceLevel", 0.0, Units.dBm);
                header.AddProductSpecificElement("AcquisitionBandwidth", 8e5, Units.Hz);
                header.AddProductSpecificElement("Source", "Zalrotor.RF.Lancer.Sources.RFInputSource", Units.None);
                foreach (string name in new string[] { "SerialNumber", "FirmwareVersion", "OptionKey", "MaxBoardSpan", "MaxBoardSamplingFrequency", "MaxSpan", "HighResolutionMode", "PreAcquisitionLength", "PostAcquisitionLength", "RFAttenuation", "DitherOn", "Preamp", "TriggerOutputOffset", "Status" })
                {
                    header.AddProductSpecificElement(name, "0", Units.None);
                }
                for (int r = 1; r <= 3; r++)
                {
                    header.AddDataSet(new DataSetHeader(0M, r * 0.01M, -1, -1, 0));
                }
                for (int r = 1; r <= 3; r++)
                {
                    int[] iq = new int[2 * header.NumberSamples];
                    for (int k = 0; k < iq.Length; k++)
                    {
                        iq[k] = k % 2 == 0 ? 1000 * r : k / 2;
                    }
                    file.WriteSamples(iq, 0, iq.Length);
                }
            }
            string log = ProgramRunner.Start<SaveDataJob>();
            Assert.Matches(@"^AllFromHistory EntireRecord 1000,0 2000,0 3000,0 of 10000;SelectedFromHistory Selection 2000,2000 3000,2000 of 3000;CurrentInHistory EntireRecord (\d)000,0 of 10000;current \1;recalled 2$", log);
        }

        /// <summary>
        /// Three acquisitions of a run at 35 MHz, 20 MHz, RBW 2 kHz selected and saved as Tools > Options
        /// "Selected frames" saves them; File > Save on trigger TIQ, 20 files, Run at Span 25 MHz:
        /// each file holds the samples of the first save (the running analysis' reads of the live
        /// records refilled the cache's read buffer before the save had copied it).
        /// </summary>
        [Fact]
        public void SaveOnTriggerWhileRunningWritesTheSelectedRecordsOwnSamples()
        {
            string log = WithScope<SaveSelectedOnTriggerJob>(null, ScopeRate, 21e6, 35e6);
            Assert.True(log == "20 of 20 equal", log);
        }

        internal static string Checksum(int[] iq)
        {
            long sum = 0;
            for (int i = 0; i < iq.Length; i++)
            {
                sum += (long)iq[i] * (i + 1);
            }
            return sum.ToString();
        }

        private static void WriteWav(string path, double rate, int count, double[] tones)
        {
            WriteWav(path, rate, Enumerable.Range(0, count).Select(i => tones.Sum(tone => 0.1 * Math.Cos(2 * Math.PI * tone / rate * i))).ToArray());
        }

        /// <summary>Writes a .wav of 32-bit float samples (volts) taken at rate, as the stand-in scope reads it.</summary>
        internal static void WriteWav(string path, double rate, double[] samples)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray());
                w.Write(36 + samples.Length * 4);
                w.Write("WAVEfmt ".ToCharArray());
                w.Write(16);
                w.Write((short)3);
                w.Write((short)1);
                w.Write((uint)rate);
                w.Write((uint)rate * 4);
                w.Write((short)4);
                w.Write((short)32);
                w.Write("data".ToCharArray());
                w.Write(samples.Length * 4);
                foreach (double v in samples)
                {
                    w.Write((float)v);
                }
            }
        }
    }

    /// <summary>
    /// File > Save As acquisition data, as the window's Save does it, with the records and time
    /// chosen in the Options panel's save settings; logs each data set's first I,Q and the length
    /// of the saved file.
    /// </summary>
    public class SaveDataJob : ProgramRunner
    {
        internal static readonly string Tiq = Path.Combine(Path.GetTempPath(), "lancer-history3.tiq");

        protected override void Job(IAnalysis analysis)
        {
            AddAndRecall<ISpectrumAnalyzerMeasurement>(analysis, "specan", Tiq, 1e9, 5e5);
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            IReAnalyze replay = (IReAnalyze)parameters;
            Wait(() => parameters.AcquisitionHistoryProvider.NumberAcquisitions.Value == 3 && !parameters.Reanalysing.Value);
            Save(analysis, SaveDataRecordSelection.AllFromHistory, SaveDataTimeSelection.EntireRecord);
            // Acquisitions 2 to 3 selected in the history panel and the analysis time set; the
            // current record is the one the analysis shows.
            using (m_system.ISDB.BeginTransaction())
            {
                replay.AcquisitionStart.Value = 2;
                parameters.AnalysisTiming.Offset.Value = 2e-3;
                parameters.AnalysisTiming.LengthRequested.Auto = false;
                parameters.AnalysisTiming.LengthRequested.Value = 3e-3;
            }
            Save(analysis, SaveDataRecordSelection.SelectedFromHistory, SaveDataTimeSelection.Selection);
            Save(analysis, SaveDataRecordSelection.CurrentInHistory, SaveDataTimeSelection.EntireRecord);
            Log("current " + Current(replay));
            // The saved selection recalls as two acquisitions.
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => SaveDataForm.Restore(HISubsystem.MainWindow, Saved(SaveDataRecordSelection.SelectedFromHistory), false, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0])));
            Log("recalled " + parameters.AcquisitionHistoryProvider.NumberAcquisitions.Value);
        }

        private static string Saved(SaveDataRecordSelection records)
        {
            return Path.Combine(Path.GetTempPath(), "lancer-saved-" + records + ".tiq");
        }

        private static int Current(IReAnalyze replay)
        {
            string index, time;
            int acquisition, frame;
            replay.GetCurrentAnalysis(out index, out time, out acquisition, out frame);
            return acquisition;
        }

        private void Save(IAnalysis analysis, SaveDataRecordSelection records, SaveDataTimeSelection time)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                m_system.GlobalHIParameters.SaveDataRecords.Value = records;
                m_system.GlobalHIParameters.SaveDataTime.Value = time;
            }
            string saved = Saved(records);
            File.Delete(saved);
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => SaveDataForm.Save(HISubsystem.MainWindow, saved, true, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0])));
            string text = records + " " + time;
            if (File.Exists(saved))
            {
                using (RSA6100DataFile file = new RSA6100DataFile())
                {
                    file.OpenRead(saved);
                    DataSetsHeader header = file.GetDataSetsHeader(0);
                    int[] iq = new int[2 * header.NumberSamples];
                    foreach (DataSetHeader unused in header.DataSets)
                    {
                        file.ReadSamples(iq, 0, iq.Length);
                        text += " " + Math.Round(iq[0] * header.Scaling * 1e6) + "," + Math.Round(iq[1] * header.Scaling * 1e6);
                    }
                    text += " of " + header.NumberSamples;
                }
            }
            Log(text);
        }
    }

    /// <summary>
    /// Amplitude vs Time and the Spectrum at 35 MHz, 20 MHz, RBW 2 kHz, run and stopped; three
    /// acquisitions selected and saved as the reference; Save on trigger TIQ 20 times at Span 25 MHz;
    /// logs how many of the files hold the reference's samples.
    /// </summary>
    public class SaveSelectedOnTriggerJob : SpectrumEntryJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Add<IMeasurement>(analysis, "magVsTime");
            Start(analysis, "35 MHz", "20 MHz");
            Wait(() => Whole(m_trace) && m_trace[0].x > 24.9e6, 30);
            IAcquisitionSourceInternal source = (IAcquisitionSourceInternal)Source();
            ISpectrumAnalyzerMeasurement spectrum = (ISpectrumAnalyzerMeasurement)((IAnalysisInternal)analysis).GetMeasurement("specan");
            using (m_system.ISDB.BeginTransaction())
            {
                spectrum.Parameters.ResolutionBandwidth.Auto = false;
                spectrum.Parameters.ResolutionBandwidth.Value = 2e3;
            }
            // RBW 2 kHz lengthens the records to some 24000 samples; the three before the last are saved.
            IProvideAcquisitionHistory history = m_parameters.AcquisitionHistoryProvider;
            Wait(() => ((IAcqSource)source).Settings.AcquisitionSettings.AcquisitionSamples.Value > 20000);
            ulong count = m_trace.NewValueCount;
            Wait(() => m_trace.NewValueCount > count + 4);
            Click("menuRunRun_Click");
            Wait(() => !m_parameters.Run.Value && !source.Running);
            int n = (int)history.NumberAcquisitions.Value;
            DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lancer-save-selected-on-trigger"));
            Array.ForEach(dir.GetFiles(), f => f.Delete());
            string reference = Path.Combine(dir.FullName, "reference.tiq");
            using (m_system.ISDB.BeginTransaction())
            {
                ((IReAnalyze)m_parameters).AcquisitionStart.Value = n - 3;
                ((IReAnalyze)m_parameters).AcquisitionStop.Value = n - 1;
                m_system.GlobalHIParameters.SaveDataRecords.Value = SaveDataRecordSelection.SelectedFromHistory;
                m_system.GlobalHIParameters.GeneratedSaveFilenameFolder.Value = dir.FullName;
            }
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => SaveDataForm.Save(HISubsystem.MainWindow, reference, true, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0])));
            Click("menuFileSaveOnTrigger_Click");
            ISaveOnTrigger save = (ISaveOnTrigger)typeof(AcqSource).GetField("m_saveOnTrigger", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(source);
            using (m_system.ISDB.BeginTransaction())
            {
                save.SaveData.Value = true;
                save.SelectedSaveDataFormat.Value = Enumerable.Range(0, save.AvailableSaveDataFormats.Count).First(i => save.AvailableSaveDataFormats[i] == "TIQ");
                save.MaxSaves.Value = 20;
            }
            Enter("tecSpan", "25 MHz");
            Click("menuRunRun_Click");
            Wait(() => dir.GetFiles().Count(f => f.Extension.ToLower() == ".tiq") == 21, 60);
            Click("menuRunRun_Click");
            Wait(() => !source.Running);
            Func<string, string> samples = path =>
            {
                using (RSA6100DataFile file = new RSA6100DataFile())
                {
                    file.OpenRead(path);
                    DataSetsHeader header = file.GetDataSetsHeader(0);
                    int[] iq = new int[2 * header.NumberSamples];
                    return string.Join(" ", header.DataSets.Select(d => file.ReadSamples(iq, 0, iq.Length) + ":" + AcquisitionTests.Checksum(iq)).ToArray());
                }
            };
            string[] saved = dir.GetFiles().Where(f => f.Extension.ToLower() == ".tiq" && f.FullName != reference).Select(f => f.FullName).ToArray();
            Log(saved.Count(f => samples(f) == samples(reference)) + " of " + saved.Length + " equal");
        }
    }

    /// <summary>
    /// Adds the Spectrum display, tunes the analysis to 20 MHz and 5 MHz span, runs it on the
    /// stand-in scope as the Run button does, reads the peak and stops.
    /// </summary>
    public class AcquisitionJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            ISpectrumAnalyzerMeasurement measurement = Add<ISpectrumAnalyzerMeasurement>(analysis, "specan");
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            using (m_system.ISDB.BeginTransaction())
            {
                parameters.SpectrumCenterFrequency.Value = AcquisitionTests.Center;
                parameters.SpectrumSpan.Value = AcquisitionTests.Span;
                parameters.MeasurementBandwidth.Value = AcquisitionTests.Span;
                parameters.Run.Value = true;
            }
            IWaveformResult trace = measurement.Results.Trace1;
            if (Wait(() => Whole(trace)))
            {
                WaveformPoint peak = trace[0];
                for (int i = 1; i < trace.Count; i++)
                {
                    if (trace[i].yMaximum > peak.yMaximum) peak = trace[i];
                }
                Log("spectrum;peak=" + Math.Round((peak.x - AcquisitionTests.Center) / 1e3));
            }
            using (m_system.ISDB.BeginTransaction())
            {
                parameters.Run.Value = false;
            }
            IAcqSource source = Source();
            Log(Wait(() => !((IAcquisitionSourceInternal)source).Running && !source.AcqControl.Running) ? "stopped" : "running");
        }
    }

    /// <summary>The Spectrum display added, its CF and Span entered as the user types them, Run.</summary>
    public abstract class SpectrumEntryJob : ProgramRunner
    {
        protected IWaveformResult m_trace;
        protected ILancerAnalysisParameters m_parameters;

        protected void Start(IAnalysis analysis, string cf, string span)
        {
            m_trace = Add<ISpectrumAnalyzerMeasurement>(analysis, "specan").Results.Trace1;
            m_parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            Enter("tecCenter", cf);
            Enter("tecSpan", span);
            if (!m_parameters.Run.Value)
            {
                Click("menuRunRun_Click");
            }
        }

        protected void Enter(string name, string text)
        {
            NumericEntryControl entry = null;
            Wait(() => (entry = (NumericEntryControl)HISubsystem.MainWindow.Invoke((Func<Control>)(() => HISubsystem.MainWindow.MdiChildren.OfType<RSAView>()
                .Where(v => v.MeasurementInformation.MeasurementIdentifier == "specan").Select(v => DataJobsTests.Find(v, typeof(FrequencyHorizontalControl)))
                .Where(axis => axis != null).Select(axis => DataJobsTests.Find(WindowPanelTests.Field<Control>(axis, name), typeof(NumericEntryControl))).FirstOrDefault()))) != null);
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                entry.Text = text;
                typeof(NumericEntryControl).GetMethod("Commit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(entry, null);
            });
        }

        /// <summary>The trace's highest point and, if asked, the highest one more than 1 MHz from it (kHz and dBm).</summary>
        protected string Peaks(int count)
        {
            List<WaveformPoint> points = Enumerable.Range(0, m_trace.Count).Select(i => m_trace[i]).OrderByDescending(p => p.yMaximum).ToList();
            WaveformPoint[] peaks = new[] { points[0], points.First(p => Math.Abs(p.x - points[0].x) > 1e6) }.Take(count).OrderBy(p => p.x).ToArray();
            return string.Join(",", peaks.Select(p => Math.Round(p.x / 1e5) * 100)) + " dBm " + string.Join(",", peaks.Select(p => Math.Round(p.yMaximum)));
        }
    }

    public class LowCentreJob : SpectrumEntryJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Start(analysis, "13.5 MHz", "10 MHz");
            string peaks = null;
            Wait(() => m_trace.Count > 0 && Whole(m_trace) && (peaks = Peaks(2)).StartsWith("12000,15000 "), 30);
            Log("peaks " + peaks);
            string saved = Path.Combine(Path.GetTempPath(), "lancer-low-centre.tiq");
            File.Delete(saved);
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => SaveDataForm.Save(HISubsystem.MainWindow, saved, true, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0])));
            using (RSA6100DataFile file = new RSA6100DataFile())
            {
                file.OpenRead(saved);
                DataSetsHeader header = file.GetDataSetsHeader(0);
                int[] iq = new int[2 * header.NumberSamples];
                file.ReadSamples(iq, 0, iq.Length);
                string cf;
                Units units;
                header.GetProductSpecificElement("Frequency", out cf, out units);
                // Each tone's level from the samples' DFT at its frequency (volts: dBm = 20 log A + 10).
                Log("saved dBm " + string.Join(",", new[] { 12e6, 15e6 }.Select(f =>
                {
                    double re = 0, im = 0, w = 2 * Math.PI * (f - double.Parse(cf)) / header.SamplingFrequency;
                    for (int n = 0; n < iq.Length / 2; n++)
                    {
                        re += iq[2 * n] * Math.Cos(w * n) + iq[2 * n + 1] * Math.Sin(w * n);
                        im += iq[2 * n + 1] * Math.Cos(w * n) - iq[2 * n] * Math.Sin(w * n);
                    }
                    return Math.Round(20 * Math.Log10(Math.Sqrt(re * re + im * im) * header.Scaling / (iq.Length / 2)) + 10);
                })));
            }
        }
    }

    public class PastNyquistJob : SpectrumEntryJob
    {
        protected override void Job(IAnalysis analysis)
        {
            ClientContext.Replace((ClientContext)HISubsystem.MainWindow.Invoke((Func<ClientContext>)(() => ClientContext.ClientID)));
            Click("menuRunSingleSequence_Click");
            Start(analysis, "40 MHz", "40 MHz");
            string shown = null;
            Wait(() => (shown = (string)HISubsystem.MainWindow.Invoke((Func<string>)(() => WindowPanelTests.Field<StatusBarPanel>(DataJobsTests.Find(HISubsystem.MainWindow, typeof(SourceStatusBar)), "panelHWStatusMessage").Text))).StartsWith("Freq"));
            Log(shown);
            Log(Wait(() => !m_parameters.Run.Value, 30) ? "stopped" : "running");
            Click("menuRunContinuous_Click");
            Log(Wait(() => m_parameters.Run.Value && ((IAcquisitionSourceInternal)Source()).Running) ? "running" : "stopped");
            Enter("tecCenter", "20 MHz");
            Wait(() => Whole(m_trace) && m_trace[0].x < 1e6 && Peaks(1).StartsWith("21000 "), 30);
            MarkerBar bar = null;
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                bar = (MarkerBar)DataJobsTests.Find(HISubsystem.MainWindow, typeof(MarkerBar));
                HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().First().Activate();
                bar.PeakSearch();
            });
            Thread.Sleep(300);
            IMeasurementMarkerParameter marker = m_parameters.Markers.ReferenceMarker.GetMeasurementMarker("specan");
            Log("peak " + Math.Round(marker.X[MarkerX.Frequency].XValue / 1e3) + " dBm " + Math.Round(marker.YValue));
        }
    }

    /// <summary>
    /// Run > Continuous at 20 MHz, 10 MHz; one record is held 3 s by its data-ready handler, and
    /// CF 22 MHz is entered meanwhile; logs whether the run goes on and the peak at the new centre.
    /// </summary>
    public class SlowStopJob : SpectrumEntryJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Click("menuRunContinuous_Click");
            Start(analysis, "20 MHz", "10 MHz");
            AcquisitionTests.HoldNextRecord(Source(), analysis.ID);
            Enter("tecCenter", "22 MHz");
            Wait(() => Whole(m_trace) && m_trace[0].x > 16.9e6 && Peaks(1).StartsWith("21000 "), 30);
            Log(m_parameters.Run.Value && ((IAcquisitionSourceInternal)Source()).Running ? "running" : "stopped");
            Log("peak " + Peaks(1));
        }
    }

    /// <summary>
    /// Run > Continuous at 20 MHz, 10 MHz; CF 22 MHz entered and, while a Stopped handler holds the
    /// data source 1.5 s in the stop for it, CF 23 MHz; logs whether the run goes on and the peak.
    /// </summary>
    public class HeldStopJob : SpectrumEntryJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Click("menuRunContinuous_Click");
            Start(analysis, "20 MHz", "10 MHz");
            Wait(() => Whole(m_trace) && Peaks(1).StartsWith("21000 "), 30);
            ManualResetEvent held = new ManualResetEvent(false);
            int once = 0;
            ((DataSource)Source().DataSrc).Stopped += delegate
            {
                if (Interlocked.Exchange(ref once, 1) == 0)
                {
                    held.Set();
                    Thread.Sleep(1500);
                }
            };
            Enter("tecCenter", "22 MHz");
            held.WaitOne(30000);
            Enter("tecCenter", "23 MHz");
            Wait(() => Whole(m_trace) && m_trace[0].x > 17.9e6 && Peaks(1).StartsWith("21000 "), 30);
            Log(m_parameters.Run.Value && ((IAcquisitionSourceInternal)Source()).Running ? "running" : "stopped");
            Log("peak " + Peaks(1));
        }
    }

    /// <summary>
    /// Amplitude vs Time and the Spectrum at 20 MHz, 10 MHz, running; 20 entries in the Spectrum's CF and
    /// Span (one "abc"); logs after how many a record came with the run going on.
    /// </summary>
    public class EntriesBesideTimeJob : SpectrumEntryJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Add<IMeasurement>(analysis, "magVsTime");
            Start(analysis, "20 MHz", "10 MHz");
            Wait(() => Whole(m_trace), 30);
            int running = 0;
            for (int i = 0; i < 20; i++)
            {
                ulong count = m_trace.NewValueCount;
                Enter(i % 2 == 0 ? "tecCenter" : "tecSpan", i == 10 ? "abc" : i % 2 == 0 ? 20 + i % 4 + " MHz" : 5 + i % 3 + " MHz");
                if (Wait(() => m_trace.NewValueCount > count + 1, 10) && m_parameters.Run.Value && ((IAcquisitionSourceInternal)Source()).Running)
                {
                    running++;
                }
            }
            Log(running + " of 20 entries running");
        }
    }

    /// <summary>
    /// The Spectrum at 35 MHz, 20 MHz, run and stopped; the .wfm the argument names recalled as
    /// File > Recall recalls it, CF 20 MHz and Span 40 MHz entered, the .wfm recalled again; logs the
    /// peak once the trace starts at 0 Hz.
    /// </summary>
    public class WfmRecallEntryJob : SpectrumEntryJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Start(analysis, "35 MHz", "20 MHz");
            Wait(() => Whole(m_trace) && m_trace[0].x > 24.9e6, 30);
            Click("menuRunRun_Click");
            Wait(() => !m_parameters.Run.Value);
            MethodInvoker recall = () => SaveDataForm.Restore(HISubsystem.MainWindow, Argument, false, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0]);
            HISubsystem.MainWindow.Invoke(recall);
            Wait(() => Whole(m_trace) && m_trace[0].x > 24.9e6 && Peaks(1).StartsWith("26000 "), 30);
            Enter("tecCenter", "20 MHz");
            Enter("tecSpan", "40 MHz");
            // The displays take the entries in a setup of their own, as a user reaches File > Recall.
            Thread.Sleep(2000);
            HISubsystem.MainWindow.Invoke(recall);
            Wait(() => Whole(m_trace) && m_trace[0].x < 1e6 && Peaks(1).StartsWith("26000 "), 30);
            Log("peak " + Peaks(1));
        }
    }

    /// <summary>
    /// Run off, the Spectrum at 35 MHz, 20 MHz, the .tiq the argument names recalled (data only), 20 MHz,
    /// 40 MHz entered, Amplitude vs Time added, Run; logs the status bar's Acq BW and the peak from 0 Hz.
    /// </summary>
    public class RecallAddRunJob : SpectrumEntryJob
    {
        protected override void Job(IAnalysis analysis)
        {
            m_trace = Add<ISpectrumAnalyzerMeasurement>(analysis, "specan").Results.Trace1;
            m_parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            Click("menuRunRun_Click");
            Wait(() => !m_parameters.Run.Value);
            Enter("tecCenter", "35 MHz");
            Enter("tecSpan", "20 MHz");
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => SaveDataForm.Restore(HISubsystem.MainWindow, Argument, false, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0])));
            Enter("tecCenter", "20 MHz");
            Enter("tecSpan", "40 MHz");
            Add<IMeasurement>(analysis, "magVsTime");
            Click("menuRunRun_Click");
            Wait(() => Whole(m_trace) && m_trace[0].x < 1e6 && Peaks(1).StartsWith("21000 "), 30);
            Log(((string)HISubsystem.MainWindow.Invoke((Func<string>)(() => WindowPanelTests.Field<StatusBarPanel>(DataJobsTests.Find(HISubsystem.MainWindow, typeof(SourceStatusBar)), "panelHWStatusMessage").Text))).Split(',')[0]);
            Log("peak " + Peaks(1));
        }
    }

    /// <summary>
    /// The Spectrum and Amplitude vs Time at 22 MHz, 10 MHz, running; the marker bar's Peak, Run off
    /// while a record is held, its Marker to Center, Run; logs the Spectrum's centre and peak.
    /// </summary>
    public class MarkerToCenterJob : SpectrumEntryJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Add<IMeasurement>(analysis, "magVsTime");
            Start(analysis, "22 MHz", "10 MHz");
            Wait(() => Whole(m_trace) && m_trace[0].x > 16.9e6 && Peaks(1).StartsWith("21000 "), 30);
            Action<Action<MarkerBar>> bar = a => HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().First(v => v.MeasurementInformation.MeasurementIdentifier == "specan").Activate();
                a((MarkerBar)DataJobsTests.Find(HISubsystem.MainWindow, typeof(MarkerBar)));
            });
            bar(b => b.PeakSearch());
            AcquisitionTests.HoldNextRecord(Source(), analysis.ID);
            Click("menuRunRun_Click");
            bar(b => b.MarkerToCenter());
            Click("menuRunRun_Click");
            Wait(() => Whole(m_trace) && m_trace[0].x < 16.1e6 && Peaks(1).StartsWith("21000 "), 30);
            Log("centre " + Math.Round(m_parameters.SpectrumCenterFrequency.Value / 1e3) + " kHz");
            Log("peak " + Peaks(1));
        }
    }

    /// <summary>
    /// The Spectrum at 20 MHz, 10 MHz, stopped; a .tiq of a 20.5 MHz tone recalled as File > Recall
    /// recalls it (data only); Run, CF 22 MHz entered while a record is held, Run off and on; logs the
    /// peak once the trace is at the new centre.
    /// </summary>
    public class RecallRunJob : SpectrumEntryJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Start(analysis, "20 MHz", "10 MHz");
            Click("menuRunRun_Click");
            Wait(() => !m_parameters.Run.Value);
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => SaveDataForm.Restore(HISubsystem.MainWindow, FileRecallJob.Tiq(500e3), false, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0])));
            Click("menuRunRun_Click");
            AcquisitionTests.HoldNextRecord(Source(), analysis.ID);
            Enter("tecCenter", "22 MHz");
            Click("menuRunRun_Click");
            Click("menuRunRun_Click");
            Wait(() => Whole(m_trace) && m_trace[0].x > 16.9e6 && Peaks(1).StartsWith("21000 "), 30);
            Log("peak " + Peaks(1));
        }
    }

    /// <summary>
    /// Stops the run the program starts in, adds the Spectrum, presses Run, enters "21 MHz" and
    /// "100 kHz" in its CF and Span entries while it runs; logs the status bar's acquisition bandwidth and the
    /// peak of the whole trace.
    /// </summary>
    public class NarrowSpanJob : WindowJob
    {
        protected override void Job(IAnalysis analysis)
        {
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            Click("menuRunRun_Click");
            Wait(() => !parameters.Run.Value);
            IWaveformResult trace = Add<ISpectrumAnalyzerMeasurement>(analysis, "specan").Results.Trace1;
            Control axis = null;
            Wait(() => (axis = OnWindow(() => HISubsystem.MainWindow.MdiChildren.Select(v => DataJobsTests.Find(v, typeof(SpectrumFrequencyAxisControl))).FirstOrDefault(c => c != null))) != null);
            Click("menuRunRun_Click");
            OnWindow(() => Enter(axis, "tecCenter", "21 MHz") + Enter(axis, "tecSpan", "100 kHz"));
            WaveformPoint peak = new WaveformPoint();
            Wait(() => Whole(trace) && trace[0].x > 20.9e6 && (peak = Enumerable.Range(0, trace.Count).Select(i => trace[i]).OrderBy(p => p.yMaximum).Last()).yMaximum > -20, 30);
            Log(OnWindow(() => WindowPanelTests.Field<StatusBarPanel>(DataJobsTests.Find(HISubsystem.MainWindow, typeof(SourceStatusBar)), "panelHWStatusMessage").Text).Split(',')[0]);
            Log("peak " + Math.Round(peak.x / 1e3) + " kHz " + Math.Round(peak.yMaximum) + " dBm");
        }

        /// <summary>Types the text in the entry and enters it, as its Enter key does.</summary>
        internal static int Enter(Control axis, string entry, string text)
        {
            NumericEntryControl nec = WindowPanelTests.Field<NumericEntryControl>(WindowPanelTests.Field<UnstackedTEC>(axis, entry), "nec");
            nec.Text = text;
            typeof(NumericEntryControl).GetMethod("Commit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(nec, null);
            return 0;
        }
    }

    /// <summary>Setup > Displays Spectrum and Spectrogram, File > Preset, Spectrum, its CF 20 MHz; logs whether it draws 12 and 30 MHz.</summary>
    public class PresetReopenJob : ReopenDrawJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Open();
            Open("Spectrogram", 2);
            HISubsystem.MainWindow.EndInvoke(Click("menuFilePreset_Click"));
            Open();
            LogDrawn(() => HISubsystem.MainWindow.MdiChildren.Select(v => DataJobsTests.Find(v, typeof(SpectrumFrequencyAxisControl))).First(c => c != null));
        }

        /// <summary>The CF of the axis entered as 20 MHz; logs whether the Spectrum draws 12 and 30 MHz.</summary>
        protected void LogDrawn(Func<Control> axis)
        {
            OnWindow(() => NarrowSpanJob.Enter(axis(), "tecCenter", "20 MHz"));
            Log("drawn " + Wait(() => { var drawn = Drawn("specan", TraceInk(p => p.Trace1)); return new[] { 12e6, 30e6 }.All(f => drawn.Any(p => Math.Abs(p.X - f) < 300e3 && p.Y > -20)); }));
        }
    }

    /// <summary>File > Application Presets > Spectrogram, the Spectrogram's CF 20 MHz; logs whether the Spectrum draws 12 and 30 MHz.</summary>
    public class AppPresetDrawJob : PresetReopenJob
    {
        protected override void Job(IAnalysis analysis)
        {
            AppPreset("Spectrogram");
            Wait(() => OnWindow(() => HISubsystem.MainWindow.MdiChildren.OfType<SpectrogramView>().Any()));
            LogDrawn(() => DataJobsTests.Find(HISubsystem.MainWindow.MdiChildren.OfType<SpectrogramView>().Single(), typeof(FrequencyHorizontalControl)));
        }
    }

    /// <summary>AppPresetDrawJob, the Spectrogram selected, File > Preset, then AppPresetDrawJob again; logs whether the Spectrum draws 12 and 30 MHz each time.</summary>
    public class AppPresetAgainDrawJob : AppPresetDrawJob
    {
        protected override void Job(IAnalysis analysis)
        {
            base.Job(analysis);
            // The Spectrogram selected, as a click in its CF field selects it.
            OnWindow(() => { HISubsystem.MainWindow.MdiChildren.OfType<SpectrogramView>().Single().Activate(); return 0; });
            Wait(() => m_system.AnalysisChains.GetAnalysisChain(analysis.ID).PrimaryMeasurementView.StartsWith("spectrogram"));
            HISubsystem.MainWindow.EndInvoke(Click("menuFilePreset_Click"));
            base.Job(analysis);
        }
    }

    /// <summary>
    /// Recalls the file that the argument names ("tiq|file" or "wfm|file") into the RF input source
    /// of the default chain and logs the record it delivers.
    /// </summary>
    public class SourceRecallJob : ProgramRunner
    {
        private IDataSource m_dataSource;
        private SrcDataReadyEventArgs m_ready;
        private AutoResetEvent m_readyEvent = new AutoResetEvent(false);

        protected override void Job(IAnalysis analysis)
        {
            IAcqSource source = null;
            if (!Wait(() => (source = Source()) != null))
            {
                return;
            }
            Log("source");
            string[] argument = Argument.Split('|');
            string job = argument[0], file = argument[1];
            Identifier analysisId = analysis.ID;
            m_dataSource = source.DataSrc;
            // No measurement has registered the analysis with the data source yet; the test does.
            IDataSourceEvents events = m_dataSource.GetEventsObject(analysisId) ?? m_dataSource.Register((IAnalysisInternal)m_system.Analyses.GetAnalysisInstance(analysisId));
            events.DataReady += OnDataReady;
            if (job == "tiq")
            {
                m_system.RestoreData(file, false, false, DataFormat.Internal, analysisId);
                IQRecord record = Record();
                if (record != null)
                {
                    RFDataSettings data = (RFDataSettings)record.GetDataSettingsObject();
                    IQArray iq = new IQArray();
                    record.GetData(0, 1000, iq);
                    int[] ints = new int[iq.Count * 2];
                    for (int i = 0; i < iq.Count; i++)
                    {
                        ints[2 * i] = (int)Math.Round(iq[i].I / record.ScalingFactor);
                        ints[2 * i + 1] = (int)Math.Round(iq[i].Q / record.ScalingFactor);
                    }
                    Log("cf=" + data.CenterFrequency + ";fs=" + data.SamplingFrequency + ";samples=" + AcquisitionTests.Checksum(ints));
                }
                return;
            }

            source.Settings.CenterFrequency.Value = AcquisitionTests.Center;
            source.Settings.Span.Value = AcquisitionTests.Span;
            m_system.RestoreData(file, false, false, DataFormat.Internal, analysisId);
            LogTone(Record());
        }

        private void OnDataReady(object sender, EventArgs e)
        {
            SrcDataReadyEventArgs args = e as SrcDataReadyEventArgs;
            if (args != null && (args.ReasonForEvent & SrcDataReadyEventArgs.DataReadyReason.NewRecord) != 0)
            {
                m_ready = args;
                m_readyEvent.Set();
            }
        }

        private IQRecord Record()
        {
            if (!m_readyEvent.WaitOne(30000))
            {
                return null;
            }
            Log("record");
            return (IQRecord)m_dataSource.GetDataSetObject().GetRecordSet(m_ready.RecordSetId).GetRecord(m_ready.RecordId);
        }

        /// <summary>
        /// Centre, span and the tone's offset from the centre in kHz, from the mean phase step.
        /// </summary>
        private void LogTone(IQRecord record)
        {
            if (record == null)
            {
                return;
            }
            RFDataSettings data = (RFDataSettings)record.GetDataSettingsObject();
            IQArray iq = new IQArray();
            record.GetData(0, 4096, iq);
            double re = 0, im = 0;
            for (int i = 1; i < iq.Count; i++)
            {
                re += iq[i].I * iq[i - 1].I + iq[i].Q * iq[i - 1].Q;
                im += iq[i].Q * iq[i - 1].I - iq[i].I * iq[i - 1].Q;
            }
            double offset = Math.Atan2(im, re) / (2 * Math.PI) * data.SamplingFrequency;
            Log("cf=" + data.CenterFrequency + ";span=" + data.Span + ";offset=" + Math.Round(offset / 1e3));
        }
    }

    /// <summary>
    /// Runs the window's File > Recall handler on each file the argument names ("|" between them),
    /// answering its dialogs as a user would (a timer on the window's thread): the file dialog
    /// takes the name, the setup question is answered without the setup, a message is read and
    /// closed. With two files it first saves a trace with the trace panel's Save Trace As under
    /// its generated name and recalls that file after them.
    /// </summary>
    public class FileRecallJob : ProgramRunner
    {
        private string m_file;
        private bool m_types;

        /// <summary>A .tiq of a tone at the offset from 20 MHz, 6.25 MS/s.</summary>
        internal static string Tiq(double offset)
        {
            string tiq = Path.Combine(Path.GetTempPath(), "lancer-recall" + offset + ".tiq");
            double[] i = new double[50000], q = new double[i.Length];
            for (int k = 0; k < i.Length; k++)
            {
                i[k] = 0.1 * Math.Cos(2 * Math.PI * offset / 6.25e6 * k);
                q[k] = 0.1 * Math.Sin(2 * Math.PI * offset / 6.25e6 * k);
            }
            WriteTiq(tiq, AcquisitionTests.Center, 6.25e6, i, q);
            return tiq;
        }

        protected override void Job(IAnalysis analysis)
        {
            ISpectrumAnalyzerMeasurement specan = Add<ISpectrumAnalyzerMeasurement>(analysis, "specan");
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            using (m_system.ISDB.BeginTransaction())
            {
                // The display is the chain's primary one, whose trace files File > Recall lists.
                m_system.AnalysisChains.GetAnalysisChain(analysis.ID).PrimaryMeasurementView = MeasurementViewParser.MeasurementViewIdentifier("specan", 0);
                Source().Settings.CenterFrequency.Value = AcquisitionTests.Center;
                Source().Settings.Span.Value = AcquisitionTests.Span;
                parameters.SpectrumCenterFrequency.Value = AcquisitionTests.Center;
                parameters.SpectrumSpan.Value = 4e6;
                parameters.MeasurementBandwidth.Value = 4e6;
            }
            string[] files = Argument.Split('|');
            m_types = files.Length > 2;
            string saved = null;
            foreach (string[] file in files.Select(f => f.Split('>')))
            {
                // In the folder the dialog opens in.
                File.Copy(file[0], Path.Combine(FileNames.GeneratedSaveFilenameFolder, Path.GetFileName(file[0])), true);
                Recall(Path.GetFileName(file[0]), specan.Results.Trace1, file[1]);
                if (saved == null && files.Length == 2)
                {
                    using (m_system.ISDB.BeginTransaction())
                    {
                        m_system.GlobalHIParameters.GeneratedSaveFilenameEnable.Value = true;
                    }
                    // The dialog shows the generated name; Save takes it. The control is made on the window's thread.
                    OnWindow((Control)HISubsystem.MainWindow.Invoke((Func<Control>)(() => new TraceParametersControl())), "buttonSaveTrace_Click");
                    saved = m_file;
                }
            }
            if (saved != null)
            {
                Log(Path.GetExtension(saved));
                ISavableTraceParameters trace1 = specan.Parameters.Traces.Trace1;
                Recall(saved, specan.Results.Trace1, "500");
                Log(trace1.TraceContent.Value + " " + (trace1.SourceFilename.Value == Path.Combine(FileNames.GeneratedSaveFilenameFolder, saved)));
            }
        }

        /// <summary>File > Recall of the file, then the spectrum's peak once it is the one expected (kHz), if any.</summary>
        private void Recall(string file, IWaveformResult trace, string peak)
        {
            m_file = file;
            // The name the dialog shows, as after an earlier recall of that file.
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => ((FileDialog)typeof(AnalysisWindow).GetField("openFileDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(HISubsystem.MainWindow)).FileName = file));
            OnWindow(HISubsystem.MainWindow, "menuFileRecall_Click");
            if (peak != string.Empty)
            {
                Wait(() => Peak(trace).ToString() == peak);
                Log("peak " + Peak(trace));
            }
        }

        /// <summary>Runs the handler on the window's thread while a timer answers its dialogs.</summary>
        private void OnWindow(Control control, string handler)
        {
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                HashSet<Form> seen = new HashSet<Form>();
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    timer.Tick += delegate
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f != HISubsystem.MainWindow && seen.Add(f)).ToArray())
                        {
                            Answer(f);
                        }
                    };
                    timer.Start();
                    control.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { null, EventArgs.Empty });
                }
            });
        }

        private void Answer(Form f)
        {
            List<Control> controls = new List<Control>(f.Controls.Cast<Control>());
            for (int i = 0; i < controls.Count; i++)
            {
                controls.AddRange(controls[i].Controls.Cast<Control>());
            }
            Button button = controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save");
            if (f is RecallAcquisitionDataForm)
            {
                Log("setup?");
                controls.OfType<CheckBox>().Single().Checked = false;
                f.DialogResult = DialogResult.OK;
            }
            else if (f.GetType().Name.Contains("MessageBox"))
            {
                Log((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                f.DialogResult = DialogResult.OK;
            }
            else if (button != null)
            {
                ComboBox[] boxes = controls.OfType<ComboBox>().Where(b => b.GetType() == typeof(ComboBox)).ToArray();
                if (m_types)
                {
                    m_types = false;
                    Log("types " + string.Join(",", boxes.Single(b => b.DropDownStyle == ComboBoxStyle.DropDownList).Items.Cast<object>()));
                }
                m_file = boxes.Single(b => b.DropDownStyle != ComboBoxStyle.DropDownList).Text;
                button.PerformClick();
            }
        }

        /// <summary>The peak's offset from 20 MHz, kHz.</summary>
        private static double Peak(IWaveformResult trace)
        {
            if (trace.Count == 0)
            {
                return double.NaN;
            }
            WaveformPoint peak = trace[0];
            for (int k = 1; k < trace.Count; k++)
            {
                if (trace[k].yMaximum > peak.yMaximum) peak = trace[k];
            }
            return Math.Round((peak.x - AcquisitionTests.Center) / 1e3);
        }
    }

    /// <summary>Opens the spectrogram before the remote commands.</summary>
    public class RemoteSpectrogramJob : RemoteJob
    {
        protected override void Prepare(IAnalysis analysis)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                m_system.AnalysisChains.GetAnalysisChain(analysis.ID).RequestAddMeasurementView(MeasurementViewParser.MeasurementViewIdentifier("spectrogram", 0), false);
            }
            if (Wait(() => ((IAnalysisInternal)analysis).GetMeasurement("spectrogram") != null))
            {
                Log("spectrogram");
            }
        }
    }
}
