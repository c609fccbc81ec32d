/*
 * Holds the native CCDF engine pointer, its parameter and result blocks, the Gaussian reference X
 * and Y vectors, and scratch vectors for CCDF analysis. Dispose routes through DoDispose and then
 * suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// Used in the CCDF Analysis.
    /// </summary>
    unsafe public partial class CCDFAnalyzerDSP : ICCDFResults, IDisposable
    {
        bool m_disposed;
        DSPL.CCDF *m_pDemod;
        CCDFResultsBlk m_pResults;
        #region IDisposable Members
        /// <summary>
        /// This has no early return, but the effect matches the other wrappers: DoDispose runs for
        /// a true argument and is skipped for false.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                DoDispose();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion
        #region Data Members

        double m_centerFreq;
        double m_sampleRate;
        double m_span;
        double m_measBW;

        DSPL.CCDFResults* m_CCDFResults;
        DSPL.CCDFParameters* m_CCDFParameters;
        DSPL.VecReal32* m_xDataGaussRef;
        DSPL.VecReal32* m_yDataGaussRef;
        UInt32 m_ts;

        DSPL.VecReal32* m_vectorOne;
        DSPL.VecReal32* m_vectorTwo;
        DSPL.VecCplx32* m_cplxVector;
        #endregion
    }

}
