/*
 * Lists what can set the audio demodulation tuning frequency: marker 0 (shown as MR), markers 1 to
 * 4, the selected marker, or the measurement frequency. Each ValueDescription holds the text shown
 * for its value.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// What sets the audio demodulation tuning frequency.
    /// </summary>
    [Serializable]
    public enum AudioDemodFrequencyControl
    {
        [ValueDescription("MR")]
        Marker0,
        [ValueDescription("M1")]
        Marker1,
        [ValueDescription("M2")]
        Marker2,
        [ValueDescription("M3")]
        Marker3,
        [ValueDescription("M4")]
        Marker4,
        [ValueDescription("Selected Marker")]
        SelectedMarker,
        [ValueDescription("Meas Freq")]
        MeasFreq
    }
}
