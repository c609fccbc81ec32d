using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// A result holding a list of scalar values of one kind (one per pulse, spur, ...). Each
    /// element is reached as an IScalarResult through GetElement; all share units and format.
    /// </summary>
    public partial class ScalarResultArrayCell : ResultCellBase
    {
        private List<double> m_values = new List<double>();
        private IUnitsConverter m_unitsConverter;
        private string m_unitsSuffix;
        private FormattedDoubleNumber m_formatter = new FormattedDoubleNumber();
        private UnitsType m_baseUnits;
        private UnitsType m_internalUnits;

        public ScalarResultArrayCell(InstrumentStateDatabase db, string name, UnitsType internalUnits)
            : base(db, name)
        {
            m_internalUnits = m_baseUnits = internalUnits;
        }

        public ScalarResultArrayCell(InstrumentStateDatabase db, string name, ResultLimitInformation info)
            : base(db, name, info)
        {
            m_internalUnits = m_baseUnits = UnitsType.None;
        }

        public int Count
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_values.Count;
            }
        }

        public UnitsType BaseUnits { get { return m_baseUnits; } }

        public void InitializeDynamicUnits(IUnitsConverter unitsConverter)
        {
            m_unitsConverter = unitsConverter;
        }

        public override void SetDisplayAttributes(DisplayAttributes attr)
        {
            SetDisplayAttributes(attr.ShortName, attr.LongName);
            m_formatter.UnitsPrefix = attr.UnitsPrefix;
            m_formatter.RoundingMode = attr.RoundingMode;
            m_formatter.NumberDigits = attr.NumberRoundingDigits;
            m_baseUnits = attr.BaseUnits;
        }

        public virtual void SetUnits(UnitsType units)
        {
            if (m_baseUnits != units)
            {
                m_baseUnits = units;
                NewValue();
                Changed(ChangeReason.ValueChanged | ChangeReason.Change2);
            }
        }

        public virtual void SetUnitsSuffix(string suffix) { m_unitsSuffix = suffix; }
        public override void SetUnitsPrefix(MetricPrefix prefix) { m_formatter.UnitsPrefix = prefix; }
        public override void SetRoundMode(RoundMode mode) { m_formatter.RoundingMode = mode; }
        public override void SetNumberRoundingDigits(int numDigits) { m_formatter.NumberDigits = numDigits; }

        /// <summary>A view of one element as a scalar result.</summary>
        public IScalarResult GetElement(int index)
        {
            return new Element(this, index);
        }

        public virtual void AddElement(double val)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_values.Add(ConvertIn(val, m_baseUnits));
                Changed(ChangeReason.ValueChanged);
            }
        }

        public virtual void RemoveElement()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_values.Count > 0)
                {
                    m_values.RemoveAt(m_values.Count - 1);
                    Changed(ChangeReason.ValueChanged);
                }
            }
        }

        public virtual void Clear()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_values.Clear();
                SetStatus(ResultStatus.Invalid);
                Changed(ChangeReason.ValueChanged);
            }
        }

        public override void Invalidate()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                for (int i = 0; i < m_values.Count; i++)
                {
                    m_values[i] = ScalarResult.InvalidValue;
                }
                base.Invalidate();
            }
        }

        public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool fullResults, int index)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                double v = ConvertIn(val, units);
                SetAcquisitionTimeSpan(timeSpan);
                if (m_values[index] == v)
                {
                    return SetVal.NoChange;
                }
                SetStatus(fullResults ? ResultStatus.ValidComplete : ResultStatus.ValidPartial);
                NewValue();
                m_values[index] = v;
                Changed(ChangeReason.ValueChanged);
                return SetVal.OK;
            }
        }

        protected virtual double GetValue(UnitsType units, int index)
        {
            using (ISDB.BeginImplicitTransaction())
                return ConvertOut(m_values[index], units);
        }

        protected double ConvertIn(double x, UnitsType units)
        {
            return (m_unitsConverter != null && units != m_internalUnits) ? (double)m_unitsConverter.Convert(RSAMath.SafeConvert(x), units, m_internalUnits) : x;
        }

        protected double ConvertOut(double x, UnitsType units)
        {
            if (double.IsNaN(x) || x == ScalarResult.InvalidValue || m_unitsConverter == null || units == m_internalUnits)
            {
                return x;
            }
            try
            {
                return (double)m_unitsConverter.Convert(RSAMath.SafeConvert(x), m_internalUnits, units);
            }
            catch
            {
                return x;
            }
        }

        private string[] ToStrings(FormattedDoubleNumber formatter, int index)
        {
            string[] rc;
            double v = GetValue(m_baseUnits, index);
            if ((Status == ResultStatus.ValidComplete || Status == ResultStatus.ValidPartial) && v != ScalarResult.InvalidValue)
            {
                rc = formatter.GetNumberString(v, m_baseUnits);
            }
            else
            {
                rc = new string[] { "--", AttributedEnum.ToString(m_baseUnits) };
            }
            if (rc != null && rc.Length > 1 && m_unitsSuffix != null)
            {
                rc[1] += m_unitsSuffix;
            }
            return rc;
        }

        public event EventHandler ValueChanged
        {
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }

        public event EventHandler BaseUnitsChanged
        {
            add { addEvent(value, ChangeReason.Change2); }
            remove { removeEvent(value, ChangeReason.Change2); }
        }

        private class Element : RemotableObject, IScalarResult
        {
            private ScalarResultArrayCell m_array;
            private int m_index;

            public Element(ScalarResultArrayCell array, int index)
            {
                m_array = array;
                m_index = index;
            }

            public double Value { get { return m_array.GetValue(m_array.m_baseUnits, m_index); } }
            public UnitsType BaseUnits { get { return m_array.m_baseUnits; } }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan) { return m_array.SetValue(val, timeSpan, m_array.m_baseUnits, true, m_index); }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units) { return m_array.SetValue(val, timeSpan, units, true, m_index); }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, bool fullResults) { return m_array.SetValue(val, timeSpan, m_array.m_baseUnits, fullResults, m_index); }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool fullResults) { return m_array.SetValue(val, timeSpan, units, fullResults, m_index); }
            public double GetValue(UnitsType units) { return m_array.GetValue(units, m_index); }
            public string[] ToStrings() { return m_array.ToStrings(m_array.m_formatter, m_index); }

            public string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits)
            {
                FormattedDoubleNumber f = new FormattedDoubleNumber();
                f.UnitsPrefix = prefix;
                f.RoundingMode = mode;
                f.NumberDigits = numDigits;
                return m_array.ToStrings(f, m_index);
            }

            public string[] ToStrings(RoundMode mode, int numDigits) { return ToStrings(m_array.m_formatter.UnitsPrefix, mode, numDigits); }

            public double Convert(double val, UnitsType fromUnits, UnitsType toUnits)
            {
                return m_array.m_unitsConverter == null || double.IsNaN(val) ? val : (double)m_array.m_unitsConverter.Convert(RSAMath.SafeConvert(val), fromUnits, toUnits);
            }

            public ResultLimitInformation ResultInformation { get { return m_array.ResultInformation; } }
            public AcquisitionTimeSpan TimeSpan { get { return m_array.TimeSpan; } }
            public ResultStatus Status { get { return m_array.Status; } }
            public ulong NewValueCount { get { return m_array.NewValueCount; } }
            public bool Disposed { get { return m_array.Disposed; } }
            public void Invalidate() { m_array.SetValue(ScalarResult.InvalidValue, m_array.TimeSpan, m_array.m_internalUnits, false, m_index); }
            public event EventHandler ValueChanged { add { m_array.ValueChanged += value; } remove { m_array.ValueChanged -= value; } }
            public event EventHandler BaseUnitsChanged { add { m_array.BaseUnitsChanged += value; } remove { m_array.BaseUnitsChanged -= value; } }
            public event EventHandler TimeSpanChanged { add { m_array.TimeSpanChanged += value; } remove { m_array.TimeSpanChanged -= value; } }
            public event EventHandler StatusChanged { add { m_array.StatusChanged += value; } remove { m_array.StatusChanged -= value; } }
            public event EventHandler Disposed2 { add { m_array.Disposed2 += value; } remove { m_array.Disposed2 -= value; } }
        }
    }
}
