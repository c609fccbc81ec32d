/*
 * Keeps an array value in the instrument state database. Reads and writes run inside implicit
 * transactions, and each array stored or handed out is an element-by-element copy, so callers
 * never share the cell's storage. A write raises ValueChanged, and also CountChanged (Change1)
 * when the length differs. Derived classes supply the cell type name and how one element is
 * written to and read from the XML archive. Save writes one element per value after the base data,
 * and Restore reads the consecutive elements back into a new array before setting it.
 */
using System;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A cell holding an array of T; derived cells say how one element is saved and restored.
    /// </summary>
    public abstract partial class ArrayCell<T> : Cell, IArrayParameter<T>
    {
        /// <summary>
        /// The current array. A whole-array set replaces it with a copy, while element sets and the
        /// Count setter change it in place.
        /// </summary>
        protected RSAArray<T> m_value;
        protected RSAArray<T> m_defaultValue;

        protected ArrayCell(InstrumentStateDatabase db, string name, RSAArray<T> initialValue, RSAArray<T> defaultValue)
            : base(db, name)
        {
            m_value = Copy(initialValue);
            m_defaultValue = Copy(defaultValue);
            // The base constructor calls the abstract ArrayCellTypeName, so an override runs
            // before the derived constructor's body and cannot rely on fields that body sets.
            m_cellType = ArrayCellTypeName;
        }

        protected abstract string ArrayCellTypeName { get; }
        /// <summary>
        /// Each element is one XML element under the given name. RestoreElement must consume that
        /// whole element, because Restore then moves on to the next content.
        /// </summary>
        protected abstract void SaveElement(XmlWriter writer, string name, T element);
        protected abstract void RestoreElement(XmlReader reader, string name, out T element);

        public T this[int index]
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_value[index];
            }
            set { SetValueElement(index, value); }
        }

        public int Count
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_value.Count;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    // Setting the same count raises nothing. A different count resizes in place
                    // and raises both CountChanged and ValueChanged.
                    if (value != m_value.Count)
                    {
                        m_value.Count = value;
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

        public SetVal SetValue(RSAArray<T> val)
        {
            return setValue(val);
        }

        public SetVal SetValue(T[] val)
        {
            return setValue(val);
        }

        /// <summary>
        /// Builds an RSAArray of the same length, or an empty one for null, and passes it to the
        /// RSAArray overload, so the read-only check and the events are handled in one place.
        /// </summary>
        protected virtual SetVal setValue(T[] val)
        {
            RSAArray<T> a = new RSAArray<T>();
            if (val != null)
            {
                a.Count = val.Length;
                for (int i = 0; i < val.Length; i++)
                    a[i] = val[i];
            }
            return setValue(a);
        }

        protected virtual SetVal setValue(RSAArray<T> val)
        {
            if (ReadOnly)
            {
                return SetVal.NoChangeDisabled;
            }
            using (ISDB.BeginImplicitTransaction())
            {
                RSAArray<T> a = Copy(val);
                // For example, replacing a 4-element array with 6 elements raises Change1 and
                // ValueChanged, while another 4-element array raises only ValueChanged.
                ChangeReason reason = a.Count != m_value.Count ? ChangeReason.Change1 | ChangeReason.ValueChanged : ChangeReason.ValueChanged;
                m_value = a;
                Changed(reason);
            }
            return SetVal.OK;
        }

        public SetVal SetValueElement(int index, T val)
        {
            if (ReadOnly)
            {
                return SetVal.NoChangeDisabled;
            }
            using (ISDB.BeginImplicitTransaction())
            {
                // Writes one element in place without copying. ValueChanged is raised whether or
                // not the element differs.
                m_value[index] = val;
                Changed(ChangeReason.ValueChanged);
            }
            return SetVal.OK;
        }

        public void Clear()
        {
            // Goes through SetValue, so a read-only cell keeps its array, and the NoChangeDisabled
            // result is not passed on.
            SetValue(new T[0]);
        }

        public RSAArray<T> GetValue()
        {
            using (ISDB.BeginImplicitTransaction())
                return Copy(m_value);
        }

        public RSAArray<T> GetDefault()
        {
            using (ISDB.BeginImplicitTransaction())
                return Copy(m_defaultValue);
        }

        public void GetDefault(ref RSAArray<T> val)
        {
            val = GetDefault();
        }

        public override void MakeDefaultCurrent()
        {
            if (Defaultable)
            {
                // setValue stores a copy of m_defaultValue, so later element edits of the value
                // leave the default as it was.
                setValue(m_defaultValue);
            }
        }

        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);
            foreach (T element in m_value)
            {
                SaveElement(archive.Writer, ValueElementName, element);
            }
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            RSAArray<T> list = new RSAArray<T>();
            // Reads elements for as long as the archive stands at one named ValueElementName,
            // growing the array by one each time. With no such elements, an empty array is set.
            while (archive.AtElement(ValueElementName))
            {
                T element;
                RestoreElement(archive.Reader, ValueElementName, out element);
                list.Count = list.Count + 1;
                list[list.Count - 1] = element;
                // MoveToContent skips whitespace between elements so that the next AtElement check
                // sees the following element.
                archive.Reader.MoveToContent();
            }
            setValue(list);
        }

        /// <summary>
        /// A null input gives an empty array, so m_value and m_defaultValue are never null.
        /// </summary>
        private static RSAArray<T> Copy(RSAArray<T> val)
        {
            RSAArray<T> a = new RSAArray<T>();
            if (val != null)
            {
                a.Count = val.Count;
                for (int i = 0; i < val.Count; i++)
                    a[i] = val[i];
            }
            return a;
        }
    }
}
