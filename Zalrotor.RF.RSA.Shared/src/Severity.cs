using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Returned from the PI info in 3gp pdf.
    /// Purpose:  To identify the severity level of a PI
    /// </summary>
    [Serializable()]
    public enum Severity
    {
        /// <summary>
        /// Lower numbers are more severe: Fatal is 1 and Uninitialized is 8.
        /// </summary>
        Uninitialized = 8,
        Informational = 7,
        Warning = 6,
        Low = 5,
        Medium = 4,
        High = 3,
        Severe = 2,
        Fatal = 1
    }
}
