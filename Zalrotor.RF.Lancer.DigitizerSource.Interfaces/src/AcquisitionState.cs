namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System;

    /// <summary>
    /// This enum defines the different acquition states the source can be in.
    /// </summary>
    [Serializable]
    public enum AcquisitionState
    {
        /// <summary>
        /// The source is currently acquiring data.
        /// </summary>
        Acquiring,

        /// <summary>
        /// The source has stopped acquiring data, and is transferring data to the host *Not
        /// available for all hardware*
        /// </summary>
        Transferring,
        
        /// <summary> The source has stopped acquiring data.  
        ///           The data is now being analyzed.
        /// </summary>
        WaitingForAnalysis,

        /// <summary>
        /// The acquisition is stopped.
        /// </summary>
        Stopped
    }
}
