namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// This enum types defines the different acquisition control modes.
    /// </summary>
    [Serializable]
    public enum AcqControl
    {
        /// <summary>
        /// This means all paramters are determined by acquisition.  
        /// Bandwidth is first, Acq Samples second
        /// In this mode, it will override the acquisition samples value.
        /// </summary>
        [ValueDescription("All Auto (recommended)")]
        Auto,

        /// <summary>
        /// This mode allows for some control of acquision bandwidth based on samples
        /// In this mode, it will override the acquisition samples value.
        /// </summary>
        [ValueDescription("Acq BW, Acq Samples")]
        BWSamples,

        /// <summary>
        /// This mode allows for some control of the acquisition bandwidth based
        ///  on lenght in time.  In this mode, it will override Acquisition Samples value. 
        /// </summary>
        [ValueDescription("Acq BW, Acq Length")]
        BWLength
    }
}
