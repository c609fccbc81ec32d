/*
 * Creates and releases the DSPL HiResLFNormalization object; Apply3 throws NotSupportedException
 * with the NoHardware message.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>Plain stand-in (see IFNormalization): no hardware here.</summary>
    unsafe public partial class HiResLFNormalization
    {
        void Init()
        {
            m_pDspl = DSPL.Create<DSPL.HiResLFNormalization>(new object());
            // Passes the new object to the base class's Init typed as DSPL.IFNormalization*.
            base.Init((DSPL.IFNormalization*)m_pDspl);
        }

        public void Apply3(int[] coeff, out double ncoFreqActual, int filterDataBits, int filterTaps, double ncoFreq,
            DoubleArray freq, DoubleArray mag, DoubleArray pha, double tuneFreq, FreqBandNo band)
        {
            throw new NotSupportedException(NoHardware);
        }

        void ReleaseNative()
        {
            // Guarded by m_disposed, so a later release neither deletes again nor passes the
            // cleared pointer to Delete.
            if (!m_disposed)
            {
                m_disposed = true;
                DSPL.Delete(m_pDspl);
                m_pDspl = null;
            }
        }
    }
}
