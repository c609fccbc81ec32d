/*
 * Holds one decimal setting for an instrument state database cell, together with its default,
 * range, coarse and fine increment rules, an optional auto flag and display formatting. Public
 * setters convert caller values into internal units and round them, then hand them to internalSet,
 * whose private setters validate, clamp and optionally snap the value to the increment grid
 * through Quantize. Those setters report a SetVal and raise Changed with ChangeReason flags, which
 * the public events subscribe to. Increment and Decrement step the value by a fixed size, by a
 * proportion of the value's decade, or along 1-2-5, 1-2-4, 1-2-3-5 or decade sequences. Many
 * public members run inside ISDB implicit transactions, and value setters and increments suspend
 * constraint resolution while they work; proportional quantizing reads a cached step that
 * getProportionIncrementAmount must fill for that index first.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.Shared;
using System.IO;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// This cell can be used to store floating point parameter settings, however, care must be
    /// taken in the case of very large or very small numbers.
    /// this cell should be used whenever noninteger, non-SCPI, nonparameter number values are 
    /// not required. this cell supports Defaultable, similar to NumericParameter but unlike
    /// NumericParameter does not suffer from the SCPI parameter assumptions, ie ValidChoices that don't exist, implied increment policy etc.
    /// </summary>    
    public class NumericCell : Cell, INumericParameterEx
    {
        /// <summary>
        /// Selects when Quantize snaps a value onto the increment grid: on every set (except under
        /// a proportional policy), only when Increment or Decrement moves it, or never.
        /// </summary>
        public enum QuantizeIncrementType
        {
            /// <summary>
            /// Every set snaps, unless the policy set in use is IncrProportion.
            /// </summary>
            Always,
            /// <summary>
            /// Only values produced by increment are snapped; plain sets are only clamped.
            /// </summary>
            OnIncrementOnly,
            /// <summary>
            /// No snapping at all; Quantize only clamps and consults ProposedNewValue.
            /// </summary>
            Never
        }

        /// <summary>
        /// Element name that Save writes after the value and that Restore reads back in the same
        /// position.
        /// </summary>
        private const string s_autoElementName = "Auto";
        private const string s_changingValue = "Changing {0} from {1} to {2}";
        private const string s_quantizingValue = "Quantizing value {0} from {1} to {2}";
        private const string s_maxChanged = "Max changing {0} from {1} to {2}";
        private const string s_minChanged = "Min changing {0} from {1} to {2}";
        private const string s_incrementingValue = "Incrementing {0} from {1} to {2}";
        private const string s_decrementingValue = "Decrementing {0} from {1} to {2}";
        /// <summary>
        /// Copied into m_cellType by Initialize.
        /// </summary>
        private const string s_saveType = "NumericParameter";

        /// <summary>
        /// Multicast validator set through ProposedNewValue; Quantize passes each in-range
        /// candidate through it and keeps whatever it returns.
        /// </summary>
        private NumericCell.ValidateNewValue m_proposedNewValue;

        /// <summary>
        /// Current value, default and range, all held in internal units; getters convert them to
        /// base units on the way out.
        /// </summary>
        private decimal m_value;
        private decimal m_defaultValue;
        private decimal m_minimum;
        private decimal m_maximum;

        /// <summary>
        /// Units that callers see by default. They differ from m_internalUnits only after SetUnits,
        /// and values are converted between the two only when m_unitsConverter is set.
        /// </summary>
        private UnitsType m_baseUnits;

        /// <summary>
        /// Starts at Never, so plain sets and increments are clamped but not snapped until this is
        /// changed.
        /// </summary>
        private NumericCell.QuantizeIncrementType m_quantizeIncrement = NumericCell.QuantizeIncrementType.Never;

        /// <summary>
        /// Per-policy-set arrays of length two, indexed through GetIndex: 0 for Coarse, 1 for Fine.
        /// </summary>
        private decimal[] m_fixedIncrementSize;
        /// <summary>
        /// Configured proportion for each set (0.1 coarse, 0.01 fine after Initialize); the step
        /// derived from it is kept in m_proportionIncrementCurrent.
        /// </summary>
        private decimal[] m_proportionIncrement;
        /// <summary>
        /// Cached proportional step for each set, computed by getProportionIncrementAmount from the
        /// decade of a reference value; it stays zero until first computed.
        /// </summary>
        private decimal[] m_proportionIncrementCurrent;
        
        private IncrPolicy[] m_incrementPolicy;

        /// <summary>
        /// When set, proportional steps are sized from this other cell's value instead of this
        /// cell's own value.
        /// </summary>
        private NumericCell m_proportionIncrementCell;
        /// <summary>
        /// Lower bound on the magnitude used to size proportional steps, so values near zero still
        /// get a step in this bound's decade.
        /// </summary>
        private decimal m_minProportionalIncrementValue;

        /// <summary>
        /// When true, RoundInDecimal and RoundInDouble round every incoming value to a whole number
        /// and skip digit-count rounding.
        /// </summary>
        private bool m_integerMode;
        /// <summary>
        /// Stored as an absolute value by MinimumLogarithmicIncrementValue. While it is zero,
        /// HandleNearZero does nothing, so sequence stepping that starts at zero stays at zero.
        /// </summary>
        public decimal m_minLogarithmicIncrementingValue;

        /// <summary>
        /// Display formatters. The double formatter always exists after Initialize; the decimal
        /// formatter is created only once ToStrings-only rounding is turned off.
        /// </summary>
        private FormattedDoubleNumber m_numFormatterDouble; 
        private FormattedDecimalNumber m_numFormatterDecimal;

        /// <summary>
        /// Rounding applied to incoming values; left null when the constructor's digit count is 28
        /// or more.
        /// </summary>
        private FormattedDoubleNumber m_roundInDouble;
        private FormattedDecimalNumber m_roundInDecimal;

        /// <summary>
        /// Set to true by Initialize. While true, the display formatter's rounding is applied only
        /// to strings and never to stored values.
        /// </summary>
        private bool m_toStringsOnlyRounding;
        /// <summary>
        /// m_hasAuto gates every auto feature; m_autoValue is the live flag and m_autoDefaultValue
        /// is the one MakeDefaultCurrent restores.
        /// </summary>
        private bool m_hasAuto;
        private bool m_autoValue;
        private bool m_autoDefaultValue;

        /// <summary>
        /// Null means auto is not pinned; see ForcedAutoValue.
        /// </summary>
        private Nullable<bool> m_forcedAutoValue = null;
        private bool m_sensitive = true;
        private UnitsType m_internalUnits;
        /// <summary>
        /// Null until InitializeDynamicUnits runs; while it is null, every Convert helper returns
        /// its input unchanged.
        /// </summary>
        private IUnitsConverter m_unitsConverter;

        // a tenth of the largest decimal value
        private decimal s_initialRange = 7922816251426433759354395034M;

        /// <summary>
        /// Creates a NumericCell with no units - mimics behaviors of the DLL.
        /// The numFormatter will not be created. To enable, create it and use
        /// InitializeDynamicUnits to attach the formatter.
        /// </summary>
        public NumericCell(InstrumentStateDatabase db, String name,
            decimal initialValue, decimal defaultValue, int numDecimalDigits, NotifyPriority priority)
            : base(db, name)
        {
            // Every constructor funnels into Initialize. Overloads without a digit count pass
            // int.MaxValue, which leaves incoming values unrounded by digit count, and overloads
            // without a priority use NotifyPriority.StatePriority.
            this.Initialize(initialValue, defaultValue, priority, numDecimalDigits, UnitsType.None);
        }

        /// <summary>
        /// Creates a NumericParameter with the given units - mimics behaviors of the DLL.
        /// The numFormatter will not be created. To enable, create it and use
        /// InitializeDynamicUnits to attach the formatter.
        /// </summary>
        public NumericCell(InstrumentStateDatabase db, String name,
            decimal initialValue, decimal defaultValue, int numDecimalDigits, NotifyPriority priority, UnitsType units)
            : base(db, name)
        {
            this.Initialize(initialValue, defaultValue, priority, numDecimalDigits, units);
        }

        /// <summary>
        /// Creates a NumericParameter with no units - mimics behaviors of the DLL.
        /// The numFormatter will not be created. To enable, create it and use
        /// InitializeDynamicUnits to attach the formatter.
        /// </summary>
        public NumericCell(InstrumentStateDatabase db, String name,
            decimal initialValue, decimal defaultValue, NotifyPriority priority)
            : base(db, name)
        {
            this.Initialize(initialValue, defaultValue, priority, int.MaxValue, UnitsType.None);
        }
        public NumericCell(InstrumentStateDatabase db, String name,
                decimal initialValue, decimal defaultValue, NotifyPriority priority, UnitsType units)
            : base(db, name)
        {
            this.Initialize(initialValue, defaultValue, priority, int.MaxValue, units);
        }
        public NumericCell(InstrumentStateDatabase db, String name,
            decimal initialValue, decimal defaultValue, int numDecimalDigits)
            : base(db, name)
        {
            this.Initialize(initialValue, defaultValue, NotifyPriority.StatePriority,
                numDecimalDigits, UnitsType.None);
        }
        public NumericCell(InstrumentStateDatabase db, String name,
            decimal initialValue, decimal defaultValue, int numDecimalDigits, UnitsType units)
            : base(db, name)
        {
            this.Initialize(initialValue, defaultValue, NotifyPriority.StatePriority,
                numDecimalDigits, units);
        }
        public NumericCell(InstrumentStateDatabase db, String name,
            decimal initialValue, decimal defaultValue)
            : base(db, name)
        {
            this.Initialize(initialValue, defaultValue,
                NotifyPriority.StatePriority, int.MaxValue, UnitsType.None);
        }
        public NumericCell(InstrumentStateDatabase db, String name,
            decimal initialValue, decimal defaultValue, UnitsType units)
            : base(db, name)
        {
            this.Initialize(initialValue, defaultValue,
                NotifyPriority.StatePriority, int.MaxValue, units);
        }

        /// <summary>
        /// Lets subscribers veto or adjust a value before it is stored. The accessors are
        /// synchronized, which locks on this instance while the handler list changes.
        /// </summary>
        public event ValidateNewValue ProposedNewValue
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Combining delegates keeps every handler, but when the delegate is invoked only
                // the last handler's return value reaches Quantize.
                this.m_proposedNewValue += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_proposedNewValue -= value;
            }
        }

        #region Inherited From Cell
        // from core Cell
        public void SetDisplayAttributes(string shortName, string longName, UnitsType baseUnits)
        {
            // Applies the names through the base two-argument overload, then the units through
            // SetUnits, which raises its own change only if the units differ.
            SetDisplayAttributes(shortName, longName);
            this.SetUnits(baseUnits);
        }

        // from core Cell
        virtual public void SetUnits(UnitsType units)
        {
            // Changing the base units leaves stored values untouched; with a converter attached,
            // later reads and writes simply convert to and from the new units. Listeners receive
            // both ValueChanged and the base-units flag, so displayed values refresh.
            if (this.m_baseUnits != units)
            {
                this.m_baseUnits = units;
                ChangeReason theChangeReason
                    = ChangeReason.ValueChanged | ChangeReason.Change5;
                this.Changed(theChangeReason);
            }
        }
        #endregion

        #region NumericParameter Inherited Methods (No Attributes)
        /// <summary>
        /// Attaches the converter and resets both base and internal units to internalUnits without
        /// raising a change. From now on, stored numbers are read as being in those units.
        /// </summary>
        public void InitializeDynamicUnits(IUnitsConverter unitsConverter,
            UnitsType internalUnits)
        {
            m_unitsConverter = unitsConverter;
            m_baseUnits = m_internalUnits = internalUnits;
        }

        /// <summary>
        /// Stores a value without unit conversion or the forced-auto check, then optionally snaps
        /// it to the chosen policy set's grid. setValue raises ValueChanged before the snap, and
        /// the snap writes internalValue directly, with no clamping and no second notification.
        /// </summary>
        public void InternalSetValue(decimal val,
            bool quantizeIncrement, IncrementPolicySet quantizePolicy)
        {
            // set value, quantize to the increment if requested
            this.setValue(RoundInDecimal(val));
            if (quantizeIncrement)
            {
                // quantize value, we do this so that SetValue honors
                // requests to goto max, min. i.e. setting to a min of
                // 0.05 when increments are at 0, 0.1, 0.2 etc.
                this.getProportionIncrementAmount(this.GetIndex(quantizePolicy));
                // The proportional step was just recomputed from the value stored above, so an
                // IncrProportion snap here uses the grid that belongs to that value.
                this.internalValue = this.QuantizeIncrement(internalValue,
                    this.GetIndex(quantizePolicy));
            }
        }

        /// <summary>
        /// Same as the decimal overload, except that the incoming double is rounded and converted
        /// by RoundInDouble.
        /// </summary>
        public void InternalSetValue(double val,
            bool quantizeIncrement, IncrementPolicySet quantizePolicy)
        {
            this.setValue(RoundInDouble(val));
            if (quantizeIncrement)
            {
                this.getProportionIncrementAmount(this.GetIndex(quantizePolicy));
                this.internalValue = this.QuantizeIncrement(internalValue,
                    this.GetIndex(quantizePolicy));
            }
        }

        // from core Cell
        public void InternalSetValue(double val)
        {
            // With quantizeIncrement false the policy-set argument is never examined, so the
            // literal 0 has no effect.
            InternalSetValue(val, false, 0);
        }

        public void InternalSetValue(decimal val)
        {
            InternalSetValue(val, false, 0);
        }

        // virtual from core Cell
        virtual public SetVal InternalSetValueDouble(double val, UnitsType units, bool resetAuto)
        {
            // Constraint resolution stays suspended while the value is set and auto is cleared.
            // The prior flag is saved, so a call nested inside another suspension leaves the flag
            // as it found it.
            bool old = ISDB.SuspendConstraintResolution;
            ISDB.SuspendConstraintResolution = true;

            SetVal err = internalSet(NumericAttribute.Value,
                ConvertAndScaleInDouble(val, units), 0);

            // A successful or quantized explicit set turns auto off; every other result leaves
            // auto as it was.
            if (resetAuto&&((err == SetVal.OK) || (err == SetVal.Quantized)))
            {
                this.SetAuto(false);
            }
            ISDB.SuspendConstraintResolution = old;

            return err;
        }

        /// <summary>
        /// Decimal counterpart of InternalSetValueDouble; conversion and rounding go through
        /// ConvertAndScaleInDecimal.
        /// </summary>
        virtual public SetVal InternalSetValueDecimal(decimal val, UnitsType units, bool resetAuto)
        {
            bool old = ISDB.SuspendConstraintResolution;
            ISDB.SuspendConstraintResolution = true;

            SetVal err = internalSet(NumericAttribute.Value,
                ConvertAndScaleInDecimal(val, units), 0);

            if (resetAuto && ((err == SetVal.OK) || (err == SetVal.Quantized)))
            {
                this.SetAuto(false);
            }
            ISDB.SuspendConstraintResolution = old;

            return err;
        }

        // from core Cell
        public SetVal InternalSetMinimumToMin()
        {
            // the minimum range setting of -Range
            return internalSet(NumericAttribute.Minimum, -s_initialRange, 0);
        }

        // from core Cell
        public void InternalResetRange()
        {
            // Calls setRange directly, so the ReadOnly check in internalSet is skipped; the
            // current value is clamped into the reset range and any change is announced.
            setRange(-s_initialRange, s_initialRange);
        }
        // from core Cell
        public SetVal InternalSetMinimum(decimal min)
        {
            // Takes the bound as already in internal units: no conversion, rounding or ReadOnly
            // check is applied before setMinimum.
            return setMinimum(min);
        }

        // from core Cell
        public SetVal InternalSetMaximum(decimal max)
        {
            // Same contract as InternalSetMinimum, applied to the upper bound.
            return setMaximum(max);
        }

        // from core Cell
        public DisplayAttributes GetDisplayAttributes()
        {
            // The prefix, rounding mode and digit count come from the double display formatter,
            // which is the one ToStrings uses.
            return new DisplayAttributes(ShortName, LongName, BaseUnits,
                m_numFormatterDouble.UnitsPrefix,
                m_numFormatterDouble.RoundingMode,
                m_numFormatterDouble.NumberDigits);
        }

        // from core Cell
        public void GetRangeDecimal(out decimal minimum, out decimal maximum, UnitsType units)
        {
            // Converts the bounds into the requested units with ConvertOut only, so the RoundOut
            // hooks used by the base-unit getters are not applied.
            using (this.ISDB.BeginImplicitTransaction())
            {
                minimum = internalGet(NumericAttribute.Minimum, 0);
                minimum = ConvertOut(minimum, units);

                maximum = internalGet(NumericAttribute.Maximum, 0);
                maximum = ConvertOut(maximum, units);
            }

        }

        public void GetRangeDouble(out double minimum, out double maximum, UnitsType units)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                minimum = (double)ConvertOut(internalGet(NumericAttribute.Minimum, 0), units);
                maximum = (double)ConvertOut(internalGet(NumericAttribute.Maximum, 0), units);
            }

        }

        // from CellHelper, same as DLL string table
        public void ValidateValue()
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                // Re-clamps (and under Always re-snaps) the current value against the present
                // range and policy. Changed is raised either way, carrying ChangeReason.NoChange
                // when nothing moved.
                ChangeReason changedReason = this.QuantizeCell(ChangeReason.NoChange);
                this.Changed(changedReason);
            }

        }
        #endregion

        #region NumericParameter Attributes & Properties
        /// <summary>
        /// Affects only values rounded after the change; switching it on does not re-round the
        /// stored value.
        /// </summary>
        public bool IntegerMode
        {
            get
            {
                return this.m_integerMode;
            }
            set
            {
                this.m_integerMode = value;
            }
        }

        /// <summary>
        /// Read by Quantize on every set and by increment; see QuantizeIncrementType for what each
        /// choice does.
        /// </summary>
        public NumericCell.QuantizeIncrementType QuantizeValueToIncrementStep
        {
            get
            {
                return this.m_quantizeIncrement;
            }
            set
            {
                this.m_quantizeIncrement = value;
            }
        }

        /// <summary>
        /// Magnitude below which sequence stepping jumps straight to this value or to zero; see
        /// HandleNearZero. The sign of the argument is dropped.
        /// </summary>
        public decimal MinimumLogarithmicIncrementValue
        {
            set
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    m_minLogarithmicIncrementingValue = Math.Abs(value);
                }
            }
        }

        /// <summary>
        /// Setting null restores sizing from this cell's own value. The other cell is read in this
        /// cell's base units.
        /// </summary>
        public NumericCell ProportionIncrementCell
        {
            set
            {
                this.m_proportionIncrementCell = value;
            }
        }

        /// <summary>
        /// Stored without conversion or rounding, and compared with the magnitude of the reference
        /// value in base units.
        /// </summary>
        public decimal MinimumValueForProportionalIncrement
        {
            set
            {
                m_minProportionalIncrementValue = value;
            }
        }

        /// <summary>
        /// Converts without opening a transaction; when a converter is attached, the result is
        /// rounded by RoundInDecimal after conversion.
        /// </summary>
        public decimal GetInternalValue(UnitsType units)
        {
            return ConvertToUnits(internalValue, units);
        }

        /// <summary>
        /// Pins the auto flag. A pin of true makes SetValue fail and blocks turning auto off; a pin
        /// of false blocks turning auto on; null lifts the pin without changing auto.
        /// </summary>
        public Nullable<bool> ForcedAutoValue
        {
            get
            {
                Nullable<bool> value;
                using (this.ISDB.BeginImplicitTransaction())
                {
                    value = m_forcedAutoValue;
                }
                return value;
            }
            set
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    if (value.HasValue)
                    {
                        // The old pin is cleared first so that SetAutoInternal is not blocked when
                        // it applies the new pinned value; the pin is stored afterwards.
                        m_forcedAutoValue = null;
                        SetAutoInternal(value.Value);
                    }
                    m_forcedAutoValue = value;
                }
            }
        }

        #endregion

        #region NumericParameter Methods

        /// <summary>
        /// Setup-time range change: the bounds are rounded and stored without validation or
        /// notification, and the value is then clamped silently, because QuantizeCell's reason is
        /// discarded here.
        /// </summary>
        public void InitRange(decimal minimum, decimal maximum)
        {
            internalMinimum = RoundInDecimal(minimum);
            internalMaximum = RoundInDecimal(maximum);
            QuantizeCell();
        }

        /// <summary>
        /// Stored without the zero and sign checks that setIncrementSize applies and without
        /// notification; the value is then re-clamped silently.
        /// </summary>
        public void InitIncrementSize(IncrementPolicySet policySet, decimal fixedIncrementSize)
        {
            m_fixedIncrementSize[this.GetIndex(policySet)] = RoundInDecimal(fixedIncrementSize);
            QuantizeCell();
        }

        public void InitRangeAndSize(decimal minimum, decimal maximum, IncrementPolicySet policySet, decimal fixedIncrementSize)
        {
            internalMinimum = RoundInDecimal(minimum);
            internalMaximum = RoundInDecimal(maximum);
            int index = this.GetIndex(policySet);
            m_fixedIncrementSize[index] = RoundInDecimal(fixedIncrementSize);
            QuantizeCell();
        }

        /// <summary>
        /// Stores the policy without ValidateAttributes and re-clamps the value silently.
        /// </summary>
        virtual public void InitIncrementPolicy(IncrementPolicySet policySet, IncrPolicy policy)
        {
            m_incrementPolicy[this.GetIndex(policySet)] = policy;
            QuantizeCell();
        }

        /// <summary>
        /// The proportion is stored as given, neither rounded nor checked for sign, unlike in
        /// setIncrementProportion.
        /// </summary>
        public void InitIncrementProportion(IncrementPolicySet policy, decimal val)
        {
            m_proportionIncrement[GetIndex(policy)] = val;
            QuantizeCell();
        }

        /// <summary>
        /// Must run before any AutoChanged subscription, because that event's accessors ignore
        /// handlers while m_hasAuto is false. No event is raised here.
        /// </summary>
        public void InitializeAuto(bool initialValue, bool defaultValue)
        {
            m_hasAuto = true;
            m_autoValue = initialValue;
            m_autoDefaultValue = defaultValue;
        }

        /// <summary>
        /// Both Init calls re-clamp the value silently, and neither one raises a change.
        /// </summary>
        public void InitFixedIncrementPolicy(IncrementPolicySet policySet,
            decimal incrementSize)
        {
            InitIncrementPolicy(policySet, IncrPolicy.IncrFixed);
            InitIncrementSize(policySet, incrementSize);
        }

        public void InitProportionalIncrementPolicy(IncrementPolicySet policySet,
            decimal val)
        {
            InitIncrementPolicy(policySet, IncrPolicy.IncrProportion);
            InitIncrementProportion(policySet, val);
        }

        #endregion

        #region NumericSetting Interface Properties
        /// <summary>
        /// Reads in base units as a double. The setter goes through SetValue and discards its
        /// SetVal, so a set refused by forced auto or ReadOnly goes unreported here.
        /// </summary>
        public double Value
        {
            get
            {
                return this.internalGetDouble(NumericAttribute.Value);
            }
            set
            {
                this.SetValue(value, this.BaseUnits);
            }
        }

        public decimal ValueDecimal
        {
            get { return this.internalGetDecimal(NumericAttribute.Value); }
            set { this.SetValueDecimal(value, this.BaseUnits); }
        }

        /// <summary>
        /// The default changes only through MakeCurrentDefault: there is no setter, and internalSet
        /// ignores NumericAttribute.Default.
        /// </summary>
        public double DefaultValue
        {
            get
            {
                return this.internalGetDouble(NumericAttribute.Default);
            }
        }

        public decimal DefaultValueDecimal
        {
            get { return this.internalGetDecimal(NumericAttribute.Default); }
        }

        /// <summary>
        /// The setter takes base units and reaches setMinimum via internalSet, so an inverted range
        /// is refused with OutOfRange, which this property discards.
        /// </summary>
        public double Minimum
        {
            get
            {
                return this.internalGetDouble(NumericAttribute.Minimum);
            }
            set
            {
                this.SetMinimum(value);
            }
        }

        public decimal MinimumDecimal
        {
            get { return this.internalGetDecimal(NumericAttribute.Minimum); }
            set { this.SetMinimumDecimal(value); }
        }

        public double Maximum
        {
            get
            {
                return this.internalGetDouble(NumericAttribute.Maximum);
            }
            set
            {
                this.SetMaximum(value);
            }
        }

        public decimal MaximumDecimal
        {
            get { return this.internalGetDecimal(NumericAttribute.Maximum); }
            set { this.SetMaximumDecimal(value); }
        }

        /// <summary>
        /// Without InitializeAuto this always reads false, and the setter does nothing.
        /// </summary>
        virtual public bool Auto
        {
            get
            {
                if (this.m_hasAuto)
                {
                    using (this.ISDB.BeginImplicitTransaction())
                    {
                        return this.m_autoValue;
                    }
                }
                else
                {
                    return false;
                }
            }
            set
            {
                this.SetAuto(value);
            }
        }

        /// <summary>
        /// Gets and sets whether a parameter is sensitive
        /// Used internally to determine if it's okay to change this parameter.
        /// This is used with the PSA to allow application tables to set the
        /// sensitivities on the host. For instance, go to 50 ohm input, pressing
        /// on the RUN button may change some of these "sensitives" and may need to
        /// be reflected on the PC library. ie. The graph array counts may need to
        /// change because the PSA was in speed vs dynamic range, but the user
        /// pressed input/output 50/75 which changed to dynamic range capture, 
        /// re-evaluating some settings. This allows those "sensitivie" parameters to only
        /// be changed when the RUN button is pressed.
        /// </summary>
        public bool Sensitive
        {
            get
            {
                return this.m_sensitive;
            }
            set
            {
                this.m_sensitive = value;
            }
        }
        #endregion

        #region NumericSetting Events
        /// <summary>
        /// Handlers are attached to ChangeReason.ValueChanged. That flag is raised by setValue,
        /// increment, Restore, SetUnits, the display setters, and any re-clamp after a range or
        /// increment change.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.ValueChanged);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.ValueChanged);
            }
        }

        /// <summary>
        /// Attached to Change1, which setMinimum raises, and which internalSetRange raises when the
        /// minimum moves.
        /// </summary>
        public event EventHandler MinimumChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.Change1);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.Change1);
            }
        }

        /// <summary>
        /// Attached to Change2, which setMaximum raises, and which internalSetRange raises when the
        /// maximum moves.
        /// </summary>
        public event EventHandler MaximumChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.Change2);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.Change2);
            }
        }

        /// <summary>
        /// Attached to Change3, which setIncrementSize raises.
        /// </summary>
        public event EventHandler IncrementSizeChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.Change3);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.Change3);
            }
        }

        /// <summary>
        /// Attached to Change4, which is raised with every successful minimum, maximum or range
        /// change.
        /// </summary>
        public event EventHandler RangeChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.Change4);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.Change4);
            }
        }

        /// <summary>
        /// Attached to Change5, which SetUnits raises together with ValueChanged.
        /// </summary>
        public event EventHandler BaseUnitsChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.Change5);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.Change5);
            }
        }

        /// <summary>
        /// Subscriptions and removals made while m_hasAuto is false are dropped, so InitializeAuto
        /// must come first.
        /// </summary>
        public event EventHandler AutoChanged
        {
            add
            {
                if (this.m_hasAuto)
                {
                    this.addEvent(value, ChangeReason.Change6);
                }
            }
            remove
            {
                if (this.m_hasAuto)
                {
                    this.removeEvent(value, ChangeReason.Change6);
                }
            }
        }
        #endregion

        #region NumericSetting Inherited Methods - Set Attributes
        public SetVal SetValue(double val)
        {
            return SetValue(val, this.BaseUnits);
        }

        public SetVal SetValueDecimal(decimal val)
        {
            return SetValueDecimal(val, this.BaseUnits);
        }

        /// <summary>
        /// The forced-auto pin is checked inside the transaction before any conversion, so a cell
        /// pinned to auto reports NoChangeDisabled and keeps its value.
        /// </summary>
        public SetVal SetValue(double val, UnitsType units)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                // if forced auto value is true, then this call should fail
                if (this.m_forcedAutoValue.HasValue && this.m_forcedAutoValue.Value)
                {
                    return SetVal.NoChangeDisabled;
                }

                return InternalSetValueDouble(val, units, true);
            }
        }

        public SetVal SetValueDecimal(decimal val, UnitsType units)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                // if forced auto value is true, then this call should fail
                if (this.m_forcedAutoValue.HasValue && this.m_forcedAutoValue.Value)
                {
                    return SetVal.NoChangeDisabled;
                }

                return InternalSetValueDecimal(val, units, true);
            }
        }


        /// <summary>
        /// Reads the raw internal value and converts it to the requested units; unlike Value, no
        /// RoundOut hook is applied.
        /// </summary>
        public double GetValue(UnitsType units)
        {
            double ret;
            using (this.ISDB.BeginImplicitTransaction())
            {
                decimal baseValue
                    = internalGet(NumericAttribute.Value, 0);
                ret = (double)ConvertOut(baseValue, units);
            }
            return ret;
        }

        public decimal GetValueDecimal(UnitsType units)
        {
            decimal baseValue;
            decimal convertedValue;
            using (this.ISDB.BeginImplicitTransaction())
            {
                baseValue = internalGet(NumericAttribute.Value, 0);
                convertedValue = ConvertOut(baseValue, units);
            }
            return convertedValue;
        }

        /// <summary>
        /// Base-unit overload: internalSetDouble converts and rounds the bound, then setMinimum
        /// validates it against the current maximum and every increment rule.
        /// </summary>
        public SetVal SetMinimum(double minimum)
        {
            return internalSetDouble(NumericAttribute.Minimum, minimum);
        }

        public SetVal SetMinimumDecimal(decimal minimum)
        {
            return internalSetDecimal(NumericAttribute.Minimum, minimum);
        }

        /// <summary>
        /// Explicit-units form: the bound is converted from the given units into internal units and
        /// rounded before setMinimum sees it.
        /// </summary>
        public SetVal SetMinimum(double minimum, UnitsType units)
        {
            SetVal setValReturn;
            using (this.ISDB.BeginImplicitTransaction())
            {
                setValReturn
                    = internalSet(NumericAttribute.Minimum,
                    ConvertAndScaleInDouble(minimum, units), 0);
            }
            return setValReturn;
        }

        public SetVal SetMinimumDecimal(decimal minimum, UnitsType units)
        {
            SetVal setValReturn;
            using (this.ISDB.BeginImplicitTransaction())
            {
                setValReturn
                    = internalSet(NumericAttribute.Minimum,
                    ConvertAndScaleInDecimal(minimum, units), 0);
            }
            return setValReturn;
        }

        public SetVal SetMaximum(double maximum)
        {
            return internalSetDouble(NumericAttribute.Maximum, maximum);
        }

        public SetVal SetMaximumDecimal(decimal maximum)
        {
            return internalSetDecimal(NumericAttribute.Maximum, maximum);
        }

        public SetVal SetMaximum(double maximum, UnitsType units)
        {
            SetVal setValReturn;
            using (this.ISDB.BeginImplicitTransaction())
            {
                setValReturn
                    = internalSet(NumericAttribute.Maximum,
                    ConvertAndScaleInDouble(maximum, units), 0);
            }
            return setValReturn;
        }

        public SetVal SetMaximumDecimal(decimal maximum, UnitsType units)
        {
            SetVal setValReturn;
            using (this.ISDB.BeginImplicitTransaction())
            {
                setValReturn
                    = internalSet(NumericAttribute.Maximum,
                    ConvertAndScaleInDecimal(maximum, units), 0);
            }
            return setValReturn;
        }

        /// <summary>
        /// Returns only the fixed step, converted out like a value; proportional settings are read
        /// with GetIncrementProportion.
        /// </summary>
        public double GetIncrementSize(IncrementPolicySet policySet)
        {
            return this.internalGetDouble(NumericAttribute.IncrementSize, this.GetIndex(policySet));
        }

        public decimal GetIncrementSizeDecimal(IncrementPolicySet policySet)
        {
            return this.internalGetDecimal(NumericAttribute.IncrementSize, this.GetIndex(policySet));
        }

        /// <summary>
        /// A size that is not positive is replaced by 1 in internal units and reported as
        /// Quantized, unless 1 is already the size.
        /// </summary>
        public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize)
        {
            return this.internalSetDouble(NumericAttribute.IncrementSize, fixedIncrementSize, this.GetIndex(policySet));
        }

        public SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize)
        {
            return this.internalSetDecimal(NumericAttribute.IncrementSize, fixedIncrementSize, this.GetIndex(policySet));
        }

        public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units)
        {
            SetVal setValReturn;
            using (this.ISDB.BeginImplicitTransaction())
            {
                setValReturn
                    = internalSet(NumericAttribute.IncrementSize,
                        ConvertAndScaleInDouble(fixedIncrementSize, units),
                                   this.GetIndex(policySet));
            }
            return setValReturn;
        }

        public SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize, UnitsType units)
        {
            SetVal setValReturn;
            using (this.ISDB.BeginImplicitTransaction())
            {
                setValReturn
                    = internalSet(NumericAttribute.IncrementSize,
                        ConvertAndScaleInDecimal(fixedIncrementSize, units),
                                   this.GetIndex(policySet));
            }
            return setValReturn;
        }

        /// <summary>
        /// Negates the amount and reuses Increment; increment flips the direction back for negative
        /// amounts, so Decrement(p, 3) moves down by three steps.
        /// </summary>
        public SetVal Decrement(IncrementPolicySet policySet, long decrementAmount)
        {
            return Increment(policySet, -decrementAmount);
        }

        /// <summary>
        /// Always passes up as true, so the direction comes only from the sign of incrementAmount.
        /// The policy set chooses which policy and size apply.
        /// </summary>
        public SetVal Increment(IncrementPolicySet policySet, long incrementAmount)
        {
            SetVal err = SetVal.NoChange;
            using (this.ISDB.BeginImplicitTransaction())
            {
                err = this.increment(true, incrementAmount, this.GetIndex(policySet));
            }
            return err;
        }

        /// <summary>
        /// Both bounds are converted from base units and rounded, then applied together by
        /// internalSetRange. Unlike SetMinimum and SetMaximum, this path does not pass through
        /// internalSet, so ReadOnly is not consulted.
        /// </summary>
        public SetVal SetRange(double minimum, double maximum)
        {
            SetVal returnVal = SetVal.NoChange;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = setRange(ConvertAndScaleInDouble(minimum),
                                      ConvertAndScaleInDouble(maximum));
            }
            return returnVal;
        }

        public SetVal SetRangeDecimal(decimal minimum, decimal maximum)
        {
            SetVal returnVal = SetVal.NoChange;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = setRange(ConvertAndScaleInDecimal(minimum),
                                      ConvertAndScaleInDecimal(maximum));
            }
            return returnVal;
        }

        public SetVal SetRange(double minimum, double maximum, UnitsType units)
        {
            SetVal returnVal = SetVal.NoChange;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = setRange(ConvertAndScaleInDouble(minimum, units),
                    ConvertAndScaleInDouble(maximum, units));
            }
            return returnVal;
        }

        public SetVal SetRangeDecimal(decimal minimum, decimal maximum, UnitsType units)
        {
            SetVal returnVal = SetVal.NoChange;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = setRange(ConvertAndScaleInDecimal(minimum, units),
                    ConvertAndScaleInDecimal(maximum, units));
            }
            return returnVal;
        }

        public void GetRange(out double minimum, out double maximum)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                minimum = this.internalGetDouble(NumericAttribute.Minimum);
                maximum = this.internalGetDouble(NumericAttribute.Maximum);
            }
        }

        public void GetRangeDecimal(out decimal minimum, out decimal maximum)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                minimum = this.internalGetDecimal(NumericAttribute.Minimum);
                maximum = this.internalGetDecimal(NumericAttribute.Maximum);
            }
        }

        /// <summary>
        /// The step is converted and rounded like a value; a step that is zero after that throws
        /// ArgumentException from setRangeAndSize.
        /// </summary>
        public SetVal SetRangeAndSize(double minimum, double maximum,
            IncrementPolicySet policySet, double fixedIncrementSize)
        {
            SetVal returnVal = SetVal.NoChange;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = setRangeAndSize(
                    ConvertAndScaleInDouble(minimum),
                    ConvertAndScaleInDouble(maximum),
                    ConvertAndScaleInDouble(fixedIncrementSize),
                    this.GetIndex(policySet));
            }
            return returnVal;
        }

        public SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum,
            IncrementPolicySet policySet, decimal fixedIncrementSize)
        {
            SetVal returnVal = SetVal.NoChange;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = setRangeAndSize(
                    ConvertAndScaleInDecimal(minimum),
                    ConvertAndScaleInDecimal(maximum),
                    ConvertAndScaleInDecimal(fixedIncrementSize),
                    this.GetIndex(policySet));
            }
            return returnVal;
        }

        public SetVal SetRangeAndSize(double minimum, double maximum,
            IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units)
        {
            SetVal returnVal = SetVal.NoChange;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = setRangeAndSize(
                    ConvertAndScaleInDouble(minimum, units),
                    ConvertAndScaleInDouble(maximum, units),
                    ConvertAndScaleInDouble(fixedIncrementSize, units),
                    this.GetIndex(policySet));
            }
            return returnVal;
        }

        public SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum,
            IncrementPolicySet policySet, decimal fixedIncrementSize, UnitsType units)
        {
            SetVal returnVal = SetVal.NoChange;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = setRangeAndSize(
                    ConvertAndScaleInDecimal(minimum, units),
                    ConvertAndScaleInDecimal(maximum, units),
                    ConvertAndScaleInDecimal(fixedIncrementSize, units),
                    this.GetIndex(policySet));
            }
            return returnVal;
        }

        // from core cell
        virtual public SetVal SetAuto(bool auto)
        {
            // A cell without auto reports NoChange for any request. Otherwise the change is made
            // inside a transaction and can still be refused by a forced-auto pin.
            if (this.m_hasAuto)
            {
                SetVal ret;

                using (this.ISDB.BeginImplicitTransaction())
                {
                    ret = SetAutoInternal(auto);
                }

                return ret;
            }
            else
            {
                return SetVal.NoChange;
            }
        }

        /// <summary>
        /// Read under a transaction. ConvertToBaseUnits also reads this property, so each
        /// conversion opens a transaction.
        /// </summary>
        public UnitsType BaseUnits
        {
            get
            {
                UnitsType ret;
                using (this.ISDB.BeginImplicitTransaction())
                {
                    ret = this.m_baseUnits;
                }
                return ret;
            }
        }

        public String BaseUnitsString
        {
            get
            {
                string ret;
                using (this.ISDB.BeginImplicitTransaction())
                {
                    ret = AttributedEnum.ToString(BaseUnits);
                }
                return ret;
            }
        }

        /// <summary>
        /// Reads the attribute as a double in base units and formats it with the cell's display
        /// formatter.
        /// </summary>
        public string[] ToStrings(NumericAttribute whichAttribute)
        {
            double attr;
            string[] ret;
            using (this.ISDB.BeginImplicitTransaction())
            {
                attr = internalGetDouble(whichAttribute);

                ret = m_numFormatterDouble.GetNumberString(attr);
            }
            return ret;
        }

        /// <summary>
        /// Returns the number as a formatted string along with the units string.
        /// example: { 20.000 , kHz }
        /// </summary>
        public override string[] ToStrings()
        {
            return this.ToStrings(NumericAttribute.Value);
        }

        /// <summary>
        /// Converts a value into appropriate strings.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public string[] ToStrings(double val)
        {
            string[] ret;
            using (this.ISDB.BeginImplicitTransaction())
            {
                ret = this.m_numFormatterDouble.GetNumberString(val);
            }
            return ret;
        }

        /// <summary>
        /// Formats with a new formatter, so the cell's own display settings stay unchanged.
        /// </summary>
        public string[] ToStrings(
            NumericAttribute whichAttribute, MetricPrefix prefix,
            RoundMode mode, int numDigits)
        {
            double attr;
            FormattedDoubleNumber formatter; 
            string[] ret;
            using (this.ISDB.BeginImplicitTransaction())
            {
                attr = internalGetDouble(whichAttribute);
                formatter = new FormattedDoubleNumber();

                SetupNumFormatterDouble(formatter, prefix, mode, numDigits);

                ret = formatter.GetNumberString(attr);
            }
            return ret;
        }

        public string[] ToStrings(MetricPrefix prefix,
            RoundMode mode, int numDigits)
        {
            return this.ToStrings(NumericAttribute.Value, prefix, mode, numDigits);
        }

        /// <summary>
        /// Keeps the cell's current prefix and overrides only the rounding mode and digit count for
        /// this call.
        /// </summary>
        public string[] ToStrings(RoundMode mode, int numDigits)
        {
            return this.ToStrings(NumericAttribute.Value, m_numFormatterDouble.UnitsPrefix,
                mode, numDigits);
        }

        /// <summary>
        /// Attached to Change7, which setIncrementPolicy raises.
        /// </summary>
        public event EventHandler IncrementPolicyChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.Change7);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.Change7);
            }
        }

        /// <summary>
        /// The new policy is validated against the current fixed size of the same set; see
        /// setIncrementPolicy.
        /// </summary>
        virtual public SetVal SetIncrementPolicy(IncrementPolicySet policySet,
            IncrPolicy policy)
        {
            SetVal returnVal = SetVal.NoChange;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = setIncrementPolicy(policy,
                    this.GetIndex(policySet));
            }
            return returnVal;
        }

        public IncrPolicy GetIncrementPolicy(IncrementPolicySet policySet)
        {
            IncrPolicy returnVal = IncrPolicy.IncrFixed;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = this.m_incrementPolicy[this.GetIndex(policySet)];
            }
            return returnVal;
        }



        /// <summary>
        /// The proportion is not unit-converted. It is converted to decimal by RSAMath.SafeConvert
        /// and rejected when it is not positive.
        /// </summary>
        public SetVal SetIncrementProportion(IncrementPolicySet policySet, double proportion)
        {
            SetVal returnVal;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = this.setIncrementProportion(RSAMath.SafeConvert(proportion),
                    GetIndex(policySet));
            }
            return returnVal;
        }

        public SetVal SetIncrementProportionDecimal(IncrementPolicySet policySet, decimal proportion)
        {
            SetVal returnVal;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = this.setIncrementProportion(proportion, GetIndex(policySet));
            }
            return returnVal;

        }

        /// <summary>
        /// Returns the configured proportion, not the step currently derived from it.
        /// </summary>
        public double GetIncrementProportion(IncrementPolicySet policySet)
        {
            double returnVal;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = (double)this.getIncrementProportion(GetIndex(policySet));
            }
            return returnVal;

        }

        public decimal GetIncrementProportionDecimal(IncrementPolicySet policySet)
        {
            decimal returnVal;
            using (this.ISDB.BeginImplicitTransaction())
            {
                returnVal = this.getIncrementProportion(GetIndex(policySet));
            }
            return returnVal;

        }

        #endregion


        #region Cell Inherited Methods

        /// <summary>
        /// Only Defaultable cells reset. When auto defaults to on, the value is left alone and only
        /// the auto flag is restored; otherwise the default goes through setValue, so it is
        /// clamped, and snapped under Always, like any other set.
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            if (this.Defaultable)
            {
                if (!this.m_hasAuto || !this.m_autoDefaultValue)
                {
                    this.setValue(this.m_defaultValue);
                }
                SetAutoInternal(this.m_autoDefaultValue);
            }
        }

        /// <summary>
        /// Captures the current value and auto flag as the new defaults without validation, then
        /// announces DefaultChanged.
        /// </summary>
        public override void MakeCurrentDefault()
        {
            this.m_defaultValue = internalValue;
            this.m_autoDefaultValue = this.m_autoValue;
            this.Changed(ChangeReason.DefaultChanged);
        }

        /// <summary>
        /// Sets all display attributes (all NumericsSetting properties
        /// besides units)
        /// </summary>
        /// <param name="attributes">A collection of attributes to modify.</param>
        public override void SetDisplayAttributes(DisplayAttributes attributes)
        {
            // A null argument is ignored. Units go through SetUnits; the prefix, rounding mode and
            // digits are copied into both formatters, into the decimal one only if it exists.
            if (attributes != null)
            {
                SetDisplayAttributes(attributes.ShortName, attributes.LongName,
                    attributes.BaseUnits);
                SetupNumFormatterDouble(m_numFormatterDouble,
                    attributes.UnitsPrefix,
                    attributes.RoundingMode, attributes.NumberRoundingDigits);

                SetupNumFormatterDecimal(attributes.UnitsPrefix,
                    attributes.RoundingMode, attributes.NumberRoundingDigits);
            }
        }

        /// <summary>
        /// The comparison runs before the formatters are updated, because SetupNumFormatterDouble
        /// overwrites the old settings.
        /// </summary>
        public void SetNumericDisplayAttributes(
            UnitsType units, MetricPrefix prefix, RoundMode mode, int digits)
        {
            // get a change reason, if digits mode or prefix changed
            // then value change, so that toStrings is reevaluated and
            // is not cached in the PCAI by Singleton Change events
            NumericCell.changeReason reason = NumericCell.changeReason.NoChange;
            if (prefix != m_numFormatterDouble.UnitsPrefix
                || mode != m_numFormatterDouble.RoundingMode
                || digits != m_numFormatterDouble.NumberDigits)
            {
                reason = NumericCell.changeReason.ValueChanged;
            }

            SetUnits(units);
            SetupNumFormatterDouble(m_numFormatterDouble,
                prefix, mode, digits);
            SetupNumFormatterDecimal(prefix, mode, digits);

            if (reason != NumericCell.changeReason.NoChange)
            {
                // The local changeReason value is cast to ChangeReason by its underlying number.
                Changed((ChangeReason)reason);
            }

        }

        /// <summary>
        /// Only an actual change raises ValueChanged, which makes listeners re-read the formatted
        /// strings; the decimal formatter, if present, is kept in step.
        /// </summary>
        public override void SetUnitsPrefix(MetricPrefix prefix)
        {
            if (m_numFormatterDouble.UnitsPrefix != prefix)
            {
                m_numFormatterDouble.UnitsPrefix = prefix;
                SetupNumFormatterDecimal(prefix);
                Changed(ChangeReason.ValueChanged);
            }
        }

        public override void SetRoundMode(RoundMode mode)
        {
            if (m_numFormatterDouble.RoundingMode != mode)
            {
                m_numFormatterDouble.RoundingMode = mode;
                SetupNumFormatterDecimal(mode);
                Changed(ChangeReason.ValueChanged);
            }
        }

        public override void SetNumberRoundingDigits(int numDigits)
        {
            if (m_numFormatterDouble.NumberDigits != numDigits)
            {
                m_numFormatterDouble.NumberDigits = numDigits;
                SetupNumFormatterDecimal(numDigits);
                Changed(ChangeReason.ValueChanged);
            }

        }

        /// <summary>
        /// If set to true, then rounds the value only when converting it to a string.
        /// Does not quantize the cell.
        /// </summary>
        public override void SetToStringsOnlyRounding(bool round)
        {
            // Switching to false creates the decimal formatter through GetDecimalFormatter, with
            // the double formatter's current settings. From then on, RoundInDecimal and
            // RoundInDouble also round stored values with the display settings. The stored value
            // is not re-rounded here.
            this.m_toStringsOnlyRounding = round;
            SetupNumFormatterDecimal(m_numFormatterDouble.UnitsPrefix,
                m_numFormatterDouble.RoundingMode, m_numFormatterDouble.NumberDigits);
        }

        /// <summary>
        /// Concatenates the first string, a space, the second string, and then the base units name
        /// with no separator before it.
        /// </summary>
        public override string ToString()
        {
            string[] s = this.ToStrings();
            return s[0] + " " + s[1] + this.BaseUnitsString;
        }

        /// <summary>
        /// Writes the Value, Auto and Units elements after the base content, in the order Restore
        /// reads them.
        /// </summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);
            String units;
            // With the Units subset, the value goes out as a double in base units along with the
            // base unit name; otherwise it goes out as the exact decimal in internal units along
            // with the internal unit name.
            if ((saveWhat & SaveSubset.Units) != 0)
            {
                archive.Writer.WriteElementString(ValueElementName,
                    XmlConvert.ToString(this.Value));
                units = this.BaseUnits.ToString();
            }
            else
            {
                archive.Writer.WriteElementString(ValueElementName,
                    XmlConvert.ToString(this.internalValue));
                units = this.m_internalUnits.ToString();
            }
            archive.Writer.WriteElementString(s_autoElementName,
                XmlConvert.ToString(m_autoValue));

            archive.Writer.WriteElementString(UnitsElementName, units);
        }

        /// <summary>
        /// Reads Value, Auto and Units in Save's order; XmlConvert throws FormatException on
        /// malformed numbers or booleans.
        /// </summary>
        public override void Restore(CellArchive archive,
            SaveSubset restoreWhat)
        {
            // Rounded with the input rounding rules before any unit conversion.
            decimal val = RoundInDecimal(
                XmlConvert.ToDecimal(archive.Reader.ReadElementString(ValueElementName)));

            bool autoVal = XmlConvert.ToBoolean(
                archive.Reader.ReadElementString(s_autoElementName));

            // A null result from ISDBHelpers.GetEnumFromString becomes UnitsType.None.
            UnitsType revivedUnits = this.RestoreUnitsHelper(archive.Reader, UnitsElementName);
            // The test compares the number as read, before unit conversion; only when it differs
            // is the converted value stored and ValueChanged raised.
            if (val != this.internalValue)
            {
                // Stored directly: no clamping, snapping, ReadOnly or forced-auto check is
                // applied.
                this.internalValue = this.ConvertIn(val, revivedUnits);
                this.Changed(ChangeReason.ValueChanged);
            }
            // Auto is restored through SetAutoInternal, so a forced-auto pin still takes
            // precedence.
            this.SetAutoInternal(autoVal);
        }

        public override void Dump(StreamWriter o, DumpReason reason, int level)
        {
            if (reason == DumpReason.DumpContents)
            {
                // Prints the values in internal units.
                o.WriteLine("Value = {0} Default = {1}", this.internalValue, this.m_defaultValue);
            }
            base.Dump(o, reason, level);
        }

        /// <summary>
        /// Used to alert clients of a change
        /// </summary>
        public override void Touch()
        {
            // After the base notification, a cell with auto also re-announces the auto flag when
            // it is Touchable.
            base.Touch();
            if ((this.m_hasAuto) && (this.Touchable))
            {
                Changed(ChangeReason.Change6);
            }

        }

        /// <summary>
        /// Restores a value of the combination of units and number
        /// separated by a space
        /// </summary>
        public override void RestoreValue(string val)
        {
            decimal value = 0.0M;
            // The text has the form "number units", as produced by SaveValue, and is split on
            // spaces; the number is parsed as a double and rounded before use.
            String[] list = val.Split(' ');
            if (list.Length > 0)
            {
                value = RoundInDouble(XmlConvert.ToDouble(list[0]));
            }
            else
            {
                return;
            }

            if (list.Length > 1)
            {
                // The units name is looked up case-insensitively, and an unknown name makes
                // Enum.Parse throw ArgumentException. Without a units word, base units are
                // assumed.
                UnitsType vType = (UnitsType) Enum.Parse(typeof(UnitsType), list[1], true);
                SetValueDecimal(value, vType);
            }
            else
            {
                SetValueDecimal(value);
            }
        }
        /// <summary>
        /// returns a string containing this value and doesn't break parser
        /// </summary>
        public override string SaveValue()
        {
            // Emits the same "number units" form that RestoreValue parses, with the value as a
            // double in base units.
            return XmlConvert.ToString(this.Value) + " " + this.BaseUnits.ToString();
        }
      
        #endregion

        #region Cell helper core methods
        /// <summary>
        /// Truncates toward zero onto the grid of the given set. Fixed and proportional policies
        /// use remainder arithmetic; sequence policies are handed to QuantizeOtherIncrement.
        /// </summary>
        protected virtual decimal QuantizeIncrement(decimal val, int policySetIndex)
        {
            if (m_incrementPolicy[policySetIndex] == IncrPolicy.IncrFixed)
            {
                if (val >= 0)
                {
                    // Example: 0.37 with step 0.1 gives 0.37 - 0.07 = 0.3.
                    return val - (val % m_fixedIncrementSize[policySetIndex]);
                }
                else
                {
                    // The C# remainder keeps the dividend's sign, so -0.37 % 0.1 is -0.07; adding
                    // its magnitude gives -0.3, again toward zero.
                    return val + Math.Abs(val % m_fixedIncrementSize[policySetIndex]);
                }
            }
            else if (m_incrementPolicy[policySetIndex] == IncrPolicy.IncrProportion)
            {
                if (val >= 0)
                {
                    // Uses the cached step. Callers compute it with getProportionIncrementAmount
                    // first, because the cache starts at zero and decimal % 0 throws
                    // DivideByZeroException.
                    return val - (val % m_proportionIncrementCurrent[policySetIndex]);
                }
                else
                {
                    return val + Math.Abs(val % m_proportionIncrementCurrent[policySetIndex]);
                }
            }
            else
            {
                // Incr125, Incr124, Incr1235 and Decade end up here.
                return this.QuantizeOtherIncrement(
                    m_incrementPolicy[policySetIndex], val);
            }
        }

        /// <summary>
        /// Rounds a magnitude down to the nearest allowed leading digit of the sequence, keeping
        /// its decade and sign. Example under Incr125: 370 normalizes to 3.7 with exponent 2,
        /// mantissa 3 becomes 2, and the result is 200.
        /// </summary>
        private decimal QuantizeOtherIncrement(IncrPolicy incrPolicy, decimal val)
        {
            // Zero has no decade, so it is returned unchanged.
            if (val == 0.0M)
            {
                return val;
            }
            else
            {
                // take out the sign
                decimal newVal = Math.Abs(val);
                int exponent = 0;
                // get mantissa into normal range, with a loop
                // accumulate radix point adjustments
                if ((newVal < 1) && (newVal > 0))
                {
                    // Example: 0.037 becomes 3.7 after two multiplications, with exponent -2.
                    while (newVal < 1)
                    {
                        newVal *= 10.0M;
                        exponent--;
                    }
                }
                else
                {
                    // A value of exactly 1 stays as it is; anything at or above 10 is scaled down
                    // until it is below 10.
                    while (newVal >= 10.0M)
                    {
                        newVal *= 0.1M;
                        ++exponent;
                    }
                }

                // This is the integer part of a number in [1, 10), so it is 1 to 9.
                long mantissa = (long)newVal;
                // Leading digits 3 and 4 drop to 2; 6 to 9 drop to 5.
                if ((incrPolicy == IncrPolicy.Incr125) && (mantissa != 1L) && (mantissa != 2L) && (mantissa != 5L)) {
				    mantissa = mantissa < 5L ? 2L : 5L;
			    }

			    // Leading digit 3 drops to 2; 5 to 9 drop to 4.
			    if ((incrPolicy == IncrPolicy.Incr124) && (mantissa != 1L) && (mantissa != 2L) && (mantissa != 4L)) {
				    mantissa = mantissa < 4L ? 2L : 4L;
			    }

			    // Leading digit 4 drops to 3; 6 to 9 drop to 5.
			    if ((incrPolicy == IncrPolicy.Incr1235) && (mantissa != 1L) && (mantissa != 2L) && (mantissa != 3L) && (mantissa != 5L)) {
				    mantissa = mantissa < 5L ? (mantissa < 3L ? 2L : 3L) : 5L;
			    }

			    // Any leading digit becomes 1, so 730 gives 100.
			    if (incrPolicy == IncrPolicy.Decade) {
				    mantissa = 1L;
			    }
                
                newVal = (decimal)mantissa;

                // now put the radix back, this is VIOLATING the accuracy/resolution
                // of the decimal type, but it's also what the DLL did, so after all 
                // bugs were worked out, this is how we have to do it. We could do this
                // "binary" style, but that would get us different results, ie the rounding
                // is different.

                // if its greater than 0
                if (exponent >= 0) {
				    // Reverses the normalization: for example, mantissa 2 with exponent -2 becomes
				    // 0.02.
				    while (exponent > 0) {
					    newVal *= 10.0M;
					    --exponent;
				    }
			    } else if (exponent < 0) {
				    while (exponent < 0) {
					    newVal *= 0.1M;
					    ++exponent;
				    }
			    }

                // reapply the sign
                if (val < 0)
                {
                    return -newVal;
                }
                else
                {
                    return newVal;
                }
            }

        }

        /// <summary>
        /// Used for plain sets and re-clamps. Because increment is false here, snapping happens
        /// only under Always, and only on the coarse set.
        /// </summary>
        protected decimal Quantize(decimal val)
        {
            return Quantize(val, false, 0);
        }

        // cell helper from core
        protected decimal Quantize(decimal val, bool increment,
            int policySetIndex)
        {
            // Bounds are inclusive and returned as they are: a clamped value is neither snapped
            // nor shown to ProposedNewValue. Example with range 0..10: 12 becomes 10.
            if (val <= this.internalMinimum)
            {
                return this.internalMinimum;
            }
            else if (val >= this.internalMaximum)
            {
                return this.internalMaximum;
            }
            decimal ret = val;

            bool never =
                ( this.QuantizeValueToIncrementStep == QuantizeIncrementType.Never);

            // quantize on every set when requested, except for a
            // proportional increment policy
            bool always =
                ( this.QuantizeValueToIncrementStep == QuantizeIncrementType.Always)
                && !(this.m_incrementPolicy[policySetIndex] == IncrPolicy.IncrProportion);

            // if the user wants no rounding at all then no rounding at all,
            // else round when incrementing or when always requested
            if ((!never))
            {
                // Only increment passes increment as true, so under OnIncrementOnly only stepping
                // snaps; under Always, every non-proportional set snaps.
                if (increment || always)
                {
                    ret = this.QuantizeIncrement(val, policySetIndex);
                }
            }

            // The handler's answer is rounded by RoundInDecimal but is not clamped or snapped
            // again.
            if (this.m_proposedNewValue != null) {
                decimal validateNewVal = this.m_proposedNewValue(this, ret);
                return this.RoundInDecimal(validateNewVal);
            }

            return ret;
        }

        protected void QuantizeCell()
        {
            ChangeReason reason = ChangeReason.NoChange;
            this.QuantizeCell(reason);
        }

        /// <summary>
        /// Does not raise Changed itself. It returns the reason, with ValueChanged added when
        /// clamping moved the value, and callers pass that reason to Changed.
        /// </summary>
        protected ChangeReason QuantizeCell(ChangeReason reason)
        {
            decimal old = internalValue;
            internalValue = this.Quantize(internalValue);
            if (old != internalValue)
            {
                reason |= (ChangeReason.ValueChanged);
            }
            return reason;

        }

        // validate a new range for discreet and continuous settings
        protected bool ValidateAttributes(decimal minimum, decimal maximum,
            bool checkMin, bool checkMax)
        {
            // An inverted range fails before any increment is checked.
            if (!this.ValidateRange(minimum, maximum))
            {
                return false;
            }

            // Each policy set is checked with its own size and policy, so a fixed-policy set with
            // size zero blocks any range change.
            for (int i = 0; i < m_fixedIncrementSize.Length; i++)
            {
                if (!this.ValidateIncrement(minimum, maximum, this.m_fixedIncrementSize[i],
                     this.m_incrementPolicy[i], checkMin))
                {
                    return false;
                }
            }

            return true;
        }

        // validate a change of range + increment size/policy
        // discreet only
        protected bool ValidateAttributes(decimal minimum, decimal maximum,
            decimal fixedIncrementSize, IncrPolicy incrPolicy)
        {
            // Checks a single proposed size and policy pair; the other set is not looked at.
            if (!this.ValidateRange(minimum, maximum))
            {
                return false;
            }
            return ValidateIncrement(minimum, maximum, fixedIncrementSize, incrPolicy, true);
        }

        /// <summary>
        /// Coarse maps to 0 and Fine to 1; any other value falls back to 0.
        /// </summary>
        protected int GetIndex(IncrementPolicySet policySet)
        {
            int ret = 0;
            switch (policySet)
            {
                case IncrementPolicySet.Coarse:
                    ret = 0;
                    break;
                case IncrementPolicySet.Fine:
                    ret = 1;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Virtual hooks applied to values read through ConvertAndScaleOut; here they return the
        /// value unchanged.
        /// </summary>
        protected virtual double RoundOutDouble(double val)
        {
            return val;
        }

        protected virtual decimal RoundOutDecimal(decimal val)
        {
            return val;
        }

        /// <summary>
        /// Stores an internal-unit value after clamping and optional snapping. Examples with range
        /// 0..10: from 5, setting 12 stores 10 and returns Quantized; from 10, setting 12 stores
        /// nothing and returns QuantizedNoChange; setting 5 over 5 returns NoChange.
        /// </summary>
        protected virtual SetVal setValue(decimal val)
        {
            SetVal sv = SetVal.NoChange;
            decimal old = this.internalValue;
            // Under Always, refreshes the coarse proportional step before Quantize runs.
            if (this.QuantizeValueToIncrementStep == QuantizeIncrementType.Always)
            {
                getProportionIncrementAmount();
            }
            decimal quantized = this.Quantize(val);
            
            // When AlwaysChanged is set on the base cell, even an equal value is stored and
            // announced, and OK is returned.
            if ((quantized != old) || this.AlwaysChanged)
            {
                this.internalValue = quantized;
                ChangeReason reason = ChangeReason.ValueChanged;
                this.Changed(reason);
                sv = SetVal.OK;
            }

            // Any difference between the request and the result replaces OK with a quantized
            // status.
            if (quantized != val)
            {
                if (quantized != old)
                {
                    sv = SetVal.Quantized;
                }
                else
                {
                    sv = SetVal.QuantizedNoChange; // value fails validation
                }
            }

            return sv;
        }

        /// <summary>
        /// An unchanged bound returns NoChange before any validation. The new minimum is checked
        /// against the current maximum and every increment rule; on success the value is re-clamped
        /// and a single Changed carries the minimum and range flags, plus the value flag if the
        /// value moved.
        /// </summary>
        private SetVal setMinimum(decimal val)
        {
            SetVal sv;
            if (this.internalMinimum == val)
            {
                sv = SetVal.NoChange;
                return sv;
            }
            if (!this.ValidateAttributes(val, this.internalMaximum, true, false))
            {
                sv = SetVal.OutOfRange;
                return sv;
            }
            ChangeReason reason =
                ChangeReason.Change1 | ChangeReason.Change4;
            this.internalMinimum = val;

            // quantize will check changed
            reason = this.QuantizeCell(reason);
            this.Changed(reason);
            sv = SetVal.OK;
            return sv;
        }

        /// <summary>
        /// Counterpart of setMinimum for the upper bound, raising the maximum and range flags.
        /// </summary>
        private SetVal setMaximum(decimal val)
        {
            SetVal sv;

            if (this.internalMaximum == val)
            {
                sv = SetVal.NoChange;
                return sv;
            }
            if (!this.ValidateAttributes(this.internalMinimum, val, false, true))
            {
                sv = SetVal.OutOfRange;
                return sv;
            }

            ChangeReason reason =
                ChangeReason.Change2 | ChangeReason.Change4;
            this.internalMaximum = val;

            // will check changed
            reason = this.QuantizeCell(reason);
            this.Changed(reason);
            sv = SetVal.OK;
            return sv;
        }

        /// <summary>
        /// Example: with a size of 1 already set, a request for -3 is replaced by 1, which equals
        /// the current size, so the result is NoChange rather than Quantized.
        /// </summary>
        private SetVal setIncrementSize(decimal val, int policySetIndex)
        {
            SetVal sv = SetVal.OK;
            // Sizes that are not positive become 1 in internal units.
            if (val <= 0.0M)
            {
                val = 1.0M;
                sv = SetVal.Quantized;
            }
            if (this.m_fixedIncrementSize[policySetIndex] == val)
            {
                sv = SetVal.NoChange;
                return sv;
            }
            if (!this.ValidateAttributes(this.internalMinimum, this.internalMaximum, val,
                this.m_incrementPolicy[policySetIndex]))
            {
                return SetVal.OutOfRange;
            }
            ChangeReason reason
                = ChangeReason.Change3;
            this.m_fixedIncrementSize[policySetIndex] = val;
            reason = this.QuantizeCell(reason);
            this.Changed(reason);
            return sv;
        }

        /// <summary>
        /// Proportions that are not positive are rejected with OutOfRange. An accepted proportion
        /// raises Change8 and re-clamps the value; the derived step is not recomputed here.
        /// </summary>
        private SetVal setIncrementProportion(decimal val,
            int policySetIndex)
        {
            SetVal sv = SetVal.OK;
            if (val <= 0.0M)
            {
                sv = SetVal.OutOfRange;
                return sv;
            }
            if (this.m_proportionIncrement[policySetIndex] == val)
            {
                sv = SetVal.NoChange;
                return sv;
            }
            ChangeReason reason
                = ChangeReason.Change8;
            this.m_proportionIncrement[policySetIndex] = val;
            reason = this.QuantizeCell(reason);
            this.Changed(reason);
            return sv;
        }

        private decimal getIncrementProportion(int policySetIndex)
        {
            return this.m_proportionIncrement[policySetIndex];
        }

        private SetVal setRange(decimal minimum, decimal maximum)
        {
            return internalSetRange(minimum, maximum);

        }
        /// <summary>
        /// Applies a range and one set's fixed size together. A zero size throws before anything
        /// else, and NoChange is returned if neither bound nor the size differs.
        /// </summary>
        private SetVal setRangeAndSize(decimal minimum, decimal maximum,
            decimal fixedIncrementSize,
            int policySetIndex)
        {
            if (fixedIncrementSize == 0.0M)
            {
                throw new System.ArgumentException();
            }
            if (this.internalMinimum == minimum
                && this.internalMaximum == maximum
                && this.m_fixedIncrementSize[policySetIndex] == fixedIncrementSize)
            {
                return SetVal.NoChange;
            }
            // This validation covers only the target set's policy; internalSetRange then validates
            // against every set again.
            if (!this.ValidateAttributes(minimum, maximum, fixedIncrementSize,
                this.m_incrementPolicy[policySetIndex]))
            {
                return SetVal.OutOfRange;
            }
            // The range is applied first and then the size, each with its own Changed call, so
            // listeners can see two notifications.
            internalSetRange(minimum, maximum);
            setIncrementSize(fixedIncrementSize, policySetIndex);
            return SetVal.OK;
        }

        /// <summary>
        /// Minimum and maximum flags are added only for the bounds that actually moved; the range
        /// flag is raised whenever either one did.
        /// </summary>
        private SetVal internalSetRange(decimal minimum, decimal maximum)
        {
            bool minChanged = this.internalMinimum != minimum;
            bool maxChanged = this.internalMaximum != maximum;
            if ((!minChanged)
                && (!maxChanged))
            {
                return SetVal.NoChange;
            }

            if (!ValidateAttributes(minimum, maximum, true, true))
            {
                return SetVal.OutOfRange;
            }
            ChangeReason reason = ChangeReason.Change4;
            if (minChanged)
            {
                reason |= (ChangeReason.Change1);
            }
            if (maxChanged)
            {
                reason |= (ChangeReason.Change2);
            }

            this.internalMinimum = minimum;
            this.internalMaximum = maximum;
            reason = this.QuantizeCell(reason);
            this.Changed(reason);
            return SetVal.OK;
        }

        /// <summary>
        /// Moves the value by incrAmount steps of the set's policy, then runs Quantize with
        /// increment true to snap, clamp and consult ProposedNewValue. Constraint resolution is
        /// suspended for the whole call and restored before each return.
        /// </summary>
        protected virtual SetVal increment(bool up,
            long incrAmount, int policySetIndex)
        {
            bool old = ISDB.SuspendConstraintResolution;
            ISDB.SuspendConstraintResolution = true;

            SetVal sv = SetVal.NoChange;

            // A request for zero steps changes nothing.
            if (incrAmount == 0L)
            {
                ISDB.SuspendConstraintResolution = old;
                return sv;
            }
            else if (incrAmount < 0L)
            {
                // A negative count reverses the direction and uses the magnitude, so Increment(p,
                // -2) moves two steps down.
                up = !up;
                incrAmount = -incrAmount;
            }
            decimal oldValue = internalValue;

            decimal newVal =
                internalValue;

            bool reachedLimit = false;

            switch (m_incrementPolicy[policySetIndex])
            {
                case IncrPolicy.IncrFixed:
                    // A zero fixed size gives NoChange rather than a zero-sized move.
                    if (0.0M == m_fixedIncrementSize[policySetIndex])
                    {
                        ISDB.SuspendConstraintResolution = old;
                        return SetVal.NoChange;
                    }
                    else if (up)
                    {
                        // Example: value 9.5, size 1, one step up gives 10.5.
                        newVal = internalValue
                            + incrAmount * m_fixedIncrementSize[policySetIndex];
                    }
                    else
                    {
                        newVal = internalValue
                            - incrAmount * m_fixedIncrementSize[policySetIndex];
                    }
                    break;
                case IncrPolicy.IncrProportion:
                    newVal = DoProportionIncrement(policySetIndex, incrAmount, up);
                    break;
                default:
                    newVal = DoOtherIncrement(m_incrementPolicy[policySetIndex],
                       policySetIndex, incrAmount, up, out reachedLimit);
                    break;
            }

            // Continuing the example with a maximum of 10, the result clamps to 10. With
            // OnIncrementOnly, value 0.5 and size 0.3, one step up gives 0.8, which snaps to 0.6.
            decimal oldSettingRound = Quantize(newVal, true, policySetIndex);
            internalValue = oldSettingRound;
            // In the example, 9.5 moving to 10 is a change that differs from 10.5, so the result
            // is Quantized; a move that needs no adjustment returns OK. Any change also turns auto
            // off.
            if (internalValue != oldValue)
            {
                if ((internalValue != newVal) || reachedLimit)
                {
                    sv = SetVal.Quantized;
                }
                else
                {
                    sv = SetVal.OK;
                }
                // The Incremented flag lets listeners tell increments apart from plain sets.
                Changed((ChangeReason.ValueChanged | ChangeReason.Incremented));
                // if auto, turn off auto since the value changed
                SetAuto(false);
            }
            else if ((internalValue != newVal) || reachedLimit)
            {
                // A move was requested but nothing changed. Example: at maximum 10 with size 1,
                // stepping up gives 11, which clamps back to 10, so the result is OutOfRange.
                sv = SetVal.OutOfRange;
            }
            else
            {
                sv = SetVal.NoChange;
            }

            ISDB.SuspendConstraintResolution = old;

            return sv;

        }

        /// <summary>
        /// Validates the new policy against this set's current fixed size, so switching to
        /// IncrFixed fails while that size is zero.
        /// </summary>
        private SetVal setIncrementPolicy(IncrPolicy val, int policySetIndex)
        {
            if (m_incrementPolicy[policySetIndex] == val)
            {
                return SetVal.NoChange;
            }
            else if (!ValidateAttributes(internalMinimum, internalMaximum,
                m_fixedIncrementSize[policySetIndex], val))
            {
                return SetVal.OutOfRange;
            }
            else
            {
                ChangeReason reason = ChangeReason.Change7;
                m_incrementPolicy[policySetIndex] = val;
                reason = QuantizeCell(reason);
                Changed(reason);
                return SetVal.OK;
            }
        }

        /// <summary>
        /// Central method for changing the auto flag. It has no effect on cells without auto and
        /// does not re-clamp the value.
        /// </summary>
        private SetVal SetAutoInternal(bool auto)
        {
            // if the value was declared forced auto
            // this function cannot change it.
            if (m_forcedAutoValue.HasValue)
            {
                // A request for the pinned value itself is reported as NoChange.
                if (m_forcedAutoValue.Value != auto)
                {
                    return SetVal.NoChangeDisabled;
                }
                return SetVal.NoChange;
            }

            SetVal retVal = SetVal.NoChange;
            if (m_hasAuto
                && (auto != m_autoValue))
            {
                m_autoValue = auto;
                // auto doesn't quantize the cell.
                Changed(ChangeReason.Change6);
                retVal = SetVal.OK;
            }
            return retVal;
        }

        /// <summary>
        /// Only the four sequence policies move the value; any other policy returns the current
        /// value and leaves the limit flag false.
        /// </summary>
        private decimal DoOtherIncrement(IncrPolicy incrementPolicy,
            int policySetIndex, long incrAmount, bool up, out bool reachedLimit)
        {
            decimal newValue = this.internalValue;
            reachedLimit = false;
            switch (incrementPolicy)
            {
                case IncrPolicy.Incr125:
                case IncrPolicy.Incr124:
                case IncrPolicy.Incr1235:
                case IncrPolicy.Decade:
                    if (up)
                    {
                        reachedLimit = this.NextInSequence(incrAmount, ref newValue, policySetIndex);
                    }
                    else
                    {
                        reachedLimit = this.PreviousInSequence(incrAmount, ref newValue, policySetIndex);
                    }
                    break;
                default:
                    break;
            }
            return newValue;
        }

        /// <summary>
        /// Reads the next element as units text.
        /// </summary>
        private UnitsType RestoreUnitsHelper(XmlReader reader, string elementName)
        {
            string enumString = reader.ReadElementString(elementName);
            object valueFromXML = ISDBHelpers.GetEnumFromString(typeof(UnitsType), enumString);
            if (valueFromXML != null)
            {
                return (UnitsType)valueFromXML;
            }
            return UnitsType.None;
        }
        #endregion

        #region private
        /// <summary>
        /// Sets the shared defaults for every constructor. The ToStrings-only flag and the round-in
        /// formatters are set up before RoundInDecimal runs on the initial and default values,
        /// because RoundInDecimal reads them; integer mode is still off at that point.
        /// </summary>
        private void Initialize(decimal initialValue, decimal defaultValue,
            NotifyPriority priority, int numDecimalDigits, UnitsType units)
        {
            this.m_cellType = NumericCell.s_saveType;
            this.m_toStringsOnlyRounding = true;
            this.m_numFormatterDouble = new FormattedDoubleNumber();
            SetupNumFormatterDouble(this.m_numFormatterDouble,
                MetricPrefix.None, RoundMode.None, 0);
            // ToStrings-only rounding is already on at this point, so no decimal formatter is
            // created here.
            SetupNumFormatterDecimal(m_numFormatterDouble.UnitsPrefix,
                m_numFormatterDouble.RoundingMode, m_numFormatterDouble.NumberDigits);
            // Counts of 28 or more, including the int.MaxValue that other overloads pass, leave
            // the round-in formatters null, so incoming values are not cut to a digit count.
            if (numDecimalDigits < 28)
            {
                m_roundInDouble = new FormattedDoubleNumber();
                m_roundInDouble.RoundingMode = RoundMode.Decimal;
                m_roundInDouble.NumberDigits = numDecimalDigits;

                m_roundInDecimal = new FormattedDecimalNumber();
                m_roundInDecimal.RoundingMode = RoundMode.Decimal;
                m_roundInDecimal.NumberDigits = numDecimalDigits;

            }

            this.ConstraintPriority = priority;
            this.internalMinimum = -s_initialRange;
            this.internalMaximum = s_initialRange;
            
            // Rounded but neither clamped nor quantized; the range at this point is still the
            // initial one.
            this.internalValue = RoundInDecimal(initialValue);
            
            this.m_defaultValue = RoundInDecimal(defaultValue);
            
            // Both sets start as fixed steps of size 1.
            this.m_incrementPolicy = new IncrPolicy[2];
            for (int i = 0; i < this.m_incrementPolicy.Length; i++)
            {
                this.m_incrementPolicy[i] = IncrPolicy.IncrFixed;
            }
            this.m_fixedIncrementSize = new decimal[2];

            for (int j = 0; j < this.m_fixedIncrementSize.Length; j++)
            {
                this.m_fixedIncrementSize[j] = RoundInDecimal(1);
            }
            // Coarse proportional steps start at a tenth and fine ones at a hundredth of the
            // leading-digit scale; for a value of 370 that gives steps of 20 and 2.
            this.m_proportionIncrement = new decimal[2];
            this.m_proportionIncrement[0] = 0.1M;
            this.m_proportionIncrement[1] = 0.01M;

            // Holds zeros until getProportionIncrementAmount fills them in.
            this.m_proportionIncrementCurrent = new decimal[2];

            this.m_baseUnits = this.m_internalUnits = units;
            this.m_hasAuto = false;
            this.m_unitsConverter = null;

        }
        private decimal internalGetDecimal(NumericAttribute attr)
        {
            return this.internalGetDecimal(attr, 0);
        }
        /// <summary>
        /// Converts the stored number to base units and applies RoundOutDecimal; the policy index
        /// matters only for IncrementSize.
        /// </summary>
        private decimal internalGetDecimal(NumericAttribute attr, int policySetIndex)
        {
            decimal retVal;
            using (this.ISDB.BeginImplicitTransaction())
            {
                retVal = ConvertAndScaleOutDecimal(this.internalGet(attr, policySetIndex));
            }
            return retVal;
        }
        private SetVal internalSetDecimal(NumericAttribute attr, decimal val)
        {
            return this.internalSetDecimal(attr, val, 0);
        }
        private SetVal internalSetDecimal(NumericAttribute attr, decimal val, int policySetIndex)
        {
            SetVal ret;
            using (this.ISDB.BeginImplicitTransaction())
            {
                ret = this.internalSet(attr,
                     ConvertAndScaleInDecimal(val), policySetIndex);
            }
            return ret;
        }
        private double internalGetDouble(NumericAttribute attr)
        {
            return this.internalGetDouble(attr, 0);
        }
        /// <summary>
        /// Double counterpart of internalGetDecimal.
        /// </summary>
        private double internalGetDouble(NumericAttribute attr, int policySetIndex)
        {
            double fVal;
            using (this.ISDB.BeginImplicitTransaction())
            {
                fVal = this.ConvertAndScaleOutDouble(this.internalGet(attr, policySetIndex));
            }
            return fVal;
        }
        private SetVal internalSetDouble(NumericAttribute attr, double val)
        {
            return this.internalSetDouble(attr, val, 0);
        }
        /// <summary>
        /// Converts from base units and rounds, then dispatches to internalSet.
        /// </summary>
        private SetVal internalSetDouble(NumericAttribute attr, double val, int policySetIndex)
        {
            SetVal ret;
            using (this.ISDB.BeginImplicitTransaction())
            {
                ret = this.internalSet(attr,
                     ConvertAndScaleInDouble(val), policySetIndex);
            }
            return ret;
        }

        /// <summary>
        /// Attributes not listed here read as 0.
        /// </summary>
        private decimal internalGet(NumericAttribute attr, int policySetIndex)
        {
            decimal ret = 0.0M;
            switch (attr)
            {
                case NumericAttribute.Value:
                    ret = this.internalValue;
                    break;
                case NumericAttribute.Default:
                    ret = this.m_defaultValue;
                    break;
                case NumericAttribute.Minimum:
                    ret = this.internalMinimum;
                    break;
                case NumericAttribute.Maximum:
                    ret = this.internalMaximum;
                    break;
                case NumericAttribute.IncrementSize:
                    ret = this.m_fixedIncrementSize[policySetIndex];
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Central write path for the value, the bounds and the fixed size; a ReadOnly cell reports
        /// NoChangeDisabled. NumericAttribute.Default and any other attribute fall through to
        /// NoChange.
        /// </summary>
        protected SetVal internalSet(NumericAttribute attr, decimal newVal, int policySetIndex)
        {
            if (this.ReadOnly)
            {
                return SetVal.NoChangeDisabled;
            }
            // we have to return this type from these 
            // calls afterwards.
            SetVal theSetVal = SetVal.NoChange;
            switch (attr)
            {
                case NumericAttribute.Value:
                    theSetVal = this.setValue(newVal);
                    break;
                case NumericAttribute.Minimum:
                    theSetVal = this.setMinimum(newVal);
                    break;
                case NumericAttribute.Maximum:
                    theSetVal = this.setMaximum(newVal);
                    break;
                case NumericAttribute.IncrementSize:
                    theSetVal = this.setIncrementSize(newVal, policySetIndex);
                    break;
                default:
                    break;
            }
            return theSetVal;
        }

        /// <summary>
        /// Steps the value up through the decade sequence of the increment policy
        /// incrAmount times. Negative values step down through the mirrored sequence.
        /// newVal ==> in/out, incrAmount ==> in
        /// </summary>
        private bool NextInSequence(long incrAmount, ref decimal newVal, int policySetIndex)
        {
            // Stepping up from a negative value is done by stepping its magnitude down: -20
            // stepped up once under Incr125 becomes -10.
            if (newVal < new decimal(0)) {
                decimal positiveVal = -newVal;
                bool ret = this.PreviousInSequence(incrAmount, ref positiveVal, policySetIndex);
                newVal = -positiveVal;
                return ret;
            }
            bool reachedLimit = false;
            // Sequence steps are taken in base units, so the leading digits follow the units that
            // callers see.
            decimal valBaseUnits = this.ConvertToBaseUnits(newVal);
            // Snapping first puts the starting point on the sequence: 37 under Incr125 becomes 20.
            valBaseUnits = this.QuantizeIncrement(valBaseUnits, policySetIndex);
            // When near-zero handling has moved the value, the requested steps are skipped
            // entirely.
            if (!this.HandleNearZero(ref valBaseUnits, true)) {
                // Each pass multiplies by the ratio to the next sequence point. Example under
                // Incr125, starting at 20 with two steps: 50, then 100.
                for (long step = incrAmount; step >= 1L; --step) {
                    decimal nextVal = valBaseUnits;
                    decimal mantissaVal = Math.Abs(nextVal);
                    if ((mantissaVal < 1) && (mantissaVal > 0)) {
                        while (mantissaVal < 1) {
                            mantissaVal *= 10;
                        }
                    } else {
                        while (mantissaVal >= 10) {
                            mantissaVal *= 0.1m;
                        }
                    }
                    // Zero stays zero: its mantissa is 0, so no branch applies except Decade, and
                    // Decade multiplies 0 by 10.
                    long mantissa = (long)mantissaVal;
                    // Going from 1 to 2 and from 5 to 10 doubles the value; going from 2 to 5
                    // multiplies it by 2.5.
                    if (this.m_incrementPolicy[policySetIndex] == IncrPolicy.Incr125) {
                        if ((mantissa == 1L) || (mantissa == 5L)) {
                            nextVal = 2 * nextVal;
                        } else if (mantissa == 2L) {
                            nextVal = (nextVal * 25) / 10;
                        }
                    }

                    else if (this.m_incrementPolicy[policySetIndex] == IncrPolicy.Incr124) {
                        // Going from 1 to 2 and from 2 to 4 doubles the value; going from 4 to 10
                        // multiplies it by 2.5.
                        if ((mantissa == 1L) || (mantissa == 2L)) {
                            nextVal = 2 * nextVal;
                        } else if (mantissa == 4L) {
                            nextVal = (nextVal * 25) / 10;
                        }
                    }

                    else if (this.m_incrementPolicy[policySetIndex] == IncrPolicy.Incr1235) {
                        // Going from 1 to 2 and from 5 to 10 doubles the value; 2 to 3 multiplies
                        // by 1.5, and 3 to 5 by 5/3.
                        if ((mantissa == 1L) || (mantissa == 5L)) {
                            nextVal = 2 * nextVal;
                        } else if (mantissa == 2L) {
                            nextVal = (nextVal * 3) / 2;
                        } else if (mantissa == 3L) {
                            nextVal = (nextVal * 5) / 3;
                        }
                    }

                    else if (this.m_incrementPolicy[policySetIndex] == IncrPolicy.Decade) {
                        nextVal = 10m * nextVal;
                    }

                    valBaseUnits = nextVal;
                }
            }

            // The loop does not check bounds; the final Quantize clamps to the range, and the
            // returned flag stays false.
            newVal = this.Quantize(this.ConvertToInternalUnits(valBaseUnits));
            return reachedLimit;
        }

        /// <summary>
        /// Steps down along the sequence and stops before any point outside the range.
        /// </summary>
        private bool PreviousInSequence(long incrAmount, ref decimal newVal, int policySetIndex)
        {
            // For a negative value, its magnitude is stepped up, the reverse of NextInSequence.
            if (newVal < new decimal(0)) {
                decimal positiveVal = -newVal;
                bool limitReached = this.NextInSequence(incrAmount, ref positiveVal, policySetIndex);
                newVal = -positiveVal;
                return limitReached;
            }
            bool reachedLimit = false;
            decimal valBaseUnits = this.ConvertToBaseUnits(newVal);
            // The bounds are compared in base units, the same units the steps are taken in.
            decimal maximum = this.ConvertToBaseUnits(this.internalMaximum);
            decimal minimum = this.ConvertToBaseUnits(this.internalMinimum);
            decimal quantized = this.QuantizeIncrement(valBaseUnits, policySetIndex);
            // A starting value between sequence points snaps down, and that counts as the first
            // step: 37 stepped down once under Incr125 gives 20.
            if (quantized < valBaseUnits) {
                valBaseUnits = quantized;
                --incrAmount;
            }
            // Example with a minimum logarithmic value of 0.001: stepping down from 0.0005 goes to
            // 0, and stepping down from 0 goes to -0.001.
            if (!this.HandleNearZero(ref valBaseUnits, false)) {
                for (long step = incrAmount; step >= 1L; --step) {
                    decimal prevVal = valBaseUnits;
                    decimal mantissaVal = Math.Abs(prevVal);
                    if ((mantissaVal < 1) && (mantissaVal > 0)) {
                        while (mantissaVal < 1) {
                            mantissaVal *= 10;
                        }
                    } else {
                        while (mantissaVal >= 10) {
                            mantissaVal *= 0.1m;
                        }
                    }
                    long mantissa = (long)mantissaVal;
                    // Reverses the upward ratios: 2 to 1 and 1 to 0.5 halve the value, and 5 to 2
                    // multiplies it by 0.4.
                    if (this.m_incrementPolicy[policySetIndex] == IncrPolicy.Incr125) {
                        if ((mantissa == 1L) || (mantissa == 2L)) {
                            prevVal /= 2;
                        }

                        else if (mantissa == 5L) {
                            prevVal = (prevVal * 10) / 25;
                        }
                    }

                    else if (this.m_incrementPolicy[policySetIndex] == IncrPolicy.Incr124) {
                        // Going from 1 to 0.4 multiplies the value by 0.4; going from 2 to 1 and
                        // from 4 to 2 halves it.
                        if (mantissa == 1L) {
                            prevVal = (prevVal * 10) / 25;
                        }

                        else if ((mantissa == 2L) || (mantissa == 4L)) {
                            prevVal /= 2;
                        }
                    }

                    else if (this.m_incrementPolicy[policySetIndex] == IncrPolicy.Incr1235) {
                        // Going from 2 to 1 and from 1 to 0.5 halves the value; 3 to 2 multiplies
                        // by 2/3, and 5 to 3 by 3/5.
                        if ((mantissa == 1L) || (mantissa == 2L)) {
                            prevVal /= 2;
                        }

                        else if (mantissa == 3L) {
                            prevVal = (prevVal * 2) / 3;
                        }

                        else if (mantissa == 5L) {
                            prevVal = (prevVal * 3) / 5;
                        }
                    }

                    else if (this.m_incrementPolicy[policySetIndex] == IncrPolicy.Decade) {
                        prevVal /= 10;
                    }

                    // A step that would leave the range stops the walk at the last valid point.
                    if (prevVal <= maximum && prevVal >= minimum) {
                        valBaseUnits = prevVal;
                    } else {
                        // The limit flag is set only when steps were still pending. With minimum
                        // 15 under Incr125, stepping 20 down twice stops at 20 and sets the flag,
                        // while stepping it down once stops there without setting it.
                        if (step > 1L) {
                            reachedLimit = true;
                        }
                        break;
                    }
                }
            }

            newVal = this.Quantize(this.ConvertToInternalUnits(valBaseUnits));
            return reachedLimit;
        }

        /// <summary>
        /// Moves by incrAmount proportional steps, starting from the value snapped to the current
        /// proportional grid. Example: 370 with coarse proportion 0.1 gives a step of 20; 370 snaps
        /// to 360, so one step up is 380 and one step down is 340.
        /// </summary>
        private decimal DoProportionIncrement(
            int policySetIndex, long incrAmount, bool up)
        {
            decimal orig = internalValue;
            // A zero proportion leaves the value unchanged.
            if (0.0M == this.m_proportionIncrement[policySetIndex])
            {
                return orig;
            }
            // perform the set of the proportional increment amount if
            // we are changing so we can compute the type of cycling
            // in a bit. 
            this.getProportionIncrementAmount(policySetIndex);


            // Stepping happens in base units, the same units the step was computed in.
            decimal modifInc =
                this.ConvertToBaseUnits(orig);
            modifInc = QuantizeIncrement(modifInc, policySetIndex);
            decimal outVal = 0.0m;
            decimal amt = incrAmount * m_proportionIncrementCurrent[policySetIndex];
            if (up)
            {
                outVal = modifInc + amt;
            }
            else
            {
                outVal = modifInc - amt;
            }

            // probe the next couple valid values to be safe
            decimal retInternal =
                this.ConvertToInternalUnits(outVal);
            // If converting back to internal units rounds the candidate onto the original value,
            // up to nine further multiples are tried. The last candidate is returned even if it
            // still equals the original.
            for (int i = 1; i  < 10; i++)
            {
                if (retInternal != orig)
                {
                    break;
                }
                else
                {
                    if (up)
                    {
                        retInternal = ConvertToInternalUnits(outVal + i * amt);
                    }
                    else
                    {
                        retInternal = ConvertToInternalUnits(outVal - i * amt);
                    }
                }
            }
            return retInternal;
        }

        private void getProportionIncrementAmount()
        {
            this.getProportionIncrementAmount(0);

        }

        /// <summary>
        /// Returns true when it replaced the value, which tells the caller to skip the sequence
        /// steps. It acts only when the minimum logarithmic value is nonzero, and that value is
        /// converted to base units first.
        /// </summary>
        private bool HandleNearZero(ref decimal newValBaseUnits, bool increment)
        {
            bool handled = false;
            if ((this.m_minLogarithmicIncrementingValue != decimal.Zero))
            {
                decimal minLog
                    = this.ConvertToBaseUnits(m_minLogarithmicIncrementingValue);

                // Starting from zero, a step up goes to +minimum and a step down goes to -minimum.
                if (newValBaseUnits == decimal.Zero)
                {
                    if (increment)
                    {
                        newValBaseUnits
                            = minLog;
                    }
                    else
                    {
                        newValBaseUnits
                            = -minLog;
                    }
                    handled = true;
                }
                else if (increment
                    && (newValBaseUnits > decimal.Zero)
                    && (newValBaseUnits < minLog))
                {
                    // A step up from between zero and the minimum lands on the minimum.
                    newValBaseUnits = minLog;
                    handled = true;
                }
                else if (!increment
                    && (newValBaseUnits > decimal.Zero)
                    && (newValBaseUnits <= minLog))
                {
                    // A step down from the minimum or from anything below it lands on zero.
                    newValBaseUnits = decimal.Zero;
                    handled = true;
                }
            }
            return handled;
        }

        /// <summary>
        /// Derives one set's proportional step from the leading digit and decade of a reference
        /// value: 10^decade × proportion × 5, 2 or 1, for leading digits of at least 5, at least 2,
        /// or below 2. Example for the fine set with value 0.037: 3.7 at decade -2 gives 0.01 ×
        /// 0.01 × 2 = 0.0002.
        /// </summary>
        private void getProportionIncrementAmount(int policySetIndex)
        {
            decimal value;
            if (this.m_proportionIncrementCell != null)
            {
                value = this.m_proportionIncrementCell.GetInternalValue(BaseUnits);
            }
            else
            {
                value = this.ConvertToBaseUnits(internalValue);
            }

            decimal valueCopy;

            double power10 = 0.0;
            // The magnitude is used, so -370 and 370 get the same step.
            valueCopy = Math.Abs(value);

            // Example: with a floor of 0.001 and a value of 0, the coarse step is 0.1 × 0.001 =
            // 0.0001.
            if (valueCopy < m_minProportionalIncrementValue)
            {
                valueCopy = m_minProportionalIncrementValue;
            }

            // get the value between 1 and 10
            if (valueCopy > 1 && valueCopy < 10) { 
            }
            else if ((valueCopy <= 1.0M) && (valueCopy > 0))
            {
                // Exactly 1 stays 1 at decade 0, and zero stays zero, which yields a step equal to
                // the proportion itself.
                while (valueCopy < 1)
                {
                    valueCopy *= 10.0M;
                    power10--;
                }
            }

            // A value of 10 normalizes to 1 at decade 1.
            while (valueCopy >= 10)
            {
                valueCopy *= 0.1M;
                power10++;
            }

            decimal mult = 1.0M;
            if (valueCopy >= 5.0M)
            {
                mult = 5.0M;
            }
            else if (valueCopy >= 2.0M)
            {
                mult = 2.0M;
            }
            // The decade power is computed in double by Math.Pow and then cast to decimal.
            decimal another
                = (decimal)(Math.Pow(10, power10));

            m_proportionIncrementCurrent[policySetIndex] = another
                * m_proportionIncrement[policySetIndex]
                * mult;
        }

        /// <summary>
        /// Applies rounding in this order: display rounding when ToStrings-only rounding is off,
        /// then either digit-count rounding or, in integer mode, decimal.Round to a whole number
        /// with ties going to the even number (2.5 gives 2, 3.5 gives 4).
        /// </summary>
        private decimal RoundInDecimal(decimal val)
        {
            // Relies on m_numFormatterDecimal, which is created by SetToStringsOnlyRounding(false)
            // before this branch can run.
            if (!m_toStringsOnlyRounding)
            {
                val = m_numFormatterDecimal.RoundNumber(val);
            }

            if (!this.m_integerMode
                && (m_roundInDecimal != null))
            {
                val = m_roundInDecimal.RoundNumber(val);
            }

            if (m_integerMode)
            {
                val = decimal.Round(val, 0);
            }
            return val;
        }


        /// <summary>
        /// Double counterpart of RoundInDecimal: rounds in double, converts with
        /// RSAMath.SafeConvert, and does only the integer rounding in decimal.
        /// </summary>
        private decimal RoundInDouble(double val)
        {

            if (!m_toStringsOnlyRounding)
            {
                val = m_numFormatterDouble.RoundNumber(val);
            }

            if (!this.m_integerMode
                && (m_roundInDouble != null))
            {
                val = m_roundInDouble.RoundNumber(val);
            }
            decimal roundedDecimal
                = RSAMath.SafeConvert(val);
            if (m_integerMode)
            {
                roundedDecimal = decimal.Round(roundedDecimal, 0);
            }
            return roundedDecimal;
        }

        /// <summary>
        /// Converts from internal units to the given units; without a converter, or when the units
        /// already match, the input is returned as is.
        /// </summary>
        private decimal ConvertOut(decimal x, UnitsType units)
        {
            if (this.m_unitsConverter != null
                && (units != this.m_internalUnits))
            {
                return this.m_unitsConverter.Convert(x, this.m_internalUnits, units);
            }
            return x;
        }

        private double ConvertOut(double x, UnitsType units)
        {
            if (this.m_unitsConverter != null
                && (units != this.m_internalUnits))
            {
                return (double)this.m_unitsConverter.Convert(RSAMath.SafeConvert(x), this.m_internalUnits, units);
            }
            return x;
        }
        /// <summary>
        /// Converts in the reverse direction of ConvertOut, from the given units into internal
        /// units.
        /// </summary>
        private decimal ConvertIn(decimal x, UnitsType units)
        {
            if (this.m_unitsConverter != null
                && (units != this.m_internalUnits))
            {
                return this.m_unitsConverter.Convert(x, units, this.m_internalUnits);
            }
            return x;
        }

        /// <summary>
        /// A double value is converted through decimal for the converter and then cast back to
        /// double.
        /// </summary>
        private double ConvertIn(double x, UnitsType units)
        {
            if (this.m_unitsConverter != null
                && (units != this.m_internalUnits))
            {
                return (double)this.m_unitsConverter.Convert(RSAMath.SafeConvert(x), units, this.m_internalUnits);
            }
            return x;
        }

        private decimal ConvertToBaseUnits(decimal valInternalUnits)
        {
            return this.ConvertToUnits(valInternalUnits, this.BaseUnits);
        }

        /// <summary>
        /// The conversion result is rounded with the input rounding rules, so the base-unit number
        /// used in stepping keeps the cell's digit count.
        /// </summary>
        private decimal ConvertToUnits(decimal valInternalUnits, UnitsType units)
        {
            if (this.m_unitsConverter != null
                && (units != this.m_internalUnits))
            {
                return this.RoundInDecimal(ConvertOut(valInternalUnits,
                    units));
            }
            return valInternalUnits;
        }
        /// <summary>
        /// Inverse of ConvertToBaseUnits, also rounded after conversion.
        /// </summary>
        private decimal ConvertToInternalUnits(decimal valBaseUnits)
        {
            if (this.m_unitsConverter != null
                && (BaseUnits != this.m_internalUnits))
            {
                return this.RoundInDecimal(ConvertIn(valBaseUnits, BaseUnits));
            }
            return valBaseUnits;
        }

        private decimal ConvertAndScaleInDouble(double val)
        {
            return this.ConvertAndScaleInDouble(val, this.BaseUnits);
        }

        private decimal ConvertAndScaleInDecimal(decimal val)
        {
            return this.ConvertAndScaleInDecimal(val, this.BaseUnits);
        }

        /// <summary>
        /// Conversion happens before rounding, so digit counts apply to the internal-unit number.
        /// </summary>
        protected decimal ConvertAndScaleInDouble(double val, UnitsType units)
        {
            double ret = this.ConvertIn(val, units);
            return this.RoundInDouble(ret);
        }

        protected decimal ConvertAndScaleInDecimal(decimal val, UnitsType units)
        {
            decimal ret = this.ConvertIn(val, units);
            return this.RoundInDecimal(ret);
        }

        /// <summary>
        /// Output path for getters: convert to base units, then apply the RoundOut hook; no input
        /// rounding is applied.
        /// </summary>
        private double ConvertAndScaleOutDouble(decimal val)
        {
            return this.RoundOutDouble((double)this.ConvertOut(val, this.BaseUnits));
        }

        private decimal ConvertAndScaleOutDecimal(decimal val)
        {
            return this.RoundOutDecimal(this.ConvertOut(val, this.BaseUnits));
        }

        [Conditional("DEBUG")]
        private void AssertValid()
        {
        }

        /// <summary>
        /// Plain accessors for the stored value and bounds. Writing them neither clamps nor
        /// notifies, so callers run QuantizeCell or Changed themselves.
        /// </summary>
        private decimal internalValue
        {
            get
            {
                return this.m_value;
            }
            set
            {
                m_value = value;
            }
        }
        private decimal internalMinimum
        {
            get
            {
                return this.m_minimum;
            }
            set
            {
                m_minimum = value;
            }
        }

        private decimal internalMaximum
        {
            get
            {
                return this.m_maximum;
            }
            set
            {
                m_maximum = value;
            }
        }


        /// <summary>
        /// Only an inverted range is rejected; equal bounds are accepted and pin the value.
        /// </summary>
        private bool ValidateRange(decimal minimum, decimal maximum)
        {
            if (maximum < minimum 
                || maximum > decimal.MaxValue
                || minimum < decimal.MinValue)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only for a fixed policy with size zero; negative sizes and the
        /// proportional and sequence policies all pass.
        /// </summary>
        private bool ValidateIncrement(decimal minimum, decimal maximum,
            decimal fixedIncrementSize, IncrPolicy incrPolicy, bool checkMin)
        {
            if (incrPolicy == IncrPolicy.IncrFixed)
            {
                if (0.0M == fixedIncrementSize)
                {
                    return false;
                }
            }
            else if (incrPolicy == IncrPolicy.IncrProportion)
            {
                return true;
            }

            return true;
        }

        // NumericParameterImpl
        void SetupNumFormatterDecimal(MetricPrefix unitsPrefix,
            RoundMode mode, int numDigits)
        {
            // Does nothing while no decimal formatter exists.
            FormattedDecimalNumber number = GetDecimalFormatter();
            if (number != null)
            {
                number.UnitsPrefix = unitsPrefix;
                number.RoundingMode = mode;
                number.NumberDigits = numDigits;
            }
        }

        void SetupNumFormatterDecimal(MetricPrefix unitsPrefix)
        {
            FormattedDecimalNumber number = GetDecimalFormatter();
            if (number != null)
            {
                number.UnitsPrefix = unitsPrefix;
            }
        }
        void SetupNumFormatterDecimal(RoundMode mode)
        {
            FormattedDecimalNumber number = GetDecimalFormatter();
            if (number != null)
            {
                number.RoundingMode = mode;
            }
        }

        void SetupNumFormatterDecimal(int numDigits)
        {
            FormattedDecimalNumber number = GetDecimalFormatter();
            if (number != null)
            {
                number.NumberDigits = numDigits;
            }
        }

        /// <summary>
        /// Expects a non-null formatter; each caller passes either the cell's own formatter or a
        /// newly created one.
        /// </summary>
        void SetupNumFormatterDouble(FormattedDoubleNumber formatter,
            MetricPrefix unitsPrefix,
            RoundMode mode, int numDigits)
        {
            formatter.UnitsPrefix = unitsPrefix;
            formatter.RoundingMode = mode;
            formatter.NumberDigits = numDigits;
        }


        /// <summary>
        /// Creates the decimal formatter lazily, and only while ToStrings-only rounding is off;
        /// otherwise it returns whatever already exists, which may be null.
        /// </summary>
        FormattedDecimalNumber GetDecimalFormatter()
        {
            if (this.m_numFormatterDecimal == null
                && (!m_toStringsOnlyRounding))
            {
                m_numFormatterDecimal = new FormattedDecimalNumber();
            }
            return m_numFormatterDecimal;
        }

        /// <summary>
        /// Local flag set whose values are cast to ChangeReason by number; only NoChange and
        /// ValueChanged are used in this class, by SetNumericDisplayAttributes.
        /// </summary>
        [Flags]
        public enum changeReason
        {
            NoChange = 1,
            ValueChanged = 2,
            DefaultChanged = 4,
            MinimumChanged = 32,
            MaximumChanged = 64,
            IncrementSizeChanged = 128,
            RangeChanged = 256,
            Incremented = 16777216,
            BaseUnitsChanged = 512,
            AutoChanged = 1024,
            IncrementPolicyChanged = 2048,
            IncrementProportionChanged = 4096,

        }

        #endregion

        /// <summary>
        /// Handler signature for ProposedNewValue: it receives the cell and an in-range candidate
        /// in internal units, and returns the value to keep.
        /// </summary>
        public delegate decimal ValidateNewValue(NumericCell cell, decimal newValue);
    }
}
