using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The half of DigitalIQDownconverterDSP that calls the DSPL DigitalIQDownconverter: real
    /// digitizer samples become IQ around a centre frequency, over a span.
    /// </summary>
    unsafe public partial class DigitalIQDownconverterDSP
    {
        void Create()
        {
            if (m_pDSP == null)
            {
                m_pDSP = DSPL.DigitalIQDownconverter.New();
                m_IQData = DSPL.VecCplx32.New(0);
                m_realData = DSPL.VecReal32.New(0);
            }
        }

        /// <summary>Output rate, digitizer samples needed for destSamples IQ samples, and the filter precharge.</summary>
        public void SetParameters(double cf, double srcSampleRate, double span, int destSamples, bool external,
            out double destSampleRate, out int srcSamples, out double srcPreChargeSamples)
        {
            Create();
            DSPL.DigitalIQDownconverter.SetParameters(m_pDSP, cf, srcSampleRate, span, destSamples, out destSampleRate, out srcSamples, out srcPreChargeSamples);
        }

        /// <summary>IQ samples that digitizerSamples real samples give.</summary>
        public void GetIQSamples(double cf, double srcSampleRate, double span, int digitizerSamples, out int destSamples)
        {
            Create();
            destSamples = DSPL.DigitalIQDownconverter.GetIQSamples(m_pDSP, cf, srcSampleRate, span, digitizerSamples);
        }

        /// <summary>Converts a chunk into dest from destOffset on; count is the number of IQ samples written.</summary>
        public DSPLErrorCode Apply(FloatArray src, IQArray dest, int destOffset, out int count)
        {
            Create();
            Helper.CopyFloat(src, m_realData);
            DSPL.DSPLErrorCodeTag result = DSPL.DigitalIQDownconverter.Apply(m_pDSP, m_realData, m_IQData, out count);
            if (dest.Count < destOffset + count)
            {
                dest.Count = destOffset + count;
            }
            IQ iq;
            for (int i = 0; i < count; i++)
            {
                iq.I = m_IQData->I[i];
                iq.Q = m_IQData->Q[i];
                dest[destOffset + i] = iq;
            }
            return (DSPLErrorCode)result;
        }

        /// <summary>Clears the filter state before a new record.</summary>
        public void Flush()
        {
            Create();
            DSPL.DigitalIQDownconverter.Flush(m_pDSP);
        }

        public void Abort()
        {
            Create();
            DSPL.DigitalIQDownconverter.Abort(m_pDSP);
        }

        public double GetMinRequiredSpan(double srcSampleRate)
        {
            return DSPL.DigitalIQDownconverter.GetMinRequiredSpan(srcSampleRate);
        }

        void DoDispose()
        {
            if (!m_disposed)
            {
                m_disposed = true;
                DSPL.Delete(m_pDSP);
                DSPL.VecCplx32.Delete(m_IQData);
                DSPL.VecReal32.Delete(m_realData);
                m_pDSP = null;
            }
        }
    }
}
