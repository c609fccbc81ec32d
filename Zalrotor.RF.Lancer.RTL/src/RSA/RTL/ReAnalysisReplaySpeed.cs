namespace Zalrotor.RF.RSA.RTL
{
    /// <summary>
    /// Values of the reanalysis ReplaySpeed parameter: the pause between replayed records.
    /// </summary>
    public enum ReAnalysisReplaySpeed
    {
        Off = 0,
        Slow100ms = 1,
        Slower200ms = 2,
        Slower500ms = 3,
        Slower1000ms = 4
    }
}
