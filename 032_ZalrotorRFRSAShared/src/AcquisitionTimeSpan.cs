using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The part of an acquisition record that a result covers: a start and length in seconds from
    /// the record's time reference, and the ids of the record and its record set.
    /// </summary>
    [Serializable]
    public partial class AcquisitionTimeSpan
    {
        public static readonly AcquisitionTimeSpan InvalidTimeSpan = new AcquisitionTimeSpan(default(TimeStamp), 0, 0, -1, -1);

        private readonly TimeStamp m_timeReference;
        private readonly double m_start;
        private readonly double m_length;
        private readonly int m_recordId;
        private readonly int m_recordSetId;

        public AcquisitionTimeSpan(TimeStamp timeReference, double start, double length, int recordId, int recordSetId)
        {
            m_timeReference = timeReference;
            m_start = start;
            m_length = length;
            m_recordId = recordId;
            m_recordSetId = recordSetId;
        }

        public TimeStamp TimeReference { get { return m_timeReference; } }
        public double Start { get { return m_start; } }
        public double Length { get { return m_length; } }
        public double End { get { return m_start + m_length; } }
        public int RecordId { get { return m_recordId; } }
        public int RecordSetId { get { return m_recordSetId; } }
        public bool Valid { get { return m_recordSetId >= 0; } }
    }
}
