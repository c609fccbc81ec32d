/*
 * Builds and tears down the wideband IF normalization object and adds shorter Apply overloads that
 * fill in defaults. Both constructors run Init. If Init throws, they call the base Dispose(true)
 * before the exception leaves, so whatever the base class holds is given back even for a
 * half-built object. Apply1 passes zero for its two trailing doubles, and Apply2 drops the runtime
 * center frequency it gets back. Dispose(true) runs Wrap_Finalize and then, even if that throws,
 * the base Dispose(true); Dispose(false) goes straight to the base.
 */
using System.Runtime.InteropServices;
namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    using Zalrotor.RF.Lancer.DSPLWrapper;
    using Zalrotor.RF.RSA.Shared;


    public partial class WidebandIFNormalization : IFNormalization
    {
        // Methods
        public WidebandIFNormalization(int centerFreqIdx)
        {
            // Set only after Init returns; if it is still false in the finally block, Init threw.
            bool shouldRelease = false;
            try
            {
                this.Init(centerFreqIdx);
                shouldRelease = true;
            }
            finally
            {
                if (!shouldRelease)
                {
                    base.Dispose(true);
                }
            }

        }

        /// <summary>
        /// Behaves like the other constructor with a center frequency index of 0.
        /// </summary>
        public WidebandIFNormalization()
         {
            bool shouldRelease = false;
            try
            {
                this.Init(0);
                shouldRelease = true;
            }
            finally
            {
                if (!shouldRelease)
                {
                    base.Dispose(true);
                }
            }
         }


        /// <summary>
        /// Callers that need values other than zero for the last two arguments must use the
        /// seven-argument overload.
        /// </summary>
        public void Apply1(DoubleArray freq, DoubleArray mag, DoubleArray pha, IQArray iqData, int centerFreqIdx)
        {
            this.Apply1(freq, mag, pha, iqData, centerFreqIdx, 0.0, 0.0);
        }

        public void Apply2(int[] coeff, int filterDataBits, int filterTaps, int centerFreqIdx, DoubleArray freq, DoubleArray mag, DoubleArray pha, double tuneFreq, FreqBandNo band)
        {
            double runtimeCenterFreq;
            this.Apply2(coeff, out runtimeCenterFreq, filterDataBits, filterTaps, centerFreqIdx, freq, mag, pha, tuneFreq, band);

        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.Wrap_Finalize();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        private bool m_disposed;
        private unsafe DSPL.WidebandIFNormalization* m_pDspl;
        private unsafe DSPL.VecUInt32* m_vectorCoeff;
        private unsafe DSPL.VecCplx32* m_iqData;
        private unsafe DSPL.VecReal64* m_ifFreq;
        private unsafe DSPL.VecReal64* m_ifMag;
        private unsafe DSPL.VecReal64* m_ifPha;
     
    }
}
