namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System;

    /// <summary>
    /// This enum types defines the different input termination modes.
    /// </summary>
    [Serializable]
    public enum InputTermination
    {
        /// <summary>
        /// 50 Ohms termination
        /// </summary>
        FiftyOhms,
            
        /// <summary>
        /// 1 MegOhms termination
        /// </summary>
        OneMegOhms,
            
        /// <summary>
        /// 75 Ohms termination
        /// </summary>
        SeventyFiveOhms,
            
        /// <summary>
        /// All other termination modes
        /// </summary>
        Other,
            
        /// <summary>
        /// Termination is unknown or other
        /// </summary>
        Undefined
    }
}
