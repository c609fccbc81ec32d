using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Beltara.Scope.WaveformIO;
using Xunit;
using Zalrotor.Data;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DigitizerSource;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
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

        /// <summary>Points the stand-in scope at a recorded tone.</summary>
        private static void ConnectScope()
        {
            string wav = Path.Combine(Path.GetTempPath(), "lancer-scope-tone.wav");
            WriteWav(wav, ScopeRate, 1000000, Tone);
            Environment.SetEnvironmentVariable("BELTARA_SCOPE_WAVEFORM", wav);
        }

        private static string Run(string job, string file)
        {
            ConnectScope();
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "028_ZalrotorRF")))
            {
                dir = dir.Parent;
            }
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = Path.Combine(dir.FullName, "028_ZalrotorRF", "bin", "Debug") + Path.DirectorySeparatorChar;
            setup.PrivateBinPath = @"RSA\Subsystems";
            setup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            AppDomain domain = AppDomain.CreateDomain("LancerAcquisition", null, setup);
            try
            {
                // Loaded from its bytes, this assembly takes the program's assemblies from the program's folder.
                domain.Load(File.ReadAllBytes(new Uri(typeof(AcquisitionRunner).Assembly.CodeBase).LocalPath));
                AcquisitionRunner runner = (AcquisitionRunner)domain.CreateInstanceAndUnwrap(typeof(AcquisitionRunner).Assembly.FullName, typeof(AcquisitionRunner).FullName);
                return runner.Run(job, file);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void ScopeToneArrivesAsIqAtItsOffsetAndStopEndsTheRun()
        {
            ConnectScope();
            string log = ProgramRunner.Start<AcquisitionJob>();
            Assert.True(log.Contains("spectrum;peak=1000;stopped"), log);
        }

        [Fact]
        public void TiqRecallFillsTheDataCacheAndAFileWithoutDataSetsIsRefused()
        {
            int[] iq = new int[2000];
            for (int i = 0; i < iq.Length; i++)
            {
                iq[i] = (i * 7919) % 20001 - 10000;
            }
            string tiq = WriteTiq(Path.Combine(Path.GetTempPath(), "lancer-recall.tiq"), 2.4e9, 10e6, iq, true);
            string log = Run("tiq", tiq);
            Assert.True(log.Contains("source;record;cf=2400000000;fs=10000000;samples=" + Checksum(iq)), log);

            string empty = WriteTiq(Path.Combine(Path.GetTempPath(), "lancer-empty.tiq"), 2.4e9, 10e6, new int[0], false);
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

        private static string WriteTiq(string path, double centerFrequency, double samplingFrequency, int[] iq, bool withDataSet)
        {
            using (RSA6100DataFile file = new RSA6100DataFile())
            {
                Assert.True(file.OpenWrite(path, DataFile.SaveFormat.Internal));
                DataSetsHeader header = file.GetDataSetsHeader(0);
                header.Version = "0.2";
                header.SamplingFrequency = samplingFrequency;
                header.NumberSamples = iq.Length / 2;
                header.SampleType = DataSamplesType.IQ;
                header.NumberFormat = DataNumberFormat.Int32;
                header.Scaling = 1e-6;
                header.ProductSpecificIdentifer = "Test";
                if (withDataSet)
                {
                    header.AddDataSet(new DataSetHeader(0M, 0M, -1, -1, 0));
                }
                header.AddProductSpecificElement("Frequency", centerFrequency, Units.Hz);
                header.AddProductSpecificElement("ReferenceLevel", 0.0, Units.dBm);
                foreach (string name in new string[] { "Source", "SerialNumber", "FirmwareVersion", "OptionKey", "AcquisitionBandwidth", "MaxBoardSpan", "MaxBoardSamplingFrequency", "MaxSpan", "HighResolutionMode", "PreAcquisitionLength", "PostAcquisitionLength", "RFAttenuation", "DitherOn", "Preamp", "TriggerOutputOffset", "Status" })
                {
                    string value = name == "Source" ? "Zalrotor.RF.Lancer.Sources.RFInputSource" : name == "AcquisitionBandwidth" ? (samplingFrequency / 1.25).ToString() : "0";
                    header.AddProductSpecificElement(name, value, Units.None);
                }
                file.WriteSamples(iq, 0, iq.Length);
            }
            return path;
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
            if (Wait(() => trace.Count > 0))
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
            IAcqSource source = null;
            foreach (IAcquisitionSourceInternal s in ((IAcquisitionSourcePluginsInternal)m_system.Sources).GetInstantiatedSources())
            {
                source = source ?? s as IAcqSource;
            }
            Log(Wait(() => !((IAcquisitionSourceInternal)source).Running && !source.AcqControl.Running) ? "stopped" : "running");
        }
    }

    /// <summary>
    /// For the recall jobs: runs the system on an STA thread of the program's domain; once the
    /// default chain has its RF input source, runs the job on a worker thread and shuts the system down.
    /// </summary>
    public class AcquisitionRunner : MarshalByRefObject
    {
        private List<string> m_log = new List<string>();
        private LancerSystem m_system;
        private System.Windows.Forms.Timer m_timer;
        private string m_job, m_file;
        private volatile bool m_done;
        private IDataSource m_dataSource;
        private SrcDataReadyEventArgs m_ready;
        private AutoResetEvent m_readyEvent = new AutoResetEvent(false);

        public string Run(string job, string file)
        {
            m_job = job;
            m_file = file;
            Thread thread = new Thread(RunSystem);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TimeSpan.FromMinutes(3)))
            {
                m_log.Add("timeout");
            }
            return string.Join(";", m_log);
        }

        private void RunSystem()
        {
            try
            {
                ClientContext.Initialize();
                m_system = new LancerSystem();
                File.Delete(Path.Combine(RSASystem.AppInfoDirectory, "persist.xml"));
                SystemManager.Run(m_system, SystemIsUp, SystemRestoreComplete);
            }
            catch (Exception e)
            {
                m_log.Add(e.ToString());
            }
        }

        private void SystemIsUp(object sender, EventArgs e)
        {
            ((IAnalysisPluginsInternal)m_system.Analyses).PluginStateCreate = AnalysisPluginState.Create;
        }

        private void SystemRestoreComplete(object sender, EventArgs e)
        {
            m_system.Error.Register((error, context) => { lock (m_log) m_log.Add("error " + error.Message); }, null);
            m_system.Error.CreationComplete();
            m_timer = new System.Windows.Forms.Timer();
            m_timer.Interval = 200;
            m_timer.Tick += OnTick;
            m_timer.Start();
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (m_done)
            {
                m_timer.Stop();
                m_system.Shutdown.ShutdownTheSystem();
                return;
            }
            IAnalysis analysis = m_system.Analyses.GetAnalysisInstance(m_system.AnalysisChains.ActiveAnalysis);
            if (m_job == null || analysis == null || m_system.AnalysisChains.PendingChanges)
            {
                return;
            }
            IAcqSource source = null;
            foreach (IAcquisitionSourceInternal s in ((IAcquisitionSourcePluginsInternal)m_system.Sources).GetInstantiatedSources())
            {
                source = source ?? s as IAcqSource;
            }
            if (source == null)
            {
                return;
            }
            m_log.Add("source");
            string job = m_job;
            m_job = null;
            new Thread(delegate()
            {
                try
                {
                    Job(job, analysis.ID, source);
                }
                catch (Exception x)
                {
                    lock (m_log) m_log.Add(x.ToString());
                }
                m_done = true;
            }).Start();
        }

        private void Job(string job, Identifier analysisId, IAcqSource source)
        {
            m_dataSource = source.DataSrc;
            // No measurement has registered the analysis with the data source yet; the test does.
            IDataSourceEvents events = m_dataSource.GetEventsObject(analysisId) ?? m_dataSource.Register((IAnalysisInternal)m_system.Analyses.GetAnalysisInstance(analysisId));
            events.DataReady += OnDataReady;
            if (job == "tiq")
            {
                m_system.RestoreData(m_file, false, false, DataFormat.Internal, analysisId);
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
            m_system.RestoreData(m_file, false, false, DataFormat.Internal, analysisId);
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

        private void Log(string entry)
        {
            lock (m_log) m_log.Add(entry);
        }
    }
}
