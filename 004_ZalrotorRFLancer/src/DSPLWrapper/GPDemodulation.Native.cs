using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The GP demodulation engine calls are filled by the plug-in issue (GP digital demodulation).
    /// Here: the results block (empty until a demodulation fills it), the release, and the
    /// interface members; those that need the engine refuse until then.
    /// </summary>
    unsafe public partial class GPDemodulation
    {
        DSPL.GPDemodResults* GetResults()
        {
            if (m_pResults == null)
            {
                m_pResults = (DSPL.GPDemodResults*)DSPL.Allocate(sizeof(DSPL.GPDemodResults));
                *m_pResults = default(DSPL.GPDemodResults);
            }
            return m_pResults;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsOffsetQPSK()
        {
            return m_usedModulationType == GPModulationType.OQPSK || m_usedModulationType == GPModulationType.SOQPSK;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetIQAtResultPoints(IQArray iqOut, [MarshalAs(UnmanagedType.U1)] bool removedQOffset)
        {
            throw new NotImplementedException("GP demodulation engine: filled by the plug-in issue.");
        }

        public virtual double GetArrayOffsetSeconds([MarshalAs(UnmanagedType.U1)] bool removedQOffset)
        {
            throw new NotImplementedException("GP demodulation engine: filled by the plug-in issue.");
        }

        public virtual GPCPMModulationIndex GetCPMModulationIndex()
        {
            throw new NotImplementedException("GP demodulation engine: filled by the plug-in issue.");
        }

        public virtual int GetSyncPosition()
        {
            return GetResults()->syncPos;
        }

        public virtual GPModulationType GetResultsModulationType()
        {
            return m_usedModulationType;
        }

        void ReleaseNative()
        {
            if (!m_disposed)
            {
                m_disposed = true;
                DSPL.Delete(m_pDemod);
                DSPL.Free(m_pResults);
                DSPL.VecReal32.Delete(m_vectorOne);
                DSPL.VecReal32.Delete(m_vectorTwo);
                DSPL.VecCplx32.Delete(m_cplxVector);
                DSPL.VecInt16.Delete(m_intVector);
                m_pDemod = null;
                m_pResults = null;
            }
        }
    }
}
