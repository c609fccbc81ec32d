/*
 * Enum-selection control for SpectrumTracePoints values, with no added behaviour.
 */
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrumTracePointsControl : EnumControl<SpectrumTracePoints>
    {
    }
}
