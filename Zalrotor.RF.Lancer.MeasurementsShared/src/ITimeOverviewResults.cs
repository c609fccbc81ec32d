namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the results of the time overview measurement
    /// </summary>
    public interface ITimeOverviewResults
    {
        IWaveformResult PowerTrace { get; }

        IScalarResult TriggerPosition { get; }
    }
}
