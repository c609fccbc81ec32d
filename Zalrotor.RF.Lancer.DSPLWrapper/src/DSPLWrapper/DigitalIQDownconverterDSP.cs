/*
 * Holds a native digital IQ downconverter with one complex and one real native vector. It exposes
 * the standard dispose pair, which runs DoDispose for an explicit dispose and then suppresses
 * finalization.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    unsafe public partial class DigitalIQDownconverterDSP:IDisposable
    {
        #region Data Members
        #region IDisposable Members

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

        private DSPL.DigitalIQDownconverter* m_pDSP;
        private bool m_disposed;
        DSPL.VecCplx32* m_IQData;
        DSPL.VecReal32* m_realData;

        #endregion
    }
}
