using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A numeric cell that shows another numeric cell in the units set as BaseUnits (for example an
    /// analysis length kept in seconds, shown in symbols), converting with a units converter; a value
    /// set here is converted back and set on that cell.
    /// </summary>
    public class CellUnitsAdaptor : NumericCell
    {
        private NumericCell m_source;
        private IUnitsConverter m_converter;
        private UnitsType m_sourceUnits;

        public CellUnitsAdaptor(NumericCell source, IUnitsConverter converter, string name)
            : base(source.ISDB, name + source.Name, source.ValueDecimal, source.ValueDecimal, source.BaseUnits)
        {
            m_source = source;
            m_converter = converter;
            m_sourceUnits = source.BaseUnits;
            // The cell shown takes its own default; defaulting this one would set that cell as an
            // entry (its value when this was made) and turn its Auto off.
            Defaultable = false;
            MakeDependentOn(source);
        }

        public new UnitsType BaseUnits
        {
            get { return base.BaseUnits; }
            set
            {
                SetUnits(value);
                Follow();
            }
        }

        public void SetNumericDisplayAttributes(UnitsType units, MetricPrefix prefix, RoundMode mode, int numDigits)
        {
            SetDisplayAttributes(new DisplayAttributes(ShortName, LongName, units, prefix, mode, numDigits));
        }

        /// <summary>A cell the conversion depends on (the symbol rate): a change of it converts again.</summary>
        public void AddConverterDependee(Cell cell)
        {
            MakeDependentOn(cell);
        }

        public override void Update()
        {
            base.Update();
            Follow();
        }

        private void Follow()
        {
            base.setValue(m_converter.Convert(m_source.ValueDecimal, m_sourceUnits, base.BaseUnits));
        }

        protected override SetVal setValue(decimal val)
        {
            SetVal sv = m_source.SetValueDecimal(m_converter.Convert(val, base.BaseUnits, m_sourceUnits));
            Follow();
            return sv;
        }
    }
}
