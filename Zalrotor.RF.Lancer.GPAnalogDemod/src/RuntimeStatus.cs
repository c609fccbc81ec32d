using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>Status conditions of the FM and PM measurements (LancerPIErrors numbers).</summary>
    internal enum RuntimeStatus
    {
        AnalsisLengthTooShort = LancerPIErrors.InsufficientAnalysisLength
    }
}
