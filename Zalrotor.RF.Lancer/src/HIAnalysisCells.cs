/*
 * Keeps the mask editor's X and Y margins as two numeric child cells of a composite cell in the
 * state database and exposes them as numeric parameters. Their units, display rounding and allowed
 * range are set later through SetMaskEditorMarginUnits.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Display settings of an analysis kept for the HI: the margins of the mask editor.
    /// </summary>
    public class HIAnalysisCells : CompositeCell, IAnalysisHIParameters
    {
        private NumericCell m_xMargin;
        private NumericCell m_yMargin;

        public HIAnalysisCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            m_xMargin = new NumericCell(db, "maskXMargin", 0, 0);
            AddChild(m_xMargin);
            m_yMargin = new NumericCell(db, "maskYMargin", 0, 0);
            AddChild(m_yMargin);
        }

        /// <summary>
        /// Each margin gets its units with an automatic metric prefix, four significant digits, and
        /// a range from zero to the given value; a range of 10 lets that margin hold 0 to 10.
        /// </summary>
        public void SetMaskEditorMarginUnits(UnitsType xUnits, double xRange, UnitsType yUnits, double yRange)
        {
            m_xMargin.SetNumericDisplayAttributes(xUnits, MetricPrefix.Auto, RoundMode.Significant, 4);
            m_xMargin.SetRange(0, xRange);
            m_yMargin.SetNumericDisplayAttributes(yUnits, MetricPrefix.Auto, RoundMode.Significant, 4);
            m_yMargin.SetRange(0, yRange);
        }

        public INumericParameter MaskEditorXMargin { get { return m_xMargin; } }

        public INumericParameter MaskEditorYMargin { get { return m_yMargin; } }
    }
}
