using System;
using Xunit;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class AnalogDemodTests
    {
        const double Fs = 1e6;
        const int N = 10000;                                                   // 10 ms: ten periods of the 1 kHz modulation

        /// <summary>A 0.1 V peak carrier at offset Hz; amplitude 1 + am*cos, phase 2*pi*offset*t + pm(t).</summary>
        static IQArray Carrier(double offset, double am, Func<double, double> pm)
        {
            IQArray iq = new IQArray();
            iq.Count = N;
            for (int k = 0; k < N; k++)
            {
                double t = k / Fs, a = 0.1 * (1 + am * Math.Cos(2 * Math.PI * 1e3 * t)), ph = 2 * Math.PI * offset * t + pm(t);
                iq[k] = new IQ { I = (float)(a * Math.Cos(ph)), Q = (float)(a * Math.Sin(ph)) };
            }
            return iq;
        }

        static void Stats(AmFmPm dsp, FloatArray trace, out double pkPls, out double pkNeg, out double rms)
        {
            double pkPk, offset;
            dsp.GetAmFmPmResult(out pkPls, out pkNeg, out rms, out pkPk, out offset, trace, 0);
            Assert.Equal(pkPls - pkNeg, pkPk, 6);
        }

        [Fact]
        public void Am50PercentGivesPlusMinus50Percent()
        {
            using (AmFmPm dsp = new AmFmPm())
            {
                FloatArray am = new FloatArray(), depth = new FloatArray();
                int offset, bursts;
                dsp.Am(am, depth, out offset, out bursts, Carrier(20e3, 0.5, t => 0), Fs, 0, N, 1, CarrierAmpDetect.Average, 0);
                double pkPls, pkNeg, rms, total;
                Stats(dsp, am, out pkPls, out pkNeg, out rms);
                Stats(dsp, depth, out total, out _, out _);
                Assert.Equal(N, am.Count);
                Assert.InRange(pkPls, 49.5, 50.5);
                Assert.InRange(pkNeg, -50.5, -49.5);
                Assert.InRange(total, 49.5, 50.5);
                int up = 0;                                                     // upward zero crossings: one per 1 kHz period
                for (int k = 1; k < am.Count; k++) if (am[k - 1] < 0 && am[k] >= 0) up++;
                Assert.InRange(up, 9, 10);
            }
        }

        [Fact]
        public void Fm10kHzDeviationAndDetunedCarrierOffset()
        {
            using (AmFmPm dsp = new AmFmPm())
            {
                FloatArray fm = new FloatArray();
                int offset, bursts;
                double freq, phase, pkPls, pkNeg, rms;
                IQArray iq = Carrier(25e3, 0, t => 10e3 / 1e3 * Math.Sin(2 * Math.PI * 1e3 * t));  // beta = deviation / rate
                dsp.Fm(fm, out offset, out bursts, out freq, out phase, iq, (float)Fs, 0, N, -100, FreqPhaseErrDetect.AutoBoth);
                Stats(dsp, fm, out pkPls, out pkNeg, out rms);
                Assert.Equal(1, bursts);
                Assert.InRange(freq, 25e3 - 10, 25e3 + 10);
                Assert.InRange(pkPls, 9.9e3, 10.1e3);
                Assert.InRange(pkNeg, -10.1e3, -9.9e3);

                // Manual offset: the caller's value (passed in the out argument, as the measurement does) is taken out.
                freq = 20e3;
                dsp.Fm(fm, out offset, out bursts, out freq, out phase, iq, (float)Fs, 0, N, -100, FreqPhaseErrDetect.ManualBoth);
                Stats(dsp, fm, out pkPls, out pkNeg, out rms);
                Assert.Equal(20e3, freq);
                Assert.InRange(pkPls, 14.9e3, 15.1e3);
            }
        }

        [Fact]
        public void Pm1RadianPeakWrappedAndUnwrapped()
        {
            using (AmFmPm dsp = new AmFmPm())
            {
                FloatArray pm = new FloatArray();
                int offset, bursts;
                double freq, phase, pkPls, pkNeg, rms, deg = 180 / Math.PI;
                dsp.PmPiWrapped(pm, out offset, out bursts, out freq, out phase, Carrier(5e3, 0, t => 1.0 * Math.Sin(2 * Math.PI * 1e3 * t)),
                    Fs, 0, N, 0, N / Fs, 0, -100, FreqPhaseErrDetect.AutoBoth);
                Stats(dsp, pm, out pkPls, out pkNeg, out rms);
                Assert.InRange(pkPls, 0.99 * deg, 1.01 * deg);
                Assert.InRange(pkNeg, -1.01 * deg, -0.99 * deg);

                // 4 rad peak: the PM trace is wrapped to +-180 degrees.
                dsp.PmPiWrapped(pm, out offset, out bursts, out freq, out phase, Carrier(5e3, 0, t => 4.0 * Math.Sin(2 * Math.PI * 1e3 * t)),
                    Fs, 0, N, 0, N / Fs, 0, -100, FreqPhaseErrDetect.AutoBoth);
                Stats(dsp, pm, out pkPls, out pkNeg, out rms);
                Assert.InRange(pkPls, 179, 180);
                Assert.InRange(pkNeg, -180, -179);
            }
        }
    }
}
