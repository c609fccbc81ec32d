using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// Trace settings of the CCDF view: enable, freeze and save/recall of trace 1 (the measured
    /// curve); the curve has no detection or function processing.
    /// </summary>
    public class CCDFTraceParametersControl : TraceParametersControl
    {
        public ICCDFTraces Traces
        {
            set { SetTraceParameters(value.Trace1); }
        }
    }
}
