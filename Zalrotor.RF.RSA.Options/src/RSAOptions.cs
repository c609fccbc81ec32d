using System;
using System.Configuration;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Options
{
    /// <summary>
    /// The options object of the system: the enabled options and the all-options licence.
    /// </summary>
    public class RSAOptions : RemotableObject, IRSAOptions
    {
        private IEnabledOptions m_enabledOptions;
        private IAllOptions m_allOptions;

        public RSAOptions(IEnabledOptions enabledOptions, IAllOptions allOptions)
        {
            m_enabledOptions = enabledOptions;
            m_allOptions = allOptions;
        }

        public IEnabledOptions EnabledOptions
        {
            get { return m_enabledOptions; }
        }

        public IAllOptions AllOptions
        {
            get { return m_allOptions; }
        }

        /// <summary>
        /// On when the executable's config sets appSettings "DebuggingEnabled" to true; off by default.
        /// </summary>
        public bool DebuggingEnabled
        {
            get { return string.Equals(ConfigurationManager.AppSettings["DebuggingEnabled"], "true", StringComparison.OrdinalIgnoreCase); }
        }

        public bool StartupAlignmentDisable
        {
            get { return false; }
        }

        public bool CalibrationEnabled
        {
            get { return false; }
        }
    }
}
