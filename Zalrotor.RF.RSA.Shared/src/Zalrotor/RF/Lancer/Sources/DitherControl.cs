using System;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Enumeration of dither control settings.
    /// </summary>
    [Serializable]
    public enum DitherControl
    {
        /// <summary>
        /// No preference.
        /// </summary>
        DoNotCare,

        /// <summary>
        /// Dither on.
        /// </summary>
        On,

        /// <summary>
        /// Dither off.
        /// </summary>
        Off
    }
}
