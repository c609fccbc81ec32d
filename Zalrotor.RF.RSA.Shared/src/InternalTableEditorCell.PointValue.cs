/*
 * Exposes one double of a table point as an INumericParameter so that a numeric editor can show
 * and edit it. The range, units, name and formatting are read from the column's IValueInformation.
 * Every value setter, plain or decimal, funnels into Value, which raises ValueChanged only on a
 * real change. The range, increment and stepping members leave everything as it is and report
 * NoChange, so the column alone decides the range.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    public partial class InternalTableEditorCell
    {
        /// <summary>
        /// One value of a table point, shown and edited as a numeric parameter; range, units and
        /// formatting come from the column's IValueInformation.
        /// </summary>
        internal class PointValue : INumericParameter
        {
            /// <summary>
            /// Column information. BaseUnits and ToStrings fall back to defaults when it is null.
            /// </summary>
            private IValueInformation m_info;
            /// <summary>
            /// The point's value as edited. Nothing in this class clamps it to Minimum or Maximum.
            /// </summary>
            private double m_value;

            public PointValue(IValueInformation info, double value)
            {
                m_info = info;
                m_value = value;
            }

            public event EventHandler ValueChanged, RangeChanged, MinimumChanged, MaximumChanged, IncrementSizeChanged, BaseUnitsChanged, AutoChanged, Disposed2;

            public double Value
            {
                get { return m_value; }
                set
                {
                    // Assigning the current value returns early and raises no event. For example,
                    // SetValue(3.0) on 3.0 leaves listeners untouched.
                    if (value == m_value)
                        return;
                    m_value = value;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            public UnitsType BaseUnits
            {
                // Gives UnitsType.None when there is no column information, so formatting then has
                // no units.
                get { return (m_info != null) ? m_info.Units : UnitsType.None; }
            }

            public string BaseUnitsString
            {
                get { return AttributedEnum.ToString(BaseUnits); }
            }

            /// <summary>
            /// [number, prefix, units], formatted as the column asks.
            /// </summary>
            public string[] ToStrings()
            {
                // The formatter starts from the base units. The column's rounding mode, digit
                // count and prefix replace its settings only when the column information is
                // present.
                FormattedDoubleNumber f = new FormattedDoubleNumber(BaseUnits);
                if (m_info != null)
                {
                    f.RoundingMode = m_info.RoundingMode;
                    f.NumberDigits = m_info.NumberDigits;
                    f.UnitsPrefix = m_info.UnitsPrefix;
                }
                // Only the number and prefix parts of the formatter's result are kept. The units
                // part is always BaseUnitsString.
                string[] s = f.GetNumberString(m_value);
                return new string[] { s[0], s[1], BaseUnitsString };
            }

            /// <summary>
            /// The range comes from the column, and assigning Minimum or Maximum is ignored.
            /// </summary>
            public double Minimum { get { return m_info.Minimum; } set { } }
            public double Maximum { get { return m_info.Maximum; } set { } }
            /// <summary>
            /// The decimal casts convert through double. A double outside decimal's range, such as
            /// infinity or NaN, makes the cast throw OverflowException.
            /// </summary>
            public decimal MinimumDecimal { get { return (decimal)Minimum; } set { } }
            public decimal MaximumDecimal { get { return (decimal)Maximum; } set { } }
            public decimal ValueDecimal { get { return (decimal)Value; } set { Value = (double)value; } }
            /// <summary>
            /// The default is 0 whatever the column range is, so ResetToDefaults sets the value to
            /// 0.
            /// </summary>
            public double DefaultValue { get { return 0; } }
            public decimal DefaultValueDecimal { get { return 0; } }
            /// <summary>
            /// Auto is only stored; changing it raises no event.
            /// </summary>
            public bool Auto { get; set; }
            /// <summary>
            /// The point is always sensitive and never reports itself disposed.
            /// </summary>
            public bool Sensitive { get { return true; } }
            public bool Disposed { get { return false; } }
            /// <summary>
            /// The column's DisplayName serves as both the short and the long name.
            /// </summary>
            public string ShortName { get { return m_info.DisplayName; } }
            public string LongName { get { return m_info.DisplayName; } }
            public void ResetToDefaults() { Value = DefaultValue; }
            public void GetRange(out double minimum, out double maximum) { minimum = Minimum; maximum = Maximum; }
            public void GetRangeDecimal(out decimal minimum, out decimal maximum) { minimum = MinimumDecimal; maximum = MaximumDecimal; }
            /// <summary>
            /// Always returns OK, even for a value outside Minimum and Maximum. For example,
            /// SetValue(1e9) with Maximum 10 stores 1e9.
            /// </summary>
            public SetVal SetValue(double val) { Value = val; return SetVal.OK; }
            /// <summary>
            /// The units argument is not used; the value is stored as given.
            /// </summary>
            public SetVal SetValue(double val, UnitsType units) { return SetValue(val); }
            public SetVal SetValueDecimal(decimal val) { return SetValue((double)val); }
            public SetVal SetValueDecimal(decimal val, UnitsType units) { return SetValue((double)val); }
            public double GetValue(UnitsType units) { return Value; }
            public decimal GetValueDecimal(UnitsType units) { return ValueDecimal; }
            /// <summary>
            /// All the minimum, maximum, range and increment setters below report NoChange and
            /// alter nothing.
            /// </summary>
            public SetVal SetMinimum(double minimum) { return SetVal.NoChange; }
            public SetVal SetMinimumDecimal(decimal minimum) { return SetVal.NoChange; }
            public SetVal SetMaximum(double maximum) { return SetVal.NoChange; }
            public SetVal SetMaximumDecimal(decimal maximum) { return SetVal.NoChange; }
            public SetVal SetMinimum(double minimum, UnitsType units) { return SetVal.NoChange; }
            public SetVal SetMinimumDecimal(decimal minimum, UnitsType units) { return SetVal.NoChange; }
            public SetVal SetMaximum(double maximum, UnitsType units) { return SetVal.NoChange; }
            public SetVal SetMaximumDecimal(decimal maximum, UnitsType units) { return SetVal.NoChange; }
            public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize) { return SetVal.NoChange; }
            public SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize) { return SetVal.NoChange; }
            public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units) { return SetVal.NoChange; }
            public SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize, UnitsType units) { return SetVal.NoChange; }
            /// <summary>
            /// The increment size is 0, and Increment and Decrement report NoChange, so stepping
            /// never moves the value.
            /// </summary>
            public double GetIncrementSize(IncrementPolicySet policySet) { return 0; }
            public decimal GetIncrementSizeDecimal(IncrementPolicySet policySet) { return 0; }
            public SetVal Decrement(IncrementPolicySet policySet, long decrementAmount) { return SetVal.NoChange; }
            public SetVal Increment(IncrementPolicySet policySet, long incrementAmount) { return SetVal.NoChange; }
            public SetVal SetRange(double minimum, double maximum) { return SetVal.NoChange; }
            public SetVal SetRangeDecimal(decimal minimum, decimal maximum) { return SetVal.NoChange; }
            public SetVal SetRange(double minimum, double maximum, UnitsType units) { return SetVal.NoChange; }
            public SetVal SetRangeDecimal(decimal minimum, decimal maximum, UnitsType units) { return SetVal.NoChange; }
            public SetVal SetRangeAndSize(double minimum, double maximum, IncrementPolicySet policySet, double fixedIncrementSize) { return SetVal.NoChange; }
            public SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum, IncrementPolicySet policySet, decimal fixedIncrementSize) { return SetVal.NoChange; }
            public SetVal SetRangeAndSize(double minimum, double maximum, IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units) { return SetVal.NoChange; }
            public SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum, IncrementPolicySet policySet, decimal fixedIncrementSize, UnitsType units) { return SetVal.NoChange; }
            /// <summary>
            /// Stores the flag and reports OK.
            /// </summary>
            public SetVal SetAuto(bool auto) { Auto = auto; return SetVal.OK; }
            /// <summary>
            /// Every ToStrings overload ignores its arguments and formats the stored value with the
            /// column's settings. ToStrings(double) formats m_value, not val.
            /// </summary>
            public string[] ToStrings(NumericAttribute whichAttribute) { return ToStrings(); }
            public string[] ToStrings(NumericAttribute whichAttribute, MetricPrefix prefix, RoundMode mode, int numDigits) { return ToStrings(); }
            public string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits) { return ToStrings(); }
            public string[] ToStrings(RoundMode mode, int numDigits) { return ToStrings(); }
            public string[] ToStrings(double val) { return ToStrings(); }
        }
    }
}
