/*
 * Keeps a graph's horizontal offset and scale as numeric cells that copy an input offset cell and
 * an input range cell, and stop following them once the user changes offset or scale directly. The
 * constructor only builds the child cells; nothing follows until InitializeCenter or
 * InitializeStart has named the input cells, because Update and UpdateOffsetScale return early
 * while m_inputOffset is null. Initialize wires the dependencies so that Update runs when inputs,
 * offset, scale or the reset flag change. Update then marks zooms, widens the offset limits and
 * lets scale and offset follow.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Horizontal display scale of a graph: offset and scale follow the input cells (centre and
    /// span, or start and length) until the user zooms; the reset cell returns them to the inputs.
    /// </summary>
    public class HorizontalScaleCells : CompositeCell
    {
        private int m_numDigits;
        private UnitsType m_units;
        private NumericCell m_offset;
        private NumericCell m_scale;
        private BooleanCell m_resetScale;
        private BooleanCell m_zoomed;
        private NumericCell m_inputOffset;
        private NumericCell m_inputRange;
        /// <summary>
        /// True when the offset is the middle of the display; it removes the range term from the
        /// lower offset limit.
        /// </summary>
        private bool m_centered;
        /// <summary>
        /// Raised only while Restore runs, so SetOffsetLimits leaves the limits alone while
        /// archived values are loaded.
        /// </summary>
        private bool m_restoring;
        private AxisWindow m_axisWindow;

        /// <summary>
        /// When true, changed inputs move the scale even after a zoom; Initialize overwrites it
        /// with resetOnInputs.
        /// </summary>
        public bool ResetScaleOnInputsChanged;
        /// <summary>
        /// Only consulted once the values follow: with it true, a zoomed display that follows
        /// changed inputs also takes the input offset, not only the range.
        /// </summary>
        public bool ResetScaleAndOffsetOnInputsChanged = true;

        public HorizontalScaleCells(InstrumentStateDatabase db, string name, int numDigits, UnitsType units)
            : base(db, name)
        {
            // Stored before CreateChildren, which reads both to build the offset and scale cells.
            m_numDigits = numDigits;
            m_units = units;
            CreateChildren();
        }

        public NumericCell OffsetCell { get { return m_offset; } }
        public NumericCell ScaleCell { get { return m_scale; } }
        public BooleanCell ResetScaleCell { get { return m_resetScale; } }
        public BooleanCell Zoomed { get { return m_zoomed; } }
        public IAxisWindow HorizontalAxisWindow { get { return m_axisWindow; } }
        protected bool RestoringSetup { get { return m_restoring; } }

        public override void CreateChildren()
        {
            base.CreateChildren();
            m_offset = new NumericCell(ISDB, "offset", 0, 0, m_numDigits, m_units);
            AddChild(m_offset);
            m_scale = new NumericCell(ISDB, "scale", 1, 1, m_numDigits, m_units);
            AddChild(m_scale);
            // Works as a trigger: UpdateOffsetScale acts only when its value changed to true, and
            // Savable off keeps it out of saved state.
            m_resetScale = new BooleanCell(ISDB, "resetScale", false, false);
            m_resetScale.Savable = false;
            m_resetScale.AlwaysChanged = true;
            AddChild(m_resetScale);
            m_zoomed = new BooleanCell(ISDB, "zoomed", false, false);
            AddChild(m_zoomed);
        }

        /// <summary>Offset is the middle of the display: it follows the centre, scale the span.</summary>
        public void InitializeCenter(NumericCell centerCell, NumericCell spanCell, decimal center, decimal span, bool resetOnInputs)
        {
            Initialize(centerCell, spanCell, center, span, resetOnInputs, true);
        }

        /// <summary>Offset is the left edge of the display: it follows the start, scale the length.</summary>
        public void InitializeStart(NumericCell startCell, NumericCell rangeCell, decimal start, decimal range, bool resetOnInputs)
        {
            Initialize(startCell, rangeCell, start, range, resetOnInputs, false);
        }

        private void Initialize(NumericCell offsetCell, NumericCell rangeCell, decimal offset, decimal range, bool resetOnInputs, bool centered)
        {
            m_inputOffset = offsetCell;
            m_inputRange = rangeCell;
            m_centered = centered;
            ResetScaleOnInputsChanged = resetOnInputs;
            // Seeds offset and scale with the given values before any input change has been seen.
            m_offset.InternalSetValue(offset);
            m_scale.InternalSetValue(range);
            m_axisWindow = new AxisWindow(m_offset, m_scale, centered ? OffsetMode.Mid : OffsetMode.Beginning, m_resetScale);
            // Offset and scale depend on both inputs and on the reset flag, so each of these
            // changes reaches them.
            foreach (NumericCell c in new NumericCell[] { m_offset, m_scale })
            {
                c.MakeDependentOn(offsetCell);
                c.MakeDependentOn(rangeCell);
                c.MakeDependentOn(m_resetScale);
            }
            // The composite also depends on all five cells; its Update is where the following
            // actually happens.
            MakeDependentOn(m_offset);
            MakeDependentOn(m_scale);
            MakeDependentOn(offsetCell);
            MakeDependentOn(rangeCell);
            MakeDependentOn(m_resetScale);
            SetOffsetLimits();
        }

        protected virtual bool IsZoomInitiator(Cell cell)
        {
            return cell == m_offset || cell == m_scale;
        }

        /// <summary>The offset may move over the range the input offset may take.</summary>
        protected virtual void SetOffsetLimits()
        {
            if (m_inputOffset != null && !m_restoring && !ISDB.Defaulting)
            {
                // Example in start mode: input offset 0 to 1000 and range maximum 500 give offset
                // limits -500 to 1500; centred, the limits are 0 to 1500.
                m_offset.SetRangeDecimal(m_inputOffset.MinimumDecimal - (m_centered ? 0 : m_inputRange.MaximumDecimal), m_inputOffset.MaximumDecimal + m_inputRange.MaximumDecimal);
            }
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // try/finally clears the flag even when the base restore throws.
            m_restoring = true;
            try
            {
                base.Restore(archive, restoreWhat);
            }
            finally
            {
                m_restoring = false;
            }
        }

        public override void Update()
        {
            base.Update();
            if (m_inputOffset == null)
            {
                return;
            }
            // A transaction started by a direct change of offset or scale counts as a zoom.
            if (IsZoomInitiator(ISDB.TransactionInitiator))
            {
                m_zoomed.Value = true;
            }
            // The limits derive from the inputs' minimum, maximum and range maximum, so they are
            // redone when an input value changes.
            if (ISDB.CellChangeReasonIncludes(m_inputOffset, ChangeReason.ValueChanged) || ISDB.CellChangeReasonIncludes(m_inputRange, ChangeReason.ValueChanged))
            {
                SetOffsetLimits();
            }
            // Offset and scale follow here, not in their update functions, which derived
            // classes take for their own display cells (FrequencyScaleCells).
            UpdateOffsetScale(m_scale);
            UpdateOffsetScale(m_offset);
        }

        private void UpdateOffsetScale(Cell thisCell)
        {
            if (m_inputOffset == null)
            {
                return;
            }
            // The reset counts only when its value changed in this transaction and is now true; a
            // change to false does nothing.
            bool reset = ISDB.CellChangeReasonIncludes(m_resetScale, ChangeReason.ValueChanged) && m_resetScale.Value;
            bool inputs = ISDB.CellChangeReasonIncludes(m_inputOffset, ChangeReason.ValueChanged) || ISDB.CellChangeReasonIncludes(m_inputRange, ChangeReason.ValueChanged);
            if (reset)
            {
                m_zoomed.Value = false;
            }
            // Example: zoomed, range changed, ResetScaleOnInputsChanged false gives no follow; set
            // to true, the scale follows, and the offset follows too because
            // ResetScaleAndOffsetOnInputsChanged defaults to true.
            bool follow = reset || (inputs && (!m_zoomed.Value || ResetScaleOnInputsChanged));
            if (!follow)
            {
                return;
            }
            if (thisCell == m_scale)
            {
                m_scale.InternalSetValue(m_inputRange.ValueDecimal);
            }
            else if (reset || !m_zoomed.Value || ResetScaleAndOffsetOnInputsChanged)
            {
                m_offset.InternalSetValue(m_inputOffset.ValueDecimal);
            }
        }
    }
}
