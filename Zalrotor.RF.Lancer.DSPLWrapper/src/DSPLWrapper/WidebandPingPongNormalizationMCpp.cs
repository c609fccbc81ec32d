/*
 * Adds convenience calls and disposal to the ping-pong wideband normalization wrapper, whose
 * native DSPL object is held in m_pDspl. The three-argument Apply forwards to the five-argument
 * Apply with zero for the last two values. SaveChannelResp and LoadChannelResp pass m_pDspl to
 * DSPL without checking it, so it must already point at a live native object. Dispose(true) runs
 * Wrap_Finalize, after which finalization is suppressed.
 */
namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using Zalrotor.RF.Lancer.DSPLWrapper;
    using Zalrotor.RF.RSA.Shared;

    public partial class WidebandPingPongNormalizationMCpp : IDisposable
    {
        public void Apply(int[] coeff, int dataBits, int filterTaps)
        {
            this.Apply(coeff, dataBits, filterTaps, 0.0, 0.0);
        }

        public unsafe void SaveChannelResp()
        {
            DSPL.WidebandPingPongNormalization_SaveChannelResp(this.m_pDspl);
        }

        public unsafe void LoadChannelResp()
        {
            DSPL.WidebandPingPongNormalization_LoadChannelResp(this.m_pDspl);
        }

        /// <summary>
        /// With false nothing is done here; Wrap_Finalize runs only through Dispose(true).
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Wrap_Finalize();
            }
        }

        public void Dispose()
        {
            // Cleanup runs first; the runtime is then told not to call any finalizer for this
            // object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Fields
        private bool m_disposed;
        private unsafe DSPL.WidebandPingPongNormalization* m_pDspl;
        private unsafe DSPL.VecUInt32* m_vectorCoeff;
        private unsafe DSPL.VecReal32* m_vectorChanAData;
        private unsafe DSPL.VecReal32* m_vectorChanBData;
        private unsafe DSPL.VecCplx64* m_vectorChanA1;
        private unsafe DSPL.VecCplx64* m_vectorChanB1;
        private unsafe DSPL.VecCplx64* m_vectorChanA2;
        private unsafe DSPL.VecCplx64* m_vectorChanB2;
        private unsafe DSPL.VecReal64* m_responseFreq;
        private unsafe DSPL.VecReal64* m_responseAvgMag;
        private unsafe DSPL.VecReal64* m_responseAvgPha;
        private unsafe DSPL.VecReal64* m_responseMag1;
        private unsafe DSPL.VecReal64* m_responsePha1;
        private unsafe DSPL.VecReal64* m_responseMag2;
        private unsafe DSPL.VecReal64* m_responsePha2;
    }
}
