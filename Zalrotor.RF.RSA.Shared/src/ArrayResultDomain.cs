/*
 * Holds the description of one axis of an array result, built once through either constructor and
 * unchangeable afterwards because every field is readonly. The name, units, prefix, rounding mode
 * and digit count go into one DisplayAttributes object, while the axis, limits and reference
 * position are stored as passed.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Description of one axis of an array result: its name, units, display rounding and the range
    /// its values (and the limits on them) may take.
    /// </summary>
    [Serializable]
    public partial class ArrayResultDomain
    {
        private readonly DomainAxis m_axis;
        private readonly DisplayAttributes m_attributes;
        private readonly double m_minimum;
        private readonly double m_maximum;
        private readonly ReferencePosition m_reference;

        /// <summary>
        /// Chains to the full constructor with default(ReferencePosition), so callers without a
        /// reference position get that default.
        /// </summary>
        public ArrayResultDomain(DomainAxis axis, string name, UnitsType units, double minimum, double maximum,
            MetricPrefix prefix, RoundMode roundMode, int digits)
            : this(axis, name, units, minimum, maximum, prefix, roundMode, digits, default(ReferencePosition))
        {
        }

        public ArrayResultDomain(DomainAxis axis, string name, UnitsType units, double minimum, double maximum,
            MetricPrefix prefix, RoundMode roundMode, int digits, ReferencePosition reference)
        {
            m_axis = axis;
            // Attributes returns this one object, built once here.
            m_attributes = new DisplayAttributes(name, units, prefix, roundMode, digits);
            m_minimum = minimum;
            m_maximum = maximum;
            m_reference = reference;
        }

        public DomainAxis Axis { get { return m_axis; } }
        public DisplayAttributes Attributes { get { return m_attributes; } }
        public double MinimumValue { get { return m_minimum; } }
        public double MaximumValue { get { return m_maximum; } }
        public ReferencePosition Reference { get { return m_reference; } }
    }
}
