/*
 * Builds the two cell groups of one CCDF measurement in the instrument state database and exposes
 * them: the parameter cells under "parameters" and the result cells under "results".
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// The parameter and result cells of one CCDF measurement.
    /// </summary>
    internal class CCDFCells
    {
        CCDFParameterCells m_parameters;
        CCDFResultCells m_results;

        public CCDFCells(IRSASystem system, InstrumentStateDatabase db, IAnalysis analysis, string measId)
        {
            m_parameters = new CCDFParameterCells(db, "parameters", analysis);
            // The parameters are created first because the result cells take them in and build
            // their curve cells from the trace settings they hold.
            m_results = new CCDFResultCells(db, "results", analysis, m_parameters);
        }

        public CCDFParameterCells ParameterCells { get { return m_parameters; } }
        public CCDFResultCells ResultCells { get { return m_results; } }
    }
}
