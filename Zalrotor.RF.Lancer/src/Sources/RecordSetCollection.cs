/*
 * Keeps a bounded store of record sets keyed by increasing ids, guarded by one lock on the
 * dictionary, and maps 1-based acquisition numbers and fast frame positions to record set ids.
 * Producers call BeginRecordSet, which ends a latest set that already holds records and adds a new
 * one, or reuses a latest set that is still empty. Readers treat an empty latest set as not yet
 * complete, so lookups step back one id and counts leave it out. Whether the collection is in fast
 * frame mode is decided on each call from the latest record. m_fastFrameIds records where each
 * fast frame starts; entries are added when a set is ended and pruned when removals leave no set
 * of that frame.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    public class RecordSetCollection : RemotableObject, IRecordSetCollectionInternal
    {
        #region Private Data
        /// <summary>
        /// Last id handed out; GetNextRecordSetId pre-increments it, so the constructor's seed set
        /// gets id 1, and after Clear the next set again gets id 1.
        /// </summary>
        private int m_nextRecordSetId;
        /// <summary>
        /// Maximum number of sets kept; adding one more evicts the oldest, so a capacity of 0 drops
        /// each set as soon as it is added, and a negative value makes the constructor's Dictionary
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        private int m_capacity;
        /// <summary>
        /// Maps a FastFrameID to the record set id its record 0 occupies (set id minus
        /// FastFrameRecordID), written only when a set is ended.
        /// </summary>
        private Dictionary<int, int> m_fastFrameIds = new Dictionary<int, int>();
        private Dictionary<int, PluginsShared.RecordSet> m_recordSets = new Dictionary<int, PluginsShared.RecordSet>();
        /// <summary>
        /// -1 means no set; otherwise the id of the most recently added set, which may still be
        /// empty.
        /// </summary>
        private int m_latestRecordSetId = -1;
        /// <summary>
        /// -1 means no set; otherwise the oldest retained id, moved forward when that set is
        /// removed.
        /// </summary>
        private int m_firstRecordSetId = -1;
        #endregion

        #region Constructor
        public RecordSetCollection(int capacity)
        {
            m_capacity = capacity;
            m_recordSets = new Dictionary<int, PluginsShared.RecordSet>(m_capacity);
            // Seeds an empty set of size 1, so the first BeginRecordSet finds an empty latest set
            // and only resizes it instead of adding another.
            AddRecordSet(String.Empty, 1);
        }
        #endregion

        #region IRecordSetCollection Members
        public int NumRecordSets
        {
            get
            {
                lock(m_recordSets)
                {
                    // Locks taken here are re-entered by the called helpers; Monitor locks are
                    // re-entrant on the same thread, so the nesting does not deadlock.
                    return GetNumberOfNonEmptyRecordsets();
                }
            }
        }

        public int FirstRecordSet
        {
            get
            {
                lock(m_recordSets)
                {
                    return m_firstRecordSetId;
                }
            }
        }

        public int LastRecordSet
        {
            get
            {
                lock(m_recordSets)
                {
                    int lastRecordSet = -1;
                    // Goes through GetLatestRecordSet, so an empty latest set reports the previous
                    // id, or -1 when that id is not stored.
                    IRecordSet recordSet = GetLatestRecordSet();
                    if(recordSet != null)
                    {
                        lastRecordSet = recordSet.ID;
                    }
                    return lastRecordSet;
                }
            }
        }

        /// <summary>
        /// Returns null for an id that was evicted, removed or never issued.
        /// </summary>
        public IRecordSet GetRecordSet(int recordSetNumber)
        {        
            return InternalGetRecordSet(recordSetNumber);
        }
        
        public int GetRecordSetId(int acquisitionId, int fastFrameRecordId, WhichRecordSetId which)
        {
            return InternalGetRecordSetId(acquisitionId, fastFrameRecordId, which);
        }

        /// <summary>
        /// Every output keeps its default (0 or -1) when the id is not stored or its set has no
        /// record yet.
        /// </summary>
        public void GetRecordSetInformation(int recordSetId, out int numberFastFrames,
            out int acquisitionId, out int fastFrameRecordId,
            out int firstRecordSetId, out int lastRecordSetId)
        {
            numberFastFrames = 0;
            acquisitionId = -1;
            fastFrameRecordId = -1;
            firstRecordSetId = -1;
            lastRecordSetId = -1;

            lock(m_recordSets)
            {
                PluginsShared.RecordSet recordSet = InternalGetRecordSet(recordSetId);

                if (recordSet != null)
                {
                    IRecord record = recordSet.GetLatestRecord();

                    if (record != null)
                    {
                        numberFastFrames = record.NumberRecordsInFastFrame;

                        //if this is a fast frame record, extract the fastframe info
                        //otherwise, just return normal info
                        if (numberFastFrames > 0)
                        {
                            //fast frame info must be determined using this record's attributes
                            acquisitionId = record.FastFrameID - GetFirstFastFrameId() + 1;
                            // FastFrameRecordID is 0-based and is returned 1-based; acquisitionId
                            // is counted from the FastFrameID of the oldest retained set, so
                            // evicting that set renumbers acquisitions.
                            fastFrameRecordId = record.FastFrameRecordID + 1;

                            //all fast frame record sets should be closed, so the first fastframe
                            //is just the fast frame record id subtracted from this recordsets id
                            firstRecordSetId = recordSetId - record.FastFrameRecordID;

                            //then, number fast frames is the last fast frame record set
                            lastRecordSetId = firstRecordSetId + numberFastFrames - 1;

                            //then set the first,last in the records to [min, max] record set id
                            firstRecordSetId = Math.Max(firstRecordSetId, m_firstRecordSetId);
                            // Example: set 12 holding record 2 of a 5-frame acquisition gives
                            // first 10 and last 14, then clamped, say to [11, 13] if set 10 was
                            // evicted and 13 is the latest id.
                            lastRecordSetId = Math.Min(lastRecordSetId, m_latestRecordSetId);
                        }
                        else
                        {
                            //if the measurement is not a fast frame measurement, they are the same
                            //as the record set information
                            acquisitionId = recordSetId - m_firstRecordSetId + 1;
                            // Example: with the oldest retained id 5, set 7 is acquisition 3 and
                            // is its own first and last set.
                            fastFrameRecordId = -1;
                            firstRecordSetId = recordSetId;
                            lastRecordSetId = recordSetId;
                        }
                    }
                }
            }
        }

        public IRecordSet GetLatestRecordSet()
        {
            lock(m_recordSets)
            {
                IRecordSet recordSet = GetRecordSet(m_latestRecordSetId);

                //hook for lancer.  we have to return the second to last non-empty recordSet
                if (recordSet != null && recordSet.NumRecords == 0)
                {
                    // Steps back only one id; the result is null when that id is not stored, and
                    // it may itself be empty.
                    recordSet = GetRecordSet(m_latestRecordSetId - 1);
                }
                return recordSet;
            }
        }

        public int NumberAcquisitions
        {
            get
            {
                lock (m_recordSets)
                {
                    int number = 0;
                    if (FastFrame)
                    {
                        // Counts registered fast frame ids, and only ended sets register, so the
                        // frame still being filled is not counted until it ends.
                        number = m_fastFrameIds.Count;
                    }
                    else
                    {
                        // Counts stored entries, so it never exceeds capacity and ids lost to
                        // eviction are not counted.
                        number = m_recordSets.Count;

                        // the latest record set may not be complete (by the time we get here), so
                        // hence minus one in that situation
                        PluginsShared.RecordSet recordSet = InternalGetLatestRecordSet();
                        if (recordSet != null && recordSet.NumRecords == 0)
                        {
                            number--;
                        }
                    }
                    return number;
                }
            }
        }
        
        public int NumberFastFrames
        {
            get
            {
                lock (m_recordSets)
                {
                    int number = 0;
                    IRecordSet recordSet = GetLatestRecordSet();

                    if (recordSet != null)
                    {
                        IRecord record = recordSet.GetLatestRecord();
                        if (record != null)
                        {
                            // Taken from the latest non-empty set's latest record; 0 when no such
                            // set or record exists.
                            number = record.NumberRecordsInFastFrame;
                        }
                    }
                    return number;
                }
            }
        }
        #endregion

        #region IRecordSetCollection2 members
        public virtual void Clear()
        {
            lock (m_recordSets)
            {
                ClearRecordSetCollection();
                // Unlike the constructor no seed set is added, so the next BeginRecordSet takes
                // the no-sets branch and adds id 1.
                m_nextRecordSetId = 0;
                m_latestRecordSetId = -1;
                m_firstRecordSetId = -1;
                m_fastFrameIds.Clear();
            }
        }
        #endregion
        #region IRecordSetCollection2 members
        public IRecordSet BeginRecordSet(int size, String measId)
        {
            return InternalBeginRecordSet(size, measId);
        }

        public void EndRecordSet(int recordSetId)
        {
            InternalEndRecordSet(recordSetId);
        }
        #endregion

        #region Public Methods
        public override void Dispose()
        {
            // Disposes the sets but leaves ids and fast frame entries as they were.
            base.Dispose();
            lock (m_recordSets)
            {
                ClearRecordSetCollection();
            }
        }
        #endregion

        #region Private Methods
        private void ClearRecordSetCollection()
        {
            // Each stored set is disposed before the dictionary is emptied; null values are
            // skipped.
            foreach (KeyValuePair<int, PluginsShared.RecordSet> kvp in m_recordSets)
            {
                if (kvp.Value != null)
                {
                    kvp.Value.Dispose();
                }
            }
            m_recordSets.Clear();
        }

        /// <summary>
        /// Returns null when the next id is already stored, which can only happen after the id
        /// counter wraps back to 0.
        /// </summary>
        private PluginsShared.RecordSet AddRecordSet(String measurementId, int size)
        {
            PluginsShared.RecordSet recordSet = null;
            lock (m_recordSets)
            {
                int newRecordSetId = GetNextRecordSetId();
                if (m_recordSets.ContainsKey(newRecordSetId))
                {
                    return recordSet;
                }

                recordSet = new PluginsShared.RecordSet();
                recordSet.ID = newRecordSetId;
                recordSet.MeasurementId = measurementId;
                recordSet.Size = size;
                m_recordSets.Add(newRecordSetId, recordSet);
                if (m_firstRecordSetId < 0)
                {
                    m_firstRecordSetId = newRecordSetId;
                }

                m_latestRecordSetId = newRecordSetId;

                // Example: capacity 3 with ids 1 to 3 stored, adding 4 gives 4 entries, so id 1 is
                // removed and the oldest id becomes 2.
                if (m_recordSets.Count > m_capacity)
                {
                    // remove oldest record set
                    RemoveRecordSet(m_firstRecordSetId);
                }
            }
            return recordSet;
        }

        /// <summary>
        /// Returns false for an empty collection, a negative id or an id that is not stored.
        /// </summary>
        protected bool RemoveRecordSet(int recordSetID)
        {
            bool removed = false;
            lock (m_recordSets)
            {
                if (GetNumberOfRecordSets() < 1 || recordSetID < 0)
                {
                    return false;
                }

                if (m_recordSets.ContainsKey(recordSetID))
                {
                    removed = true;
                    int fastFrameRecordId = -1;
                    int numFastFrames = 0;
                    int fastFrameId = -1;
                    PluginsShared.RecordSet recordSet = m_recordSets[recordSetID];
                    if (recordSet != null)
                    {
                        // remove the record
                        IRecord record = recordSet.GetLatestRecord();
                        if (record != null)
                        {
                            fastFrameRecordId = record.FastFrameRecordID;
                            numFastFrames = record.NumberRecordsInFastFrame;
                            fastFrameId = record.FastFrameID;
                        }
                        recordSet.Dispose();
                        m_recordSets.Remove(recordSetID);
                    }

                    // update the fast frame ids
                    if (fastFrameRecordId >= 0)
                    {
                        FastFrameRecordRemoved(recordSetID, fastFrameRecordId, numFastFrames, fastFrameId);
                    }

                    if (m_firstRecordSetId == recordSetID)
                    {
                        // search for the new first record set id
                        m_firstRecordSetId = -1;
                        // Ids may have gaps, so the scan moves up to the next stored id and leaves
                        // -1 if none is stored up to the latest id.
                        for (int i = recordSetID + 1; i <= m_latestRecordSetId; i++)
                        {
                            if (m_recordSets.ContainsKey(i))
                            {
                                m_firstRecordSetId = i;
                                break;
                            }
                        }
                    }
                    else if (m_latestRecordSetId == recordSetID)
                    {
                        // search for the new latest record set id
                        m_latestRecordSetId = -1;
                        // Same scan downward toward the oldest id, leaving -1 when nothing below
                        // is stored.
                        for (int i = recordSetID - 1; i >= m_firstRecordSetId; i--)
                        {
                            if (m_recordSets.ContainsKey(i))
                            {
                                m_latestRecordSetId = i;
                                break;
                            }
                        }
                    }
                }
            }
            return removed;
        }

        /// <summary>
        /// Returns the set even when it is empty; null only when the id is absent.
        /// </summary>
        public PluginsShared.RecordSet InternalGetRecordSet(int recordSetNumber)
        {
            lock (m_recordSets)
            {
                PluginsShared.RecordSet recordSet = null;
                if (m_recordSets.ContainsKey(recordSetNumber))
                {
                    recordSet = m_recordSets[recordSetNumber];
                }
                return recordSet;
            }
        }

        private int InternalGetRecordSetId(int acquisitionId, int fastFrameRecordId,  WhichRecordSetId which)
        {            
            lock (m_recordSets)
            {
                int recordSetId = -1;
                // The mode is read at call time from the latest non-empty set, so it can change as
                // new sets arrive.
                if (FastFrame)
                {
                    recordSetId = InternalGetRecordSetIdFastFrame(acquisitionId, fastFrameRecordId, which);
                }
                else
                {
                    recordSetId = InternalGetRecordSetIdNotFastFrame(acquisitionId);
                }
                return recordSetId;
            }
        }

        private int InternalGetRecordSetIdFastFrame(int acquisitionId, int fastFrameRecordId, WhichRecordSetId which)
        {
            int recordSetId = -1;
            
            // Example: if the oldest set's FastFrameID is 40, acquisition 3 is fast frame 42; if
            // that frame starts at set 20, record 2 (1-based) maps to set 21.
            int fastFrameId = acquisitionId - 1 + GetFirstFastFrameId();
            
            if (m_fastFrameIds.ContainsKey(fastFrameId))
            {
                recordSetId = m_fastFrameIds[fastFrameId] + fastFrameRecordId - 1;
                // verify the record actually exists (it hasn't been deleted)
                IRecordSet rs = InternalGetRecordSet(recordSetId);
                // When the target set is missing or empty, EarliestValid scans down to the oldest
                // id and LatestValid scans up to the latest id; if neither finds a non-empty set,
                // or another option is passed, the computed id is returned unchanged.
                if (rs == null || rs.NumRecords == 0)
                {
                    switch (which)
                    {
                        case WhichRecordSetId.EarliestValid:
                            for (int i = recordSetId; i >= m_firstRecordSetId; --i)
                            {
                                rs = InternalGetRecordSet(i);
                                if (rs != null && rs.NumRecords != 0)
                                {
                                    recordSetId = i;
                                    break;
                                }
                            }
                            break;
                        case WhichRecordSetId.LatestValid:
                            for (int i = recordSetId; i <= m_latestRecordSetId; ++i)
                            {
                                rs = InternalGetRecordSet(i);
                                if (rs != null && rs.NumRecords != 0)
                                {
                                    recordSetId = i;
                                    break;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            // -1 when the fast frame id was never registered or was pruned.
            return recordSetId;
        }
        private int InternalGetRecordSetIdNotFastFrame(int acquisitionId)
        {
            // The result is not checked against the stored ids; GetRecordSet returns null for one
            // that is absent.
            return acquisitionId  - 1 + m_firstRecordSetId;
        }

        /// <summary>
        /// True when the latest non-empty set's latest record has a FastFrameID of 0 or more; false
        /// when there is no such record.
        /// </summary>
        private bool FastFrame
        {
            get
            {
                bool fastFrame = false;
                IRecordSet recordSet = GetLatestRecordSet();
                if (recordSet != null)
                {
                    IRecord record = recordSet.GetLatestRecord();
                    if (record != null)
                    {
                        fastFrame = (record.FastFrameID >= 0);
                    }
                }
                return fastFrame;
            }
        }

        /// <summary>
        /// Unlike GetLatestRecordSet, this returns the latest set even when it holds no records.
        /// </summary>
        private PluginsShared.RecordSet InternalGetLatestRecordSet()
        {
            lock (m_recordSets)
            {
                PluginsShared.RecordSet recordSet = null;
                if (m_recordSets.ContainsKey(m_latestRecordSetId))
                {
                    recordSet = m_recordSets[m_latestRecordSetId];
                }
                return recordSet;
            }
        }

        protected PluginsShared.RecordSet InternalBeginRecordSet(int recordSetSize, string measId)
        {
            lock (m_recordSets)
            {
                // Three cases: a latest set with records is ended and a new one added; an empty
                // latest set is reused with only its Size changed, keeping its old measurement id;
                // no latest set at all means a new one is added.
                PluginsShared.RecordSet recordSet = InternalGetLatestRecordSet();
                if (recordSet != null)
                {
                    if (recordSet.NumRecords > 0)
                    {
                        // latest record set is full
                        InternalEndRecordSet(recordSet.ID);
                        recordSet = AddRecordSet(measId, recordSetSize);
                    }
                    else
                    {
                        // latest record set is empty
                        recordSet.Size = recordSetSize;
                    }
                }
                else
                {
                    // no record sets have been added yet
                    recordSet = AddRecordSet(measId, recordSetSize);
                }
                // returns null if the record could not be started
                // (i.e. the record set id has already been used)
                return recordSet;
            }
        }

        /// <summary>
        /// Does nothing for a missing or empty set; otherwise Size is shrunk to the records
        /// actually held.
        /// </summary>
        protected void InternalEndRecordSet(int recordSetNumber)
        {
            lock (m_recordSets)
            {
                PluginsShared.RecordSet recordSet = InternalGetRecordSet(recordSetNumber);
                if (recordSet != null && recordSet.NumRecords > 0)
                {
                    recordSet.Size = recordSet.NumRecords;
                    IRecord record = recordSet.GetLatestRecord();
                    if (record != null && record.FastFrameID >= 0)
                    {
                        // Ending the same set again is harmless, because FirstFastFrameRecordAdded
                        // keeps the first mapping it saw for a fast frame id.
                        FirstFastFrameRecordAdded(recordSet.ID, record.FastFrameID, record.FastFrameRecordID);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the next record set id (starts at 0 after the max value is reached)
        /// </summary>
        /// <returns>id</returns>
        private int GetNextRecordSetId()
        {
            // In C#'s default unchecked context int.MaxValue + 1 wraps to int.MinValue, which is
            // reset here to 0; 0 is otherwise never issued.
            if (++m_nextRecordSetId < 0)
            {
                m_nextRecordSetId = 0;
            }
            return m_nextRecordSetId;
        }

        /// <summary>
        /// Returns the number of record sets
        /// </summary>
        private int GetNumberOfRecordSets()
        {
            return m_recordSets.Count;
        }

        /// <summary>
        /// Returns the number of record sets that actually contain data
        /// Sometimes the latest recordset does not, and we don't want to count it.
        /// </summary>
        private int GetNumberOfNonEmptyRecordsets()
        {
            int numSets = 0;
            IRecordSet latest = GetLatestRecordSet();
            if (latest != null)
            {
                IRecordSet first = GetRecordSet(FirstRecordSet);
                if (first != null)
                {
                    // Counts the whole id span including gaps, e.g. oldest 3 and latest non-empty
                    // 7 gives 5; it is 0 when the oldest id has no stored set.
                    numSets = latest.ID - first.ID + 1;
                }
            }
            return numSets;
        }

        /// <summary>
        /// Called when a fastframe record set is ended
        /// </summary>
        private void FirstFastFrameRecordAdded(int recordSetId, int fastFrameId, int fastFrameRecordId)
        {
            lock (m_recordSets)
            {
                if (!m_fastFrameIds.ContainsKey(fastFrameId))
                {
                    // Example: set 23 holding FastFrameRecordID 3 registers 20 as the frame's
                    // start.
                    m_fastFrameIds.Add(fastFrameId, recordSetId - fastFrameRecordId);
                }
            }
        }

        /// <summary>
        /// Returns the fast frame id of the first record set.
        /// </summary>
        private int GetFirstFastFrameId()
        {
            // -1 when the oldest set is absent or has no record yet.
            int firstId = -1;
            IRecordSet firstRecordSet = GetRecordSet(m_firstRecordSetId);
            if (firstRecordSet != null)
            {
                IRecord record = firstRecordSet.GetLatestRecord();
                if (record != null)
                {
                    firstId = record.FastFrameID;
                }
            }
            return firstId;
        }

        private void FastFrameRecordRemoved(int recordSetId, int fastFrameRecordId, int numFastFrames, int fastFrameId)
        {
            lock (m_recordSets)
            {                
                // first search all record sets to see if there is a record that 
                // has the fastframeid is still in record list
                bool isFastFrameIdInList = false;
                // Scans the ids the frame occupied, e.g. removed set 21 with record id 1 in a
                // 5-frame acquisition scans 20 to 24.
                for (int i = recordSetId - fastFrameRecordId; i < 
                    recordSetId - fastFrameRecordId + numFastFrames; i++)
                {
                    if (m_recordSets.ContainsKey(i))
                    {
                        PluginsShared.RecordSet recordSet = m_recordSets[i];
                        if (recordSet != null)
                        {
                            IRecord record = recordSet.GetLatestRecord();
                            if (record != null && record.FastFrameID == fastFrameId)
                            {
                                isFastFrameIdInList = true;
                                break;
                            }
                        }
                    }
                }

                // The entry is dropped only when no remaining set in that range still carries the
                // same FastFrameID.
                if (!isFastFrameIdInList && m_fastFrameIds.ContainsKey(fastFrameId))
                {
                    m_fastFrameIds.Remove(fastFrameId);
                }                
            }
        }
        #endregion
    }
}
