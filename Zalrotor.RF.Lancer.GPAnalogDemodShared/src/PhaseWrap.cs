/*
 * Chooses between showing phase kept within plus or minus pi and showing it unwrapped.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    [Serializable]
    public enum PhaseWrap
    {
        [ValueDescriptionAttribute("Modulo +/-PI (wrapped)")]
        ModuloPi = 0,
        [ValueDescriptionAttribute("Unwrapped")]
        PhaseUnwrapped = 1
    }
}
