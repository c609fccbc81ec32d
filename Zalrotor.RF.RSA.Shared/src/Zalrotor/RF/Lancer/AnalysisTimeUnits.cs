using System;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Enumerations of the possible Time Units
    /// </summary>
    [Serializable]
    public enum AnalysisTimeUnits
    {
        /// <summary>
        /// Enum Seconds
        /// </summary>
        Seconds,

        /// <summary>
        /// Enum Symbols
        /// </summary>
        Symbols,

    }
}
