using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This interpolation is used to compute the value of a waveform given the x location on the screen.
    /// The justification how many pixels represents a single x value.
    /// </summary>
    [Serializable()]
    public enum XInterpolation
    {
        /// <summary>
        /// Logarithmic maps x to screen position on a log scale.
        /// </summary>
        Linear = 0,
        Logarithmic = 1
    }
}
