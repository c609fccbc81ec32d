namespace Zalrotor.RF.Lancer.PluginsShared
{
    using System;
    using Zalrotor.Data;
    using Zalrotor.RF.Lancer.DSPLWrapper;
    using Zalrotor.RF.Lancer.Sources;
    using Zalrotor.RF.RSA.Shared;

    public class IQRecord : Record, IIQData, IRecord
    {
        // Fields
        private IDataCache m_dataCache;
        /// <summary>
        /// Read for AcquisitionSamples to bound reads and for the frequencies written to VSA files;
        /// also returned as the record's settings object.
        /// </summary>
        private RFDataSettings m_settings;
        private double m_scalingFactor;
        private bool m_completed;
        /// <summary>
        /// Counts samples written through TransferData since the last PrepareForDataTransfer;
        /// GetData clamps its count to this.
        /// </summary>
        private long m_numSamplesTransferred;
        /// <summary>
        /// Destination for StuffDataInIQArray, set by GetData or the VSA WriteData before each
        /// read.
        /// </summary>
        private IQArray m_getDataArray;
        private RSA6100DataFile m_writeDataFile;
        /// <summary>
        /// Export buffer reused across VSA exports; its Count is reset to the requested length on
        /// each one.
        /// </summary>
        private IQArray m_vsaExportData = new IQArray();
        private DoSomethingWithData m_stuffDataInIQArray;

        // Methods
        public IQRecord(IDataCache dataCache)
        {
            this.m_dataCache = dataCache;
            this.m_completed = false;
            this.m_settings = new RFDataSettings();
            this.m_stuffDataInIQArray = new DoSomethingWithData(this.StuffDataInIQArray);
        }

        public override object GetDataSettingsObject()
        {
            return this.m_settings;
        }

        public double ScalingFactor
        {
            get { return this.m_scalingFactor; }
            set { this.m_scalingFactor = value; }
        }

        public bool Completed
        {
            get { return this.m_completed; }
            set { this.m_completed = value; }
        }

        /// <summary>
        /// Clamps count to the samples transferred, so a count of 5000 with 3000 transferred reads
        /// 3000, then resizes retArray to the samples actually read; any failure leaves it empty
        /// and returns false.
        /// </summary>
        public bool GetData(int startIndex, int count, IQArray retArray)
        {
            bool success = true;
            count = (int) Math.Min(count, this.m_numSamplesTransferred);
            retArray.Count = count;
            this.m_getDataArray = retArray;
            try
            {
                int samplesRead = this.InternalGetData(startIndex, count, null, this.m_stuffDataInIQArray);
                retArray.Count = samplesRead;
            }
            catch (Exception exception)
            {
                retArray.Count = 0;
                success = false;
                string message = exception.Message;
            }
            return success;
        }

        public bool GetData2(int startIndex, int count, out IQArray retArray)
        {
            retArray = new IQArray();
            return this.GetData(startIndex, count, retArray);
        }

        /// <summary>
        /// Returns false with nothing read; GetDoubleData2 likewise returns false and gives a null
        /// array.
        /// </summary>
        public bool GetDoubleData(int startIndex, int count, IQDoubleArray retArray)
        {
            retArray.Count = 0;
            return false;
        }

        public bool GetDoubleData2(int startIndex, int count, out IQDoubleArray retArray)
        {
            retArray = null;
            return false;
        }

        /// <summary>
        /// Streams raw, unscaled ints to the file chunk by chunk; returns false when nothing was
        /// read, on abort or on any error.
        /// </summary>
        public bool WriteData(RSA6100DataFile dataFile, AbortDelegate shouldAbort, int offset, int length)
        {
            bool success = true;
            this.m_writeDataFile = dataFile;
            try
            {
                int samplesRead = this.InternalGetData(offset, length, shouldAbort, new DoSomethingWithData(this.StuffDataInDataFile));
                success = samplesRead != 0;
            }
            catch (Exception exception)
            {
                success = false;
                string message = exception.Message;
            }
            return success;
        }

        public bool WriteData(VSAFileWriterWrapper dataFile, AbortDelegate shouldAbort, int offset, int length)
        {
            bool success = true;
            try
            {
                // The buffer must be sized before reading, since StuffDataInIQArray writes into it
                // by index.
                this.m_vsaExportData.Count = length;
                this.m_getDataArray = this.m_vsaExportData;
                int samplesRead = this.InternalGetData(offset, length, shouldAbort, new DoSomethingWithData(this.StuffDataInIQArray));
                if (samplesRead > 0)
                {
                    // Writes only the samples actually read, tagged with the record's center and
                    // sampling frequencies.
                    dataFile.WriteFile(this.m_settings.CenterFrequency, this.m_settings.SamplingFrequency, this.m_vsaExportData, 0, samplesRead);
                }
                success = samplesRead != 0;
            }
            catch (OutOfMemoryException exception)
            {
                this.m_vsaExportData.Count = 0;
                GC.Collect();
                string message = exception.Message;
                throw new InvalidOperationException("There is insufficient virtual memory to complete the operation");
            }
            catch (Exception exception)
            {
                success = false;
                string message = exception.Message;
            }
            return success;
        }

        /// <summary>
        /// Resets the sample count and asks the cache for a write of requestedSize*2 ints; a size
        /// of zero or less leaves xfrBuffer null and zero transfers.
        /// </summary>
        public void PrepareForDataTransfer(long requestedSize, out int[] xfrBuffer, out int numberOfTransfersRequired)
        {
            xfrBuffer = null;
            numberOfTransfersRequired = 0;
            this.m_numSamplesTransferred = 0L;
            if (requestedSize > 0L)
            {
                this.m_dataCache.PrepareWrite(base.RecordSetID, base.ID, requestedSize * 2L, out xfrBuffer, out numberOfTransfersRequired);
            }
        }

        public void TransferData(long offset, long numberSamples)
        {
            if (numberSamples > 0L)
            {
                // Callers pass offsets and lengths in samples while the cache works in ints, hence
                // the doubling.
                this.m_dataCache.WriteData(base.RecordSetID, base.ID, offset * 2L, numberSamples * 2L);
                this.m_numSamplesTransferred += numberSamples;
            }
        }

        public void TransferComplete()
        {
            // Closes the cache write only when the record is marked completed and at least one
            // sample arrived.
            if (this.m_completed && (this.m_numSamplesTransferred > 0L))
            {
                this.m_dataCache.CloseWrite(base.RecordSetID, base.ID);
            }
        }

        private int InternalGetData(int StartIndex, int Count, AbortDelegate shouldAbort, DoSomethingWithData del)
        {
            // Nothing is read when Count is zero, the start lies past the acquired samples, or the
            // record has no record set.
            if ((Count == 0) || ((StartIndex >= this.m_settings.AcquisitionSamples) || (base.RecordSetID < 0)))
            {
                return 0;
            }
            int startInt = StartIndex * 2;
            int intCount = Count * 2;
            int[] dataBuffer;
            uint startAddress = 0;
            int intsRead = 0;
            // Each request asks for at most one read buffer's worth of ints.
            int size = (intCount > this.m_dataCache.ReadBufferSize) ? this.m_dataCache.ReadBufferSize : intCount;
            startAddress = (uint)startInt;
            int sampleOffset = 0;
            int intsLeft = intCount;
            do
            {
                // Abort is checked before each chunk and discards the whole read by returning 0,
                // even after chunks were handed to del.
                if ((shouldAbort != null) && shouldAbort())
                {
                    return 0;
                }
                int chunkInts;
                // The cache hands out its one read buffer: its lock is held until del has copied
                // it, so another reader (a save beside the running analysis) cannot refill it.
                lock (this.m_dataCache)
                {
                    chunkInts = (int)this.m_dataCache.ReadData(base.RecordSetID, base.ID, startAddress, (uint)size, out dataBuffer);
                    if (chunkInts == 0)
                    {
                        // A zero-length read ends the loop early; the samples read so far are
                        // still returned.
                        break;
                    }
                    del(chunkInts, sampleOffset, dataBuffer);
                }
                intsRead += chunkInts;
                startAddress += (uint)chunkInts;
                intsLeft -= chunkInts;
                // sampleOffset is the IQ index where the next chunk lands.
                sampleOffset += chunkInts / 2;
                // Shrinks the last request to what remains: 1000 samples with a 512-int buffer
                // read 512, 512, 512, then 464 ints, returning 2000 / 2 = 1000 samples.
                if ((intsLeft - size) <= 0)
                {
                    size = intsLeft;
                    continue;
                }
            }
            while (intsLeft > 0);
            return (intsRead / 2);
        }

        private void StuffDataInIQArray(int numInts, int iqOffset, int[] dataBuffer)
        {
            int iqIndex = iqOffset;
            // Walks the chunk in I,Q pairs, scaling each int by m_scalingFactor into a float IQ
            // stored from iqOffset onward.
            for (uint i = 0; i < numInts; i += 2)
            {
                IQ iq;
                iq.I = (float)(dataBuffer[i] * this.m_scalingFactor);
                iq.Q = (float)(dataBuffer[i + 1] * this.m_scalingFactor);
                this.m_getDataArray[iqIndex++] = iq;
            }
        }

        private void StuffDataInDataFile(int numInts, int iqOffset, int[] data)
        {
            // Appends the chunk's raw ints in arrival order, with no scaling.
            this.m_writeDataFile.WriteSamples(data, 0, numInts);
        }

        // Nested Types
        public delegate bool AbortDelegate();

        /// <summary>
        /// Receives the number of ints in the chunk, the IQ index where the chunk starts, and the
        /// cache buffer that holds it.
        /// </summary>
        private delegate void DoSomethingWithData(int numInts, int iqOffset, int[] data);
    }
}
