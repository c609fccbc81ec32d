using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Start or stop of an axis: follows centre -/+ half the span; a local edit of start or stop
    /// is carried to centre and span by the CenterRangeCells.
    /// </summary>
    public class StartStopCell : NumericCell
    {
        private bool m_isStart;
        private NumericCell m_center;
        private NumericCell m_range;
        private NumericCell m_other;

        public StartStopCell(InstrumentStateDatabase db, bool isStart, string name, decimal initialValue, decimal defaultValue, int numDecimalDigits)
            : base(db, name, initialValue, defaultValue, numDecimalDigits)
        {
            m_isStart = isStart;
        }

        public void SetDependees(NumericCell center, NumericCell range, NumericCell other)
        {
            m_center = center;
            m_range = range;
            m_other = other;
            MakeDependentOn(center);
            MakeDependentOn(range);
        }

        public override void Update()
        {
            base.Update();
            if (ISDB.CellChangeReasonIncludes(m_center, ChangeReason.ValueChanged) || ISDB.CellChangeReasonIncludes(m_range, ChangeReason.ValueChanged))
            {
                decimal half = m_range.ValueDecimal / 2;
                InternalSetValue(m_isStart ? m_center.ValueDecimal - half : m_center.ValueDecimal + half);
            }
        }
    }
}
