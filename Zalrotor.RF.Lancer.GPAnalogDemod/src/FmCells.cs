using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Maintains references to cells that comprise the FM/PM (and maybe AM) measurements
    /// </summary>
    public class AnalogDemodVsTimeCells : AnalogDemodVsTimeCellsBase
    {
        private AnalogDemodVsTimeParameterCells m_paramCells;
        private AnalogDemodVsTimeResultCells m_resultCells;

        public AnalogDemodVsTimeCells(IRSASystem sys, IAnalysis analysis, string name,
            IAnalogDemodVsTimeMeasurementInformation measInfo) : base(sys)
        {
            // Create analysis parameter cells
            m_paramCells = new FmParameterCells(sys.ISDB as InstrumentStateDatabase, name,
                analysis, measInfo);

            // Create result cells
            m_resultCells = new AnalogDemodVsTimeResultCells(sys.ISDB as InstrumentStateDatabase, name,
                analysis, m_paramCells, measInfo);

            // Links parameters to results, then hands both trees to the base class for saving,
            // restoring and disposal.
            m_paramCells.ResultCells = m_resultCells;
            m_params = m_paramCells;
            m_results = m_resultCells;
        }     

        public AnalogDemodVsTimeParameterCells ParameterCells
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

    /// <summary>
    /// Since AM doesn't need bandwidth cells we can just use the base class methods to restore and save our cells.
    /// </summary>
    public class AmCells : AnalogDemodVsTimeCellsBase
    {
        private AmParameterCells m_paramCells;
        private AmResultCells m_resultCells;

        public AmCells(IRSASystem sys, IAnalysis analysis, string name,
            IAnalogDemodVsTimeMeasurementInformation measInfo)
            : base(sys)
        {
            // Create analysis parameter cells
            m_paramCells = new AmParameterCells(sys.ISDB as InstrumentStateDatabase, name,
                analysis, measInfo);

            // Create result cells
            m_resultCells = new AmResultCells(sys.ISDB as InstrumentStateDatabase, name,
                analysis, m_paramCells, measInfo);

            // Same wiring as the other cell sets: link the trees, then give them to the base
            // class.
            m_paramCells.ResultCells = m_resultCells;
            m_params = m_paramCells;
            m_results = m_resultCells;
        }

        public AmParameterCells ParameterCells
        {
            get
            {
                return m_paramCells;
            }
        }

        public AmResultCells ResultCells
        {
            get
            {
                return m_resultCells;
            }
        }
    }
}
