/*
 * Chooses which history records a save covers, widening from the current acquisition at 0 to all
 * of history at 3.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// History records to be saved.
    /// </summary>
    [Serializable]
    public enum SaveDataRecordSelection
    {
        [ValueDescription("Current acquisition")]
        CurrentAcquisition = 0,
        /// <summary>
        /// The label says frame where the name says history.
        /// </summary>
        [ValueDescription("Current frame")]
        CurrentInHistory = 1,
        [ValueDescription("Selected frames")]
        SelectedFromHistory = 2,
        [ValueDescription("All in history")]
        AllFromHistory = 3
    }
}
