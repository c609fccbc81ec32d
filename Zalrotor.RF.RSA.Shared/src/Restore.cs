using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Different modes of restore.
    /// </summary>
    [Serializable()]
    public enum RestoreType
    {
        /// <summary>
        /// No restore is desired.
        /// </summary>
        None = 3,

        /// <summary>
        /// Restore the waveforms, channel data and setup for analysis given.
        /// </summary>
        AnalysisId = 0,

        /// <summary>
        /// One time override clone analysis selection and restore from that analysis's data.
        /// </summary>
        CloneAnalysis = 2,

        /// <summary>
        /// DEPRECATED
        /// </summary>
        AnalysisType = 1
    }

    /// <summary>
    /// When restoring an analysis, this defines what restore instructions are needed.
    /// </summary>
    [Serializable()]
    public struct RestoreInstructions
    {
        /// <summary>
        /// TypeOfRestore explains what type of restore is desired.
        /// </summary>
        public RestoreType TypeOfRestore;

        /// <summary>
        /// CloneAnalysisId defines a one time override in analysis clone selection; two analysis with the same analysis type cannot clone and the analysis must have data captured.
        /// </summary>
        public Identifier CloneAnalysisId;
    }

    /// <summary>
    /// Defines the type of restoration currently in process.
    /// </summary>
    [Serializable()]
    public enum RestoreTypeInProgress
    {
        /// <summary>
        /// Restoring data.
        /// </summary>
        Data = 0,

        /// <summary>
        /// Restoring setup.
        /// </summary>
        Setup = 1,

        /// <summary>
        /// Not restoring.
        /// </summary>
        None = 2
    }
}
