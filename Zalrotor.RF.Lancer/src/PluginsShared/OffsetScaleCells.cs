using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Vertical position of a graph: scale (full height), offset (middle), beginning (bottom) and
    /// end (top). The edited position moves the others; a scale change keeps the position the
    /// mode anchors (bottom, middle or top).
    /// </summary>
    public partial class OffsetScaleCells : CompositeCell
    {
        private NumericCell m_scale;
        private NumericCell m_offset;
        private NumericCell m_bottom;
        private NumericCell m_top;
        private OffsetMode m_mode;

        public OffsetScaleCells(InstrumentStateDatabase db, string name, decimal scale, decimal offset, OffsetMode mode)
            : this(db, name, scale, offset, mode, int.MaxValue)
        {
        }

        public OffsetScaleCells(InstrumentStateDatabase db, string name, decimal scale, decimal offset, OffsetMode mode, int numDigits)
            : base(db, name)
        {
            m_mode = mode;
            m_scale = new NumericCell(db, "scale", scale, scale, numDigits);
            m_offset = new NumericCell(db, "offset", offset, offset, numDigits);
            m_bottom = new NumericCell(db, "bottom", offset - scale / 2, offset - scale / 2, numDigits);
            m_top = new NumericCell(db, "top", offset + scale / 2, offset + scale / 2, numDigits);
            m_offset.UpdateFunction = UpdatePosition;
            m_bottom.UpdateFunction = UpdatePosition;
            m_top.UpdateFunction = UpdatePosition;
            AddChild(m_scale);
            AddChild(m_offset);
            AddChild(m_bottom);
            AddChild(m_top);
            ConnectDependencies();
        }

        public NumericCell ScaleCell { get { return m_scale; } }
        public NumericCell OffsetCell { get { return m_offset; } }
        public NumericCell BeginningOfGraphCell { get { return m_bottom; } }
        public NumericCell EndOfGraphCell { get { return m_top; } }

        public OffsetMode Mode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }

        public void ConnectDependencies()
        {
            foreach (NumericCell c in new NumericCell[] { m_offset, m_bottom, m_top })
            {
                c.MakeDependentOn(m_scale);
                foreach (NumericCell other in new NumericCell[] { m_offset, m_bottom, m_top })
                {
                    if (other != c)
                    {
                        c.MakeDependentOn(other);
                    }
                }
            }
        }

        public void RemoveDependencies()
        {
            foreach (NumericCell c in new NumericCell[] { m_offset, m_bottom, m_top })
            {
                c.RemoveDependencyOn(m_scale);
                foreach (NumericCell other in new NumericCell[] { m_offset, m_bottom, m_top })
                {
                    if (other != c)
                    {
                        c.RemoveDependencyOn(other);
                    }
                }
            }
        }

        /// <summary>
        /// The position edited is the one that began the transaction: change reasons last the
        /// whole transaction, so the positions set here (or all of them on a preset) read as
        /// changed too.
        /// </summary>
        private bool WasChanged(Cell c)
        {
            return c == ISDB.TransactionInitiator;
        }

        /// <summary>
        /// Recomputes the bottom of the graph from the position that moved (or the anchored one
        /// when only the scale changed); offset and top follow from the bottom.
        /// </summary>
        private void UpdatePosition(Cell thisCell)
        {
            decimal scale = m_scale.ValueDecimal;
            decimal bottom;
            if (WasChanged(m_bottom))
            {
                bottom = m_bottom.ValueDecimal;
            }
            else if (WasChanged(m_top))
            {
                bottom = m_top.ValueDecimal - scale;
            }
            else if (WasChanged(m_offset))
            {
                bottom = m_offset.ValueDecimal - scale / 2;
            }
            else if (m_mode == OffsetMode.End)
            {
                bottom = m_top.ValueDecimal - scale;
            }
            else if (m_mode == OffsetMode.Mid)
            {
                bottom = m_offset.ValueDecimal - scale / 2;
            }
            else
            {
                bottom = m_bottom.ValueDecimal;
            }
            NumericCell cell = (NumericCell)thisCell;
            if (cell == m_bottom)
            {
                cell.InternalSetValue(bottom);
            }
            else if (cell == m_offset)
            {
                cell.InternalSetValue(bottom + scale / 2);
            }
            else
            {
                cell.InternalSetValue(bottom + scale);
            }
        }
    }
}
