/*
 * Holds the OBW graph's axis settings, split into a horizontal frequency group and a vertical
 * level group. Each group has auto-scale and reset flags, its own range values, and an axis
 * window; the horizontal group adds an offset and a zoom flag.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    public interface IOBWScaleParameters
    {
        INumericParameter FrequencyOffset { get; }
        INumericParameterEx FrequencyScale { get; }
        IBooleanParameter FrequencyAutoScale { get; }
        IBooleanParameter FrequencyResetScale { get; }
        IBooleanParameter FrequencyZoomed { get; }
        IAxisWindow HorizontalAxisWindow { get; }

        IBooleanParameter VerticalAutoScale { get; }
        IBooleanParameter VerticalResetScale { get; }
        INumericParameter TopOfGraph { get; }
        INumericParameter BottomOfGraph { get; }
        INumericParameter dBPerDiv { get; }
        INumericParameter VerticalScale { get; }
        IAxisWindow VerticalAxisWindow { get; }
    }
}
