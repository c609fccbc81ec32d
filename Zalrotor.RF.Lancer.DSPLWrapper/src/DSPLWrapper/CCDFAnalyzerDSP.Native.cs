/*
 * Wraps a native CCDF engine that builds IQ power statistics. Init creates the engine and a
 * reusable complex vector on first use, stores the setup and configures the measurement bandwidth
 * filter. Apply adds each IQ block to the engine's running statistics until Reset. GetCCDFResults
 * keeps the peak-to-average ratio, GetGaussianReference builds the reference curve from it, and
 * GetGaussRefResults copies that curve out, so these three run in that order.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The half of CCDFAnalyzerDSP that calls the DSPL CCDF engine.
    /// </summary>
    unsafe public partial class CCDFAnalyzerDSP
    {
        /// <summary>
        /// These stay empty until GetGaussianReference runs, so calling GetGaussRefResults earlier
        /// gives zero-length result arrays.
        /// </summary>
        float[] m_gaussX = new float[0], m_gaussY = new float[0];
        float m_peakToAverage;

        /// <summary>Sets up the measurement bandwidth filter; filterChargeTime returns its precharge in samples.</summary>
        public DSPLCcdfSetupReturn Init(double centerFreq, double sampleRate, double span, double measBW, ref int filterChargeTime)
        {
            // The engine and the vector are created only once; later Init calls reuse them and
            // only reconfigure the filter.
            if (m_pDemod == null)
            {
                m_pDemod = DSPL.CCDF.New();
                m_cplxVector = DSPL.VecCplx32.New(0);
            }
            m_centerFreq = centerFreq;
            m_sampleRate = sampleRate;
            m_span = span;
            m_measBW = measBW;
            // The stored setup fields are overwritten even when this fails, so afterwards they
            // hold the rejected values.
            if (!DSPL.Engine<DSPL.CCDFEngine>(m_pDemod).Init(sampleRate, span, measBW, out filterChargeTime))
            {
                return DSPLCcdfSetupReturn.ErrorCCDFNotSufficientAcqBW;
            }
            return DSPLCcdfSetupReturn.DSPLSuccess;
        }

        /// <summary>Adds the samples to the accumulated statistics.</summary>
        public void Apply(IQArray iq)
        {
            // Neither this method nor GetCCDFResults creates the engine or the vector, so Init
            // must run first.
            Helper.CopyIQ32(iq, m_cplxVector, 0, iq.Count);
            DSPL.Engine<DSPL.CCDFEngine>(m_pDemod).Apply(m_cplxVector);
        }

        public void Reset()
        {
            if (m_pDemod != null)
            {
                DSPL.Engine<DSPL.CCDFEngine>(m_pDemod).Reset();
            }
        }

        public void GetCCDFResults(CCDFResultsBlk results)
        {
            float[] x, y, table;
            DSPL.Engine<DSPL.CCDFEngine>(m_pDemod).Results(out results.avePwr, out results.avePwrProb, out results.peak2AveRatio, out x, out y, out table);
            // GetGaussianReference builds its curve from this ratio.
            m_peakToAverage = results.peak2AveRatio;
            Copy(x, results.xData);
            Copy(y, results.yData);
            Copy(table, results.tabularResults);
        }

        /// <summary>Computes the Gaussian noise reference curve read by GetGaussRefResults.</summary>
        public void GetGaussianReference()
        {
            DSPL.CCDFEngine.GaussianReference(m_peakToAverage, out m_gaussX, out m_gaussY);
        }

        public void GetGaussRefResults(CCDFGaussRefBlk results)
        {
            Copy(m_gaussX, results.xData);
            Copy(m_gaussY, results.yData);
        }

        static void Copy(float[] from, FloatArray to)
        {
            // The target is resized to the source length first, so an empty source leaves it
            // empty.
            to.Count = from.Length;
            for (int i = 0; i < from.Length; i++)
            {
                to[i] = from[i];
            }
        }

        void DoDispose()
        {
            // The flag turns repeat calls into no-ops, so each native object is deleted once.
            if (!m_disposed)
            {
                m_disposed = true;
                DSPL.Delete(m_pDemod);
                DSPL.VecCplx32.Delete(m_cplxVector);
                m_pDemod = null;
                m_cplxVector = null;
            }
        }
    }
}
