
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Status of a single pulse result
    /// </summary>
    public enum SinglePulseResultStatus
    {
        /// <summary>
        /// Zero is the enum default, so a result whose status is never set reads as no status.
        /// </summary>
        SINGLEPULSE_NO_STATUS = 0,
        SINGLEPULSE_NOT_MEASUREABLE = 1,
        SINGLEPULSE_NO_ERROR = 2
    }
}
