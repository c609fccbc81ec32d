using System.Collections;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Ring of spectrogram lines with the newest at index 0; older lines follow at rising indices,
    /// and each write steps m_beginning one slot toward the end of the array.
    /// </summary>
    public class SpectrogramLineCircularQueue
    {
        private const int defaultCapacity = 100;

        private SpectrogramLine[] m_buffer; // flat array of SpectrogramLines
        public int m_beginning; // index of beginning of queue (where next item will be written)
        private int m_count; // number of items in the queue

        /// <summary>
        /// Bumped by capacity changes, Clear, Enqueue and Dequeue so open iterators can detect
        /// changes; SetNewBeginning and SetCount do not bump it.
        /// </summary>
        private int m_version; // for concurrent modification detection

        /// <summary>
        /// Construct with default capacity
        /// </summary>
        public SpectrogramLineCircularQueue()
        {
            SetCapacity(defaultCapacity);
        }

        /// <summary>
        /// constructor. Allocate an array for the given size
        /// </summary>
        /// <param name="capacity">size of the queue</param>
        public SpectrogramLineCircularQueue(int capacity)
        {
            SetCapacity(capacity);
        }

        /// <summary>
        /// Get the capacity of the queue
        /// </summary>
        public int Capacity
        {
            get { return m_buffer.Length; }
        }

        /// <summary>
        /// Get the number of items in the queue.
        /// </summary>
        public int Count
        {
            get { return m_count; }
        }

        /// <summary>
        /// Indexer into the queue. 0 is start of queue, -1 is old, items to the right of 0 are wrapped around to end of queue
        /// </summary>
        public SpectrogramLine this[int index]
        {
            get {
                index = ValidateIndex(index);
                return m_buffer[GetInternalIndex(index)]; }
            set {
                index = ValidateIndex(index);
                m_buffer[GetInternalIndex(index)] = value;
            }
        }

        /// <summary>
        /// Set the capacity of the queue.
        /// Saves off the previously stored values and restores them. If the new queue size is smaller than the current
        /// queue all the values will not be stored
        /// </summary>
        /// <param name="capacity">in number of items</param>
        public void SetCapacity(int capacity)
        {
            if (m_buffer == null)
            {
                // initialize for the first time
                m_buffer = new SpectrogramLine[capacity];
                // The first Enqueue steps one slot up from here, wrapping to slot 0.
                m_beginning = capacity - 1;
                m_count = 0;
                ++m_version;
                return;
            }

            // need to resize and maybe copy
            if (capacity != Capacity)
            {
                var newBuffer = new SpectrogramLine[capacity];

                int copylimit = System.Math.Min(m_count, capacity);
                for (int i = 0; i < copylimit; ++i)
                {
                    // Reverses the order so the newest item lands at copylimit-1, which becomes
                    // m_beginning; with 3 items the newest goes to 2 and the oldest to 0.
                    newBuffer[copylimit - 1 - i] = m_buffer[GetInternalIndex(i)];
                }

                m_buffer = newBuffer;
                // With no items this is 0, so the next Enqueue writes into slot 1.
                m_beginning = System.Math.Max(0, copylimit - 1);
                m_count = System.Math.Min(m_count, capacity);
                ++m_version;
            }
        }

        /// <summary>
        /// Clear the contents an reset the size to 0
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < m_buffer.Length; ++i)
            {
                SpectrogramLine pl = m_buffer[i];
                if (pl != null)
                {
                    // Lines are only flagged invalid, not released, so their storage can be
                    // reused.
                    pl.Valid = false;
                }
            }
            m_count = 0;
            m_beginning = Capacity - 1;
            ++m_version;
        }

        /// <summary>
        /// Add item to the queue at index 0 ('beginning' of the circular queue
        /// and so newest at the 'left/beginning')
        /// </summary>
        /// <param name="val">new item to be added to the queue</param>
        /// <returns>the item that would otherwise be overridden in case ownership needs to transferred</returns>
        public SpectrogramLine Enqueue(SpectrogramLine val)
        {
            SpectrogramLine displacedLine = null;
            // Stepping to index -1 moves the write slot one place up, wrapping from the end of the
            // array back to 0.
            m_beginning = System.Math.Max(0, GetInternalIndex(-1));
            // The displaced line is returned so the caller can reuse or dispose of it; it is null
            // until the ring has wrapped.
            displacedLine = m_buffer[m_beginning];
            m_buffer[m_beginning] = val;
            ++m_count;
            // Count stops at Capacity; once full, each Enqueue replaces the oldest line.
            m_count = System.Math.Min(m_count, Capacity);
            ++m_version;
            return displacedLine;
        }

        public void Dequeue(int numLines)
        {
            if (numLines > 0)
            {
                // Moves the beginning toward older items, so the numLines newest lines are
                // dropped; count never goes below zero.
                int newBeginning = System.Math.Max(0, GetInternalIndex(numLines));
                m_count = System.Math.Max(0, m_count - numLines);
                m_beginning = newBeginning;
                ++m_version;
            }
        }

        /// <summary>
        /// return an iterator for the queue
        /// </summary>
        /// <returns>the iterator</returns>
        public IEnumerator GetEnumerator()
        {
            return new Iterator(this);
        }

        /// <summary>
        /// Neither this nor SetCount checks its input or bumps the version.
        /// </summary>
        public void SetNewBeginning(int currentIndex)
        {
            m_beginning = GetInternalIndex(currentIndex);
        }

        public void SetCount(int newCount)
        {
            m_count = newCount;
        }

        /// <summary>
        /// convert circular queue index to internal storage index. 0 is beginning of queue.
        /// The internal index may be negative to indicate offset to the left of the beginning.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private int GetInternalIndex(int index)
        {
            // A single wrap only works for offsets within one capacity of m_beginning;
            // ValidateIndex admits indexes from -Capacity up to 2*Capacity-1.
            int ret = m_beginning - index;
            if (ret < 0)
            {
                ret = ret + Capacity;
            }
            else if (ret >= Capacity)
            {
                ret = ret - Capacity;
            }
            return ret;
        }

        /// <summary>
        /// Validates the index value passed in
        /// </summary>
        /// <param name="index"></param>
        private int ValidateIndex(int index)
        {
            if (Capacity == 0)
            {
                throw new System.InvalidOperationException("queue capacity is zero");
            }
            // Allowed range is -Capacity to 2*Capacity-1, wider than Count; slots beyond Count
            // hold stale or null lines.
            if (index >= (2 * Capacity))
            {
                throw new System.IndexOutOfRangeException("index larger than capacity");
            }
            if (index < -(Capacity))
            {
                throw new System.IndexOutOfRangeException("index negative");
            }
            return index;
        }

        /// <summary>
        /// For debugging, dump out some spectrogram data
        /// </summary>
        /// <param name="dfile">if true, write to the debug file</param>
        /// <param name="n">number to dump</param>
        /// <param name="offset">offset to be added to index (line #) in the print output, but not internal array index</param>
        [Conditional("DEBUG")]
        public void Dump(bool dfile, long n, long offset)
        {
            // Times print relative to the first valid line found.
            var first = TimeStamp.Invalid;

            for (int i = 0; i < (int)n; ++i)
            {
                string str = string.Empty;

                int lineNumber = i + (int)offset;
                var line = this[i];
                if (line != null)
                {
                    if (line.Valid)
                    {
                        if (!first.Valid)
                        {
                            first = line.Timestamp;
                        }

                        var time = TimeStamp.Difference(line.Timestamp, first);
                        str = "line:" + lineNumber + " recId:" + line.RecordSetId + " first:" + 
                            line.FirstInRecord + " time:" + time;
                    }
                    else
                    {
                        str = "line:" + lineNumber + " invalid";
                    }
                }
                else
                {
                    str = "line:" + lineNumber + " is null";
                }

                if (dfile)
                {
                    DebugFile.dfile.Write(str);
                }
            }
        }

        /// <summary>
        /// An iterator for the queue. Uses internal knowledge of the structure for convenience and speed
        /// </summary>
        private class Iterator : IEnumerator
        {
            private readonly SpectrogramLineCircularQueue m_parent;
            /// <summary>
            /// Starts at -1 so the first MoveNext lands on index 0, the newest line.
            /// </summary>
            private int m_current;  // index of current element in the forward direction of the original queue. negative values indicate old items
            private readonly int m_parentVersion; // to detect modification to the parent

            public Iterator(SpectrogramLineCircularQueue parent)
            {
                m_parent = parent;
                m_parentVersion = m_parent.m_version;
                Reset();
            }

            #region IEnumerator Members

            public void Reset()
            {
                if (m_parent.m_version != m_parentVersion)
                {
                    throw new System.InvalidOperationException(
                        "collection has been modified; iterator is invalidated");
                }
                m_current = -1;
            }

            public object Current
            {
                get
                {
                    // Allows m_current == Count, which reads a slot past the last counted line.
                    if (m_current > m_parent.Count)
                    {
                        throw new System.InvalidOperationException("iterator beyond end of collection");
                    }
                    return m_parent[m_current];
                }
            }

            public bool MoveNext()
            {
                if (m_parent.m_version != m_parentVersion)
                {
                    throw new System.InvalidOperationException(
                        "collection has been modified; iterator is invalidated");
                }

                bool ret = true;

                ++m_current;
                // Enumeration stops after Count items, so slots left over from before a Clear are
                // not visited.
                if (m_current >= m_parent.Count)
                {
                    ret = false;
                }

                return ret;
            }

            #endregion
        }
    }
}
