// Stands in for the IQ data path of the native DSP library DSPL: the digital downconverter that turns
// real digitizer samples into IQ (DigitalIQDownconverter), the one that re-centres and narrows an IQ
// record (DigitalSource), and the file writer for exported IQ (VSAFileWriter).
using System;
using System.IO;
using System.Text;

public static unsafe partial class DSPL
{
    /// <summary>Mixer, low-pass FIR and decimator; keeps its state between calls until Reset.</summary>
    public sealed class DdcEngine
    {
        public const double OutputRatePerSpan = 1.25;
        public const int MaxDecimation = 2048;
        public double InFs, Shift, Span;
        public int Decimation = 1;
        public float[] Taps = new float[] { 1f };
        public volatile bool Abort;
        double m_phase;
        float[] m_re = new float[0], m_im = new float[0];
        int m_held;

        /// <summary>
        /// Band of width span at shift Hz from the input centre, output at InFs / Decimation (at least 1.25 span).
        /// The decimation is a power of two, so a band cut from a wider acquisition comes out at the rate it has
        /// when acquired alone, the rate the displays are planned on (SourceProxyManager.GetSampleFreqAndSpanLimit).
        /// </summary>
        public void Setup(double inFs, double shift, double span)
        {
            InFs = inFs;
            Shift = shift;
            Span = span;
            Decimation = 1;
            while (Decimation * 2 <= Math.Min(MaxDecimation, inFs / (span * OutputRatePerSpan)))
            {
                Decimation *= 2;
            }
            double outFs = inFs / Decimation;
            // windowed sinc: cut-off at outFs/2, Blackman transition about 5.5/L of inFs over (outFs - span)
            double transition = Math.Max(outFs - span, 0.05 * outFs);
            int half = (int)Math.Min(32768, Math.Ceiling(2.75 * inFs / transition));
            Taps = LowPass(0.5 * outFs / inFs, half);
            Reset();
        }

        public int PreCharge { get { return Taps.Length / 2; } }

        public int OutputsFor(int inputs) { return (inputs - (Taps.Length - 1)) / Decimation; }

        public int InputsFor(int outputs) { return outputs * Decimation + Taps.Length - 1; }

        public void Reset()
        {
            m_phase = 0;
            m_held = 0;
            Abort = false;
        }

        /// <summary>
        /// Mixes n samples down by Shift (q null: real input, scaled by 2 for the one-sided band),
        /// filters and decimates; writes up to max outputs to oi/oq and returns their count.
        /// </summary>
        public int Process(float* i, float* q, int n, float* oi, float* oq, int max)
        {
            int total = m_held + n;
            if (m_re.Length < total)
            {
                Array.Resize(ref m_re, total);
                Array.Resize(ref m_im, total);
            }
            double step = -2 * Math.PI * Shift / InFs, gain = q == null ? 2.0 : 1.0;
            for (int k = 0; k < n; k++)
            {
                double c = Math.Cos(m_phase), s = Math.Sin(m_phase);
                double x = i[k] * gain, y = q == null ? 0 : q[k];
                m_re[m_held + k] = (float)(x * c - y * s);
                m_im[m_held + k] = (float)(x * s + y * c);
                m_phase += step;
                if (m_phase > Math.PI) m_phase -= 2 * Math.PI;
                else if (m_phase < -Math.PI) m_phase += 2 * Math.PI;
            }
            int outCount = 0, p = 0, len = Taps.Length;
            for (; p + len <= total && outCount < max && !Abort; p += Decimation)
            {
                double re = 0, im = 0;
                for (int t = 0; t < len; t++)
                {
                    re += Taps[t] * m_re[p + t];
                    im += Taps[t] * m_im[p + t];
                }
                oi[outCount] = (float)re;
                oq[outCount] = (float)im;
                outCount++;
            }
            p = Math.Min(p, total);
            Array.Copy(m_re, p, m_re, 0, total - p);
            Array.Copy(m_im, p, m_im, 0, total - p);
            m_held = total - p;
            return outCount;
        }
    }

    public struct DigitalIQDownconverter
    {
        public IntPtr Engine;

        public static DigitalIQDownconverter* New() { return Create<DigitalIQDownconverter>(new DdcEngine()); }

        /// <summary>Real samples at srcFs whose band of interest is centred at cf become IQ around 0 Hz.</summary>
        public static void SetParameters(DigitalIQDownconverter* p, double cf, double srcFs, double span, int destSamples,
            out double destFs, out int srcSamples, out double precharge)
        {
            DdcEngine e = Engine<DdcEngine>(p);
            e.Setup(srcFs, cf, span);
            destFs = srcFs / e.Decimation;
            srcSamples = e.InputsFor(destSamples);
            precharge = e.PreCharge;
        }

        public static int GetIQSamples(DigitalIQDownconverter* p, double cf, double srcFs, double span, int srcSamples)
        {
            DdcEngine e = Engine<DdcEngine>(p);
            e.Setup(srcFs, cf, span);
            return Math.Max(0, e.OutputsFor(srcSamples));
        }

        public static double GetMinRequiredSpan(double srcFs)
        {
            return srcFs / (DdcEngine.OutputRatePerSpan * DdcEngine.MaxDecimation);
        }

        /// <summary>Converts a chunk; the output continues where the previous chunk left off.</summary>
        public static DSPLErrorCodeTag Apply(DigitalIQDownconverter* p, VecReal32* src, VecCplx32* dest, out int count)
        {
            DdcEngine e = Engine<DdcEngine>(p);
            VecCplx32.Resize(dest, src->Length / e.Decimation + 1);
            count = e.Process(src->Data, null, src->Length, dest->I, dest->Q, dest->Length);
            dest->Length = count;
            return e.Abort ? DSPLErrorCodeTag.DSPLAbort : DSPLErrorCodeTag.DSPLSuccess;
        }

        public static void Flush(DigitalIQDownconverter* p) { Engine<DdcEngine>(p).Reset(); }

        public static void Abort(DigitalIQDownconverter* p) { Engine<DdcEngine>(p).Abort = true; }
    }

    public struct DigitalSource
    {
        public IntPtr Engine;

        public static DigitalSource* New() { return Create<DigitalSource>(new DigitalSourceEngine()); }

        public static void SetSource(DigitalSource* p, double cf, double sampleClock, double fs)
        {
            DigitalSourceEngine e = Engine<DigitalSourceEngine>(p);
            e.SourceCf = cf;
            e.SourceFs = fs;
        }

        public static void SetParameters(DigitalSource* p, double cf, double span)
        {
            DigitalSourceEngine e = Engine<DigitalSourceEngine>(p);
            e.Ddc.Setup(e.SourceFs, cf - e.SourceCf, span);
        }

        public static DdcEngine Ddc(DigitalSource* p) { return Engine<DigitalSourceEngine>(p).Ddc; }

        public static double GetMaxSpan(double fs) { return fs / DdcEngine.OutputRatePerSpan; }

        /// <summary>Re-centres and narrows a whole IQ record (no state kept between calls).</summary>
        public static void Apply(DigitalSource* p, VecCplx32* input, VecCplx32* output)
        {
            DdcEngine e = Ddc(p);
            e.Reset();
            int n = Math.Max(0, e.OutputsFor(input->Length));
            VecCplx32.Resize(output, n + 1);
            output->Length = e.Process(input->I, input->Q, input->Length, output->I, output->Q, n);
        }
    }

    public sealed class DigitalSourceEngine
    {
        public double SourceCf, SourceFs;
        public DdcEngine Ddc = new DdcEngine();
    }

    public struct VSAFileWriter
    {
        public IntPtr Engine;

        public static VSAFileWriter* New(string fileName) { return Create<VSAFileWriter>(fileName); }

        /// <summary>
        /// Writes a MATLAB level-5 file holding Y (complex samples, volts), XStart, XDelta (1/fs) and
        /// InputCenter (cf), the layout vector signal analysis programs recall.
        /// </summary>
        public static void WriteFile(VSAFileWriter* p, double cf, double fs, VecCplx32* iq)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(Engine<string>(p))))
            {
                w.Write(Encoding.ASCII.GetBytes("MATLAB 5.0 MAT-file".PadRight(116)));
                w.Write(new byte[8]);             // no subsystem data
                w.Write((short)0x0100);           // version
                w.Write(Encoding.ASCII.GetBytes("IM"));
                WriteMatrix(w, "XStart", new double[] { 0 }, null);
                WriteMatrix(w, "XDelta", new double[] { 1.0 / fs }, null);
                WriteMatrix(w, "InputCenter", new double[] { cf }, null);
                double[] re = new double[iq->Length], im = new double[iq->Length];
                for (int k = 0; k < re.Length; k++)
                {
                    re[k] = iq->I[k];
                    im[k] = iq->Q[k];
                }
                WriteMatrix(w, "Y", re, im);
            }
        }

        /// <summary>A double column vector (complex when im is given) as one miMATRIX element.</summary>
        static void WriteMatrix(BinaryWriter w, string name, double[] re, double[] im)
        {
            int nameBytes = (name.Length + 7) / 8 * 8;
            int parts = im == null ? 1 : 2;
            w.Write(14);                                      // miMATRIX
            w.Write(16 + 16 + 8 + nameBytes + parts * (8 + 8 * re.Length));
            w.Write(6); w.Write(8);                           // array flags (miUINT32)
            w.Write(im == null ? 6 : 6 | 0x800); w.Write(0);  // mxDOUBLE_CLASS, complex
            w.Write(5); w.Write(8);                           // dimensions (miINT32)
            w.Write(re.Length); w.Write(1);
            w.Write(1); w.Write(name.Length);                 // name (miINT8)
            w.Write(Encoding.ASCII.GetBytes(name.PadRight(nameBytes, '\0')));
            foreach (double[] part in im == null ? new[] { re } : new[] { re, im })
            {
                w.Write(9); w.Write(8 * part.Length);         // miDOUBLE
                foreach (double v in part) w.Write(v);
            }
        }
    }
}
