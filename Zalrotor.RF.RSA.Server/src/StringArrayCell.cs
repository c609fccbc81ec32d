/*
 * Stores a resizable list of strings and its default as a cell of the instrument state database.
 * Every read and write runs inside an implicit transaction, and each change goes through Changed
 * with a ChangeReason. ValueChanged fires on any content change, and CountChanged fires on
 * Change1, which is added only when the length changes. Save writes one value element per entry,
 * and Restore reads them back in the same order.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A cell holding an array of strings.
    /// </summary>
    public class StringArrayCell : Cell, IArrayParameter<string>
    {
        private string[] m_value;
        private string[] m_defaultValue;

        public StringArrayCell(InstrumentStateDatabase db, string name, string[] initialValue, string[] defaultValue)
            : base(db, name)
        {
            m_cellType = "StringArrayParameter";
            // A null initial or default array becomes an empty one, so the length checks elsewhere
            // never meet null.
            m_value = initialValue ?? new string[0];
            m_defaultValue = defaultValue ?? new string[0];
        }

        public string this[int index]
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_value[index];
            }
            // The indexer setter drops the SetVal result, so writes to a read-only cell are
            // silently ignored.
            set { SetValueElement(index, value); }
        }

        public int Count
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_value.Length;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    if (value != m_value.Length)
                    {
                        // Array.Resize keeps the leading entries. It truncates when shrinking and
                        // pads with null entries when growing, so 3 to 5 adds two nulls.
                        Array.Resize(ref m_value, value);
                        Changed(ChangeReason.Change1 | ChangeReason.ValueChanged);
                    }
                }
            }
        }

        public event EventHandler ValueChanged
        {
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }

        public event EventHandler CountChanged
        {
            add { addEvent(value, ChangeReason.Change1); }
            remove { removeEvent(value, ChangeReason.Change1); }
        }

        public SetVal SetValue(RSAArray<string> val)
        {
            // Copies the first val.Count entries into a plain array, then uses the array overload
            // so the read-only and change rules stay in one place.
            string[] a = new string[val.Count];
            for (int i = 0; i < a.Length; i++)
                a[i] = val[i];
            return SetValue(a);
        }

        public SetVal SetValue(string[] val)
        {
            if (ReadOnly)
            {
                return SetVal.NoChangeDisabled;
            }
            using (ISDB.BeginImplicitTransaction())
            {
                val = val ?? new string[0];
                // Going from 3 entries to 4 raises Change1 and ValueChanged. Same-length content
                // raises only ValueChanged.
                ChangeReason reason = val.Length != m_value.Length ? ChangeReason.Change1 | ChangeReason.ValueChanged : ChangeReason.ValueChanged;
                // The array is cloned so that later edits by the caller cannot alter the cell
                // without a notification.
                m_value = (string[])val.Clone();
                // The change is notified even when the new content equals the old one, because
                // there is no equality check here.
                Changed(reason);
            }
            return SetVal.OK;
        }

        public SetVal SetValueElement(int index, string val)
        {
            if (ReadOnly)
            {
                return SetVal.NoChangeDisabled;
            }
            using (ISDB.BeginImplicitTransaction())
            {
                // An index outside 0..Count-1 throws from the array access. Setting an equal
                // string returns NoChange with no event.
                if (m_value[index] == val)
                {
                    return SetVal.NoChange;
                }
                m_value[index] = val;
                Changed(ChangeReason.ValueChanged);
            }
            return SetVal.OK;
        }

        public void Clear()
        {
            SetValue(new string[0]);
        }

        public RSAArray<string> GetValue()
        {
            using (ISDB.BeginImplicitTransaction())
                return ToArray(m_value);
        }

        public RSAArray<string> GetDefault()
        {
            using (ISDB.BeginImplicitTransaction())
                return ToArray(m_defaultValue);
        }

        public void GetDefault(ref RSAArray<string> val)
        {
            val = GetDefault();
        }

        public override string ToString()
        {
            return string.Join(",", ToStrings());
        }

        public override string[] ToStrings()
        {
            using (ISDB.BeginImplicitTransaction())
                return (string[])m_value.Clone();
        }

        public override void MakeDefaultCurrent()
        {
            if (Defaultable)
            {
                // SetValue clones the default, so later element edits leave m_defaultValue
                // untouched.
                SetValue(m_defaultValue);
            }
        }

        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);
            foreach (string s in m_value)
            {
                archive.Writer.WriteElementString(ValueElementName, s);
            }
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            // Reads consecutive value elements until a different element appears. MoveToContent
            // skips whitespace so AtElement sees the next tag, and zero elements restore an empty
            // array.
            while (archive.AtElement(ValueElementName))
            {
                list.Add(archive.Reader.ReadElementString(ValueElementName));
                archive.Reader.MoveToContent();
            }
            // Restoring through SetValue means a read-only cell keeps its current content.
            SetValue(list.ToArray());
        }

        private static RSAArray<string> ToArray(string[] a)
        {
            RSAArray<string> r = new RSAArray<string>(a.Length);
            // Count is set explicitly after construction with capacity a.Length, so all a.Length
            // slots can be assigned.
            r.Count = a.Length;
            for (int i = 0; i < a.Length; i++)
                r[i] = a[i];
            return r;
        }
    }
}
