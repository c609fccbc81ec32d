using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// The program's analysis: the RF analysis of the acquired IQ records, with the measurements
    /// its chain adds; its settings are made by AnalysisPluginState.Create (set in SystemIsUp).
    /// </summary>
    public class LancerAnalysis : AnalysisBaseWithProxies
    {
        public static readonly string AnalysisType = typeof(LancerAnalysis).FullName;

        public LancerAnalysis(IRSASystem system)
            : base(system, "Analysis", AnalysisType)
        {
        }
    }
}
