using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Which spurs are listed: only those that violate their limits, or all of them.
    /// </summary>
    [Serializable]
    public enum SpursSelection
    {
        [ValueDescription("Over Limit")]
        spursOnly = 0,

        [ValueDescription("All")]
        All
    }
}
