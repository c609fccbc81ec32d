using System;
using System.Drawing;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Data source information structure - only the properties are presented here
    /// to the client code
    /// </summary>
    [Serializable]
    public class DataSourceInfo : IDataSourceInformation
    {
        /// <summary>Constructor that sets the source specific info</summary>
        /// <param name="type">Type of the source</param>
        /// <param name="displayName">Base name used for default source name</param>
        /// <param name="icon">Default icon used for the source</param>
        /// <param name="supportsSharing">Flag that indicates this source can be shared</param>
        /// <param name="maxInstances">Maximum number of instances of the source supported</param>
        public DataSourceInfo(string type, string displayName, Icon icon, bool supportsSharing, int maxInstances)
        {
            // Stored as given without checks, so maxInstances can be zero or negative. The Icon
            // reference is shared with the caller.
            m_sourceType = type;
            m_name = displayName;
            m_icon = icon;
            m_sharing = supportsSharing;
            m_maxInstances = maxInstances;
        }

        #region IDataSourceInformation Members

        /// <summary>Property to get the source type</summary>
        public string SourceType { get { return m_sourceType; } }

        /// <summary>Property to get the display name</summary>
        public string DisplayName { get { return m_name; } }

        /// <summary>Property to get the default icon</summary>
        public Icon DisplayIcon { get { return m_icon; } }

        /// <summary>Property to get the support data sharing flag</summary>
        public bool SupportsDataSharing { get { return m_sharing; } }

        /// <summary>Property to get the maximum number of instances allowed</summary>
        public int MaxInstances { get { return m_maxInstances; } }

        #endregion

        private string m_sourceType;        // Type of this source
        private string m_name;              // Default name of the source - probably overwritten by the source itself
        private Icon m_icon;                // Default icon for the source - also probably overwritten by the source
        private bool m_sharing;             // True if the source supports data sharing
        private int m_maxInstances;         // Maximum number of allowed instances
    }
}
