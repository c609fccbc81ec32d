/*
 * Creates native narrowband IF normalization during construction and releases it on disposal, on
 * top of the IFNormalization base. Both constructors run Init, and if Init throws they dispose the
 * base before the exception escapes. The Apply1 and Apply2 overloads fill in defaults and forward
 * to fuller overloads.
 */
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class NarrowbandIFNormalization : IFNormalization
    {
        bool m_disposed = false;

		#pragma warning disable 0649
        unsafe DSPL.NarrowbandIFNormalization* m_pDspl;

        unsafe DSPL.VecInt32* m_vectorCoeff;

        unsafe DSPL.VecReal32* m_vectorADCData;

        unsafe DSPL.VecReal64* m_ifFreq;

        unsafe DSPL.VecReal64* m_ifMag;

        unsafe DSPL.VecReal64* m_ifPha;
		#pragma warning restore 0649


        public NarrowbandIFNormalization(int centerFreqIdx)
        {
            bool complete = false;
            try
            {
                Init(centerFreqIdx);
                complete = true;
            }
            finally
            {
                // Runs only when Init threw, so a half-built object still releases what the base
                // class holds.
                if (!complete)
                    base.Dispose(true);
            }
        }

        public NarrowbandIFNormalization()
        {
            bool complete = false;
            try
            {
                // The default constructor uses center frequency index 0.
                Init(0);
                complete = true;
            }
            finally
            {
                if (!complete)
                    base.Dispose(true);
            }
        }

        public void Apply1(DoubleArray freq, DoubleArray mag, DoubleArray pha, FloatArray adcData, int centerFreqIdx)
        {
            // Both trailing arguments default to 0.
            Apply1(freq, mag, pha, adcData, centerFreqIdx, 0, 0);
        }

        public void Apply2(int[] coeff, int filterDataBits, int filterTaps, int centerFreqIdx, DoubleArray freq,
            DoubleArray mag, DoubleArray pha, double tuneFreq, FreqBandNo band)
        {
            double calibratedMaxLevel;
            // The full overload computes the calibrated maximum level, and this overload discards
            // it.
            Apply2(coeff, out calibratedMaxLevel, filterDataBits, filterTaps, centerFreqIdx, freq, mag, pha, tuneFreq, band);
        }

    
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	    {
		    if (disposing)
		    {
		        try
                { 
                    DisposeNative();
                }
                finally
                {
                    // The finally runs base cleanup even if DisposeNative throws.
                    base.Dispose(true);
                }
   
            }
            else
            {

                // On the non-disposing path DisposeNative is skipped, and only the base class's
                // non-disposing cleanup runs.
                base.Dispose(false);
            }
        }
    }
}
