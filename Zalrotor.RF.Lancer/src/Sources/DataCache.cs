/*
 * Keeps numbered records of 32-bit samples in a fixed-size ring, backed either by a preallocated
 * cache file or by an in-memory int array of the same length, and tracks where each record sits
 * through a RecordSetCollectionInfo. Initialize must run first: it creates the file, sets the
 * shared s_fileSize, allocates the transfer and read buffers and opens a writer and a reader. A
 * write is PrepareWrite, then one WriteData per filled chunk, then CloseWrite. PrepareWrite
 * reserves space, evicting older record sets and reporting their IDs to the remove delegate, and
 * hands out the transfer buffer. ReadData copies a record back through the read buffer, and the
 * static SetupCacheFile prepares the file on disk beforehand.
 */
using System;
using System.Threading;
using System.IO;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Shared.Database;

namespace Zalrotor.RF.Lancer.Sources
{
	/// <summary>
	/// Thrown by ReadData when the IDs are not in the cache or, in file mode, when the record is
	/// not completed on disk.
	/// </summary>
	public class DataCacheIDException : System.ApplicationException
	{
		public DataCacheIDException(string message):base(message)
		{
		}
	}

	public partial class DataCache : IDataCache, IDisposable
	{
		/// <summary>
		/// Sizes here count 32-bit ints, not bytes: the default ring holds 1073741824 ints, so the
		/// file on disk is four times that in bytes.
		/// </summary>
		public const long DataCacheFileSize = 1073741824L;
		public const long InMemFileSize		= 10485760L;
		/// <summary>
		/// Default transfer buffer of 0x400000 (4194304) ints. PrepareWrite splits larger records
		/// into chunks of this many ints, and WriteData refuses a chunk longer than the buffer.
		/// </summary>
		public const int DefaultTransferBufferSize = 0x400000;
		/// <summary>
		/// Default read buffer of 0x200000 (2097152) ints; a single ReadData returns at most this
		/// many values.
		/// </summary>
		public const int DefaultReadBufferSize = 0x200000;
		private const int DefaultMaxNofRecordSets = 0x10000;

		/// <summary>
		/// Ring length in ints. It is static, so every instance shares it. Initialize replaces it
		/// with the size the file really got, and the Initialize overloads taking fileSize
		/// overwrite it for all instances and for CheckCachefile.
		/// </summary>
		private static long s_fileSize = DataCacheFileSize;

		private bool isInitialized = false;
		private bool isDisposed = false;

		private RemoveRecordSetsDelegate m_removeRecordSetsDelegate;
		RecordSetCollectionInfo m_recordSetCollectionInfo;
		/// <summary>
		/// Shared buffer handed out by PrepareWrite; callers fill it from index 0 before each
		/// WriteData.
		/// </summary>
		private int[] m_transferBuffer;
		/// <summary>
		/// Handed to callers as the output of every ReadData, so each read overwrites the previous
		/// result.
		/// </summary>
		private int[] m_readBuffer;
		/// <summary>
		/// Backing array for InMemoryCache mode, allocated by ConfigureDataCache.
		/// </summary>
		private int[] m_file;
		private int m_maxNumberOfRecordSets;

		/// <summary>
		/// Record chosen by the last PrepareWrite; WriteData and CloseWrite accept only this
		/// record's IDs.
		/// </summary>
		private RecordInfo m_latestRecordInfo;
		private DataCacheMode m_mode;
		/// <summary>
		/// Chunk count from the last PrepareWrite; WriteData and ReadData branch on whether it is
		/// 1.
		/// </summary>
		private int m_NofTransfers;
		/// <summary>
		/// Offset given to the last WriteData, used by ReadData to map record offsets into the
		/// transfer buffer.
		/// </summary>
		private long m_writeOffset;

		FileWriterUnsafeInt32Array	m_fw;
		FileReaderUnsafeInt32Array	m_fr;
		private string				m_cacheFileName;

		/// <summary>
		/// When set, PrepareWrite makes room across the whole ring for each new record, and
		/// WriteData skips the file for single-transfer records.
		/// </summary>
		private bool m_disableHistory = false;

		public IFileDiskCache DiskCache;

		/// <summary>
		/// Out-parameter form of PrepareWrite; the returned buffer is the shared transfer buffer.
		/// </summary>
		public void PrepareWrite(int recordSetID, int recordID, long requestedSize, out int[] xfrBuffer, out int numberOfTransfersRequired)
		{
			xfrBuffer = null;
			numberOfTransfersRequired = PrepareWrite(ref xfrBuffer, recordSetID, recordID, requestedSize);
		}

		/// <summary>
		/// Only the stored flag changes here; it takes effect at the next PrepareWrite or
		/// WriteData.
		/// </summary>
		public bool DisableHistory
		{
			get
			{
				return m_disableHistory;
			}

			set
			{
				if(m_disableHistory != value)
				{
					m_disableHistory = value;
				}
			}
		}

		/// <summary>
		/// Out-parameter form of ReadData. StartIndex and requestedCount are in ints, and the
		/// returned count may be smaller than requested.
		/// </summary>
		public uint ReadData(int recordSetID, int recordID, uint StartIndex, uint requestedCount,out int[] dataBuffer)
		{
			dataBuffer = null;
			return ReadData(ref dataBuffer, recordSetID, recordID, StartIndex, requestedCount);
		}

		/// <summary>
		/// Limit passed to the bookkeeping by Initialize; the five-argument Initialize can replace
		/// it first.
		/// </summary>
		public int MaxNumberOfRecordSets
		{
			get
			{
				return m_maxNumberOfRecordSets;
			}
		}

		public int TransferBufferSize
		{
			get
			{
				return (int)m_transferBufferSize;
			}
		}

		public int ReadBufferSize
		{
			get
			{
				return (int)m_readBufferSize;
			}
		}
		public long FileSize
		{
			get
			{
				return s_fileSize;
			}
		}
		public string FileName
		{
			get
			{
				// Null until Initialize succeeds, although the name itself comes from the fixed
				// static path.
				if(isInitialized == false)
				{
					return null;
				}
				else
				{
					return GetCacheFileName();
				}
			}
		}
		/// <summary>
		/// Disk cache size from the constructor. A value of zero or less, including the default -1,
		/// makes Initialize use the FileDiskCache overload without a size.
		/// </summary>
		private int m_diskCacheSize = -1;
		
		/// <summary>
		/// Uses the default limit of 0x10000 (65536) record sets.
		/// </summary>
		public DataCache() : this(DefaultMaxNofRecordSets)
		{
		}

		public DataCache(int userMaxNumberOfRecordSets)
		{
			m_maxNumberOfRecordSets = userMaxNumberOfRecordSets;
		}



		/// <summary>
		/// Buffer lengths in ints. The Initialize overloads change them, but the buffers are
		/// allocated only when Initialize runs on a cache not yet initialized.
		/// </summary>
		private uint m_transferBufferSize = DefaultTransferBufferSize;
		private uint m_readBufferSize = DefaultReadBufferSize;

		/// <summary>
		/// The boolean is not read; only diskCacheSize is kept, for Initialize.
		/// </summary>
		public DataCache(bool unused, int diskCacheSize):this(DefaultMaxNofRecordSets)
		{
			m_diskCacheSize = diskCacheSize;
		}

		/// <summary>
		/// The null checks let this run before Initialize. Afterwards isDisposed makes Initialize
		/// throw, so an instance cannot be reused.
		/// </summary>
		public void Dispose()
		{
			if(m_fw != null)
			{
				m_fw.Close();
			}

			if(m_fr != null)
			{
				m_fr.Close();
			}

			m_recordSetCollectionInfo = null;
			m_transferBuffer = null;
			m_readBuffer = null;
			m_file = null;
			// Forces a collection so the large buffers released above, which can be the whole ring
			// in memory mode, are reclaimed at once.
			GC.Collect();
			isDisposed = true;
		}


		public void Initialize(RemoveRecordSetsDelegate removeRecordSetsDelegate)
		{
			// A repeated call returns at once without storing the new delegate and without
			// reallocating buffers for any new sizes.
			if(isInitialized == true)
			{
				return;
			}
			if(isDisposed == true)
			{
				throw new System.ApplicationException("DataCache : isDisposed");
			}

			m_removeRecordSetsDelegate = removeRecordSetsDelegate;

			m_cacheFileName = GetCacheFileName();
			MyWriter w = new MyWriter();
			// CreateFile gets the byte length, four bytes per int. It returns -1 on failure;
			// otherwise its result is treated as the file's byte length.
			long result = w.CreateFile(m_cacheFileName, s_fileSize * 4);
			if(result == -1)
			{
				throw new System.ApplicationException("Error: Cache File Creation");
			}
			else
			{
				if(result % 4 != 0)
				{
					throw new System.ApplicationException("Error: Cache File size (in bytes) has to be multiple of 4.");
				}
				// The ring length follows the file actually created; for example, a result of 400
				// bytes gives 100 ints.
				s_fileSize = result / 4;
			}

			// The placement bookkeeping is sized to the final ring length, so it must come after
			// the adjustment above.
			m_recordSetCollectionInfo = new RecordSetCollectionInfo(m_maxNumberOfRecordSets, s_fileSize);
			m_transferBuffer = new int[m_transferBufferSize];
			m_readBuffer = new int[m_readBufferSize];

			if (m_diskCacheSize > 0)
			{
				// A positive size from the constructor is passed on multiplied by 8.
				DiskCache = FileDiskCache.CreateInstance(m_cacheFileName, m_diskCacheSize * 8);
			}
			else
			{
				DiskCache = FileDiskCache.CreateInstance(m_cacheFileName);
			}

			// The writer and the reader both open the same file. If either fails to open,
			// Initialize throws with isInitialized still false, so it can be called again.
			m_fw = new FileWriterUnsafeInt32Array(this);		
			m_fr = new FileReaderUnsafeInt32Array(this);
			if(m_fw.Open(m_cacheFileName) == false)
			{
				throw new System.ApplicationException("Error: DataCache cant open cache file " + m_cacheFileName);
			}

			if(m_fr.Open(m_cacheFileName) == false)
			{
				throw new System.ApplicationException("Error: DataCache cant open cache file " + m_cacheFileName);
			}

			isInitialized = true;
		}

		/// <summary>
		/// Sets the buffer lengths in ints before the common Initialize; they take effect only on a
		/// cache not yet initialized.
		/// </summary>
		public void Initialize(RemoveRecordSetsDelegate removeRecordSetsDelegate, uint transferBufferSize, uint readBufferSize)
		{
			m_transferBufferSize = transferBufferSize;
			m_readBufferSize = readBufferSize;
			Initialize(removeRecordSetsDelegate);
		}
		/// <summary>
		/// Also overrides the shared ring length and the record set limit. The length is then
		/// corrected to whatever the file creation returned.
		/// </summary>
		public void Initialize(RemoveRecordSetsDelegate removeRecordSetsDelegate, long fileSize, uint transferBufferSize, uint readBufferSize, int userMaxNumberOfRecordSets)
		{
			m_transferBufferSize = transferBufferSize;
			m_readBufferSize = readBufferSize;
			s_fileSize = fileSize;
			m_maxNumberOfRecordSets = userMaxNumberOfRecordSets;
			Initialize(removeRecordSetsDelegate);
		}
		public void Initialize(RemoveRecordSetsDelegate removeRecordSetsDelegate, long fileSize, uint transferBufferSize, uint readBufferSize)
		{
			m_transferBufferSize = transferBufferSize;
			m_readBufferSize = readBufferSize;
			s_fileSize = fileSize;
			Initialize(removeRecordSetsDelegate);
		}

		/// <summary>
		/// Asks the bookkeeping for room equal to the whole ring. Needs Initialize first, and the
		/// returned IDs are discarded, not reported to the remove delegate.
		/// </summary>
		public void Clear()
		{
			m_recordSetCollectionInfo.CreateRoomForSize(s_fileSize);
		}
		/// <summary>
		/// Must follow Initialize, since Clear uses the bookkeeping. inMemoryOperationMemorySize is
		/// not read. InMemoryCache allocates an array of the full ring length, 1073741824 ints or 4
		/// GiB by default, and other modes leave any earlier array in place.
		/// </summary>
		public void ConfigureDataCache(DataCacheMode mode, int inMemoryOperationMemorySize)
		{
			Clear();
			m_mode = mode;
			if(mode == DataCacheMode.InMemoryCache)
			{
				m_file = new int[s_fileSize];
			}
		}

		/// <summary>
		/// Reserves space for a record of size ints and returns how many transfer-buffer chunks
		/// WriteData must be called with. An existing ID pair with the same size is reused in place
		/// and marked NotWritten; the same pair with another size throws.
		/// </summary>
		public int PrepareWrite(ref int[] buffer, int recordSetID, int recordID, long size)
		{
			lock(this)
			{
				// determine the number of transfers to be made
				int numberOfTransfers;

				if(size == 0)
				{
					numberOfTransfers = 0;
				}
				else if(size > m_transferBufferSize)
				{
					// Ceiling division: with the default 4194304, a size of 10000000 gives
					// (9999999 / 4194304) + 1 = 3 transfers, and exactly 8388608 gives 2.
					numberOfTransfers = (int)((size - 1) / m_transferBufferSize) + 1;
				}
				else
				{
					numberOfTransfers = 1;
				}
				buffer = m_transferBuffer;
				m_NofTransfers = numberOfTransfers;

				RecordInfo searchIinforSetInfo = m_recordSetCollectionInfo.IsInCache(recordSetID, recordID);

				if(searchIinforSetInfo != null)
				{
					if(size != searchIinforSetInfo.m_occupiedSize)
					{
						ApplicationException appException = new ApplicationException("Error: Same recordSetID and recordID pair");
						throw appException;
					}

					m_latestRecordInfo = searchIinforSetInfo;
					m_latestRecordInfo.m_physicalFileStatus = PhysicalFileStatus.NotWritten;
				}
				else 
				{
					// make room for the incoming record set

					int[] removedRecordSetIDs = null;
					// With history disabled, room is made across the whole ring for this record
					// set ID; otherwise only the new record's size is requested.
					if(m_disableHistory)
					{
						removedRecordSetIDs = m_recordSetCollectionInfo.CreateRoomForSize(recordSetID, s_fileSize);
					}
					else
					{
						removedRecordSetIDs = m_recordSetCollectionInfo.CreateRoomForSize(size);					
					}

					// Record sets evicted to make room are reported before the new set is added.
					if(m_removeRecordSetsDelegate != null)
					{
						m_removeRecordSetsDelegate(removedRecordSetIDs);
					}

					RecordSetInfo recordSetInfo = null;
					RecordSetInfo removedRecordSetInfo = null;
					// Adding the record set can evict one more set, which is reported to the
					// delegate as a single-element array.
					recordSetInfo = m_recordSetCollectionInfo.CreateAndAddRecordSetInfo(ref removedRecordSetInfo, recordSetID);
					if(m_removeRecordSetsDelegate != null)
					{
						if(removedRecordSetInfo != null)
						{
							removedRecordSetIDs = new int[1];
							removedRecordSetIDs[0] = removedRecordSetInfo.m_recordSetID;
							m_removeRecordSetsDelegate(removedRecordSetIDs);					
						}
					}

					// The new record becomes the latest one, which WriteData and CloseWrite check
					// against.
					m_latestRecordInfo = m_recordSetCollectionInfo.CreateAndAddRecordInfo(recordSetInfo, recordID, size);
				}
				return numberOfTransfers;
			}
		}

		/// <summary>
		/// Same steps as PrepareWrite, but it also hands the evicted IDs back through
		/// removedRecordSetIDs. That argument is left as passed when the ID pair already exists.
		/// When adding the record set evicts a set, it ends up holding only that one ID.
		/// </summary>
		public int PrepareWrite2(ref int[] buffer, ref int[] removedRecordSetIDs, int recordSetID, int recordID, long size)
		{
			lock(this)
			{
				// determine the number of transfers to be made
				int numberOfTransfers;

				if(size == 0)
				{
					numberOfTransfers = 0;
				}
				else if(size > m_transferBufferSize)
				{
					numberOfTransfers = (int)((size - 1) / m_transferBufferSize) + 1;
				}
				else
				{
					numberOfTransfers = 1;
				}
				buffer = m_transferBuffer;
				m_NofTransfers = numberOfTransfers;

				RecordInfo searchIinforSetInfo = m_recordSetCollectionInfo.IsInCache(recordSetID, recordID);

				if(searchIinforSetInfo != null)
				{
					if(size != searchIinforSetInfo.m_occupiedSize)
					{
						ApplicationException appException = new ApplicationException("Error: Same recordSetID and recordID pair");
						throw appException;
					}

					m_latestRecordInfo = searchIinforSetInfo;
					m_latestRecordInfo.m_physicalFileStatus = PhysicalFileStatus.NotWritten;
				}
				else 
				{
					// make room for the incoming record set

					if(m_disableHistory)
					{
						removedRecordSetIDs = m_recordSetCollectionInfo.CreateRoomForSize(recordSetID, s_fileSize);
					}
					else
					{
						removedRecordSetIDs = m_recordSetCollectionInfo.CreateRoomForSize(size);					
					}

					if(m_removeRecordSetsDelegate != null)
					{
						m_removeRecordSetsDelegate(removedRecordSetIDs);
					}

					RecordSetInfo recordSetInfo = null;
					RecordSetInfo removedRecordSetInfo = null;
					recordSetInfo = m_recordSetCollectionInfo.CreateAndAddRecordSetInfo(ref removedRecordSetInfo, recordSetID);
					if(m_removeRecordSetsDelegate != null)
					{
						if(removedRecordSetInfo != null)
						{
							removedRecordSetIDs = new int[1];
							removedRecordSetIDs[0] = removedRecordSetInfo.m_recordSetID;
							m_removeRecordSetsDelegate(removedRecordSetIDs);					
						}
					}

					m_latestRecordInfo = m_recordSetCollectionInfo.CreateAndAddRecordInfo(recordSetInfo, recordID, size);
				}
				return numberOfTransfers;
			}
		}



		/// <summary>
		/// Copies the first numberSamples ints of the transfer buffer into the record, starting
		/// offset ints from the record's start. Only the record set up by the last PrepareWrite is
		/// accepted: IsInCache must return that same object.
		/// </summary>
		public void WriteData(int recordSetID, int recordID, long offset, long numberSamples)
		{
			lock(this)
			{
				RecordInfo searchIinforSetInfo = m_recordSetCollectionInfo.IsInCache(recordSetID, recordID);

				if(searchIinforSetInfo != m_latestRecordInfo)
				{
					ApplicationException appException = new ApplicationException("The record is different from the latest one.");
					throw appException;
				}

				if(numberSamples > m_transferBuffer.Length)
				{
					ApplicationException appException = new ApplicationException("Requested transfer is larger than buffer");
					throw appException;
				}

				// Kept for ReadData, which in memory mode serves the latest single-transfer record
				// straight from the transfer buffer.
				m_writeOffset = offset;

				if(m_mode == DataCacheMode.InMemoryCache)
				{
					WriteInMemoryFile(searchIinforSetInfo, offset, numberSamples);
				}
				else if ((!m_disableHistory) || (m_NofTransfers > 1))
				{
					// NOTE: For 9kHz, history has to be enabled: For the Max hold and Min hold acquisitions,
					// the DataCacheFile is filled with the power and freq samples from more than one span. This
					// means that data for one span is more than the size of the file. This causes the memory mapped
					// file to be created. Since we want to keep the IQ as a single datafile, we need to keep this history.
					// WRITE To CacheFile ONLY if m_disableHisotry == false OR NofTransfers > 1
					WritePhysicalFile(searchIinforSetInfo, offset, numberSamples);
					// CloseWrite turns this status into Completed. A record whose chunks skipped
					// the file never reaches PartiallyWritten here.
					searchIinforSetInfo.m_physicalFileStatus = PhysicalFileStatus.PartiallyWritten;
				}
			}
		}

		/// <summary>
		/// Ends the write of the latest record. Only PartiallyWritten becomes Completed, so a
		/// record kept off the file keeps its status, and file-mode ReadData then rejects it.
		/// </summary>
		public void CloseWrite(int recordSetID, int recordID)
		{
			lock(this)
			{
				bool isLatest = CheckLatestIDs(recordSetID, recordID);
				if(isLatest == false)
				{
					ApplicationException appException = new ApplicationException("Error: Given IDs and latest IDs are differnt");
					throw appException;
				}

				if(m_latestRecordInfo.m_physicalFileStatus == PhysicalFileStatus.PartiallyWritten)
				{
					m_latestRecordInfo.m_physicalFileStatus = PhysicalFileStatus.Completed;
				}
			}
		}

		/// <summary>
		/// Copies up to size ints, starting offset ints into the record, and returns the count; the
		/// count is capped at the read buffer length and at the record's end. buffer is set to the
		/// shared read buffer. Unknown IDs throw DataCacheIDException.
		/// </summary>
		public uint ReadData(ref int[] buffer, int recordSetID, int recordID, long offset, long size)
		{
			uint result;
			lock(this)
			{
				buffer = m_readBuffer;
				result = (uint)size;

				// determine size to read
				if(result > m_readBufferSize)
				{
					result = m_readBufferSize;
				}

				RecordInfo recordInfo = null;

				if(CheckLatestIDs(recordSetID, recordID) == true)
				{
					recordInfo = m_latestRecordInfo;

					// In memory mode, the latest record written in one chunk is read back from the
					// transfer buffer instead of from the ring array.
					if(m_mode == DataCacheMode.InMemoryCache && m_NofTransfers == 1)
					{
						if(offset + result > m_transferBufferSize)
						{
							result = (uint)(m_transferBufferSize - offset);
						}
						if(offset + result > recordInfo.m_occupiedSize)
						{
							result = (uint)(recordInfo.m_occupiedSize - offset);
						}
						// Maps record offsets onto transfer-buffer positions. With m_writeOffset
						// 0, offset 100 and result 50, transfer entries 100..149 go to read
						// entries 0..49. When offset is below m_writeOffset, copying starts at
						// read index m_writeOffset - offset, from transfer index 0.
						long cacheOffset = offset - m_writeOffset;
						int bufferOffset = 0;
						if(cacheOffset < 0)
						{
							bufferOffset = (int)(-cacheOffset);
							cacheOffset = 0;
						}
						for( ; bufferOffset < result; ++bufferOffset, ++cacheOffset)
						{
							m_readBuffer[bufferOffset] = m_transferBuffer[cacheOffset];
						}
						return result;
					}
				}
				else
				{
					recordInfo = m_recordSetCollectionInfo.IsInCache(recordSetID, recordID);
					if(recordInfo == null)
					{
						throw new DataCacheIDException("Error: Given IDs are not in DataCache");
					}
				}

				// Trims the read at the record's end: an occupied size of 1000, offset 900 and
				// result 200 give 100.
				if(offset + result > recordInfo.m_occupiedSize)
				{
					result = (uint)(recordInfo.m_occupiedSize - offset);
				}

				if(m_mode == DataCacheMode.InMemoryCache)
				{
					ReadInMemoryFile(buffer, recordInfo, offset, result);
				}
				else
				{
					// File reads need the whole record written and closed.
					if(recordInfo.m_physicalFileStatus != PhysicalFileStatus.Completed)
					{
						throw new DataCacheIDException("Error: Given IDs are not in Physical Disk");
					}
					ReadPhysicalFile(buffer, recordInfo, offset, result);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns 0 before Initialize, when no bookkeeping exists yet.
		/// </summary>
		public long GetFreeSize()
		{
			if(m_recordSetCollectionInfo == null)
			{
				return 0;
			}
			return m_recordSetCollectionInfo.FreeSize;
		}

		/// <summary>
		/// Copies size ints from the transfer buffer into the ring array at the record's location
		/// plus offset, wrapping at the end of the ring. With a ring of 100, location 90, offset 5
		/// and size 10, 95 + 10 = 105 exceeds 100, so ints go to 95..99 and then 0..4. Location 90
		/// with offset 15 takes the last branch and starts directly at 5.
		/// </summary>
		private void WriteInMemoryFile(RecordInfo recordInfo, long offset, long size)
		{
			long recordLocation = recordInfo.m_location;
			long recordSize = recordInfo.m_occupiedSize;

			if((recordLocation + offset + size) <= s_fileSize)
			{
				long totalOffset = recordLocation + offset;				
				for (int transferCount = 0; transferCount < size; transferCount++)
				{
					((int[])(m_file))[totalOffset] = m_transferBuffer[transferCount];
					totalOffset++;
				}
			}
			else if((recordLocation + offset) <= s_fileSize)
			{
				int transferBufferOffset = 0;

				for(long totalOffset = recordLocation + offset; totalOffset < s_fileSize; totalOffset++)
				{
					((int[])(m_file))[totalOffset] = m_transferBuffer[transferBufferOffset];
					transferBufferOffset++;
				}
				for(int totalOffset = 0; totalOffset < size + recordLocation + offset - s_fileSize; totalOffset++)
				{
					((int[])(m_file))[totalOffset] = m_transferBuffer[transferBufferOffset];
					transferBufferOffset++;
				}
			}
			else
			{
				long totalOffset = recordLocation + offset - s_fileSize;
				for(int transferBufferOffset = 0; transferBufferOffset < size; transferBufferOffset++)
				{
					((int[])(m_file))[totalOffset] = m_transferBuffer[transferBufferOffset];
					totalOffset++;
				}
			}
		}

		/// <summary>
		/// File counterpart of WriteInMemoryFile, with the same three cases. Seek positions, buffer
		/// offsets and counts are in bytes, four per int, so the wrapped second part starts at byte
		/// (s_fileSize - (location + offset)) * 4 of the transfer buffer.
		/// </summary>
		private void WritePhysicalFile(RecordInfo recordInfo, long offset, long size)
		{
			long recordLocation = recordInfo.m_location;
			long recordSize = recordInfo.m_occupiedSize;

			if((recordLocation + offset + size) <= s_fileSize)
			{
				m_fw.Seek((recordLocation + offset) * 4);
				m_fw.Write(m_transferBuffer, 0, (int)(size) * 4);
			}
			else if((recordLocation + offset) <= s_fileSize)
			{
				m_fw.Seek((recordLocation + offset) * 4);
				m_fw.Write(m_transferBuffer, 0, (int)(s_fileSize - (recordLocation + offset)) * 4);
				m_fw.Seek(0);
				m_fw.Write(m_transferBuffer, (int)(s_fileSize - (recordLocation + offset)) * 4, (int)(size + recordLocation + offset - s_fileSize) * 4);
			}
			else
			{
				m_fw.Seek((recordLocation + offset - s_fileSize) * 4);
				m_fw.Write(m_transferBuffer, 0, (int)(size) * 4);
			}
		}

		/// <summary>
		/// Mirrors WriteInMemoryFile in the other direction: it fills buffer from index 0 and wraps
		/// at the ring end in the same way.
		/// </summary>
		private void ReadInMemoryFile(int[] buffer, RecordInfo recordInfo, long offset, uint readSize)
		{
			long recordLocation = recordInfo.m_location;
			long recordSize = recordInfo.m_occupiedSize;

			if((recordLocation + offset + readSize) <= s_fileSize)
			{
				long totalOffset = recordLocation + offset;				
				for(int transferCount = 0; transferCount < readSize; transferCount++)
				{
					buffer[transferCount] = (int)(((int[])(m_file)).GetValue(totalOffset));
					totalOffset++;
				}
			}
			else if((recordLocation + offset) <= s_fileSize)
			{
				int readBufferOffset = 0;
				for(long totalOffset = recordLocation + offset; totalOffset < s_fileSize; totalOffset++)
				{
					buffer[readBufferOffset] = (int)(((int[])(m_file)).GetValue(totalOffset));
					readBufferOffset++;
				}
				for(int totalOffset = 0; totalOffset < (readSize + recordLocation + offset - s_fileSize); totalOffset++)
				{
					buffer[readBufferOffset] = (int)(((int[])(m_file)).GetValue(totalOffset));
					readBufferOffset++;
				}
			}
			else
			{
				long totalOffset = recordLocation + offset - s_fileSize;

				for(int transferCount = 0; transferCount < readSize; transferCount++)
				{
					buffer[transferCount] = (int)(((int[])(m_file)).GetValue(totalOffset));
					totalOffset++;
				}

			}
		}

		/// <summary>
		/// File counterpart of ReadInMemoryFile, again with byte positions and counts. The wrapped
		/// part continues in buffer right after the ints read before the end of the file.
		/// </summary>
		private void ReadPhysicalFile(int[] buffer, RecordInfo recordInfo, long offset, uint readSize)
		{
			long recordLocation = recordInfo.m_location;
			long recordSize = recordInfo.m_occupiedSize;
			
			if((recordLocation + offset + readSize) <= s_fileSize)
			{
				m_fr.Seek((recordLocation + offset) * 4);
				m_fr.Read(buffer, 0, (int)(readSize) * 4);
			}
			else if((recordLocation + offset) <= s_fileSize)
			{
				m_fr.Seek((recordLocation + offset) * 4);
				m_fr.Read(buffer, 0, (int)(s_fileSize - (recordLocation + offset)) * 4);
				m_fr.Seek(0);
				m_fr.Read(buffer, (int)(s_fileSize - (recordLocation + offset)) * 4, (int)(readSize + recordLocation + offset - s_fileSize) * 4);
			}
			else
			{
				m_fr.Seek((recordLocation + offset - s_fileSize) * 4);
				m_fr.Read(buffer, 0, (int)(readSize) * 4);
			}
		}


		private bool CheckLatestIDs(int recordSetID, int recordID)
		{
			// Before any PrepareWrite m_latestRecordInfo is still null, so no IDs are the latest.
			if(m_latestRecordInfo != null && m_latestRecordInfo.m_recordSetID == recordSetID && m_latestRecordInfo.m_recordID == recordID)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Makes sure the cache file exists at full size before use. A file that is large enough is
		/// kept, an undersized one is deleted and recreated, and creation failures are reported by
		/// firing an Error rather than by throwing.
		/// </summary>
		public static void SetupCacheFile()
		{
			string cachefile = null;
			
			try
			{
				//Create hidden Directory 
				DirectoryInfo dirInfo;
				Directory.CreateDirectory(CacheDir);
				dirInfo = new DirectoryInfo(CacheDir);
				// The directory is hidden only on Windows.
				if(IsWindows)
				{
					dirInfo.Attributes = dirInfo.Attributes | FileAttributes.Hidden;
				}

				cachefile = GetCacheFileName();
				if(CheckCachefile())
				{
					return;
				}

				if(File.Exists(cachefile))
				{
					File.Delete(cachefile);
				}

				// Cache files at two other fixed paths are deleted before the new file is created.
				string[] oldcachefiles = new string[] { Path.Combine(ApplicationInformation.Info.AppFilesDirectory, @"System\cachefile0.bin"), @"C:\cachefile0.bin"};
				foreach(string oldcachefile in oldcachefiles)
				{
					if(File.Exists(oldcachefile))
					{
						File.Delete(oldcachefile);
					}
				}

				// fsutil is used on Windows; other platforms create the file in managed code.
				int errNumber = IsWindows ? CreateCacheFile(cachefile) : CreateCacheFileManaged(cachefile);

                // A reported success that still leaves no full-size file becomes error 131.
                if ((errNumber == 0) && (!CheckCachefile()))
                {
                    errNumber = 131;
                }

                if (errNumber != 0)
                {
                    Error error = new Error(errNumber);
                    error.Fire(null);
                }
			}
			finally
			{
				// Runs on every exit, including the early return for an existing file. On Windows
				// it grants the Users group full control of a valid cache file.
				if(IsWindows && CheckCachefile())
				{
					System.Security.AccessControl.FileSecurity accessControl = File.GetAccessControl(cachefile);
					accessControl.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("Users", System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
					File.SetAccessControl(cachefile, accessControl);
				}
			}
		}

		/// <summary>
		/// True when the file exists and holds at least s_fileSize * 4 bytes; a larger file also
		/// passes.
		/// </summary>
		public static bool CheckCachefile()
		{
			FileInfo cachefile = new FileInfo(GetCacheFileName());
			if(!cachefile.Exists)
			{
				return false;
			}
			else if(cachefile.Length < s_fileSize * 4)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Creates the file with fsutil at the full byte length and returns 0 or an error number. A
		/// failing exit code yields an error only for non-administrators. For administrators 0 is
		/// returned, and SetupCacheFile's size check then turns the failure into 131.
		/// </summary>
		private static int CreateCacheFile(string filename)
		{
			int errNumber = 0;

			int exitCode;
			using(System.Diagnostics.Process process = new System.Diagnostics.Process())
			{
				process.StartInfo.FileName = "fsutil";
				process.StartInfo.Arguments = "file createnew \"" + filename + "\" " + (s_fileSize*4).ToString();
				process.Start();
				// Waits at most ten seconds for fsutil to finish.
				process.WaitForExit(10000);
				exitCode = process.ExitCode;
			}

			if(exitCode != 0)
			{
				System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();

				System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
				if(!principal.IsInRole("BUILTIN\\Administrators"))
				{
					// need admin privileges to create 1GB file.
					errNumber = 132;  // doesn't have privileges to create file
				}
			}
			return errNumber;
		}

		private static string CacheDir
		{
			get
			{
                return RSASystem.AppSysDirectory;
			}
		}

		/// <summary>
		/// The name is fixed, so every instance uses the same file.
		/// </summary>
		private static string GetCacheFileName()
		{
			return System.IO.Path.Combine(CacheDir, "rsa0.bin");
		}
		
	}

}
