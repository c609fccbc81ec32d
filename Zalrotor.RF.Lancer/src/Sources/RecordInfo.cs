/*
 * Describes where one record sits in the cache file: its record set, its ID, its byte location and
 * its size, plus a write status that starts as NotWritten.
 */
using System;
using System.Runtime.InteropServices; // for DLL import
using System.Windows.Forms;




namespace Zalrotor.RF.Lancer.Sources
{
	//--RecordInfo
	//record and its associated members.

	internal class RecordInfo : IDisposable 
	{
		public int			m_recordSetID;
		public int			m_recordID;
		public long			m_location;
		/// <summary>
		/// RecordSetCollectionInfo sets this to 0 when it drops the record's space from a kept
		/// record set.
		/// </summary>
		public long			m_occupiedSize;
		public PhysicalFileStatus m_physicalFileStatus; 

		public RecordInfo(int recordSetID, int recordID, long location, long size)
		{
			m_recordSetID = recordSetID;
			m_recordID = recordID;
			m_location = location;
			m_occupiedSize = size;
			m_physicalFileStatus = PhysicalFileStatus.NotWritten;
		}

		public void Dispose()
		{
		}
	}
}
