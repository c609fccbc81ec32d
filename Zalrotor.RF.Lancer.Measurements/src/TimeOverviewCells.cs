/*
 * Creates the time overview's parameter cells and result cells in the given state database under
 * one name, and links the two both ways. The result cells are built from the parameter cells and
 * then handed back to them. Dispose releases both sets of cells.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Parameter and result cells of the time overview.
    /// </summary>
    public class TimeOverviewCells : IDisposable
    {
        private TimeOverviewParameterCells m_paramCells;
        private TimeOverviewResultCells m_resultCells;

        internal TimeOverviewCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name)
        {
            m_paramCells = new TimeOverviewParameterCells(db, name, analysis);
            // The result cells take their power units and trace settings from the parameter cells,
            // so the parameter cells must be created first.
            m_resultCells = new TimeOverviewResultCells(db, name, analysis, m_paramCells);
            m_paramCells.ResultCells = m_resultCells;
        }

        public TimeOverviewParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public TimeOverviewResultCells ResultCells
        {
            get { return m_resultCells; }
        }

        public void Dispose()
        {
            m_paramCells.Dispose();
            m_resultCells.Dispose();
        }
    }
}
