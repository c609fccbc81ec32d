/*
 * Names three ways of applying processed pulse results: clear, append or both.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public enum PulseProcessResultsType
    {
        ClearOnly,
        ClearAndAppend,
        AppendOnly
    }
}
