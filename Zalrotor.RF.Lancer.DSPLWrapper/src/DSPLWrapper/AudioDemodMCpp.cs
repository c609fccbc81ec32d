using System;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// Audio demodulator
    /// </summary>
    unsafe public class AudioDemodMCpp:IDisposable
    {
        /// <summary>
        /// Class-wide limits, set once before first use. The fields are public and mutable, so any
        /// change applies to every instance.
        /// </summary>
        static AudioDemodMCpp()
        {
            MaxModulationGain = 15;
            MinModulationGain = 0;
            IFFilterNumberOfTaps = 40;
            AudioFilterNumberOfTaps = 1024;
            DecimationFilterNumberOfTaps = 1024;
            MinAudioBW = 300f;
            MaxAudioBW = 5000f;      
            MinIFBW = 1000f;
            // The maximum IF bandwidth is 500 kHz, and the audio bandwidth is limited to 300 Hz
            // through 5 kHz.
            MaxIFBW = 500e3f;
        }

        /// <summary>
        /// The native support object is created later. Until then, m_initialized stays false.
        /// </summary>
        public unsafe AudioDemodMCpp()
        {
            m_disposed = false;
            m_initialized = false;
            m_ready = false;
            m_pAudioDemodSupport = null;
        }

        #region IDisposable Members
        void DoDispose()
        {
            try
            {
                if (m_disposed == false)
                {
                    // The native object is deleted only when m_initialized is set. m_disposed
                    // makes later calls do nothing.
                    if (m_initialized)
                    {
                        DSPL.AudioDemodSupport* pRelatedItemToDelete = m_pAudioDemodSupport;
                        if (pRelatedItemToDelete != null)
                            DSPL.AudioDemodSupport.__delDtor(pRelatedItemToDelete, 1u);
                        m_pAudioDemodSupport = null;
                    }
                    m_disposed = true;
                    m_initialized = false;
                }
            }
            catch(Exception ex)
            {
                System.Diagnostics.Debug.Assert(false, ex.Message);
            }
        }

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
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #region Data Members
        // dsp pointers
        unsafe private DSPL.AudioDemodSupport* m_pAudioDemodSupport;
        private bool m_disposed;
        private bool m_initialized;
        private bool m_ready;

        // constraints
        public static float MinAudioBW;  // mostly irrelevant, it is more a multiple of decimation
        public static float MaxAudioBW;    // may not open window to handle all cases near this
        public static float MinIFBW;    // this should not empower decimation to more than 0x1/4th use
        public static float MaxIFBW;    // values near this will slam the decimation, watch the MaxAudioBW yourself
        public static int DecimationFilterNumberOfTaps;  // get them scaled manually as per the decimation being needed/used
        public static int AudioFilterNumberOfTaps; // get them scaled manually as per the chosen Audio Bandwidth
        public static int IFFilterNumberOfTaps; // This is constant across all combinations - just reaching the same response
        public static int MinModulationGain; // Absence of Amplitude demodulation actually
        public static int MaxModulationGain; // Affects audio fidelity dramatically
        #endregion
    }
}
