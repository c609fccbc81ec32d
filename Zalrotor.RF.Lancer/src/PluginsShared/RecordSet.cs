/*
 * Holds at most one record for a measurement, along with an ID, a size and a flag that records
 * whether the ready event has fired. Insert keeps only the first record passed in, so NumRecords,
 * GetRecord, GetLatestRecord and Completed all read that single slot. Clear disposes the held
 * record and resets every field so the instance can be reused. Dispose releases the base resources
 * and then the record.
 */
using System.Runtime.Serialization.Formatters.Binary;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class RecordSet : Zalrotor.RF.RSA.Shared.RemotableObject, Zalrotor.RF.RSA.Shared.IRecordSet
    {
        #region private data
        private Zalrotor.RF.RSA.Shared.IRecord m_record;
        private int m_id;
        private string m_measurementId = string.Empty;
        private bool m_recordSetReadyFired;
        /// <summary>
        /// Set by callers and returned as given; it is not derived from the number of records held.
        /// </summary>
        private int m_size;
        #endregion

        #region constructor
        public RecordSet()
            : base()
        {
            //do nothing for now
        }

        #endregion

        #region implemented properties and methods

        public int Size
        {
            get
            {
                return this.m_size;
            }
            set
            {
                this.m_size = value;
            }
        }

        public int NumRecords
        {
            get 
            {
                // The set has a single slot, so the count is 1 once Insert has stored a non-null
                // record and 0 otherwise.
                if (m_record != null) return 1;

                return 0;
            }
        }

        public string MeasurementId
        {
            get
            {
                return this.m_measurementId;
            }
            set
            {
                this.m_measurementId = value;
            }
        }

        public Zalrotor.RF.RSA.Shared.IRecord GetRecord(int recordNumber)
        {
            // Only index 0 maps to the slot; any other number, such as 1 or -1, yields null.
            if (recordNumber == 0) return m_record;
            else return null;
        }

        public Zalrotor.RF.RSA.Shared.IRecord GetLatestRecord()
        {
            return m_record;
        }


        public int ID
        {
            get
            {                
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        public override void Dispose()
        {
            //clean up IRemotable base class resources
            base.Dispose();
            if (m_record != null) m_record.Dispose();
        }

        #endregion

        #region DPX only support methods uses by runtime server object

        /// <summary>
        /// Stores the record if the set does not hold one yet.
        /// </summary>
        /// <param name="record"></param>
        public void Insert(Zalrotor.RF.RSA.Shared.IRecord record)
        {
            // A second Insert is ignored while a record is held, so the first record stays until
            // Clear empties the slot.
            if (m_record == null)
            {
                m_record = record;
            }

            return;
        }

        public bool Completed
        {
            // True as soon as the single slot is filled.
            get { return (this.NumRecords == 1); }
        }

        /// <summary>
        /// Signals that RecordSetDoneEvent has been fired with this instance.
        /// </summary>
        public bool RecordSetReadyFired
        {
            get
            {
                return m_recordSetReadyFired;
            }
            set
            {
                m_recordSetReadyFired = value;
            }
        }

        public void Clear()
        {
            // The held record is disposed before its reference is dropped, so callers must not
            // keep using it after Clear.
            if (m_record != null) m_record.Dispose();
            m_recordSetReadyFired = false;
            m_id = -1;
            m_size = 0;
            m_measurementId = string.Empty;
            m_record = null;
        }
        #endregion
    }
}
