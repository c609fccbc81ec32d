/*
 * Stores one string setting and its default as a cell of the instrument state database. Reads and
 * SetValue run inside implicit transactions, and changes are reported through Changed so
 * ValueChanged subscribers are notified. Archive Save and Restore use one value element, and
 * SaveValue and RestoreValue exchange the bare string.
 */
using System;
using System.IO;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A cell holding a string setting.
    /// </summary>
    public class StringCell : Cell, IStringParameter, IStringSetting, IReadOnlyStringSetting
    {
        private string m_value;
        private string m_defaultValue;

        public StringCell(InstrumentStateDatabase db, string name, string initialValue, string defaultValue)
            : base(db, name)
        {
            m_cellType = "StringParameter";
            // Both strings are stored as given, and null is kept as null.
            m_value = initialValue;
            m_defaultValue = defaultValue;
        }

        public string Value
        {
            get { return ToString(StringAttribute.Value); }
            set { SetValue(value); }
        }

        public string DefaultValue
        {
            get { return ToString(StringAttribute.Default); }
        }

        public SetVal SetValue(string val)
        {
            if (ReadOnly)
            {
                return SetVal.NoChangeDisabled;
            }
            using (ISDB.BeginImplicitTransaction())
            {
                // Equal strings return NoChange unless AlwaysChanged is set. In that case the same
                // value is stored again and still notifies.
                if (val == m_value && !AlwaysChanged)
                {
                    return SetVal.NoChange;
                }
                m_value = val;
                Changed(ChangeReason.ValueChanged);
            }
            return SetVal.OK;
        }

        public string ToString(StringAttribute whichAttribute)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Any attribute other than Default yields the current value.
                return whichAttribute == StringAttribute.Default ? m_defaultValue : m_value;
            }
        }

        public override string ToString()
        {
            return Value;
        }

        public event EventHandler ValueChanged
        {
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }

        public override void MakeDefaultCurrent()
        {
            if (Defaultable)
            {
                SetValue(m_defaultValue);
            }
        }

        public override void MakeCurrentDefault()
        {
            // Copies the current value into the default and raises DefaultChanged. Neither the
            // ReadOnly flag nor the value itself is checked.
            m_defaultValue = m_value;
            Changed(ChangeReason.DefaultChanged);
        }

        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);
            archive.Writer.WriteElementString(ValueElementName, m_value);
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // Restore assigns the field directly rather than calling SetValue, so ReadOnly and
            // AlwaysChanged do not apply, and an identical value raises no event.
            string val = archive.Reader.ReadElementString(ValueElementName);
            if (val != m_value)
            {
                m_value = val;
                Changed(ChangeReason.ValueChanged);
            }
        }

        public override string SaveValue()
        {
            return m_value;
        }

        public override void RestoreValue(string val)
        {
            // Unlike Restore, this path goes through SetValue, so a read-only cell ignores it.
            SetValue(val);
        }

        public override void Dump(StreamWriter o, DumpReason reason, int level)
        {
            if (reason == DumpReason.DumpContents)
            {
                // Contents are written only for DumpContents, and always before the base dump
                // output.
                o.WriteLine("Value = {0} Default = {1}", m_value, m_defaultValue);
            }
            base.Dump(o, reason, level);
        }
    }
}
