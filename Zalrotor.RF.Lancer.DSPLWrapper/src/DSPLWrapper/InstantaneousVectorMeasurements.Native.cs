using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The half of InstantaneousVectorMeasurements that calls the DSPL InstantVectorMeas engine.
    /// </summary>
    unsafe public partial class InstantaneousVectorMeasurements
    {
        void Load(IQArray data, int start, int length)
        {
            if (m_meas == null)
            {
                m_meas = DSPL.InstantVectorMeas.New();
                m_input = DSPL.VecCplx32.New(0);
                m_output = DSPL.VecReal32.New(0);
            }
            Helper.CopyIQ32(data, m_input, start, length);
        }

        /// <summary>Instantaneous frequency in Hz of data[start .. start+length).</summary>
        public void Frequency(FloatArray result, IQArray data, float sampleRate, int start, int length)
        {
            Load(data, start, length);
            DSPL.InstantVectorMeas.Frequency(m_input, m_output, sampleRate);
            Helper.CopyFloat(m_output, result);
        }

        /// <summary>Phase in degrees, wrapped to +-180, relative to the phase at time phaseReference.</summary>
        public void Phase(FloatArray result, IQArray data, int start, int length, double startTime, double lengthTime, double phaseReference)
        {
            Load(data, start, length);
            DSPL.InstantVectorMeas.Phase(m_input, m_output, false);
            CopyWrappedPhaseOutput(m_output, result, 0, startTime, length / lengthTime, phaseReference);
        }

        /// <summary>Unwrapped phase in degrees relative to the phase at time phaseReference.</summary>
        public void PhaseUnwrapped(FloatArray result, IQArray data, int start, int length, double startTime, double lengthTime, double phaseReference)
        {
            Load(data, start, length);
            DSPL.InstantVectorMeas.Phase(m_input, m_output, true);
            CopyPhaseOutput(m_output, result, 0, startTime, length / lengthTime, phaseReference);
        }

        void ReleaseNative()
        {
            DSPL.Delete(m_meas);
            DSPL.VecCplx32.Delete(m_input);
            DSPL.VecReal32.Delete(m_output);
            m_meas = null;
            m_input = null;
            m_output = null;
        }
    }
}
