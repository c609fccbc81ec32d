using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The half of AmFmPm that calls the DSPL AMFMPMDemod engine: AM (percent), FM (Hz) and PM
    /// (degrees wrapped to +-180) of data[start .. start+length), and the trace statistics.
    /// </summary>
    unsafe public partial class AmFmPm
    {
        void Create()
        {
            if (m_meas == null)
            {
                m_meas = DSPL.AMFMPMDemod.New();
                m_input = DSPL.VecCplx32.New(0);
                m_output = DSPL.VecReal32.New(0);
                m_output2 = DSPL.VecReal32.New(0);
            }
        }

        void Load(IQArray data, int start, int length)
        {
            Create();
            Helper.CopyIQ32(data, m_input, start, length);
        }

        static bool AutoFrequency(FreqPhaseErrDetect detect)
        {
            return detect == FreqPhaseErrDetect.AutoBoth || detect == FreqPhaseErrDetect.AutoFreqErrManualPhaseErr;
        }

        static bool AutoPhase(FreqPhaseErrDetect detect)
        {
            return detect == FreqPhaseErrDetect.AutoBoth || detect == FreqPhaseErrDetect.ManualFreqErrAutoPhaseErr;
        }

        /// <summary>AM in percent of the carrier amplitude; depth gets the modulation depth (Total AM).</summary>
        public void Am(FloatArray result, FloatArray depth, out int offset, out int bursts, IQArray data, double sampleRate,
            int start, int length, double truncFraction, CarrierAmpDetect carrierDetect, int traceNumber)
        {
            Load(data, start, length);
            DSPL.AMFMPMDemod.Am(m_meas, m_input, m_output, m_output2, carrierDetect == CarrierAmpDetect.Median, out offset, out bursts);
            Helper.CopyFloat(m_output, result);
            Helper.CopyFloat(m_output2, depth);
        }

        /// <summary>
        /// FM deviation in Hz; the carrier frequency is detected, or without detection it is the
        /// caller's frequencyErrorHz (the carrier phase likewise).
        /// </summary>
        public void Fm(FloatArray result, out int offset, out int bursts, out double frequencyErrorHz, out double phaseErrorDeg, IQArray data,
            float sampleRate, int start, int length, double burstDetectThreshold, FreqPhaseErrDetect detect)
        {
            Load(data, start, length);
            double frequency, phase;
            fixed (double* f = &frequencyErrorHz, ph = &phaseErrorDeg)
            {
                // Manual values come in through the out arguments, which the caller fills first.
                frequency = *f;
                phase = *ph;
            }
            DSPL.AMFMPMDemod.Fm(m_meas, m_input, m_output, sampleRate, burstDetectThreshold, AutoFrequency(detect), AutoPhase(detect),
                out offset, out bursts, ref frequency, ref phase);
            frequencyErrorHz = frequency;
            phaseErrorDeg = phase;
            Helper.CopyFloat(m_output, result);
        }

        /// <summary>
        /// PM in degrees wrapped to +-180; without phase detection the zero is the phase at time
        /// phaseReference (window from startTime, lengthTime long) plus the caller's phaseErrorDeg.
        /// </summary>
        public void PmPiWrapped(FloatArray result, out int offset, out int bursts, out double frequencyErrorHz, out double phaseErrorDeg, IQArray data,
            double sampleRate, int start, int length, double startTime, double lengthTime, double phaseReference, double burstDetectThreshold,
            FreqPhaseErrDetect detect)
        {
            Load(data, start, length);
            int refIndex = RSAMath.RoundInt((phaseReference - startTime) * length / lengthTime);
            double frequency, phase;
            fixed (double* f = &frequencyErrorHz, ph = &phaseErrorDeg)
            {
                // Manual values come in through the out arguments, which the caller fills first.
                frequency = *f;
                phase = *ph;
            }
            DSPL.AMFMPMDemod.Pm(m_meas, m_input, m_output, sampleRate, burstDetectThreshold, AutoFrequency(detect), AutoPhase(detect),
                System.Math.Max(refIndex, 0), out offset, out bursts, ref frequency, ref phase);
            frequencyErrorHz = frequency;
            phaseErrorDeg = phase;
            CopyWrappedPmOutputWoReference(m_output, result);
        }

        /// <summary>+peak, -peak, RMS, peak-peak and the centre (vertical offset) of a trace.</summary>
        public void GetAmFmPmResult(out double pkPls, out double pkNeg, out double rms, out double pkPk, out double verticalOffset,
            FloatArray data, int traceIndex)
        {
            Create();
            Helper.CopyFloat(data, m_output2);
            DSPL.AMFMPMDemod.Statistics(m_output2, out pkPls, out pkNeg, out rms, out pkPk, out verticalOffset);
        }

        void DoDispose()
        {
            DSPL.Delete(m_meas);
            DSPL.VecCplx32.Delete(m_input);
            DSPL.VecReal32.Delete(m_output);
            DSPL.VecReal32.Delete(m_output2);
            m_meas = null;
            m_input = null;
            m_output = m_output2 = null;
        }
    }
}
