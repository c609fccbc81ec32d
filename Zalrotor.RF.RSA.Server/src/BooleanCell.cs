using System;
using System.IO;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// The BooleanCell implementation realizes the Boolean constraint.
	/// </summary>
	public partial class BooleanCell : Cell, IBooleanParameter, IReadOnlyBooleanParameter
	{
        #region Constants
        // Constants
        private const string s_changingValue = "Changing {0} from {1} to {2}";
        private const string s_cellTypeName = "BooleanParameter";

        #endregion

        protected bool m_value;
		protected bool m_defaultValue;
        private string[] m_trueFalseText;
		private bool m_includeValue;

		/// <summary>
		/// Overloaded 
		/// </summary>
		/// <param name="db">database the cell belongs to</param>
		/// <param name="name">name of this boolean cell</param>
		/// <param name="initialValue">initial value of the cell</param>
		/// <param name="defaultValue">default value of the cell</param>
		/// <param name="priority">NotifyPriority for the cell</param>
		public BooleanCell(
			InstrumentStateDatabase db,
			string name,
			bool initialValue,
			bool defaultValue,
			NotifyPriority priority)
			: base(db, name)
		{
			Initialize(initialValue, defaultValue, priority);
		}

		/// <summary>
		/// Overloaded 
		/// </summary>
		/// <param name="db">database the cell belongs to</param>
		/// <param name="name">name of this boolean cell</param>
		/// <param name="initialValue">initial value of the cell</param>
		/// <param name="defaultValue">default value of the cell</param>
		public BooleanCell(
			InstrumentStateDatabase db,
			string name,
			bool initialValue,
			bool defaultValue)
			: base(db, name)
		{
			Initialize(initialValue, defaultValue, NotifyPriority.StatePriority);
		}
            


		/// <summary>
		/// Description for how to interpret the state of the cell
		/// "yes|no" for example
		/// </summary>
		/// <param name="formattedText"></param>
		public void SetDisplayText(string formattedText)
		{
			// Splits at the first bar only, so "on|off|x" gives "on" and "off|x"; text with no bar
			// gives a single entry, and ToString then fails for false.
			m_trueFalseText = formattedText.Split("|".ToCharArray(), 2);
		}

		public bool IncludeValueWhenChanged
		{
			set
			{ m_includeValue = value; }
        }


        /// <summary>
        /// Read/write value.
        ///
        /// Boolean Values are: TRUE and FALSE
        /// </summary>
        /// <example>
        /// Isdb.CreateModifier()
        /// BooleanParameter.Value = TRUE
        /// Isdb.UpdateNotify()
        /// </example>
        public bool Value
        {
            get
            {
                return boolGet(BooleanAttribute.Value);
            }
            set
            {
                SetValue(value);
            }
        }

		/// <summary>
		/// Read-only default value, fetched in the context of the ISDB.<p>
		/// May be TRUE or FALSE
		/// </summary>
		/// <example>
		/// BooleanParameter.DefaultValue
		/// </example>
		public bool DefaultValue
		{
			get
			{
				return boolGet(BooleanAttribute.Default);
			}
		}

		/// <summary>
		/// Fires when Value has changed.<p>
		/// The registered EventHandler will always be invoked on the
		/// user interface thread of the UIClientApp.
		/// Event Arguments are of type ChangeReasonArgs and identify
		/// that the BooleanCell has changed because its value has changed.
		/// This event indicates that a BooleanCell you've registered to 
		/// monitor has changed values.
		/// </summary>
		public event EventHandler ValueChanged
		{
			add
			{
				addEvent(value, ChangeReason.ValueChanged);
			}
			remove
			{
				removeEvent(value, ChangeReason.ValueChanged);
			}
		}

		/// <summary>
		/// Sets the value of the BooleanCell to the specified value (TRUE or FALSE).
		/// </summary>
		/// <param name="val">When called from within the ISDB, this function will always return SetVal::Done.</param>
		/// <returns>Returns a SetVal enumeration indicating the result of the operation.</returns>
		/// <example>
		/// bool val = true;
		/// Isdb.CreateModifier()
		/// BooleanParameter.SetValue(val);
		/// Isdb.UpdateNotify()
		/// </example>
		public SetVal SetValue(bool val)
		{
			return boolSet(BooleanAttribute.Value, val);
		}

		/// <summary>
		/// Gets a string of text representing the value
		/// </summary>
        public string ToString(BooleanAttribute whichAttribute)
		{
			// ToString reads inside its own implicit transaction, so the value is read under one
			// transaction.
			using (ITransaction tx = ISDB.BeginImplicitTransaction())
			{
				bool val = boolGet(whichAttribute);
				if (m_trueFalseText != null)
				{
					return val ? m_trueFalseText[0] : m_trueFalseText[1];
				}
				return val.ToString();
			}
		}

		/// <summary>
		/// Gets a string of text representing the current value
		/// </summary>
		public override string ToString()
		{
			return ToString(BooleanAttribute.Value);
		}

		/// <summary>
		/// makes the value the same as the default
		/// </summary>
		public override void MakeDefaultCurrent()
		{
			if (Defaultable)
			{
				// A non-defaultable cell keeps its value; setValue notifies clients when the value
				// changes.
				setValue(m_defaultValue);
			}
		}

		/// <summary>
		/// make the default the same as the value
		/// </summary>
		public override void MakeCurrentDefault()
		{
			// Copies the raw field with no ReadOnly check or transaction.
			m_defaultValue = m_value;
			Changed(ChangeReason.DefaultChanged);
		}
            


		/// <summary>
		/// save and restore methods
		/// </summary>
		public override void Save(CellArchive archive, SaveSubset saveWhat)
		{
			base.Save(archive, saveWhat);
			archive.Writer.WriteElementString(ValueElementName, XmlConvert.ToString(m_value));
		}

		/// <summary>
		/// restore boolean from disk
		/// </summary>
		/// <param name="archive"></param>
		/// <param name="restoreWhat"></param>
		public override void Restore(CellArchive archive, SaveSubset restoreWhat)
		{
            // Restore skips the ReadOnly and AlwaysChanged checks and notifies only when the
            // stored value differs.
            bool newValue = XmlConvert.ToBoolean(archive.Reader.ReadElementString(ValueElementName));

            if (newValue != m_value)
            {
                m_value = newValue;
                Changed(ChangeReason.ValueChanged);
            }
		}

        public override void Dump(StreamWriter o, DumpReason reason, int level)
		{
			if (reason == DumpReason.DumpContents)
			{
				o.WriteLine("Value = {0} Default = {1}", m_value.ToString(), m_defaultValue.ToString());
			}
            base.Dump(o, reason, level);
		}

		public override void RestoreValue(string val)
		{
			// Lower-cased first because XmlConvert accepts only "true", "false", "1" and "0", so
			// "True" from .NET formatting would be rejected otherwise.
			bool bval = XmlConvert.ToBoolean(val.ToLower());
			SetValue(bval);
		}

		public override string SaveValue()
		{
			return XmlConvert.ToString(m_value);
		}


		/// <summary>
		/// set value with client notification
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		protected virtual SetVal setValue(bool val)
		{
			SetVal ret = SetVal.NoChange;
			// AlwaysChanged makes every set notify clients even when the value does not change, as
			// TriggerCell needs.
			if ((m_value != val) || AlwaysChanged)
			{
				m_value = val;
				ChangeReason reason = ChangeReason.ValueChanged;
				if (m_includeValue)
					Changed(val, reason);
				else
					Changed(reason);
				ret = SetVal.OK;
			}
			return ret;
		}

        private void Initialize(bool initialValue, bool defaultValue, NotifyPriority priority)
        {
            m_cellType = s_cellTypeName;
            ConstraintPriority = priority;
            m_value = initialValue;
            m_defaultValue = defaultValue;
        }
        
		/// <summary>
		/// Gets the boolean value from the instrument state database.
		/// </summary>
		/// <param name="attr">Sets the value of the parameter</param>
		/// <returns>Boolean value of that attribute</returns>
		private bool boolGet(BooleanAttribute attr)
		{
			bool retVal = false;

			using (ISDB.BeginImplicitTransaction())
			{
				switch (attr)
				{
					case BooleanAttribute.Value:
						retVal = m_value;
						break;
					case BooleanAttribute.Default:
						retVal = m_defaultValue;
						break;
					default:
						break;
				}
			}
			return retVal;
		}

        /// <summary>
		/// Sets a boolean value in the instrument state database.
		/// </summary>
        /// <param name="attr">Sets a value of the boolean parameter</param>
		/// <param name="newVal">New value to set</param>
		/// <returns>A SetVal enumeration indictaing the results of the operation</returns>
		private SetVal boolSet(BooleanAttribute attr, bool newVal)
		{
            SetVal retVal = default(SetVal);
            // A read-only cell rejects writes before any transaction starts.
            if (ReadOnly)
            {
                return SetVal.NoChangeDisabled;
            }
			using (ISDB.BeginImplicitTransaction())
			{
				switch (attr)
				{
					case BooleanAttribute.Value:
						retVal = setValue(newVal);
						break;
					default:
						break;
				}
			}
			return retVal;
		}


	}
}
