/*
 * Creates and releases the DSPL LFNormalization object. Apply1 and Apply2 throw
 * NotSupportedException with the NoHardware message, and the object is only ever set up and
 * released.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>Plain stand-in (see IFNormalization): no hardware here.</summary>
    unsafe public partial class LFNormalization
    {
        void Init(int centerFreqIdx)
        {
            m_pDspl = DSPL.Create<DSPL.LFNormalization>(new object());
            // Passes the new object to the base class's Init through its DSPL.IFNormalization*
            // view.
            base.Init((DSPL.IFNormalization*)m_pDspl);
        }

        public void Apply1(DoubleArray freq, DoubleArray mag, DoubleArray pha, FloatArray adcData, int centerFreqIdx, double minFreq, double maxFreq)
        {
            throw new NotSupportedException(NoHardware);
        }

        public void Apply2(int[] coeff, out double result, int filterDataBits, int filterTaps, int centerFreqIdx,
            DoubleArray freq, DoubleArray mag, DoubleArray pha, double tuneFreq, FreqBandNo band)
        {
            throw new NotSupportedException(NoHardware);
        }

        void ReleaseNative()
        {
            // Setting m_disposed before Delete means any second call finds the flag set and skips
            // deletion, so the object is freed at most once.
            if (!m_disposed)
            {
                m_disposed = true;
                DSPL.Delete(m_pDspl);
                m_pDspl = null;
            }
        }
    }
}
