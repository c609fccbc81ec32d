using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The parameters of one trace of a pulse view.
    /// </summary>
    public interface IStatisticsTraceParameters : ITraceParameters
    {
    }
}
