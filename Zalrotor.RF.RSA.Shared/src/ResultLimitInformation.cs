using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Describes a result that can be limit tested: which measurement gives it, its index there, and
    /// how it is shown (units, rounding).
    /// </summary>
    [Serializable]
    public partial class ResultLimitInformation
    {
        private readonly string m_measurementId;
        private readonly string m_measurementName;
        private readonly int m_id;
        private readonly DisplayAttributes m_attributes;

        public ResultLimitInformation(string measurementId, string measurementName, int id, DisplayAttributes attributes)
        {
            m_measurementId = measurementId;
            m_measurementName = measurementName;
            m_id = id;
            m_attributes = attributes;
        }

        public string MeasurementId { get { return m_measurementId; } }
        public string MeasurementName { get { return m_measurementName; } }

        /// <summary>
        /// The result's own name, as its display attributes give it.
        /// </summary>
        public string Name { get { return m_attributes == null ? string.Empty : m_attributes.LongName; } }
        public int Id { get { return m_id; } }
        public DisplayAttributes ResultAttributes { get { return m_attributes; } }
    }
}
