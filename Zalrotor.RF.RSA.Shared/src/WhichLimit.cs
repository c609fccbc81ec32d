using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Defines the various measurement types
    /// Purpose:  Used for Error Messages and trace results
    /// <remarks>
    /// Do not change the enum values here.  Not only will existing programs BREAK, but
    /// existing ScriptWriter ALRs will also BREAK.
    /// </remarks>
    /// </summary>
    [Serializable()]
    public enum WhichLimit
    {
        /// <summary>
        /// These values must not change, because stored programs depend on them.
        /// </summary>
        Upper = 0,
        Lower = 1,
        NA = 2
    }
}
