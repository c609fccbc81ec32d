using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Holds onto the root cell and parameter and result sets for the Constellation analysis
    /// from which they can be accessed by other classes in the GP plugin.
    /// </summary>
    public class ConstellationCells : System.IDisposable
    {
        private ConstellationParameterCells m_paramCells;
        private ConstellationResultCells m_resultCells;
        private IRSASystem m_system;
        private CellArchive m_cellArchive = new CellArchive();

        public ConstellationCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name, GPDigitalDemodMeasurement measurement)
        {
            m_system = sys;
            m_paramCells = new ConstellationParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis);
            // Created after the parameter cells because the result cells are handed the parameter
            // cells.
            m_resultCells = new ConstellationResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement, m_paramCells);
        }
        public ConstellationParameterCells ParameterCells { get { return m_paramCells; } }
        public ConstellationResultCells ResultCells { get { return m_resultCells; } }

        #region IDisposable Members

        /// <summary>
        /// The result cells receive the parameter cells, yet the parameter cells are disposed
        /// first.
        /// </summary>
        public void Dispose()
        {
            if (m_paramCells != null)
            {
                m_paramCells.Dispose();
            }
            if (m_resultCells != null)
            {
                m_resultCells.Dispose();
            }
        }

        #endregion
    }
}
