/*
 * Builds pulse trains as IQ samples and checks the pulse analysis in two ways. Analyze runs the
 * DSP directly in the test's own domain. Run instead writes the samples to a .tiq file, starts the
 * program with PulseJob, and parses the key=value entries the job logs. PulseJob shares one
 * PulseMeasurement among a results table, a pulse trace and a statistics facade, then feeds them
 * the recalled record set as a reanalysis. It logs the table rows, the trace, the three statistics
 * plots, and the result statuses before and after the table is cleared. Run caches each record's
 * log, so the tests that share a record start the program only once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.PulseAnalysis;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class PulseTests
    {
        /// <summary>
        /// Sample rate in Hz, shared with PulseJob, so one sample lasts 0.1 us.
        /// </summary>
        internal const double Fs = 10e6;
        const double A = 0.1, PeakW = A * A / 100;     // 0.1 V peak on 50 ohm: 1e-4 W (-10 dBm)
        /// <summary>
        /// Lengths are in samples at Fs: Lead is 20 us of silence before the first pulse, and
        /// Width/Period gives a 20% duty cycle.
        /// </summary>
        const int Width = 100, Period = 500, Lead = 200;          // 10 us pulses every 50 us

        /// <summary>A train of RF pulses (rectangular, or with linear edges of edge samples) on a carrier offset, with a linear chirp of slope Hz/s inside each pulse.</summary>
        static IQArray Train(int pulses, int edge, double offset, double slope, Func<int, double> amplitude)
        {
            IQArray iq = new IQArray();
            // For example, "train" has 200 + 16 * 500 = 8200 samples, which is 820 us.
            iq.Count = Lead + pulses * Period;
            for (int k = 0; k < iq.Count; k++)
            {
                // Before Lead, k - Lead is negative, so i truncates to 0 and j is negative; the k
                // < Lead test on the next line zeroes those samples anyway.
                int i = (k - Lead) / Period, j = (k - Lead) % Period;
                // A pulse spans Width + edge samples with linear ramps. With edge 20: j=0 gives
                // 0.025, j=19 gives 0.975, j=20..99 gives 1, and j=119 gives 0.025. The 50%
                // amplitude points fall at j=9.5 and j=109.5, exactly Width samples apart.
                double a = k < Lead || j >= Width + edge ? 0 : edge == 0 ? amplitude(i) : amplitude(i) * Math.Min(1, Math.Min((j + 0.5) / edge, (Width + edge - j - 0.5) / edge));
                // The carrier phase uses absolute time t. The chirp term uses tc, the time from
                // the pulse centre, so the frequency sweeps from -slope*(Width+edge)/2/Fs to
                // +slope*(Width+edge)/2/Fs: ±2.5 MHz for the chirp record.
                double t = k / Fs, tc = (j - (Width + edge) / 2.0) / Fs, ph = 2 * Math.PI * (offset * t + slope * tc * tc / 2);
                iq[k] = new IQ { I = (float)(a * Math.Cos(ph)), Q = (float)(a * Math.Sin(ph)) };
            }
            return iq;
        }

        /// <summary>Runs the pulse DSP over one record as the pulse measurement does and fills its result cells.</summary>
        static PulseTrainResultsCell Analyze(IQArray iq, bool chirp, out SinglePulseResultsArrayCell pulses)
        {
            // A database of the test's own holds the result cells, outside any running program.
            InstrumentStateDatabase db = new InstrumentStateDatabase(null);
            pulses = new SinglePulseResultsArrayCell(db, "pulses");
            PulseTrainResultsCell train = new PulseTrainResultsCell(db, "train");
            using (Pls_Demodulation dsp = new Pls_Demodulation())
            {
                dsp.SetSamplingRate(Fs);
                dsp.SetDetectionThresholdIndBc(-10);
                dsp.SetMeasurementFilter(PulseFilterType.PULSE_FILTER_NONE, 0);
                dsp.SetCarrierType(chirp ? PulseCarrierType.LINEAR_FM : PulseCarrierType.CW);
                dsp.Set50percentUnit(PulseIntensityMode.LINEAR);
                // Rise and fall are measured between these 10% and 90% reference levels.
                dsp.SetHighLevelRatio(0.9f);
                dsp.SetLowLevelRatio(0.1f);
                dsp.SetMaxReferenceMode(PulseReferenceMode.AVERAGE);
                dsp.SetPhaseFreqTimings(0.5f, 0, 0, 0.8f, false);
                dsp.SetImpulseResponseTimings(0.5f, 0, 0, 1, false);
                dsp.NewAcquisition(TimeStamp.Invalid, true);
                // MinOffset samples are kept out of the analysis window at each end, so the record
                // must be longer than twice that.
                int offset = dsp.MinOffset();
                dsp.SetAnalysisWindow(offset, iq.Count - 2 * offset);
                Assert.Equal(DSPLErrorCode.DSPLSuccess, dsp.AnalyzeIQData(iq, 0));
                long next;
                int samples, start, length;
                // One pass over the whole record leaves the DSP wanting data beyond iq.Count, so
                // InsufficientData is the expected status; the out values are not used.
                Assert.Equal(Pls_Demodulation.NextFragmentStatus.InsufficientData, dsp.GetNextParameters(out next, out samples, out start, out length, iq.Count));
                dsp.FinishAnalysis(0);
                FloatArray intensity;
                UIntArray index;
                // The cell lends its intensity buffers, the DSP fills them, and the cell is then
                // told the record's sample range and the analysis window bounds.
                pulses.GetIntensityVector(0, out intensity, out index);
                dsp.GetIntensityVector(intensity, index);
                pulses.IntensityVectorComplete(0, 0, iq.Count - 1, offset, iq.Count - offset - 1);
                int n = dsp.CumulativeNumberOfPulses;
                // The count is set first; each pulse then gets an element before its details and
                // scalars are stored at index i.
                pulses.SetNumberValidPulses(n);
                for (int i = 0; i < n; i++)
                {
                    pulses.AddElement();
                    PulseDetails details = new PulseDetails();
                    PulseScalars scalars = new PulseScalars();
                    dsp.GetSinglePulseResults(i, 0, ref details, ref scalars);
                    // 1 / Fs is the time of one sample, 0.1 us.
                    pulses.SetDetails(i, details, 0, 1 / Fs, 0, true);
                    pulses.SetScalars(i, scalars, AcquisitionTimeSpan.InvalidTimeSpan, true);
                }
                dsp.SetTrainPulseResults(train, AcquisitionTimeSpan.InvalidTimeSpan);
            }
            return train;
        }

        /// <summary>
        /// Asserts the result is ValidComplete, so a test fails outright instead of comparing an
        /// invalid value.
        /// </summary>
        static double Result(SinglePulseResultsArrayCell pulses, PulseResultType type, int i)
        {
            IScalarResult r = pulses.GetResult(type, i);
            Assert.Equal(ResultStatus.ValidComplete, r.Status);
            return r.Value;
        }

        /// <summary>
        /// Centre frequency written into the .tiq file and used to tune the analysis in PulseJob.
        /// </summary>
        internal const double Cf = 1e9;
        const double Slope = 5e11;   // 5 MHz over 10 us
        /// <summary>
        /// Job logs keyed by record name, shared across tests; the lock in Run also keeps the .tiq
        /// file and the program run in step.
        /// </summary>
        static readonly Dictionary<string, string> s_logs = new Dictionary<string, string>();

        /// <summary>
        /// The job, in the program's domain, reads this same path; every record run overwrites the
        /// file.
        /// </summary>
        internal static string TiqFile
        {
            get { return Path.Combine(Path.GetTempPath(), "lancer-pulse.tiq"); }
        }

        static double Amplitude(int pulse)
        {
            // The pattern repeats every 4 pulses: 0 gives A, 1 gives 1.2A, 2 gives A, and 3 gives
            // 0.8A. So A occurs 8 times in 16 pulses, and 1.2A and 0.8A 4 times each.
            return A * (1 + 0.2 * Math.Sin(Math.PI * pulse / 2));
        }

        /// <summary>The peak power of the pulse in dBm (the analysis's power units).</summary>
        static double PeakDbm(int pulse)
        {
            // The peak power of a sinusoid on 50 ohm is amplitude²/100 W, divided by 1 mW for dBm.
            // Pulse 0 gives -10 dBm; pulse 1 (1.2A) gives about -8.42 dBm.
            return 10 * Math.Log10(Amplitude(pulse) * Amplitude(pulse) / 100 / 1e-3);
        }

        /// <summary>
        /// Runs the program once per record ("train": 16 pulses with 20-sample edges whose peak
        /// amplitude repeats every 4 pulses; "chirp": 4 rectangular pulses chirped 5 MHz over
        /// 10 us; "quiet": as long as "train", without signal) and returns the job's key=value entries.
        /// </summary>
        static Dictionary<string, double> Run(string record)
        {
            lock (s_logs)
            {
                if (!s_logs.ContainsKey(record))
                {
                    // "quiet" keeps the 16-pulse length with zero amplitude, so the file has the
                    // same 8200 samples but no signal.
                    IQArray iq = record == "chirp" ? Train(4, 0, 0, Slope, i => A) : Train(16, 20, 0, 0, record == "quiet" ? i => 0 : (Func<int, double>)Amplitude);
                    double[] i = new double[iq.Count], q = new double[iq.Count];
                    for (int k = 0; k < iq.Count; k++)
                    {
                        i[k] = iq[k].I;
                        q[k] = iq[k].Q;
                    }
                    ProgramRunner.WriteTiq(TiqFile, Cf, Fs, i, q);
                    // The record name becomes the job's Argument in the program's domain.
                    s_logs[record] = ProgramRunner.Start<PulseJob>(record);
                }
                Dictionary<string, double> values = new Dictionary<string, double>();
                foreach (string entry in s_logs[record].Split(';'))
                {
                    string[] kv = entry.Split('=');
                    double v;
                    // Lines without a single '=' or a number, such as "timeout", "no results" or
                    // an exception, are skipped.
                    if (kv.Length == 2 && double.TryParse(kv[1], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) values[kv[0]] = v;
                }
                // Every job that reaches valid table results logs "pulses"; when it is missing,
                // the whole log becomes the failure message.
                Assert.True(values.ContainsKey("pulses"), s_logs[record]);
                return values;
            }
        }

        [Fact]
        public void ResultsTableHasOneRowPerPulseWithWidthPeriodDutyAndPowers()
        {
            var log = Run("train");
            Assert.Equal(16, log["pulses"]);
            for (int i = 0; i < 16; i++)
            {
                // The 50% points lie 100 samples apart, which is 10 us.
                Assert.Equal(10e-6, log["Width" + i], 7);
                Assert.Equal(PeakDbm(i), log["PkPower" + i], 2);
                // the edges of 20 samples lower the ON power by less than 1 dB
                Assert.InRange(log["AvgON" + i], PeakDbm(i) - 1, PeakDbm(i));
                // Pulse 15 is the last of the train, so interval, duty and average transmitted
                // power are checked only for pulses 0 to 14.
                if (i < 15)
                {
                    // Period / Fs = 500 / 10 MHz = 50 us; the duty is 10 / 50 = 20%.
                    Assert.Equal(50e-6, log["RepInt" + i], 9);
                    Assert.Equal(20, log["DutyPct" + i], 1);
                    // A 20% duty alone gives 10·log10(0.2), about -6.99 dB, below the peak; the
                    // ramps lower the average a little further.
                    Assert.InRange(log["AvgTx" + i], PeakDbm(i) - 8, PeakDbm(i) - 7);
                }
            }
        }

        [Fact]
        public void PulseTraceShowsTheSelectedPulsesEnvelopeWithItsRiseAndFallTimes()
        {
            var log = Run("train");
            // the first pulse is selected; linear 20-sample edges in amplitude: 10% to 90% takes 16 samples
            Assert.Equal(0, log["trace.pulse"]);
            // 16 samples of 0.1 us give 1.6 us.
            Assert.InRange(log["trace.rise"], 1.55e-6, 1.65e-6);
            Assert.InRange(log["trace.fall"], 1.55e-6, 1.65e-6);
            // The trace is in watts: pulse 0 has amplitude A, which is PeakW = 1e-4 W.
            Assert.Equal(PeakW, log["trace.max"], 7);
            // The first pulse starts at Lead / Fs = 20 us and, at 120 samples, ends 12 us later,
            // at 32 us.
            double rise = Lead / Fs, fall = rise + 12e-6;
            Assert.InRange(log["trace.x0"], rise - 4e-6, rise);
            Assert.InRange(log["trace.x1"], fall, fall + 4e-6);
        }

        [Fact]
        public void StatisticsGiveTheTrendTheHistogramAndTheTrendsFft()
        {
            // peak power pulse by pulse; its three levels 4, 8 and 4 times (in the first, middle and last of 5 bins); the FFT peaks at a quarter of the 20 kHz repetition rate
            var log = Run("train");
            Assert.Equal(16, log["trend.count"]);
            for (int i = 0; i < 16; i++)
            {
                Assert.Equal(PeakDbm(i), log["trend" + i], 2);
            }
            Assert.Equal(new double[] { 4, 0, 8, 0, 4 }, new[] { log["histogram0"], log["histogram1"], log["histogram2"], log["histogram3"], log["histogram4"] });
            // The repetition rate is 1 / 50 us = 20 kHz, and the amplitudes repeat every 4 pulses,
            // giving 5 kHz.
            Assert.Equal(5e3, log["fft.peak"], 0);
        }

        [Fact]
        public void ResultsTableOfAChirpedTrainGivesTheSlopeAndDeviation()
        {
            var log = Run("chirp");
            Assert.Equal(4, log["pulses"]);
            // The slope estimate must lie within 1% of the generated 5e11 Hz/s.
            Assert.InRange(log["slope"], 0.99 * Slope, 1.01 * Slope);
            // over the pulse between its 50% points, less the edge samples
            Assert.InRange(log["FreqDev1"], 4.7e6, 5e6);
        }

        [Fact]
        public void APassWithoutResultsAfterAValidOneLeavesNoPulseFrequency()
        {
            var log = Run("train");
            Assert.Equal(1, log["freq.before"]);
            Assert.Equal(0, log["freq.after"]);
        }

        [Fact]
        public void APassWithoutResultsAfterAValidOneLeavesNoTrainRippleOrOvershoot()
        {
            // ripple and overshoot, in W and in V
            var log = Run("train");
            // Four results are checked: ripple and overshoot, each in W and in V.
            Assert.Equal(4, log["shape.before"]);
            Assert.Equal(0, log["shape.after"]);
        }

        [Fact]
        public void ARecordWithoutPulsesCompletesTheAnalysisWithNone()
        {
            var log = Run("quiet");
            Assert.Equal(0, log["pulses"]);
            // The analysis still reports completion when no pulse is found.
            Assert.Equal(1, log["complete"]);
        }

        [Fact]
        public void LinearChirpGivesItsSlopeAndCompressedSidelobes()
        {
            SinglePulseResultsArrayCell pulses;
            // This runs the DSP in the test's domain with a LINEAR_FM carrier; the program is not
            // started.
            PulseTrainResultsCell train = Analyze(Train(4, 0, 0, Slope, i => A), true, out pulses);
            Assert.InRange(train.EstimatedChirpSlope.Value, 0.99 * Slope, 1.01 * Slope);
            Assert.InRange(Result(pulses, PulseResultType.FreqDev, 1), 3.7e6, 4.3e6);
            // A compressed rectangular linear FM pulse has its first sidelobe near -13 dB.
            Assert.InRange(Result(pulses, PulseResultType.IPRSidelobeAmplitude, 1), -14.5, -12.5);
        }

        [Fact]
        public void WithoutOption4Or81ThePulseFactoryRegistersNothing()
        {
            LancerSystem system = new LancerSystem();
            try
            {
                // The test's system has neither option enabled, which the factory's empty list
                // below depends on.
                Assert.False(system.Options.EnabledOptions.SoftwareOptionEnabled(4));
                Assert.False(system.Options.EnabledOptions.SoftwareOptionEnabled(81));
                MeasurementsFactory factory = new MeasurementsFactory();
                factory.Initialize(system);
                Assert.Equal("Pulse", factory.Name);
                Assert.Empty(factory.SupportedMeasurementViews);
            }
            finally
            {
                // Clears the static system reference this LancerSystem leaves behind.
                RSASystem.System = null;
            }
        }
    }

    /// <summary>
    /// Creates the pulse measurement and its three facades as MeasurementsFactory.CreateMeasurement
    /// would past its option check, adds them to the analysis as AnalysisPlugins.AddMeasurement
    /// does, recalls the record and logs what the facades publish.
    /// </summary>
    public class PulseJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            // The test's copy of the plug-in assembly is not the one the program loaded from its
            // plug-in folder, so it keeps a factory of its own: initialized without option 4 or 81
            // it offers nothing, but keeps the analysis state as the program's does.
            MeasurementsFactory factory = new MeasurementsFactory();
            // CreateState must run before GetPulseParameters can return the analysis's pulse
            // cells.
            factory.Initialize(m_system);
            factory.CreateState(analysis.ID);
            PulseCells cells = (PulseCells)MeasurementsFactory.GetPulseParameters(analysis);
            PulseMeasurement pulse = new PulseMeasurement(m_system);
            // All three facades below share this one implementation and its cells.
            pulse.SharedCells = cells;
            ResultsTableMeasurement table = Add(new ResultsTableMeasurement(m_system), pulse, analysis);
            PulseTraceMeasurement trace = Add(new PulseTraceMeasurement(m_system), pulse, analysis);
            StatisticsMeasurement statistics = Add(new StatisticsMeasurement(m_system), pulse, analysis);
            using (m_system.ISDB.BeginTransaction())
            {
                cells.MeasurementFilter.Value = PulseMeasurementFilter.NoFilter;
                // 10 MHz / 1.25 = 8 MHz, the acquisition bandwidth WriteTiq records.
                cells.MeasurementBW.Value = PulseTests.Fs / 1.25;
                cells.SignalType.Value = Argument == "chirp" ? PulseSignalType.LinearChirp : PulseSignalType.CWConstantPhase;
                // Peak power feeds the statistics trend, histogram and FFT that the tests check
                // against PeakDbm.
                cells.ResultType.Value = PulseResultType.PkPower;
                // Auto is turned off so the manual count of 5 bins applies.
                statistics.Parameters.ManualHistogramBins.Auto = false;
                statistics.Parameters.ManualHistogramBins.Value = 5;
            }
            // A spectrum display on the analysis's data stream, so that the analysis timing follows the record.
            AddAndRecall<IMeasurement>(analysis, "specan", PulseTests.TiqFile, PulseTests.Cf, PulseTests.Fs / 1.25);
            using (m_system.ISDB.BeginTransaction())
            {
                IAnalysisTimingParameters timing = ((ILancerAnalysisParameters)analysis.SystemParameters).AnalysisTiming;
                timing.LengthRequested.Auto = false;
                // 1 ms exceeds the longest record: 8200 samples, or 820 us.
                timing.LengthRequested.Value = 1e-3;
            }
            // The analysis's data stream feeds only the displays its configuration lists (without
            // option 4 or 81 no pulse display), so the facades process the recalled record set as
            // the data stream does for the others.
            string type;
            ((IAnalysisPluginsInternal)m_system.Analyses).GetConfiguration(analysis.Info.AnalysisType).GetDataStreamForAnalysisTiming(out type);
            IRecordSetCollection records = null;
            // Waits until a source has a data set of that stream type holding a record set, and
            // captures the set in records. On a timeout, Wait logs "no results" and the job ends
            // without "pulses".
            if (!Wait(() => Array.Exists(((IAcquisitionSourcePluginsInternal)m_system.Sources).GetInstantiatedSources(), s => s.GetDataSourceObject(type, 0) != null
                && (records = s.GetDataSourceObject(type, 0).GetDataSetObject()) != null && records.NumRecordSets > 0)))
            {
                return;
            }
            System.Threading.Thread.Sleep(1000);
            // The facades are told the latest record set the source holds.
            RecordSet recordSet = new RecordSet { Id = records.LastRecordSet };
            // The recalled record is analysed again while the analysis is stopped, as its reanalysis does.
            MeasurementFacade[] facades = { table, trace, statistics };
            foreach (MeasurementFacade facade in facades) facade.SetReanalyzing(true, false);
            foreach (MeasurementFacade facade in facades) facade.ProcessRecordSet(type, 0, records, recordSet);
            foreach (MeasurementFacade facade in facades) facade.SetReanalyzing(false, false);
            IResultsTableResults rows = table.Results;
            if (!Wait(() => rows.ResultsAreValid.Value))
            {
                return;
            }
            Put("pulses", rows.TotalNumOfPulses.Value);
            Put("complete", pulse.Results.AnalysisComplete.Value ? 1 : 0);
            // The "quiet" record stops here, after logging its count and completion flag.
            if (rows.TotalNumOfPulses.Value == 0)
            {
                return;
            }
            Put("slope", rows.TrainResults.EstimatedChirpSlope.Value);
            for (int i = 0; i < rows.SinglePulseResultsArray.Count; i++)
            {
                foreach (PulseResultType result in new[] { PulseResultType.Width, PulseResultType.RepInt, PulseResultType.DutyPct, PulseResultType.PkPower, PulseResultType.AvgON, PulseResultType.AvgTx, PulseResultType.FreqDev })
                {
                    IScalarResult r = rows.SinglePulseResultsArray.GetResult(result, i);
                    // Only ValidComplete results are logged. Keys are the enum name plus the pulse
                    // index, such as "Width3", matching the test's lookups.
                    if (r.Status == ResultStatus.ValidComplete) Put(result.ToString() + i, r.Value);
                }
            }
            IWaveformResult trend = statistics.Results.Trace;
            Put("trend.count", trend.Count);
            // One trend point per pulse, read as its yMaximum.
            for (int i = 0; i < trend.Count; i++) Put("trend" + i, trend[i].yMaximum);
            IPulseTraceResults traceResults = trace.Results;
            if (Wait(() => traceResults.Trace.Count > 0))
            {
                Put("trace.pulse", traceResults.ZeroBasedTracePulseNumber.Value);
                Put("trace.rise", traceResults.SinglePulseResultsArray.GetResult(PulseResultType.Rise, 0).Value);
                Put("trace.fall", traceResults.SinglePulseResultsArray.GetResult(PulseResultType.Fall, 0).Value);
                float max = float.MinValue;
                // Points carrying the invalid marker are skipped; max stays float.MinValue if
                // every point is invalid.
                for (int i = 0; i < traceResults.Trace.Count; i++) if (traceResults.Trace[i].yMaximum != WaveformPoint.InvalidValue) max = Math.Max(max, traceResults.Trace[i].yMaximum);
                Put("trace.max", max);
                Put("trace.x0", traceResults.Trace[0].x);
                Put("trace.x1", traceResults.Trace[traceResults.Trace.Count - 1].x);
            }
            // Another plot: the display's setting changed, the measurement is set up again.
            IStatisticsResults statisticsResults = statistics.Results;
            statistics.Parameters.PlotType.Value = PulseStatisticsPlotType.Histogram;
            // Setup runs again after each plot type change, so the chosen plot is filled.
            statistics.Setup();
            if (Wait(() => statisticsResults.TraceHistogram.Count > 0))
            {
                for (int i = 0; i < statisticsResults.TraceHistogram.Count; i++) Put("histogram" + i, statisticsResults.TraceHistogram[i].yMaximum);
            }
            statistics.Parameters.PlotType.Value = PulseStatisticsPlotType.FFT;
            statistics.Setup();
            if (Wait(() => statisticsResults.TraceFft.Count > 0))
            {
                IWaveformResult fft = statisticsResults.TraceFft;
                // The search starts at point 1, so point 0 never counts as the peak.
                int peak = 1;
                for (int k = 2; k < fft.Count; k++)
                {
                    if (fft[k].yMaximum > fft[peak].yMaximum) peak = k;
                }
                Put("fft.peak", fft[peak].x);
            }
            // A pass without results after the valid one clears the table's results, as the data state machine does.
            IPulseTrainResultsInternal train = pulse.Results.TrainResults;
            // The same result objects are read before and after ClearResults, so their statuses
            // show what clearing changed.
            IScalarResult[] shape = { train.GetResultRipple(StatisticsType.Avg, UnitsType.W), train.GetResultRipple(StatisticsType.Avg, UnitsType.V),
                train.GetResultOvershoot(StatisticsType.Avg, UnitsType.W), train.GetResultOvershoot(StatisticsType.Avg, UnitsType.V) };
            Put("freq.before", rows.PulseFrequency.Status == ResultStatus.ValidComplete ? 1 : 0);
            Put("shape.before", Array.FindAll(shape, r => r.Status == ResultStatus.ValidComplete).Length);
            table.ClearResults();
            Put("freq.after", rows.PulseFrequency.Status == ResultStatus.ValidComplete ? 1 : 0);
            Put("shape.after", Array.FindAll(shape, r => r.Status == ResultStatus.ValidComplete).Length);
        }

        private T Add<T>(T facade, PulseMeasurement pulse, IAnalysis analysis) where T : MeasurementFacade
        {
            // The implementation is set before Initialize, and the facade is added to the analysis
            // only after both.
            facade.Implementation = pulse;
            facade.Initialize(analysis);
            ((IAnalysisInternal)analysis).AddMeasurement(facade, null, false, false);
            return facade;
        }

        private void Put(string key, double value)
        {
            // "R" with the invariant culture writes a value that Run's TryParse reads back
            // exactly.
            Log(key + "=" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
