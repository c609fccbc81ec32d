/*
 * Tests the GP digital demodulation by building known baseband records (QPSK with a carrier
 * offset, noisy 16QAM, QPSK with IQ impairments, and 2FSK) and writing each as a .tiq file.
 * DigitalDemodJob then runs through ProgramRunner.Start, and its log of ';'-separated key=value
 * entries is parsed by Value. Log caches one job run per record, so all the tests of a record
 * share that run. Other tests drive the GPDemodulation engine directly with a sync word, open a
 * signal vs time view, build the factory without its option, and run MeasurementBWSpanJob.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// GP digital demodulation (GPDigitalDemodAnalysis + its Shared part, engine GPDemodulation in the DSPL wrapper). The factory offers the
    /// displays only with option GPDigitalDemodBasic, which no key enables; so the jobs begin
    /// behind it: in the running program the display facades are made on one shared
    /// GPDigitalDemodMeasurement as the factory makes them, added to the analysis, and a recalled
    /// .tiq record of a known signal runs through them.
    /// </summary>
    public class DigitalDemodTests
    {
        /// <summary>
        /// With Fs 1 MHz, Rs 100 kHz gives 10 samples per symbol in Modulate, and the 10 kHz FSK
        /// rate gives 100 samples per bit.
        /// </summary>
        internal const double Cf = 20e6, Fs = 1e6, Rs = 100e3, FskRate = 10e3, FskDev = 5e3;
        /// <summary>
        /// Maps the constellation index to the symbol value, so neighbouring points (90 degrees
        /// apart) differ in one bit: index 2 reads 3 and index 3 reads 2.
        /// </summary>
        internal static readonly int[] Gray = { 0, 1, 3, 2 };                 // QPSK point k at 45 + 90k degrees

        /// <summary>
        /// Keyed by record name and static, so the log survives across tests of this class; it is
        /// guarded by the lock in Log.
        /// </summary>
        static readonly Dictionary<string, string> s_logs = new Dictionary<string, string>();

        /// <summary>Runs the job once per record; the tests of one record share its log.</summary>
        static string Log(string record)
        {
            // The lock spans writing the .tiq and running the job, because every record is written
            // to the same TiqFile path; two records built at once would overwrite each other's
            // file.
            lock (s_logs)
            {
                string log;
                if (!s_logs.TryGetValue(record, out log))
                {
                    double[] i, q;
                    Record(record, out i, out q);
                    ProgramRunner.WriteTiq(TiqFile, Cf, Fs, i, q);
                    s_logs[record] = log = ProgramRunner.Start<DigitalDemodJob>(record);
                }
                return log;
            }
        }

        static double Value(string log, string key)
        {
            // The first entry starting with "key=" wins; the '=' keeps "evm.worst" from matching
            // "evm.worst.count=…".
            foreach (string entry in log.Split(';'))
            {
                if (entry.StartsWith(key + "="))
                {
                    // Parsed with the invariant culture, which is how DigitalDemodJob.Put formats
                    // its values.
                    return double.Parse(entry.Substring(key.Length + 1), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            // A missing key fails the test and shows the whole log, e.g. when the job returned
            // early after a Wait timed out.
            throw new Xunit.Sdk.XunitException("no " + key + " in " + log);
        }

        [Fact]
        public void QpskConstellationSitsOnTheIdealPointsAndTheFrequencyErrorIsTheOffset()
        {
            string log = Log("qpsk");
            // The job sets the analysis length to 1100 symbols, so the display should hold about
            // that many.
            Assert.InRange(Value(log, "constellation.symbols"), 900, 1100);
            Assert.InRange(Value(log, "constellation.worst"), 0, 0.02);
            // With precision 0 both values are rounded to integers; 1500 Hz is the carrier offset
            // of the "qpsk" record.
            Assert.Equal(1500, Value(log, "constellation.fe"), 0);
        }

        [Fact]
        public void QpskSignalQualityIsCleanAtTheOffset()
        {
            string log = Log("qpsk");
            Assert.InRange(Value(log, "quality.evm"), 0, 0.5);
            Assert.Equal(1500, Value(log, "quality.fe"), 0);
            // The record carries no noise, so the correlation to the ideal signal is essentially
            // 1.
            Assert.InRange(Value(log, "quality.rho"), 0.9999, 1.0001);
        }

        [Fact]
        public void QpskSymbolTableHoldsTheTransmittedSymbols()
        {
            string log = Log("qpsk");
            Assert.InRange(Value(log, "table.symbols"), 900, 1100);
            // The job counts symbols that differ from the Gray-mapped transmitted points; any
            // mismatch fails.
            Assert.Equal(0, Value(log, "table.wrong"));
        }

        [Fact]
        public void QpskErrorsVsTimeAreNearZeroAtTheSymbols()
        {
            string log = Log("qpsk");
            Assert.InRange(Value(log, "evm.worst"), 0, 2);
            Assert.InRange(Value(log, "mag.worst"), 0, 2);
            Assert.InRange(Value(log, "phase.worst"), 0, 1);
        }

        [Fact]
        public void QpskEyeAndTrellisOpenAtTheSymbols()
        {
            string log = Log("qpsk");
            Assert.InRange(Value(log, "eye.worst"), 0, 0.02);                    // I at +-0.707
            Assert.InRange(Value(log, "trellis.worst"), 0, 1);                   // phase at 45 + 90k degrees
        }

        [Fact]
        public void QpskDemodIQVsTimeHasEqualIAndQAtTheSymbols()
        {
            string log = Log("qpsk");
            Assert.InRange(Value(log, "iq.spread"), 0, 0.02);
            Assert.InRange(Value(log, "q.spread"), 0, 0.02);
        }

        [Fact]
        public void NoisyQam16LandsOnTheGridWithTheNoisesEvm()
        {
            string log = Log("qam16");
            // The tolerance is wider than QPSK's 0.02 because this record carries noise.
            Assert.InRange(Value(log, "constellation.worst"), 0, 0.12);
            Assert.InRange(Value(log, "quality.evm"), 2.7, 3.3);                // 3 % noise on the symbols
            Assert.InRange(Value(log, "evm.rms"), 2.7, 3.3);
        }

        [Fact]
        public void DistortedQpskShowsItsGainImbalanceAndQuadratureError()
        {
            string log = Log("qpskiq");
            // Precision 1 compares after rounding to one decimal; the record gives Q a gain of +1
            // dB.
            Assert.Equal(1, Value(log, "quality.gain"), 1);                     // Q: +1 dB
            Assert.InRange(Math.Abs(Value(log, "quality.quad")), 2.2, 2.3);     // the I axis leans by atan(g sin 2 deg) = 2.24 deg
        }

        [Fact]
        public void TwoFskDeviationAndFrequencyDeviationVsTime()
        {
            string log = Log("fsk2");
            // The record's deviation is 5 kHz around a 500 Hz offset.
            Assert.Equal(FskDev, Value(log, "quality.dev"), 0);
            Assert.Equal(500, Value(log, "quality.fe"), 0);
            Assert.InRange(Value(log, "freq.worst"), 0, 1);                    // +-deviation at the symbols
        }

        [Fact]
        public void TwoFskEyeFoldsTheDeviationOverItsSymbolWindow()
        {
            string log = Log("fsk2");
            Assert.InRange(Value(log, "eye.fsk.span"), 0.9, 16);                // x in symbols, over the eye's window (1 to 16 symbols)
        }

        /// <summary>
        /// The eye diagram's vertical axis in FSK mode is in the frequency-deviation trace's FSK units:
        /// autoscaled, it holds the trace's +-1 (it was in Hz, and autoscale put top and bottom at -500 kHz).
        /// </summary>
        [Fact]
        public void TwoFskEyeAxisIsInTheDeviationTracesUnits()
        {
            string log = Log("fsk2");
            double peak = Value(log, "eye.fsk.peak");
            Assert.InRange(peak, 0.9, 1.1);                                     // +-1 unit deviation
            Assert.InRange(Value(log, "eye.fsk.top"), peak, 1.2 * peak);
            Assert.InRange(Value(log, "eye.fsk.bottom"), -1.2 * peak, -peak);
        }

        [Fact]
        public void UserFilterFileLoadsOnACommaDecimalLocale()
        {
            string log = Log("qpsk");
            Assert.Equal(2, Value(log, "filter.taps"));
            Assert.Equal(0.5, Value(log, "filter.i0"));
        }

        /// <summary>
        /// Root raised cosine impulse response at t symbol periods with roll-off a. At t = 0 and
        /// |t| = 1/(4a) the general formula is 0/0, so those points use their limits. Example with
        /// a = 0.22: at t = 0 it gives 1 - 0.22 + 0.88/pi = 1.0601, and the second special point is
        /// at 1.136 symbols.
        /// </summary>
        static double Rrc(double t, double a)
        {
            if (Math.Abs(t) < 1e-9) return 1 - a + 4 * a / Math.PI;
            if (Math.Abs(Math.Abs(t) - 1 / (4 * a)) < 1e-9) return a / Math.Sqrt(2) * ((1 + 2 / Math.PI) * Math.Sin(Math.PI / (4 * a)) + (1 - 2 / Math.PI) * Math.Cos(Math.PI / (4 * a)));
            return (Math.Sin(Math.PI * t * (1 - a)) + 4 * a * t * Math.Cos(Math.PI * t * (1 + a))) / (Math.PI * t * (1 - 16 * a * a * t * t));
        }

        [Fact]
        public void SyncWordResolvesThePhaseAmbiguity()
        {
            // 300 QPSK points from the fixed seed; the sync word is symbols 150 to 157 in their
            // Gray symbol values.
            int[] points = RandomPoints(300, 4);
            ShortArray word = new ShortArray();
            word.Count = 8;
            for (int k = 0; k < 8; k++) word[k] = (short)Gray[points[150 + k]];
            double[] i, q;
            // Noise rms 0.01, carrier offset -700 Hz, phase 120 degrees.
            Modulate(QpskSymbols(points, 0.01), -700, 120, out i, out q);
            IQArray iq = new IQArray();
            iq.Count = i.Length;
            for (int k = 0; k < i.Length; k++) iq[k] = new IQ { I = (float)i[k], Q = (float)q[k] };
            using (GPDemodulation demod = new GPDemodulation())
            {
                demod.SetModulationType(GPModulationType.QPSK);
                demod.SetSamplingInterval(1 / Fs);
                demod.SetSymbolRate(Rs);
                demod.SetSamplesPerSymbol(4);
                demod.SetFrequencyError(GPFrequencyErrorType.Auto, 0, Fs);
                demod.SetBurstDetectionMode(GPBurstMode.Off);
                demod.SetEVMReferenceType(GPEVMNormalization.RMSSymbolMagnitude);
                demod.SetMeasurementFilter(GPFilterType.RootRaisedCosine, 0.22f);
                demod.SetReferenceFilter(GPFilterType.RaisedCosine, 0.22f);
                demod.SetDefaultMap(GPModulationType.QPSK);
                // The window 0 to 3000 covers the whole record: 300 symbols at 10 samples each.
                demod.SetNofAnalysisSymbols(250);
                demod.SetAnalysisWindow(0, 3000);
                // QPSK alone leaves a 90 degree phase ambiguity; matching the known word picks the
                // rotation, so the phase offset can be checked as an absolute value.
                demod.SetSyncWord(word);
                Assert.Equal(GPDDErrorCode.DSPLSuccess, demod.Analyze(iq));
                GPDemodScalarResults r = new GPDemodScalarResults();
                demod.GetScalarResults(r);
                // The expected phase is the carrier phase at the first analysed symbol: 120
                // degrees turned by -700 Hz over the symbol offset. For a 50 us offset that is 120
                // - 12.6 = 107.4 degrees.
                Assert.Equal(120 - 360 * 700 * demod.GetSymbolOffsetSeconds(false), r.PhaseOffset, 0);
                Assert.Equal(-700, r.FrequencyError, 0);
                Assert.True(r.RmsEVM > 0.2 && r.RmsEVM < 5, "rms EVM " + r.RmsEVM);   // the added noise
                // The offset in seconds times 100 kHz is the index of the first analysed symbol;
                // the sync position counts from it, so the word sent at symbol 150 is found at 150
                // - first.
                int first = (int)Math.Round(demod.GetSymbolOffsetSeconds(false) * Rs);
                Assert.Equal(150 - first, demod.GetSyncPosition());
            }
        }

        /// <summary>
        /// A signal vs time view opens on an analysis whose system parameters are not the Lancer ones: it
        /// leaves out what needs them (it threw NullReferenceException).
        /// </summary>
        [Fact]
        public void SignalVsTimeViewOpensWithoutLancerSystemParameters()
        {
            // The asserted measurement's analysis has system parameters that are not
            // ILancerAnalysisParameters.
            IMeasurement measurement = (IMeasurement)AnalogDemodTests.Stand.Of(typeof(IMeasurement));
            Assert.Null(measurement.Analysis.SystemParameters as ILancerAnalysisParameters);
            // Constructing and disposing the view is the whole test; it passes if neither throws.
            using (SignalVsTimeView view = new SignalVsTimeView(null, measurement, 0, null))
            {
            }
        }

        [Fact]
        public void WithoutTheOptionTheFactoryRegistersNothing()
        {
            LancerSystem system = new LancerSystem();
            try
            {
                // A freshly built LancerSystem does not have the GPDemod option enabled.
                Assert.False(system.Options.EnabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.GPDemod));
                MeasurementsFactory factory = new MeasurementsFactory();
                factory.Initialize(system);
                Assert.Equal("GPDD", factory.Name);
                // The factory still reports its name, but it offers no views.
                Assert.Empty(factory.SupportedMeasurementViews);
            }
            finally
            {
                // Resetting the static RSASystem.System in the finally leaves it null even when an
                // assertion fails.
                RSASystem.System = null;
            }
        }

        /// <summary>
        /// With the measurement BW linked to the span, a span change takes the BW along (it kept the old span).
        /// </summary>
        [Fact]
        public void MeasurementBWLinkedToSpanFollowsTheSpan()
        {
            // The job logs the BW after each span change; the expected value shows the BW equal to
            // each span in turn.
            Assert.Equal("2000000;5000000", ProgramRunner.Start<MeasurementBWSpanJob>());
        }

        internal static string TiqFile
        {
            // One fixed path for every record, which is why Log holds its lock around the write
            // and the run.
            get { return Path.Combine(Path.GetTempPath(), "lancer-gpdemod.tiq"); }
        }

        internal static int[] RandomPoints(int n, int order)
        {
            // The fixed seed makes the sequence repeatable; DigitalDemodJob regenerates the same
            // 1200 points to check the symbol table. Values run from 0 to order - 1.
            Random rnd = new Random(7);
            int[] p = new int[n];
            for (int k = 0; k < n; k++) p[k] = rnd.Next(order);
            return p;
        }

        /// <summary>QPSK symbols (I, Q pairs, magnitude 1) with complex noise of the given rms added.</summary>
        internal static double[] QpskSymbols(int[] points, double noise)
        {
            double[] s = new double[2 * points.Length];
            for (int k = 0; k < points.Length; k++)
            {
                // Point k sits at 45 + 90k degrees on the unit circle, e.g. k = 2 at 225 degrees,
                // (-0.707, -0.707).
                s[2 * k] = Math.Cos(Math.PI / 4 + Math.PI / 2 * points[k]);
                s[2 * k + 1] = Math.Sin(Math.PI / 4 + Math.PI / 2 * points[k]);
            }
            return AddNoise(s, noise);
        }

        internal static double[] AddNoise(double[] s, double rms)
        {
            // A fresh fixed seed gives every call the same noise sequence.
            Random rnd = new Random(3);
            for (int k = 0; k < s.Length; k++)
            {
                // Box-Muller: sqrt(-2 ln(1-u)) cos(2 pi v) is standard normal, and 1 - u keeps the
                // log away from zero since NextDouble can return 0. Each component gets
                // rms/sqrt(2), so the complex noise has the given rms.
                s[k] += rms / Math.Sqrt(2) * Math.Sqrt(-2 * Math.Log(1 - rnd.NextDouble())) * Math.Cos(2 * Math.PI * rnd.NextDouble());
            }
            return s;
        }

        /// <summary>Symbols (I, Q pairs) at Rs through a root raised cosine (0.22), 0.1 V, with a carrier offset and phase.</summary>
        internal static void Modulate(double[] symbols, double offset, double phaseDeg, out double[] i, out double[] q)
        {
            // At the test rates sps is 10, count is the number of I, Q pairs, and n is the number
            // of output samples.
            int sps = (int)(Fs / Rs), count = symbols.Length / 2, n = count * sps;
            i = new double[n];
            q = new double[n];
            for (int k = 0; k < n; k++)
            {
                double si = 0, sq = 0;
                // Only symbols within 10 before to 10 after the sample's symbol contribute,
                // clipped at the record ends. For k = 25 (symbol 2), s runs from 0 to 12.
                for (int s = Math.Max(0, k / sps - 10); s < Math.Min(count, k / sps + 11); s++)
                {
                    // The time from symbol s to sample k, in symbol periods.
                    double h = Rrc((double)(k - s * sps) / sps, 0.22);
                    si += h * symbols[2 * s];
                    sq += h * symbols[2 * s + 1];
                }
                // The carrier offset's phase at sample k plus the constant phase, in radians.
                double rot = 2 * Math.PI * offset * k / Fs + phaseDeg * Math.PI / 180;
                // Multiplies the filtered symbol by e^(j rot) and scales to 0.1 V.
                i[k] = 0.1 * (si * Math.Cos(rot) - sq * Math.Sin(rot));
                q[k] = 0.1 * (si * Math.Sin(rot) + sq * Math.Cos(rot));
            }
        }

        /// <summary>The records: QPSK 1500 Hz off at -20 degrees; 16QAM with 3 % noise; QPSK with Q +1 dB and 2 degrees skew; 2FSK 500 Hz off.</summary>
        internal static void Record(string record, out double[] i, out double[] q)
        {
            switch (record)
            {
                case "qam16":
                    int[] p = RandomPoints(1200, 16);
                    double[] s = new double[2 * p.Length];
                    for (int k = 0; k < p.Length; k++)
                    {
                        s[2 * k] = (2 * (p[k] / 4) - 3) / (3 * Math.Sqrt(2));
                        s[2 * k + 1] = (2 * (p[k] % 4) - 3) / (3 * Math.Sqrt(2));
                    }
                    // The grid's mean power is (5 + 5)/18 = 10/18, so this noise is 3 % of the rms
                    // symbol magnitude, the EVM reference the job selects.
                    Modulate(AddNoise(s, 0.03 * Math.Sqrt(10.0 / 18)), 0, 0, out i, out q);
                    break;
                case "qpskiq":
                    Modulate(QpskSymbols(RandomPoints(1200, 4), 0), 0, 0, out i, out q);
                    // g is +1 dB in amplitude (1.122); the skew is 2 degrees in radians.
                    double g = Math.Pow(10, 1.0 / 20), skew = 2 * Math.PI / 180;
                    // Q becomes g times a mix of Q and a sin(2 deg) share of I: a gain imbalance
                    // plus a quadrature error.
                    for (int k = 0; k < i.Length; k++) q[k] = g * (q[k] * Math.Cos(skew) + i[k] * Math.Sin(skew));
                    break;
                case "fsk2":
                    int sps = (int)(Fs / FskRate);
                    int[] bits = RandomPoints(1100, 2);
                    i = new double[bits.Length * sps];
                    q = new double[i.Length];
                    double ph = 0;
                    for (int k = 0; k < i.Length; k++)
                    {
                        // Phase accumulates sample by sample, so the frequency steps between bits
                        // without phase jumps. Bit 1 runs at 500 + 5000 Hz, bit 0 at 500 - 5000
                        // Hz.
                        ph += 2 * Math.PI * (500 + (bits[k / sps] == 1 ? FskDev : -FskDev)) / Fs;
                        i[k] = 0.1 * Math.Cos(ph);
                        q[k] = 0.1 * Math.Sin(ph);
                    }
                    break;
                default:
                    // Used for "qpsk" and any other name.
                    Modulate(QpskSymbols(RandomPoints(1200, 4), 0), 1500, -20, out i, out q);
                    break;
            }
        }
    }

    /// <summary>
    /// Makes the displays as the GPDD factory makes them (one shared GPDigitalDemodMeasurement
    /// with the analysis's GPDemodCells, enabled), adds them to the analysis, recalls the record
    /// and logs what the displays show.
    /// </summary>
    public class DigitalDemodJob : ProgramRunner
    {
        /// <summary>
        /// Each name plus "Measurement" is looked up as a display type in GPDigitalDemodAnalysis.
        /// </summary>
        static readonly string[] s_displays = { "Constellation", "SignalQuality", "SymbolTable", "EVMVsTime", "MagnitudeErrorVsTime", "PhaseErrorVsTime", "IQDiagram", "TrellisDiagram", "IQVsTime", "FrequencyVsTime" };

        protected override void Job(IAnalysis analysis)
        {
            // The record name given to ProgramRunner.Start.
            string record = Argument;
            bool fsk = record == "fsk2";
            GPDemodCells cells = (GPDemodCells)MeasurementsFactory.GetGPDigitalDemodParameters(analysis);
            // One measurement on the analysis's cells; every display facade gets it as its
            // Implementation, so all displays show one demodulation.
            GPDigitalDemodMeasurement shared = new GPDigitalDemodMeasurement(m_system);
            shared.SharedCells = cells;
            Dictionary<string, IMeasurement> displays = new Dictionary<string, IMeasurement>();
            using (m_system.ISDB.BeginTransaction())
            {
                cells.Enable = true;
                // The cells are set in one transaction before any display is added.
                cells.ModulationType.Value = fsk ? GPModulationType.FSK2 : record == "qam16" ? GPModulationType.QAM16 : GPModulationType.QPSK;
                cells.SymbolRate.Value = fsk ? DigitalDemodTests.FskRate : DigitalDemodTests.Rs;
                // FSK runs unfiltered; the others use the 0.22 root raised cosine of Modulate,
                // with a raised cosine reference.
                cells.MeasurementFilter.Value = fsk ? GPFilterType.None : GPFilterType.RootRaisedCosine;
                cells.ReferenceFilter.Value = fsk ? GPFilterType.None : GPFilterType.RaisedCosine;
                cells.FilterParameter.Value = 0.22;
                cells.EVMNormalization.Value = GPEVMNormalization.RMSSymbolMagnitude;
            }
            if (record == "qpsk")
            {
                // A user filter file (period decimals) chosen on a comma-decimal locale.
                string filter = Path.Combine(Path.GetTempPath(), "lancer-filter.txt");
                File.WriteAllText(filter, "1e6\n0.5,0.25\n1\n");
                System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                // The culture is de-DE only while the file name is set and is restored before the
                // taps are read back.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                cells.UserFilters.UserMeasFilterOther.FileName.Value = filter;
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                List<double> taps, qTaps;
                cells.UserFilters.UserMeasFilterOther.IQTable.GetIQLists(out taps, out qTaps);
                Put("filter.taps", taps.Count);
                // With no taps it logs -1, which fails the test's 0.5.
                Put("filter.i0", taps.Count > 0 ? taps[0] : -1);
            }
            foreach (string name in s_displays)
            {
                MeasurementFacade display = (MeasurementFacade)Activator.CreateInstance(typeof(MeasurementsFactory).Assembly.GetType("Zalrotor.RF.Lancer.GPDigitalDemodAnalysis." + name + "Measurement"), m_system);
                display.Implementation = shared;
                display.Initialize(analysis);
                ((IAnalysisInternal)analysis).AddMeasurement(display, null, false, false);
                displays[name] = display;
            }
            // A spectrum display on the analysis's data stream, so that the analysis timing follows the record.
            AddAndRecall<IMeasurement>(analysis, "specan", DigitalDemodTests.TiqFile, DigitalDemodTests.Cf, DigitalDemodTests.Fs / 1.25);
            // The analysis's data stream feeds only the displays its configuration lists, which
            // leaves these out; they process the recalled record set as the data stream would.
            string type;
            ((IAnalysisPluginsInternal)m_system.Analyses).GetConfiguration(analysis.Info.AnalysisType).GetDataStreamForAnalysisTiming(out type);
            // Filled by the Wait condition below and used after it.
            IRecordSetCollection records = null;
            // Waits for an instantiated source with a data source of the timing stream type whose
            // record set collection holds at least one set. If Wait returns false, the job ends
            // and the tests find no keys.
            if (!Wait(() => Array.Exists(((IAcquisitionSourcePluginsInternal)m_system.Sources).GetInstantiatedSources(), s => s.GetDataSourceObject(type, 0) != null
                && (records = s.GetDataSourceObject(type, 0).GetDataSetObject()) != null && records.NumRecordSets > 0)))
            {
                return;
            }
            // The analysis length follows only the displays the data stream feeds: set it (1100 symbols).
            using (m_system.ISDB.BeginTransaction())
            {
                // 1100 symbols: 11 ms at 100 kHz, 110 ms at the 10 kHz FSK rate.
                IAnalysisTimingParameters timing = ((ILancerAnalysisParameters)analysis.SystemParameters).AnalysisTiming;
                timing.LengthRequested.Auto = false;
                timing.LengthRequested.Value = 1100 / (fsk ? DigitalDemodTests.FskRate : DigitalDemodTests.Rs);
            }
            System.Threading.Thread.Sleep(1000);
            // Only the newest record set is processed.
            RecordSet latest = new RecordSet { Id = records.LastRecordSet };
            foreach (string name in s_displays)
            {
                ((IMeasurementInternal)displays[name]).ProcessRecordSet(type, 0, records, latest);
            }
            IConstellationResults constellation = ((IConstellationMeasurement)displays["Constellation"]).Results;
            // If the constellation stays empty, the job ends without logging results.
            if (!Wait(() => constellation.Constellation.Count > 0))
            {
                return;
            }
            System.Threading.Thread.Sleep(500);
            ISignalQualityResults quality = ((ISignalQualityMeasurement)displays["SignalQuality"]).Results;
            // Points per symbol and symbol count let every trace be read at its symbol instants k
            // * pps.
            int pps = (int)constellation.PointsPerSymbol.Value, symbols = (int)constellation.NumberSymbols.Value;
            Put("constellation.symbols", symbols);
            Put("constellation.fe", constellation.FrequencyError.Value);
            Put("quality.evm", quality.RMSEVM.Value);
            Put("quality.fe", quality.FrequencyError.Value);
            Put("quality.rho", quality.RHO.Value);
            Put("quality.gain", quality.GainImbalance.Value);
            Put("quality.quad", quality.QuadratureError.Value);
            Put("quality.dev", quality.FSKFrequencyDeviation.Value);
            Put("evm.rms", ((IErrorVsTimeMeasurement)displays["EVMVsTime"]).Results.RMS.Value);
            if (fsk)
            {
                // At each symbol point, the distance of |frequency| from 5 kHz.
                LogWorst("freq.worst", ((ISignalVsTimeMeasurement)displays["FrequencyVsTime"]).Results.ResultTrace, pps, symbols, v => Math.Abs(Math.Abs(v.yMaximum) - DigitalDemodTests.FskDev));
                IWaveformResult eye = ((IIQDiagramMeasurement)displays["IQDiagram"]).Results.FreqDevTrace;
                // Span is the range of the points' yMinimum values; peak is the largest
                // |yMaximum|.
                double lo = double.MaxValue, hi = double.MinValue, peak = 0;
                for (int k = 0; k < eye.Count; k++)
                {
                    lo = Math.Min(lo, eye[k].yMinimum);
                    hi = Math.Max(hi, eye[k].yMinimum);
                    peak = Math.Max(peak, Math.Abs(eye[k].yMaximum));
                }
                Put("eye.fsk.span", hi - lo);
                Put("eye.fsk.peak", peak);
                // The eye's vertical axis after its Autoscale button (the trace is in FSK units: +-1 unit deviation).
                IIQDiagramParameters axis = ((IIQDiagramMeasurement)displays["IQDiagram"]).Parameters;
                using (m_system.ISDB.BeginTransaction())
                {
                    // Turning autoscale on in a transaction sets the axis limits read next.
                    axis.VerticalAutoScale.Value = true;
                }
                Put("eye.fsk.top", axis.TopOfGraph.Value);
                Put("eye.fsk.bottom", axis.BottomOfGraph.Value);
                // FSK stops here, so the constellation, error, eye, trellis and table keys exist
                // only for the other records.
                return;
            }
            // Symbol points on the ideal ones (the largest of magnitude 1): QPSK at +-0.707, 16QAM at +-0.236 and +-0.707.
            double[] levels = record == "qam16" ? new[] { 1 / (3 * Math.Sqrt(2)), 1 / Math.Sqrt(2) } : new[] { 1 / Math.Sqrt(2) };
            // Distance of |x| from the nearer of the first and last level; with one level both are
            // the same. QPSK x = -0.69 gives 0.017.
            Func<double, double> off = x => Math.Min(Math.Abs(Math.Abs(x) - levels[0]), Math.Abs(Math.Abs(x) - levels[levels.Length - 1]));
            // Both values of each constellation point must lie on a level.
            LogWorst("constellation.worst", constellation.Constellation, pps, symbols, v => Math.Max(off(v.yMaximum), off(v.yMinimum)));
            LogWorst("evm.worst", ((IErrorVsTimeMeasurement)displays["EVMVsTime"]).Results.Trace, pps, symbols, v => Math.Abs(v.yMaximum));
            LogWorst("mag.worst", ((IErrorVsTimeMeasurement)displays["MagnitudeErrorVsTime"]).Results.Trace, pps, symbols, v => Math.Abs(v.yMaximum));
            LogWorst("phase.worst", ((IErrorVsTimeMeasurement)displays["PhaseErrorVsTime"]).Results.Trace, pps, symbols, v => Math.Abs(v.yMaximum));
            LogWorst("eye.worst", ((IIQDiagramMeasurement)displays["IQDiagram"]).Results.ITrace, pps, symbols, v => off(v.yMaximum));
            // IEEERemainder gives the signed distance to the nearest 45 + 90k degrees; 133 degrees
            // gives 88, remainder -2, logged as 2.
            LogWorst("trellis.worst", ((ITrellisDiagramMeasurement)displays["TrellisDiagram"]).Results.ResultTrace, pps, symbols, v => Math.Abs(Math.IEEERemainder(v.yMaximum - 45, 90)));
            IIQVsTimeResults iq = ((IIQVsTimeMeasurement)displays["IQVsTime"]).Results;
            double a = 0;                                                       // the mean |I| at the symbols
            for (int k = 0; k < symbols; k++) a += Math.Abs(iq.ITrace[k * pps].yMaximum) / symbols;
            // For QPSK, |I| and |Q| at the symbols equal the mean |I|, so each ratio is near 1 and
            // the spread near 0.
            LogWorst("iq.spread", iq.ITrace, pps, symbols, v => Math.Abs(Math.Abs(v.yMaximum) / a - 1));
            LogWorst("q.spread", iq.QTrace, pps, symbols, v => Math.Abs(Math.Abs(v.yMaximum) / a - 1));
            // The symbol table from its first symbol on: the transmitted symbol at the symbol offset.
            ISymbolTableResults table = ((ISymbolTableMeasurement)displays["SymbolTable"]).Results;
            // The same seed as Record, so these are the transmitted QPSK points.
            int[] points = DigitalDemodTests.RandomPoints(1200, 4);
            int wrong = 0;
            // The table's first symbol in transmitted symbols, e.g. a 0.5 ms offset gives 50.
            int first = (int)Math.Round(table.SymbolOffset.Value * DigitalDemodTests.Rs);
            Put("table.symbols", table.Symbols.Count);
            Put("table.first", first);
            for (int k = 0; k < table.Symbols.Count; k++)
            {
                // Only the "qpsk" record is compared; for the others wrong stays 0.
                if (record == "qpsk" && table.Symbols[k].yMaximum != DigitalDemodTests.Gray[points[first + k]]) wrong++;
            }
            Put("table.wrong", wrong);
        }

        private void Put(string key, double value)
        {
            // The invariant culture keeps '.' as the decimal point for Value's parse.
            Log(key + "=" + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>Logs the largest error over the symbol points (every pps-th point) of a trace.</summary>
        private void LogWorst(string key, IWaveformResult trace, int pps, int symbols, Func<WaveformPoint, double> error)
        {
            double worst = 0;
            // Stops at the symbol count or the trace's end, whichever comes first; an empty trace
            // logs 0. The point count is logged under key.count.
            for (int k = 0; k < symbols && k * pps < trace.Count; k++)
            {
                worst = Math.Max(worst, error(trace[k * pps]));
            }
            Put(key, worst);
            Put(key + ".count", trace.Count);
        }
    }

    /// <summary>Links the GP digital demod measurement BW to the span, sets the span to 2 MHz and then 5 MHz, and logs the BW after each.</summary>
    public class MeasurementBWSpanJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            GPDemodCells cells = (GPDemodCells)MeasurementsFactory.GetGPDigitalDemodParameters(analysis);
            INumericParameter span = ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumSpan;
            using (m_system.ISDB.BeginTransaction())
            {
                // The link is set in its own transaction before any span change.
                cells.MeasurementBWSelection.Value = MeasurementBWType.LinkToSpan;
            }
            foreach (double value in new[] { 2e6, 5e6 })
            {
                // Each span change commits on its own, so the BW read below follows that span.
                using (m_system.ISDB.BeginTransaction())
                {
                    span.Value = value;
                }
                // One entry per span: the BW should read 2000000 and then 5000000.
                Log(cells.MeasurementBW.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }
}
