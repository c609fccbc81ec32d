/*
 * Describes one ACPR channel: its name, frequency offset, bandwidth, an inactive flag, and whether
 * it is a main channel.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public interface IACPRChannelParameters : IParameter, IDisposed2, IDefaultable
    {
        string Name { get; }
        INumericParameter FrequencyOffset { get; }
        INumericParameter Bandwidth { get; }
        IBooleanParameter Inactive { get; }
        bool IsMain { get; }
    }
}
