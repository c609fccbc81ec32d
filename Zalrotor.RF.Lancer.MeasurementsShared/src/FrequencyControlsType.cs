namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Which frequency controls the spectrum's frequency axis shows.
    /// </summary>
    [Serializable]
    public enum FrequencyControlsType
    {
        [ValueDescription("")]
        UnSet,
        [ValueDescription("Center/Span")]
        CenterFrequencySpan,
        [ValueDescription("Start/Stop")]
        StartStop
    }
}
