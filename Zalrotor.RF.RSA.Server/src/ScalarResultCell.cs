/*
 * Holds one numeric measurement result, stored in the units fixed at construction and shown in
 * base units that can be changed separately. Every SetValue passes the value through ConvertIn and
 * every read passes it through ConvertOut, using the converter supplied by InitializeDynamicUnits;
 * with no converter, numbers pass through unchanged whatever units are named. Value and units
 * changes are reported through Changed with ChangeReason flags, and the ValueChanged and
 * BaseUnitsChanged events subscribe to those flags. Text output combines the formatter settings
 * with the status and shows "--" when no valid value is held.
 */
using System;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public class ScalarResultCell : ResultCellBase,
        IScalarResult
	{
		public ScalarResultCell(InstrumentStateDatabase db, string name, ResultLimitInformation info) :
			base(db, name, info)
		{
            Initialize(info);
		}

		/// <summary>
		/// A null argument picks the ResultLimitInformation overload of Initialize, so this cell
		/// starts with units None and default formatting.
		/// </summary>
		public ScalarResultCell(InstrumentStateDatabase db, string name) :
			base(db, name)
		{
            Initialize(null);
		}
        public ScalarResultCell(InstrumentStateDatabase db, string name, UnitsType internalUnits) :
            base(db, name)
        {
            Initialize(internalUnits);
        }

        /// <summary>
        /// Until this is called, ConvertIn, ConvertOut and Convert return their input, so values
        /// are stored and shown exactly as given.
        /// </summary>
        public void InitializeDynamicUnits(IUnitsConverter unitsConverter)
        {
            m_unitsConverter = unitsConverter;
        }

		#region Properties

		/// <summary>
		/// Always held in m_internalUnits; ScalarResult.InvalidValue marks that no value is held.
		/// </summary>
		double m_value;
        IUnitsConverter m_unitsConverter;
        string m_unitsSuffix;
		FormattedDoubleNumber m_formatter = new FormattedDoubleNumber();
        /// <summary>
        /// The units the value is shown and saved in, and the units SetValue assumes when none are
        /// passed; they can differ from m_internalUnits.
        /// </summary>
        UnitsType m_baseUnits = UnitsType.None;
		/// <summary>
		/// The units the stored value is kept in; only the constructors set them.
		/// </summary>
		UnitsType m_internalUnits = UnitsType.None;

		#endregion

		#region Member Functions
        /// <summary>
        /// Unlike SetUnits, this replaces the base units without raising any change event.
        /// </summary>
        public override void SetDisplayAttributes(DisplayAttributes attr)
        {
            SetDisplayAttributes(attr.ShortName, attr.LongName);
            m_formatter.UnitsPrefix = attr.UnitsPrefix;
            m_formatter.RoundingMode = attr.RoundingMode;
            m_formatter.NumberDigits = attr.NumberRoundingDigits;
            m_baseUnits = attr.BaseUnits;
        }

        public DisplayAttributes GetDisplayAttributes()
        {
            return new DisplayAttributes(ShortName, LongName, m_baseUnits,
                m_formatter.UnitsPrefix, m_formatter.RoundingMode,
                m_formatter.NumberDigits);
        }

        // WARNING:  Changing the units users currently see should only be done when necessary.
        //           If all you need to do is get the value of a result in different units then
        //           pass the units into the GetValue function.
        public virtual void SetUnits(UnitsType units)
        {
            // Only the display units change; the stored value stays in internal units, so Value
            // and ToStrings convert it to the new units on the next read. ValueChanged and Change2
            // are raised together because the reading shown changes with the units. Passing the
            // current units does nothing.
            if (m_baseUnits != units)
            {
                m_baseUnits = units;
                NewValue();
                ChangeReason flags = ChangeReason.ValueChanged | ChangeReason.Change2;
                Changed(flags);
            }
        }

        /// <summary>
        /// ToStringsImplementation appends this suffix to the units string; null leaves the units
        /// string as it is.
        /// </summary>
        public virtual void SetUnitsSuffix(string suffix)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_unitsSuffix = suffix;
            }
        }

        /// <summary>
        /// The value written is Value, already converted to base units, and the units element names
        /// those same base units, so the two stay consistent; XmlConvert writes the number
        /// independently of culture.
        /// </summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);
            archive.Writer.WriteElementString(ValueElementName, XmlConvert.ToString(Value));
            archive.Writer.WriteElementString(UnitsElementName, BaseUnits.ToString());
        }
        #endregion

        #region ScalarCell Members

        public override void SetUnitsPrefix(MetricPrefix prefix)
        {
            m_formatter.UnitsPrefix = prefix;
        }

        public override void SetRoundMode(RoundMode mode)
        {
            m_formatter.RoundingMode = mode;
        }

        public override void SetNumberRoundingDigits(int numDigits)
        {
            m_formatter.NumberDigits = numDigits;
        }

        #endregion

        #region ScalarResult Members

        /// <summary>
        /// Reported in base units; an invalid or disabled result returns the stored value without
        /// conversion (see ConvertOut).
        /// </summary>
        public double Value
        {
            get
            {
                double rc;
                using (ISDB.BeginImplicitTransaction())
                {
                    rc = GetValue(m_baseUnits);
                }
                return rc;
            }
        }

        /// <summary>
        /// Skipped for read-only and disabled cells. The value is reset and ValueChanged raised
        /// only when a value was held, so invalidating twice raises the event once.
        /// </summary>
        public override void Invalidate()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (!ReadOnly && base.Status != ResultStatus.Disabled)
                {
                    base.Invalidate();
                    if (m_value != ScalarResult.InvalidValue)
                    {
                        m_value = ScalarResult.InvalidValue;
                        NewValue();
                        Changed(ChangeReason.ValueChanged);
                    }
                }
            }
        }

        public UnitsType BaseUnits
        {
            get
            {
                UnitsType rc;
                using (ISDB.BeginImplicitTransaction())
                {
                    rc = m_baseUnits;
                }
                return rc;
            }
        }

        /// <summary>
        /// The value is taken to be in the current base units, and the result is marked
        /// ValidComplete.
        /// </summary>
        public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan)
        {
            SetVal rc;
            using (ISDB.BeginImplicitTransaction())
            {
                rc = SetValueInternal(val, timeSpan, m_baseUnits, true);
            }
            return rc;
        }

        /// <summary>
        /// Set the value of a scalar result.  The units of the value are indicated by units.
        /// </summary>
        /// <param name="units">Units of the value being set.</param>
        public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units)
        {
            SetVal rc;
            using (ISDB.BeginImplicitTransaction())
            {
                rc = SetValueInternal(val, timeSpan, units, true);
            }
            return rc;
        }

        /// <summary>
        /// Passing false for fullResults marks the result ValidPartial rather than ValidComplete.
        /// </summary>
        public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, bool fullResults)
        {
            SetVal rc;
            using (ISDB.BeginImplicitTransaction())
            {
                rc = SetValueInternal(val, timeSpan, m_baseUnits, fullResults);
            }
            return rc;
        }

        /// <summary>
        /// Set the value of a scalar result.  The units of the value are indicated by units.
        /// </summary>
        /// <param name="units">Units of the value being set.</param>
        /// <param name="fullResults">True of the result is complete</param>
        public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool fullResults)
        {
            SetVal rc;
            using (ISDB.BeginImplicitTransaction())
            {
                rc = SetValueInternal(val, timeSpan, units, fullResults);
            }
            return rc;
        }


        /// <summary>
        /// Converts from internal units to the requested units without changing the stored value or
        /// the base units.
        /// </summary>
        public double GetValue(UnitsType units)
        {
            double rc;
            using (ISDB.BeginImplicitTransaction())
            {
                rc = ConvertOut(m_value, units);
            }
            return rc;
        }

		/// <summary>
		/// Keeps the cell's own units prefix and replaces only the rounding settings.
		/// </summary>
		public string[] ToStrings(RoundMode mode, int numDigits)
		{
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_formatter != null)
                {
                    return ToStrings(m_formatter.UnitsPrefix, mode, numDigits);
                }
                return null;
            }
        }

        /// <summary>
        /// Formats through a temporary formatter, so the cell's own display settings are left as
        /// they were.
        /// </summary>
        public virtual string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits)
        {
            FormattedDoubleNumber tempFormatter = new FormattedDoubleNumber();
            tempFormatter.UnitsPrefix = prefix;
            tempFormatter.RoundingMode = mode;
            tempFormatter.NumberDigits = numDigits;
            return ToStringsImplementation(tempFormatter);
        }

        public override string[] ToStrings()
        {
            return ToStringsImplementation(m_formatter);
        }

        /// <summary>
        /// Does not touch the stored value: NaN, or the absence of a converter, returns val
        /// unchanged. Unlike ConvertOut, an exception from the converter propagates to the caller.
        /// </summary>
        public double Convert(double val, UnitsType fromUnits, UnitsType toUnits)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                double rc = val;
                if (m_unitsConverter != null && !double.IsNaN(val))
                {
                    rc = (double)m_unitsConverter.Convert(
                        RSAMath.SafeConvert(val), fromUnits, toUnits);
                }
                return rc;
            }
        }

        /// <summary>
        /// Both events go through the cell's Changed flags; Change2 is the flag SetUnits raises
        /// when the units change.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }
        public event EventHandler BaseUnitsChanged
        {
            add { addEvent(value, ChangeReason.Change2); }
            remove { removeEvent(value, ChangeReason.Change2); }
        }
        #endregion

        #region Object Overrides

        /// <summary>
        /// A disabled result gives "--" alone, or "--" followed by the enum name of the base units
        /// when those are not None. Any other status joins the two strings from ToStrings with a
        /// space, and an empty string comes back if ToStrings returns null.
        /// </summary>
        public override string ToString()
        {
            if (Status != ResultStatus.Disabled)
            {
                string[] rc = ToStrings();
                if (rc == null)
                {
                    return string.Empty;
                }
                else
                {
                    return rc[0] + " " + rc[1];
                }
            }
            else
            {
                string units = "";
                if (BaseUnits != UnitsType.None)
                    units = " " + BaseUnits;
                return "--" + units;
            }
        }
        #endregion

        #region Private Stuff

        /// <summary>
        /// Stored in m_cellType as the cell's type name for saving.
        /// </summary>
        const string s_saveType = "ScalarResult";

        [Flags]
        private enum changeReason
        {
            ValueChanged = 2,
            LimitResultChanged = 32,
            BaseUnitsChanged = 64,
        }

        /// <summary>
        /// Internal and base units both start from the limit information, so no conversion happens
        /// until SetUnits changes the base units.
        /// </summary>
        private void Initialize(ResultLimitInformation info)
        {
            m_cellType = ScalarResultCell.s_saveType;

            m_value = ScalarResult.InvalidValue;

            SaveSubsetMembership |= SaveSubset.NotExport;
            if (info != null && info.ResultAttributes != null)
            {
                m_formatter.UnitsPrefix = info.ResultAttributes.UnitsPrefix;
                m_formatter.RoundingMode = info.ResultAttributes.RoundingMode;
                m_formatter.NumberDigits = info.ResultAttributes.NumberRoundingDigits;
                m_internalUnits = info.ResultAttributes.BaseUnits;
                m_baseUnits = info.ResultAttributes.BaseUnits;
            }
        }

        /// <summary>
        /// Both unit fields start equal here as well, so reads need no conversion until SetUnits is
        /// called.
        /// </summary>
        private void Initialize(UnitsType internalUnits)
        {
            m_cellType = ScalarResultCell.s_saveType;

            m_value = ScalarResult.InvalidValue;
            m_internalUnits = internalUnits;
            m_baseUnits = internalUnits;

            SaveSubsetMembership |= SaveSubset.NotExport;
        }

        /// <summary>
        /// Exceptions from the converter are not caught here, so a failed conversion reaches the
        /// SetValue caller before the status or value is touched.
        /// </summary>
        private double ConvertIn(double x, UnitsType units)
        {
            // Convert from variable units to internal units (that the value is stored in)...
            if (m_unitsConverter != null && units != m_internalUnits)
            {
                return (double)m_unitsConverter.Convert(
                    RSAMath.SafeConvert(x), units, m_internalUnits);
            }
            return x;
        }

        private double ConvertOut(double x, UnitsType units)
        {
            // Convert from internal units (that the value is stored in) to specified output units...
            if (double.IsNaN(x) ||
                Status == ResultStatus.Invalid ||
                Status == ResultStatus.Disabled)
            {
                // NaN and the invalid and disabled states return the stored value as it is, so the
                // InvalidValue marker never goes through the converter.
                return x;
            }
            double rc;
            if (m_unitsConverter != null && units != m_internalUnits)
            {
                // A failed conversion falls back to the internal-units value rather than throwing
                // from a read.
                try
                {
                    rc = (double)m_unitsConverter.Convert(
                        RSAMath.SafeConvert(x), m_internalUnits, units);
                }
                catch
                {
                    rc = x;
                }
            }
            else
            {
                return x;
            }

            return rc;
        }


        private SetVal SetValueInternal(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool fullResults)
        {
            if (ReadOnly)
            {
                return SetVal.NoChangeDisabled;
            }

            SetVal sc = SetVal.NoChange;

            // The comparison is made after conversion to internal units. An equal value returns
            // NoChange and leaves the status alone, so setting the same number again with
            // fullResults true does not turn ValidPartial into ValidComplete.
            double convertedVal = ConvertIn(val, units);
            if (m_value != convertedVal)
            {
                // Status and NewValue are updated before the assignment and Changed is raised
                // after it, so listeners see both the new value and the new status.
                SetStatus(fullResults ? ResultStatus.ValidComplete : ResultStatus.ValidPartial);
                NewValue();
                m_value = convertedVal;
                Changed(ChangeReason.ValueChanged);
                sc = SetVal.OK;
            }

			// The acquisition time span is recorded even when the value did not change.
			SetAcquisitionTimeSpan(timeSpan);

            return sc;
        }

        /// <summary>
        /// Valid results are formatted from the value converted to base units. Any other status
        /// gives "--" with the display name of the base units. A non-null suffix is then appended
        /// to the second string.
        /// </summary>
        private string[] ToStringsImplementation(FormattedDoubleNumber formatter)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                string[] rc = null;
                if (Status == ResultStatus.ValidComplete || Status == ResultStatus.ValidPartial)
                {
                    if (formatter != null)
                    {
                        rc = formatter.GetNumberString(ConvertOut(m_value, m_baseUnits), m_baseUnits);
                    }
                }
                else
                {
                    rc = new string[2];
                    rc[0] = "--";
                    rc[1] = AttributedEnum.ToString(m_baseUnits);
                }
                if (rc != null && rc.Length > 1 && m_unitsSuffix != null)
                {
                    rc[1] += m_unitsSuffix;
                }
                return rc;
            }
        }
		#endregion

    }
}
