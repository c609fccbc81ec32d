/*
 * Builds the pulse trace parameter cells and result cells for one measurement on the system's
 * state database, then links them both ways. The result cells get the parameter cells through
 * their constructor, and the parameter cells get the result cells through a property once both
 * exist. Dispose releases the pair together.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Pairs the pulse trace parameter and result cells for one measurement and disposes both together.
    /// </summary>
    public class PulseTraceCells : IDisposable
    {
        PulseTraceParameterCells m_paramCells;
        PulseTraceResultCells m_resultCells;

        public PulseTraceCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name, PulseMeasurement measurement)
        {
            m_paramCells = new PulseTraceParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement);
            // Created second because its constructor takes the parameter cells, which must already
            // exist.
            m_resultCells = new PulseTraceResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement, m_paramCells);
            // Closes the link in the other direction; it can only be set here, after both objects
            // exist.
            m_paramCells.ResultCells = m_resultCells;
        }

        public PulseTraceParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public PulseTraceResultCells ResultCells
        {
            get { return m_resultCells; }
        }

        public void Dispose()
        {
            // Parameter cells are disposed before result cells, and each is skipped while null.
            if (m_paramCells != null)
                m_paramCells.Dispose();
            if (m_resultCells != null)
                m_resultCells.Dispose();
        }
    }
}
