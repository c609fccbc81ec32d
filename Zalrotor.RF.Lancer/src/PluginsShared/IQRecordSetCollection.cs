using System;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Collection of IQRecords.
    /// </summary>
    public class IQRecordSetCollection : RecordSetCollection
    {
        private DataCache m_dataCache;
        private bool m_addRecordInProgress;
        private bool m_pendingClear;

        /// <summary>
        /// Constructs an instance of IQ record collection of given data cache.
        /// </summary>
        /// <param name="dataCache">Data cache to be used by this object.</param>
        /// <param name="transferBufferSize">Transfer buffer size in terms of complex sample count.</param>
        public IQRecordSetCollection(DataCache dataCache, int transferBufferSize)
            : base(dataCache.MaxNumberOfRecordSets)
        {
            m_dataCache = dataCache;
            // The cache calls RemoveRecordSets back when it evicts sets; both transfer sizes use
            // the same sample count.
            m_dataCache.Initialize(RemoveRecordSets, (uint)transferBufferSize, (uint)transferBufferSize);
            m_dataCache.ConfigureDataCache(DataCacheMode.FileWithInMemoryOperation, 0);
        }

        /// <summary>
        /// Disposes all resources held by IQ record collection.
        /// </summary>
        public override void Dispose()
        {
            if (m_dataCache != null)
            {
                m_dataCache.Dispose();
            }
            base.Dispose();
        }

        /// <summary>
        /// Removes all the record sets from the collection.
        /// </summary>
        public override void Clear()
        {
            // Clearing during an active transfer would drop the record set being filled, so the
            // clear is deferred until AddRecordCompleted.
            if (!m_addRecordInProgress)
            {
                m_dataCache.Clear();
                base.Clear();
            }
            else
            {
                m_pendingClear = true;
            }
        }

        /// <summary>
        /// Begins transfer of a new IQ record into the record set.
        /// </summary>
        /// <param name="emptyRecord">Empty record that corresponds to the user preferred output record structure.</param>
        /// <returns>Returns an instance DataTransfer object to be used to transfer data into the collection and to complete the transfer.
        /// Returns null if another record transfer is already in progress.</returns>
        public IRecordTransfer BeginAddRecord(IQRecord emptyRecord)
        {
            // Only one transfer runs at a time; the caller must check for null.
            if (this.m_addRecordInProgress)
            {
                return null;
            }

            this.m_addRecordInProgress = true;
            // The record is tagged with its set's ID before the transfer begins.
            RecordSet rs = InternalBeginRecordSet(1, string.Empty);
            emptyRecord.RecordSetID = rs.ID;
            return new DataTransfer(this, rs, emptyRecord);
        }

        /// <summary>
        /// Removes the record sets specified with the record set IDs.
        /// </summary>
        /// <param name="recordSetIDs">Record set IDs to be removed.</param>
        private void RemoveRecordSets(int[] recordSetIDs)
        {
            if (recordSetIDs == null || recordSetIDs.Length < 1)
            {
                return;
            }

            for (int i = 0; i < recordSetIDs.Length; i++)
            {
                RemoveRecordSet(recordSetIDs[i]);
            }
        }

        private void AddRecordCompleted()
        {
            m_addRecordInProgress = false;
            // The deferred clear runs after the in-progress flag is reset, so Clear takes effect
            // right away.
            if (m_pendingClear)
            {
                Clear();
                m_pendingClear = false;
            }
        }

        /// <summary>
        /// Interface to transfer acquisition samples into the data cache.
        /// </summary>
        public interface IRecordTransfer : IDisposable
        {
            /// <summary>
            /// Configures the data cache for the transfer of data.
            /// </summary>
            /// <param name="requestedSize">size of transfer  in terms of number of samples.</param>
            /// <param name="xfrBuffer">Output transfer buffer.</param>
            /// <param name="xferBufferLength">Output transfer buffer length in terms of number of samples.</param>
            /// <param name="numberOfTransfersRequired">Actual number of transfers required to complete this transfer.</param>
            /// <returns>Returns actual size of a single transfer in terms of number of samples.</returns>
            long PrepareForDataTransfer(long requestedSize, out int[] xfrBuffer, out int xferBufferLength, out int numberOfTransfersRequired);

            /// <summary>
            /// Flushes the acquired samples into the data cache.
            /// </summary>
            /// <param name="offset">acquired samples buffer offset.</param>
            /// <param name="numberSamples">total number of samples to transfer.</param>
            /// <returns>size of next transfer (typically same as xfer buffer size except for the last transfer which might be less)</returns>
            long TransferData(long offset, long numberSamples);

            /// <summary>
            /// Returns the active record set being transferred.
            /// </summary>
            RecordSet RecordSet { get; }
        }

        #region Nested classes

        /// <summary>
        /// Acquisition sample data transfer mechanism.
        /// </summary>
        private class DataTransfer : IRecordTransfer
        {
            private IQRecordSetCollection parent;
            private RecordSet recordSet;
            private IQRecord addedRecord;
            private IQRecord originalRecord;

            private long numberTransferred;
            private long requestedSize;
            private int xfrBufferLength;

            public DataTransfer(IQRecordSetCollection parent, RecordSet recordSet, IQRecord record)
            {
                this.parent = parent;
                this.recordSet = recordSet;
                this.addedRecord = record;
                this.originalRecord = record;
            }

            public long PrepareForDataTransfer(long requestedSize, out int[] xfrBuffer, out int xferBufferLength, out int numberOfTransfersRequired)
            {
                xfrBuffer = null;
                xferBufferLength = 0;
                numberOfTransfersRequired = 0;

                long offset = 0;
                this.numberTransferred = 0;
                this.requestedSize = requestedSize;

                if (this.addedRecord != null)
                {
                    try
                    {
                        // On any failure the record is dropped, so later calls do nothing and
                        // Dispose skips the insert.
                        addedRecord.PrepareForDataTransfer(requestedSize, out xfrBuffer, out numberOfTransfersRequired);
                    }
                    catch
                    {
                        this.addedRecord = null;
                        throw;
                    }

                    if (xfrBuffer == null && requestedSize > 0)
                    {
                        this.addedRecord = null;
                        throw new System.InvalidOperationException("Error in preparing data for transfer to Data Cache");
                    }

                    // The buffer holds interleaved pairs of ints, so length / 2 is the complex
                    // sample count; for example, 2048 ints give 1024 samples.
                    xfrBufferLength = xfrBuffer != null ? xfrBuffer.Length / 2 : 0;
                    // For a single transfer the whole request goes at once; otherwise the first
                    // chunk is one buffer.
                    offset = (numberOfTransfersRequired <= 1) ? requestedSize : xfrBufferLength;
                    xferBufferLength = this.xfrBufferLength;
                }

                return offset;
            }

            public long TransferData(long offset, long numberSamples)
            {
                long next = 0;
                if (this.addedRecord != null)
                {
                    try
                    {
                        addedRecord.TransferData(offset, numberSamples);
                        this.numberTransferred += numberSamples;
                    }
                    catch
                    {
                        this.addedRecord = null;
                        throw;
                    }

                    long remaining = this.requestedSize - this.numberTransferred;
                    // For example, a request of 2500 with a buffer of 1024 gives chunks of 1024,
                    // 1024, 452 and then 0.
                    next = Math.Min(remaining, this.xfrBufferLength);
                }
                return next;
            }

            public RecordSet RecordSet
            {
                get
                {
                    return recordSet;
                }
            }

            /// <summary>
            /// Dispose always ends the add, even after a failure, so a later BeginAddRecord can
            /// proceed.
            /// </summary>
            public void Dispose()
            {
                if (this.originalRecord != null)
                {
                    // A record is inserted only if it reports Completed; otherwise its record set
                    // is removed and the record disposed.
                    if (this.addedRecord != null && this.recordSet != null && this.addedRecord.Completed)
                    {
                        this.recordSet.Insert(this.addedRecord);
                        this.addedRecord.TransferComplete();
                    }
                    else
                    {
                        // Transfer is in error.. unregister the record and record set, which effectively cleans up data in cache.
                        if(this.recordSet != null)
                            parent.RemoveRecordSet(this.recordSet.ID);

                        this.originalRecord.Dispose();
                    }
                }
                
                this.parent.AddRecordCompleted();
            }
        }
        #endregion
    }
}
