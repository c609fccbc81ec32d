using System;
using System.Runtime.InteropServices;
using System.Security;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	/// <summary>
	/// Public interface to Lancer Dpsa Support class
	/// </summary>
	unsafe public partial class DpsaSupportMCpp : IDisposable
	{
		#region variables

		//
		// The return types for set functions
		// 
		public enum SetParamResultType
		{
			/// <summary>
			/// Result codes for parameter setters; 0 means the parameters were accepted.
			/// </summary>
			Success        = 0,
			ErrorRBW       = 1,
			ErrorWindowType = 2,
			ErrorSpan      = 3
		}
		#endregion variables

		#region private variables
		/// <summary>
		/// FFT length, bitmap width and waveforms per frame are kept as ints.
		/// </summary>
		private int m_FFTLength;
		private int m_BitmapWidth;
		private int m_WaveformPerFrame;
		
		//references to I/O buffers
		private DSPL.VecInt32* m_realBuf;
		private DSPL.VecInt32* m_imagBuf;
		
		//pointer reference to the cpp Lancer Dpsa Support
		private DSPL.LancerDpsaSupport* m_pDpsaSupport;
		private bool m_disposed;
		private bool m_initialized;
		/// <summary>
		/// Separate from m_initialized, so setup and data readiness are tracked independently.
		/// </summary>
		private bool m_ready;
		private float m_actualRBW;
		#endregion private variables

        /// <summary>
        /// Native release happens only when disposing is true.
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
            GC.SuppressFinalize(this);
        }

        #region properties
		#endregion properties
	}
}
