/*
 * Builds the results table parameter cells and result cells for one measurement on the system's
 * state database and disposes them as a pair. Only the result cells get a reference to the other
 * object, through their constructor. Unlike the trace pair, the parameter cells are never handed
 * the result cells.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Pairs the results table parameter and result cells for one measurement and disposes both together.
    /// </summary>
    public class ResultsTableCells : IDisposable
    {
        ResultsTableParameterCells m_paramCells;
        ResultsTableResultCells m_resultCells;

        public ResultsTableCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name, PulseMeasurement measurement)
        {
            m_paramCells = new ResultsTableParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement);
            // Must come after the parameter cells, because the result cells only initialize when
            // given non-null parameter cells.
            m_resultCells = new ResultsTableResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement, m_paramCells);
        }

        public ResultsTableParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public ResultsTableResultCells ResultCells
        {
            get { return m_resultCells; }
        }

        public void Dispose()
        {
            // Parameter cells are disposed first, then result cells; a null field is skipped.
            if (m_paramCells != null)
                m_paramCells.Dispose();
            if (m_resultCells != null)
                m_resultCells.Dispose();
        }
    }
}
