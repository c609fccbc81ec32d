using System;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class DigitalDemodTests
    {
        const double Fs = 1e6, Rs = 100e3;                                     // 10 samples per symbol
        static readonly int[] Gray = { 0, 1, 3, 2 };                          // QPSK point k at 45 + 90k degrees

        static double Rrc(double t, double a)
        {
            if (Math.Abs(t) < 1e-9) return 1 - a + 4 * a / Math.PI;
            if (Math.Abs(Math.Abs(t) - 1 / (4 * a)) < 1e-9) return a / Math.Sqrt(2) * ((1 + 2 / Math.PI) * Math.Sin(Math.PI / (4 * a)) + (1 - 2 / Math.PI) * Math.Cos(Math.PI / (4 * a)));
            return (Math.Sin(Math.PI * t * (1 - a)) + 4 * a * t * Math.Cos(Math.PI * t * (1 + a))) / (Math.PI * t * (1 - 16 * a * a * t * t));
        }

        /// <summary>QPSK symbols through a root raised cosine (0.22), 0.1 V, with a carrier offset and phase.</summary>
        static IQArray Qpsk(int[] points, double offset, double phaseDeg, double noise = 0)
        {
            int sps = (int)(Fs / Rs), n = points.Length * sps;
            Random rnd = new Random(3);
            IQArray iq = new IQArray();
            iq.Count = n;
            for (int k = 0; k < n; k++)
            {
                double i = 0, q = 0;
                for (int s = Math.Max(0, k / sps - 10); s < Math.Min(points.Length, k / sps + 11); s++)
                {
                    double h = Rrc((double)(k - s * sps) / sps, 0.22), ph = Math.PI / 4 + Math.PI / 2 * points[s];
                    i += h * Math.Cos(ph);
                    q += h * Math.Sin(ph);
                }
                double rot = 2 * Math.PI * offset * k / Fs + phaseDeg * Math.PI / 180;
                iq[k] = new IQ
                {
                    I = (float)(0.1 * (i * Math.Cos(rot) - q * Math.Sin(rot)) + noise * (rnd.NextDouble() - 0.5)),
                    Q = (float)(0.1 * (i * Math.Sin(rot) + q * Math.Cos(rot)) + noise * (rnd.NextDouble() - 0.5))
                };
            }
            return iq;
        }

        static GPDemodulation Demod(GPModulationType type, double symbolRate, int symbols, int windowLength)
        {
            GPDemodulation demod = new GPDemodulation();
            demod.SetModulationType(type);
            demod.SetSamplingInterval(1 / Fs);
            demod.SetSymbolRate(symbolRate);
            demod.SetSamplesPerSymbol(4);
            demod.SetFrequencyError(GPFrequencyErrorType.Auto, 0, Fs);
            demod.SetBurstDetectionMode(GPBurstMode.Off);
            demod.SetEVMReferenceType(GPEVMNormalization.RMSSymbolMagnitude);
            demod.SetFSKFrequencyDeviation(true, 0);
            demod.SetMeasurementFilter(type == GPModulationType.FSK2 ? GPFilterType.None : GPFilterType.RootRaisedCosine, 0.22f);
            demod.SetReferenceFilter(type == GPModulationType.FSK2 ? GPFilterType.None : GPFilterType.RaisedCosine, 0.22f);
            demod.SetDefaultMap(type);
            demod.SetNofAnalysisSymbols(symbols);
            demod.SetAnalysisWindow(0, windowLength);
            return demod;
        }

        static int[] RandomPoints(int n)
        {
            Random rnd = new Random(7);
            int[] p = new int[n];
            for (int k = 0; k < n; k++) p[k] = rnd.Next(4);
            return p;
        }

        [Fact]
        public void QpskWithFrequencyAndPhaseOffsetLandsOnIdealPoints()
        {
            int[] points = RandomPoints(600);
            using (GPDemodulation demod = Demod(GPModulationType.QPSK, Rs, 500, 6000))
            {
                Assert.Equal(GPDDErrorCode.DSPLSuccess, demod.Analyze(Qpsk(points, 1500, -20)));
                GPDemodScalarResults r = new GPDemodScalarResults();
                demod.GetScalarResults(r);
                Assert.Equal(1500, r.FrequencyError, 0);                          // within 0.5 Hz
                Assert.Equal(-20 + 360 * 1500 * demod.GetSymbolOffsetSeconds(false), r.PhaseOffset, 0);   // carrier phase at the first symbol
                Assert.True(r.RmsEVM < 0.5, "rms EVM " + r.RmsEVM + " peak " + r.PeakEVM);
                Assert.True(r.Rho > 0.9999);
                Assert.Equal(500, r.DataLength);
                IQArray iq = new IQArray();
                demod.GetIQAtResultPoints(iq);
                Assert.Equal(500 * 4, iq.Count);
                for (int k = 0; k < 500; k++)                                       // every 4th point is a symbol
                {
                    IQ v = iq[4 * k];
                    Assert.True(Math.Abs(Math.Abs(v.I / r.SymbolAmplitude) - 1 / Math.Sqrt(2)) < 0.02, "I " + v.I / r.SymbolAmplitude);
                    Assert.True(Math.Abs(Math.Abs(v.Q / r.SymbolAmplitude) - 1 / Math.Sqrt(2)) < 0.02, "Q " + v.Q / r.SymbolAmplitude);
                }
                // EVM, magnitude and phase error vs time: one point per result point, ~0 at the symbols.
                FloatArray evm = new FloatArray(), mag = new FloatArray(), phase = new FloatArray();
                demod.GetEVMAtSamples(evm);
                demod.GetMagErrorAtSamples(mag);
                demod.GetPhaseErrorAtSamples(phase);
                Assert.Equal(iq.Count, evm.Count);
                for (int k = 0; k < 500; k++)
                {
                    Assert.InRange(evm[4 * k], 0, 2);
                    Assert.InRange(mag[4 * k], -2, 2);
                    Assert.InRange(phase[4 * k], -1, 1);
                }
                // The decoded symbols are the transmitted ones, from the first analysed symbol on.
                ShortArray decoded = new ShortArray();
                demod.GetDecodedSymbols(decoded);
                int first = (int)Math.Round(demod.GetSymbolOffsetSeconds(false) * Rs);
                for (int k = 0; k < decoded.Count; k++)
                {
                    Assert.Equal(Gray[points[first + k]], decoded[k]);
                }
            }
        }

        [Fact]
        public void SyncWordResolvesThePhaseAmbiguity()
        {
            int[] points = RandomPoints(300);
            ShortArray word = new ShortArray();
            word.Count = 8;
            for (int k = 0; k < 8; k++) word[k] = (short)Gray[points[150 + k]];
            using (GPDemodulation demod = Demod(GPModulationType.QPSK, Rs, 250, 3000))
            {
                demod.SetSyncWord(word);
                Assert.Equal(GPDDErrorCode.DSPLSuccess, demod.Analyze(Qpsk(points, -700, 120, 0.002)));
                GPDemodScalarResults r = new GPDemodScalarResults();
                demod.GetScalarResults(r);
                Assert.Equal(120 - 360 * 700 * demod.GetSymbolOffsetSeconds(false), r.PhaseOffset, 0);
                Assert.Equal(-700, r.FrequencyError, 0);
                Assert.True(r.RmsEVM > 0.2 && r.RmsEVM < 5, "rms EVM " + r.RmsEVM);   // the added noise
                int first = (int)Math.Round(demod.GetSymbolOffsetSeconds(false) * Rs);
                Assert.Equal(150 - first, demod.GetSyncPosition());
            }
        }

        [Fact]
        public void IQGainImbalanceAndQuadratureErrorAreMeasured()
        {
            IQArray iq = Qpsk(RandomPoints(600), 0, 0);
            double g = Math.Pow(10, 1.0 / 20), skew = 2 * Math.PI / 180;            // Q: +1 dB, 2 degrees
            for (int k = 0; k < iq.Count; k++)
            {
                IQ v = iq[k];
                iq[k] = new IQ { I = v.I, Q = (float)(g * (v.Q * Math.Cos(skew) + v.I * Math.Sin(skew))) };
            }
            using (GPDemodulation demod = Demod(GPModulationType.QPSK, Rs, 500, 6000))
            {
                Assert.Equal(GPDDErrorCode.DSPLSuccess, demod.Analyze(iq));
                GPDemodScalarResults r = new GPDemodScalarResults();
                demod.GetScalarResults(r);
                Assert.InRange(r.IQGainImbalance, 0.95, 1.05);
                Assert.InRange(Math.Abs(r.IQQuadratureError), 2.2, 2.3);             // the I axis leans by atan(g sin 2 deg) = 2.24 deg
                Assert.True(r.RmsEVM > 1);
            }
        }

        [Fact]
        public void TwoFskDeviationAndSymbols()
        {
            const double rate = 10e3, dev = 5e3, offset = 500;
            int sps = (int)(Fs / rate);
            int[] bits = RandomPoints(300);
            IQArray iq = new IQArray();
            iq.Count = bits.Length * sps;
            double ph = 0;
            for (int k = 0; k < iq.Count; k++)
            {
                ph += 2 * Math.PI * (offset + (bits[k / sps] % 2 == 1 ? dev : -dev)) / Fs;
                iq[k] = new IQ { I = (float)(0.1 * Math.Cos(ph)), Q = (float)(0.1 * Math.Sin(ph)) };
            }
            using (GPDemodulation demod = Demod(GPModulationType.FSK2, rate, 250, 250 * sps))
            {
                Assert.Equal(GPDDErrorCode.DSPLSuccess, demod.Analyze(iq));
                GPDemodScalarResults r = new GPDemodScalarResults();
                demod.GetScalarResults(r);
                Assert.Equal(dev, r.FrequencyDeviation, 0);
                Assert.Equal(offset, r.FrequencyError, 0);
                // Frequency deviation vs time: +-dev (from the carrier) at the symbols; per level statistics.
                FloatArray freq = new FloatArray(), min = new FloatArray(), max = new FloatArray(), avg = new FloatArray();
                demod.GetFrequencyAtResultPoints(freq);
                demod.GetFreqDevStat(min, max, avg);
                Assert.Equal(-dev, avg[0], 0);
                Assert.Equal(dev, avg[1], 0);
                ShortArray decoded = new ShortArray();
                demod.GetDecodedSymbols(decoded);
                int first = (int)Math.Round(demod.GetSymbolOffsetSeconds(false) * rate - 0.5);
                for (int k = 0; k < decoded.Count; k++)
                {
                    Assert.Equal(bits[first + k] % 2, decoded[k]);
                    Assert.Equal(decoded[k] == 1 ? dev : -dev, freq[4 * k], 0);
                }
            }
        }

        [Fact]
        public void WithoutTheOptionTheFactoryRegistersNothing()
        {
            LancerSystem system = new LancerSystem();
            try
            {
                Assert.False(system.Options.EnabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.GPDemod));
                MeasurementsFactory factory = new MeasurementsFactory();
                factory.Initialize(system);
                Assert.Equal("GPDD", factory.Name);
                Assert.Empty(factory.SupportedMeasurementViews);
            }
            finally
            {
                RSASystem.System = null;
            }
        }
    }
}
