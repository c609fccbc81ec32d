using System;

namespace Zalrotor.RF.RSA
{
    /// <summary>
    /// Stores version info for the the GPAnalogDemod.
    /// This value needs to be updated whenever a new incremental release is being released.
    /// Internal use only.
    /// 
    /// <note type="note">
    /// /// For each version released,
    /// 
    /// 1. Update the value of constant Version.
    /// 
    /// 2. Update the AssemblyVersion attribute in AssemblyInfo.cs of the Zalrotor.RF.RSA 
    /// project accordingly.
    /// </note>
    /// </summary> 
    internal class ApplicationVersionInfo
    {
        #region Public Attributes

        /// <summary>
        /// Constant version, applicable to all the GPAnalogDemod (Lancer) applications.
        /// </summary>
        public const string Version = "2.1.0091";

        #endregion
    }
}
