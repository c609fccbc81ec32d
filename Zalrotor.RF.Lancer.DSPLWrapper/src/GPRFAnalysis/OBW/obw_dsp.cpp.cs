using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    //OBW DSP in C++ class
    public class OBW_DSP : IDisposable
    {
        unsafe DSPL.OBWxdBBW* m_pDSPL;

        unsafe DSPL.VecCplx32* m_cplxVector;

        unsafe DSPL.VecReal32* m_real32Vector;
        int m_numSpectrumPoints;
        int numAverages;
        int currentAverage;

        /// <summary>
        /// The pointer is cleared afterwards, so a second call does not pass the same pointer to
        /// DeleteOBWxdBBW again.
        /// </summary>
        unsafe void DisposeNative()
        {
		    if (null != m_pDSPL)
		    {
                NativeMethods.DeleteOBWxdBBW(m_pDSPL, 1);
                m_pDSPL = null;
		    }
	    }

        public int GetAverageCount()
        {
            // Returns the averages accumulated so far, not the configured target in numAverages.
            return currentAverage;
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
