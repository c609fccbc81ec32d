using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Demodulation setting.
    /// </summary>
    [Serializable]
    public enum AudioDemodulationMode
    {
        /// <summary>
        /// Amplitude Modulation.
        /// </summary>
        AM,

        /// <summary>
        /// Frequency Modulation.
        /// </summary>
        FM
    }

    /// <summary>
    /// Enumerations demodulation status settings.
    /// </summary>
    [Serializable]
    public enum AudioDemodulationStatus
    {
        /// <summary>
        /// Audio disabled.
        /// </summary>
        Disabled,

        /// <summary>
        /// Audio enabled, but remains disabled due to other config error.
        /// </summary>
        DisabledConfigError,

        /// <summary>
        /// Audio enabled, but disabled due to IF outside of acq BW.
        /// </summary>
        DisabledIFOutOfAcqBW,

        /// <summary>
        /// Audio enabled, but disabled due to power trigger being used.
        /// </summary>
        DisabledPowerTriggerInUse,

        /// <summary>
        /// Audio enabled, but disabled because swept mode in use.
        /// </summary>
        DisabledSweptMode,

        /// <summary>
        /// Audio enabled, but disabled because trigger being used.
        /// </summary>
        DisabledTriggerInUse,

        /// <summary>
        /// Audio enabled, but disabled because center tuning outside range.
        /// </summary>
        DisabledTunedOutOfRange,

        /// <summary>
        /// Audio enabled.
        /// </summary>
        Enabled
    }

    /// <summary>
    /// Audio demodulation settings.
    /// </summary>
    public interface IAudioDemodSettings
    {
        /// <summary>
        /// Enumeration of demodulation types.
        /// </summary>
        IEnumSetting<AudioDemodulationMode> AudioDemodulationMode { get; }

        /// <summary>
        /// Enumeration of demodulation status types.
        /// </summary>
        IEnumReadOnlySetting<AudioDemodulationStatus> AudioDemodulationStatus { get; }

        /// <summary>
        /// Gets the enable.
        /// </summary>
        /// <value>The enable.</value>
        IBooleanSetting Enable { get; }

        /// <summary>
        /// Gets the requested audio bandwidth.
        /// </summary>
        /// <value>The audio bandwidth.</value>
        INumericSetting RequestedIFBandwidth { get; }

        /// <summary>
        /// Gets the tuning offset frequency.
        /// </summary>
        /// <value>The tuning offset frequency.</value>
        INumericSetting TuningOffsetFrequency { get; }

        /// <summary>
        /// Gets the audio gain.
        /// </summary>
        /// <value>The gain.</value>
        INumericSetting AudioGain { get; }
    }
}
