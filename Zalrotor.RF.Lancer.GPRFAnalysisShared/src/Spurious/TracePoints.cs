using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Trace points per range; each description is the point count.
    /// </summary>
    [Serializable]
    public enum TracePoints
    {
        [ValueDescription("801")]
        TP801,

        [ValueDescription("2401")]
        TP2401,

        [ValueDescription("4001")]
        TP4001,

        [ValueDescription("8001")]
        TP8001,

        [ValueDescription("10401")]
        TP10401
    }
}
