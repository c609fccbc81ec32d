/*
 * A scalar result cell whose display units follow an analysis power-units enum parameter.
 * Construction stores the parameter, installs an amplitude converter for dynamic units, registers
 * the dependency and applies the current units. Update reapplies them whenever that parameter's
 * value has changed.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;

    public class PowerScalarResultCell : ScalarResultCell
    {
        // Fields
        private IEnumParameter<AnalysisPowerUnits> analysisPowerUnits;

        // Methods
        public PowerScalarResultCell(IEnumParameter<AnalysisPowerUnits> analysisPowerUnits, InstrumentStateDatabase db, string name, ResultLimitInformation info) : base(db, name, info)
        {
            this.setUnits(analysisPowerUnits);
        }

        public PowerScalarResultCell(IEnumParameter<AnalysisPowerUnits> analysisPowerUnits, InstrumentStateDatabase db, string name, UnitsType internalUnits) : base(db, name, internalUnits)
        {
            this.setUnits(analysisPowerUnits);
        }

        public override void Update()
        {
            base.Update();
            // Units are recomputed only when the power-units parameter itself changed value, not
            // on other dependency changes.
            if (base.ISDB.ParameterChangeReasonIncludes(this.analysisPowerUnits, ChangeReason.ValueChanged))
            {
                this.updateUnits();
            }
        }

        private void setUnits(IEnumParameter<AnalysisPowerUnits> units)
        {
            this.analysisPowerUnits = units;
            base.InitializeDynamicUnits(new AmplitudeConverter());
            base.MakeDependentOn(this.analysisPowerUnits);
            this.updateUnits();
        }

        private void updateUnits()
        {
            UnitsType internalUnits = UnitsType.W;
            MetricPrefix base10Exponent = MetricPrefix.None;
            RoundMode roundMode = RoundMode.None;
            int displayPrecision = 0;
            // The helper maps the selected power unit to internal units, metric prefix, rounding
            // and precision, replacing the defaults above.
            PowerUnitsFormatHelper.GetFormatParameters(this.analysisPowerUnits.Value, out internalUnits, out base10Exponent, out roundMode, out displayPrecision);
            // Keeps the cell's own names and base units and changes only the prefix, rounding and
            // precision.
            base.SetDisplayAttributes(new DisplayAttributes(base.ShortName, base.LongName, base.BaseUnits, base10Exponent, roundMode, displayPrecision));
            base.SetUnits(internalUnits);
        }
    }
}
