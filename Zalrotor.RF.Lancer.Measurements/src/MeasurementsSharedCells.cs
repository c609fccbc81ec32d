/*
 * Groups three child cell sets under one composite cell. The spectrum parameter and result cells
 * take the caller's name, and the result cells are built against the parameter cells. The
 * signal-vs-time parameter cells are registered under a fixed name. The properties return the
 * instances created in the constructor.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// place to put SCPI command cells that partake in spectrum and/or signal vs. time measurements (i.e., spectrum and svt)
    /// </summary>
    public class MeasurementsSharedCells : CompositeCell
    {
        private SpectrumMeasurementsSharedParameterCells m_paramCells;
        private SpectrumMeasurementsSharedResultCells m_resultCells;
        private SignalVsTimeSharedParameterCells m_svtParamCells;

        internal MeasurementsSharedCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name)
        {
            m_paramCells = new SpectrumMeasurementsSharedParameterCells(db, name, analysis);
            // The result cells receive the parameter cells, so the parameter cells must exist
            // before this line runs.
            m_resultCells = new SpectrumMeasurementsSharedResultCells(db, name, analysis, m_paramCells);
            // Uses the fixed name "svtCommon" rather than the caller's name.
            m_svtParamCells = new SignalVsTimeSharedParameterCells(db, "svtCommon", analysis);

            AddChild(m_paramCells);
            AddChild(m_resultCells);
            AddChild(m_svtParamCells);
        }

        public SpectrumMeasurementsSharedParameterCells SpecanParameterCells
        {
            get { return m_paramCells; }
        }

        public SpectrumMeasurementsSharedResultCells SpecanResultCells
        {
            get { return m_resultCells; }
        }

        public SignalVsTimeSharedParameterCells SignalVTimeParameterCells
        {
            get { return m_svtParamCells; }
        }
    }
}
