using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Reference for the relative spur levels: the measured carrier, a manual power, or none.
    /// </summary>
    [Serializable]
    public enum PowerReferenceSelection
    {
        [ValueDescription("Carrier")]
        Carrier = 0,

        [ValueDescription("Manual")]
        Manual,

        [ValueDescription("None")]
        None
    }
}
