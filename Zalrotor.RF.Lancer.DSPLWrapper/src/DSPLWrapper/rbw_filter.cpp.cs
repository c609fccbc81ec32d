/*
 * Owns a native RBW filter and deletes it at most once through the standard dispose pattern.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    //RBWFilter wrapper class for DSPL RBWFilter
    public class RBWFilter : IDisposable
    {
        bool m_disposed = false;
        unsafe DSPL.RBWFilter* m_pDspl;
		
        unsafe void DisposeNative()
        {
		    if (m_disposed == false)
		    {
			    // The flag is set before the delete, so later calls skip it even though m_pDspl is
			    // never cleared.
			    m_disposed = true;

			    if (null != m_pDspl)
			    {
                    NativeMethods.DeleteRBWFilter(m_pDspl, 1);
		        }
            }
        }

	    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	    {
		    if (disposing)
		    {
                DisposeNative();
            }
        }

        public void Dispose()
        {
		    Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
