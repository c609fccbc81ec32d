/*
 * Holds the limit half of ResultLimitInformation: the result kind, the scalar limit kind and the
 * lower, upper and single limit values. The scalar constructor and the copy constructor first
 * chain to the four-argument constructor for the identity fields, then fill in these fields.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    public partial class ResultLimitInformation
    {
        /// <summary>
        /// Stays Undefined unless a constructor sets Scalar or Waveform.
        /// </summary>
        private ResultType m_typeOfResult = ResultType.Undefined;
        /// <summary>
        /// Only the scalar and copy constructors set this, so a waveform instance keeps the enum's
        /// default value.
        /// </summary>
        private ScalarLimitType m_limitType;
        private double m_lowerLimit;
        private double m_upperLimit;
        private double m_limit;

        /// <summary>
        /// Describes a scalar result with its kind of limit and the limit values.
        /// </summary>
        public ResultLimitInformation(string measurementId, string measurementName, int id, DisplayAttributes attributes,
            ScalarLimitType limitType, double lowerLimit, double upperLimit, double limit)
            : this(measurementId, measurementName, id, attributes)
        {
            m_typeOfResult = ResultType.Scalar;
            m_limitType = limitType;
            m_lowerLimit = lowerLimit;
            m_upperLimit = upperLimit;
            m_limit = limit;
        }

        public ResultLimitInformation(ResultLimitInformation info)
            : this(info == null ? null : info.m_measurementId, info == null ? null : info.m_measurementName,
                info == null ? 0 : info.m_id, info == null ? null : info.m_attributes)
        {
            // A null info has already produced nulls and id 0 in the chained call. Skipping this
            // block leaves it Undefined with zero limits.
            if (info != null)
            {
                m_typeOfResult = info.m_typeOfResult;
                m_limitType = info.m_limitType;
                m_lowerLimit = info.m_lowerLimit;
                m_upperLimit = info.m_upperLimit;
                m_limit = info.m_limit;
            }
        }

        public ResultType TypeOfResult
        {
            get { return m_typeOfResult; }
        }
    }
}
