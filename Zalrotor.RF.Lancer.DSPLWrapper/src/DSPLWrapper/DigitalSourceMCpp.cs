using System;
using System.Runtime.InteropServices;
using System.Security;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	/// <summary>
	/// Public interface to Digital Source
	/// </summary>
	public unsafe partial class DigitalSourceMCpp: IDisposable
	{
		/// <summary>
		/// Holds -1 until a span is recorded, so a negative value means no original span has been
		/// captured yet.
		/// </summary>
		private double m_origSpan;
		private int m_reqSize;

		//pointer reference to the cpp Digital Source
		private DSPL.DigitalSource* pDS;

		//references to I/O buffers
		private DSPL.VecCplx32* m_inBuf;
		private DSPL.VecCplx32* m_outBuf;

		private bool m_disposed;
		private bool m_initialized;

		/// <summary>
		/// constructor
		/// </summary>
		public DigitalSourceMCpp()
		{
			m_origSpan = -1;
			// Sentinel that no real request size matches, so the first request is always seen as a
			// size change.
			m_reqSize = unchecked((int) 0x80000001);
			m_disposed = false;
			m_initialized = false;
		}

		/// <summary>
		/// Warping function with separate I/O data
		/// </summary>
        public IQArray Apply(IQArray iqIn, IQArray iqOut)
        {
            // Processes the whole input from offset 0; the caller supplies the output array.
            return Apply(iqIn, iqOut, 0, iqIn.Count);
        }

		/// <summary>
		/// Warping function with in-place I/O data
		/// </summary>
        public IQArray Apply(IQArray iqIn)
        {
            // Processes the whole array from offset 0, writing the result back into the same
            // array.
            return Apply(iqIn, 0, iqIn.Count);
        }

		/// <summary>
		/// Warping function with separate I/O data.  Implemented as a wrapper
		/// to Apply(iqIn, iqOut) for backwards compatibility.
		/// </summary>
        public IQArray Apply(IQArray iqIn, int inOffset, int inCount)
        {
            // A null output array selects in-place processing on the input.
            return Apply(iqIn, null, inOffset, inCount);
        }

        /// <summary>
        /// Native memory is freed only on an explicit Dispose; finalizer calls with disposing false
        /// release nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Dispose already released the native side, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }
    } // class DigitalSourceMCpp
} // namespace
