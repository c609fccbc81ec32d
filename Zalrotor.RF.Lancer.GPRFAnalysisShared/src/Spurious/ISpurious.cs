using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// One spur found by the spurious search, with its range, amplitudes and the limits at it.
    /// </summary>
    public interface ISpurious
    {
        string Range { get; }
        bool ViolatesLimits { get; }
        bool ViolatesAbsoluteLimits { get; }
        bool ViolatesRelativeLimits { get; }
        IScalarResult Frequency { get; }
        IScalarResult RelativeFrequency { get; }
        IScalarResult PeakAbsoluteAmplitude { get; }
        IScalarResult LimitAtPeakAbsolute { get; }
        IScalarResult PeakRelativeAmplitude { get; }
        IScalarResult LimitAtPeakRelative { get; }
    }
}
