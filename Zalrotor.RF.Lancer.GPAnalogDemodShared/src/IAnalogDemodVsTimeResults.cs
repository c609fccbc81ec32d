/*
 * Results shared by demodulation measurements: peak, RMS or total AM and peak-to-peak scalars, one
 * trace, trigger position, and the detected carrier frequency and phase offsets.
 */
namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    using Zalrotor.RF.RSA.Shared;
    public interface IAnalogDemodVsTimeResults
    {       
        IScalarResult PkPls { get; }
        IScalarResult PkNeg { get; }
        IScalarResult RMS_or_TotalAM { get; }
        IScalarResult PkPk { get; }
        IScalarResult PkPk_2 { get; }
        IWaveformResult ResultTrace { get; }

        IScalarResult TriggerPosition { get; }
        IBooleanParameter CarrierFrequencyDetectionOut { get; }
        IScalarResult FrequencyOffsetOut { get; }
        IScalarResult PhaseOffset { get; }
    }
}
