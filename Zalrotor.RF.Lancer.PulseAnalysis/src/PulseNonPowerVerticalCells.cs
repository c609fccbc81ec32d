/*
 * Provides vertical-axis cells for pulse displays whose values are not log power, built on
 * VerticalCells with offset mode Mid. Both constructors derive the top-of-graph and offset limits
 * from the bottom and scale limits, and SetRanges applies that same derivation later. A
 * reset-scale boolean child restores a stored default scale and bottom whenever it is written. The
 * IVerticalCells members are implemented explicitly and forward to the base cells. LogMode is
 * fixed at false and dBperDivCell at null.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class PulseNonPowerVerticalCells : VerticalCells, IVerticalCells
    {
        private decimal m_defaultBottomOfGraph;
        private decimal m_defaultScale;
        private BooleanCell m_resetScale;

        /// <summary>
        /// Top limits are bottom plus scale, and offset limits are bottom plus half the scale (the
        /// midpoint). For example, bottom -1..1 and scale 0.1..10 give a top of -0.9..11 and an
        /// offset of -0.95..6.
        /// </summary>
        public PulseNonPowerVerticalCells(InstrumentStateDatabase db, string name, 
            decimal minBottomOfGraph, decimal maxBottomOfGraph, decimal minScale, decimal maxScale, 
            UnitsType units, int numDigits)
            :base(db, name, minBottomOfGraph, maxBottomOfGraph, minScale, maxScale, 
            minBottomOfGraph + minScale, maxBottomOfGraph + maxScale, minBottomOfGraph + minScale / 2.0m, maxBottomOfGraph + maxScale / 2.0m,
            units, OffsetMode.Mid, numDigits)
        {
            // Without explicit defaults, a reset puts the bottom at its minimum and the scale at
            // its maximum.
            m_defaultBottomOfGraph = minBottomOfGraph;
            m_defaultScale = maxScale;
        }

        public PulseNonPowerVerticalCells(InstrumentStateDatabase db, string name,
            decimal minBottomOfGraph, decimal maxBottomOfGraph, decimal minScale, decimal maxScale,
            decimal defaultBottomOfGraph, decimal defaultScale,
            UnitsType units, int numDigits)
            : base(db, name, minBottomOfGraph, maxBottomOfGraph, minScale, maxScale, 
            minBottomOfGraph + minScale, maxBottomOfGraph + maxScale, minBottomOfGraph + minScale / 2.0m, maxBottomOfGraph + maxScale / 2.0m,
            units, OffsetMode.Mid, numDigits)
        {
            m_defaultBottomOfGraph = defaultBottomOfGraph;
            m_defaultScale = defaultScale;
        }

        public BooleanCell ResetScaleCell
        {
            get
            {
                return m_resetScale;
            }
        }

        /// <summary>
        /// Always returns null, because this axis has no dB-per-division setting.
        /// </summary>
        public  NumericCell dBperDivCell
        {
            get
            {
                return null;
            }
        }

        public void SetNumericDisplayAttributes(UnitsType units, MetricPrefix prefix, RoundMode mode, int digits)
        {
            this.ScaleCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
            this.TopOfGraphCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
            this.BottomOfGraphCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
            this.OffsetCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
        }

        /// <summary>
        /// Recomputes the derived top and offset limits with the same formulas the constructors
        /// use.
        /// </summary>
        public void SetRanges( decimal minBottomOfGraph, decimal maxBottomOfGraph, decimal minScale, decimal maxScale)
        {
            this.SetRanges(minBottomOfGraph, maxBottomOfGraph, minScale, maxScale, 
                minBottomOfGraph + minScale, maxBottomOfGraph + maxScale, minBottomOfGraph + minScale / 2.0m, maxBottomOfGraph + maxScale / 2.0m);
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_resetScale = new BooleanCell(this.ISDB, "StatsVCResetScale", false, false);
            // AlwaysChanged makes every write count as a change, even when the value is the same.
            // The cell is neither saved nor touchable.
            m_resetScale.AlwaysChanged = true;
            m_resetScale.Savable = false;
            m_resetScale.Touchable = false;
            m_resetScale.UpdateFunction = UpdateResetScale;
            // The self-dependency makes UpdateResetScale run whenever this cell is written.
            m_resetScale.MakeDependentOn(m_resetScale);
            this.AddChild(m_resetScale);
        }

        private void UpdateResetScale(Cell _cell)
        {
            // The reset runs only for a value change. Other change reasons on this cell do
            // nothing.
            if(ISDB.CellChangeReasonIncludes(m_resetScale, ChangeReason.ValueChanged))
            {
                DoResetScale();
            }
        }

        private void DoResetScale()
        {
            ScaleCell.ValueDecimal = m_defaultScale;
            BottomOfGraphCell.ValueDecimal = m_defaultBottomOfGraph;
        }

        // Make sense of offset and scale for non-logarithmic cell (IQ tab)
        public void SetScale(decimal offset, decimal length)
        {
            
                // With OffsetMode.Mid, the offset is the middle of the graph. Both writes share
                // one implicit transaction.
                using (ISDB.BeginImplicitTransaction())
                {
                    this.OffsetCell.SetValueDecimal(offset);
                    this.ScaleCell.SetValueDecimal(length);
                }
        }

        /// <summary>
        /// Always false, because these axes are linear.
        /// </summary>
        public bool LogMode
        {
            get
            {
                return false;
            }
        }

        NumericCell IVerticalCells.ScaleCell
        {
            get
            {
                return this.ScaleCell;
            }
        }

        NumericCell IVerticalCells.TopOfGraphCell
        {
            get
            {
                return this.TopOfGraphCell;
            }
        }

        NumericCell IVerticalCells.BottomOfGraphCell
        {
            get
            {
                return this.BottomOfGraphCell;
            }
        }

        NumericCell IVerticalCells.OffsetCell
        {
            get
            {
                return this.OffsetCell;
            }
        }

        BooleanCell IVerticalCells.AutoScaleCell
        {
            get
            {
                return this.AutoScaleCell;
            }
        }

        IAxisWindow IVerticalCells.VerticalAxisWindow
        {
            get
            {
                return this.VerticalAxisWindow;
            }
        }

    }
}
