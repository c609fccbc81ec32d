namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Signal path choice of the spectrum measurements (member names are what the remote interface maps to).
    /// </summary>
    [Serializable]
    public enum SignalPathSelection
    {
        [ValueDescription("Auto")]
        Auto,
        [ValueDescription("Minimize Sweep Time")]
        MinimizeSweep,
        [ValueDescription("Minimize Noise")]
        MinimizeNoise
    }
}
