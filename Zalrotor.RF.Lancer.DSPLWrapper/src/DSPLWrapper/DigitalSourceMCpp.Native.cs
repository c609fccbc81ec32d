using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The half of DigitalSourceMCpp that calls the DSPL DigitalSource: an IQ record is moved to a
    /// new centre frequency and narrowed to a new span.
    /// </summary>
    public unsafe partial class DigitalSourceMCpp
    {
        public void Initialize()
        {
            if (!m_initialized)
            {
                pDS = DSPL.DigitalSource.New();
                m_inBuf = DSPL.VecCplx32.New(0);
                m_outBuf = DSPL.VecCplx32.New(0);
                m_initialized = true;
            }
        }

        /// <summary>The record to work on: its centre frequency and sample rate.</summary>
        public void SetSource(double centerFrequency, double sampleClock, double sampleFrequency)
        {
            Initialize();
            DSPL.DigitalSource.SetSource(pDS, centerFrequency, sampleClock, sampleFrequency);
        }

        /// <summary>The wanted centre frequency and span.</summary>
        public void SetParameters(double centerFrequency, double span)
        {
            Initialize();
            if (m_origSpan < 0)
            {
                m_origSpan = span;
            }
            DSPL.DigitalSource.SetParameters(pDS, centerFrequency, span);
        }

        /// <summary>Output rate and the output count inputLength samples give (negative when too few).</summary>
        public void GetOutputParameters(int inputLength, out double sampleFrequency, out int outputLength)
        {
            DSPL.DdcEngine ddc = DSPL.DigitalSource.Ddc(pDS);
            sampleFrequency = ddc.InFs / ddc.Decimation;
            outputLength = ddc.OutputsFor(inputLength);
        }

        public double GetMaxspan(double sampleFrequency)
        {
            return DSPL.DigitalSource.GetMaxSpan(sampleFrequency);
        }

        /// <summary>Input samples before the first output sample.</summary>
        public int GetPreChargeSamples()
        {
            return DSPL.DigitalSource.Ddc(pDS).PreCharge;
        }

        /// <summary>Input samples needed for outputLength output samples.</summary>
        public int GetRequiredOrigDataLen(int outputLength)
        {
            m_reqSize = outputLength;
            return DSPL.DigitalSource.Ddc(pDS).InputsFor(outputLength);
        }

        /// <summary>Converts iqIn[inOffset .. inOffset+inCount) into iqOut (into iqIn when iqOut is null).</summary>
        public IQArray Apply(IQArray iqIn, IQArray iqOut, int inOffset, int inCount)
        {
            Initialize();
            Helper.CopyIQ32(iqIn, m_inBuf, inOffset, inCount);
            DSPL.DigitalSource.Apply(pDS, m_inBuf, m_outBuf);
            IQArray output = iqOut ?? iqIn;
            Helper.CopyIQ32(m_outBuf, output);
            return output;
        }

        void ReleaseNative()
        {
            if (!m_disposed)
            {
                m_disposed = true;
                DSPL.Delete(pDS);
                DSPL.VecCplx32.Delete(m_inBuf);
                DSPL.VecCplx32.Delete(m_outBuf);
                pDS = null;
                m_initialized = false;
            }
        }
    }
}
