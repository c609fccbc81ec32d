/*
 * Keeps the units, prefix, rounding and digits of an array of power results in step with the
 * analysis power-units setting. The constructor registers an amplitude converter, depends on the
 * units parameter and applies the current units once. Update reapplies them only in transactions
 * where the units' value changed.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// An array of power results shown in the analysis power units, like PowerScalarResultCell.
    /// </summary>
    public class PowerScalarResultArrayCell : ScalarResultArrayCell
    {
        IEnumParameter<AnalysisPowerUnits> m_powerUnits;

        public PowerScalarResultArrayCell(InstrumentStateDatabase db, string name, UnitsType internalUnits, IEnumParameter<AnalysisPowerUnits> powerUnits)
            : base(db, name, internalUnits)
        {
            m_powerUnits = powerUnits;
            InitializeDynamicUnits(new AmplitudeConverter());
            MakeDependentOn(powerUnits);
            UpdateUnits();
        }

        public override void Update()
        {
            base.Update();
            // Other changes, such as new result values, leave the formatting as it is.
            if (ISDB.ParameterChangeReasonIncludes(m_powerUnits, ChangeReason.ValueChanged))
            {
                UpdateUnits();
            }
        }

        void UpdateUnits()
        {
            UnitsType units;
            MetricPrefix prefix;
            RoundMode mode;
            int digits;
            PowerUnitsFormatHelper.GetFormatParameters(m_powerUnits.Value, out units, out prefix, out mode, out digits);
            SetUnitsPrefix(prefix);
            SetRoundMode(mode);
            SetNumberRoundingDigits(digits);
            SetUnits(units);
        }
    }
}
