/*
 * A numeric cell whose units follow a power-units enum parameter. The constructor starts it in dBm
 * with an amplitude converter. CreateDependencies subscribes to the units parameter and applies
 * its current value once. Update reapplies the units whenever that parameter's value changes.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Extends the NumericCell base class to update the cell's dynamic units based on the power units setting.
    /// </summary>
    public class PowerNumericCell : NumericCell
    {
        private IEnumParameter<AnalysisPowerUnits> m_powerUnits;

        public PowerNumericCell(InstrumentStateDatabase db, string name, decimal initialValue, decimal defaultValue, IEnumParameter<AnalysisPowerUnits> unitsParameter)
          : base(db, name, initialValue, defaultValue)
        {
            m_powerUnits = unitsParameter;
            InitializeDynamicUnits(new AmplitudeConverter(), UnitsType.dBm);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Applying units here makes the cell match the current power units before any change
            // notification arrives.
            MakeDependentOn(m_powerUnits);
            ChangeUnits();
        }

        public override void Update()
        {
            base.Update();

            // Only a value change of the units parameter triggers reformatting; other change
            // reasons are ignored.
            if (ISDB.ParameterChangeReasonIncludes(m_powerUnits, ChangeReason.ValueChanged))
            {
                ChangeUnits();
            }
        }

        private void ChangeUnits()
        {
            AnalysisPowerUnits powerUnits = m_powerUnits.Value;

            UnitsType baseUnits;
            MetricPrefix prefix;
            RoundMode roundMode;
            int numDecimals;
            // The helper maps the power-units choice to base units, metric prefix, rounding mode
            // and decimal count, and both calls below use these results.
            PowerUnitsFormatHelper.GetFormatParameters(powerUnits, out baseUnits, out prefix, out roundMode, out numDecimals);

            this.SetUnits(baseUnits);
            this.SetNumericDisplayAttributes(baseUnits, prefix, roundMode, numDecimals);
        }
    }
}
