using System;
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Defines the type of state save to be performed
    /// Purpose:  To allow flexibility in saving separate state types
    /// </summary>
    [Serializable()]
    public enum SaveType
    {
        // Save associated state data by Analysis id
        AnalysisId = 0,
        /// <summary>
        /// AnalysisId is zero, so a default-initialized SaveType means save by analysis.
        /// </summary>
        None = 1
    }
}
