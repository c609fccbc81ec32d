/*
 * A fixed-capacity ring of RecordSetInfo in insertion order, paired with a Dictionary keyed by
 * record set ID for direct lookup. oldestInternal and latestInternal index the two ends of the
 * ring, and logical index 0 is the oldest item. When the ring is full, Add overwrites the oldest
 * slot and returns the item it displaced. RemoveOldest takes items from the front. Both update the
 * dictionary so that lookups follow the array.
 */
using System.Collections.Generic;

namespace Zalrotor.RF.Lancer.Sources
{
    class RecordSetInfoCircularBuffer
    {
        int					capacity;
		int					oldestInternal;
		/// <summary>
		/// Starts at -1 so the first Add advances it to slot 0.
		/// </summary>
		int					latestInternal = -1;
        int					m_count;
        Dictionary<int, RecordSetInfo> m_hash;
        RecordSetInfo[]    m_array;

        public RecordSetInfoCircularBuffer(int capacity)
        {
            this.capacity = capacity;
            m_array = new RecordSetInfo[capacity];
            m_hash = new Dictionary<int,RecordSetInfo>(capacity);
        }

        //adds an item to the CircularBufferand returns the removed item
        //if the CircularBuffer is filled (Count==capacity) the oldest will be removed
        public RecordSetInfo Add(RecordSetInfo item)
        {
            RecordSetInfo oldest = null;

            // The full case: the new item takes the oldest slot, which becomes the latest, and
            // oldest moves on by one. With capacity 3 and oldest at 0, the new item goes to slot 0
            // and oldest becomes 1.
            if (m_count == capacity)
            {
                oldest = m_array[oldestInternal];
                latestInternal = oldestInternal;
                oldestInternal++;
                if( oldestInternal == capacity )
                {
                        oldestInternal = 0;
                }

                m_array[latestInternal] = item;

                if(m_hash.ContainsKey(oldest.m_recordSetID))
                {
                    m_hash.Remove(oldest.m_recordSetID);
                }

                // If another item with this ID is already in the dictionary, the dictionary keeps
                // the earlier item while the array holds both.
                if (!m_hash.ContainsKey(item.m_recordSetID))
                {
                    m_hash.Add(item.m_recordSetID, item);
                }
                
            }
			else
            {
                // The not-full case advances latest with wrap-around and grows the count; oldest
                // does not move.
                latestInternal++;
                if( latestInternal == capacity )
                {
                        latestInternal = 0;
                }

                m_array[latestInternal] = item;

                if (!m_hash.ContainsKey(item.m_recordSetID))
                {
                    m_hash.Add(item.m_recordSetID, item);
                }
                m_count++;
            }

            return oldest;
        }

        //removes the oldest RecordSetInfo
        public RecordSetInfo RemoveOldest()
        {
            if (m_count == 0)
            {
                return null;
            }
            RecordSetInfo removedInfo = m_array[oldestInternal];
            m_count--;
            if(m_hash.ContainsKey(removedInfo.m_recordSetID))
            {
                m_hash.Remove(removedInfo.m_recordSetID);
            }
            // Emptying the ring resets both ends, so the next Add lands at slot 0 again.
            if (m_count == 0)
            {
                oldestInternal = 0;
                latestInternal = -1;
            }
			else
            {
                oldestInternal++;
                if( oldestInternal == capacity )
                {
                        oldestInternal = 0;
                }
            }
            return removedInfo;
        }

        public RecordSetInfo GetItemById(int recordsetId)
        {
            RecordSetInfo item = null;

            if (m_hash.ContainsKey(recordsetId))
            {
                item = m_hash[recordsetId];
            }
            return item;
        }


        //index is in the range [0 Counter-1]. oldest item has 0 index
        public RecordSetInfo GetItem(int index)
        {
            int minIndex = 0;
            // When the ring is empty, maxIndex is -1, so every index fails the range check.
            int maxIndex = this.m_count -1;;
			if(index<minIndex)
				return null;
			if(index > maxIndex)
				return null;
            if (m_count == 0)
            {
                return null;
            }
			// Maps a logical index to an array slot: with capacity 5 and oldest at 3, index 3
			// becomes 6 and then wraps to slot 1.
			int newIndex = index+oldestInternal;
			if(newIndex>=capacity)
			{
				newIndex-=capacity;				
			}


            return m_array[newIndex];
        }

        public RecordSetInfo GetLatestItem()
        {
            if (m_count == 0)
            {
                return null;
            }

            return m_array[latestInternal];
        }

        public RecordSetInfo GetOldestItem()
        {
            if (m_count == 0)
            {
                return null;
            }

            return m_array[oldestInternal];
        }

        public int Count
        {
            get { return m_count; }
        }


    }
}
