namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Interface to the traces of the time overview
    /// </summary>
    public interface ITimeOverviewTraces
    {
        ITimeOverviewTraceParameters PowerTrace { get; }
    }
}
