using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Pass/Fail limit type
    /// </summary>
    [Serializable()]
    public enum ScalarLimitType
    {
        /// <summary>
        /// Implicit values are 0, 1 and 2, so inserting a member renumbers the ones after it.
        /// </summary>
        Lower,
        Upper,
        LowerAndUpper
    }
}
