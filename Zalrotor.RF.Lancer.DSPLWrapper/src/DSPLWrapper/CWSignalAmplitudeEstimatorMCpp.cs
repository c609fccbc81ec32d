/*
 * Keeps a native CW amplitude estimator with complex and real source vectors, and releases them
 * through DoDispose when Dispose is called, suppressing finalization afterwards.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    unsafe public partial class CWSignalAmplitudeEstimatorMCpp: IDisposable
    {
        #region Data Members
        bool m_disposed;
        DSPL.CWSignalAmplitudeEstimator *m_pDspl;

        DSPL.VecCplx32* m_vectorSrc;
        DSPL.VecReal32* m_vectorReal32Src;
        #endregion

        #region IDisposable Members

        /// <summary>
        /// A false argument skips DoDispose entirely.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing == true)
            {
                DoDispose();
                return;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
