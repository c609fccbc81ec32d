/*
 * Lists the limit-test modes: absolute, relative, both, either, or off; the explicit 4 on Off
 * matches its position after the other four.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    [Serializable]
    public enum LimitType
    {
        [ValueDescription("Abs")]
        Absolute = 0,

        [ValueDescription("Rel")]
        Relative,

        [ValueDescription("Abs & Rel")]
        AbsAndRel,

        [ValueDescription("Abs OR Rel")]
        AbsOrRel,

        Off = 4
    }
}
