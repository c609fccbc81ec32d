using System;
using System.IO;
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
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// The digitizer source in the running program (028's output folder, as StartTests): the RF
    /// input source of the default analysis chain acquires from the stand-in scope, and recalls
    /// .tiq and .wfm files into its data cache.
    /// </summary>
    public class AcquisitionTests
    {
        // A real 21 MHz tone sampled at 100 MS/s, acquired at 20 MHz centre and 5 MHz span.
        internal const double ScopeRate = 100e6, Tone = 21e6, Center = 20e6, Span = 5e6;

        /// <summary>Runs the program with the stand-in scope pointed at a recorded tone, for this run only.</summary>
        internal static string WithScope<T>(string argument = null) where T : ProgramRunner
        {
            string wav = Path.Combine(Path.GetTempPath(), "lancer-scope-tone.wav");
            WriteWav(wav, ScopeRate, 1000000, Tone);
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
            double[] samples = new double[1000000];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = Math.Cos(2 * Math.PI * Tone / ScopeRate * i);
            }
            NormalizedVector vector = new NormalizedVector(samples);
            vector.XIncr = 1 / ScopeRate;
            string wfm = Path.Combine(Path.GetTempPath(), "lancer-recall.wfm");
            using (FileStream f = new FileStream(wfm, FileMode.Create, FileAccess.ReadWrite))
            {
                WfmWriter.Write(vector, f);
            }
            string log = Run("wfm", wfm);
            Assert.True(log.Contains("source;record;cf=20000000;span=5000000;offset=1000"), log);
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

        internal static string Checksum(int[] iq)
        {
            long sum = 0;
            for (int i = 0; i < iq.Length; i++)
            {
                sum += (long)iq[i] * (i + 1);
            }
            return sum.ToString();
        }

        private static void WriteWav(string path, double rate, int count, double tone)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray());
                w.Write(36 + count * 4);
                w.Write("WAVEfmt ".ToCharArray());
                w.Write(16);
                w.Write((short)3);
                w.Write((short)1);
                w.Write((uint)rate);
                w.Write((uint)rate * 4);
                w.Write((short)4);
                w.Write((short)32);
                w.Write("data".ToCharArray());
                w.Write(count * 4);
                for (int i = 0; i < count; i++)
                {
                    w.Write((float)(0.1 * Math.Cos(2 * Math.PI * tone / rate * i)));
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
    /// Adds the Spectrum display, tunes the analysis to 20 MHz and 5 MHz span, runs it on the
    /// stand-in scope as the Run button does, reads the peak and stops.
    /// </summary>
    public class AcquisitionJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                m_system.AnalysisChains.GetAnalysisChain(analysis.ID).RequestAddMeasurementView(MeasurementViewParser.MeasurementViewIdentifier("specan", 0), false);
            }
            ISpectrumAnalyzerMeasurement measurement = null;
            Wait(() => (measurement = ((IAnalysisInternal)analysis).GetMeasurement("specan") as ISpectrumAnalyzerMeasurement) != null);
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
}
