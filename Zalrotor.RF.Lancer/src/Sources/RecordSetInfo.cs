/*
 * Describes one record set: its ID, its start location in the cache file, its total occupied size,
 * and its records in the order they were added. CreateAndAddRecordInfo appends a record and adds
 * its size to the total. Lookups by record ID scan the list in order.
 */
using System;
using System.Runtime.InteropServices; // for DLL import
using System.Windows.Forms;

using System.Collections;



namespace Zalrotor.RF.Lancer.Sources
{
	internal class RecordSetInfo : IDisposable 
	{
		public int			m_recordSetID;
		public long			m_startLocation;
		/// <summary>
		/// Sum of the sizes added. RecordSetCollectionInfo lowers it when it drops records from the
		/// front.
		/// </summary>
		public long			m_occupiedSize;

		ArrayList			m_arrayList;

		public RecordSetInfo(int recordSetID, long startLocation)
		{
			m_arrayList = new ArrayList();
			m_recordSetID = recordSetID;
			m_startLocation = startLocation;
		}

		public void Dispose()
		{
		}

		public RecordInfo CreateAndAddRecordInfo(int recordID, long location, long size)
		{
			RecordInfo recordInfo = new RecordInfo(m_recordSetID, recordID, location, size);
			m_arrayList.Add(recordInfo);
			m_occupiedSize += size;
			return recordInfo;
		}
		
		//search
		public RecordInfo IsInCache(int recordID)
		{
			// A linear scan that returns the first record with a matching ID.
			foreach (RecordInfo ri in m_arrayList)
			{
				if (ri.m_recordID == recordID)
				{
					return ri;
				}
			}
			return null;		
		}

		public RecordInfo GetLatestRecordInfo()
		{
			// Throws ArgumentOutOfRangeException when the set has no records, because the index
			// becomes -1.
			return (RecordInfo)m_arrayList[m_arrayList.Count - 1];
		}

		public RecordInfo GetRecordInfoByIndex(int index)
		{
			// Out-of-range indexes return null instead of throwing, which lets callers probe past
			// the end.
			if (index < 0)
			{
				return null;
			}
			if (index >= m_arrayList.Count)
			{
				return null;
			}
			return (RecordInfo)m_arrayList[index];
		}

		public int Count
		{
			get {return m_arrayList.Count;}
		}
	}
}
