using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Drop-down list bound to the measurement filter.
    /// </summary>
    public class PulseMeasurementFilterControl : EnumControl<PulseMeasurementFilter>
    {
    }
}
