/*
 * Lists the averaging choices for the ACPR measurement: off, time domain, or frequency domain.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    [Serializable]
    public enum ACPRAverageMode
    {
        Off = 0,
        [ValueDescription("Time Domain")]
        TimeDomain,
        [ValueDescription("Frequency Domain")]
        FreqDomain
    }
}
