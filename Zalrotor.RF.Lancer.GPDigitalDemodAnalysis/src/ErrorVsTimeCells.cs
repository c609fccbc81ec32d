/*
 * Creates an error-versus-time measurement's parameter cells and result cells on the system's
 * state database and links them both ways. The result cells get the parameter cells at
 * construction. The parameter cells then get the result cells, which is why that assignment must
 * come after both are built. Dispose releases both.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class ErrorVsTimeCells : IDisposable
    {
        private ErrorVsTimeParameterCells m_paramCells;
        private ErrorVsTimeResultCells m_resultCells;
        private IRSASystem m_system;
        private CellArchive m_cellArchive = new CellArchive();

        public ErrorVsTimeCells(IRSASystem sys, IAnalysis analysis, string name, IErrorVsTimeMeasurementInformation measInfo, GPDigitalDemodMeasurement measurement)
        {
            m_system = sys;
            m_paramCells = new ErrorVsTimeParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measInfo);
            m_resultCells = new ErrorVsTimeResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measInfo, measurement, m_paramCells);
            // Needs m_resultCells to exist already; the base setter passes its ResultTrace to the
            // vertical cells.
            m_paramCells.ResultCells = m_resultCells;
        }

        public ErrorVsTimeParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public ErrorVsTimeResultCells ResultCells
        {
            get { return m_resultCells; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Each part is disposed only if it is non-null.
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
