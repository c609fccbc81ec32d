using System;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The half of CISPRWrapper that calls the DSPL CISPR detector.
    /// </summary>
    public partial class CISPRWrapper
    {
        /// <summary>Auto, minimum and maximum 6 dB RBW of a CISPR detector at a centre frequency.</summary>
        public static void Get6dBBW(double centerFrequency, DetectorType detector, out double autoRBW, out double minRBW, out double maxRBW)
        {
            DSPL.CISPRDetector.Get6dBBW(centerFrequency, (DSPL.DetectorType)detector, out autoRBW, out minRBW, out maxRBW);
        }

        /// <summary>Observation time per piece and number of pieces (the registry simulation count when set).</summary>
        public void GetAcqParameters(double centerFrequency, double rbw, out double t2, out int numberOfPieces)
        {
            m_simulation = InSimulationMode();
            DSPL.CISPRDetector.GetAcqParameters(centerFrequency, rbw, m_simulation ? m_simAcqs : 1, out t2, out numberOfPieces);
        }

        unsafe void DisposeNative()
        {
            DSPL.Delete(m_dspl);
            m_dspl = null;
        }
    }
}
