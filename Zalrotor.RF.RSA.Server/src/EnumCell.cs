/*
 * Holds one value of the enumeration type T in the instrument state database, along with a
 * default, a list of allowed values and optional display strings per value. Reads and writes go
 * through GetAttribute and SetAttribute inside implicit transactions. Every write passes through
 * Quantize, and a stored change raises ValueChanged through Changed. Changing the allowed range or
 * a display string raises Change1, which is the reason RangeChanged subscribers receive.
 * Serialization writes the enum name from ToString and reads it back with Enum.Parse, so a
 * combined flags value written as "A, B" parses back to the same value.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
   public partial class
   EnumCell<T> : Cell, IEnumParameter<T>
   {
      private const string s_changingValue = "Changing {0} from {1} to {2}";
      private const string s_quantizingValue = "Quantizing value {0} from {1} to {2}";

      private T m_value;
      private T[] m_range;
      private T m_defaultValue;
      private Type m_tType;
      /// <summary>
      /// True when T carries FlagsAttribute directly (inherited attributes are not searched); set
      /// once in Initialize.
      /// </summary>
      private bool m_flags;
      /// <summary>
      /// Created on the first SetAlternateStringRep call; while it is null, GetStringRep uses only
      /// AttributedEnum.
      /// </summary>
      private Dictionary<T, string> m_alternateStringReps = null;

      /// <summary>The possible values of the change reason for an enumeration</summary>
      protected enum changeReason
      {
         RangeChanged = 32
      }

      //*****************************************************************
      // Construction of an enum cell
      //*****************************************************************

      public EnumCell(InstrumentStateDatabase db, string name, T initialValue, T defaultValue)
         : base(db, name)
      {
         Initialize(initialValue, defaultValue, NotifyPriority.StatePriority);
      }

      public EnumCell(InstrumentStateDatabase db, string name, T initialValue, T defaultValue, NotifyPriority priority)
         : base(db, name)
      {
         Initialize(initialValue, defaultValue, priority);
      }

      public void SetAlternateStringRep(T val, string rep)
      {
         using (ISDB.BeginImplicitTransaction())
         {
            // The dictionary is created lazily, so cells that never get alternate strings never
            // allocate it.
            if (m_alternateStringReps == null)
            {
               m_alternateStringReps = new Dictionary<T, string>();
            }

            // An earlier string for val is replaced, so two calls for the same value keep only the
            // second rep. A null rep is stored, but GetStringRep treats null as absent and falls
            // back to AttributedEnum.
            if (m_alternateStringReps.ContainsKey(val))
            {
               m_alternateStringReps.Remove(val);
            }

            m_alternateStringReps.Add(val, rep);

            // Raises Change1, the same reason the RangeChanged event listens on, so range
            // listeners also hear about display-string changes.
            Changed(ChangeReason.Change1);
         }
      }

      public void ValidateValue()
      {
         using (ISDB.BeginImplicitTransaction())
         {
            ChangeReason ret;
            // The reason QuantizeCell returns, starting from NoChange, is passed straight to
            // Changed, so listeners hear only what QuantizeCell reports.
            ret = QuantizeCell(ChangeReason.NoChange);
            Changed(ret);
         }
      }

      #region IEnumParameter Members

      /// <summary>Get or set the value for this VELP</summary>
      public T Value
      {
         get { return GetAttribute(EnumParameterAttribute.Value); }
         set { SetAttribute(EnumParameterAttribute.Value, value); }
      }

      /// <summary>Gets the default value for this Cell.</summary>
      public T DefaultValue
      {
         get { return GetAttribute(EnumParameterAttribute.Default); }
      }

      /// <summary>Get or set the array of valid values for this VELP (all values of the enumeration by default)</summary>
      public T[] Range
      {
         get
         {
            T[] ret;
            using (ISDB.BeginImplicitTransaction())
            {
               ret = getRange();
            }

            return ret;
         }

         set
         {
            using (ISDB.BeginImplicitTransaction())
            {
               setRange(value);
            }
         }
      }

      public SetVal SetValue(T val)
      {
         return SetAttribute(EnumParameterAttribute.Value, val);
      }

      public string ToString(EnumParameterAttribute attr)
      {
         return ToString(GetAttribute(attr));
      }

      public override string ToString()
      {
         return ToString(EnumParameterAttribute.Value);
      }

      public string ToString(T val)
      {
         return GetStringRep(val, false);
      }

      public string ToString(T val, bool abbreviation)
      {
         return GetStringRep(val, abbreviation);
      }

      public string ValueString
      {
         // Uses the plain enum name rather than the alternate string or the AttributedEnum text,
         // so the getter's output is something SetValueString can parse back.
         get { return GetValueString(GetAttribute(EnumParameterAttribute.Value)); }
         set { SetValueString(value); }
      }

      public SetVal SetValueString(string val)
      {
         // Enum.Parse is case-sensitive and throws ArgumentException for a name not declared in T;
         // numeric strings are also accepted.
         T enumVal = GetEnumFromString(val);
         return SetAttribute(EnumParameterAttribute.Value, enumVal);
      }

      /// <summary>Event that is generated when the value of the VELP changes</summary>
      public event EventHandler ValueChanged
      {
         add { addEvent(value, ChangeReason.ValueChanged); }
         remove { removeEvent(value, ChangeReason.ValueChanged); }
      }

      /// <summary>The range changed -- this is non-standard for the IParameter</summary>
      public event EventHandler RangeChanged
      {
         add { addEvent(value, ChangeReason.Change1); }
         remove { removeEvent(value, ChangeReason.Change1); }
      }

      #endregion

      #region IDefaultable Members

      public override void MakeDefaultCurrent()
      {
         if (Defaultable)
         {
            // Goes through SetValue, so the default is quantized and is not stored while the cell
            // is read-only.
            SetValue(m_defaultValue);
         }
      }

      #endregion

      #region Serialization Methods

      public override void Save(CellArchive archive, SaveSubset saveWhat)
      {
         base.Save(archive, saveWhat);
         archive.Writer.WriteElementString(ValueElementName, internalValue.ToString());
      }

      public override void Restore(CellArchive archive, SaveSubset restoreWhat)
      {
         string value = archive.Reader.ReadElementString(ValueElementName);
         T val;
         try
         {
            val = GetEnumFromString(value);
         }
         catch (Exception)
         {
            // A string that T cannot parse is ignored and the current value is kept, with no error
            // reported.
            return;
         }

         // Writes the field directly, skipping Quantize and the read-only check; ValueChanged
         // fires only if the parsed value differs from the current one.
         if (!internalValue.Equals(val))
         {
            internalValue = val;
            Changed(ChangeReason.ValueChanged);
         }
      }

      public override void Dump(StreamWriter o, DumpReason reason, int level)
      {
         if (reason == DumpReason.DumpContents)
         {
            o.WriteLine("Value = {0} Default = {1}", internalValue.ToString(), m_defaultValue.ToString());
         }

         base.Dump(o, reason, level);
      }

      public override void RestoreValue(string val)
      {
         T parsedValue;
         try
         {
            parsedValue = GetEnumFromString(val);
         }
         catch (Exception)
         {
            // An unparsable string is dropped silently; a parsed value goes through SetValue and
            // therefore through quantizing.
            return;
         }

         SetValue(parsedValue);
      }

      public override string SaveValue()
      {
         return internalValue.ToString();
      }

      #endregion

      //*************************************************************
      // Utility functions
      //*************************************************************
      private void Initialize(T initialValue, T defaultValue, NotifyPriority priority)
      {
         // internalValue still holds default(T) here; for an enum T, boxing it yields T's own
         // runtime type.
         m_tType = internalValue.GetType();
         // Strips the namespace and its dot from the full name. For example, a type Ns.Mode gives
         // "Mode", and m_cellType becomes "ModeParameter".
         string typeName = m_tType.FullName.Substring(m_tType.Namespace.Length + 1);
         m_cellType = typeName + "Parameter";
         internalValue = initialValue;
         m_defaultValue = defaultValue;

         // override the default CellPriority
         ConstraintPriority = priority;
         object[] attributes = m_tType.GetCustomAttributes(typeof(FlagsAttribute), false);
         m_flags = (attributes.Length > 0);

         // The range starts as every value declared in T; setRange can replace it later.
         m_range = Enum.GetValues(typeof(T)) as T[];
      }

      //
      // Accessor for element access
      //
      private T GetAttribute(EnumParameterAttribute attr)
      {
         T ret;
         using (ISDB.BeginImplicitTransaction())
         {
            switch (attr)
            {
               case EnumParameterAttribute.Value:
                  ret = internalValue;
                  break;

               case EnumParameterAttribute.Default:
                  ret = m_defaultValue;
                  break;

               // Any attribute other than Default reads the current value.
               default:
                  ret = internalValue;
                  break;
            }
         }

         return ret;
      }

      //
      // Mutator for element access
      //
      private SetVal SetAttribute(EnumParameterAttribute attr, T val)
      {
         // Only Value is writable; any other attribute returns NoChangeDisabled without opening a
         // transaction.
         if (attr != EnumParameterAttribute.Value)
         {
            return SetVal.NoChangeDisabled;
         }

         SetVal ret = SetVal.NoChange;
         using (ISDB.BeginImplicitTransaction())
         {
            T oldValue = internalValue;
            // newValue is what Quantize makes of val; the checks below compare it with both the
            // request and the old value.
            T newValue = Quantize(val);
            if (!ReadOnly)
            {
               // With AlwaysChanged set, an unchanged value is still stored and ValueChanged is
               // still raised.
               if (!newValue.Equals(oldValue) || AlwaysChanged)
               {
                  internalValue = newValue;
                  Changed(ChangeReason.ValueChanged);
                  ret = SetVal.OK;
               }
            }

            // When quantizing altered the request, this result overrides OK. For example, with old
            // value A, a request for C quantized to B gives Quantized; with old value B, the same
            // request gives QuantizedNoChange.
            if (!newValue.Equals(val))
            {
               if (!newValue.Equals(oldValue))
               {
                  ret = SetVal.Quantized;
               }
               else
               {
                  ret = SetVal.QuantizedNoChange;
               }
            }
         }

         return ret;
      }

      //
      // Mutator for Range
      private void setRange(T[] range)
      {
         // A null range throws at range.Length before anything changes. The array is copied, so
         // later edits by the caller do not reach m_range.
         m_range = new T[range.Length];
         range.CopyTo(m_range, 0);
         Changed(ChangeReason.Change1);
         // Re-sets the current value so it passes through Quantize again after the range is
         // replaced, raising ValueChanged if it moves.
         SetAttribute(EnumParameterAttribute.Value, internalValue);
      }

      //
      // Accessor for Range
      //
      private T[] getRange()
      {
         // Returns a copy, so callers cannot alter the stored range.
         T[] range = new T[m_range.Length];
         m_range.CopyTo(range, 0);
         return range;
      }

      private string GetStringRep(object enumValue, bool abbreviation)
      {
         string strRep = null;
         if (m_alternateStringReps != null)
         {
            // The object is cast back to T for the dictionary lookup; the ToString overloads
            // always pass a T here.
            T enumVal = (T) enumValue;
            if (m_alternateStringReps.ContainsKey(enumVal))
            {
               strRep = m_alternateStringReps[enumVal];
            }
         }

         if (strRep == null)
         {
            if (abbreviation)
            {
               strRep = AttributedEnum.ToStringAbbreviated(enumValue);
            }
            else
            {
               strRep = AttributedEnum.ToString(enumValue);
            }
         }

         return strRep;
      }

      private T GetEnumFromString(string val)
      {
         return (T) Enum.Parse(typeof(T), val);
      }

      private string GetValueString(object enumValue)
      {
         return enumValue.ToString();
      }

      /// <summary>
      /// Hides the base member with new, so every read and write in this class goes to m_value of
      /// type T.
      /// </summary>
      private new T internalValue
      {
         get { return m_value; }
         set { m_value = value; }
      }
   }
}
