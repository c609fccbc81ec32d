using System;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Enum for phase units
    /// </summary>
    [Serializable]
    public enum AnalysisPhaseUnits
    {
        /// <summary>
        /// Degrees
        /// </summary>
        Degrees,

        /// <summary>
        /// Radians
        /// </summary>
        Radians
    }
}
