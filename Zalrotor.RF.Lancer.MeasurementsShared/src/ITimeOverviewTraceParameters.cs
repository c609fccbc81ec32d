namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Interface to the power trace parameters of the time overview
    /// </summary>
    public interface ITimeOverviewTraceParameters : ISignalVsTimeTraceParameters
    {
    }
}
