using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Whether the range limits are drawn on the graph.
    /// </summary>
    [Serializable]
    public enum LimitsAppearance
    {
        [ValueDescription("Hidden")]
        Hidden = 0,

        [ValueDescription("Shown")]
        Shown
    }
}
