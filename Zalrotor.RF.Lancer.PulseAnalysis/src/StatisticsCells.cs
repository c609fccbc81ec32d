/*
 * Groups the parameter cells and result cells of one statistics measurement under a single
 * disposable owner. The result cells are built with a reference to the parameter cells, and the
 * parameter cells then receive the result cells, so each side can reach the other.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class StatisticsCells : IDisposable
    {
        StatisticsParameterCells m_paramCells;
        StatisticsResultCells m_resultCells;
        IRSASystem m_system;

        public StatisticsCells(IRSASystem sys, RSA.Server.InstrumentStateDatabase db, IAnalysis analysis, string name, PulseMeasurement measurement)
        {
            m_system = sys;
            m_paramCells = new StatisticsParameterCells(sys.ISDB as RSA.Server.InstrumentStateDatabase, name, analysis, measurement);
            m_resultCells = new StatisticsResultCells(sys.ISDB as RSA.Server.InstrumentStateDatabase, name, analysis, measurement, m_paramCells);
            // Set after both exist, since the parameter cells are created before the result cells
            // they point to.
            m_paramCells.ResultCells = m_resultCells;
        }

        public StatisticsParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }
        
        public StatisticsResultCells ResultCells
        {
            get { return m_resultCells; }
        }
        
        #region IDisposable Members

        public void Dispose()
        {
            if (m_paramCells != null)
                m_paramCells.Dispose();
            if (m_resultCells != null)
                m_resultCells.Dispose();
        }

        #endregion
    }
}
