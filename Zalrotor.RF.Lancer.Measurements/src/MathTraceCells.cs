/*
 * Builds a math trace from the base savable trace cells plus two enumerated operand cells, left
 * and right, that name which traces feed it. The constructor stores the operand choices and
 * defaults first and then calls CreateChildren, which adds the base children and both operand
 * cells; the two properties hand those cells out through IMathTraceParameters.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Parameters of a math trace: the difference of two other traces chosen as its operands.
    /// </summary>
    public class MathTraceCells : SavableTraceCells, IMathTraceParameters
    {
        private TraceSelection[] m_operandChoices;
        private TraceSelection m_defaultLeft;
        private TraceSelection m_defaultRight;
        private EnumCell<TraceSelection> m_leftOperand;
        private EnumCell<TraceSelection> m_rightOperand;

        /// <summary>
        /// One extension serves for both save and recall.
        /// </summary>
        public MathTraceCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace, string saveExtension,
            bool defaultActive, bool defaultEnabled, TraceSelection[] operandChoices, TraceSelection defaultLeft, TraceSelection defaultRight)
            : base(db, name, description, trace, saveExtension, saveExtension, defaultActive, defaultEnabled, false)
        {
            m_operandChoices = operandChoices;
            m_defaultLeft = defaultLeft;
            m_defaultRight = defaultRight;
            // Must follow the three assignments above, since CreateChildren reads them to build
            // the operand cells.
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            m_leftOperand = new EnumCell<TraceSelection>(ISDB, "leftOperand", m_defaultLeft, m_defaultLeft);
            // Both operands share the same range; from MagnitudeVsTimeTracesCells that is traces
            // one to three, with left starting at Trace1 and right at Trace2.
            m_leftOperand.Range = m_operandChoices;
            m_leftOperand.SetDisplayAttributes("Left Operand");
            AddChild(m_leftOperand);
            m_rightOperand = new EnumCell<TraceSelection>(ISDB, "rightOperand", m_defaultRight, m_defaultRight);
            m_rightOperand.Range = m_operandChoices;
            m_rightOperand.SetDisplayAttributes("Right Operand");
            AddChild(m_rightOperand);
        }

        public IEnumParameter<TraceSelection> LeftOperand
        {
            get { return m_leftOperand; }
        }

        public IEnumParameter<TraceSelection> RightOperand
        {
            get { return m_rightOperand; }
        }
    }
}
