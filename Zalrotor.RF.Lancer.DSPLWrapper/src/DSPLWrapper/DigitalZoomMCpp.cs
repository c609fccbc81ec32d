using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	/// <summary>
	/// Public interface to Digital Zoom algorithm
	/// </summary>
	unsafe public partial class DigitalZoomMCpp : IDisposable
	{
		/// <summary>
		/// The original centre frequency, span and sample frequency are kept as float.
		/// </summary>
		private float origCenterFreq;
		private float origSpan;
		private float origSampFreq;

		#region variables
		//variables being passed back and forth
		private DSPL.DigitalZoom* pDZ;	//pointer to C++ Digital Zoom

		//reference to data buffer
		private DSPL.VecCplx32* m_dataBuf;
		private DSPL.VecReal32* m_specBuf;

		/// <summary>
		/// Guards against releasing native buffers twice.
		/// </summary>
		private bool m_disposed;
		private bool m_initialized;

		#endregion variables

        /// <summary>
        /// Native memory is freed only when disposing is true, never from a finalizer path.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // call native dispose code 
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Native release already ran, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }

        #region properties
		#endregion properties
	}
}
