/*
 * Describes an acquisition source: its type names, display name and icon, the settings interfaces
 * it exposes, whether it supports data sharing, the data sources it supports, and the file
 * extension and description pairs used for saved, exported and recalled data. Each constructor
 * first calls SetInfo to fill the type, name, icon and supported-source fields. It then assigns
 * the remaining fields itself, because that SetInfo overload leaves them untouched. The copy
 * constructor and SetInfo(AcqSourceInfo) copy every field from another instance, sharing arrays
 * and the icon by reference instead of cloning them. All data is read through get-only properties
 * except SupportedDataSources, which can be replaced.
 */
using System;
using System.Drawing;

namespace Zalrotor.RF.RSA.Shared
 {
    [Serializable]
    public class AcqSourceInfo : IAcquisitionSourceInformation
    {
        private string _type;
        private string _altType;
        private string _name;
        private Icon _icon;
        private string [] interfaces;
        private bool supportsSharing;
        // Added for Save/Recall Data Record
        private string extension = string.Empty;
        /// <summary>
        /// The save, export and recall extension and description strings start empty, so a
        /// constructor that does not supply a pair still leaves non-null strings behind.
        /// </summary>
        private string description = string.Empty;
        private string extensionEx = string.Empty;
        private string descriptionEx = string.Empty;
        private string extensionRecall = string.Empty;
        private string descriptionRecall = string.Empty;
		/// <summary>
		/// Starts as an empty array rather than null; SetInfo overwrites it with whatever array the
		/// caller passes, including null.
		/// </summary>
		private IDataSourceInformation[] m_supportedSourcesArray = new IDataSourceInformation[]{};	// Supported data source information

        /// <summary>
        /// Leaves the type, name, icon and interface fields null; only the extension strings and
        /// the supported-source array have defaults.
        /// </summary>
        public AcqSourceInfo()
        {
        }

        /// <summary>
        /// No export pair is supplied here, so ExportDataFileExtension and
        /// ExportDataFileDescription stay empty strings.
        /// </summary>
        public AcqSourceInfo(
            System.Type t,
            string type,
            string altRestoreType,
            string name,
            System.Drawing.Icon icon,
            string[] settingsInterfaces,
            IDataSourceInformation[] supportedDataSources,
            bool sharing,
            string extension,
            string description)
        {
            this.SetInfo( t, type, altRestoreType, name, icon, supportedDataSources );
            this.interfaces = settingsInterfaces;
            this.supportsSharing = sharing;

            // Since no Export and Recall variables were provided, default them to the 
            // parameters for the Save variables.
            this.extension = extension;
            this.description = description;

            // Recall reuses the save pair: with extension "x", both SavedDataFileExtension and
            // RestoreDataFileExtension return "x".
            this.extensionRecall = extension;
            this.descriptionRecall = description;
        }

        public AcqSourceInfo(
            System.Type t,
			string type,
			string altRestoreType,
			string name,
			System.Drawing.Icon icon,
			string [] settingsInterfaces,
			IDataSourceInformation[] supportedDataSources,
			bool sharing,
            // The following are new as of V4.10 and later
            string extension,
            string description,
            string exportExtension,
            string exportDescription)
        {
            this.SetInfo(t, type, altRestoreType, name, icon, supportedDataSources);
            this.interfaces = settingsInterfaces;
            this.supportsSharing = sharing;

            this.extension = extension;
            this.description = description;
            this.extensionEx = exportExtension;
            this.descriptionEx = exportDescription;

            // Since no Recall variables were provided, default them to the 
            // parameters for the Save variables.
            this.extensionRecall = extension;
            this.descriptionRecall = description;
        }
        
        /// <summary>
        /// Every extension and description pair is given explicitly; nothing is defaulted.
        /// </summary>
        public AcqSourceInfo(
            System.Type t,
			string type,
			string altRestoreType,
			string name,
			System.Drawing.Icon icon,
			string [] settingsInterfaces,
			IDataSourceInformation[] supportedDataSources,
			bool sharing,
            // The following are new as of V4.10 and later
            string saveExtension,
            string saveDescription,
            string exportExtension,
            string exportDescription,
            string recallExtension,
            string recallDescription)
        {
            this.SetInfo (t, type, altRestoreType, name, icon, supportedDataSources);
            this.interfaces = settingsInterfaces;
            this.supportsSharing = sharing;

            this.extension = saveExtension;
            this.description = saveDescription;
            this.extensionEx = exportExtension;
            this.descriptionEx = exportDescription;
            this.extensionRecall = recallExtension;
            this.descriptionRecall = recallDescription;
        }

        public AcqSourceInfo(AcqSourceInfo info)
        {
            this.SetInfo(info);
        }

        /// <param name="supportedDataSources">Supported Data Source Information</param>
        public void SetInfo(System.Type t, string type, string altType, string name,
			System.Drawing.Icon icon, IDataSourceInformation[] supportedDataSources)
        {
            // When t is given, type and altType are prefixed with t's namespace, so configuration
            // may name a type by its short name. With t null the strings are stored unchanged,
            // which suits fully-qualified names. Example: t in namespace "A.B" and type "Src"
            // gives SourceType "A.B.Src". Interfaces, sharing and extensions are not touched here.
            string prependString = string.Empty;

            // This seems to work for now...so we can have config files that can use either a fully-qualified type name
            // or just the base name for a type.
            if (null != t)
            {
                prependString = t.Namespace + ".";
            }

            string fullType = prependString + type;
            string fullAltRestoreType = prependString + altType;

            _type = fullType;
            _altType = fullAltRestoreType;
            _name = name;
            _icon = icon;
            m_supportedSourcesArray = supportedDataSources;
        }

        /// <summary>
        /// Copies every field from info, reading the extension pairs through its private fields;
        /// info must not be null.
        /// </summary>
        public void SetInfo(AcqSourceInfo info)
        {
            _type = info.SourceType;
            _altType = info.AlternateRestoreType;
            _name = info.DisplayName;
            _icon = info.DisplayIcon;
            interfaces = info.SettingsInterfaces;
            supportsSharing = info.SupportsDataSharing;
            // The following are new as of V4.10 and later
            extension = info.extension;
            description = info.description;
            extensionEx = info.extensionEx;
            descriptionEx = info.descriptionEx;
            extensionRecall = info.extensionRecall;
            descriptionRecall = info.descriptionRecall;
            m_supportedSourcesArray = info.SupportedDataSources;
        }

        public string  SourceType     { get {return _type; }}
        public string  AlternateRestoreType { get { return _altType; } }
	    public string  DisplayName    { get { return _name; }}
	    public Icon    DisplayIcon    { get { return _icon; }}
	    public string [] SettingsInterfaces{ get { return interfaces;}}
	    public bool    SupportsDataSharing { get { return supportsSharing; } }
        public string SavedDataFileExtension { get { return extension; } }
        public string SavedDataFileDescription { get { return description; } }
        public string ExportDataFileExtension { get { return extensionEx; } }
        public string ExportDataFileDescription { get { return descriptionEx; } }
        public string RestoreDataFileDescription { get { return descriptionRecall; } }
        public string RestoreDataFileExtension { get { return extensionRecall; } }
        /// <summary>Get/Set property for supported data sources</summary>
		public IDataSourceInformation[] SupportedDataSources { get { return m_supportedSourcesArray; } set { m_supportedSourcesArray = value; } }
    }
}
