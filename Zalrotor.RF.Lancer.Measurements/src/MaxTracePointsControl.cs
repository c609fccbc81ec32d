using Zalrotor.RF.Lancer.GPAnalogDemod;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Entry control the framework creates for a <see cref="MaxTracePoints"/> parameter.
    /// </summary>
    public class MaxTracePointsControl : RSA.HI.EnumControl<MaxTracePoints>
    {
    }
}
