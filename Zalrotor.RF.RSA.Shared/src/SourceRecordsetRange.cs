using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Which record sets of a source, and which time of each record, to save or restore. A
    /// negative record set id stands for the newest; a negative offset or length for the whole
    /// record.
    /// </summary>
    [Serializable]
    public partial class SourceRecordsetRange
    {
        private readonly Identifier m_sourceId;
        private readonly SaveDataRecordSelection m_records;
        private readonly SaveDataTimeSelection m_time;
        private readonly double m_offset;
        private readonly double m_length;

        public int StartRecordsetId = -1;
        public int EndRecordsetId = -1;
        public int SingleRecordSetId = -1;

        public SourceRecordsetRange(Identifier sourceId, SaveDataRecordSelection records, SaveDataTimeSelection time,
            double offset, double length)
        {
            m_sourceId = sourceId;
            m_records = records;
            m_time = time;
            m_offset = offset;
            m_length = length;
        }

        public Identifier SourceId { get { return m_sourceId; } }
        public SaveDataRecordSelection RecordSelection { get { return m_records; } }
        public SaveDataTimeSelection TimeSelection { get { return m_time; } }

        public double TimeOffset
        {
            get { return m_time == SaveDataTimeSelection.Selection ? m_offset : -1; }
        }

        public double TimeLength
        {
            get { return m_time == SaveDataTimeSelection.Selection ? m_length : -1; }
        }
    }
}
