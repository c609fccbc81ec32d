/*
 * Computes a centre or span from start and stop when either was edited in the same update and
 * neither centre nor span was; otherwise it keeps its own value. A span built with
 * rangeMaxTrackCenterRange is also capped by the centre's distance above its minimum. A centre
 * cell sets its coarse increment from the quantized span or from the step size. SetDependees must
 * run before Update, because Update reads the linked cells.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Centre or span of an axis. Follows start and stop when either was edited; the centre's
    /// increment is the quantized span while tracking is on, else the step size.
    /// </summary>
    public class CenterRangeCell : NumericCell
    {
        private bool m_isCenter;
        /// <summary>
        /// Only used by a span cell. It makes the span depend on the centre and be capped by it.
        /// </summary>
        private bool m_rangeMaxTrackCenterRange;
        /// <summary>
        /// True by default, so the centre's increment follows the quantized span rather than the
        /// step size until tracking is turned off.
        /// </summary>
        private bool m_tracking = true;
        private NumericCell m_center;
        private NumericCell m_start;
        private NumericCell m_stop;
        private NumericCell m_range;
        private NumericCell m_quantizedRange;
        private NumericCell m_stepSize;

        public CenterRangeCell(InstrumentStateDatabase db, bool isCenter, string name, decimal initialValue, decimal defaultValue, int numDecimalDigits)
            : this(db, isCenter, name, initialValue, defaultValue, false, numDecimalDigits)
        {
        }

        public CenterRangeCell(InstrumentStateDatabase db, bool isCenter, string name, decimal initialValue, decimal defaultValue, bool rangeMaxTrackCenterRange, int numDecimalDigits)
            : base(db, name, initialValue, defaultValue, numDecimalDigits)
        {
            m_isCenter = isCenter;
            m_rangeMaxTrackCenterRange = rangeMaxTrackCenterRange;
        }

        public bool EnableTracking
        {
            get { return m_tracking; }
            set
            {
                m_tracking = value;
                SetCenterIncrement();
            }
        }

        public void SetDependees(NumericCell center, NumericCell start, NumericCell stop, NumericCell range, NumericCell quantizedRange, NumericCell stepSize = null)
        {
            m_center = center;
            m_start = start;
            m_stop = stop;
            m_range = range;
            m_quantizedRange = quantizedRange;
            m_stepSize = stepSize;
            MakeDependentOn(start);
            MakeDependentOn(stop);
            MakeDependentOn(quantizedRange);
            if (stepSize != null)
            {
                MakeDependentOn(stepSize);
            }
            // Only a span with rangeMaxTrackCenterRange depends on the centre; a centre cell must
            // not depend on itself.
            if (!m_isCenter && m_rangeMaxTrackCenterRange)
            {
                MakeDependentOn(center);
            }
        }

        public override void Update()
        {
            base.Update();
            bool startChanged = ISDB.CellChangeReasonIncludes(m_start, ChangeReason.ValueChanged);
            bool stopChanged = ISDB.CellChangeReasonIncludes(m_stop, ChangeReason.ValueChanged);
            // An edit of centre or span wins over start and stop in the same update: the
            // StartStopCells then follow centre and span, and this cell keeps its value. For
            // example, start 100 and stop 300 give centre 200 and span 200.
            if ((startChanged || stopChanged) && !ISDB.CellChangeReasonIncludes(m_center, ChangeReason.ValueChanged) && !ISDB.CellChangeReasonIncludes(m_range, ChangeReason.ValueChanged))
            {
                decimal start = m_start.ValueDecimal;
                decimal stop = m_stop.ValueDecimal;
                InternalSetValue(m_isCenter ? (start + stop) / 2 : stop - start);
            }
            if (!m_isCenter && m_rangeMaxTrackCenterRange)
            {
                // The span may not reach below the centre's minimum: at most twice the way down.
                decimal max = 2 * (m_center.ValueDecimal - m_center.MinimumDecimal);
                // For example, a centre of 50 with a minimum of 10 allows a span of at most 80, so
                // a span of 100 is cut to 80. A limit of zero or less leaves the span unchanged.
                if (max > 0 && max < ValueDecimal)
                {
                    InternalSetValue(max);
                }
            }
            SetCenterIncrement();
        }

        private void SetCenterIncrement()
        {
            if (!m_isCenter || m_quantizedRange == null)
            {
                return;
            }
            // Tracking, or having no step size, uses a tenth of the quantized span, so a quantized
            // span of 1000 gives an increment of 100. A zero or negative increment is not set.
            decimal incr = (m_tracking || m_stepSize == null) ? m_quantizedRange.ValueDecimal / 10 : m_stepSize.ValueDecimal;
            if (incr > 0)
            {
                InitIncrementSize(IncrementPolicySet.Coarse, incr);
            }
        }
    }
}
