using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Defined to allow programatic setting of Marker Search settings
    /// Purpose:  To be applicable when MarkerSearch usng the IStateMgr
    /// </summary>
    [Serializable()]
    public enum SearchMode
    {
        /// <summary>
        /// Next* modes search relative to the current marker position.
        /// </summary>
        LocalPeak = 0,
        Maximum = 1,
        Minimum = 2,
        NextLeft = 3,
        NextRight = 4,
        NextLarger = 5,
        NextSmaller = 6,
        /// <summary>
        /// Default and None are placed after the real search modes.
        /// </summary>
        Default = 7,
        None = 8
    }
}
