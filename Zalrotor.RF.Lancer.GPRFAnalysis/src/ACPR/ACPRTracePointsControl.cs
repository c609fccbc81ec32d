using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Enum-backed selector control for the number of ACPR trace points.
    /// </summary>
    public class ACPRTracePointsControl : EnumControl<ACPRTracePoints>
    {
    }
}
