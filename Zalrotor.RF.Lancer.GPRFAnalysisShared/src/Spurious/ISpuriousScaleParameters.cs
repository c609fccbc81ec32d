/*
 * Declares the graph's axes as parameter objects: a frequency axis with start, stop and auto scale
 * plus one axis window for linear display and one for log, and a vertical axis given as top and
 * bottom, dB per division and scale.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Frequency (linear or log) and power axes of the spurious graph.
    /// </summary>
    public interface ISpuriousScaleParameters
    {
        INumericParameter FrequencyStart { get; }
        INumericParameter FrequencyStop { get; }
        IBooleanParameter FrequencyAutoScale { get; }
        IBooleanParameter LogFrequencyDisplay { get; }
        IAxisWindow LinFrequencyDisplayAxisWindow { get; }
        IAxisWindow LogFrequencyDisplayAxisWindow { get; }
        IBooleanParameter VerticalAutoScale { get; }
        IBooleanParameter VerticalResetScale { get; }
        INumericParameter TopOfGraph { get; }
        INumericParameter BottomOfGraph { get; }
        INumericParameter dBPerDiv { get; }
        INumericParameter VerticalScale { get; }
        IAxisWindow VerticalAxisWindow { get; }
    }
}
