namespace Zalrotor.RF.RSA
{
    using System;

    /// <summary>
    /// Provides access to application version information.
    /// </summary>
    internal class ApplicationVersionInfo
    {
        /// <summary>
        /// Version string reported for the application.
        /// </summary>
        public const string Version = "2.1.0091";
    }
}
