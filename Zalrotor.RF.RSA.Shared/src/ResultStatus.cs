using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Used by ProcessData to indicate the final state of each scalar or waveform result type
    /// Purpose:  To be used with NSStateMgr Get scalar and waveform methods to obtain returned result state
    /// </summary>
    [Serializable()]
    public enum ResultStatus
    {
        /// <summary>
        /// Ordered from worst to best, so a higher value means a more complete result.
        /// </summary>
        Invalid = 0,
        Disabled = 1,
        ValidPartial = 2,
        ValidComplete = 3
    }
}
