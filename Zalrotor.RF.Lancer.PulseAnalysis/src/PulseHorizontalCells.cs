/*
 * Builds the horizontal-axis cells for a pulse display: a start cell, a range cell (either created
 * here or supplied by the caller) and a HorizontalScaleCells child. That child exposes the offset,
 * scale, reset and axis-window cells that the public properties hand out. Both constructors store
 * their settings and then call CreateChildren, so every cell exists once construction returns.
 * CreateDependencies ties the offset to the scale and applies the min/max range only when both
 * limits were given. SetFullScale and SetScale write the cells inside an implicit database
 * transaction, and SetFullScale also turns the written values into defaults.
 */
using System;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class PulseHorizontalCells : CompositeCell
    {
        private NumericCell m_startCell;
        private NumericCell m_rangeCell;
        private HorizontalScaleCells m_scaleCells;
        private decimal m_minScale = -1; // disabling the range means inactive
        private decimal m_maxScale = -1; // disabling the range means inactive
        /// <summary>
        /// Both constructors overwrite this before CreateChildren runs. The start cell is built
        /// with this value plus one, so with this default that sum is exactly int.MaxValue.
        /// </summary>
        private int m_numDecimalDigits = int.MaxValue - 1;
        private UnitsType m_units = UnitsType.None;

        public PulseHorizontalCells(InstrumentStateDatabase db, string name, decimal minScale, decimal maxScale, UnitsType units, int numDecimalDigit)
            : base(db, name)
        {
            // This constructor is the only one that sets real limits. The range-cell constructor
            // leaves both limits at -1, so CreateDependencies skips SetRangeDecimal for it.
            m_minScale = minScale;
            m_maxScale = maxScale;
            m_units = units;
            m_numDecimalDigits = numDecimalDigit;

            CreateChildren();
        }

        public PulseHorizontalCells(InstrumentStateDatabase db, string name, NumericCell rangeCell, UnitsType units, int numDecimalDigit)
            : base(db, name)
        {
            // CreateChildren finds this cell non-null, so it neither creates a range cell nor adds
            // this one as a child.
            m_rangeCell = rangeCell;
            m_units = units;
            m_numDecimalDigits = numDecimalDigit;

            CreateChildren();
        }

        public NumericCell OffsetCell
        {
            get
            {
                return m_scaleCells.OffsetCell;
            }
        }

        public NumericCell ScaleCell
        {
            get
            {
                return m_scaleCells.ScaleCell;
            }
        }

        public BooleanCell ResetScaleCell
        {
            get
            {
                return m_scaleCells.ResetScaleCell;
            }
        }

        public IAxisWindow HorizontalAxisWindow
        {
            get
            {
                return m_scaleCells.HorizontalAxisWindow;
            }
        }

        /// <summary>
        /// The getter reads only the offset cell. The setter writes both cells, so they agree only
        /// when changed through this property.
        /// </summary>
        public bool IntegerMode
        {
            get
            {
                return m_scaleCells.OffsetCell.IntegerMode;
            }

            set
            {
                m_scaleCells.OffsetCell.IntegerMode = value;
                m_scaleCells.ScaleCell.IntegerMode = value;
            }

        }

        /// <summary>
        /// A negative range makes the call do nothing, and start is not written either. The maximum
        /// is set before the value, so the new range never lies above its maximum. For example,
        /// start 0 and range 10 with setRange true give maximum 10, value 10, and both cells'
        /// current values become defaults. With setRange false, only start changes and becomes a
        /// default.
        /// </summary>
        public void SetFullScale(decimal start, decimal range, bool setRange)
        {
            if (range >= 0)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_startCell.SetValueDecimal(start);
                    if (setRange)
                    {
                        m_rangeCell.MaximumDecimal = range;
                        m_rangeCell.SetValueDecimal(range);
                    }

                    m_startCell.MakeCurrentDefault();
                    if (setRange)
                    {
                        m_rangeCell.MakeCurrentDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same steps and the same negative-range guard as the three-argument overload.
        /// </summary>
        public void SetFullScale(decimal start, decimal range, decimal origin, bool setRange)
        {
            if (range >= 0)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_startCell.SetValueDecimal(start);
                    if (setRange)
                    {
                        m_rangeCell.MaximumDecimal = range;
                        m_rangeCell.SetValueDecimal(range);
                    }

                    m_startCell.MakeCurrentDefault();
                    if (setRange)
                    {
                        m_rangeCell.MakeCurrentDefault();
                    }
                }
            }
        }

        // Make sense of offset and scale for non-logarithmic cell (IQ tab)
        public void SetScale(decimal offset, decimal length)
        {

            // The offset and scale writes are grouped in one implicit transaction rather than
            // committed separately.
            using (ISDB.BeginImplicitTransaction())
            {
                m_scaleCells.OffsetCell.SetValueDecimal(offset);
                m_scaleCells.ScaleCell.SetValueDecimal(length);
            }
        }

        public void SetNumericDisplayAttributes(UnitsType units, MetricPrefix prefix, RoundMode mode, int digits)
        {
            m_scaleCells.OffsetCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
            m_scaleCells.ScaleCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            // The start cell is named from this composite's name plus "Offset". It starts at 0 and
            // carries one more decimal digit than the range cell.
            m_startCell = new NumericCell(ISDB, this.Name + "Offset", 0, 0, m_numDecimalDigits + 1);
            this.AddChild(m_startCell);

            // A range cell is created and owned here only when the caller did not supply one.
            if (m_rangeCell == null)
            {
                m_rangeCell = new NumericCell(ISDB, this.Name + "Range", 0, 0, m_numDecimalDigits);
                this.AddChild(m_rangeCell);
            }

            m_scaleCells = new HorizontalScaleCells(ISDB, this.Name + "HScale", m_numDecimalDigits, m_units);
            // The start and range cells are handed over with their default values, which are 0 for
            // cells created just above.
            m_scaleCells.InitializeStart(m_startCell, m_rangeCell, m_startCell.DefaultValueDecimal, m_rangeCell.DefaultValueDecimal, false);

            m_scaleCells.OffsetCell.UpdateFunction = UpdateOffset;
            // Input changes reset the scale but leave the offset alone.
            m_scaleCells.ResetScaleOnInputsChanged = true;
            m_scaleCells.ResetScaleAndOffsetOnInputsChanged = false;
            this.AddChild(m_scaleCells);

            // Both cells show the constructor's units with three significant digits until
            // SetNumericDisplayAttributes replaces those settings.
            m_scaleCells.OffsetCell.SetDisplayAttributes(
                new DisplayAttributes(String.Empty, "Offset", m_units, MetricPrefix.None, RoundMode.Significant, 3));
            m_scaleCells.ScaleCell.SetDisplayAttributes(
                new DisplayAttributes(String.Empty, "Scale", m_units, MetricPrefix.None, RoundMode.Significant, 3));
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Declares that the offset cell depends on the scale cell.
            m_scaleCells.OffsetCell.MakeDependentOn(m_scaleCells.ScaleCell);

            // Both limits must differ from -1. If only one was given, the range cell keeps
            // whatever range it already had.
            if (m_minScale != -1 && m_maxScale != -1)
            {
                // range scale 
                m_rangeCell.SetRangeDecimal(m_minScale, m_maxScale);
            }
        }

        public override void Update()
        {
            base.Update();
        }

        private void UpdateOffset(Cell _cell)
        {
        }
    }
}
