/*
 * Creates and owns the parameter and result cells of one DPSA measurement and disposes both
 * together, parameter cells first.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Parameter and result cells of the DPSA measurement.
    /// </summary>
    public class DPSACells : IDisposable
    {
        private DPSAParameterCells m_paramCells;
        private DPSAResultCells m_resultCells;

        internal DPSACells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name)
        {
            m_paramCells = new DPSAParameterCells(db, name, analysis);
            // The result cells take the parameter cells in their constructor, so the back-link
            // from parameter to result cells can only be set on the next line, once both exist.
            m_resultCells = new DPSAResultCells(db, name, analysis, m_paramCells);
            m_paramCells.ResultCells = m_resultCells;
        }

        public DPSAParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public DPSAResultCells ResultCells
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
