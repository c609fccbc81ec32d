/*
 * Base wrapper over a native IF normalization object. The protected Init lets a derived class hand
 * over its native pointer. The short SetSourceResp and SetRFCalResp overloads forward to longer
 * overloads with the two trailing arguments fixed at 0. Dispose() calls ReleaseNative before
 * suppressing finalization, and derived classes override Dispose(bool) to chain their own release.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	/// <summary>
	/// Public interface to IF normalization.
	/// </summary>
	unsafe public partial class IFNormalization : IDisposable
	{
		//pointer reference to C++/CLI DSPL IFNormalization member
		unsafe private DSPL.IFNormalization* m_pDspl;

		private bool m_disposed;

		//temporary buffers used for filter block
		unsafe private DSPL.VecReal64* m_rfFreq;
		unsafe private DSPL.VecReal64* m_rfMag;
		unsafe private DSPL.VecReal64* m_rfPha;

				#region base class methods

		public void SetSourceResp(DoubleArray normSrcFreq, DoubleArray normSrcMag, DoubleArray normSrcPha)
		{
			SetSourceResp(normSrcFreq, normSrcMag, normSrcPha, 0, 0);
		}

		public void SetRFCalResp(FreqBandNo band, DoubleArray rfFreq, DoubleArray rfMag, DoubleArray rfPha)
		{
			SetRFCalResp(band, rfFreq, rfMag, rfPha, 0, 0);
		}

		/// <summary>
		/// Only records the pointer; it takes no copy and allocates nothing.
		/// </summary>
		protected unsafe void Init(DSPL.IFNormalization* dspl)
		{
			m_pDspl = dspl;
		}

        /// <summary>
        /// When disposing is false, nothing is released here.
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
		#endregion base class methods
	}
}
