using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// If a point is selected to be a Maximum or Minimum, YMaximum and YMinimum can be used as JumpOffsets.
    /// </summary>
    [Flags]
    [Serializable()]
    public enum WaveformPointProperty
    {
        /// <summary>
        /// Flags, so YMaximum | YMinimum is 3 and X is 4.
        /// </summary>
        YMaximum = 1,
        YMinimum = 2,
        X = 4
    }
}
