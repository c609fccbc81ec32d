namespace Zalrotor.RF.Lancer.Sources
{
   using System;
   using System.Runtime.InteropServices;
   using Zalrotor.RF.RSA.Shared;

   /// <summary>
   /// Disk and memory cache for acquired record sets. Call Initialize before any other member. The
   /// delegate passed to it is how the cache reports record sets it removes, so callers can drop
   /// their references to them. Writes follow PrepareWrite, then WriteData, then CloseWrite for
   /// each record set and record ID pair.
   /// </summary>
   public interface IDataCache: IDisposable
   {
      /// <summary>
      /// Upper bound on record sets the cache holds; past it, sets are reported through the remove
      /// delegate.
      /// </summary>
      int MaxNumberOfRecordSets { get; }
      /// <summary>
      /// Size of the transfer buffer handed out by PrepareWrite, as set by the longer Initialize
      /// overload.
      /// </summary>
      int TransferBufferSize { get; }
      /// <summary>
      /// Size used for buffers returned by ReadData, as set by the longer Initialize overload.
      /// </summary>
      int ReadBufferSize { get; }
      /// <summary>
      /// Size of the backing file, in bytes.
      /// </summary>
      long FileSize { get; }
      /// <summary>
      /// Path of the backing file for the file-based cache modes.
      /// </summary>
      string FileName { get; }
      /// <summary>
      /// Uses the default transfer and read buffer sizes.
      /// </summary>
      void Initialize(RemoveRecordSetsDelegate removeRecordSetsDelegate);
      /// <summary>
      /// Buffer sizes are unsigned here but exposed as int properties, so values above int.MaxValue
      /// do not fit.
      /// </summary>
      void Initialize(RemoveRecordSetsDelegate removeRecordSetsDelegate, uint transferBufferSize, uint readBufferSize);
      /// <summary>
      /// Turns off keeping earlier record sets.
      /// </summary>
      bool DisableHistory { get;  set; }
      /// <summary>
      /// Reserves space for requestedSize samples and returns the buffer to fill.
      /// numberOfTransfersRequired tells how many fill and WriteData rounds are needed when the
      /// data is larger than one buffer.
      /// </summary>
      void PrepareWrite(int recordSetID, int recordID, long requestedSize, out int[] xfrBuffer,out int numberOfTransfersRequired);
      /// <summary>
      /// Commits numberSamples samples from the transfer buffer at the given offset. Call once per
      /// transfer counted by PrepareWrite.
      /// </summary>
      void WriteData(int recordSetID, int recordID, long offset, long numberSamples);
      /// <summary>
      /// Ends the write for this record. Its data is only complete after this call.
      /// </summary>
      void CloseWrite(int recordSetID, int recordID);
      /// <summary>
      /// Reads up to requestedCount samples from StartIndex into dataBuffer. The return value is
      /// the count actually read and may be less than requestedCount near the end of the record.
      /// </summary>
      uint ReadData(int recordSetID, int recordID, uint StartIndex, uint requestedCount,out int[] dataBuffer);
        /// <summary>
        /// Delete any associated data blocks
        /// </summary>
        void Clear();

        /// <summary>
        /// Configure data cache according supported operation mode and its operation portion. Initial call since IDataCache Initialize routine should contain default operation mode.
        /// </summary>
        /// <param name="mode">Data cache operation mode</param>
        /// <param name="inMemoryOperationMemorySize">Amount of memory to be used if operation mode supports use of memory. For FileWithOutMemoryOperation only: Zero means that iformation about used memory will be calculated automatically during active processing period.</param>
        void ConfigureDataCache(DataCacheMode mode, int inMemoryOperationMemorySize);
        /// <summary>
        /// Get amount of free memory for InMemory cache operation
        /// </summary>
        /// <returns>Free memory in [bytes]</returns>
        long GetFreeSize();

    }

    /// <summary>
    /// The IFileDiskCache interface.
    /// Equipped with the IFileDiskCacheWriter interface, a client can use file input/output more conveniently,
    /// writing or reading files in parallel, since they have no mutual control option if they have no shared memory block.
    /// The shared memory block is created to control the usage.
    /// 
    /// This IFileDiskCacheWriter serves as a helper interface to create a file access handle template,
    /// so that users don't need to call native API to do so.
    /// What does this IFileDiskCache interface helps? Only writing and reading file handle are just needed as it's extremely simple.
    /// </summary>
    public interface IFileDiskCache
    {
        /// <summary>
        /// Provides a file handle for write.
        /// </summary>
        /// <param name="DesiredAccess">access type.</param>
        /// <param name="ShareMode">share mode.</param>
        /// <param name="SecurityAttributes">security attribute.</param>
        /// <param name="CreationDisposition">required.</param>
        /// <param name="FlagsAndAttributes">flag to edit.</param>
        /// <param name="hTemplateFile">handle to copy from.</param>
        /// <returns>File handle to write file.</returns>
        IFileDiskCacheWriter CreateFileWrite(uint DesiredAccess,
                                             uint ShareMode,
                                             uint SecurityAttributes,
                                             uint CreationDisposition,
                                             uint FlagsAndAttributes,
                                             int hTemplateFile);
        /// <summary>
        /// Provides a file handle for read.
        /// </summary>
        /// <param name="DesiredAccess">access type.</param>
        /// <param name="ShareMode">share mode.</param>
        /// <param name="SecurityAttributes">security attribute.</param>
        /// <param name="CreationDisposition">required.</param>
        /// <param name="FlagsAndAttributes">flag to edit.</param>
        /// <param name="hTemplateFile">handle to copy from.</param>
        /// <returns>File handle to read file.</returns>
        IFileDiskCacheReader CreateFileRead(uint DesiredAccess,
                                            uint ShareMode,
                                            uint SecurityAttributes,
                                            uint CreationDisposition,
                                            uint FlagsAndAttributes,
                                            int hTemplateFile);
    }
    /// <summary>
    /// The IFileDiskCacheWriter interface.
    /// It is used as a handle of file specific, writing or reading an instance gives the interface in general.
    /// 
    /// </summary>
    public interface IFileDiskCacheWriter
    {
        /// <summary>
        /// Writes data to a file. The function starts writing data to the file at the position indicated by the file pointer. After the write operation has been completed, the file pointer is adjusted by the number of bytes actually written, except when the file is opened with FILE_FLAG_OVERLAPPED. If the file handle was created with FILE_FLAG_OVERLAPPED, the application must adjust the position of the file pointer after the write is finished. Write an element of data of the specific size in the memory from appointed address. 
        /// In fact, write IFileDiskCacheWriter.write is as same as the Native.WriteFile.
        /// </summary>
        /// <param name="pBuffer">The write buffer pointer.</param>
        /// <param name="NumberOfBytesToWrite">Write counts by bytes.</param>
        /// <param name="pNumberOfBytesWritten">Write output by bytes, reference.</param>
        /// <returns>True on success, false on failure.</returns>
        unsafe bool Write(void* pBuffer, int NumberOfBytesToWrite, int* pNumberOfBytesWritten);
        /// <summary>
        /// Moves the offset of the file of a specified value.
        /// </summary>
        /// <param name="lDistanceToMove">Distance expected to move.</param>
        /// <param name="lpDistanceToMoveHigh">Hi bit of to move. A null pointer is fine.</param>
        /// <param name="dwMoveMethod">The move method.</param>
        /// <returns>Distance on success, -1 on failure.</returns>
        unsafe long Seek(long lDistanceToMove, long* lpDistanceToMoveHigh, uint dwMoveMethod);
        /// <summary>
        /// Close the file handle.
        /// </summary>
        /// <returns>True on success, false on failure.</returns>
        bool Close();
    }
    /// <summary>
    /// The IFileDiskCacheReader interface.
    /// It is used as a handle of file specific, reading or reading an instance gives the interface in general.
    /// In fact, write IFileDiskCacheReader.read is as same as the Native.ReadFile.
    /// </summary>
    public interface IFileDiskCacheReader
    {
        /// <summary>
        /// Reads data from a file, starting at the position indicated by the file pointer. After the read operation has been completed, the file pointer is adjusted by the number of bytes actually read, unless the file handle is created with the overlapped attribute. If the file handle is created for overlapped input and output (I/O), the application must adjust the position of the file pointer after the read is finished.
        /// </summary>
        /// <param name="pBuffer">The read buffer pointer.</param>
        /// <param name="NumberOfBytesToRead">Write counts by bytes.</param>
        /// <param name="pNumberOfBytesRead">Read output by bytes, reference.</param>
        /// <returns>True on success, false on failure.</returns>
        unsafe bool Read(void* pBuffer, int NumberOfBytesToRead, int* pNumberOfBytesRead);
        /// <summary>
        /// Moves the offset of the file of a specified value.
        /// </summary>
        /// <param name="lDistanceToMove">Distance expected to move.</param>
        /// <param name="lpDistanceToMoveHigh">Hi bit of to move. A null pointer is fine.</param>
        /// <param name="dwMoveMethod">The move method.</param>
        /// <returns>Distance on success, -1 on failure.</returns>
        unsafe long Seek(long lDistanceToMove, long* lpDistanceToMoveHigh, uint dwMoveMethod);
        /// <summary>
        /// Close the file handle.
        /// </summary>
        /// <returns>True on success, false on failure.</returns>
        bool Close();
    }
    
}
