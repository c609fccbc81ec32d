using System.Security;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	/// <summary>
	/// Public interface to IF normalization.
	/// </summary>
	unsafe public partial class LFNormalization : IFNormalization
	{
		private bool m_disposed;

		//pointer reference to C++/CLI DSPL LFNormalization member
		unsafe private DSPL.LFNormalization* m_pDspl;

		//temporary buffers used for filter block
		unsafe private DSPL.VecInt32* m_vectorCoeff;
		unsafe private DSPL.VecReal32* m_vectorADCData;

		//temporary buffers used for Hard Normalization
		unsafe private DSPL.VecReal64* m_ifFreq;
		unsafe private DSPL.VecReal64* m_ifMag;
		unsafe private DSPL.VecReal64* m_ifPha;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="centerFreqIdx">index offset that represents the frequency of interest</param>
		public LFNormalization(int centerFreqIdx)
		{
			// If Init fails, the base class is disposed so the exception does not leave native
			// memory behind.
			bool ok = false;
			try {
				Init(centerFreqIdx);
				ok = true;
			}
			finally {
				if( !ok ) {
					base.Dispose(true);
				}
			}
		} // LFNormalization

		/// <summary>
		/// The parameterless constructor uses a centre frequency index of 0.
		/// </summary>
		public LFNormalization()
		{
			bool ok = false;
			try {
				Init(0);
				ok = true;
			}
			finally {
				if( !ok ) {
					base.Dispose(true);
				}
			}
		} // LFNormalization

		public void Apply1(DoubleArray freq, DoubleArray mag, DoubleArray pha, FloatArray adcData, int centerFreqIdx)
		{
			// Both trailing arguments are 0.
			Apply1(freq, mag, pha, adcData, centerFreqIdx, 0, 0);
		}

		/// <summary>
		/// Normalizes the ADC data passed in.  Offset 0 assumed.
		/// </summary>
		public void Apply2(int[] coeff, int filterDataBits, int filterTaps, int centerFreqIdx,
				DoubleArray freq, DoubleArray mag, DoubleArray pha,
				double tuneFreq, FreqBandNo band)
		{
			double ncoFreqActual;
			// The actual NCO frequency output is dropped.
			Apply2(coeff, out ncoFreqActual, filterDataBits, filterTaps, centerFreqIdx, freq, mag, pha, tuneFreq, band);
		}

		/// <summary>
		/// Releases this class's native data, then always releases the base class's data as well.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing ) {
				try {
					// call native dispose code 
					ReleaseNative();
				}
				finally {
					base.Dispose(disposing);
				}
			}
			else {
				base.Dispose(disposing);
			}
		} // Dispose
	}
}
