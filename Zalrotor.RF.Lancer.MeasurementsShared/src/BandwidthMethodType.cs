namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// How the amplitude vs time bandwidth is set: by the measurement bandwidth (span) or by a time domain bandwidth (RBW).
    /// </summary>
    [Serializable]
    public enum BandwidthMethodType
    {
        [ValueDescription("Measurement BW")]
        Span,
        [ValueDescription("Time Domain BW")]
        TimeDomainBW
    }
}
