namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// State values returned from hwInterface_ReanalysisStateChanged.
    /// </summary>
    public enum ReanalysisState
    {
        /// <summary>
        /// The reanalysis feature is disabled.
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// The reanalysis feature is enabled.
        /// </summary>
        Enabled = 1,

        /// <summary>
        /// The reanalysis feature is active.
        /// </summary>
        Active = 2
    }
}
