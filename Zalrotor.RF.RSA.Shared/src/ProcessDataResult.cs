using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// When ProcessData is called, this is the return result.  Useful for knowing
    /// that the active analysis has full results or just partial results.
    /// </summary>
    [Flags]
    public enum ProcessDataResult :
        int
    {
        /// <summary>
        /// The active analysis has complete results ready for consumption.
        /// </summary>
        FullResultsComplete = 1,

        /// <summary>
        /// The active analysis has only partial results ready for consumption.
        /// </summary>
        PartialResultsComplete = 2,

        /// <summary>
        /// There are no results for the active analysis.  Perhaps trace detection is disabled.
        /// </summary>
        NoResults = 4,

        /// <summary>
        /// Something went wrong -- see exception.
        /// </summary>
        ErrorEncountered = 8,

        /// <summary>
        /// Results will get batched.
        /// </summary>
        NoConsumerWait = 128
    }
}
