using System;

namespace Zalrotor.RF.RSA
{
    /// <summary>
    /// Provides a constant variable containing the current application version
    /// </summary>
    /// <example>
    /// string appVersionInfo = "Version " + Zalrotor.RF.RSA.ApplicationVersionInfo.Version;
    /// 
    /// Conversion to a single version number for artifact packaging:<br/>
    /// Only need three digits of version<br/>
    /// No leading zeros on major or minor version<br/>
    /// No leading zeros on patch version that is less than 10<br/>
    /// Upper version (first three digits) is major * 10 + minor<br/>
    /// Lower version (last two digits) is patch (minimum of 00 to a maximum of 99)
    /// </example>
    internal class ApplicationVersionInfo
    {
        /// <summary>
        /// By the packaging rule above, version 2.1 maps to an upper version of 2·10 + 1 = 21.
        /// </summary>
        public const string Version = "2.1.0091"; 
    }
}
