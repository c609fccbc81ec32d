/*
 * Creates and holds the parameter and result cells of the Amplitude vs Time measurement in the
 * system's state database. The parameter cells are built first, the result cells are built from
 * them, and then the parameter cells get a link back to the result cells. Dispose releases both.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Parameter and result cells of one signal vs time measurement.
    /// </summary>
    public class MagnitudeVsTimeCells : IDisposable
    {
        private MagnitudeVsTimeParameterCells m_paramCells;
        private SignalVsTimeResultCells m_resultCells;

        internal MagnitudeVsTimeCells(IRSASystem sys, IAnalysis analysis, string name, ISignalVsTimeMeasurementInformation measInfo)
        {
            // A plain `as` cast, so db is null if the system's database is not an
            // InstrumentStateDatabase.
            InstrumentStateDatabase db = sys.ISDB as InstrumentStateDatabase;
            m_paramCells = new MagnitudeVsTimeParameterCells(db, name, analysis, measInfo);
            m_resultCells = new SignalVsTimeResultCells(db, name, analysis, measInfo, m_paramCells);
            // The back reference can be set only after the result cells exist, which in turn need
            // the parameter cells.
            m_paramCells.ResultCells = m_resultCells;
        }

        public MagnitudeVsTimeParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public SignalVsTimeResultCells ResultCells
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
