using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// The Measurements plug-in ("SharedMeasurements"). The jobs run in the running program (028's
    /// output folder): each display is added to the default analysis as Setup > Displays adds it, a
    /// .tiq file holding a tone 500 kHz above 20 MHz at -10 dBm is recalled, and the display's own
    /// results are read.
    /// </summary>
    public class MeasurementsTests
    {
        // A complex tone 500 kHz above a 20 MHz centre, 0.1 V peak (-10 dBm into 50 ohm), at 6.25 MS/s.
        internal const double Cf = 20e6, Offset = 0.5e6, Fs = 6.25e6, Volts = 0.1;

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

        [Fact]
        public void SpectrumPeakIsAtTheTonesFrequencyAndLevel()
        {
            string log = Run("specan");
            Assert.True(log.Contains("spectrum;peak=500;dBm=-10"), log);
        }

        [Fact(Skip = "The spectrogram view now opens and asks for its lines, but drawing them fails under libgdiplus with \"Object is busy\" (GDI+ ObjectBusy: the bitmap is used from two threads at once)")]
        public void SpectrogramSelectedLineEqualsTheSpectrum()
        {
            string log = Run("spectrogram");
            Assert.True(log.Contains("spectrogram;lines>0;peak=500;dBm=-10"), log);
        }

        [Fact]
        public void AmplitudeVsTimeIsFlatAtTheTonesPower()
        {
            string log = Run("magVsTime");
            Assert.True(log.Contains("magVsTime;mean=-10;flat"), log);
        }

        [Fact]
        public void FrequencyVsTimeIsAtTheTonesOffset()
        {
            string log = Run("frequencyVsTime");
            Assert.True(log.Contains("frequencyVsTime;mean=500"), log);
        }

        [Fact]
        public void PhaseVsTimeIsARampOfTheOffsetsSlope()
        {
            string log = Run("phaseVsTime");
            Assert.True(log.Contains("phaseVsTime;cycles/s=500"), log);
        }

        [Fact]
        public void IQVsTimeIsTwoSinusoidsInQuadrature()
        {
            string log = Run("iqVsTime");
            Assert.True(log.Contains("iqVsTime;quadrature"), log);
        }

        [Fact]
        public void TimeOverviewIsTheRecordsPowerOverTime()
        {
            string log = Run("timeoverview");
            Assert.True(log.Contains("timeoverview;mean=-10;flat"), log);
        }

        [Fact]
        public void FrequencyOverviewShowsTheToneInItsLines()
        {
            string log = Run("frequencyoverview");
            Assert.True(log.Contains("frequencyoverview;lines>0;peak=500"), log);
        }

        internal static string TiqFile
        {
            get { return Path.Combine(Path.GetTempPath(), "lancer-measurements.tiq"); }
        }

        private static string Run(string job)
        {
            double[] i = new double[100000], q = new double[i.Length];
            for (int k = 0; k < i.Length; k++)
            {
                i[k] = Volts * Math.Cos(2 * Math.PI * Offset / Fs * k);
                q[k] = Volts * Math.Sin(2 * Math.PI * Offset / Fs * k);
            }
            ProgramRunner.WriteTiq(TiqFile, Cf, Fs, i, q);
            return ProgramRunner.Start<MeasurementsJob>(job);
        }
    }

    /// <summary>Adds the job's display, recalls the tone and reads the display's results.</summary>
    public class MeasurementsJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            string job = Argument;
            // The job acts for the window's client, as File > Recall does on the window's thread.
            ClientContext.Replace((ClientContext)HISubsystem.MainWindow.Invoke((Func<ClientContext>)(() => ClientContext.ClientID)));
            IMeasurement measurement = AddAndRecall<IMeasurement>(analysis, job, MeasurementsTests.TiqFile, MeasurementsTests.Cf, 2e6);
            // The time displays analyse at the measurement frequency (their Freq & BW setting).
            using (m_system.ISDB.BeginTransaction())
            {
                ((ILancerAnalysisParameters)analysis.SystemParameters).MeasurementFrequency.Value = MeasurementsTests.Cf;
            }
            switch (job)
            {
                case "specan":
                    IWaveformResult trace = ((ISpectrumAnalyzerMeasurement)measurement).Results.Trace1;
                    if (Wait(() => trace.Count > 0))
                    {
                        WaveformPoint peak = Peak(trace);
                        Log("spectrum;peak=" + Math.Round(peak.x / 1e3 - MeasurementsTests.Cf / 1e3) + ";dBm=" + Math.Round(peak.yMaximum));
                    }
                    break;
                case "spectrogram":
                    ISpectrogramResults spectrogram = ((ISpectrogramMeasurement)measurement).Results;
                    if (Wait(() => spectrogram.Trace.RangeOfLines.Range > 0 && spectrogram.SelectedLineResult.Count > 0))
                    {
                        WaveformPoint peak = Peak(spectrogram.SelectedLineResult);
                        Log("spectrogram;lines>0;peak=" + Math.Round(peak.x / 1e3 - MeasurementsTests.Cf / 1e3) + ";dBm=" + Math.Round(peak.yMaximum));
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
            // A reset trace holds the no-value marker until a result fills it; it is read once whole.
            double[] y = new double[0];
            if (!Wait(() => (y = Array.ConvertAll(Enumerable.Range(0, trace.Count).ToArray(), i => (double)trace[i].yMaximum)).Length > 0 && y.Max() < Constants.InvalidValue))
            {
                return;
            }
            double mean = y.Average(), worst = y.Max(v => Math.Abs(v - mean));
            Log(job + ";mean=" + Math.Round(mean) + (worst < 0.5 ? ";flat" : ";not flat " + worst));
        }
    }
}
