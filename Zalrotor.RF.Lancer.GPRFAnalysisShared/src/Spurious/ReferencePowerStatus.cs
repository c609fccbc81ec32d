namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// State of the reference power when spurs are given their relative values: Unknown clears them,
    /// Bad keeps the previous ones.
    /// </summary>
    public enum ReferencePowerStatus
    {
        Unknown = 0,
        Good,
        Bad
    }
}
