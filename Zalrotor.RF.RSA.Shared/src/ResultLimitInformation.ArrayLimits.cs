namespace Zalrotor.RF.RSA.Shared
{
    public partial class ResultLimitInformation
    {
        /// <summary>
        /// Limit information of a waveform result (a trace) and its limit range.
        /// </summary>
        public ResultLimitInformation(string measurementId, string measurementName, int id, DisplayAttributes attributes,
            ArrayLimitType limitType, double lowerLimit, double upperLimit, double limit, ArrayResultDomain[] domains)
            : this(measurementId, measurementName, id, attributes)
        {
            m_typeOfResult = ResultType.Waveform;
            m_lowerLimit = lowerLimit;
            m_upperLimit = upperLimit;
            m_limit = limit;
        }
    }
}
