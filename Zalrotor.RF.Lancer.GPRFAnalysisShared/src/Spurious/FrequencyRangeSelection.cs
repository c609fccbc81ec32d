using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Whether every enabled range is measured, or only the selected one.
    /// </summary>
    [Serializable]
    public enum FrequencyRangeSelection
    {
        [ValueDescription("All Ranges")]
        AllRanges = 0,

        [ValueDescription("Single Range")]
        SingleRange
    }
}
