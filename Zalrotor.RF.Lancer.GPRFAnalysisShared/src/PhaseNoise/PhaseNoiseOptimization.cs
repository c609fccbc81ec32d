/*
 * Chooses the phase noise optimization: dynamic range, which is the zero value, or speed.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    [Serializable]
    public enum PhaseNoiseOptimization
    {
        [ValueDescription("Dynamic Range")]
        DynamicRange,
        Speed
    }
}
