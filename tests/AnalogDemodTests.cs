using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DigitizerSource;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// GP analog demodulation ("GPAnalogDemod"): AM, FM and PM in the window, on the stand-in
    /// scope's live input (see <see cref="Signals"/>).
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

        /// <summary>
        /// The scope's input, 1 ms at 100 MS/s that the scope repeats: 21 MHz at -10 dBm, 26 MHz at
        /// -30 dBm, 16.5 MHz at -40 dBm, a 35 MHz carrier of -10 dBm with 50 % AM at 10 kHz, an 8 MHz
        /// carrier of -10 dBm with 100 kHz FM at 10 kHz, a 38 MHz carrier of -10 dBm with 1 rad PM
        /// at 10 kHz, and -20 dBm of noise over 29.5-31.5 MHz (random-phase tones 10 kHz apart); 50 ohm.
        /// </summary>
        internal static string Signals()
        {
            string path = Path.Combine(Path.GetTempPath(), "lancer-signals.wav");
            const double fs = 100e6;
            const int count = 100000;
            double[] x = new double[count];
            Random rnd = new Random(1);
            double noise = Math.Sqrt(2 * 50 * 1e-5 / 201);
            for (int t = 0; t <= 200; t++)
            {
                double w = 2 * Math.PI * (29.5e6 + t * 10e3) / fs, ph = 2 * Math.PI * rnd.NextDouble();
                for (int k = 0; k < count; k++)
                {
                    x[k] += noise * Math.Cos(ph + w * k);
                }
            }
            for (int k = 0; k < count; k++)
            {
                double s = k / fs, m = 2 * Math.PI * 10e3 * s;
                x[k] += 0.1 * Math.Cos(2 * Math.PI * 21e6 * s) + 0.01 * Math.Cos(2 * Math.PI * 26e6 * s) + 3.16e-3 * Math.Cos(2 * Math.PI * 16.5e6 * s)
                    + 0.1 * (1 + 0.5 * Math.Cos(m)) * Math.Cos(2 * Math.PI * 35e6 * s) + 0.1 * Math.Cos(2 * Math.PI * 8e6 * s + 10 * Math.Sin(m))
                    + 0.1 * Math.Cos(2 * Math.PI * 38e6 * s + Math.Sin(m));
            }
            AcquisitionTests.WriteWav(path, fs, x);
            return path;
        }

        /// <summary>Runs the job with the stand-in scope fed <see cref="Signals"/>.</summary>
        internal static string Live<T>(string argument = null) where T : ProgramRunner
        {
            Environment.SetEnvironmentVariable("BELTARA_SCOPE_WAVEFORM", Signals());
            try
            {
                return ProgramRunner.Start<T>(argument);
            }
            finally
            {
                Environment.SetEnvironmentVariable("BELTARA_SCOPE_WAVEFORM", null);
            }
        }

        /// <summary>The log's second entry, a readout, as a number in base units.</summary>
        internal static double Readout(string log)
        {
            Match m = Regex.Match(log.Split(';')[1], @"([-+]?[0-9.]+)\s*([kMm]?)");
            Assert.True(m.Success, log);
            return double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * new Dictionary<string, double> { { "", 1 }, { "k", 1e3 }, { "M", 1e6 }, { "m", 1e-3 } }[m.Groups[2].Value];
        }

        [Fact]
        public void AmDisplayReadsTheDepthOfTheAmCarrier()
        {
            string log = Live<AnalogDemodJob>("AM");
            Assert.True(log.StartsWith("AMControlPanel;") && log.EndsWith("%;drawn"), log);
            Assert.InRange(Readout(log), 48, 52);
        }

        [Fact]
        public void FmDisplayReadsTheDeviationOfTheFmCarrier()
        {
            string log = Live<AnalogDemodJob>("FM");
            Assert.True(log.StartsWith("FMControlPanel;") && log.EndsWith("Hz;drawn"), log);
            Assert.InRange(Readout(log), 98e3, 102e3);
        }

        /// <summary>
        /// The FM carrier's phase, 100 kHz / 10 kHz = 10 rad, unwrapped.
        /// </summary>
        [Fact]
        public void PmDisplayReadsThePhaseDeviationOfTheFmCarrierUnwrapped()
        {
            string log = Live<AnalogDemodJob>("PM");
            Assert.True(log.StartsWith("PMControlPanel;") && log.EndsWith("°;drawn"), log);
            Assert.InRange(Readout(log), 10 * 180 / Math.PI * 0.9, 10 * 180 / Math.PI * 1.1);
        }

        /// <summary>
        /// PM on the 8 MHz carrier, then the Spectrum's CF entered as 38 MHz: PM reads the 1 rad of
        /// the carrier at the new centre (it stayed at the old one: "Can't get acquisition data record").
        /// </summary>
        [Fact]
        public void PmFollowsTheCentreEnteredInTheSpectrum()
        {
            string log = Live<PmCentreJob>("PM");
            Assert.True(log.StartsWith("PMControlPanel;") && log.EndsWith("°;drawn"), log);
            Assert.InRange(Readout("38 MHz;" + log.Split(';')[3]), 180 / Math.PI * 0.9, 180 / Math.PI * 1.1);
        }

        /// <summary>
        /// The scope fed a 12 MHz carrier of -10 dBm with 1 rad PM at 10 kHz; PM at the Spectrum's
        /// default span, then at Span 1 MHz: +Pk and -Pk read 57.3° within 2 % in each of five results
        /// (the carrier frequency was detected from the record's first and last phase, which left a
        /// phase ramp: up to 12 % high).
        /// </summary>
        [Fact]
        public void PmReadsItsPeaksAtTheDefaultSpanAndAt1MHz()
        {
            string wav = Path.Combine(Path.GetTempPath(), "lancer-pm.wav");
            AcquisitionTests.WriteWav(wav, 100e6, Enumerable.Range(0, 100000).Select(k => 0.1 * Math.Cos(2 * Math.PI * 12e6 * k / 100e6 + Math.Sin(2 * Math.PI * 10e3 * k / 100e6))).ToArray());
            Environment.SetEnvironmentVariable("BELTARA_SCOPE_WAVEFORM", wav);
            string[] log;
            try
            {
                log = ProgramRunner.Start<PmPeaksJob>("PM").Split(';');
            }
            finally
            {
                Environment.SetEnvironmentVariable("BELTARA_SCOPE_WAVEFORM", null);
            }
            Assert.True(log.Length == 5 && log[0] == "PMControlPanel", string.Join(";", log));
            Assert.InRange(double.Parse(log[3], CultureInfo.InvariantCulture), 0, 2);
            Assert.InRange(double.Parse(log[4], CultureInfo.InvariantCulture), 0, 2);
        }

        /// <summary>
        /// AM alone at 8 MHz, then the toolbar Freq entered as 35 MHz: AM reads the depth of the 35 MHz
        /// carrier (it stayed at the old centre: nothing set it up again).
        /// </summary>
        [Fact]
        public void AmAloneFollowsTheFreqEnteredInTheToolbar()
        {
            string log = Live<AmFreqJob>("AM");
            Assert.True(log.EndsWith("%;drawn"), log);
            Assert.InRange(Readout("35 MHz;" + log), 48, 52);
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

        /// <summary>
        /// An object of the given interface answering each call with another such object, "fmDemod"
        /// for a string, or a default; it casts only to what its interface is.
        /// </summary>
        internal class Stand : RealProxy, IRemotingTypeInfo
        {
            Stand(Type type) : base(type) { }
            public static object Of(Type type) { return new Stand(type).GetTransparentProxy(); }
            public string TypeName { get; set; }
            public bool CanCastTo(Type type, object o) { return type.IsAssignableFrom(GetProxiedType()); }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                object value = type == typeof(string) ? "fmDemod" : type.IsInterface ? Of(type)
                    : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// The AM, FM and PM displays' views opened on a measurement whose analysis parameters are not
        /// Lancer ones, as their synchronization check allows: the view opens with the status
        /// conditions on its plot (it threw a NullReferenceException).
        /// </summary>
        [Theory]
        [InlineData("AMViewBase")]
        [InlineData("AnalogDemodVsTimeView")]
        [InlineData("PMViewBase")]
        public void DemodViewOpensOnNonLancerAnalysisParameters(string view)
        {
            Assembly plugin = Assembly.LoadFrom(Path.Combine(ProgramRunner.ProgramFolder, "RSA", "Plugins", "Zalrotor.RF.Lancer.GPAnalogDemod.dll"));
            Type type = plugin.GetType("Zalrotor.RF.Lancer.GPAnalogDemod." + view);
            using (Form form = (Form)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { null, Stand.Of(typeof(IMeasurement)), 0, Stand.Of(plugin.GetType("Zalrotor.RF.Lancer.GPAnalogDemod.IAnalogDemodVsTimeMeasurementInformation")) }, null))
            {
                object plot = type.GetField("timePlot1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                object status = typeof(Zalrotor.RF.Lancer.PluginsShared.TimePlot).GetField("m_status", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plot);
                Assert.NotNull(status.GetType().GetField("StatusConditions").GetValue(status));
            }
        }
    }

    /// <summary>
    /// A display added with the Spectrum through Setup > Displays, its settings (and the analysis's)
    /// made while the run is stopped, the Settings button pressed, then Run: logs the settings panel
    /// shown and what the display comes to show.
    /// </summary>
    public abstract class LiveDisplayJob : WindowJob
    {
        /// <summary>The display's name in Setup > Displays (the job's argument) and its measurement.</summary>
        protected abstract string Id(string display);

        /// <summary>Sets the display and the analysis up (in a transaction).</summary>
        protected abstract void Set(IMeasurement measurement, ILancerAnalysisParameters parameters);

        /// <summary>What the display shows, once it shows a whole result; null before.</summary>
        protected abstract string Shown(IMeasurement measurement);

        /// <summary>The acquisition as Acq sets it: "Acq BW, Acq Length".</summary>
        protected void Acquire(double bandwidth, double length)
        {
            IAcquisitionParametersInternal acquisition = ((IAcqSource)Source()).Settings.AcquisitionSettings;
            acquisition.AcquisitionControl.Value = AcqControl.BWLength;
            acquisition.AcquisitionSpan.Value = bandwidth;
            acquisition.AcquisitionLength.Value = length;
        }

        protected static RSAView View(string id)
        {
            return HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().First(v => v.MeasurementInformation.MeasurementIdentifier == id);
        }

        protected override void Job(IAnalysis analysis)
        {
            string id = Id(Argument);
            // The program starts in Run, with no display to run: Run stops it.
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            Click("menuRunRun_Click");
            Wait(() => !parameters.Run.Value);
            Click("menuSetupDisplays_Click");
            Answer(f => f is SelectDisplaysForm, f =>
            {
                CheckedListBox list = f.Controls.OfType<CheckedListBox>().Single();
                list.SetItemChecked(list.Items.IndexOf(Argument), true);
                list.SetItemChecked(list.Items.IndexOf("Spectrum"), true);
                Press(f, "OK");
            });
            IMeasurement measurement = null;
            Wait(() => (measurement = ((IAnalysisInternal)analysis).GetMeasurement(id) as IMeasurement) != null
                && OnWindow(() => HISubsystem.MainWindow.MdiChildren.Length) == 2);
            using (m_system.ISDB.BeginTransaction())
            {
                Set(measurement, parameters);
            }
            // Settings shows the panel of the selected display.
            Log(OnWindow(() =>
            {
                WindowPanelTests.Click(WindowPanelTests.Field<CheckBox>(HISubsystem.MainWindow, "checkBoxSettings"));
                return WindowPanelTests.Field<Panel>(HISubsystem.MainWindow, "panelControlPanelArea").Controls.OfType<ControlPanel>().First(p => p.Visible).GetType().Name;
            }));
            Click("menuRunRun_Click");
            Log(Read(measurement));
            Then(measurement, parameters);
        }

        /// <summary>
        /// What the display comes to show within a minute. Each new acquisition restarts the results
        /// it fills: read while they fill, they may change under the reader.
        /// </summary>
        protected string Read(IMeasurement measurement)
        {
            string shown = null;
            Wait(() =>
            {
                try { shown = Shown(measurement); } catch (Exception) { shown = null; }
                return shown != null;
            }, 60);
            return shown ?? "nothing shown";
        }

        /// <summary>What the job does next, once the display has shown its result.</summary>
        protected virtual void Then(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
        }
    }

    /// <summary>
    /// PM as <see cref="AnalogDemodJob"/>, then "38 MHz" entered in the Spectrum's CF: logs what
    /// the PM display shows once its +Pk reads under 180°.
    /// </summary>
    public class PmCentreJob : AnalogDemodJob
    {
        protected override void Then(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            OnWindow(() => NarrowSpanJob.Enter(DataJobsTests.Find(View("specan"), typeof(Zalrotor.RF.Lancer.Measurements.SpectrumFrequencyAxisControl)), "tecCenter", "38 MHz"));
            string shown = null;
            Wait(() => (shown = Read(measurement)).Contains("°") && double.Parse(Regex.Match(shown, "[0-9.]+").Value, CultureInfo.InvariantCulture) < 180, 90);
            Log(shown);
        }
    }

    /// <summary>
    /// PM on the 12 MHz carrier, its other settings and the Spectrum's as they start: logs the +Pk and
    /// -Pk shown, then the largest deviation (%) of either from 1 rad over five results, at the
    /// Spectrum's default span and after its Span is entered as 1 MHz.
    /// </summary>
    public class PmPeaksJob : AnalogDemodJob
    {
        protected override void Set(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            parameters.MeasurementFrequency.Value = 12e6;
        }

        protected override string Shown(IMeasurement measurement)
        {
            IAnalogDemodVsTimeResults results = (IAnalogDemodVsTimeResults)measurement.GetType().GetProperty("Results").GetValue(measurement, null);
            if (results.PkPls.Status == ResultStatus.Invalid || results.PkNeg.Status == ResultStatus.Invalid)
            {
                return null;
            }
            return OnWindow(() =>
            {
                RSAView view = View(Id(Argument));
                Func<string, string> text = name =>
                {
                    FieldInfo f = null;
                    for (Type t = view.GetType(); f == null; t = t.BaseType)
                    {
                        f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                    }
                    return ((Control)f.GetValue(view)).Text;
                };
                return text("resultPkPls") + ";" + text("resultPkNeg");
            });
        }

        protected override void Then(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            Log(Worst(measurement));
            OnWindow(() => NarrowSpanJob.Enter(DataJobsTests.Find(View("specan"), typeof(Zalrotor.RF.Lancer.Measurements.SpectrumFrequencyAxisControl)), "tecSpan", "1 MHz"));
            Wait(() => OnWindow(() => WindowPanelTests.Field<StatusBarPanel>(DataJobsTests.Find(HISubsystem.MainWindow, typeof(SourceStatusBar)), "panelHWStatusMessage").Text).StartsWith("Acq BW: 1.0 MHz"), 60);
            Log(Worst(measurement));
        }

        private string Worst(IMeasurement measurement)
        {
            HashSet<string> shown = new HashSet<string>();
            double worst = 0;
            Wait(() =>
            {
                string peaks = Read(measurement);
                if (shown.Add(peaks))
                {
                    foreach (Match m in Regex.Matches(peaks, "[0-9.]+"))
                    {
                        worst = Math.Max(worst, Math.Abs(double.Parse(m.Value, CultureInfo.InvariantCulture) * Math.PI / 180 - 1));
                    }
                }
                return shown.Count == 5;
            }, 120);
            return shown.Count == 5 ? Math.Round(100 * worst, 1).ToString(CultureInfo.InvariantCulture) : shown.Count + " results";
        }
    }

    /// <summary>
    /// The AM display alone, set as <see cref="AnalogDemodJob"/> but at 8 MHz, running; "35 MHz"
    /// entered in the toolbar Freq: logs what AM shows once its +Pk reads over 40 %.
    /// </summary>
    public class AmFreqJob : AnalogDemodJob
    {
        protected override void Job(IAnalysis analysis)
        {
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            IMeasurement measurement = Add<IMeasurement>(analysis, "amDemod");
            using (m_system.ISDB.BeginTransaction())
            {
                Set(measurement, parameters);
                parameters.MeasurementFrequency.Value = 8e6;
            }
            OnWindow(() =>
            {
                NumericEntryControl freq = WindowPanelTests.Field<Control>(HISubsystem.MainWindow, "tecFrequency").Controls.OfType<NumericEntryControl>().Single();
                freq.Text = "35 MHz";
                typeof(NumericEntryControl).GetMethod("Commit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(freq, null);
                return 0;
            });
            string shown = null;
            Wait(() => (shown = Read(measurement)).Contains("%") && double.Parse(Regex.Match(shown, "[0-9.]+").Value, CultureInfo.InvariantCulture) > 40, 90);
            Log(shown);
        }
    }

    /// <summary>
    /// AM on the 35 MHz carrier, FM and PM (unwrapped) on the 8 MHz one: measurement bandwidth
    /// 100 kHz (AM) or 400 kHz, analysis length 5 ms of a 6 ms acquisition 5 MHz wide; logs the
    /// display's +Pk readout and ";drawn" when Autoscale puts its trace across much of the plot (the
    /// unwrapped phase goes beyond PM's largest scale).
    /// </summary>
    public class AnalogDemodJob : LiveDisplayJob
    {
        protected override string Id(string display)
        {
            return display.ToLowerInvariant() + "Demod";
        }

        protected override void Set(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            IAnalogDemodVsTimeParameters demod = (IAnalogDemodVsTimeParameters)measurement.GetType().GetProperty("Parameters").GetValue(measurement, null);
            parameters.MeasurementFrequency.Value = Argument == "AM" ? 35e6 : 8e6;
            parameters.SpectrumSpan.Value = 1e6;
            parameters.AnalysisTiming.LengthRequested.Auto = false;
            parameters.AnalysisTiming.LengthRequested.Value = 5e-3;
            Acquire(5e6, 6e-3);
            demod.MeasurementBandwidth.Value = Argument == "AM" ? 100e3 : 400e3;
            if (demod is IPmParameters)
            {
                ((IPmParameters)demod).YAxisBehaviour.Value = PhaseWrap.PhaseUnwrapped;
            }
        }

        protected override string Shown(IMeasurement measurement)
        {
            string id = Id(Argument);
            IAnalogDemodVsTimeResults results = (IAnalogDemodVsTimeResults)measurement.GetType().GetProperty("Results").GetValue(measurement, null);
            if (results.PkPls.Status == ResultStatus.Invalid || !Whole(results.ResultTrace))
            {
                return null;
            }
            string readout = OnWindow(() =>
            {
                RSAView view = View(id);
                for (Type t = view.GetType(); t != null; t = t.BaseType)
                {
                    FieldInfo f = t.GetField("resultPkPls", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (f != null)
                    {
                        return ((Control)f.GetValue(view)).Text;
                    }
                }
                return "";
            });
            // The display's Autoscale button puts the trace on the plot.
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => View(id).Controls.OfType<Button>().First(b => b.Text == "Autoscale").PerformClick()));
            return Wait(() => Drawn(id, TraceInk(p => p.Trace1)).Select(p => p.X).Distinct().Count() > 250) ? readout + ";drawn" : readout;
        }
    }
}
