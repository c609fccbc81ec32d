/*
 * Trigger settings cell for the digitizer source that holds a fixed set of child cells, so
 * source-agnostic trigger code finds the settings it expects. Source, free-run, trigger type and
 * power level are read-only with one fixed value each, and no child is saved with setups. The
 * requested TDBW and the runt levels are not read-only at the cell level but are excluded from
 * saving, defaulting and touching. Settings with no backing cell return null, so callers must
 * handle null.
 */
namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using Zalrotor.RF.Lancer.Sources;
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// provides access to trigger settings like source, and type
    /// </summary>
    public class TriggerSettings : SettingsBase, ITriggerSettings
    {
        // @note most of this is placeholder. These are required by some source-agnostic trigger logic, but are unused in output source
        #region Members

        private EnumCell<TriggerSource> triggerSource;
        private BooleanCell freeRun;
        private EnumCell<TriggerType> triggerType;
        private NumericCell powerLevel;
        private NumericCell powerReqTDBW;

        // runt low/high levels
        private NumericCell runtHighSetting;
        private NumericCell runtLowSetting;
        #endregion

        /// <summary>
        /// Passes an empty type string to the base, so Type returns an empty string. Children are
        /// built in their own implicit transaction after the base constructor has set up save
        /// membership.
        /// </summary>
        public TriggerSettings(InstrumentStateDatabase db, IAcqSource parent)
            : base(db, "trigCells", string.Empty, parent)
        {
            using (db.BeginImplicitTransaction())
            {
                this.CreateChildren();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Trigger source is pinned to ExternalIn1 and can be neither changed nor saved.
            this.triggerSource = new EnumCell<TriggerSource>(this.ISDB, "tSource", TriggerSource.ExternalIn1, TriggerSource.ExternalIn1);
            this.triggerSource.ReadOnly = true;
            this.triggerSource.Savable = false;
            this.AddChild(this.triggerSource);

            // Free-run is fixed on, with the same treatment as the trigger source.
            this.freeRun = new BooleanCell(this.ISDB, "freeRun", true, true);
            this.freeRun.ReadOnly = true;
            this.freeRun.Savable = false;
            this.AddChild(this.freeRun);

            this.triggerType = new EnumCell<TriggerType>(this.ISDB, "tType", TriggerType.Power, TriggerType.Power);
            this.triggerType.ReadOnly = true;
            this.triggerType.Savable = false;
            // Range lists only Power, so no other trigger type is offered.
            this.triggerType.Range = new TriggerType[] { TriggerType.Power };
            this.AddChild(this.triggerType);

            this.powerLevel = new NumericCell(this.ISDB, "pwrLvl", -10, -10);
            this.powerLevel.ReadOnly = true;
            this.powerLevel.Savable = false;
            this.AddChild(this.powerLevel);

            // Starts at 20e6, inside the 100 to 1000e6 range set by InitRange. Because this cell
            // is not read-only, callers can change it through PowerRequestedTDBWSetting, but the
            // change is not saved with setups.
            this.powerReqTDBW = new NumericCell(this.ISDB, "tdbw", 20e6m, 20e6m);
            this.powerReqTDBW.InitRange(100, 1000e6m);
            this.powerReqTDBW.Savable = false;
            this.powerReqTDBW.Defaultable = false;
            this.powerReqTDBW.Touchable = false;
            this.AddChild(this.powerReqTDBW);

            // Runt levels start at 0 and are exposed only through IReadOnlyNumericSetting,
            // although the cells themselves are not marked read-only.
            this.runtHighSetting = new NumericCell(this.ISDB, "rhs", 0, 0);
            this.runtHighSetting.Savable = false;
            this.runtHighSetting.Defaultable = false;
            this.runtHighSetting.Touchable = false;
            this.AddChild(this.runtHighSetting);

            this.runtLowSetting = new NumericCell(this.ISDB, "rls", 0, 0);
            this.runtLowSetting.Savable = false;
            this.runtLowSetting.Defaultable = false;
            this.runtLowSetting.Touchable = false;
            this.AddChild(this.runtLowSetting);
        }

        public IEnumSetting<TriggerSource> Source
        {
            get { return this.triggerSource; }
        }

        public IBooleanSetting FreeRunModeSetting 
        {
            get { return this.freeRun; } 
        }

        public IEnumSetting<TriggerType> SelectionSetting
        {
            get { return this.triggerType; }
        }

        /// <summary>
        /// Returns null because this source has no frequency mask. The same holds for the mask
        /// level and for every DPx density setting below.
        /// </summary>
        public IMask FrequencyViolationMaskInput
        {
            get { return null; }
        }

        public INumericSetting FrequencyMaskMinLevelSetting
        {
            get { return null; }
        }

        public IReadOnlyNumericSetting PowerLevelSetting
        {
            get { return this.powerLevel; }
        }

        /// <summary>
        /// The only non-null trigger setting exposed through a writable interface.
        /// </summary>
        public INumericSetting PowerRequestedTDBWSetting
        {
            get { return this.powerReqTDBW; }
        }

        public INumericSetting DPxDensityFrequencySetting
        {
            get { return null; }
        }

        public INumericSetting DPxDensityFrequencyToleranceSetting
        {
            get { return null; }
        }

        public INumericSetting DPxDensityAmplitudeSetting
        {
            get { return null; }
        }

        public INumericSetting DPxDensityAmplitudeToleranceSetting
        {
            get { return null; }
        }

        public INumericSetting DPxDensityTriggerLevelSetting
        {
            get { return null; }
        }

        public IEnumSetting<TriggerThresholdComparison> DPxDensityThresholdComparisonSetting
        {
            get { return null; }
        }

        public IReadOnlyNumericSetting RuntHighLevelSetting
        {
            get { return this.runtHighSetting; }
        }

        public IReadOnlyNumericSetting RuntLowLevelSetting
        {
            get { return this.runtLowSetting; }
        }
    }
}
