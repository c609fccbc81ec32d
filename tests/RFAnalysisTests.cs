using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DigitizerSource;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.GPRFAnalysis;
using Zalrotor.RF.Lancer.GPRFAnalysis.ACPR;
using Zalrotor.RF.Lancer.GPRFAnalysis.CCDF;
using Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise;
using Zalrotor.RF.Lancer.GPRFAnalysis.Spurious;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>GP RF analysis: channel power/ACPR, CCDF and spurious search on IQ records made here (peak volts, 50 ohm).</summary>
    public class RFAnalysisTests
    {
        internal const double Cf = 1e9;

        // ACPR at 21 MHz, its default channels 5 MHz apart: the 16.5 MHz tone 30 dB and the 26 MHz one 20 dB below the main channel.
        [Fact]
        public void AcprDisplayShowsTheAdjacentChannelRatios()
        {
            string log = AnalogDemodTests.Live<RFAnalysisJob>("Chan Power and ACPR");
            Match m = Regex.Match(log, @"^ACPRControlPanel;Main (-?[0-9.]+)dBm;Lower1 (-?[0-9.]+)dBc;Upper1 (-?[0-9.]+)dBc;Lower2 [^;]*;Upper2 [^;]*;drawn$");
            Assert.True(m.Success, log);
            Assert.InRange(Number(m, 1), -10.5, -9.5);
            Assert.InRange(Number(m, 2), -30.5, -29.5);
            Assert.InRange(Number(m, 3), -20.5, -19.5);
        }

        // MCPR at 20 MHz, its default main channels at 17.5 and 22.5 MHz and adjacent ones 5 MHz further out:
        // the 16.5 MHz tone (-40 dBm) is the reference, the 21 MHz one 30 dB and the 26 MHz one 10 dB above it.
        [Fact]
        public void McprDisplayShowsEveryChannelAgainstTheReferenceChannel()
        {
            string log = AnalogDemodTests.Live<RFAnalysisJob>("MCPR");
            Match m = Regex.Match(log, @"^ACPRControlPanel;Main1 (-?[0-9.]+)dBm;Main2 (-?[0-9.]+)dBc;Lower1 (-?[0-9.]+)dBc;Upper1 (-?[0-9.]+)dBc;drawn$");
            Assert.True(m.Success, log);
            Assert.InRange(Number(m, 1), -40.5, -39.5);
            Assert.InRange(Number(m, 2), 29.5, 30.5);
            Assert.True(Number(m, 3) < -40, log);
            Assert.InRange(Number(m, 4), 9.5, 10.5);
        }

        // CCDF of the 21 MHz tone over 1 MHz (no crest: 0 dB at every probability the table shows),
        // then, ACPR beside it and the run going on, Freq 30.5 MHz and the CCDF's Span 2 MHz entered:
        // the -20 dBm noise band (about the Gaussian 3.6 dB at 10 %; the multitone noise of a 1 ms
        // record has fewer peaks further out).
        [Fact]
        public void CcdfDisplayDrawsTheToneAndTheNoiseAndTabulatesThem()
        {
            string log = AnalogDemodTests.Live<RFAnalysisJob>("CCDF");
            Match m = Regex.Match(log, @"^CCDFControlPanel;tone ([0-9.]+) ([0-9.]+) [^;]*, -10\.0 dBm;drawn;noise ([0-9.]+) ([0-9.]+) [^;]*, -20\.0 dBm;drawn$");
            Assert.True(m.Success, log);
            Assert.InRange(Number(m, 1), 0, 0.3);
            Assert.InRange(Number(m, 2), 0, 0.3);
            Assert.InRange(Number(m, 3), 3.2, 4.0);
            Assert.InRange(Number(m, 4), 4.5, 7.5);
        }

        // On an 80 MS/s scope, first start, running: the CCDF ticked alone, Freq 20 MHz (past Nyquist at
        // its first 32 MHz), then the Spectrum ticked beside it: the CCDF tabulates the 12 and 30 MHz tones
        // (it stayed at 32 MHz: "--"), and the Spectrum takes the scope's span and draws them (it kept its
        // default 40 MHz, stepped past the CCDF's acquisition: nothing drawn).
        [Fact]
        public void CcdfOnAnEightyMsScopeTabulatesAtTheFreqEnteredAndASpectrumBesideDraws()
        {
            string log = AcquisitionTests.WithScope<CcdfFreqJob>(null, 80e6, 12e6, 30e6);
            Assert.True(Regex.IsMatch(log, @"^ccdf [1-9][0-9.]* [1-9][0-9.]*;drawn True;span 32 MHz$"), log);
        }

        // CCDF of the 21 MHz tone over 8 MHz (17-25 MHz): the 26 MHz tone, 1 MHz beside the span but inside the
        // record, is not counted (it read 0.8 dB, the two tones' crest). Its panel's Total Time stays greyed in
        // the default Single mode (its Auto off enabled it).
        [Fact]
        public void CcdfCountsNoToneBesideItsSpan()
        {
            string log = AnalogDemodTests.Live<CcdfBesideSpanJob>("CCDF");
            Assert.True(Regex.IsMatch(log, @"^CCDFControlPanel;tone 0\.0[0-9] 0\.0[0-9] [^;]*, -10\.0 dBm;drawn;total time False$"), log);
        }

        // Spurious against the carrier at 21 MHz, range A over 24-28 MHz and range B over 15-18 MHz: the
        // two spurs; then with ACPR and MCPR beside it and the Spurious display selected again, the
        // acquisition stays 40 MHz wide and all three show their results.
        [Fact]
        public void SpuriousDisplayListsTheSpursOfItsRange()
        {
            string log = AnalogDemodTests.Live<RFAnalysisJob>("Spurious");
            Assert.True(Regex.IsMatch(log, @"^SpuriousControlPanel;16\.5 MHz -40\.[0-9] dBm;26\.0 MHz -30\.0 dBm;2 marks;Acq BW: 40 MHz;Main -10\.[0-9]+dBm;Lower1 -30\.[0-9]+dBc;Upper1 -(19\.[5-9]|20\.[0-4])[0-9]*dBc;[^;]*;[^;]*;drawn;Main1 [^;]*;Main2 [^;]*;Lower1 [^;]*;Upper1 [^;]*;drawn;16\.5 MHz -40\.[0-9] dBm;26\.0 MHz -30\.0 dBm;2 marks$"), log);
        }

        // Spurious against the carrier at 21 MHz (-10 dBm, the default carrier threshold), ranges A 24-28 MHz and B
        // 15-18 MHz: every look at the plot shows the traces of both ranges and of the carrier, and no "Carrier not
        // found" (the spur search's new spur count set the measurement up again mid sweep, which cleared the trace;
        // the carrier's peak, a hair about -10 dBm, fell below the threshold now and then).
        [Fact]
        public void SpuriousDrawsEveryRangeAndFindsTheCarrierOnEveryRecord()
        {
            string log = AnalogDemodTests.Live<SpuriousRecordsJob>("Spurious");
            Assert.True(log.EndsWith(";20 of 20 draw 16.5, 21 and 26 MHz, carrier found"), log);
        }

        // Spurious as above, a marker on before its displays open: both spur marks stand out of the plot's background (they
        // were white on white); a click on the unselected mark, then the plot's "Marker -> Sel Spur", puts the marker on
        // that spur: the readout the Spurious plot draws (it read "-Trace Disabled-" for a marker on before it opened).
        [Fact]
        public void SpuriousMarksAreSeenAndMarkerGoesToTheClickedSpur()
        {
            string log = AnalogDemodTests.Live<SpuriousMarksJob>("Spurious");
            Match m = Regex.Match(log, @";2 of 2 marks seen;clicked (16\.5|26\.0) MHz;plot reads ([0-9.]+) MHz (-[0-9.]+) dBm$");
            Assert.True(m.Success, log);
            Assert.Equal(double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), Number(m, 2), 3);
            Assert.InRange(Number(m, 3), m.Groups[1].Value == "26.0" ? -30.5 : -40.5, m.Groups[1].Value == "26.0" ? -29.5 : -39.5);
        }

        // Spurious with its default ranges (range A, 1.49-1.52 GHz, beyond the scope) at the 21 MHz carrier, then ACPR
        // and MCPR beside it with the Spurious display selected: the acquisition keeps ACPR's band and both show their
        // results (range A asked for an acquisition of its own: 2.9 MHz at the carrier, "Can't get acquisition data record").
        [Fact]
        public void SpuriousWithItsDefaultRangesLeavesAcprAndMcprTheirResults()
        {
            string log = AnalogDemodTests.Live<SpuriousDefaultRangesJob>("Spurious");
            Assert.True(Regex.IsMatch(log, @"^SpuriousControlPanel;carrier drawn;Acq BW: (24|40) MHz;Main -10\.[0-9]+dBm;Lower1 -30\.[0-9]+dBc;Upper1 -(19\.[5-9]|20\.[0-4])[0-9]*dBc;[^;]*;[^;]*;drawn;Main1 [^;]*;Main2 [^;]*;Lower1 [^;]*;Upper1 [^;]*;drawn;carrier drawn$"), log);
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

        // The Spectrum beside CCDF, Chan Power and ACPR and MCPR: its Span 24 MHz, then 20 MHz entered, each shows what was
        // typed once the source holds the span every display asks for (20 MHz came back as ACPR's 23.96 MHz).
        [Fact]
        public void SpectrumSpanEnteredBesideAcprStaysAsTyped()
        {
            string log = AnalogDemodTests.Live<SpanEntryJob>("CCDF");
            Assert.True(log.EndsWith(";24 MHz;20 MHz"), log);
        }

        // The Spectrum at the CCDF's 1 MHz, then Chan Power and ACPR and MCPR ticked beside it: the Spectrum's Span and ACPR's
        // plot widen to ACPR's channels (both stayed at 1 MHz: ACPR drew its main channel alone, no ratios).
        [Fact]
        public void AcprTickedBesideANarrowSpectrumWidensItsSpan()
        {
            string log = AnalogDemodTests.Live<WidenedSpanJob>("CCDF");
            Assert.True(log.EndsWith(";drawn;23.96 MHz;23.96 MHz"), log);
        }

        internal static string TiqFile
        {
            get { return Path.Combine(Path.GetTempPath(), "lancer-rfanalysis.tiq"); }
        }

        static double Number(Match m, int group)
        {
            return double.Parse(m.Groups[group].Value, System.Globalization.CultureInfo.InvariantCulture);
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
            // A tone's samples all lie at its average: its curve starts at 100 %, so the display draws it.
            Assert.InRange(results.yData[0], 99.9, 100);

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

        // The CCDF's probability axis: 10 % is 10 dB below 100 %, and back.
        [Fact]
        public void CcdfUnitsConverterTurnsPercentIntoDbAndBack()
        {
            CCDFUnitsConverter converter = new CCDFUnitsConverter();
            Assert.Equal(-10.0, (double)converter.Convert(10m, UnitsType.Percent, UnitsType.dB), 6);
            Assert.Equal(10.0, (double)converter.Convert(-10m, UnitsType.dB, UnitsType.Percent), 6);
        }

        // Phase noise's Spur Excursion, a level above the noise: its entry shows the default 10 in dB and takes 12.5 dB typed.
        [Fact]
        public void PhaseNoiseSpurExcursionShowsAndTakesDb()
        {
            Assert.Equal("10 dB;12.5", ProgramRunner.Start<PhaseNoiseCellsJob>());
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
    /// ACPR at 21 MHz and MCPR at 20 MHz with their default channels, logging the channel powers
    /// as the plot writes them over their bands; CCDF of the tone (21 MHz, 1 MHz) then of the noise
    /// (30.5 MHz, 2 MHz) entered while it runs, logging the results table; Spurious against its
    /// carrier with ranges A 24-28 MHz and B 15-18 MHz, logging its spurs and the marks its plot
    /// draws, then ACPR and MCPR beside it. Each ACPR/MCPR/CCDF result ends with ";drawn" when the
    /// plot draws its trace 1.
    /// </summary>
    public class RFAnalysisJob : LiveDisplayJob
    {
        bool m_noise;
        IAnalysis m_analysis;

        protected override void Job(IAnalysis analysis)
        {
            m_analysis = analysis;
            base.Job(analysis);
        }

        protected override string Id(string display)
        {
            return display == "Chan Power and ACPR" ? "acpr" : display.ToLowerInvariant();
        }

        protected override void Set(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            parameters.MeasurementFrequency.Value = measurement is IACPRMeasurement && Argument == "MCPR" ? 20e6 : 21e6;
            if (measurement is ICCDFMeasurement)
            {
                parameters.MeasurementBandwidth.Value = 1e6;
            }
            if (measurement is ISpuriousMeasurement)
            {
                ISpuriousParameters spurious = ((ISpuriousMeasurement)measurement).Parameters;
                spurious.Ranges[0].StartFrequency.Value = 24e6;
                spurious.Ranges[0].StopFrequency.Value = 28e6;
                spurious.Ranges[1].Enabled.Value = true;
                spurious.Ranges[1].StartFrequency.Value = 15e6;
                spurious.Ranges[1].StopFrequency.Value = 18e6;
            }
        }

        protected override string Shown(IMeasurement measurement)
        {
            string id = measurement.Type.MeasurementIdentifier, line = null;
            if (measurement is IACPRMeasurement)
            {
                IACPRMeasurement acpr = (IACPRMeasurement)measurement;
                foreach (IACPRChannelParameters channel in acpr.Parameters.ChannelParametersCollection.ChannelParameters)
                {
                    IScalarResult power = acpr.Results.GetChannelPower(channel.Name);
                    if (power == null || power.Status == ResultStatus.Invalid)
                    {
                        return null;
                    }
                    line = (line == null ? "" : line + ";") + channel.Name + " " + string.Join("", power.ToStrings());
                }
            }
            if (measurement is ICCDFMeasurement)
            {
                // The results table's row; the noise band's (-20 dBm) once the band around 30.5 MHz has gone.
                line = OnWindow(() => string.Join(" ", View(id).Controls.OfType<ListView>().Single().Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(i => i.Text)));
                double onePercent;
                if (!double.TryParse(line.Split(' ')[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out onePercent) || (m_noise && ((ICCDFMeasurement)measurement).Results.AveragePower.GetValue(UnitsType.dBm) > -15))
                {
                    return null;
                }
                line = (m_noise ? "noise " : "tone ") + line + ", " + ((ICCDFMeasurement)measurement).Results.AveragePower.GetValue(UnitsType.dBm).ToString("0.0") + " dBm";
            }
            if (measurement is ISpuriousMeasurement)
            {
                ISpuriousResults results = ((ISpuriousMeasurement)measurement).Results;
                ISpurious[] spurs = Enumerable.Range(1, results.SpurCollection.Count).Select(i => results.SpurCollection[i]).ToArray();
                if (results.LimitTestResult.Status == ResultStatus.Invalid || spurs.Length < 2 || spurs.Contains(null))
                {
                    return null;
                }
                line = string.Join(";", spurs.OrderBy(p => p.Frequency.Value).Select(spur => (spur.Frequency.Value / 1e6).ToString("0.0") + " MHz " + spur.PeakAbsoluteAmplitude.Value.ToString("0.0") + " dBm"));
                // The spur marks the plot draws, numbered from 1.
                Drawn(id, c => false);
                int marks = OnWindow(() => (Point[])typeof(SpurRenderer).GetField("m_drawn", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(typeof(SpuriousPlot).GetField("spurRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PlotOf(id)))).Count(p => p != Point.Empty);
                return marks == spurs.Length ? line + ";" + marks + " marks" : null;
            }
            // The trace's ink, as tinted by the channel bands over it.
            Color ink = PlotPaletteManager.GetPalette(((ILancerSystem)m_system).GlobalHIParameters.ColorScheme.Value).Trace1;
            return Wait(() => Drawn(id, c => Math.Abs(c.R - ink.R) + Math.Abs(c.G - ink.G) + Math.Abs(c.B - ink.B) < 80).Count > 0) ? line + ";drawn" : line;
        }

        /// <summary>
        /// CCDF: ACPR ticked beside it (its channels keep the acquisition 24 MHz wide), then, the
        /// CCDF display selected again, Freq and the CCDF's Span entered while it runs, the toolbar's
        /// first, as the user does. Spurious: ACPR and MCPR ticked beside it, the Spurious display
        /// selected again.
        /// </summary>
        protected override void Then(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            if (measurement is ICCDFMeasurement)
            {
                Beside(measurement, "Chan Power and ACPR");
                m_noise = true;
                Enter(OnWindow(() => WindowPanelTests.Field<Control>(HISubsystem.MainWindow, "tecFrequency").Controls.OfType<NumericEntryControl>().Single()), "30.5 MHz");
                // The band at 30.5 MHz (the noise and the tones in ACPR's span) reaches the table.
                Wait(() => Regex.IsMatch(OnWindow(() => View("ccdf").Controls.OfType<ListView>().Single().Items[0].SubItems[1].Text), "^[1-9]"));
                // Settings pressed till it shows the CCDF's panel again (the display list closed it).
                Panel area = WindowPanelTests.Field<Panel>(HISubsystem.MainWindow, "panelControlPanelArea");
                Wait(() => OnWindow(() =>
                {
                    if (!area.Visible)
                    {
                        WindowPanelTests.Click(WindowPanelTests.Field<CheckBox>(HISubsystem.MainWindow, "checkBoxSettings"));
                    }
                    return area.Visible;
                }));
                Enter(OnWindow(() => WindowPanelTests.Field<NumericEntryControl>(area.Controls.OfType<CCDFControlPanel>().Single(p => p.Visible), "necSpan")), "2 MHz");
                // Settings pressed again, so the panel leaves the plot its room.
                OnWindow(() => { WindowPanelTests.Click(WindowPanelTests.Field<CheckBox>(HISubsystem.MainWindow, "checkBoxSettings")); return area.Visible; });
                // The table shows the 1 MHz band's result till the CCDF, set up at 2 MHz (its source proxy's span), makes one and the table takes it.
                var results = ((ICCDFMeasurement)measurement).Results;
                Wait(() => ((MeasurementBase)measurement).SourceProxy.Span.Value == 2e6);
                ulong count = results.Trace1.NewValueCount;
                Wait(() => results.Trace1.NewValueCount > count && OnWindow(() => string.Join(" ", View("ccdf").Controls.OfType<ListView>().Single().Items[0].SubItems[1].Text, View("ccdf").Controls.OfType<ListView>().Single().Items[0].SubItems[2].Text)) == results.Tabular10Percent.ToStrings()[0] + " " + results.Tabular1Percent.ToStrings()[0]);
                Log(Read(measurement));
            }
            if (measurement is ISpuriousMeasurement)
            {
                IMeasurement[] beside = Beside(measurement, "Chan Power and ACPR", "MCPR");
                Log(OnWindow(() => WindowPanelTests.Field<StatusBarPanel>(DataJobsTests.Find(HISubsystem.MainWindow, typeof(SourceStatusBar)), "panelHWStatusMessage").Text).Split(',')[0]);
                Log(Read(beside[0]));
                Log(Read(beside[1]));
                Log(Read(measurement));
            }
        }

        /// <summary>
        /// Ticks the displays in Setup > Displays and selects the job's display again, as a click on it
        /// does; returns their measurements.
        /// </summary>
        protected IMeasurement[] Beside(IMeasurement measurement, params string[] displays)
        {
            Click("menuSetupDisplays_Click");
            Answer(f => f is SelectDisplaysForm, f =>
            {
                CheckedListBox list = f.Controls.OfType<CheckedListBox>().Single();
                foreach (string display in displays)
                {
                    list.SetItemChecked(list.Items.IndexOf(display), true);
                }
                Press(f, "OK");
            });
            IMeasurement[] added = null;
            Wait(() => (added = displays.Select(d => ((IAnalysisInternal)m_analysis).GetMeasurement(Id(d)) as IMeasurement).ToArray()).All(m => m != null)
                && OnWindow(() => HISubsystem.MainWindow.MdiChildren.Length) == 2 + displays.Length);
            string id = measurement.Type.MeasurementIdentifier;
            OnWindow(() => { View(id).Activate(); return 0; });
            Wait(() => m_system.AnalysisChains.GetAnalysisChain(m_analysis.ID).PrimaryMeasurementView.StartsWith(id));
            Thread.Sleep(3000);
            return added;
        }

        /// <summary>Types the text in the entry and enters it, as its Enter key does.</summary>
        protected static void Enter(NumericEntryControl entry, string text)
        {
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                entry.Text = text;
                typeof(NumericEntryControl).GetMethod("Commit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(entry, null);
            });
        }
    }

    /// <summary><see cref="RFAnalysisJob"/>'s CCDF over 8 MHz, alone beside the Spectrum; logs whether its panel's Total Time is enabled.</summary>
    public class CcdfBesideSpanJob : RFAnalysisJob
    {
        protected override void Set(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            parameters.MeasurementFrequency.Value = 21e6;
            parameters.MeasurementBandwidth.Value = 8e6;
        }

        protected override void Then(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            Log("total time " + OnWindow(() => WindowPanelTests.Field<Control>(WindowPanelTests.Field<Panel>(HISubsystem.MainWindow, "panelControlPanelArea")
                .Controls.OfType<CCDFControlPanel>().Single(), "necTotalTime").Enabled));
        }
    }

    /// <summary>
    /// <see cref="RFAnalysisJob"/>'s CCDF, Chan Power and ACPR and MCPR ticked beside it, then "24 MHz" and "20 MHz"
    /// entered in the Spectrum's Span: logs what the field shows once the source's span is the widest asked for
    /// (24 MHz, then ACPR's, a little less).
    /// </summary>
    public class SpanEntryJob : RFAnalysisJob
    {
        protected override void Then(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            Beside(measurement, "Chan Power and ACPR", "MCPR");
            NumericEntryControl span = SpanEntry();
            foreach (string typed in new[] { "24 MHz", "20 MHz" })
            {
                Enter(span, typed);
                Wait(() => typed == "24 MHz" ? Math.Abs(Source().Settings.Span.Value - 24e6) < 1e3 : Source().Settings.Span.Value > 20.001e6 && Source().Settings.Span.Value < 23.999e6);
                Thread.Sleep(2000);
                Log(OnWindow(() => span.Text));
            }
        }

        /// <summary>The Spectrum's Span field.</summary>
        protected NumericEntryControl SpanEntry()
        {
            return OnWindow(() => (NumericEntryControl)DataJobsTests.Find(WindowPanelTests.Field<Control>(DataJobsTests.Find(View("specan"),
                typeof(Zalrotor.RF.Lancer.Measurements.SpectrumFrequencyAxisControl)), "tecSpan"), typeof(TextBox)));
        }
    }

    /// <summary>
    /// <see cref="RFAnalysisJob"/>'s CCDF (the Spectrum at its 1 MHz), Chan Power and ACPR and MCPR ticked beside it:
    /// logs ACPR's result, the Spectrum's Span and the span of ACPR's plot.
    /// </summary>
    public class WidenedSpanJob : SpanEntryJob
    {
        protected override void Then(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            IACPRMeasurement acpr = (IACPRMeasurement)Beside(measurement, "Chan Power and ACPR", "MCPR")[0];
            Log(Read(acpr));
            Log(OnWindow(() => SpanEntry().Text));
            Log((acpr.Parameters.FrequencyScale.Value / 1e6).ToString("0.00") + " MHz");
        }
    }

    /// <summary>
    /// <see cref="RFAnalysisJob"/>'s Spurious, then 20 looks at its plot 0.3 s apart: how many draw the 16.5 MHz,
    /// 21 MHz and 26 MHz peaks at their levels with no "Carrier not found" shown.
    /// </summary>
    public class SpuriousRecordsJob : RFAnalysisJob
    {
        protected override void Then(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            int whole = 0;
            for (int look = 0; look < 20; look++)
            {
                List<PointF> trace = Drawn("spurious", TraceInk(p => p.Trace1));
                string status = OnWindow(() => string.Join("|", ((IFilteredStatusConditions)typeof(StatusRenderer).GetField("m_conditions", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(typeof(SpuriousPlot).GetField("statusRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PlotOf("spurious")))).CurrentConditions.Select(c => c.Message)));
                if (!status.Contains("Carrier") && new[] { Tuple.Create(16.5e6, -40.0), Tuple.Create(21e6, -10.0), Tuple.Create(26e6, -30.0) }
                    .All(t => trace.Any(p => Math.Abs(p.X - t.Item1) < 0.2e6 && p.Y > t.Item2 - 5)))
                {
                    whole++;
                }
                Thread.Sleep(300);
            }
            Log(whole + " of 20 draw 16.5, 21 and 26 MHz, carrier found");
        }
    }

    /// <summary>
    /// <see cref="RFAnalysisJob"/>'s Spurious, a marker turned on first (the marker toolbar's Add), then: how many spur
    /// marks differ from the plot's background where they are drawn; a click (mouse down and up) on the mark of the spur
    /// not selected, the plot's "Marker -> Sel Spur", and the marker readout the plot draws once it is on that spur.
    /// </summary>
    public class SpuriousMarksJob : RFAnalysisJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Control bar = OnWindow(() => DataJobsTests.Find(HISubsystem.MainWindow, typeof(MarkerBar)));
            OnWindow(() => { WindowPanelTests.Click(bar.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<Button>().First(b => b.Text == "Add")); return 0; });
            base.Job(analysis);
        }

        protected override void Then(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            ISpuriousMeasurement spurious = (ISpuriousMeasurement)measurement;
            Color background = PlotPaletteManager.GetPalette(((ILancerSystem)m_system).GlobalHIParameters.ColorScheme.Value).Background;
            Point[] marks = null;
            int seen = OnWindow(() =>
            {
                Plot plot = PlotOf("spurious");
                using (Bitmap picture = new Bitmap(plot.Width, plot.Height))
                {
                    plot.DrawToBitmap(picture, plot.ClientRectangle);
                    marks = (Point[])typeof(SpurRenderer).GetField("m_drawn", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(typeof(SpuriousPlot).GetField("spurRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plot));
                    // The middle of each mark's triangle (drawn 4 to 12 pixels above the spur).
                    return marks.Skip(1).Count(p => { Color c = picture.GetPixel(p.X, p.Y - 9); return Math.Abs(c.R - background.R) + Math.Abs(c.G - background.G) + Math.Abs(c.B - background.B) > 200; });
                }
            });
            Log(seen + " of " + (marks.Length - 1) + " marks seen");
            int clicked = (int)spurious.Parameters.SpurNumber.Value == 1 ? 2 : 1;
            double f = spurious.Results.SpurCollection[clicked].Frequency.Value;
            Log("clicked " + (f / 1e6).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " MHz");
            OnWindow(() =>
            {
                Plot plot = PlotOf("spurious");
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, marks[clicked].X, marks[clicked].Y - 8, 0);
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plot, new object[] { click });
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plot, new object[] { click });
                ((ToolStripMenuItem)typeof(SpuriousPlot).GetField("tsmiMarker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plot)).PerformClick();
                return 0;
            });
            IMeasurementMarkerParameter marker = parameters.Markers.ActiveMarker.GetMeasurementMarker("spurious");
            Wait(() => Math.Abs(marker.X[MarkerX.Frequency].XValue - f) < 1e3);
            // The readout the plot draws, level then frequency: the marker's, drawn at (10, 10) in the renderer's font and
            // ink, and the plot's picture are dark at the same pixels there (it drew "-Trace Disabled-").
            Color ink = PlotPaletteManager.GetPalette(((ILancerSystem)m_system).GlobalHIParameters.ColorScheme.Value).Foreground;
            string[] level = null, frequency = null;
            bool drawn = Wait(() => OnWindow(() =>
            {
                level = marker.ToStrings(MarkerAttribute.MarkerY);
                frequency = marker.X[MarkerX.Frequency].ToStrings(MarkerAttribute.MarkerX);
                string readout = marker.MarkerLabel + ": " + level[0] + " " + level[1] + "\n" + frequency[0] + " " + frequency[1] + "\n";
                Plot plot = PlotOf("spurious");
                using (Bitmap picture = new Bitmap(plot.Width, plot.Height), text = new Bitmap(plot.Width, plot.Height))
                using (Graphics g = Graphics.FromImage(text))
                using (Font font = new Font("Arial", 8.0f))
                using (Brush brush = new SolidBrush(ink))
                {
                    plot.DrawToBitmap(picture, plot.ClientRectangle);
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    RectangleF box = new RectangleF(new PointF(10, 10), g.MeasureString(readout, font));
                    g.DrawString(readout, font, brush, box);
                    Func<Color, bool> dark = c => Math.Abs(c.R - ink.R) + Math.Abs(c.G - ink.G) + Math.Abs(c.B - ink.B) < 384;
                    Point[] pixels = Enumerable.Range(10, (int)box.Width).SelectMany(x => Enumerable.Range(10, (int)box.Height).Select(y => new Point(x, y)))
                        .Where(p => text.GetPixel(p.X, p.Y).A == 0 || text.GetPixel(p.X, p.Y).A >= 192).ToArray();
                    return pixels.All(p => (text.GetPixel(p.X, p.Y).A >= 192) == dark(picture.GetPixel(p.X, p.Y)));
                }
            }), 10);
            Log((drawn ? "plot reads " : "plot reads otherwise than ") + frequency[0] + " " + frequency[1] + " " + level[0] + " " + level[1]);
        }
    }

    /// <summary>
    /// <see cref="RFAnalysisJob"/>'s Spurious with its default ranges at the 21 MHz carrier: ";carrier drawn" once
    /// its plot draws the carrier's peak; then ACPR and MCPR beside it as there.
    /// </summary>
    public class SpuriousDefaultRangesJob : RFAnalysisJob
    {
        protected override void Set(IMeasurement measurement, ILancerAnalysisParameters parameters)
        {
            parameters.MeasurementFrequency.Value = 21e6;
        }

        protected override string Shown(IMeasurement measurement)
        {
            if (measurement is ISpuriousMeasurement)
            {
                // The axis spans the default ranges, about 1.7 MHz a pixel.
                return Drawn("spurious", TraceInk(p => p.Trace1)).Any(p => Math.Abs(p.X - 21e6) < 3e6 && p.Y > -15) ? "carrier drawn" : null;
            }
            return base.Shown(measurement);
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

    /// <summary>
    /// The CCDF ticked in Setup > Displays while it runs, the toolbar's Freq 20 MHz; logs the results
    /// table's 10 % and 1 %; then the Spectrum ticked beside it: logs whether it draws 12 and 30 MHz and
    /// its Span field.
    /// </summary>
    public class CcdfFreqJob : PresetReopenJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Open("CCDF");
            OnWindow(() => NarrowSpanJob.Enter(HISubsystem.MainWindow, "tecFrequency", "20 MHz"));
            Func<string> row = () => OnWindow(() => string.Join(" ", HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().Single().Controls.OfType<ListView>().Single().Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Take(2).Select(i => i.Text)));
            Wait(() => !row().StartsWith("-"), 30);
            Log("ccdf " + row());
            Open("Spectrum", 2);
            Control axis = OnWindow(() => HISubsystem.MainWindow.MdiChildren.Select(v => DataJobsTests.Find(v, typeof(Zalrotor.RF.Lancer.Measurements.SpectrumFrequencyAxisControl))).First(c => c != null));
            LogDrawn(() => axis);
            Log("span " + OnWindow(() => WindowPanelTests.Field<NumericEntryControl>(WindowPanelTests.Field<UnstackedTEC>(axis, "tecSpan"), "nec").Text));
        }
    }

    /// <summary>Makes the phase noise settings on the analysis, logs its Spur Excursion as an entry shows it, then its value once 12.5 dB is typed there.</summary>
    public class PhaseNoiseCellsJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            IPhaseNoiseParameters cells = new PhaseNoiseParameterCells((InstrumentStateDatabase)m_system.ISDB, "phaseNoise", analysis);
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                NumericEntryControl entry = new NumericEntryControl();
                entry.Parameter = cells.SpurExcursion;
                Log(entry.Text);
                entry.Text = "12.5 dB";
                typeof(NumericEntryControl).GetMethod("Commit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(entry, null);
            });
            Log(cells.SpurExcursion.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
