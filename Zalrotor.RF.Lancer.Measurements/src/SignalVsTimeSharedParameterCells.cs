/*
 * A shareable parameter group that adds a single enum cell limiting trace points. CreateChildren
 * builds that cell with TenK as its starting choice and limits it to four allowed values.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    // just a setgroup, but can be shared
    public class SignalVsTimeSharedParameterCells : ParameterCellsBase
    {
        private EnumCell<MaxTracePoints> m_maxTracePoints;

        public SignalVsTimeSharedParameterCells(
            InstrumentStateDatabase db,
            string name,
            Zalrotor.RF.RSA.Shared.IAnalysis analysis)
            : base(db, name, analysis)
        {
        }

        /// <summary>
        /// Returns null until CreateChildren has run.
        /// </summary>
        public EnumCell<MaxTracePoints> MaxTracePointsCell
        {
            get { return m_maxTracePoints; }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_maxTracePoints = new EnumCell<MaxTracePoints>(
                this.ISDB,
                "maxTracePoints",
                MaxTracePoints.TenK,
                MaxTracePoints.TenK);
            // Only NoLimit, OneK, TenK and OneHundredK are allowed values.
            m_maxTracePoints.Range = new MaxTracePoints[] { MaxTracePoints.NoLimit, MaxTracePoints.OneK, MaxTracePoints.TenK, MaxTracePoints.OneHundredK};
            m_maxTracePoints.SetDisplayAttributes("Max trace points");
            // Registering the cell as a child puts it under this group in the state database.
            AddChild(m_maxTracePoints);
        }
    }
}
