/*
 * Picks between the OBW result and the x dB bandwidth result.
 */
using System;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    [Serializable]
    public enum WhichBandwidthResult
    {
        OBW,
        xdBBW
    }
}
