using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Outcome reported when a pass/fail limit comparison holds.
    /// </summary>
    [Serializable()]
    public enum PassFailLimitComparison
    {
        /// <summary>
        /// Fail is zero here while PassFail.Fail is one; do not cast between the two.
        /// </summary>
        [ValueDescription("fail")]
        Fail = 0,

        [ValueDescription("pass")]
        Pass = 1
    }
}
