/*
 * Exposes a native DPX support object through a public pointer and a ready flag, both of which
 * callers can write. PathTestFunction hands that pointer to Module1.PathTestFunctionMC and returns
 * its int result. Dispose() calls ReleaseNative and then suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	//
	// Public interface to native DSPL code.
	//
	unsafe public partial class EastwoodDPXSupportCppCLI : IDisposable
	{
		#region variables

		/// <summary>
		/// Codes run from 0 to 4; Success is 0, so any nonzero value names a kind of failure.
		/// </summary>
		public enum SetParamResultType
		{
			Success         = 0,
			ErrorRBW        = 1,
			ErrorWindowType = 2,
			ErrorSpan       = 3,
			ErrorOther      = 4
		}
		#endregion variables


        //pointer reference to CPP Eastwood DPX Support
        public DSPL.EastwoodDPXSupport* m_pDPXSupport;

        //flag denoting DPX completed
        public bool m_ready;


        public int PathTestFunction()
        {
            return Module1.PathTestFunctionMC(m_pDPXSupport);

        }

        #region private variables
        #endregion private variables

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
