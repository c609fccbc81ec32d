/*
 * Describes the ACPR channels by a number of pairs, one channel spacing, and one channel
 * bandwidth.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public interface IBasicACPRParameters : IACPRParameters
    {
        INumericParameter NumberOfPairs { get; }
        INumericParameter ChannelSpacing { get; }
        INumericParameter ChannelBandwidth { get; }
    }
}
