/*
 * Declares a lookup from a trace index to a symbol number, returned through an out parameter.
 */
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public interface ISymbolResult
    {
        bool GetSymbolNumber(int traceIndex, out int symbolNumber);
    }
}
