/*
 * Names the two ACPR optimization choices, realtime bandwidth or dynamic range, each with a
 * display label.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    [Serializable]
    public enum ACPROptimization
    {
        [ValueDescription("Realtime BW")]
        OptimizeForRealtimeBW = 0,

        [ValueDescription("Dynamic Range")]
        OptimizeForDynamicRange
    }
}
