using System;
using System.Security;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	/// <summary>
	/// Public interface to IQT Reader.
	/// </summary>
	unsafe public partial class IQTReaderMCpp: IDisposable
	{
		private string m_fileName;

		//pointer reference to the cpp IQTReader
		private DSPL.IQTReader* pIQT;

		//references to output IQ data buffer
		private DSPL.VecCplx32* m_inpData;

		private bool m_disposed;
		private bool m_initialized;

        /// <summary>
        /// Native release happens only when disposing is true.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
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
    } // class IQTReaderMCpp
} // namespace
