/*
 * Checks the DSP wrapper classes against a synthetic complex tone of known amplitude. The tests
 * cover a stepped spectrum's peak position, level and RBW width, a zero-span power trace,
 * instantaneous frequency, CCDF statistics, and a real-to-IQ downconverter. Every test builds its
 * input with Tone or a cosine of the same Amplitude and compares the results with PowerdBm, so
 * changing Amplitude moves all expected levels together.
 */
using System;
using Xunit;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class DspTests
    {
        const double Amplitude = 0.1;                                          // peak volts
        /// <summary>
        /// The divisor 100 is twice 50 ohms and the factor 1000 turns watts into milliwatts: 0.01 /
        /// 100 * 1000 = 0.1 mW, and 10 log10(0.1) gives the level.
        /// </summary>
        static readonly double PowerdBm = 10 * Math.Log10(Amplitude * Amplitude / 100 * 1000);  // -10 dBm on 50 ohm

        static IQArray Tone(double offset, double fs, int n)
        {
            IQArray iq = new IQArray();
            iq.Count = n;
            for (int k = 0; k < n; k++)
            {
                // Every sample has magnitude Amplitude, since cos² + sin² = 1, which is why the
                // envelope-based tests expect a flat result.
                double ph = 2 * Math.PI * offset * k / fs;
                iq[k] = new IQ { I = (float)(Amplitude * Math.Cos(ph)), Q = (float)(Amplitude * Math.Sin(ph)) };
            }
            return iq;
        }

        static FloatArray Spectrum(double center, double span, double rbw, int points, double toneOffset, WindowType window, out SteppedSpectrumMCpp dsp)
        {
            const double fs = 10e6;
            dsp = new SteppedSpectrumMCpp();
            dsp.Initialize(center, span, rbw, window, points, 8e6, fs);
            // The tone holds exactly the number of samples that segment 0 asks for, so one
            // ComputeSpectrumSegment call yields the whole trace.
            IQArray iq = Tone(toneOffset, fs, dsp.GetNumberSamples(0));
            FloatArray trace = new FloatArray();
            Assert.True(dsp.ComputeSpectrumSegment(0, iq, trace));
            return trace;
        }

        [Fact]
        public void ToneGivesSpectrumPeakAtItsFrequencyAndLevel()
        {
            SteppedSpectrumMCpp dsp;
            FloatArray trace = Spectrum(1e9, 8e6, 10e3, 801, 1e6, WindowType.Kaiser, out dsp);
            int peak = 0;
            for (int j = 0; j < trace.Count; j++) if (trace[j] > trace[peak]) peak = j;
            // 801 points across the 8 MHz span give 800 steps of 10 kHz from 996 MHz. The 1 MHz
            // tone should land at index 500, which is 1.001 GHz, and the range allows one RBW
            // either way.
            double f = 1e9 - 4e6 + peak * 8e6 / 800;
            Assert.Equal(801, trace.Count);
            Assert.InRange(f, 1e9 + 1e6 - 10e3, 1e9 + 1e6 + 10e3);
            Assert.InRange(trace[peak], PowerdBm - 0.3, PowerdBm + 0.3);
        }

        [Fact]
        public void RbwFilterMinus3dBWidthMatchesRequest()
        {
            SteppedSpectrumMCpp dsp;
            FloatArray trace = Spectrum(0, 100e3, 10e3, 1001, 0, WindowType.Gaussian, out dsp);
            int above = 0;
            for (int j = 0; j < trace.Count; j++) if (trace[j] >= PowerdBm - 3) above++;
            // 1001 points over 100 kHz are 100 Hz apart, so a 10 kHz -3 dB width is about 100
            // points above the threshold, and the allowed range is 96 to 104 points.
            double width = above * 100e3 / 1000;
            Assert.InRange(dsp.ActualRBW, 9.9e3, 10.1e3);
            Assert.InRange(width, 9.6e3, 10.4e3);
        }

        [Fact]
        public void ZeroSpanOfConstantEnvelopeIsFlatAtItsPower()
        {
            AmpVsTime avt = new AmpVsTime();
            double fs;
            int precharge;
            avt.createSWZeroSpan(8e6, 10e6, 1e6, 1, out fs, out precharge);
            FloatArray result = new FloatArray();
            avt.Apply(SpanSelectMode.TDBW, result, Tone(1e3, 10e6, 4000), PowerUnit.PowerUnitIndBm);
            // Requiring more than 100 values keeps the flatness check below from passing on an
            // empty result.
            Assert.True(result.Count > 100);
            foreach (float v in result) Assert.InRange(v, PowerdBm - 0.05, PowerdBm + 0.05);
        }

        [Fact]
        public void InstantaneousFrequencyOfToneIsItsOffset()
        {
            InstantaneousVectorMeasurements ivm = new InstantaneousVectorMeasurements();
            FloatArray result = new FloatArray();
            // A negative offset checks the sign of the result. The test expects 500 values from
            // the call's last two arguments, 100 and 500, each within 1 Hz.
            ivm.Frequency(result, Tone(-250e3, 10e6, 1000), 10e6f, 100, 500);
            Assert.Equal(500, result.Count);
            foreach (float v in result) Assert.InRange(v, -250e3 - 1, -250e3 + 1);
        }

        [Fact]
        public void CcdfOfConstantEnvelopeHasNoPeakAboveAverage()
        {
            CCDFAnalyzerDSP ccdf = new CCDFAnalyzerDSP();
            int charge = 0;
            Assert.Equal(DSPLCcdfSetupReturn.DSPLSuccess, ccdf.Init(1e9, 10e6, 8e6, 8e6, ref charge));
            ccdf.Apply(Tone(1e6, 10e6, 5000));
            CCDFResultsBlk results = new CCDFResultsBlk();
            ccdf.GetCCDFResults(results);
            Assert.InRange(results.avePwr, PowerdBm - 0.01, PowerdBm + 0.01);
            // A constant envelope has its peak equal to its average, so the peak-to-average ratio
            // should be near zero and the average at PowerdBm.
            Assert.InRange(results.peak2AveRatio, 0, 0.01);
        }

        [Fact]
        public void DownconverterTurnsRealToneAtCfPlusFIntoIQToneAtF()
        {
            const double srcFs = 100e6, cf = 20e6, f = 300e3;
            DigitalIQDownconverterDSP dif = new DigitalIQDownconverterDSP();
            double destFs, precharge;
            int srcSamples;
            dif.SetParameters(cf, srcFs, 2e6, 2000, true, out destFs, out srcSamples, out precharge);
            FloatArray real = new FloatArray();
            real.Count = srcSamples;
            // This is a real cosine at 20.3 MHz sampled at 100 MHz. After mixing by cf, the IQ
            // output should hold a single tone at +300 kHz.
            for (int k = 0; k < srcSamples; k++) real[k] = (float)(Amplitude * Math.Cos(2 * Math.PI * (cf + f) * k / srcFs));
            dif.Flush();
            IQArray iq = new IQArray();
            int count;
            Assert.Equal(DSPLErrorCode.DSPLSuccess, dif.Apply(real, iq, 0, out count));
            Assert.Equal(2000, count);
            FloatArray freq = new FloatArray();
            new InstantaneousVectorMeasurements().Frequency(freq, iq, (float)destFs, 0, count);
            // Frequency is checked within 100 Hz over all 2000 outputs, and magnitude within 1% of
            // Amplitude, so the complex tone is expected to keep the real cosine's peak amplitude.
            foreach (float v in freq) Assert.InRange(v, f - 100, f + 100);
            foreach (IQ s in iq) Assert.InRange(Math.Sqrt(s.I * s.I + s.Q * s.Q), Amplitude * 0.99, Amplitude * 1.01);
        }
    }
}
