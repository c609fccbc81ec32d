/*
 * Groups one bandwidth result: the bandwidth, the reference power, the left and right edge
 * frequencies, and the level at each edge in absolute and relative form.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    public interface IBWResult
    {
        IScalarResult Bandwidth { get; }
        IScalarResult ReferencePower { get; }

        IScalarResult LeftFrequency { get; }
        IScalarResult RightFrequency { get; }

        IScalarResult LeftLevelAbsolute { get; }
        IScalarResult RightLevelAbsolute { get; }

        IScalarResult LeftLevelRelative { get; }
        IScalarResult RightLevelRelative { get; }
    }
}
