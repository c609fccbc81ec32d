/*
 * Makes the y units of a waveform result follow the analysis power-units parameter. The
 * constructor sets up dynamic y units with an amplitude converter, starting from the waveform's
 * own y units, depends on the units parameter and applies the current units. Update reapplies them
 * when that parameter's value changed in the transaction.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// A waveform result in power units whose y units follow the analysis power units (like
    /// PowerScalarResultCell for scalars).
    /// </summary>
    public class PowerWaveformCell : WaveformCell
    {
        private IEnumParameter<AnalysisPowerUnits> analysisPowerUnits;

        public PowerWaveformCell(IEnumParameter<AnalysisPowerUnits> analysisPowerUnits, InstrumentStateDatabase db, string name, IWaveform waveform, IXDomainDescription xDomain, ITraceParameters parameters)
            : this(analysisPowerUnits, db, name, waveform, xDomain, parameters, null)
        {
        }

        public PowerWaveformCell(IEnumParameter<AnalysisPowerUnits> analysisPowerUnits, InstrumentStateDatabase db, string name, IWaveform waveform, IXDomainDescription xDomain, ITraceParameters parameters, ResultLimitInformation info)
            : base(db, name, waveform, xDomain, parameters, info)
        {
            this.analysisPowerUnits = analysisPowerUnits;
            // waveform has to be non-null here, since its y units are read before any units are
            // applied.
            base.InitializeDynamicYUnits(new AmplitudeConverter(), waveform.YUnits);
            base.MakeDependentOn(analysisPowerUnits);
            this.updateUnits();
        }

        public override void Update()
        {
            base.Update();
            if (base.ISDB.ParameterChangeReasonIncludes(this.analysisPowerUnits, ChangeReason.ValueChanged))
            {
                this.updateUnits();
            }
        }

        /// <summary>
        /// Virtual, so a derived cell can change how the units are applied; the helper maps the
        /// selected power unit to a units type.
        /// </summary>
        protected virtual void updateUnits()
        {
            UnitsType units;
            MetricPrefix base10Exponent;
            RoundMode roundMode;
            int displayPrecision;
            PowerUnitsFormatHelper.GetFormatParameters(this.analysisPowerUnits.Value, out units, out base10Exponent, out roundMode, out displayPrecision);
            base.SetYUnits(units);
        }
    }
}
