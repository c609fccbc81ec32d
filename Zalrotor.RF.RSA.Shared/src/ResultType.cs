using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Specifies the data type of a result.
    /// </summary>
    [Serializable()]
    public enum ResultType
    {
        /// <summary>
        /// Scalar result type.
        /// </summary>
        Scalar = 0,


        /// <summary>
        /// Waveform result type.
        /// </summary>
        Waveform = 1,


        /// <summary>
        /// Pass/Fail result type.
        /// </summary>
        PassFail = 2,


        /// <summary>
        /// Undefined result type.
        /// </summary>
        Undefined = 3
    }
}
