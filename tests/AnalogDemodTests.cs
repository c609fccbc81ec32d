using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// GP analog demodulation ("GPAnalogDemod"): AM, FM and PM. Each job runs in the running
    /// program: the display is added as Setup > Displays adds it, a .tiq record of a 0.1 V carrier
    /// modulated at 1 kHz is recalled, and the display's own results are read.
    /// </summary>
    public class AnalogDemodTests
    {
        internal const double Cf = 20e6, Fs = 1.25e6;

        internal static string Tiq(string name)
        {
            return Path.Combine(Path.GetTempPath(), "lancer-analog-" + name + ".tiq");
        }

        /// <summary>A 0.1 V carrier offset Hz from Cf, amplitude 1 + am*cos and phase pm*sin, both at 1 kHz.</summary>
        internal static void Write(string name, double offset, double am, double pm)
        {
            double[] i = new double[50000], q = new double[i.Length];
            for (int k = 0; k < i.Length; k++)
            {
                double t = k / Fs, a = 0.1 * (1 + am * Math.Cos(2 * Math.PI * 1e3 * t)), ph = 2 * Math.PI * offset * t + pm * Math.Sin(2 * Math.PI * 1e3 * t);
                i[k] = a * Math.Cos(ph);
                q[k] = a * Math.Sin(ph);
            }
            ProgramRunner.WriteTiq(Tiq(name), Cf, Fs, i, q);
        }

        /// <summary>Runs the job and returns its "name=value" entries; Setup > Displays must offer the display.</summary>
        static Dictionary<string, double> Run(string job, string file, PhaseWrap wrap = PhaseWrap.ModuloPi)
        {
            string log = ProgramRunner.Start<AnalogDemodJob>(job + "," + file + "," + wrap);
            Assert.True(log.StartsWith(job + ";offered;"), log);
            Dictionary<string, double> values = new Dictionary<string, double>();
            foreach (string entry in log.Split(';'))
            {
                string[] pair = entry.Split('=');
                if (pair.Length == 2) values[pair[0]] = double.Parse(pair[1], CultureInfo.InvariantCulture);
            }
            Assert.True(values.Count > 0, log);
            return values;
        }

        [Fact]
        public void AmDisplayShows50PercentAt1kHz()
        {
            Write("am", 0, 0.5, 0);
            Dictionary<string, double> am = Run("amDemod", "am");
            Assert.InRange(am["+pk"], 49.5, 50.5);
            Assert.InRange(am["-pk"], -50.5, -49.5);
            Assert.InRange(am["kHz"], 0.95, 1.05);
            // What the display shows: its +peak readout and its trace over the plot.
            Assert.InRange(am["readout"], 49.5, 50.5);
            Assert.Equal(1, am["drawn"]);
        }

        [Fact]
        public void FmDisplayShows10kHzDeviationAndTheCarriersOffset()
        {
            Write("fm", 25e3, 0, 10e3 / 1e3);                                     // beta = deviation / rate
            Dictionary<string, double> fm = Run("fmDemod", "fm");
            Assert.InRange(fm["+pk"], 9.9e3, 10.1e3);
            Assert.InRange(fm["-pk"], -10.1e3, -9.9e3);
            Assert.InRange(fm["offset"], 25e3 - 10, 25e3 + 10);
            Assert.InRange(fm["readout"], 9.9e3, 10.1e3);
            Assert.Equal(1, fm["drawn"]);
        }

        /// <summary>
        /// Radians. The carrier frequency detected over the record (from its first and last phase)
        /// leaves a small ramp of the modulation in: a few percent of the peak at 125 samples per period.
        /// </summary>
        [Fact]
        public void PmDisplayShows1RadianWrappedOrUnwrappedAsSet()
        {
            Write("pm", 0, 0, 1);
            Write("pm4", 0, 0, 4);
            Dictionary<string, double> pm = Run("pmDemod", "pm"), unwrapped = Run("pmDemod", "pm4", PhaseWrap.PhaseUnwrapped), wrapped = Run("pmDemod", "pm4");
            Assert.InRange(pm["+pk"], 0.98, 1.03);
            Assert.InRange(pm["-pk"], -1.03, -0.98);
            Assert.Equal(1, pm["drawn"]);
            Assert.InRange(unwrapped["+pk"], 3.95, 4.12);
            Assert.InRange(unwrapped["-pk"], -4.12, -3.95);
            Assert.InRange(wrapped["+pk"], 3.1, Math.PI);
            Assert.InRange(wrapped["-pk"], -Math.PI, -3.1);
        }

        [Fact]
        public void TheThreeDisplaysOpenFromSetupDisplays()
        {
            Write("am", 0, 0.5, 0);
            foreach (string job in new[] { "amDemod", "fmDemod", "pmDemod" })
            {
                Assert.Equal(1, Run(job, "am")["open"]);
            }
        }

        /// <summary>
        /// Without carrier detection the FM trace is taken about the user's frequency offset, which
        /// the measurement passes in through the out argument (the jobs run with detection on).
        /// </summary>
        [Fact]
        public void FmWithoutCarrierDetectionUsesTheGivenOffset()
        {
            IQArray iq = new IQArray();
            iq.Count = 10000;
            for (int k = 0; k < iq.Count; k++)
            {
                double t = k / 1e6, ph = 2 * Math.PI * 25e3 * t + 10 * Math.Sin(2 * Math.PI * 1e3 * t);
                iq[k] = new IQ { I = (float)(0.1 * Math.Cos(ph)), Q = (float)(0.1 * Math.Sin(ph)) };
            }
            using (AmFmPm dsp = new AmFmPm())
            {
                FloatArray fm = new FloatArray();
                int offset, bursts;
                double freq = 20e3, phase = 0, pkPls, pkNeg, rms, pkPk, centre;
                dsp.Fm(fm, out offset, out bursts, out freq, out phase, iq, 1e6f, 0, iq.Count, -100, FreqPhaseErrDetect.ManualBoth);
                dsp.GetAmFmPmResult(out pkPls, out pkNeg, out rms, out pkPk, out centre, fm, 0);
                Assert.Equal(20e3, freq);
                Assert.InRange(pkPls, 14.9e3, 15.1e3);                              // 25 kHz carrier, 10 kHz deviation, 20 kHz taken out
            }
        }
    }

    /// <summary>Adds the job's display, recalls its record and logs the display's results.</summary>
    public class AnalogDemodJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            string[] args = Argument.Split(',');
            string job = args[0];
            // Setup > Displays lists the views the analysis offers; no option gates these.
            bool offered = Array.Exists(m_system.Analyses.GetAnalysisInformation(m_system.AnalysisChains.GetAnalysisChain(analysis.ID).AnalysisType).MeasurementViews,
                v => v.MeasurementIdentifier == job);
            IMeasurement measurement = AddAndRecall<IMeasurement>(analysis, job, AnalogDemodTests.Tiq(args[1]), AnalogDemodTests.Cf, 1e6);
            using (m_system.ISDB.BeginTransaction())
            {
                // The measurement frequency on the carrier; analysis length 20 ms: twenty periods of the modulation.
                ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
                parameters.MeasurementFrequency.Value = AnalogDemodTests.Cf;
                parameters.AnalysisTiming.LengthRequested.Auto = false;
                parameters.AnalysisTiming.LengthRequested.Value = 20e-3;
                if (measurement is IPmMeasurement)
                {
                    ((IPmMeasurement)measurement).Parameters.YAxisBehaviour.Value = (PhaseWrap)Enum.Parse(typeof(PhaseWrap), args[2]);
                }
            }
            string text = job + (offered ? ";offered" : ";not offered");
            switch (job)
            {
                case "amDemod":
                    IAmResults am = ((IAmMeasurement)measurement).Results;
                    if (Wait(() => Analysed(am) && am.ResultTrace.Count > 1 && Whole(am.ResultTrace)))
                    {
                        // Upward zero crossings per second of the trace.
                        int up = 0;
                        for (int k = 1; k < am.ResultTrace.Count; k++) if (Mid(am.ResultTrace[k - 1]) < 0 && Mid(am.ResultTrace[k]) >= 0) up++;
                        double seconds = am.ResultTrace[am.ResultTrace.Count - 1].x - am.ResultTrace[0].x;
                        Log(text + Peaks(am, 1) + ";kHz=" + Text(up / seconds / 1e3) + Open(job) + Shown(job, ((IAmMeasurement)measurement).Parameters));
                    }
                    break;
                case "fmDemod":
                    IAnalogDemodVsTimeResults fm = ((IAnalogDemodVsTimeMeasurement)measurement).Results;
                    if (Wait(() => Analysed(fm) && fm.FrequencyOffsetOut.NewValueCount > 0))
                    {
                        Log(text + Peaks(fm, 1) + ";offset=" + Text(fm.FrequencyOffsetOut.Value) + Open(job) + Shown(job, ((IAnalogDemodVsTimeMeasurement)measurement).Parameters));
                    }
                    break;
                case "pmDemod":
                    IPmMeasurement pm = (IPmMeasurement)measurement;
                    if (Wait(() => Analysed(pm.Results)))
                    {
                        Log(text + Peaks(pm.Results, Math.PI / 180) + Open(job) + Shown(job, pm.Parameters));   // degrees to radians
                    }
                    break;
            }
        }

        /// <summary>Peaks of the 20 ms analysis length set above (the settings of that change are in).</summary>
        private static bool Analysed(IAnalogDemodVsTimeResults r)
        {
            return r.PkPls.NewValueCount > 0 && r.PkPls.TimeSpan.Length > 19e-3;
        }

        /// <summary>";open=1" when the display is open in the main window (a view of the measurement among its windows).</summary>
        private static string Open(string job)
        {
            Func<bool> open = () => Array.Exists(HISubsystem.MainWindow.MdiChildren,
                f => f is RSAView && f.Visible && MeasurementViewParser.MeasurementIdentifier(((RSAView)f).MeasurementView) == job);
            return (bool)HISubsystem.MainWindow.Invoke(open) ? ";open=1" : ";open=0";
        }

        /// <summary>
        /// What the display shows: its +peak readout (the number, in base units) and whether its
        /// plot draws the trace across most of its width (";drawn=1").
        /// </summary>
        private string Shown(string job, IAnalogDemodVsTimeParameters parameters)
        {
            // The display's Autoscale puts the trace on the plot.
            using (m_system.ISDB.BeginTransaction())
            {
                parameters.VerticalAutoScale.Value = true;
            }
            Thread.Sleep(1000);
            string text = (string)HISubsystem.MainWindow.Invoke((Func<string>)(() =>
            {
                RSAView view = HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().First(v => v.MeasurementInformation.MeasurementIdentifier == job);
                for (Type t = view.GetType(); t != null; t = t.BaseType)
                {
                    FieldInfo f = t.GetField("resultPkPls", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (f != null) return ((Control)f.GetValue(view)).Text;
                }
                return "";
            }));
            Match m = Regex.Match(text, @"^\s*([-+]?[0-9.]+)\s*([kMmu]?)");
            double value = m.Success ? double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * new Dictionary<string, double> { { "", 1 }, { "k", 1e3 }, { "M", 1e6 }, { "m", 1e-3 }, { "u", 1e-6 } }[m.Groups[2].Value] : double.NaN;
            int columns = Drawn(job, TraceInk(p => p.Trace1)).Select(p => p.X).Distinct().Count();
            return ";readout " + text + ";readout=" + Text(value) + ";drawn=" + (columns > 500 ? 1 : 0);
        }

        private static double Mid(WaveformPoint p)
        {
            return (p.yMaximum + p.yMinimum) / 2;
        }

        private static string Text(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static string Peaks(IAnalogDemodVsTimeResults r, double scale)
        {
            return ";+pk=" + Text(r.PkPls.Value * scale) + ";-pk=" + Text(r.PkNeg.Value * scale);
        }
    }
}
