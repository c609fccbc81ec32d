using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Time axis of an analysis: starts at the analysis offset and spans the analysis length
    /// while the scale is on Auto.
    /// </summary>
    public partial class TimeScaleCells : HorizontalScaleCells
    {
        public TimeScaleCells(InstrumentStateDatabase db, string name, INumericParameter length, INumericParameter offset, int numDigits)
            : base(db, name, numDigits, UnitsType.s)
        {
            ScaleCell.InitializeAuto(true, true);
            InitializeStart((NumericCell)offset, (NumericCell)length, (decimal)offset.Value, (decimal)System.Math.Max(length.Value, 0), true);
        }

        public NumericCell StartCell { get { return OffsetCell; } }

        public IAxisWindow TimeAxisWindow { get { return HorizontalAxisWindow; } }

        public void SetAnalysisTime(double offset, double length)
        {
            OffsetCell.InternalSetValue(offset);
            ScaleCell.InternalSetValue(length);
        }
    }
}
