/*
 * Holds the phase noise graph's axis settings. Unlike the OBW scale, the horizontal axis has
 * display start and stop, a log-frequency switch, and no auto-scale flag, while the vertical group
 * has the same members as OBW's.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    public interface IPhaseNoiseScaleParameters
    {
        INumericParameter DisplayStart { get; }
        INumericParameter DisplayStop { get; }

        IBooleanParameter HorizontalResetScale { get; }
        IBooleanParameter HorizontalZoomed { get; }
        IBooleanParameter LogFrequencyDisplay { get; }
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
