using System;
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Returned as part of the Set method return values
    /// Purpose:  To identify what was returned following a Set action.
    /// </summary>
    [Serializable()]
    public enum SetVal
    {
        NotSet = 0,
        OK = 1,
        NoChange = 2,
        /// <summary>
        /// Quantized means the value was set but adjusted to an allowed step.
        /// </summary>
        Quantized = 3,
        QuantizedNoChange = 4,
        /// <summary>
        /// NoChangeDisabled reports no change because the item was disabled.
        /// </summary>
        NoChangeDisabled = 5,
        /// <summary>
        /// The value or attribute failed validation and was refused.
        /// </summary>
        OutOfRange = 6,
        /// <summary>
        /// Refused because the option it needs is not licensed.
        /// </summary>
        NotLicensed = 7,
        /// <summary>
        /// Notification of an update, not the result of a set.
        /// </summary>
        UpdateNotify = 8
    }
}
