using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Drop-down list bound to a pulse result type.
    /// </summary>
    public class PulseResultTypeControl : EnumControl<PulseResultType>
    {
    }
}
