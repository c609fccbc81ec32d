using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// One CCDF trace: a savable trace with no settings of its own.
    /// </summary>
    internal class CCDFTraceCells : SavableTraceCells, ICCDFTraceParameters
    {
        public CCDFTraceCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace, bool active)
            : base(db, name, description, trace, null, null, active, true)
        {
        }
    }
}
