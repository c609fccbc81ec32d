using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
namespace Zalrotor.RF.Lancer.PluginsShared
{
	/// <summary>
	/// This class represents the lowest level of addressable object for acquisition and results.
	/// Records are placed in to Sets.
	/// </summary>
	
	public abstract class Record : Zalrotor.RF.RSA.Shared.RemotableObject, Zalrotor.RF.RSA.Shared.IRecord
	{
		#region private data
		/// <summary>
		/// Clear sets both IDs to -1, which marks them as not assigned.
		/// </summary>
		private int 
			m_id, 
			m_rsId;

		private Zalrotor.RF.RSA.Shared.RSAArray<Zalrotor.RF.RSA.Shared.IStatusCondition> m_statusConditions;
        /// <summary>
        /// Cached copy of m_statusConditions for the StatusConditions getter; it must be reset to
        /// null whenever the collection changes.
        /// </summary>
        private Zalrotor.RF.RSA.Shared.IStatusCondition[] m_statusConditionsArray;

        private double m_length, m_preAcqLength, m_postAcqLength;
        private decimal m_triggerPosition;

		private Zalrotor.RF.RSA.Shared.TimeStamp m_ts;

		private int m_recordGroup;
		private int m_fastFrameId;
		private int m_numRecordsInFastFrame;
		private int m_fastFrameRecordId;
        private bool m_realTime;
		#endregion

		#region constructors

		public Record() : base() 
		{
			//do nothing for now
		}

        public abstract object GetDataSettingsObject();
		#endregion
		
		#region public properties and methods
		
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

		public int RecordSetID
		{
			get
			{
				return m_rsId;
			}
			set
			{
				m_rsId = value;
			}
		}

        /// <summary>
        /// Returns null when no conditions were ever added. The array is built on first read and
        /// cached until the conditions are added to or cleared.
        /// </summary>
        public Zalrotor.RF.RSA.Shared.IStatusCondition[] StatusConditions
        {
            get
            {
                if ((m_statusConditionsArray == null) && (m_statusConditions != null))
                {
                    m_statusConditionsArray = m_statusConditions.ToArray();
                }
                return m_statusConditionsArray;
            }
        }

        public double Length
        {
            get
            {
                return m_length;
            }
            set
            {
                m_length = value;
            }
        }

        public double PreAcquisitionLength
        {
            get
            {
                return m_preAcqLength;
            }
            set
            {
                m_preAcqLength = value;
            }
        }

        public double PostAcquisitionLength
        {
            get
            {
                return m_postAcqLength;
            }
            set
            {
                m_postAcqLength = value;
            }
        }

        public decimal TriggerPosition
        {
            get
            {
                return m_triggerPosition;
            }
            set
            {
                this.m_triggerPosition = value;
            }
        }

        public Zalrotor.RF.RSA.Shared.TimeStamp Timestamp
		{
			get
			{
				return m_ts;
			}
			set
			{
				m_ts = value;
			}
		}

		public int RecordGroup
		{
			get { return m_recordGroup; }
			set { m_recordGroup = value; }
		}

		public int FastFrameID
		{
			get
			{
				return m_fastFrameId;
			}
			set
			{
				m_fastFrameId = value;
			}
		}

		public int NumberRecordsInFastFrame
		{
			get
			{
				return m_numRecordsInFastFrame;
			}
			set
			{
				m_numRecordsInFastFrame = value;
			}
		}

		public int FastFrameRecordID
		{
			get
			{
				return m_fastFrameRecordId;
			}
			set
			{
				m_fastFrameRecordId = value;
			}
		}

        public bool RealTime
        {
            get
            {
                return m_realTime;
            }
            set
            {
                m_realTime = value;
            }
        }

        /// <summary>
        /// Restores the defaults of a fresh record so it can be reused: IDs -1, lengths and trigger
        /// position 0, timestamp invalid, and RealTime true.
        /// </summary>
        public virtual void Clear()
        {
            ClearStatusConditionsCollection();
            m_ts = TimeStamp.Invalid;
            m_id = -1;
            m_rsId = -1;
            m_length = 0;
            m_preAcqLength = 0;
            m_postAcqLength = 0;
            m_triggerPosition = 0;
            m_recordGroup = 0;
            m_fastFrameId = -1;
            m_numRecordsInFastFrame = 0;
            m_fastFrameRecordId = -1;
            m_realTime = true;
        }

		#endregion
		
		/// <summary>
		/// Adds an array of IStatusCondition objects to the record
		/// if there is no existing collection of status conditions,
		/// one is created. 
		/// </summary>
		/// <param name="conditions">An array of IStatusCondition objects (can be null)</param>
		public void AddStatusConditions(Zalrotor.RF.RSA.Shared.IStatusCondition[] conditions)
		{                                          
            // Null or empty input leaves the record unchanged and does not create the collection.
            if (conditions != null && conditions.Length > 0)
            {
                m_statusConditionsArray = null;
                if (m_statusConditions == null)
                {
                    m_statusConditions = new Zalrotor.RF.RSA.Shared.RSAArray<Zalrotor.RF.RSA.Shared.IStatusCondition>(conditions);
                }
                else
                {               
                    // Appends to the existing conditions; duplicates are kept.
                    m_statusConditions.AddRange(conditions);
                }
            }
		}

        /// <summary>
        /// Adds a List of IStatusCondition objects to the record
        /// if there is no existing collection of status conditions,
        /// one is created. 
        /// </summary>
        /// <param name="conditions">A List of IStatusCondition objects (can be null)</param>
        public void AddStatusConditions(List<Zalrotor.RF.RSA.Shared.IStatusCondition> conditions)
        {
            // Same rule as the array overload: null or empty lists are ignored.
            if (conditions != null && conditions.Count > 0)
            {
                m_statusConditionsArray = null;
                if (m_statusConditions == null)
                {
                    m_statusConditions = new Zalrotor.RF.RSA.Shared.RSAArray<IStatusCondition>(conditions);
                }
                else
                {
                    m_statusConditions.AddRange(conditions);
                }
            }
        }

        /// <summary>
        /// Clears the status conditions.
        /// </summary>
        protected void ClearStatusConditionsCollection()
        {
            // The cache is dropped first so the next StatusConditions read builds it again instead
            // of returning stale conditions.
            m_statusConditionsArray = null;
            if (m_statusConditions != null)
            {
                // The collection is emptied but kept, so later adds append to the same object.
                m_statusConditions.Clear();
            }
        }

    }
	
}
