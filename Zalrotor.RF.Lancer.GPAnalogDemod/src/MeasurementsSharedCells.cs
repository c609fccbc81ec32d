using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Cell that holds the cells in common for some measurements
    /// </summary>
    public class MeasurementsSharedCells : CompositeCell
    {
        private AnalogDemodVsTimeSharedParameterCells m_svtParamCells;

        internal MeasurementsSharedCells(InstrumentStateDatabase db, string name, RSA.Shared.IAnalysis analysis)
            : base(db, name)
        {
            // The shared settings are created once, under the child name "svtCommon", with the
            // same database and analysis as this cell.
            m_svtParamCells = new AnalogDemodVsTimeSharedParameterCells(db, "svtCommon", analysis);
            // Adding the cell as a child places it inside this composite, so the measurements that
            // use this cell see the same settings.
            AddChild(m_svtParamCells);
        }

        /// <summary>
        /// Returns the AnalogDemodVsTimeSharedParameterCells
        /// </summary>
        public AnalogDemodVsTimeSharedParameterCells AnalogDemodVTimeParameterCells
        {
            get { return m_svtParamCells; }
        }
    }
}
