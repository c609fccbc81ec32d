/*
 * Defines the vertical-axis cells for a statistics histogram, built on VerticalCells with a
 * pulse-count range, no units and a beginning offset mode, plus a reset-scale button cell.
 * CreateChildren adds the reset cell, hooks update functions for reset and auto scale, and builds
 * an axis window over bottom-of-graph and scale. Reset writes the constructor defaults back into
 * the scale and bottom cells. Auto scale takes the y range of the stored results and rounds its
 * maximum up to a multiple of ten, falling back to reset when no valid range exists. The
 * IVerticalCells members map onto the inherited cells, with no dB-per-div cell and log mode off.
 */
using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class StatisticsHistogramVerticalCells : VerticalCells, IVerticalCells
    {
        private BooleanCell m_resetScale;

        private IWaveformResult[] m_results;
        private ITraceParameters[] m_resultParameters;

        /// <summary>
        /// Defaults are only stored here; they take effect when the reset cell is set or auto scale
        /// finds no valid range.
        /// </summary>
        decimal m_defaultBottomOfGraph;
        decimal m_defaultScale;

        private IAxisWindow m_yAxisWindow;

        public StatisticsHistogramVerticalCells(InstrumentStateDatabase db, string name,
                                     decimal defaultBottomOfGraph, decimal defaultScale, int numDigits)
            : base(db, name,
            0, PulseParameterCells.MaxNumberPulses,
            new decimal(1), PulseParameterCells.MaxNumberPulses, UnitsType.None, OffsetMode.Beginning)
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
        /// A histogram has no dB-per-div cell, so callers of this property get null.
        /// </summary>
        public NumericCell dBperDivCell
        {
            get { return null; }
        }

        public void SetNumericDisplayAttributes(UnitsType units, MetricPrefix prefix, RoundMode mode, int digits)
        {
            ScaleCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
            TopOfGraphCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
            BottomOfGraphCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
        }

        /// <summary>
        /// Derives offset and mid-offset limits from the top and scale limits. With top 10 to 100
        /// and scale 5 to 50: offset runs from -40 to 95, and mid offset runs from -37.5 to 120.
        /// </summary>
        public void SetRanges(decimal minTopOfGraph, decimal maxTopOfGraph, decimal minScale, decimal maxScale)
        {
            decimal minOffsetTop = minTopOfGraph - maxScale;
            decimal maxOffsetTop = maxTopOfGraph - minScale;
            decimal minOffset = minTopOfGraph - maxScale;
            decimal maxOffset = maxTopOfGraph - minScale;
            decimal minMidOffset = minOffset + (minScale / 2);
            decimal maxMidOffset = maxOffset + (maxScale / 2);
            SetRanges(minOffsetTop, maxOffsetTop,
                minScale, maxScale,
                minTopOfGraph, maxTopOfGraph,
                minMidOffset, maxMidOffset);
        }

        /// <summary>
        /// Mirrored locally so GetResultsRange can read it, and passed to the base class.
        /// </summary>
        public IWaveformResult[] Results
        {
            set
            {
                m_results = value;
                base.Results = value; // Keep the base class in sync.
            }
        }

        public ITraceParameters[] ResultParameters
        {
            set
            {
                m_resultParameters = value;
                base.ResultParameters = value; // Keep the base class in sync.
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            // The axis window exists only after CreateChildren, so it may still be null here.
            if (m_yAxisWindow != null)
                (m_yAxisWindow as AxisWindow).Dispose();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Reset scale to default values button.
            m_resetScale = new BooleanCell(ISDB, "StatsVCResetScale", false, false);
            // The reset cell is treated as always changed and is not saved; its self-dependency
            // ties UpdateResetScale to writes of the cell itself.
            m_resetScale.AlwaysChanged = true;
            m_resetScale.Savable = false;
            m_resetScale.Touchable = false;
            m_resetScale.UpdateFunction = UpdateResetScale;
            m_resetScale.MakeDependentOn(m_resetScale);
            AddChild(m_resetScale);

            // Replaces the auto-scale cell's update function so auto scale uses the histogram rule
            // below.
            AutoScaleCell.UpdateFunction = UpdateAutoScale;

            // The window pairs bottom-of-graph with scale in beginning mode, so the axis reads
            // from bottom upward over one scale length.
            m_yAxisWindow = new AxisWindow(BottomOfGraphCell, ScaleCell, OffsetMode.Beginning, ResetScaleCell);
        }

        public IAxisWindow VerticalAxisWindow
        {
            get
            {
                return m_yAxisWindow;
            }
        }

        private void UpdateResetScale(Cell _cell)
        {
            // Only a value change triggers the reset; other change reasons are ignored.
            if (ISDB.CellChangeReasonIncludes(m_resetScale, ChangeReason.ValueChanged))
                DoResetScale();
        }

        private void DoResetScale()
        {
            ScaleCell.ValueDecimal = m_defaultScale;
            BottomOfGraphCell.ValueDecimal = m_defaultBottomOfGraph;
        }


        private void UpdateAutoScale(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(AutoScaleCell, ChangeReason.ValueChanged))
                DoAutoScale();
        }

        private void DoAutoScale()
        {
            float min, max;
            // Without stored results the range is reported invalid with min and max set to 0.
            bool validRange = GetResultsRange(out min, out max);
            SetAutoScaleAndOffset(validRange, min, max);
        }

        private bool GetResultsRange(out float min, out float max)
        {
            bool isValid = false;
            min = 0f;
            max = 0f;
            if (m_results != null)
            {
                isValid = GetYRange(m_results, m_resultParameters, out min, out max);
            }
            return isValid;
        }

        private void SetAutoScaleAndOffset(bool validRange, float min, float max)
        {
            if (validRange)
            {
                // Only max is used: a max of 37.2 rounds up to 40, so scale becomes 40 and the
                // bottom becomes 0, giving an axis from 0 to 40.
                decimal roundedTOG = (decimal)System.Math.Ceiling(max / 10f) * 10;
                decimal roundedOffset = 0;
                ScaleCell.ValueDecimal = roundedTOG - roundedOffset;
                BottomOfGraphCell.ValueDecimal = (decimal)System.Math.Floor(0 / 10f) * 10;
            }
            else
            {
                DoResetScale();
            }
        }

        public void SetScale(decimal offset, decimal length)
        {
            // Both writes happen in one implicit transaction. The offset goes to bottom-of-graph
            // and the length goes to scale.
            using (ISDB.BeginImplicitTransaction())
            {
                ScaleCell.SetValueDecimal(length);
                BottomOfGraphCell.SetValueDecimal(offset);
            }
        }

        public bool LogMode
        {
            get
            {
                return false;
            }
        }

        #region IVerticalCells overrides
        /// <summary>
        /// These explicit implementations only forward to the inherited cells.
        /// </summary>
        NumericCell IVerticalCells.ScaleCell
        {
            get
            {
                return ScaleCell;
            }
        }

        NumericCell IVerticalCells.TopOfGraphCell
        {
            get
            {
                return TopOfGraphCell;
            }
        }

        NumericCell IVerticalCells.BottomOfGraphCell
        {
            get
            {
                return BottomOfGraphCell;
            }
        }

        NumericCell IVerticalCells.OffsetCell
        {
            get
            {
                return OffsetCell;
            }
        }

        BooleanCell IVerticalCells.AutoScaleCell
        {
            get
            {
                return AutoScaleCell;
            }
        }

        #endregion

    }
}
