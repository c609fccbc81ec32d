using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Outcome of a pass/fail test.
    /// </summary>
    [Serializable()]
    public enum PassFail
    {
        /// <summary>
        /// Invalid means no outcome could be decided, which is neither pass nor fail.
        /// </summary>
        Pass = 0,
        Fail = 1,
        Invalid = 2
    }
}
