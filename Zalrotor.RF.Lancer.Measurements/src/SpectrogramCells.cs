/*
 * Creates and owns the spectrogram's parameter cells and result cells, links them in both
 * directions, and disposes them together.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Parameter and result cells of the spectrogram.
    /// </summary>
    public class SpectrogramCells : IDisposable
    {
        private SpectrogramParameterCells m_paramCells;
        private SpectrogramResultCells m_resultCells;

        public SpectrogramCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name, MeasurementsSharedCells sharedCells)
        {
            m_paramCells = new SpectrogramParameterCells(db, name, analysis, sharedCells);
            // The result cells take the parameter cells, and the parameter cells get the result
            // cells back afterwards, so the parameter cells must be built first.
            m_resultCells = new SpectrogramResultCells(db, name, analysis, m_paramCells, sharedCells);
            m_paramCells.ResultCells = m_resultCells;
        }

        public SpectrogramParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public SpectrogramResultCells ResultCells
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
