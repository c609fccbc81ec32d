using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Allows the user to indicate which record they are referring to.
    /// </summary>
    public enum WhichRecordSetId
    {
        // when using this id and it is the latest acquisition it will not
        // have a valid record setId embedded in it, yet.
        LatestValid = 0,
        /// <summary>
        /// EarliestValid and Exact count from LatestValid at zero.
        /// </summary>
        EarliestValid = 1,
        Exact = 2
    }
}
