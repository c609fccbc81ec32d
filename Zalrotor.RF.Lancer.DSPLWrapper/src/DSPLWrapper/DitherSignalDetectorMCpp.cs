/*
 * Holds a board type and an amplitude and a spectrum threshold for a dither signal detector, next
 * to pointers to a native detector and its ADC data buffer. Both constructors pass into
 * Initialize, which clears the native pointers and stores the settings. The board-only constructor
 * first picks default thresholds from the static fields. Dispose() calls ReleaseNative through
 * Dispose(true) and then suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	/// <summary>
	/// Public interface to DitherSignalDetector
	/// </summary>
	public unsafe partial class DitherSignalDetectorMCpp: IDisposable
	{
		public enum Board
		{
			/// <summary>
			/// The explicit values 0 to 3 let a Board be cast to or from an integer.
			/// </summary>
			NB = 0, WB = 1, NB_Qual = 2, WB_Qual = 3
		};

		/// <summary>
		/// Defaults for the plain boards; the qualification boards have their own pair below, which
		/// currently holds the same values.
		/// </summary>
		private static double AmplitudeThreshold = 0.05;
		private static double SpectrumThreshold = 30;

		private static double QualAmplitudeThreshold = 0.05;
		private static double QualSpectrumThreshold = 30;

		private bool m_disposed;
		private Board m_brd;
		private double m_ampThreshold;
		private double m_spectrumThrehold;
		
		//pointer reference to the cpp DitherSignalDetector
		private DSPL.DitherSignalDetector* m_pDspl;

		//reference to data buffer
		private DSPL.VecReal32* m_adcData;

		public DitherSignalDetectorMCpp(Board brd, double ampThreshold, double spectrumThreshold)
		{
			Initialize(brd, ampThreshold, spectrumThreshold);
		}

		public DitherSignalDetectorMCpp(Board brd)
		{
			double ampThreshold = 0, spectrumThreshold = 0;
			// A Board value outside the four named ones matches no case and leaves both thresholds
			// at 0.
			switch( brd )
			{
				case Board.NB:
				case Board.WB:
					ampThreshold = AmplitudeThreshold;
					spectrumThreshold = SpectrumThreshold;
					break;
				case Board.NB_Qual:
				case Board.WB_Qual:
					ampThreshold = QualAmplitudeThreshold;
					spectrumThreshold = QualSpectrumThreshold;
					break;
			}
			Initialize(brd, ampThreshold, spectrumThreshold);
		}

		// helper method to avoid duplicated code in the constructors.
		void Initialize(Board brd, double ampThreshold, double spectrumThreshold)
		{
			// Both native pointers start null here, and nothing in this method allocates them.
			m_disposed = false;
			m_pDspl = null;
			m_adcData = null;

			m_brd = brd;
			m_ampThreshold = ampThreshold;
			m_spectrumThrehold = spectrumThreshold;
		}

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
	} // class DitherSignalDetectorMCpp
} // namespace
