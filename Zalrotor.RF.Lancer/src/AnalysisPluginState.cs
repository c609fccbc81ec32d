using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Makes the settings (AnalysisCells) of an analysis in the system's state database; handed
    /// to the analyses as their AnalysisPluginStateCreateDelegate.
    /// </summary>
    public static class AnalysisPluginState
    {
        public static IAnalysisParameters Create(IRSASystem sys, IAnalysisInternal analysis)
        {
            return new AnalysisCells((InstrumentStateDatabase)sys.ISDB, "analysis" + analysis.ID, analysis);
        }
    }
}
