using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The part of an acquisition record that a result covers: a start and length in seconds from
    /// the record's time reference, and the ids of the record and its record set.
    /// </summary>
    [Serializable]
    public partial struct AcquisitionTimeSpan
    {
        public static readonly AcquisitionTimeSpan InvalidTimeSpan = new AcquisitionTimeSpan(default(TimeStamp), 0, 0, -1, -1);

        private TimeStamp m_timeReference;
        private double m_start;
        private double m_length;
        private int m_recordId;
        private int m_recordSetId;

        public AcquisitionTimeSpan(TimeStamp timeReference, double start, double length, int recordId, int recordSetId)
        {
            m_timeReference = timeReference;
            m_start = start;
            m_length = length;
            m_recordId = recordId;
            m_recordSetId = recordSetId;
        }

        public TimeStamp TimeReference { get { return m_timeReference; } set { m_timeReference = value; } }
        public double Start { get { return m_start; } set { m_start = value; } }
        public double Length { get { return m_length; } set { m_length = value; } }
        public double End { get { return m_start + m_length; } }
        public int RecordId { get { return m_recordId; } set { m_recordId = value; } }
        public int RecordSetId { get { return m_recordSetId; } set { m_recordSetId = value; } }
        public bool Valid { get { return m_recordSetId >= 0; } }
    }
}
