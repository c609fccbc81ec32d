/*
 * Manages space in a fixed-size cache file that is used as a ring. New records are placed at
 * m_locationForNext, which wraps past the end of the file. Space is reclaimed by evicting the
 * oldest record sets from the circular buffer, which advances m_oldestLocation by their sizes.
 * Callers look up sets and records with IsInCache, call CreateRoomForSize before
 * CreateAndAddRecordInfo so the new size fits, and receive the IDs of the evicted sets so they can
 * act on them.
 */
using System;
using System.Runtime.InteropServices; // for DLL import
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.Sources
{
	internal class RecordSetCollectionInfo : IDisposable 
	{
		
		/// <summary>
		/// Every allocation and every eviction changes occupied and free space by the same amount
		/// in opposite directions, so their sum stays equal to m_fileSize.
		/// </summary>
		long				m_occupiedSize;
		long				m_freeSize;
		/// <summary>
		/// Wraps by subtracting the file size once: with a file size of 1000, a position of 900
		/// plus 250 becomes 150.
		/// </summary>
		long				m_locationForNext;
		/// <summary>
		/// Start of the oldest data still held. It advances by each evicted size and wraps the same
		/// way.
		/// </summary>
		long				m_oldestLocation;
		long				m_fileSize;
		public RecordSetInfoCircularBuffer m_circularBuffer;

		public RecordSetCollectionInfo(int capacity, long fileSize)
		{
			m_circularBuffer = new RecordSetInfoCircularBuffer(capacity);
			m_fileSize = fileSize;
			m_freeSize = fileSize;
		}

		public void Dispose()
		{
		}

		public long FreeSize
		{
			get {return m_freeSize;}
		}

		//search
		public RecordInfo IsInCache(int recordSetID, int recordID)
		{
			RecordSetInfo recordSetInfo = IsInCache(recordSetID);
			if (recordSetInfo == null)
			{
				return null;
			}
			return recordSetInfo.IsInCache(recordID);
		}
		
		//search
		public RecordSetInfo IsInCache(int recordSetID)
		{
			return m_circularBuffer.GetItemById(recordSetID);
		}

		//add if not found
		public RecordSetInfo CreateAndAddRecordSetInfo(ref RecordSetInfo removedRecordSetInfo, int recordSetID)
		{
			RecordSetInfo recordSetInfo = IsInCache(recordSetID);
			if (recordSetInfo == null)
			{
				// A new set begins where the next record will be written.
				recordSetInfo = new RecordSetInfo(recordSetID, m_locationForNext);
				// When the buffer is full, Add pushes out the oldest set and its space is released
				// here. If the set already exists, removedRecordSetInfo is left as the caller
				// passed it.
				removedRecordSetInfo = m_circularBuffer.Add(recordSetInfo);
			    if(removedRecordSetInfo!=null)
			    {
                    long occupiedSize = removedRecordSetInfo.m_occupiedSize;
				    m_occupiedSize -= occupiedSize;
				    m_freeSize += occupiedSize;
				    m_oldestLocation += occupiedSize;
				    if (m_oldestLocation >= m_fileSize)
				    {
					    m_oldestLocation -= m_fileSize;
				    }
			    }
			}
			return recordSetInfo;
		}

		public RecordSetInfo GetLatestRecordSetInfo()
		{
			return m_circularBuffer.GetLatestItem();
		}

		/// <summary>
		/// Sums set sizes from the oldest set forward until extraSize is covered. For sizes 100,
		/// 300 and 50 and a need of 350, the running total reaches 400 after two sets, so it
		/// returns 2. It throws if all sets together are not enough.
		/// </summary>
		public int GetNofRecordSetsForExtraSize(long extraSize)
		{
			long freeSize = 0;
			int recordSetIndex = 0;
			while (freeSize < extraSize)
			{
				RecordSetInfo recordSetInfo = m_circularBuffer.GetItem(recordSetIndex);
				if (recordSetInfo == null)
				{
					throw new ApplicationException("Error: Too large data bo be allocated in the cache file");
				}
				freeSize += recordSetInfo.m_occupiedSize;
				recordSetIndex++;
			}
			return recordSetIndex;
		}

		/// <summary>
		/// Counts sets the same way. If the last set the count reaches has recordSetIDtoKeep, that
		/// set is not counted and is handed back through recordSetInfoToKeep.
		/// </summary>
		public int GetNofRecordSetsForExtraSize(ref RecordSetInfo recordSetInfoToKeep, int recordSetIDtoKeep, long extraSize)
		{
		
			recordSetInfoToKeep = null;
			long freeSize = 0;
			int recordSetIndex = 0;
			RecordSetInfo recordSetInfo = null;
			while (freeSize < extraSize)
			{
				recordSetInfo = m_circularBuffer.GetItem(recordSetIndex);
				if (recordSetInfo == null)
				{
					throw new ApplicationException("Error: Too large data bo be allocated in the cache file");
				}
				freeSize += recordSetInfo.m_occupiedSize;
				recordSetIndex++;
			}
			// current recordSetInfo was found and keep it
			if (recordSetInfo.m_recordSetID == recordSetIDtoKeep)
			{
				recordSetIndex--;
				recordSetInfoToKeep = recordSetInfo;
			}
			return recordSetIndex;
		}

		public RecordSetInfo RemoveOldestRecordSetInfo()
		{
			return m_circularBuffer.RemoveOldest();
		}

		/// <summary>
		/// Returns null when the free space already covers size. Otherwise it evicts exactly the
		/// counted oldest sets and returns their IDs in eviction order.
		/// </summary>
		public int[] CreateRoomForSize(long size)
		{

			if (size <= m_freeSize)
			{
				return null;
			}
			int recordSetIndex = GetNofRecordSetsForExtraSize(size - m_freeSize);
			// return array of deleted record IDs
			int[] recordSetIDArray = new int[recordSetIndex];
			for (int i = 0; i < recordSetIndex; i++)
			{
				RecordSetInfo recordSetInfo = RemoveOldestRecordSetInfo();
				recordSetIDArray[i] = recordSetInfo.m_recordSetID;
				long occupiedSize = recordSetInfo.m_occupiedSize;
				m_occupiedSize -= occupiedSize;
				m_freeSize += occupiedSize;
				m_oldestLocation += occupiedSize;
				if (m_oldestLocation >= m_fileSize)
				{
					m_oldestLocation -= m_fileSize;
				}
			}
			return recordSetIDArray;
		}

		//remove oldest RecordSets, if needed, and the records that have to be deleted inorder to keep enough room for size
		//keeping the RecordSet that exist in recordSetIDtoKeep recordset
		public int[] CreateRoomForSize(int recordSetIDtoKeep, long size)
		{

			if (size <= m_freeSize)
			{
				return null;
			}

			RecordSetInfo recordSetInfoToKeep = null;

			// find the number of recordsets that should be deleted
			int recordSetIndex = GetNofRecordSetsForExtraSize(ref recordSetInfoToKeep, recordSetIDtoKeep, size - m_freeSize);

			// return array of deleted record IDs
			int[] recordSetIDArray;
			// No array is allocated when nothing needs evicting, so the caller can get null here
			// even after the early return is passed.
			if (recordSetIndex == 0)
			{
				recordSetIDArray = null;
			}
			else
			{
				recordSetIDArray = new int[recordSetIndex];
			}
			for (int i = 0; i < recordSetIndex; i++)
			{
				RecordSetInfo recordSetInfo = RemoveOldestRecordSetInfo();
				recordSetIDArray[i] = recordSetInfo.m_recordSetID;
				long occupiedSize = recordSetInfo.m_occupiedSize;
				m_occupiedSize -= occupiedSize;
				m_freeSize += occupiedSize;
				m_oldestLocation += occupiedSize;
				if (m_oldestLocation >= m_fileSize)
				{
					m_oldestLocation -= m_fileSize;
				}
			}
			// we have to delete the record from the current recordset becuase there is not enough room left
			if (m_freeSize < size && recordSetInfoToKeep != null)
			{
				for (int i = 0; i < recordSetInfoToKeep.Count; i++)
				{
					RecordInfo recordInfo = recordSetInfoToKeep.GetRecordInfoByIndex(i);
					long occupiedSize = recordInfo.m_occupiedSize;
					if (occupiedSize > 0)
					{
						m_occupiedSize -= occupiedSize;
						m_freeSize += occupiedSize;
						m_oldestLocation += occupiedSize;
						if (m_oldestLocation >= m_fileSize)
						{
							m_oldestLocation -= m_fileSize;
						}
						recordSetInfoToKeep.m_occupiedSize -= occupiedSize;
						// The set now starts just after the released record, wrapping past the end
						// of the file like the other locations.
						recordSetInfoToKeep.m_startLocation += occupiedSize;
						if (recordSetInfoToKeep.m_startLocation >= m_fileSize)
						{
							recordSetInfoToKeep.m_startLocation -= m_fileSize;
						}

					}
					recordInfo.m_physicalFileStatus = PhysicalFileStatus.NotWritten;
					recordInfo.m_occupiedSize = 0;
					if (m_freeSize >= size)
					{
						break;
					}
				}
				if (m_freeSize < size)
				{
					throw new ApplicationException("Error: Too large data bo be allocated in the cache file");
				}
			}

			return recordSetIDArray;
		}

		/// <summary>
		/// Places the record at m_locationForNext and then advances that location by size. Free
		/// space is not checked here, so CreateRoomForSize is expected to have made room first.
		/// </summary>
		public RecordInfo CreateAndAddRecordInfo(RecordSetInfo recordSetInfo, int recordID, long size)
		{
			RecordInfo recordInfo = recordSetInfo.CreateAndAddRecordInfo(recordID, m_locationForNext, size);
			m_locationForNext += size;
			if (m_locationForNext >= m_fileSize)
			{
				m_locationForNext -= m_fileSize;
			}
			
			m_occupiedSize += size;
			m_freeSize -= size;
			return recordInfo;
		}
	}
}
