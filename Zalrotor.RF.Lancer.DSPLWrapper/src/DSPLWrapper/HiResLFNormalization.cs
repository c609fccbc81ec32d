using System;
using System.Security;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	/// <summary>
	/// Public interface to HighRes IF normalization.
	/// </summary>
	unsafe public partial class HiResLFNormalization : IFNormalization
	{
		private bool m_disposed;

		//pointer reference to C++/CLI DSPL HiResLFNormalization member
		unsafe private DSPL.HiResLFNormalization* m_pDspl;

		//temporary buffers used for filter block
		unsafe private DSPL.VecUInt32* m_vectorCoeff;
		unsafe private DSPL.VecCplx32* m_iqData;

		//temporary buffers used for Hard Normalization
		unsafe private DSPL.VecReal64* m_ifFreq;
		unsafe private DSPL.VecReal64* m_ifMag;
		unsafe private DSPL.VecReal64* m_ifPha;

		/// <summary>
		/// Constructor.
		/// </summary>
		public HiResLFNormalization()
		{
			// If Init throws, the base class is disposed before the exception leaves the
			// constructor.
			bool ok = false;
			try {
				Init();
				ok = true;
			}
			finally {
				if( !ok ) {
					base.Dispose(true);
				}
			}
		} // HiResLFNormalization

		/// <summary>
		/// Actual chicken beak correction is performed.
		/// Freq, mag, pha and time corrected IQ need to be obtained in advance.
		/// </summary>
		public void Apply3(int[] coeff, int filterDataBits, int filterTaps, double ncoFreq,
				DoubleArray freq, DoubleArray mag, DoubleArray pha,
				double tuneFreq, FreqBandNo band)
		{
			double ncoFreqActual;
			// The actual NCO frequency output is discarded.
			Apply3(coeff, out ncoFreqActual, filterDataBits, filterTaps, ncoFreq, freq, mag, pha, tuneFreq, band);
		}

		public override void GetFilterProperties(out double gain, out double groupDelay)
		{
			base.GetFilterProperties(out gain, out groupDelay);
			// Account for Frac. (i.e. assume the coefficients are 2x too small).
			gain += 20.0 * Math.Log10(2.0);
		}

		/// <summary>
		/// Derived release runs first; the finally block makes the base release run even if that
		/// throws.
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
