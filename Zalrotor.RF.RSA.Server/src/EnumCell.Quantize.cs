using System;

namespace Zalrotor.RF.RSA.Server
{
    public partial class EnumCell<T>
    {
        /// <summary>
        /// A value outside the range is refused: the current value is kept when it is in the range,
        /// else the first value of the range is taken.
        /// </summary>
        protected T Quantize(T val)
        {
            if (m_flags || Array.IndexOf(m_range, val) >= 0 || m_range.Length == 0)
            {
                return val;
            }
            return Array.IndexOf(m_range, m_value) >= 0 ? m_value : m_range[0];
        }

        /// <summary>
        /// Brings the value into the range; adds ValueChanged to the reason when it moved.
        /// </summary>
        protected ChangeReason QuantizeCell(ChangeReason reason)
        {
            T val = Quantize(m_value);
            if (!val.Equals(m_value))
            {
                m_value = val;
                reason |= ChangeReason.ValueChanged;
            }
            return reason;
        }
    }
}
