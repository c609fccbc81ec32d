using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    /// <summary>
    /// The status conditions the GP RF analysis measurements raise by number.
    /// </summary>
    internal static class StatusConditionMessages
    {
        public const int SetupFailure = (int)LancerPIErrors.SetupFailure;
        public const int DspFailure = (int)LancerPIErrors.AnalysisFailure;
        public const int UndersizedIQAcquisition = (int)LancerPIErrors.AcqDataTooShort;
    }
}
