/*
 * Trace parameters with left and right operand trace selections.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IMathTraceParameters : ITraceParameters
    {
        IEnumParameter<TraceSelection> LeftOperand { get; }
        IEnumParameter<TraceSelection> RightOperand { get; }
    }
}
