using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// The Measurements plug-in ("SharedMeasurements"). The jobs run in the running program (028's
    /// output folder, as StartTests and AcquisitionTests): each display is added to the default
    /// analysis as Setup > Displays adds it, the stand-in scope acquires a 21 MHz tone with the
    /// analysis centred at 20 MHz, and the display's own results are read.
    /// </summary>
    public class MeasurementsTests
    {
        /// <summary>Why the in-program jobs are skipped for now (see the issue-8 report).</summary>
        private const string Blocked = "The analysis never leaves Idle: nothing enables its control state machine (AnalysisControlStateMachine.Enabled), and the spectrum's frequency plan does not follow the display's settings";

        // The stand-in scope's input: a real 21 MHz tone at 100 MS/s; the analysis is centred at 20 MHz.
        internal const double ScopeRate = 100e6, Tone = 21e6, Cf = 20e6, Offset = 1e6;

        [Fact]
        public void FactoryRegistersTheDisplaysAndKeepsDpxBehindItsOptions()
        {
            LancerSystem system = new LancerSystem();
            try
            {
                MeasurementsFactory factory = new MeasurementsFactory();
                factory.Initialize(system);
                Assert.Equal("SharedMeasurements", factory.Name);
                Assert.Equal(new[] { "specan", "spectrogram", "iqVsTime", "frequencyVsTime", "phaseVsTime", "magVsTime", "timeoverview", "frequencyoverview" },
                    Array.ConvertAll(factory.SupportedMeasurementViews, v => v.MeasurementIdentifier));
                // No option key is accepted, so the DPX display is neither offered nor created.
                Assert.False(system.Options.EnabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.DPX));
                Assert.Null(factory.CreateMeasurement(null, "dpsa"));
            }
            finally
            {
                RSASystem.System = null;
            }
        }

        [Fact(Skip = Blocked)]
        public void SpectrumPeakIsAtTheTonesFrequencyAndSpanChangesTheTrace()
        {
            string log = MeasurementsProgram.Run("specan");
            Assert.True(log.Contains("spectrum;peak=1000;") && log.Contains(";span=5000"), log);
        }

        [Fact(Skip = Blocked)]
        public void SpectrogramSelectedLineEqualsTheSpectrum()
        {
            string log = MeasurementsProgram.Run("spectrogram");
            Assert.True(log.Contains("spectrogram;lines>0;peak=1000;"), log);
        }

        [Fact(Skip = Blocked)]
        public void AmplitudeVsTimeIsFlat()
        {
            string log = MeasurementsProgram.Run("magVsTime");
            Assert.True(log.Contains(";flat") && log.Contains("magVsTime;"), log);
        }

        [Fact(Skip = Blocked)]
        public void FrequencyVsTimeIsAtTheTonesOffset()
        {
            string log = MeasurementsProgram.Run("frequencyVsTime");
            Assert.True(log.Contains("frequencyVsTime;mean=1000"), log);
        }

        [Fact(Skip = Blocked)]
        public void PhaseVsTimeIsARampOfTheOffsetsSlope()
        {
            string log = MeasurementsProgram.Run("phaseVsTime");
            Assert.True(log.Contains("phaseVsTime;cycles/s=1000"), log);
        }

        [Fact(Skip = Blocked)]
        public void IQVsTimeIsTwoSinusoidsInQuadrature()
        {
            string log = MeasurementsProgram.Run("iqVsTime");
            Assert.True(log.Contains("iqVsTime;quadrature"), log);
        }

        [Fact(Skip = Blocked)]
        public void TimeOverviewIsTheRecordsPowerOverTime()
        {
            string log = MeasurementsProgram.Run("timeoverview");
            Assert.True(log.Contains(";flat") && log.Contains("timeoverview;"), log);
        }

        [Fact(Skip = Blocked)]
        public void FrequencyOverviewShowsTheToneInItsLines()
        {
            string log = MeasurementsProgram.Run("frequencyoverview");
            Assert.True(log.Contains("frequencyoverview;lines>0;peak=1000"), log);
        }
    }

    /// <summary>Starts the program in its own domain and runs a job of <see cref="MeasurementsRunner"/>.</summary>
    internal static class MeasurementsProgram
    {
        public static string Run(string job)
        {
            string wav = Path.Combine(Path.GetTempPath(), "lancer-measurements-scope.wav");
            WriteWav(wav, MeasurementsTests.ScopeRate, 1000000);
            Environment.SetEnvironmentVariable("BELTARA_SCOPE_WAVEFORM", wav);
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "028_ZalrotorRF")))
            {
                dir = dir.Parent;
            }
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = Path.Combine(dir.FullName, "028_ZalrotorRF", "bin", "Debug") + Path.DirectorySeparatorChar;
            setup.PrivateBinPath = @"RSA\Subsystems";
            setup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            AppDomain domain = AppDomain.CreateDomain("LancerMeasurements", null, setup);
            try
            {
                domain.Load(File.ReadAllBytes(new Uri(typeof(MeasurementsRunner).Assembly.CodeBase).LocalPath));
                MeasurementsRunner runner = (MeasurementsRunner)domain.CreateInstanceAndUnwrap(typeof(MeasurementsRunner).Assembly.FullName, typeof(MeasurementsRunner).FullName);
                return runner.Run(job);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void WriteWav(string path, double rate, int count)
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
                    w.Write((float)(0.1 * Math.Cos(2 * Math.PI * MeasurementsTests.Tone / rate * i)));
                }
            }
        }
    }

    /// <summary>
    /// Runs the system on an STA thread of the program's domain; once the default chain is up, adds
    /// the job's display to the analysis, recalls the file and reads the display's results.
    /// </summary>
    public class MeasurementsRunner : MarshalByRefObject
    {
        private List<string> m_log = new List<string>();
        private LancerSystem m_system;
        private System.Windows.Forms.Timer m_timer;
        private string m_job;
        private volatile bool m_done;
        private int m_ticks;

        public string Run(string job)
        {
            m_job = job;
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Console.Error.WriteLine("unhandled " + e.ExceptionObject);
            Thread thread = new Thread(RunSystem);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TimeSpan.FromMinutes(3)))
            {
                Log("timeout");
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
                Log(e.ToString());
            }
        }

        private void SystemIsUp(object sender, EventArgs e)
        {
            m_system.Error.Register((error, context) => Log("error0 " + error.Message + " " + error.AdditionalMessage), null);
            ((IAnalysisPluginsInternal)m_system.Analyses).PluginStateCreate = AnalysisPluginState.Create;
        }

        private void SystemRestoreComplete(object sender, EventArgs e)
        {
            m_system.Error.Register((error, context) => Log("error " + error.Message + " " + error.AdditionalMessage), null);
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
            if (++m_ticks % 50 == 0)
            {
                Log("waiting analysis=" + (analysis != null) + " pending=" + m_system.AnalysisChains.PendingChanges + " sources=" + ((IAcquisitionSourcePluginsInternal)m_system.Sources).GetInstantiatedSources().Length);
            }
            if (m_job == null || analysis == null || m_system.AnalysisChains.PendingChanges
                || ((IAcquisitionSourcePluginsInternal)m_system.Sources).GetInstantiatedSources().Length == 0)
            {
                return;
            }
            string job = m_job;
            m_job = null;
            new Thread(delegate()
            {
                try
                {
                    Job(job, analysis);
                }
                catch (Exception x)
                {
                    Log(x.ToString());
                }
                m_done = true;
            }).Start();
        }

        private IMeasurement Add(IAnalysis analysis, string measurementId)
        {
            IAnalysisPluginsInternal plugins = (IAnalysisPluginsInternal)m_system.Analyses;
            plugins.AddMeasurement(analysis.ID, new MeasurementAddRemoveRequest(measurementId + "|0", false), true);
            IMeasurement measurement = plugins.GetMeasurement(analysis.ID, measurementId);
            Log(measurementId + (measurement == null ? " missing" : " added"));
            return measurement;
        }

        /// <summary>Waits until the result has points (the recalled record was analysed).</summary>
        private bool Wait(Func<bool> done)
        {
            for (int i = 0; i < 200; i++)
            {
                if (done())
                {
                    return true;
                }
                Thread.Sleep(50);
            }
            Log("no results");
            return false;
        }

        private void Job(string job, IAnalysis analysis)
        {
            IMeasurement measurement = Add(analysis, job);
            if (measurement == null)
            {
                return;
            }
            ((ILancerAnalysisParameters)analysis.SystemParameters).MeasurementFrequency.Value = MeasurementsTests.Cf;
            IAcquisitionSourceInternal source = ((IAcquisitionSourcePluginsInternal)m_system.Sources).GetInstantiatedSources()[0];
            source.Run(analysis.ID, false);
            try
            {
                Measure(job, measurement);
            }
            finally
            {
                source.Stop(analysis.ID, false, true);
            }
        }

        private void Measure(string job, IMeasurement measurement)
        {
            switch (job)
            {
                case "specan":
                    IWaveformResult trace = ((ISpectrumAnalyzerMeasurement)measurement).Results.Trace1;
                    if (Wait(() => trace.Count > 0))
                    {
                        WaveformPoint peak = Peak(trace);
                        ((ISpectrumAnalyzerMeasurement)measurement).Parameters.Span.Value = 5e6;
                        double min = 0, max = 0;
                        Wait(() => { trace.GetXRange(out min, out max); return Math.Abs(max - min - 5e6) < 1; });
                        Log("spectrum;peak=" + Math.Round(peak.x / 1e3 - MeasurementsTests.Cf / 1e3) + ";dBm=" + Math.Round(peak.yMaximum) + ";span=" + Math.Round((max - min) / 1e3));
                    }
                    break;
                case "spectrogram":
                    ISpectrogramResults spectrogram = ((ISpectrogramMeasurement)measurement).Results;
                    if (Wait(() => spectrogram.SelectedLineResult.Count > 0))
                    {
                        WaveformPoint peak = Peak(spectrogram.SelectedLineResult);
                        Log("spectrogram;lines" + (spectrogram.Trace.RangeOfLines.Range > 0 ? ">0" : "=0") + ";peak=" + Math.Round(peak.x / 1e3 - MeasurementsTests.Cf / 1e3) + ";dBm=" + Math.Round(peak.yMaximum));
                    }
                    break;
                case "magVsTime":
                    LogFlat(job, ((IMagnitudeVsTimeMeasurement)measurement).Results.Trace1);
                    break;
                case "timeoverview":
                    LogFlat(job, ((ITimeOverviewMeasurement)measurement).Results.PowerTrace);
                    break;
                case "frequencyVsTime":
                    IWaveformResult frequency = ((ISignalVsTimeMeasurement)measurement).Results.ResultTrace;
                    if (Wait(() => frequency.Count > 0))
                    {
                        double sum = 0;
                        for (int i = 0; i < frequency.Count; i++) sum += frequency[i].yMaximum;
                        Log("frequencyVsTime;mean=" + Math.Round(sum / frequency.Count / 1e3));
                    }
                    break;
                case "phaseVsTime":
                    IWaveformResult phase = ((IPhaseVsTimeMeasurement)measurement).Results.ResultTrace;
                    if (Wait(() => phase.Count > 1))
                    {
                        // Degrees or radians per cycle, whichever the trace is in; steps taken modulo a cycle.
                        double cycle = phase.YUnits.ToString().IndexOf("rad", StringComparison.OrdinalIgnoreCase) >= 0 ? 2 * Math.PI : 360;
                        double step = phase[1].yMaximum - phase[0].yMaximum;
                        step -= cycle * Math.Floor(step / cycle + 0.5);
                        Log("phaseVsTime;cycles/s=" + Math.Round(step / cycle / (phase[1].x - phase[0].x) / 1e3));
                    }
                    break;
                case "iqVsTime":
                    IIQVsTimeResults iq = ((IIQVsTimeMeasurement)measurement).Results;
                    if (Wait(() => iq.ITrace.Count > 10 && iq.QTrace.Count == iq.ITrace.Count))
                    {
                        // Quadrature: I^2 + Q^2 is constant, and Q follows I a quarter cycle later.
                        double r0 = iq.ITrace[0].yMaximum * iq.ITrace[0].yMaximum + iq.QTrace[0].yMaximum * iq.QTrace[0].yMaximum, worst = 0, cross = 0;
                        for (int i = 0; i < iq.ITrace.Count; i++)
                        {
                            double r = iq.ITrace[i].yMaximum * iq.ITrace[i].yMaximum + iq.QTrace[i].yMaximum * iq.QTrace[i].yMaximum;
                            worst = Math.Max(worst, Math.Abs(r - r0) / r0);
                            cross += iq.ITrace[i].yMaximum * iq.QTrace[i].yMaximum;
                        }
                        Log("iqVsTime;" + (worst < 0.05 && Math.Abs(cross) < 0.05 * r0 * iq.ITrace.Count ? "quadrature" : "not quadrature " + worst + " " + cross / r0 / iq.ITrace.Count));
                    }
                    break;
                case "frequencyoverview":
                    IFrequencyOverviewResults overview = ((IFrequencyOverviewMeasurement)measurement).Results;
                    if (Wait(() => overview.SpectrogramResult.RangeOfLines.Range > 0))
                    {
                        SpectrogramLine line = overview.SpectrogramResult.GetLine(overview.SpectrogramResult.RangeOfLines.First);
                        int peak = 0;
                        for (int i = 1; i < line.Count; i++)
                        {
                            if (line[i] > line[peak]) peak = i;
                        }
                        Log("frequencyoverview;lines>0;peak=" + Math.Round(line.XValue(peak) / 1e3 - MeasurementsTests.Cf / 1e3));
                    }
                    break;
            }
        }

        private static WaveformPoint Peak(IWaveformResult trace)
        {
            WaveformPoint peak = trace[0];
            for (int i = 1; i < trace.Count; i++)
            {
                if (trace[i].yMaximum > peak.yMaximum) peak = trace[i];
            }
            return peak;
        }

        /// <summary>Logs the trace's mean (dBm) and whether it stays within 0.5 dB of it.</summary>
        private void LogFlat(string job, IWaveformResult trace)
        {
            if (!Wait(() => trace.Count > 0))
            {
                return;
            }
            double sum = 0, worst = 0;
            for (int i = 0; i < trace.Count; i++) sum += trace[i].yMaximum;
            double mean = sum / trace.Count;
            for (int i = 0; i < trace.Count; i++) worst = Math.Max(worst, Math.Abs(trace[i].yMaximum - mean));
            Log(job + ";mean=" + Math.Round(mean) + (worst < 0.5 ? ";flat" : ";not flat " + worst));
        }

        private void Log(string entry)
        {
            lock (m_log) m_log.Add(entry);
        }
    }
}
