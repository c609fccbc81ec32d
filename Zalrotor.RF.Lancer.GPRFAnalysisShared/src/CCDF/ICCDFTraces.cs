/*
 * Groups the three CCDF trace settings, each reachable through its own property.
 */
namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    public interface ICCDFTraces
    {
        ICCDFTraceParameters Trace1 { get; }
        ICCDFTraceParameters Trace2 { get; }
        ICCDFTraceParameters Trace3 { get; }
    }
}
