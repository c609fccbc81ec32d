/*
 * Exposes the zero-span maximum RBW queries of DSPL.SWZeroSpan as static calls. It also gives the
 * class a dispose path that runs DoDispose only when called with disposing true. The fields hold
 * native zero-span state, vectors and filter settings for the class's other members.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The AmpVsTime class performs the amplitude versus time (zero span) processing
    /// </summary>
    unsafe public partial class AmpVsTime:IDisposable
    {
        /// <summary>
        /// Forwards both rates unchanged; the result comes straight from the native static call and
        /// is returned without any range check here.
        /// </summary>
        public static double GetMaxRBW(double sampleFreq, double maxSampleFreq)
        {
            double rbw;
            rbw = DSPL.SWZeroSpan.GetMaxRBW(sampleFreq, maxSampleFreq);
            return rbw;
        }

        /// <summary>
        /// One-argument variant that passes only the maximum sample frequency to the native query.
        /// </summary>
        public static double GetMaxRBW(double maxSampleFrequency)
        {
            double rbw;
            rbw = DSPL.SWZeroSpan.GetMaxRBW(maxSampleFrequency);
            return rbw;
        }

        #region IDisposable Members

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing == true) 
            {
                DoDispose();
                return;
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Data Members
        private DSPL.SWZeroSpan* m_meas;

        private DSPL.VecCplx32* m_input;

        DSPL.VecReal32* m_output;
        double m_maxSpan;
        double m_maxSampleFreq;

        double m_outFreq;

        int m_filterPreCharge;

        double m_reqFilBW;

        int m_decimationFactor;
        #endregion
    }
}
