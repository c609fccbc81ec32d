/*
 * Builds the PM parameter and result cells on the system's instrument state database and links
 * them in both directions. It then hands both to the base class for saving, restoring and
 * disposal.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    public class PmCells : AnalogDemodVsTimeCellsBase
    {
        private PmParameterCells m_paramCells;
        private AnalogDemodVsTimeResultCells m_resultCells;

        public PmCells(IRSASystem sys, IAnalysis analysis, string name,
            IAnalogDemodVsTimeMeasurementInformation measInfo) : base(sys)
        {
            m_paramCells = new PmParameterCells(sys.ISDB as InstrumentStateDatabase, name,
                analysis, measInfo);

            // The result cells get the parameter cells here, and the parameter cells get the
            // results back below.
            m_resultCells = new AnalogDemodVsTimeResultCells(sys.ISDB as InstrumentStateDatabase, name,
                analysis, m_paramCells, measInfo);

            // Reduce number of result cell saved to the ArbWaveform only
            m_resultCells.SaveSubsetNoneCarrierPkPk_2();

            m_paramCells.ResultCells = m_resultCells;
            // The base Save, Restore and Dispose read these two fields, so they must be set before
            // any of those is called.
            m_params = m_paramCells;
            m_results = m_resultCells;
        }

        public PmParameterCells ParameterCells
        {
            get
            {
                return m_paramCells;
            }
        }

        public AnalogDemodVsTimeResultCells ResultCells
        {
            get
            {
                return m_resultCells;
            }
        }
    }
}
