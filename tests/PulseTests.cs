using System;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PulseAnalysis;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class PulseTests
    {
        const double Fs = 10e6, A = 0.1, PeakW = A * A / 100;     // 0.1 V peak on 50 ohm: 1e-4 W (-10 dBm)
        const int Width = 100, Period = 500, Lead = 200;          // 10 us pulses every 50 us

        /// <summary>A train of RF pulses (rectangular, or with linear edges of edge samples) on a carrier offset, with a linear chirp of slope Hz/s inside each pulse.</summary>
        static IQArray Train(int pulses, int edge, double offset, double slope, Func<int, double> amplitude)
        {
            IQArray iq = new IQArray();
            iq.Count = Lead + pulses * Period;
            for (int k = 0; k < iq.Count; k++)
            {
                int i = (k - Lead) / Period, j = (k - Lead) % Period;
                double a = k < Lead || j >= Width + edge ? 0 : edge == 0 ? amplitude(i) : amplitude(i) * Math.Min(1, Math.Min((j + 0.5) / edge, (Width + edge - j - 0.5) / edge));
                double t = k / Fs, tc = (j - (Width + edge) / 2.0) / Fs, ph = 2 * Math.PI * (offset * t + slope * tc * tc / 2);
                iq[k] = new IQ { I = (float)(a * Math.Cos(ph)), Q = (float)(a * Math.Sin(ph)) };
            }
            return iq;
        }

        /// <summary>Runs the pulse DSP over one record as the pulse measurement does and fills its result cells.</summary>
        static PulseTrainResultsCell Analyze(IQArray iq, bool chirp, out SinglePulseResultsArrayCell pulses)
        {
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
                dsp.SetHighLevelRatio(0.9f);
                dsp.SetLowLevelRatio(0.1f);
                dsp.SetMaxReferenceMode(PulseReferenceMode.AVERAGE);
                dsp.SetPhaseFreqTimings(0.5f, 0, 0, 0.8f, false);
                dsp.SetImpulseResponseTimings(0.5f, 0, 0, 1, false);
                dsp.NewAcquisition(TimeStamp.Invalid, true);
                int offset = dsp.MinOffset();
                dsp.SetAnalysisWindow(offset, iq.Count - 2 * offset);
                Assert.Equal(DSPLErrorCode.DSPLSuccess, dsp.AnalyzeIQData(iq, 0));
                long next;
                int samples, start, length;
                Assert.Equal(Pls_Demodulation.NextFragmentStatus.InsufficientData, dsp.GetNextParameters(out next, out samples, out start, out length, iq.Count));
                dsp.FinishAnalysis(0);
                FloatArray intensity;
                UIntArray index;
                pulses.GetIntensityVector(0, out intensity, out index);
                dsp.GetIntensityVector(intensity, index);
                pulses.IntensityVectorComplete(0, 0, iq.Count - 1, offset, iq.Count - offset - 1);
                int n = dsp.CumulativeNumberOfPulses;
                pulses.SetNumberValidPulses(n);
                for (int i = 0; i < n; i++)
                {
                    pulses.AddElement();
                    PulseDetails details = new PulseDetails();
                    PulseScalars scalars = new PulseScalars();
                    dsp.GetSinglePulseResults(i, 0, ref details, ref scalars);
                    pulses.SetDetails(i, details, 0, 1 / Fs, 0, true);
                    pulses.SetScalars(i, scalars, AcquisitionTimeSpan.InvalidTimeSpan, true);
                }
                dsp.SetTrainPulseResults(train, AcquisitionTimeSpan.InvalidTimeSpan);
            }
            return train;
        }

        static double Result(SinglePulseResultsArrayCell pulses, PulseResultType type, int i)
        {
            IScalarResult r = pulses.GetResult(type, i);
            Assert.Equal(ResultStatus.ValidComplete, r.Status);
            return r.Value;
        }

        [Fact]
        public void ResultsTableHasOneRowPerPulseWithWidthPeriodDutyAndPowers()
        {
            SinglePulseResultsArrayCell pulses;
            PulseTrainResultsCell train = Analyze(Train(8, 0, 100e3, 0, i => A), false, out pulses);
            Assert.Equal(8, pulses.Count);
            for (int i = 0; i < 8; i++)
            {
                Assert.Equal(10e-6, Result(pulses, PulseResultType.Width, i), 9);
                Assert.Equal(PeakW, Result(pulses, PulseResultType.PkPower, i), 7);
                Assert.Equal(PeakW, Result(pulses, PulseResultType.AvgON, i), 7);
                if (i < 7)
                {
                    Assert.Equal(50e-6, Result(pulses, PulseResultType.RepInt, i), 9);
                    Assert.Equal(20e3, Result(pulses, PulseResultType.RepRate, i), 0);
                    Assert.Equal(20, Result(pulses, PulseResultType.DutyPct, i), 2);
                    Assert.Equal(0.2, Result(pulses, PulseResultType.DutyRatio, i), 4);
                    Assert.Equal(0.2 * PeakW, Result(pulses, PulseResultType.AvgTx, i), 8);
                }
                Assert.Equal((Lead - 0.5 + i * Period) / Fs, Result(pulses, PulseResultType.Time, i), 9);
            }
            Assert.NotEqual(ResultStatus.ValidComplete, pulses.GetResult(PulseResultType.RepInt, 7).Status);
            Assert.Equal(100e3, train.FrequencyError.Value, 0);
            Assert.Equal(8, train.CumulativeNofPulses.Value);
        }

        [Fact]
        public void PulseTraceShowsTheEnvelopeWithItsRiseAndFallTimes()
        {
            SinglePulseResultsArrayCell pulses;
            Analyze(Train(4, 20, 0, 0, i => A), false, out pulses);
            Assert.Equal(4, pulses.Count);
            // linear 20-sample edges in amplitude: 10% to 90% takes 16 samples
            Assert.InRange(Result(pulses, PulseResultType.Rise, 2), 1.55e-6, 1.65e-6);
            Assert.InRange(Result(pulses, PulseResultType.Fall, 2), 1.55e-6, 1.65e-6);
            Assert.Equal(10e-6, Result(pulses, PulseResultType.Width, 2), 7);
            ExplicitXWaveform trace = new ExplicitXWaveform();
            Assert.Equal(PulseValueStatus.Valid, pulses.GetIntensityWaveform(PulseResultType.Rise, 2, trace));
            float min, max;
            trace.GetYRange(out min, out max);
            Assert.Equal(PeakW, max, 7);
            double x0, x1;
            trace.GetXRange(out x0, out x1);
            double rise = (Lead + 2 * Period) / Fs, fall = rise + 12e-6;
            Assert.InRange(x0, rise - 4e-6, rise);
            Assert.InRange(x1, fall, fall + 4e-6);
        }

        [Fact]
        public void StatisticsGiveTheTrendAndItsFft()
        {
            // peak amplitude repeats every 4 pulses: the trend's FFT peaks at a quarter of the repetition rate
            SinglePulseResultsArrayCell pulses;
            PulseTrainResultsCell train = Analyze(Train(16, 0, 0, 0, i => A * (1 + 0.2 * Math.Sin(Math.PI * i / 2))), false, out pulses);
            double[] trend = new double[16];
            for (int i = 0; i < 16; i++)
            {
                trend[i] = Result(pulses, PulseResultType.PkPower, i);
            }
            Assert.Equal(PeakW * 1.44, train.GetResult(PulseResultType.PkPower, StatisticsType.Max).GetValue(UnitsType.W), 7);
            Assert.Equal(PeakW * 0.64, train.GetResult(PulseResultType.PkPower, StatisticsType.Min).GetValue(UnitsType.W), 7);
            Assert.Equal(PeakW * 1.02, train.GetResult(PulseResultType.PkPower, StatisticsType.Avg).GetValue(UnitsType.W), 7);
            ImplicitXWaveform fft = new ImplicitXWaveform();
            double xStart, xLength;
            Assert.Equal(FFTTraceResultStatus.OK, train.GetFFTTraceResult(PulseResultType.PkPower, fft, out xStart, out xLength));
            int peak = 0;
            for (int k = 1; k < fft.Count; k++)
            {
                if (fft[k].yMaximum > fft[peak].yMaximum) peak = k;
            }
            double x0, x1;
            fft.GetXRange(out x0, out x1);
            Assert.Equal(5e3, x0 + peak * (x1 - x0) / (fft.Count - 1), 0);
            Assert.Equal(0.4 * PeakW, fft[peak].yMaximum, 7);
        }

        [Fact]
        public void LinearChirpGivesItsSlopeAndCompressedSidelobes()
        {
            const double slope = 5e11;   // 5 MHz over 10 us
            SinglePulseResultsArrayCell pulses;
            PulseTrainResultsCell train = Analyze(Train(4, 0, 0, slope, i => A), true, out pulses);
            Assert.InRange(train.EstimatedChirpSlope.Value, 0.99 * slope, 1.01 * slope);
            Assert.InRange(Result(pulses, PulseResultType.FreqDev, 1), 3.7e6, 4.3e6);
            Assert.InRange(Result(pulses, PulseResultType.IPRSidelobeAmplitude, 1), -14.5, -12.5);
        }

        [Fact]
        public void WithoutOption4Or81ThePulseFactoryRegistersNothing()
        {
            LancerSystem system = new LancerSystem();
            try
            {
                Assert.False(system.Options.EnabledOptions.SoftwareOptionEnabled(4));
                Assert.False(system.Options.EnabledOptions.SoftwareOptionEnabled(81));
                MeasurementsFactory factory = new MeasurementsFactory();
                factory.Initialize(system);
                Assert.Equal("Pulse", factory.Name);
                Assert.Empty(factory.SupportedMeasurementViews);
            }
            finally
            {
                RSASystem.System = null;
            }
        }
    }
}
