using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class TimeScaleCells
    {
        /// <summary>
        /// The time axis of an analysis whose times can be shown in symbols; the axis itself is kept
        /// in seconds (the units, symbol rate and symbol offset do not change it).
        /// </summary>
        public TimeScaleCells(InstrumentStateDatabase db, string name, IEnumParameter<AnalysisTimeUnits> timeUnits, INumericParameter length,
            INumericParameter offset, INumericParameter symbolRate, IScalarResult symbolOffset, int numDigits)
            : this(db, name, length, offset, numDigits)
        {
        }

        /// <summary>False makes the axis start and scale read-only.</summary>
        public bool Enable
        {
            set
            {
                OffsetCell.ReadOnly = !value;
                ScaleCell.ReadOnly = !value;
            }
        }
    }
}
