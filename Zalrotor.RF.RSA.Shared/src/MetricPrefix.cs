using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// All units
    /// </summary>
    [Serializable]
    public enum MetricPrefix
    {
        /// <summary>
        /// Each value is the power-of-ten exponent, so 10^value scales a base unit, e.g. k = 3
        /// gives 1000.
        /// </summary>
        z = -21,
        a = -18,
        f = -15,
        p = -12,
        n = -9,
        [ValueDescription("\u00b5")]    // Greek lower case mu
        u = -6,
        m = -3,
        None = 0,
        k = 3,
        M = 6,
        G = 9,
        T = 12,
        /// <summary>
        /// Auto is not an exponent; 13 only keeps it clear of the real prefixes.
        /// </summary>
        Auto = 13
    }
}
