using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Numeric time cell of the analysis timing; when a units cell and symbol rate are given it
    /// is shown in seconds or symbols as the units cell says.
    /// </summary>
    public class AnalysisTimingCell : NumericCell
    {
        private TimeDynamicUnitsCellAdaptor m_unitsAdaptor;

        public AnalysisTimingCell(InstrumentStateDatabase db, string name, decimal initialValue, decimal defaultValue, EnumCell<AnalysisTimeUnits> unitsCell, NumericCell symbolRateCell)
            : base(db, name, initialValue, defaultValue, UnitsType.s)
        {
            if (unitsCell != null && symbolRateCell != null)
            {
                m_unitsAdaptor = new TimeDynamicUnitsCellAdaptor(db, unitsCell, symbolRateCell, false);
                m_unitsAdaptor.Add(this);
            }
        }
    }
}
