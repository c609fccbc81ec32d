using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.GPRFAnalysis;
using Zalrotor.RF.Lancer.GPRFAnalysis.ACPR;
using Zalrotor.RF.Lancer.GPRFAnalysis.CCDF;
using Zalrotor.RF.Lancer.GPRFAnalysis.Spurious;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>GP RF analysis: channel power/ACPR, CCDF and spurious search on IQ records made here (peak volts, 50 ohm).</summary>
    public class RFAnalysisTests
    {
        internal const double Cf = 1e9;

        // ACPR: a 1 MHz channel of -10 dBm and its upper adjacent channel, 2 MHz above, 30 dB down.
        [Fact]
        public void AcprGivesTheAdjacentChannelRatioOfTheSignal()
        {
            Run("acpr", "acpr;Main=-10;Lower1<-60;Upper1=-30", 10e6, new[] { 0.0, 1e6, -10 }, new[] { 2e6, 1e6, -40 });
        }

        // MCPR: main channels of -10 and -13 dBm 1.5 MHz apart, adjacent channels 35 and 40 dB below the first.
        [Fact]
        public void McprGivesEveryChannelRelativeToTheReferenceChannel()
        {
            Run("mcpr", "mcpr;Main1=-10;Main2=-3;Lower1=-35;Upper1=-40", 10e6, new[] { -0.75e6, 1e6, -10 }, new[] { 0.75e6, 1e6, -13 }, new[] { -2.25e6, 1e6, -45 }, new[] { 2.25e6, 1e6, -50 });
        }

        [Fact]
        public void CcdfOfAToneHasNoCrestAndOfGaussianNoiseFollowsTheGaussianReference()
        {
            Run("ccdf", @"ccdf;average=-10\.0;peak/average=0\.0;.*", 10e6, new[] { 0.5e6, 1e3, -10 });
            Run("ccdf", @"ccdf;average=-10\.0;.*;gaussian", 10e6, new[] { 0.0, 0, -10 });
        }

        // Spurious: a carrier of -10 dBm at the centre and a spur 40 dB down 2 MHz below it; the limit is -50 dBc of a -10 dBm reference.
        [Fact]
        public void SpuriousFindsCarrierAndSpurAndTheLimitCatchesTheSpur()
        {
            Run("spurious", @"spurious;reference=-10\.0;0kHz,-10\.0dBm,0\.0dBc;-2000kHz,-50\.0dBm,-40\.0dBc,over;fail", 12.5e6, new[] { 0.0, 1e3, -10 }, new[] { -2e6, 1e3, -50 });
        }

        // The spurious display on a record with no carrier: the status its measurement's thread reports reaches the plot
        // on the window's thread (heard on the measurement's thread, the plot was redrawn from under the window's paint and
        // libgdiplus's heap broke).
        [Fact]
        public void SpuriousDisplayHearsItsStatusOnTheWindowsThread()
        {
            ProgramRunner.WriteTiq(TiqFile, Cf, 12.5e6, new double[100000], new double[100000]);
            Assert.Equal("on the window's thread", ProgramRunner.Start<CarrierNotFoundJob>());
        }

        internal static string TiqFile
        {
            get { return Path.Combine(Path.GetTempPath(), "lancer-rfanalysis.tiq"); }
        }

        /// <summary>
        /// Writes a record (100000 samples at fs around Cf) of the channels {offset, bandwidth, dBm}
        /// (bandwidth 0: Gaussian noise over the whole band), runs the job on it in the program and
        /// checks that the display comes to show the line (a pattern) once its settings are in, and that its plot draws its trace.
        /// </summary>
        static void Run(string job, string line, double fs, params double[][] channels)
        {
            double[] i = new double[100000], q = new double[i.Length];
            Random rnd = new Random(1);
            foreach (double[] c in channels)
            {
                if (c[1] == 0)
                {
                    for (int k = 0; k < i.Length; k++)
                    {
                        double r = Math.Sqrt(-Math.Log(1 - rnd.NextDouble())) * PeakVolts(c[2]), ph = 2 * Math.PI * rnd.NextDouble();
                        i[k] += r * Math.Cos(ph);
                        q[k] += r * Math.Sin(ph);
                    }
                    continue;
                }
                // Random-phase tones 10 kHz apart over 90 % of the channel: band-limited, noise-like.
                int tones = Math.Max(1, (int)(0.9 * c[1] / 10e3));
                double a = PeakVolts(c[2]) / Math.Sqrt(tones);
                for (int t = 0; t < tones; t++)
                {
                    double w = 2 * Math.PI * (c[0] + (t - (tones - 1) / 2.0) * 10e3) / fs, ph = 2 * Math.PI * rnd.NextDouble();
                    for (int k = 0; k < i.Length; k++)
                    {
                        i[k] += a * Math.Cos(ph + w * k);
                        q[k] += a * Math.Sin(ph + w * k);
                    }
                }
            }
            ProgramRunner.WriteTiq(TiqFile, Cf, fs, i, q);
            string log = ProgramRunner.Start<RFAnalysisJob>(job + "\n^" + line + "$");
            Assert.True(System.Text.RegularExpressions.Regex.IsMatch(log, "^plugins;" + line + ";drawn$"), log);
        }

        static double Dbm(double w) { return 10 * Math.Log10(w * 1000); }
        static double PeakVolts(double dBm) { return Math.Sqrt(2 * 50 * Math.Pow(10, dBm / 10) / 1000); }

        /// <summary>Adds to iq a channel of many random-phase tones (noise-like, band limited) of total power dBm.</summary>
        static void AddChannel(IQArray iq, double fs, double offset, double bw, double dBm, Random rnd)
        {
            int tones = Math.Max(1, (int)(0.8 * bw / 25e3));
            double a = PeakVolts(dBm) / Math.Sqrt(tones);
            for (int t = 0; t < tones; t++)
            {
                double f = offset - 0.4 * bw + t * 25e3, ph0 = rnd.NextDouble() * 2 * Math.PI;
                for (int k = 0; k < iq.Count; k++)
                {
                    double ph = ph0 + 2 * Math.PI * f * k / fs;
                    IQ s = iq[k];
                    iq[k] = new IQ { I = s.I + (float)(a * Math.Cos(ph)), Q = s.Q + (float)(a * Math.Sin(ph)) };
                }
            }
        }

        static IQArray Zeros(int n)
        {
            IQArray iq = new IQArray();
            iq.Count = n;
            return iq;
        }

        /// <summary>Channel powers (dBm) of the ACPR engine for channels at offsets with bandwidth bw.</summary>
        static double[] ChannelPowers(IQArray iq, double fs, double[] offsets, double bw, FloatArray trace)
        {
            using (ACPRDSP dsp = new ACPRDSP())
            {
                dsp.SetAverageCount(1);
                double[] powers = new double[offsets.Length];
                dsp.Compute(iq, fs, 3e3, 8e6, offsets, Array.ConvertAll(offsets, o => bw), ACPRFilterType.None, 0.22, 1e6, trace, powers);
                return Array.ConvertAll(powers, Dbm);
            }
        }

        [Fact]
        public void AcprAndMcprGiveTheChannelPowersSetInTheSignal()
        {
            const double fs = 10e6;
            FloatArray trace = new FloatArray();
            trace.Count = 801;
            // ACPR: a 1 MHz noise-like channel at -10 dBm and its upper adjacent channel 30 dB down.
            IQArray acpr = Zeros(1 << 16);
            AddChannel(acpr, fs, 0, 1e6, -10, new Random(1));
            AddChannel(acpr, fs, 2e6, 1e6, -40, new Random(2));
            double[] p = ChannelPowers(acpr, fs, new double[] { 0, -2e6, 2e6 }, 1e6, trace);
            Assert.InRange(p[0], -10.3, -9.7);
            Assert.InRange(p[2] - p[0], -30.5, -29.5);
            Assert.True(p[1] - p[0] < -60);
            Assert.InRange(trace[400] - trace[600], 27, 33);                    // same RBW: the spectrum shows the 30 dB too

            // MCPR: two main channels (-10 and -13 dBm) and adjacent channels 35 and 40 dB below the first.
            IQArray mcpr = Zeros(1 << 16);
            AddChannel(mcpr, fs, -0.75e6, 0.5e6, -10, new Random(3));
            AddChannel(mcpr, fs, 0.75e6, 0.5e6, -13, new Random(4));
            AddChannel(mcpr, fs, -2.25e6, 0.5e6, -45, new Random(5));
            AddChannel(mcpr, fs, 2.25e6, 0.5e6, -50, new Random(6));
            p = ChannelPowers(mcpr, fs, new double[] { -0.75e6, 0.75e6, -2.25e6, 2.25e6 }, 0.5e6, trace);
            Assert.InRange(p[1] - p[0], -3.5, -2.5);
            Assert.InRange(p[2] - p[0], -35.5, -34.5);
            Assert.InRange(p[3] - p[0], -40.5, -39.5);
        }

        [Fact]
        public void PluginRegistersAcprMcprCcdfAndSpurious()
        {
            MeasurementsFactory factory = new MeasurementsFactory();
            factory.Initialize(null);
            Assert.Equal("GPRFAnalysis", factory.Name);
            Assert.Equal(new[] { "acpr", "mcpr", "ccdf", "spurious" }, Array.ConvertAll(factory.SupportedMeasurementViews, v => v.MeasurementIdentifier));
        }

        [Fact]
        public void CcdfOfToneAndOfGaussianNoise()
        {
            const double fs = 10e6;
            int charge = 0;
            CCDFAnalyzerDSP ccdf = new CCDFAnalyzerDSP();
            Assert.Equal(DSPLCcdfSetupReturn.DSPLSuccess, ccdf.Init(1e9, fs, 8e6, 8e6, ref charge));
            IQArray tone = Zeros(20000);
            AddChannel(tone, fs, 1e6, 8e3, -10, new Random(2));
            ccdf.Apply(tone);
            CCDFResultsBlk results = new CCDFResultsBlk();
            ccdf.GetCCDFResults(results);
            Assert.InRange(results.peak2AveRatio, 0, 0.1);

            Random rnd = new Random(3);
            IQArray noise = Zeros(400000);
            for (int k = 0; k < noise.Count; k++)
            {
                double r = Math.Sqrt(-2 * Math.Log(1 - rnd.NextDouble())) * 0.05, ph = 2 * Math.PI * rnd.NextDouble();
                noise[k] = new IQ { I = (float)(r * Math.Cos(ph)), Q = (float)(r * Math.Sin(ph)) };
            }
            ccdf.Reset();
            ccdf.Apply(noise);
            ccdf.GetCCDFResults(results);
            ccdf.GetGaussianReference();
            CCDFGaussRefBlk gauss = new CCDFGaussRefBlk();
            ccdf.GetGaussRefResults(gauss);
            foreach (int i in new[] { 200, 400, 600, 800 })
            {
                Assert.Equal(gauss.xData[i], results.xData[i], 3);
                Assert.InRange(results.yData[i] / gauss.yData[i], 0.85, 1.15);
            }
        }

        [Fact]
        public void SpuriousSearchFindsCarrierAndSpurAndTheLimitCatchesTheSpur()
        {
            const double cf = 1e9, fs = 12.5e6;
            RangeSettings spurs = new RangeSettings { StartFrequency = cf - 5e6, StopFrequency = cf + 5e6, AcqSamplingFrequency = fs, AcqSpan = 10e6,
                ResolutionBandwidth = 10e3f, RangeType = RangeType.Spurious, FilterShape = Filter.RBW, Detector = Zalrotor.RF.Lancer.GPRFAnalysis.Spurious.DetectorType.PlusPeak, TracePoints = 1001 };
            RangeSettings carrier = new RangeSettings { StartFrequency = cf + 0.5e6, StopFrequency = cf + 1.5e6, AcqSamplingFrequency = fs, AcqSpan = 10e6,
                ResolutionBandwidth = 10e3f, RangeType = RangeType.Reference, FilterShape = Filter.RBW, Detector = Zalrotor.RF.Lancer.GPRFAnalysis.Spurious.DetectorType.PlusPeak, TracePoints = 101 };
            IQArray iq = Zeros(1 << 15);
            AddChannel(iq, fs, 1e6, 1e3, -10, new Random(4));           // carrier at cf + 1 MHz, -10 dBm
            AddChannel(iq, fs, -2e6, 1e3, -50, new Random(5));          // spur at cf - 2 MHz, 40 dB down
            using (SpuriousDSP dsp = new SpuriousDSP())
            {
                RangePlan[] plans = dsp.GetRanges(new[] { spurs, carrier }, false, 0f, -30f, cf + 1e6, 100e3);
                Assert.Equal(2, plans.Length);
                Assert.Equal(cf, plans[0].TuningFrequency[0], 0);
                Assert.Equal(DSPLErrorCode.DSPLSuccess, dsp.SetData(iq, 0, 0, 0));
                FloatArray trace = new FloatArray();
                dsp.GetTrace(trace, 0, 0, 0, Zalrotor.RF.Lancer.GPRFAnalysis.Spurious.DetectorType.PlusPeak);
                Assert.Equal(plans[0].Points[0], trace.Count);
                double step = (plans[0].TraceStopFrequency[0] - plans[0].TraceStartFrequency[0]) / (trace.Count - 1);
                Func<double, double> peakNear = f =>
                {
                    double m = double.MinValue;
                    for (int i = 0; i < trace.Count; i++)
                    {
                        if (Math.Abs(plans[0].TraceStartFrequency[0] + i * step - f) < 20e3) m = Math.Max(m, trace[i]);
                    }
                    return m;
                };
                Assert.InRange(peakNear(cf + 1e6), -10.5, -9.5);
                Assert.InRange(peakNear(cf - 2e6), -50.5, -49.5);
                // The reference range is tuned to its own center, cf + 1 MHz: the carrier is at offset 0 there.
                IQArray atCarrier = Zeros(1 << 15);
                AddChannel(atCarrier, fs, 0, 1e3, -10, new Random(4));
                Assert.Equal(cf + 1e6, plans[1].TuningFrequency[0], 0);
                Assert.Equal(DSPLErrorCode.DSPLSuccess, dsp.SetData(atCarrier, 0, 0, 1));
                Assert.InRange(Dbm(dsp.GetCarrierPower(1)), -10.2, -9.8);
                RangePlan[] strict = dsp.GetRanges(new[] { spurs, carrier }, false, 0f, 0f, cf + 1e6, 100e3);
                Assert.Equal(DSPLErrorCode.ErrorSpuriousCarrierDetection, dsp.SetData(atCarrier, 0, 0, 1));
            }

            InstrumentStateDatabase db = new InstrumentStateDatabase(null);
            Func<string, double, ScalarResultCell> value = (name, v) =>
            {
                ScalarResultCell c = new ScalarResultCell(db, name, UnitsType.None);
                c.SetValue(v, AcquisitionTimeSpan.InvalidTimeSpan);
                return c;
            };
            Spurious spur = new Spurious(new SpuriousInfo(), value("f", cf - 2e6), value("rf", -3e6), value("abs", -50), value("absLim", -60), value("rel", -40), value("relLim", -30));
            spur.LimitTypeSelection = LimitType.Absolute;
            Assert.True(spur.ViolatesLimits);
            spur.LimitTypeSelection = LimitType.Relative;
            Assert.False(spur.ViolatesLimits);
        }
    }

    /// <summary>
    /// Adds the job's display, recalls the record, sets the display up for it and reads the display's
    /// own results until they show the expected line (the argument's second line, a pattern); logs the last line read.
    /// </summary>
    public class RFAnalysisJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            string[] args = Argument.Split('\n');
            string job = args[0];
            IMeasurement m = AddAndRecall<IMeasurement>(analysis, job, RFAnalysisTests.TiqFile, RFAnalysisTests.Cf, 8e6);
            using (m_system.ISDB.BeginTransaction())
            {
                ((ILancerAnalysisParameters)analysis.SystemParameters).MeasurementFrequency.Value = RFAnalysisTests.Cf;
            }
            // The plug-in's factory was found in RSA/Plugins at start and offers its four displays.
            IMeasurementViewInformation[] views = ((AnalysisPlugins)m_system.Analyses).Measurements.AvailableMeasurementViews;
            if (m.GetType().Assembly.Location.Replace('\\', '/').Contains("RSA/Plugins/")
                && Array.TrueForAll(new[] { "acpr", "mcpr", "ccdf", "spurious" }, id => Array.Exists(views, v => v.MeasurementIdentifier == id)))
            {
                Log("plugins");
            }
            Func<string> read = null;
            switch (job)
            {
                case "acpr":
                case "mcpr":
                    IACPRMeasurement acpr = (IACPRMeasurement)m;
                    ACPRParameterCells p = (ACPRParameterCells)acpr.Parameters;
                    using (m_system.ISDB.BeginTransaction())
                    {
                        p.MainSpacing.Value = 1.5e6;
                        p.MainBandwidth.Value = 1e6;
                        p.NumberOfPairs.Value = 1;
                        p.ChannelSpacing.Value = job == "acpr" ? 2e6 : 1.5e6;
                        p.ChannelBandwidth.Value = 1e6;
                    }
                    string[] names = job == "acpr" ? new[] { "Main", "Lower1", "Upper1" } : new[] { "Main1", "Main2", "Lower1", "Upper1" };
                    read = () =>
                    {
                        string line = job;
                        for (int i = 0; i < names.Length; i++)
                        {
                            IScalarResult cell = acpr.Results.GetChannelPower(names[i]);
                            if (cell == null || cell.Status == ResultStatus.Invalid) return null;
                            double db = i == 0 ? cell.GetValue(UnitsType.dBm) : 10 * Math.Log10(cell.Value);
                            line += ";" + names[i] + (db < -60 ? "<-60" : "=" + db.ToString("0"));
                        }
                        return line;
                    };
                    break;
                case "ccdf":
                    ICCDFParameters cp = ((ICCDFMeasurement)m).Parameters;
                    using (m_system.ISDB.BeginTransaction())
                    {
                        // 90 % of the record, for a smooth curve.
                        cp.MeasTimeMethodType.Value = MeasurementTimeMethodType.TotalTime;
                        cp.MeasTime.Value = 0.009;
                    }
                    Zalrotor.RF.Lancer.GPRFAnalysis.CCDF.ICCDFResults ccdf = ((ICCDFMeasurement)m).Results;
                    read = () =>
                    {
                        if (ccdf.Trace1.Count == 0 || ccdf.Trace3.Count == 0 || ccdf.PeakToAverage.Status == ResultStatus.Invalid) return null;
                        // The measured curve against the Gaussian reference, down to 1 % of its top.
                        double worst = 0;
                        for (int i = 0; i < Math.Min(ccdf.Trace1.Count, ccdf.Trace3.Count) && ccdf.Trace3[i].yMaximum > ccdf.Trace3[0].yMaximum / 100; i++)
                        {
                            worst = Math.Max(worst, Math.Abs(Math.Log10(ccdf.Trace1[i].yMaximum / ccdf.Trace3[i].yMaximum)));
                        }
                        return "ccdf;average=" + ccdf.AveragePower.GetValue(UnitsType.dBm).ToString("0.0") + ";peak/average=" + ccdf.PeakToAverage.Value.ToString("0.0")
                            + (worst < 0.05 ? ";gaussian" : ";off gaussian by " + worst);
                    };
                    break;
                case "spurious":
                    ISpuriousMeasurement spurious = (ISpuriousMeasurement)m;
                    ISpuriousParameters sp = spurious.Parameters;
                    ISpuriousMeasurementRange range = sp.Ranges[0];
                    using (m_system.ISDB.BeginTransaction())
                    {
                        sp.IncludeSpurs.Value = SpursSelection.All;
                        // A carrier reference range would need a second acquisition (a retuned one); the recalled record is one.
                        sp.PowerReference.Value = PowerReferenceSelection.Manual;
                        sp.ReferencePowerLevel.SetValue(-10, UnitsType.dBm);
                        range.StartFrequency.Value = RFAnalysisTests.Cf - 4e6;
                        range.StopFrequency.Value = RFAnalysisTests.Cf + 4e6;
                        range.FilterBandwidth.Value = 10e3;
                        range.LimitTypeSelection.Value = LimitType.Relative;
                        range.RelativeLimitStart.Value = -50;
                        range.RelativeLimitStop.Value = -50;
                        ((SpuriousMeasurementRange)range).Threshold.Value = -70;
                    }
                    ISpuriousResults r = spurious.Results;
                    read = () =>
                    {
                        if (r.LimitTestResult.Status == ResultStatus.Invalid) return null;
                        string line = "spurious;reference=" + r.ReferencePower.GetValue(UnitsType.dBm).ToString("0.0");
                        for (int i = 1; i <= r.SpurCollection.Count; i++)                // spurs are counted from 1
                        {
                            ISpurious s = r.SpurCollection[i];
                            line += ";" + Math.Round((s.Frequency.Value - RFAnalysisTests.Cf) / 1e3) + "kHz," + s.PeakAbsoluteAmplitude.Value.ToString("0.0") + "dBm,"
                                + s.PeakRelativeAmplitude.Value.ToString("0.0") + "dBc" + (s.Range == range.RangeName && s.Frequency.Value < RFAnalysisTests.Cf - 1e6 && s.ViolatesLimits ? ",over" : "");
                        }
                        return line + ";" + r.LimitTestResult.Value.ToString().ToLowerInvariant();
                    };
                    break;
            }
            // Results of earlier settings show until the re-analysis with these ends, and a re-analysis
            // restarts the results it fills (read while it runs, they may change under the reader).
            string shown = null;
            Wait(() =>
            {
                try { shown = read(); } catch (Exception) { shown = null; }
                return shown != null && System.Text.RegularExpressions.Regex.IsMatch(shown, args[1]);
            });
            Log(shown ?? "no line");
            // The display's plot draws its trace (the spectrum, or the CCDF curve).
            Log(Wait(() => Drawn(job, TraceInk(p => p.Trace1)).Count > 0) ? "drawn" : "nothing drawn");
        }
    }

    /// <summary>
    /// Adds the spurious display, hooks the status conditions its plot shows, recalls the record and logs on which
    /// thread the plot heard of its first status change.
    /// </summary>
    public class CarrierNotFoundJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            Add<ISpuriousMeasurement>(analysis, "spurious");
            bool changed = false, offThread = false;
            IFilteredStatusConditions shown = null;
            Wait(() =>
            {
                HISubsystem.MainWindow.Invoke((System.Windows.Forms.MethodInvoker)delegate
                {
                    if (HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().Any(v => v.MeasurementInformation.MeasurementIdentifier == "spurious"))
                    {
                        Plot plot = PlotOf("spurious");
                        object renderer = typeof(SpuriousPlot).GetField("statusRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plot);
                        shown = (IFilteredStatusConditions)typeof(StatusRenderer).GetField("m_conditions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(renderer);
                        if (shown != null)
                        {
                            shown.CurrentConditionChanged += (sender, e) => { offThread |= plot.InvokeRequired; changed = true; };
                        }
                    }
                });
                return shown != null;
            });
            m_system.RestoreData(RFAnalysisTests.TiqFile, false, true, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0]);
            using (m_system.ISDB.BeginTransaction())
            {
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumCenterFrequency.Value = RFAnalysisTests.Cf;
            }
            if (Wait(() => changed))
            {
                Log(offThread ? "off the window's thread" : "on the window's thread");
            }
        }
    }
}
