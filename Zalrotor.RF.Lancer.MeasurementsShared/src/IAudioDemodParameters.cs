namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the audio demodulation parameters of a spectrum measurement
    /// </summary>
    public interface IAudioDemodParameters
    {
        IBooleanParameter Enabled { get; }

        IEnumParameter<AudioDemodType> DemodType { get; }

        INumericParameter Gain { get; }

        IEnumParameter<AudioDemodFrequencyControl> FreqControl { get; }

        IReadOnlyNumericSetting MeasurementFreq { get; }

        INumericParameter IFBandwidth { get; }
    }
}
