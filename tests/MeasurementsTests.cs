using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// The Measurements plug-in ("SharedMeasurements"). The jobs run in the running program (Lancer's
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

        [Fact]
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

        // Never decimated, the traces end on their last sample (they ended one sample period later).
        [Fact]
        public void IQVsTimeNeverDecimatedEndsOnItsLastSample()
        {
            string log = Run("iqVsTime");
            Assert.True(log.Contains(";periods=0"), log);
        }

        [Fact]
        public void TimeOverviewIsTheRecordsPowerOverTime()
        {
            string log = Run("timeoverview");
            Assert.True(log.Contains("timeoverview;mean=-10;flat"), log);
        }

        // Spectrum Length while the spectrum time is the analysis time shows "Using Analysis Time"
        // (the slot stayed blank).
        [Fact]
        public void TimeOverviewSaysTheSpectrumUsesTheAnalysisTime()
        {
            string log = Run("timeoverview");
            Assert.True(log.Contains("spectrum length;Using Analysis Time"), log);
        }

        [Fact]
        public void FrequencyOverviewShowsTheToneInItsLines()
        {
            string log = Run("frequencyoverview");
            Assert.True(log.Contains("frequencyoverview;lines>0;peak=500"), log);
        }

        // What each display's plot draws, read from the plot painted as the window paints it.
        [Fact]
        public void SpectrumDrawsTheToneAtItsFrequencyAndLevel()
        {
            string log = Run("specan");
            Assert.True(log.Contains("drawn;peak=500;dBm=-10"), log);
        }

        [Fact]
        public void SpectrogramDrawsItsLinesWithTheToneHottest()
        {
            string log = Run("spectrogram");
            Assert.True(log.Contains("drawn;lines>0;peak=500"), log);
        }

        [Fact]
        public void AmplitudeVsTimeDrawsTheTonesPower()
        {
            string log = Run("magVsTime");
            Assert.True(log.Contains("drawn;dBm=-10"), log);
        }

        [Fact]
        public void FrequencyVsTimeDrawsTheOffsetOnceAutoscaled()
        {
            string log = Run("frequencyVsTime");
            Assert.True(log.Contains("drawn;kHz=500"), log);
        }

        [Fact]
        public void PhaseVsTimeDrawsAcrossThePlotOnceAutoscaled()
        {
            string log = Run("phaseVsTime");
            Assert.True(log.Contains("drawn;across"), log);
        }

        [Fact]
        public void IQVsTimeDrawsBothTracesOnceAutoscaled()
        {
            string log = Run("iqVsTime");
            Assert.True(log.Contains("drawn;I;Q"), log);
        }

        [Fact]
        public void TimeOverviewDrawsTheRecordsPower()
        {
            string log = Run("timeoverview");
            Assert.True(log.Contains("drawn;dBm=-10"), log);
        }

        [Fact]
        public void FrequencyOverviewDrawsItsLinesWithTheToneHottest()
        {
            string log = Run("frequencyoverview");
            Assert.True(log.Contains("drawn;lines>0;peak=500"), log);
        }

        // Two tones: -10 dBm at +500 kHz and -30 dBm at -1 MHz from the centre, over a little noise
        // (about -95 dBm in 10 kHz); one program start serves the marker and settings checks.
        private static readonly Lazy<string> s_twoTones = new Lazy<string>(() =>
        {
            Random noise = new Random(1);
            double[] i = new double[100000], q = new double[i.Length];
            for (int k = 0; k < i.Length; k++)
            {
                double a = 2 * Math.PI * Offset / Fs * k, b = -2 * Math.PI * 1e6 / Fs * k;
                i[k] = Volts * Math.Cos(a) + Volts / 10 * Math.Cos(b) + 1e-4 * (noise.NextDouble() - 0.5) * 3.46;
                q[k] = Volts * Math.Sin(a) + Volts / 10 * Math.Sin(b) + 1e-4 * (noise.NextDouble() - 0.5) * 3.46;
            }
            ProgramRunner.WriteTiq(TiqFile, Cf, Fs, i, q);
            return ProgramRunner.Start<MarkersJob>();
        });

        [Fact]
        public void PeakSearchFindsTheStrongerTone()
        {
            Assert.True(s_twoTones.Value.Contains("peak=500;dBm=-10"), s_twoTones.Value);
        }

        [Fact]
        public void NextPeakLeftAndRightStepBetweenTheTones()
        {
            Assert.True(s_twoTones.Value.Contains("left=-1000;dBm=-30;right=500;dBm=-10"), s_twoTones.Value);
        }

        // Scope tones at 16.5, 21 (twice: 6 dB above the others) and 23.5 MHz, no noise between them.
        [Fact]
        public void NextPeakStepsBetweenTheTonesOnTheDefaultDetector()
        {
            string log = AcquisitionTests.WithScope<MarkersJob>("scope", AcquisitionTests.ScopeRate, 21e6, 21e6, 23.5e6, 16.5e6);
            Assert.True(log.StartsWith("peak=1000;") && log.Contains("left=-3500;") && log.Contains("right=1000;"), log);
        }

        // Scope tones at 21 (twice: 6 dB above the others), 23.5 and 16.5 MHz; the Spectrogram preset's 40 MHz
        // acquisition, the displays at 15 MHz around 15 MHz, then the Spectrum at 10 MHz around 20 MHz and 1 MHz around 23.5 MHz.
        private static readonly Lazy<string> s_preset = new Lazy<string>(() => AcquisitionTests.WithScope<SpanBelowAcquisitionJob>(null, AcquisitionTests.ScopeRate, 21e6, 21e6, 23.5e6, 16.5e6));

        [Fact]
        public void ASpanNarrowerThanTheAcquisitionDrawsTheToneAtItsFrequency()
        {
            Assert.True(s_preset.Value.StartsWith("spectrum drawn=21;spectrogram drawn;lines>0;peak=1000;marker=21;") && s_preset.Value.EndsWith(";1 MHz marker=23.5"), s_preset.Value);
        }

        // Next peak from the 21 MHz tone: on the default peak settings onto a peak of the trace's upper edge,
        // above a -60 dBm threshold onto the next tone.
        [Fact]
        public void NextPeakOnThePresetsAcquisitionStepsAlongTheUpperEdgeAndAboveTheThresholdToTheNextTone()
        {
            Assert.Matches(@";right=peak [\d.]+;left=peak [\d.]+;right=peak 23\.5;left=peak 16\.5;", s_preset.Value);
        }

        [Fact]
        public void DeltaMarkerReadsTheToneDifference()
        {
            Assert.True(s_twoTones.Value.Contains("delta=-1500;dB=-20"), s_twoTones.Value);
        }

        [Fact]
        public void MarkerToCenterMovesTheCenterFrequencyToTheMarker()
        {
            Assert.True(s_twoTones.Value.Contains("center=marker"), s_twoTones.Value);
        }

        [Fact]
        public void PlotsMarkerToPeakAndAMarkerDragPutTheMarkerOnAPeak()
        {
            Assert.True(s_twoTones.Value.Contains("to peak=500;dBm=-10;dragged=-1000;dBm=-30"), s_twoTones.Value);
        }

        [Fact]
        public void SpanRbwAndDetectorChangeTheTraceAsSet()
        {
            Assert.True(s_twoTones.Value.Contains("span=1000;rbw=10 fits;rbw=100 fits;-peak below +peak"), s_twoTones.Value);
        }

        // A scope tone at 21 MHz, the Spectrum at 16.5 MHz, 12 MHz on the run the program starts in.
        [Fact]
        public void RbwEnteredBelowItsAutoValueNarrowsTheDrawnLobe()
        {
            string log = AcquisitionTests.WithScope<RbwLobeJob>(null, AcquisitionTests.ScopeRate, 21e6);
            Assert.True(log == "auto 300 kHz;30 kHz 1/4", log);
        }

        [Fact]
        public void SpectrogramSaysWhatTheRbwIncreasedToWithItsUnit()
        {
            // 100 samples at 6.25 MS/s: too short a record for the 50 kHz RBW a 5 MHz span asks.
            string tiq = Path.Combine(Path.GetTempPath(), "lancer-short.tiq");
            double[] i = new double[100], q = new double[i.Length];
            for (int k = 0; k < i.Length; k++)
            {
                i[k] = Volts * Math.Cos(2 * Math.PI * Offset / Fs * k);
                q[k] = Volts * Math.Sin(2 * Math.PI * Offset / Fs * k);
            }
            ProgramRunner.WriteTiq(tiq, Cf, Fs, i, q);
            string log = ProgramRunner.Start<RbwStatusJob>(tiq);
            Assert.Matches(@"^RBW increased to \d+(\.\d+)? ?kHz$", log);
        }

        // On a first start the Spectrum spans the 40 MHz that Preset gives: auto RBW is span / 100.
        [Fact]
        public void TimeOverviewShowsItsPerDivisionAndSpectrumItsRbw()
        {
            string log = ProgramRunner.Start<ReadoutJob>();
            Assert.True(log == "timeoverview tecTOG 0.000 dBm;timeoverview tecDBPerDiv 10.0 dB;specan tecRBW 400.000 kHz", log);
        }

        // The DPx traces as the DPx display's parameters hold them (the display itself is behind its
        // option): the min trace detects negative peaks, whether the device lets traces differ or not
        // (it took the max trace's positive peaks, outside its own range when they may not differ).
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DpxMinTraceDetectsNegativePeaks(bool independent)
        {
            InstrumentStateDatabase db = new InstrumentStateDatabase(null);
            IDPSATraces traces = new DPSATracesCells(db, "traces");
            using (db.BeginTransaction())
            {
                traces.SupportsIndependentTraces.Value = independent;
            }
            Assert.Equal(TraceDetection.PositivePeak, traces.Trace1.Detection.Value);
            Assert.Equal(TraceDetection.NegativePeak, traces.Trace2.Detection.Value);
            Assert.Contains(TraceDetection.NegativePeak, traces.Trace2.Detection.Range);
        }

        // A DPx density bitmap of 11 columns (0-10 Hz) whose every column holds all its hits at
        // -5 dBm: a marker's region at the right edge (9 +/- 2 Hz) reads 100 % (it counted an
        // 11th column that does not exist, and read 80 %).
        [Fact]
        public void DpxDensityAtTheBitmapsEdgeAveragesOnlyItsColumns()
        {
            InstrumentStateDatabase db = new InstrumentStateDatabase(null);
            IDPSABitmapResult bitmap = new DPxBitmapResultCell(db, "bitmap", null, null);
            float[] data = new float[11 * 11];
            for (int col = 0; col < 11; col++)
            {
                data[5 * 11 + col] = 1;
            }
            bitmap.SetBitmapValue(data, 11, 11, 11, 11, 0, 0, 0, 10, 0, 1, AnalysisPowerUnits.dBm);
            Assert.Equal(100, bitmap.GetDensityInRegion(5, 2, -5, 1), 6);
            Assert.Equal(100, bitmap.GetDensityInRegion(9, 2, -5, 1), 6);
        }

        // The DPx bitmap's gamma as the device reports no density, then density, then none again:
        // each report ties the gamma to that device's own gamma only, so the legacy gamma set
        // before comes back (the links of earlier reports stayed and wrote the density gamma into
        // the legacy one). The persistence set through the proxy comes back the same way (the
        // link back to the device's cell copied only the range).
        [Fact]
        public void DpxDensityReportsTieTheGammaAndPersistenceToTheReportedDevicesCellsOnly()
        {
            InstrumentStateDatabase db = new InstrumentStateDatabase(null);
            DPSATracesCells traces = new DPSATracesCells(db, "traces");
            // As the DPx display's parameters do once their tree is built.
            traces.CreateDependencies();
            IDPSABitmapParameters bitmap = ((IDPSATraces)traces).BitmapTrace;
            using (db.BeginTransaction())
            {
                bitmap.SupportsDensity.Value = false;
            }
            using (db.BeginTransaction())
            {
                bitmap.ColorGamma.Value = 5;
            }
            using (db.BeginTransaction())
            {
                bitmap.SupportsDensity.Value = true;
            }
            Assert.Equal(3, bitmap.ColorGamma.Value);
            using (db.BeginTransaction())
            {
                bitmap.SupportsDensity.Value = false;
            }
            Assert.Equal(5, bitmap.ColorGamma.Value);
            using (db.BeginTransaction())
            {
                bitmap.VariableDotPersistence.Value = 20;
            }
            using (db.BeginTransaction())
            {
                bitmap.SupportsDensity.Value = true;
            }
            using (db.BeginTransaction())
            {
                bitmap.SupportsDensity.Value = false;
            }
            Assert.Equal(20, bitmap.VariableDotPersistence.Value);
        }

        // Spectrogram lines 0 to 2 requested, line 1 not supplied (the measurement leaves such
        // gaps), then the state saved and restored: lines 0 and 2 come back at their numbers and
        // line 1 stays empty (saving threw on the missing line).
        [Fact]
        public void SpectrogramSavesAndRestoresARangeWithAMissingLine()
        {
            InstrumentStateDatabase db = new InstrumentStateDatabase(null);
            SpectrogramWaveformCell lines = new SpectrogramWaveformCell(db, "lines", "spectrogram", null);
            SpectrogramLine line = new SpectrogramLine { Valid = true };
            using (lines.BeginSetRequestedRange(new TimeStamp(), new TimeStamp(), new TimeStamp(), new LineRange(0, 2)))
            {
                lines.SetRequestedLineInRange(0, line);
                lines.SetRequestedLineInRange(2, line);
            }
            StringWriter file = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(file))
            {
                db.Save(writer, SaveSubset.Result);
            }
            db.Restore(new XmlTextReader(new StringReader(file.ToString())), SaveSubset.Result);
            Assert.Equal(new[] { true, false, true }, new[] { lines.LineValid(0), lines.LineValid(1), lines.LineValid(2) });
        }

        // Video bandwidth enabled (the setting Settings > BW turns on), then File > Preset: the
        // Spectrum's VBW enable is off, as the Preset set the setting behind it (it stayed on).
        [Fact]
        public void PresetTurnsTheSpectrumsVideoBandwidthOff()
        {
            string log = ProgramRunner.Start<VbwPresetJob>();
            Assert.True(log == "vbw True;preset vbw False", log);
        }

        internal static string TiqFile
        {
            get { return Path.Combine(Path.GetTempPath(), "lancer-measurements.tiq"); }
        }

        private static readonly Dictionary<string, Lazy<string>> s_runs = new Dictionary<string, Lazy<string>>();

        /// <summary>One program start per display, shared by its result and drawing checks.</summary>
        private static string Run(string job)
        {
            lock (s_runs)
            {
                if (!s_runs.ContainsKey(job))
                {
                    s_runs[job] = new Lazy<string>(() => Start(job));
                }
            }
            return s_runs[job].Value;
        }

        private static string Start(string job)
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
            if (job == "spectrogram")
            {
                // The spectrogram exports its selected line only to a spectrum display beside it
                // (its fifth trace), so the spectrum display is added first.
                using (m_system.ISDB.BeginTransaction())
                {
                    m_system.AnalysisChains.GetAnalysisChain(analysis.ID).RequestAddMeasurementView(MeasurementViewParser.MeasurementViewIdentifier("specan", 0), false);
                }
                Wait(() => ((IAnalysisInternal)analysis).GetMeasurement("specan") != null);
            }
            IMeasurement measurement = AddAndRecall<IMeasurement>(analysis, job, MeasurementsTests.TiqFile, MeasurementsTests.Cf, 2e6);
            // The time displays analyse at the measurement frequency (their Freq & BW setting).
            using (m_system.ISDB.BeginTransaction())
            {
                ((ILancerAnalysisParameters)analysis.SystemParameters).MeasurementFrequency.Value = MeasurementsTests.Cf;
            }
            // Until the recalled record's re-analysis is over, the displays may still show records
            // acquired before the recall (the scope runs from start-up when one is connected).
            Wait(() => !analysis.SystemParameters.Reanalysing.Value);
            switch (job)
            {
                case "specan":
                    IWaveformResult trace = ((ISpectrumAnalyzerMeasurement)measurement).Results.Trace1;
                    if (Wait(() => Whole(trace)))
                    {
                        WaveformPoint peak = Peak(trace);
                        Log("spectrum;peak=" + Math.Round(peak.x / 1e3 - MeasurementsTests.Cf / 1e3) + ";dBm=" + Math.Round(peak.yMaximum));
                        // The highest pixel of the trace the plot draws.
                        PointF top = Drawn(job, TraceInk(p => p.Trace1)).OrderBy(p => p.Y).LastOrDefault();
                        Log("drawn;peak=" + Math.Round((top.X - MeasurementsTests.Cf) / 1e5) * 100 + ";dBm=" + Math.Round(top.Y));
                    }
                    break;
                case "spectrogram":
                    ISpectrogramResults spectrogram = ((ISpectrogramMeasurement)measurement).Results;
                    IWaveformResult selected = spectrogram.SelectedLineResult;
                    IWaveformResult spectrum = ((ISpectrumAnalyzerMeasurement)((IAnalysisInternal)analysis).GetMeasurement("specan")).Results.Trace1;
                    // Lines of earlier settings may still be selected: the line is read once it equals the spectrum.
                    if (Wait(() => spectrogram.Trace.RangeOfLines.Range > 0 && selected.Count > 0 && Enumerable.Range(0, selected.Count).All(i => selected[i].yMaximum < Constants.InvalidValue)
                        && spectrum.Count > 0 && Peak(selected).x == Peak(spectrum).x && Math.Abs(Peak(selected).yMaximum - Peak(spectrum).yMaximum) < 0.5))
                    {
                        WaveformPoint peak = Peak(spectrogram.SelectedLineResult);
                        Log("spectrogram;lines>0;peak=" + Math.Round(peak.x / 1e3 - MeasurementsTests.Cf / 1e3) + ";dBm=" + Math.Round(peak.yMaximum));
                        Log(DrawnLines(job, spectrogram.Trace));
                    }
                    break;
                case "magVsTime":
                    LogFlat(job, ((IMagnitudeVsTimeMeasurement)measurement).Results.Trace1);
                    LogDrawnLevel(job, 1);
                    break;
                case "timeoverview":
                    LogFlat(job, ((ITimeOverviewMeasurement)measurement).Results.PowerTrace);
                    LogDrawnLevel(job, 1);
                    // Spectrum Length picked while the spectrum time is the analysis time (Common): the
                    // "Using Analysis Time" label stands where the hidden entry stood.
                    using (m_system.ISDB.BeginTransaction())
                    {
                        ((ILancerAnalysisParameters)analysis.SystemParameters).AnalysisTiming.SpectrumMode.Value = SpectrumAnalysisTimeMode.Common;
                        ((ITimeOverviewMeasurement)measurement).Parameters.ControlParameter.Value = OverviewControl.SpectrumLength;
                    }
                    Log(Wait(() => (bool)HISubsystem.MainWindow.Invoke((Func<bool>)(() => HISubsystem.MainWindow.MdiChildren.OfType<RSAView>()
                        .First(v => v.MeasurementInformation.MeasurementIdentifier == job).Controls.Find("labelLockedToAnalysisTime", true).Single().Visible)), 10)
                        ? "spectrum length;Using Analysis Time" : "spectrum length;blank");
                    break;
                case "frequencyVsTime":
                    IWaveformResult frequency = ((ISignalVsTimeMeasurement)measurement).Results.ResultTrace;
                    double[] f = new double[0];
                    if (Wait(() => (f = Array.ConvertAll(Enumerable.Range(0, frequency.Count).ToArray(), i => (double)frequency[i].yMaximum)).Length > 0 && f.Max() < Constants.InvalidValue))
                    {
                        Log("frequencyVsTime;mean=" + Math.Round(f.Average() / 1e3));
                        Autoscale(((ISignalVsTimeMeasurement)measurement).Parameters);
                        LogDrawnLevel(job, 1e3);
                    }
                    break;
                case "phaseVsTime":
                    IWaveformResult phase = ((IPhaseVsTimeMeasurement)measurement).Results.ResultTrace;
                    if (Wait(() => phase.Count > 1 && Whole(phase)))
                    {
                        // Degrees or radians per cycle, whichever the trace is in; steps taken modulo a cycle.
                        double cycle = phase.YUnits.ToString().IndexOf("rad", StringComparison.OrdinalIgnoreCase) >= 0 ? 2 * Math.PI : 360;
                        double step = phase[1].yMaximum - phase[0].yMaximum;
                        step -= cycle * Math.Floor(step / cycle + 0.5);
                        Log("phaseVsTime;cycles/s=" + Math.Round(step / cycle / (phase[1].x - phase[0].x) / 1e3));
                        Autoscale(((IPhaseVsTimeMeasurement)measurement).Parameters);
                        // The trace reaches over the plot's width (columns of the trace's ink).
                        List<PointF> drawn = Drawn(job, TraceInk(p => p.Trace1));
                        int columns = drawn.Select(p => p.X).Distinct().Count();
                        Log(columns > 700 ? "drawn;across" : "drawn;columns=" + columns);
                    }
                    break;
                case "iqVsTime":
                    IIQVsTimeResults iq = ((IIQVsTimeMeasurement)measurement).Results;
                    if (Wait(() => iq.ITrace.Count > 10 && iq.QTrace.Count == iq.ITrace.Count && Enumerable.Range(0, iq.ITrace.Count).All(i => iq.ITrace[i].yMaximum < Constants.InvalidValue && iq.QTrace[i].yMaximum < Constants.InvalidValue)))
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
                        Autoscale(((IIQVsTimeMeasurement)measurement).Parameters);
                        Log("drawn" + (Drawn(job, TraceInk(p => p.Trace1)).Count > 0 ? ";I" : "") + (Drawn(job, TraceInk(p => p.Trace2)).Count > 0 ? ";Q" : ""));
                        // Max trace points "Never decimate", as the display's panel sets it, and an analysis
                        // offset of 1 ms that marks the traces made on it: their last point lies n - 1 of the
                        // window's n sample periods after the first.
                        using (m_system.ISDB.BeginTransaction())
                        {
                            ((ILancerAnalysisParameters)analysis.SystemParameters).AnalysisTiming.Offset.Value = 1e-3;
                            ((IIQVsTimeMeasurement)measurement).Parameters.MaximumTracePoints.Value = Zalrotor.RF.Lancer.GPAnalogDemod.MaxTracePoints.NoLimit;
                        }
                        if (Wait(() => Whole(iq.ITrace) && Whole(iq.QTrace) && Math.Abs(iq.ITrace[0].x - 1e-3) < 1e-6))
                        {
                            int n = iq.ITrace.Count;
                            double length = ((ILancerAnalysisParameters)analysis.SystemParameters).AnalysisTiming.LengthActual.Value;
                            Log("never decimated;periods=" + Math.Round((iq.ITrace[n - 1].x - iq.ITrace[0].x) / length * n - (n - 1), 2));
                        }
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
                        Log(DrawnLines(job, overview.SpectrogramResult));
                    }
                    break;
            }
        }

        /// <summary>Presses the display's Autoscale (its vertical autoscale), then lets the plot repaint.</summary>
        private void Autoscale(ISignalVsTimeParameters parameters)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                parameters.VerticalAutoScale.Value = true;
            }
            Thread.Sleep(1000);
        }

        /// <summary>Logs the median level (world y, in units of unit) the plot draws its first trace at.</summary>
        private void LogDrawnLevel(string job, double unit)
        {
            double[] y = Drawn(job, TraceInk(p => p.Trace1)).Select(p => (double)p.Y).OrderBy(v => v).ToArray();
            Log(y.Length == 0 ? "drawn;nothing" : "drawn;" + (unit == 1 ? "dBm=" : "kHz=") + Math.Round(y[y.Length / 2] / unit / (unit == 1 ? 1 : 100)) * (unit == 1 ? 1 : 100));
        }

        /// <summary>
        /// The lines the plot's spectrogram renderer draws (its strips) and the offset of its
        /// hottest column: the colour index of each pixel in the renderer's gradient, summed down the strips.
        /// </summary>
        internal static string DrawnLines(string job, ISpectrogramResult result)
        {
            Thread.Sleep(1000);
            return (string)HISubsystem.MainWindow.Invoke((Func<string>)delegate
            {
                object renderer = Field(PlotOf(job), "spectrogramRenderer");
                Color[] colors = (Color[])Field(renderer, "m_colors");
                Array strips = (Array)Field(renderer, "strips");
                int lines = 0;
                double[] heat = null;
                foreach (object strip in strips)
                {
                    if (!(bool)strip.GetType().GetProperty("Valid").GetValue(strip))
                    {
                        continue;
                    }
                    lines++;
                    Bitmap row = (Bitmap)strip.GetType().GetProperty("Bitmap").GetValue(strip);
                    heat = heat ?? new double[row.Width];
                    for (int c = 0; c < row.Width; c++)
                    {
                        // The gradient's colour nearest the pixel's.
                        Color px = row.GetPixel(c, 0);
                        int[] distance = Array.ConvertAll(colors, k => Math.Abs(k.R - px.R) + Math.Abs(k.G - px.G) + Math.Abs(k.B - px.B));
                        heat[c] += Array.IndexOf(distance, distance.Min());
                    }
                }
                if (lines == 0)
                {
                    return "drawn;no lines";
                }
                int hottest = Array.IndexOf(heat, heat.Max());
                SpectrogramLine line = result.GetLine(result.RangeOfLines.First);
                return "drawn;lines>0;peak=" + Math.Round(line.XValue(hottest * (SpectrogramLine.Length - 1) / (heat.Length - 1)) / 1e5 - MeasurementsTests.Cf / 1e5) * 100;
            });
        }

        private static object Field(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo f = t.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (f != null)
                {
                    return f.GetValue(o);
                }
            }
            return null;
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

    /// <summary>The Time Overview and Spectrum displays as Setup > Displays adds them: the values their readouts show.</summary>
    public class ReadoutJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            Add<IMeasurement>(analysis, "timeoverview");
            Add<IMeasurement>(analysis, "specan");
            foreach (string readout in new[] { "timeoverview tecTOG", "timeoverview tecDBPerDiv", "specan tecRBW" })
            {
                string[] view = readout.Split(' ');
                string shown = null;
                Wait(() => (shown = (string)HISubsystem.MainWindow.Invoke((Func<string>)(() =>
                {
                    Control tec = HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().First(v => v.MeasurementInformation.MeasurementIdentifier == view[0]).Controls.Find(view[1], true).Single();
                    NumericEntryControl entry = tec.Controls.OfType<NumericEntryControl>().Single();
                    return entry.Visible ? entry.Text : string.Empty;
                }))) != string.Empty);
                Log(readout + " " + shown);
            }
        }
    }

    /// <summary>
    /// Setup > Displays Spectrum, its VBW enabled, File > Preset: logs the VBW enable of the Spectrum's
    /// settings, which the analysis keeps while the Preset leaves no display open.
    /// </summary>
    public class VbwPresetJob : ReopenDrawJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Open();
            ISpectrumAnalyzerParameters spectrum = ((ISpectrumAnalyzerMeasurement)((IAnalysisInternal)analysis).GetMeasurement("specan")).Parameters;
            using (m_system.ISDB.BeginTransaction())
            {
                spectrum.VideoBandwidthEnable.Value = true;
            }
            Log("vbw " + spectrum.VideoBandwidthEnable.Value);
            HISubsystem.MainWindow.EndInvoke(Click("menuFilePreset_Click"));
            Log("preset vbw " + spectrum.VideoBandwidthEnable.Value);
        }
    }

    /// <summary>The Spectrogram on a recalled record too short for its RBW: the message its plot writes.</summary>
    public class RbwStatusJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            ClientContext.Replace((ClientContext)HISubsystem.MainWindow.Invoke((Func<ClientContext>)(() => ClientContext.ClientID)));
            AddAndRecall<ISpectrogramMeasurement>(analysis, "spectrogram", Argument, MeasurementsTests.Cf, 5e6);
            // The messages the plot writes at its top left.
            Func<string> shown = () => (string)HISubsystem.MainWindow.Invoke((Func<string>)(() =>
            {
                object renderer = typeof(SpectrogramPlot).GetField("statusRenderer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(PlotOf("spectrogram"));
                IFilteredStatusConditions conditions = (IFilteredStatusConditions)typeof(StatusRenderer).GetField("m_conditions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(renderer);
                return string.Join("|", conditions.CurrentConditions.Select(c => c.Message));
            }));
            string message = null;
            Wait(() => (message = shown().Split('|').FirstOrDefault(m => m.StartsWith("RBW increased"))) != null);
            Log(message);
        }
    }

    /// <summary>
    /// The Spectrum at 16.5 MHz, 12 MHz (RBW Auto) while it runs, then RBW 30k entered in Settings > BW:
    /// the -20 dB width of the lobe the plot draws at the tone, at Auto and (in quarters of it) at 30 kHz.
    /// </summary>
    public class RbwLobeJob : SpectrumEntryJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Start(analysis, "16.5 MHz", "12 MHz");
            double min = 0, max = 0, auto = 0, narrow = 0;
            Wait(() => { m_trace.GetXRange(out min, out max); return Whole(m_trace) && Math.Abs(max - min - 12e6) < 1e3 && (auto = LobeWidth()) > 200; });
            Log("auto " + Math.Round(auto / 100) * 100 + " kHz");
            Click("menuSetupSettings_Click");
            Control bw = null;
            Wait(() => (bw = (Control)HISubsystem.MainWindow.Invoke((Func<Control>)(() => DataJobsTests.Find(HISubsystem.MainWindow, typeof(SpectrumBWControl))))) != null);
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                NumericEntryControl rbw = WindowPanelTests.Field<NumericEntryControl>(bw, "necRBW");
                rbw.Text = "30k";
                typeof(NumericEntryControl).GetMethod("Commit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(rbw, null);
            });
            Wait(() => (narrow = LobeWidth()) < auto * 0.4);
            Log("30 kHz " + Math.Round(narrow / auto * 4) + "/4");
        }

        /// <summary>The -20 dB width (kHz) of the lobe the plot draws at its highest point.</summary>
        private double LobeWidth()
        {
            List<PointF> drawn = Drawn("specan", TraceInk(p => p.Trace1));
            PointF top = drawn.OrderBy(p => p.Y).LastOrDefault();
            float[] lobe = drawn.Where(p => p.Y >= top.Y - 20 && Math.Abs(p.X - top.X) < 1e6).Select(p => p.X).ToArray();
            return lobe.Length == 0 ? 0 : (lobe.Max() - lobe.Min()) / 1e3;
        }
    }

    /// <summary>
    /// Recalls the two tones into the Spectrum display and works the markers from the window's marker
    /// toolbar; then changes span, RBW and detector. With "scope", only the markers, on the scope's tones.
    /// </summary>
    public class MarkersJob : ProgramRunner
    {
        private ILancerAnalysisParameters m_parameters;
        private IWaveformResult m_trace;

        protected override void Job(IAnalysis analysis)
        {
            ClientContext.Replace((ClientContext)HISubsystem.MainWindow.Invoke((Func<ClientContext>)(() => ClientContext.ClientID)));
            bool scope = Argument == "scope";
            ISpectrumAnalyzerMeasurement spectrum = scope ? Add<ISpectrumAnalyzerMeasurement>(analysis, "specan")
                : AddAndRecall<ISpectrumAnalyzerMeasurement>(analysis, "specan", MeasurementsTests.TiqFile, MeasurementsTests.Cf, 4e6);
            m_parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            m_trace = spectrum.Results.Trace1;
            IMarkers markers = m_parameters.Markers;
            // As Marker Setup sets them: peaks above -60 dBm, on a +peak trace. The scope's tones have
            // no noise: the default peak settings and +/-peak detector, several FFT bins to a trace point.
            Set(() =>
            {
                m_parameters.MeasurementFrequency.Value = MeasurementsTests.Cf;
                if (scope)
                {
                    m_parameters.SpectrumSpan.Value = 10e6;
                    spectrum.Parameters.ResolutionBandwidthMode.Value = false;
                    spectrum.Parameters.ResolutionBandwidth.Value = 10e3;
                    return;
                }
                markers.PeakThreshold.Value = -60;
                spectrum.Parameters.Traces.Trace1.Detection.Value = TraceDetection.PositivePeak;
            });
            if (!Wait(() => !m_parameters.Reanalysing.Value && Whole(m_trace) && !m_trace.MinMax && (!scope || m_trace[0].x < 15.1e6)))
            {
                return;
            }
            MarkerBar bar = null;
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                bar = (MarkerBar)DataJobsTests.Find(HISubsystem.MainWindow, typeof(MarkerBar));
                HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().First(v => v.MeasurementInformation.MeasurementIdentifier == "specan").Activate();
            });
            Bar(bar.PeakSearch);
            LogMarker("peak", markers.ReferenceMarker);
            Bar(bar.NextPeakLeft);
            LogMarker("left", markers.ReferenceMarker);
            Bar(bar.NextPeakRight);
            LogMarker("right", markers.ReferenceMarker);
            if (scope)
            {
                return;
            }
            // Delta mode, a second marker on the weaker tone.
            Set(() => markers.Mode.Value = MarkerMode.Delta);
            Bar(markers.EnableNextMarker);
            Bar(bar.PeakSearch);
            Bar(bar.NextPeakLeft);
            IMeasurementMarkerParameter m1 = markers.ActiveMarker.GetMeasurementMarker("specan");
            Log("delta=" + Math.Round(m1.X[MarkerX.Frequency].DeltaXValue / 1e3) + ";dB=" + Math.Round(m1.DeltaYValue));
            Bar(bar.MarkerToCenter);
            // The centre moves to the marker at 19 MHz (to within a trace point).
            if (Wait(() => Math.Abs(m_parameters.SpectrumCenterFrequency.Value - 19e6) < 0.1e6))
            {
                Log("center=marker");
            }
            // The span and the RBW on the -10 dBm tone (a centre on the frequency step grid), then
            // the detector on the noise: several FFT bins to a trace point (4 MHz span, 3 kHz RBW).
            Set(() =>
            {
                m_parameters.MeasurementFrequency.Value = 20.4e6;
                m_parameters.SpectrumSpan.Value = 1e6;
            });
            double min = 0, max = 0;
            if (Wait(() => { m_trace.GetXRange(out min, out max); return Whole(m_trace) && Math.Abs(max - min - 1e6) < 1e3; }))
            {
                Log("span=" + Math.Round((max - min) / 1e3));
            }
            foreach (double rbw in new[] { 10e3, 100e3 })
            {
                Set(() =>
                {
                    spectrum.Parameters.ResolutionBandwidthMode.Value = false;
                    spectrum.Parameters.ResolutionBandwidth.Value = rbw;
                });
                double width = 0;
                Wait(() => Whole(m_trace) && (width = Width()) > rbw * 0.6 && width < rbw * 1.6);
                Log("rbw=" + rbw / 1e3 + (width > rbw * 0.6 && width < rbw * 1.6 ? " fits" : " width " + width));
            }
            Set(() =>
            {
                m_parameters.MeasurementFrequency.Value = MeasurementsTests.Cf;
                m_parameters.SpectrumSpan.Value = 4e6;
                spectrum.Parameters.ResolutionBandwidth.Value = 3e3;
                spectrum.Parameters.Traces.Trace1.Detection.Value = TraceDetection.NegativePeak;
            });
            Wait(() => { m_trace.GetXRange(out min, out max); return Whole(m_trace) && max - min > 3.9e6; });
            double negative = NoiseMean(), positive = 0;
            Set(() => spectrum.Parameters.Traces.Trace1.Detection.Value = TraceDetection.PositivePeak);
            for (int k = 0; k < 10 && (positive = NoiseMean()) <= negative + 2; k++) { }
            Log(positive > negative + 2 ? "-peak below +peak" : "+peak " + positive + " -peak " + negative);
            // M1 off the tones, 1.5 MHz below the centre, then the plot's right-click Marker to peak.
            Set(() => markers.ActiveMarker.GetMeasurementMarker("specan").X[MarkerX.Frequency].SetValue(MeasurementsTests.Cf - 1.5e6));
            Bar(() => ((ToolStripMenuItem)typeof(Plot).GetField("tsmiMarkerToPeak", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(PlotOf("specan"))).PerformClick());
            LogMarker("to peak", markers.ActiveMarker);
            // M1 dragged with the mouse from that tone to the -30 dBm tone's side, the last moves near
            // it: the marker lands on that tone's peak and stays there.
            Plot plot = PlotOf("specan");
            CoordinateTransform ct = (CoordinateTransform)typeof(Plot).GetField("transform", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(plot);
            System.Reflection.MethodInfo wndProc = typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Action<int, double> mouse = (message, f) => Bar(() => wndProc.Invoke(plot, new object[] { Message.Create(plot.Handle, message, (IntPtr)1,
                (IntPtr)((ct.MapWorldYToClientY(-10) << 16) | ct.MapWorldXToClientX(MeasurementsTests.Cf + f))) }));
            mouse(0x201, 0.5e6);
            foreach (double f in new[] { 0.3e6, 0, -0.3e6, -0.6e6, -0.9e6, -0.92e6, -0.95e6 })
            {
                mouse(0x200, f);
            }
            mouse(0x202, -0.95e6);
            LogMarker("dragged", markers.ActiveMarker);
        }

        private void Set(Action change)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                change();
            }
        }

        /// <summary>Runs a marker toolbar action on the window's thread, then lets the marker settle.</summary>
        internal static void Bar(Action action)
        {
            HISubsystem.MainWindow.Invoke(action);
            Thread.Sleep(300);
        }

        private void LogMarker(string name, IMarkerParameter marker)
        {
            IMeasurementMarkerParameter m = marker.GetMeasurementMarker("specan");
            Log(name + "=" + Math.Round(m.X[MarkerX.Frequency].XValue / 1e3 - MeasurementsTests.Cf / 1e3) + ";dBm=" + Math.Round(m.YValue));
        }

        /// <summary>The tone's -3 dB width (Hz).</summary>
        private double Width()
        {
            WaveformPoint[] p = Enumerable.Range(0, m_trace.Count).Select(i => m_trace[i]).ToArray();
            float top = p.Max(x => x.yMaximum);
            return p.Count(x => x.yMaximum >= top - 3) * (p[p.Length - 1].x - p[0].x) / (p.Length - 1);
        }

        /// <summary>The mean of the trace more than 250 kHz from either tone, once the trace is whole again.</summary>
        private double NoiseMean()
        {
            Thread.Sleep(500);
            if (!Wait(() => Whole(m_trace))) return 0;
            return Enumerable.Range(0, m_trace.Count).Select(i => m_trace[i]).Where(x => Math.Abs(x.x - 20.5e6) > 250e3 && Math.Abs(x.x - 19e6) > 250e3).Average(x => x.yMaximum);
        }
    }

    /// <summary>
    /// File > Application Presets > Spectrogram (a 40 MHz acquisition), the Spectrum's CF and Span
    /// entries at 15 MHz, the Spectrogram closed and ticked again in Setup > Displays: both displays
    /// take their band from the wider acquisition. Logs where each plot draws the strongest tone and
    /// where the marker bar's Peak puts the marker; then, at 10 MHz around 20 MHz, where its next peak
    /// right and left put it, and at 1 MHz around 23.5 MHz where Peak does.
    /// </summary>
    public class SpanBelowAcquisitionJob : WindowJob
    {
        protected override void Job(IAnalysis analysis)
        {
            AppPreset("Spectrogram");
            Control axis = null;
            Wait(() => (axis = OnWindow(() => HISubsystem.MainWindow.MdiChildren.Select(v => DataJobsTests.Find(v, typeof(SpectrumFrequencyAxisControl))).FirstOrDefault(c => c != null))) != null);
            OnWindow(() => NarrowSpanJob.Enter(axis, "tecCenter", "15 MHz") + NarrowSpanJob.Enter(axis, "tecSpan", "15 MHz"));
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().Single(v => v.MeasurementInformation.MeasurementIdentifier == "spectrogram").Close()));
            Wait(() => Views(analysis).Length == 1);
            Click("menuSetupDisplays_Click");
            Answer(f => f is SelectDisplaysForm, f =>
            {
                CheckedListBox list = f.Controls.OfType<CheckedListBox>().Single();
                list.SetItemChecked(list.Items.IndexOf("Spectrogram"), true);
                Press(f, "OK");
            });
            Wait(() => Views(analysis).Length == 2);
            IWaveformResult trace = ((ISpectrumAnalyzerMeasurement)((IAnalysisInternal)analysis).GetMeasurement("specan")).Results.Trace1;
            ISpectrogramResult lines = ((ISpectrogramMeasurement)((IAnalysisInternal)analysis).GetMeasurement("spectrogram")).Results.Trace;
            double min = 0, max = 0;
            Wait(() => { trace.GetXRange(out min, out max); return Whole(trace) && Math.Abs(max - min - 15e6) < 1e3 && lines.RangeOfLines.Range > 0; });
            PointF top = Drawn("specan", TraceInk(p => p.Trace1)).OrderBy(p => p.Y).LastOrDefault();
            Log("spectrum drawn=" + Math.Round(top.X / 1e5) / 10);
            Log("spectrogram " + MeasurementsJob.DrawnLines("spectrogram", lines));
            MarkerBar bar = null;
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                bar = (MarkerBar)DataJobsTests.Find(HISubsystem.MainWindow, typeof(MarkerBar));
                HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().First(v => v.MeasurementInformation.MeasurementIdentifier == "specan").Activate();
                bar.PeakSearch();
            });
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            IMeasurementMarkerParameter marker = parameters.Markers.ReferenceMarker.GetMeasurementMarker("specan");
            Func<string> at = () => (Math.Round(marker.X[MarkerX.Frequency].XValue / 1e5) / 10).ToString();
            Log("marker=" + at());
            // Run stopped, each entry re-analyses the last acquisition: a trace that stays as the marker bar reads it.
            Click("menuRunRun_Click");
            Wait(() => !parameters.Run.Value);
            OnWindow(() => NarrowSpanJob.Enter(axis, "tecCenter", "20 MHz") + NarrowSpanJob.Enter(axis, "tecSpan", "10 MHz"));
            Wait(() => { trace.GetXRange(out min, out max); return Whole(trace) && Math.Abs(max - min - 10e6) < 1e3; });
            // Peak, then a next peak: where the marker lands, "peak" there if on a peak of the trace's upper edge
            // (the readout is the trace's maximum there, and no neighbour is higher).
            Func<Action, string> next = step =>
            {
                MarkersJob.Bar(bar.PeakSearch);
                MarkersJob.Bar(step);
                int i = trace.GetValue().GetIndexOfClosestPoint(marker.X[MarkerX.Frequency].XValue);
                float y = trace[i].yMaximum;
                return (Math.Abs(marker.YValue - y) < 0.01 && trace[i - 1].yMaximum <= y && trace[i + 1].yMaximum <= y ? "peak " : marker.YValue + " dBm ") + at();
            };
            Log("right=" + next(bar.NextPeakRight) + ";left=" + next(bar.NextPeakLeft));
            using (m_system.ISDB.BeginTransaction())
            {
                parameters.Markers.PeakThreshold.Value = -60;
            }
            Log("right=" + next(bar.NextPeakRight) + ";left=" + next(bar.NextPeakLeft));
            OnWindow(() => NarrowSpanJob.Enter(axis, "tecCenter", "23.5 MHz") + NarrowSpanJob.Enter(axis, "tecSpan", "1 MHz"));
            Wait(() => { trace.GetXRange(out min, out max); return Whole(trace) && Math.Abs(max - min - 1e6) < 1e3; });
            MarkersJob.Bar(bar.PeakSearch);
            Log("1 MHz marker=" + at());
        }
    }
}
