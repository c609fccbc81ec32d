/*
 * Growable buffer whose backing array m_items can be longer than its logical length m_count, plus
 * subclasses that only fix the element type to float, double, IQ or IQDouble. The Count setter
 * does all resizing and clearing of the backing array. The indexer, Sort, ToArray and the
 * enumerator all work within m_count. Every slot past m_count is kept at default(T), so raising
 * Count again exposes default values, never old ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Growable array whose Count can be set: setting it larger keeps the values and pre-sizes the
    /// new slots, setting it smaller drops the values past it.
    /// </summary>
    [Serializable]
    public partial class RSAArray<T> : IEnumerable<T>
    {
        /// <summary>
        /// Its length is Capacity; only the first m_count slots are in use.
        /// </summary>
        private T[] m_items;
        private int m_count;

        public RSAArray()
            : this(0)
        {
        }

        public RSAArray(int capacity)
        {
            m_items = new T[capacity];
        }

        public int Count
        {
            get { return m_count; }
            set
            {
                // Growing past the capacity resizes to exactly the new Count, and Array.Resize
                // fills the new slots with default(T). Growing within the capacity needs no work
                // because those slots are already default.
                if (value > m_items.Length)
                {
                    Array.Resize(ref m_items, value);
                }
                else if (value < m_count)
                {
                    // Clears the dropped range so a later increase cannot bring old values back.
                    // For example, shrinking from 5 to 2 clears indexes 2, 3 and 4.
                    Array.Clear(m_items, value, m_count - value);
                }
                m_count = value;
            }
        }

        public int Capacity
        {
            get { return m_items.Length; }
        }

        public T this[int index]
        {
            get
            {
                // The unsigned cast turns a negative index into a huge value, so one comparison
                // rejects both below zero and at or above Count. For example, -1 becomes
                // 4294967295.
                if ((uint)index >= (uint)m_count)
                {
                    throw new IndexOutOfRangeException();
                }
                return m_items[index];
            }
            set
            {
                if ((uint)index >= (uint)m_count)
                {
                    throw new IndexOutOfRangeException();
                }
                m_items[index] = value;
            }
        }

        public void Clear()
        {
            Count = 0;
        }

        public void Sort()
        {
            // Sorts only the used slots, so the default-filled spare capacity never moves into the
            // data.
            Array.Sort(m_items, 0, m_count);
        }

        public T[] ToArray()
        {
            T[] result = new T[m_count];
            Array.Copy(m_items, result, m_count);
            return result;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // No snapshot is taken and m_count is read on each pass, so changes made during a
            // foreach show up in it.
            for (int i = 0; i < m_count; i++)
            {
                yield return m_items[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Float trace buffer.</summary>
    [Serializable]
    public partial class FloatArray : RSAArray<float>
    {
        public FloatArray() { }
        public FloatArray(int capacity) : base(capacity) { }
    }

    /// <summary>Double buffer.</summary>
    [Serializable]
    public partial class DoubleArray : RSAArray<double>
    {
        public DoubleArray() { }
        public DoubleArray(int capacity) : base(capacity) { }
    }

    /// <summary>IQ sample buffer (single precision).</summary>
    [Serializable]
    public partial class IQArray : RSAArray<IQ>
    {
        public IQArray() { }
        public IQArray(int capacity) : base(capacity) { }
    }

    /// <summary>IQ sample buffer (double precision).</summary>
    [Serializable]
    public partial class IQDoubleArray : RSAArray<IQDouble>
    {
        public IQDoubleArray() { }
        public IQDoubleArray(int capacity) : base(capacity) { }
    }
}
