using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Compare operation to be used against pass/fail limits defined by ScalarLimitType
    /// </summary>
    [Serializable()]
    public enum ScalarLimitComparison
    {
        /// <summary>
        /// Descriptions read as a sentence after the scalar name, e.g. "is less than".
        /// </summary>
        [ValueDescription("is less than")]
        LessThan = 0,

        [ValueDescription("is less than or equal to")]
        LessThanOrEqual = 1,

        [ValueDescription("is equal to")]
        Equal = 2,

        /// <summary>
        /// Order rises from less-than to greater-than; comparisons may rely on these ordinal
        /// values.
        /// </summary>
        [ValueDescription("is greater than or equal to")]
        GreaterThanOrEqual = 3,

        [ValueDescription("is greater than")]
        GreaterThan = 4
    }
}
