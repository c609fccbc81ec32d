using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>Status condition of the AM measurement (a LancerPIErrors number).</summary>
    internal static class ConditionID
    {
        public const int AnalysisLength = (int)LancerPIErrors.InsufficientAnalysisLength;
    }
}
