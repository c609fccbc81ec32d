/*
 * Stores one value per element in three parallel lists: values in internal units, time spans, and
 * Element wrappers. The lists are always grown and shrunk together at the end, so position i in
 * each refers to the same element, and each Element's fixed index stays valid while it is in the
 * list. Element forwards every read, write, formatting call and event to the owning cell along
 * with its index. Events and the new-value count belong to the whole cell, so a change to any
 * element is seen by subscribers of every element. Values are converted between caller units and
 * internal units on the way in and out.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A scalar result with one value per element (one per pulse, per spur, ...). Units, converter
    /// and display format are the cell's; each element is reached as an IScalarResult.
    /// </summary>
    public class ScalarResultArrayCell : ScalarResultCell
    {
        readonly List<double> m_values = new List<double>();
        readonly List<AcquisitionTimeSpan> m_timeSpans = new List<AcquisitionTimeSpan>();
        readonly List<Element> m_elements = new List<Element>();
        /// <summary>
        /// These are the units the stored values are kept in; SetElement and ConvertOut convert to
        /// and from them.
        /// </summary>
        readonly UnitsType m_internalUnits;

        public ScalarResultArrayCell(InstrumentStateDatabase db, string name, UnitsType internalUnits) : base(db, name, internalUnits)
        {
            m_internalUnits = internalUnits;
        }

        public ScalarResultArrayCell(InstrumentStateDatabase db, string name, ResultLimitInformation info) : base(db, name, info)
        {
            // Without result information or its attributes, the internal units fall back to None.
            m_internalUnits = info != null && info.ResultAttributes != null ? info.ResultAttributes.BaseUnits : UnitsType.None;
        }

        public int Count
        {
            get { return m_values.Count; }
            // Example: going from 2 to 5 appends three zero elements, and going from 5 to 2
            // removes the last three. Each step raises its own ValueChanged.
            set
            {
                while (m_values.Count < value) AddElement(0);
                while (m_values.Count > value) RemoveElement();
            }
        }

        /// <summary>Appends an element holding val (in the internal units).</summary>
        public virtual void AddElement(double val)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_values.Add(val);
                // A new element starts with an invalid time span.
                m_timeSpans.Add(AcquisitionTimeSpan.InvalidTimeSpan);
                // The wrapper's index is the new last position, matching the value just added.
                m_elements.Add(new Element(this, m_values.Count - 1));
                Changed(ChangeReason.ValueChanged);
            }
        }

        /// <summary>Removes the last element.</summary>
        public virtual void RemoveElement()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Removing from an empty array raises no change.
                if (m_values.Count > 0)
                {
                    m_values.RemoveAt(m_values.Count - 1);
                    m_timeSpans.RemoveAt(m_timeSpans.Count - 1);
                    m_elements.RemoveAt(m_elements.Count - 1);
                    Changed(ChangeReason.ValueChanged);
                }
            }
        }

        /// <summary>Removes every element.</summary>
        public void Clear()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_values.Clear();
                m_timeSpans.Clear();
                m_elements.Clear();
                Changed(ChangeReason.ValueChanged);
            }
        }

        /// <summary>The element at index, or null outside the array.</summary>
        public IScalarResult GetElement(int index)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Out-of-range indexes give null rather than throwing.
                return index >= 0 && index < m_elements.Count ? m_elements[index] : null;
            }
        }

        public override void Invalidate()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                base.Invalidate();
                // After base.Invalidate sets the cell status, every value is overwritten with
                // InvalidValue while the time spans are kept. One ValueChanged is raised for the
                // whole pass, even for an empty array.
                for (int i = 0; i < m_values.Count; i++)
                {
                    m_values[i] = ScalarResult.InvalidValue;
                }
                Changed(ChangeReason.ValueChanged);
            }
        }

        protected virtual bool IsValid(int index)
        {
            // A value counts as valid only if its index is in range, it is not InvalidValue and it
            // is not NaN. A NaN written through SetElement therefore reads as invalid.
            return index >= 0 && index < m_values.Count && m_values[index] != ScalarResult.InvalidValue && !double.IsNaN(m_values[index]);
        }

        protected virtual double GetValue(UnitsType units, int index)
        {
            return IsValid(index) ? ConvertOut(m_values[index], units) : ScalarResult.InvalidValue;
        }

        /// <summary>Converts a value in the internal units to units.</summary>
        protected double ConvertOut(double val, UnitsType units)
        {
            return Convert(val, m_internalUnits, units);
        }

        protected virtual string[] ToStrings(int index)
        {
            DisplayAttributes attr = GetDisplayAttributes();
            return ToStrings(attr.UnitsPrefix, attr.RoundingMode, attr.NumberRoundingDigits, index);
        }

        protected virtual string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits, int index)
        {
            if (!IsValid(index))
            {
                // An invalid element shows "--" with the name of the base units instead of a
                // formatted number.
                return new string[] { "--", AttributedEnum.ToString(BaseUnits) };
            }
            FormattedDoubleNumber formatter = new FormattedDoubleNumber();
            formatter.UnitsPrefix = prefix;
            formatter.RoundingMode = mode;
            formatter.NumberDigits = numDigits;
            // The value is read in BaseUnits, which GetValue converts from the internal units. It
            // is then formatted with the caller's prefix, rounding mode and digits.
            return formatter.GetNumberString(GetValue(BaseUnits, index), BaseUnits);
        }

        SetVal SetElement(int index, double val, AcquisitionTimeSpan timeSpan, UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // The incoming value is converted to internal units first, so the equality test
                // below compares like units.
                double v = Convert(val, units, m_internalUnits);
                // The time span is stored before the comparison, so it is updated even when
                // NoChange is returned, and no change is raised for it.
                m_timeSpans[index] = timeSpan;
                if (m_values[index] == v)
                {
                    return SetVal.NoChange;
                }
                m_values[index] = v;
                Changed(ChangeReason.ValueChanged);
                return SetVal.OK;
            }
        }

        void InvalidateElement(int index)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Only a value that is not already InvalidValue is overwritten and reported, so
                // repeated invalidation raises nothing.
                if (m_values[index] != ScalarResult.InvalidValue)
                {
                    m_values[index] = ScalarResult.InvalidValue;
                    Changed(ChangeReason.ValueChanged);
                }
            }
        }

        /// <summary>One element, read and written through its array.</summary>
        sealed class Element : IScalarResult
        {
            readonly ScalarResultArrayCell m_cell;
            /// <summary>
            /// Fixed at creation. It stays equal to this wrapper's position because elements are
            /// only removed from the end.
            /// </summary>
            readonly int m_index;

            public Element(ScalarResultArrayCell cell, int index)
            {
                m_cell = cell;
                m_index = index;
            }

            public double Value { get { return m_cell.GetValue(m_cell.BaseUnits, m_index); } }
            public UnitsType BaseUnits { get { return m_cell.BaseUnits; } }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan) { return m_cell.SetElement(m_index, val, timeSpan, m_cell.BaseUnits); }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units) { return m_cell.SetElement(m_index, val, timeSpan, units); }
            /// <summary>
            /// The fullResults flag is not used; these overloads forward to the ones without it.
            /// </summary>
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, bool fullResults) { return SetValue(val, timeSpan); }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool fullResults) { return SetValue(val, timeSpan, units); }
            public double GetValue(UnitsType units) { return m_cell.GetValue(units, m_index); }
            public string[] ToStrings() { return m_cell.ToStrings(m_index); }
            public string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits) { return m_cell.ToStrings(prefix, mode, numDigits, m_index); }
            public string[] ToStrings(RoundMode mode, int numDigits) { return m_cell.ToStrings(m_cell.GetDisplayAttributes().UnitsPrefix, mode, numDigits, m_index); }
            public double Convert(double val, UnitsType fromUnits, UnitsType toUnits) { return m_cell.Convert(val, fromUnits, toUnits); }
            /// <summary>
            /// Element events are the cell's own, so a handler added here also fires for changes to
            /// any other element.
            /// </summary>
            public event EventHandler ValueChanged { add { m_cell.ValueChanged += value; } remove { m_cell.ValueChanged -= value; } }
            public event EventHandler BaseUnitsChanged { add { m_cell.BaseUnitsChanged += value; } remove { m_cell.BaseUnitsChanged -= value; } }
            public ResultLimitInformation ResultInformation { get { return m_cell.ResultInformation; } }
            public AcquisitionTimeSpan TimeSpan { get { return m_cell.m_timeSpans[m_index]; } }
            /// <summary>
            /// An element's status comes only from its own value: ValidComplete when valid,
            /// otherwise Invalid, regardless of the cell's Status.
            /// </summary>
            public ResultStatus Status { get { return m_cell.IsValid(m_index) ? ResultStatus.ValidComplete : ResultStatus.Invalid; } }
            public ulong NewValueCount { get { return m_cell.NewValueCount; } }
            public void Invalidate() { m_cell.InvalidateElement(m_index); }
            public event EventHandler TimeSpanChanged { add { m_cell.TimeSpanChanged += value; } remove { m_cell.TimeSpanChanged -= value; } }
            public event EventHandler StatusChanged { add { m_cell.StatusChanged += value; } remove { m_cell.StatusChanged -= value; } }
            public bool Disposed { get { return m_cell.Disposed; } }
            public event EventHandler Disposed2 { add { m_cell.Disposed2 += value; } remove { m_cell.Disposed2 -= value; } }
        }
    }
}
