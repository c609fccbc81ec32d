using System;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// The carrier amplitude detect mode, based on average or median value.
    /// </summary>
    [Serializable]
    public enum CarrierAmplitudeDetect
    {
        /// <summary>
        /// Explicit values keep serialized settings stable if members are reordered.
        /// </summary>
        Average = 0,
        Median = 1
    }
  
}
