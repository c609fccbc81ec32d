using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The half of AmpVsTime that calls the DSPL software zero-span engine.
    /// </summary>
    unsafe public partial class AmpVsTime
    {
        public static void GetDecimationRate(double maxSampleFreq, double maxSpan, double rbw, out long decimationFactor, out double minSampleFreq, out double sampleFreq)
        {
            DSPL.SWZeroSpan.GetDecimationRate(maxSampleFreq, maxSpan, rbw, out decimationFactor, out minSampleFreq, out sampleFreq);
        }

        /// <summary>Zero span over the acquired span: no RBW filter.</summary>
        public void createSWZeroSpan()
        {
            DoDispose();
            m_meas = DSPL.SWZeroSpan.New();
            Allocate();
            m_decimationFactor = 1;
        }

        /// <summary>Zero span through an RBW filter on data decimated by decimationFactor from maxSampleFreq.</summary>
        public void createSWZeroSpan(double maxSpan, double maxSampleFreq, double rbw, long decimationFactor, out double sampleFreq, out int preCharge)
        {
            DoDispose();
            m_meas = DSPL.SWZeroSpan.New(maxSampleFreq, rbw, decimationFactor, out sampleFreq, out preCharge);
            Allocate();
            m_maxSpan = maxSpan;
            m_maxSampleFreq = maxSampleFreq;
            m_reqFilBW = rbw;
            m_outFreq = sampleFreq;
            m_filterPreCharge = preCharge;
            m_decimationFactor = (int)decimationFactor;
        }

        void Allocate()
        {
            m_input = DSPL.VecCplx32.New(0);
            m_output = DSPL.VecReal32.New(0);
        }

        /// <summary>Magnitude versus time of the whole input, in dBm (W for PowerUnitInLinear).</summary>
        public void Apply(SpanSelectMode mode, FloatArray output, IQArray input, PowerUnit unit)
        {
            Helper.CopyIQ32(input, m_input, 0, input.Count);
            DSPL.SWZeroSpan.Apply(m_meas, m_input, m_output, unit == PowerUnit.PowerUnitInLinear);
            Helper.CopyFloat(m_output, output);
        }

        void DoDispose()
        {
            DSPL.Delete(m_meas);
            DSPL.VecCplx32.Delete(m_input);
            DSPL.VecReal32.Delete(m_output);
            m_meas = null;
            m_input = null;
            m_output = null;
        }
    }
}
