using System.Drawing;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Defines the GlobalHI(Human Interface) parameters.
    /// </summary>
    public class GlobalHICells : CompositeCell, IGlobalHIParameters
    {
        #region Member data

        #region Saving / Recall Cells
        /// <summary>
        /// The action to take on a save attempt.
        /// </summary>
        EnumCell<SaveAction> m_defaultAction;
        /// <summary>
        /// The default saving Extension.
        /// </summary>
        StringCell m_defaultExtension;
        /// <summary>
        /// Enables / Disables the GSF Saving Filename.
        /// </summary>
        BooleanCell m_gsfEnable;
        /// <summary>
        /// The base name of the GSF.
        /// </summary>
        StringCell m_gsfBase;
        /// <summary>
        /// The GSF target folder.
        /// </summary>
        StringCell m_gsfFolder;
        /// <summary>
        /// Default Image file format for saving.
        /// </summary>
        EnumCell<ImageFileFormat> m_defaultFormat;

        /// <summary>
        /// Display and save-data settings below; all but the intensity color and hide flag are
        /// excluded from defaulting and saved only with the Setup subset.
        /// </summary>
        EnumCell<IntensityColor> m_icolor;
        BooleanCell m_hideSensitiveInfo;
        EnumCell<ColorSchemeSelection> m_scheme;
        BooleanCell m_showReplayToolbar;
        EnumCell<SaveDataTimeSelection> m_saveDataTime;
        EnumCell<SaveDataRecordSelection> m_saveDataRecords; 
        #endregion

        #endregion
        #region Constructor

        /// <summary>
        /// Creates an instance of the GlobalHiParameters subsystem.
        /// </summary>
        /// <param name="db">The instrument database.</param>
        /// <param name="name">A name for this cell group.</param>
		public GlobalHICells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // Children are built here so the cell group is fully populated before the constructor
            // returns.
            CreateChildren();
        }

        #endregion Constructor

        public override void CreateChildren()
        {
            // All child cells are created inside one transaction so the database sees the whole
            // group appear as a single change.
            using (ITransaction t = ISDB.BeginTransaction())
            {
                // Base children must exist before this group's own cells are added.
                base.CreateChildren();

                m_defaultAction = new EnumCell<SaveAction>(ISDB, "defaultAction", SaveAction.SaveSetup, SaveAction.SaveSetup);
                // Not defaultable, so a preset leaves the user's save action in place; the same
                // holds for every cell marked this way below.
                m_defaultAction.Defaultable = false;
                m_defaultAction.SaveSubsetMembership = SaveSubset.ApplicationSetup;
                AddChild(m_defaultAction);

                // Extension is stored without a leading dot, e.g. "tiq".
                m_defaultExtension = new StringCell(ISDB, "defaultExt", "tiq", "tiq");
                m_defaultExtension.Defaultable = false;
                m_defaultExtension.SaveSubsetMembership = SaveSubset.ApplicationSetup;
                AddChild(m_defaultExtension);

                m_gsfEnable = new BooleanCell(ISDB, "gsfEnable", false, false);
                m_gsfEnable.Defaultable = false;
                m_gsfEnable.SaveSubsetMembership = SaveSubset.ApplicationSetup;
                AddChild(m_gsfEnable);

                m_gsfBase = new StringCell(ISDB, "gsfBase", "SAVED", "SAVED");
                m_gsfBase.Defaultable = false;
                m_gsfBase.SaveSubsetMembership = SaveSubset.ApplicationSetup;
                AddChild(m_gsfBase);

                // The folder default is read once at construction, so a later change of the
                // application files directory does not move an existing setting.
                string appFilesDirectory = ApplicationInformation.Info.AppFilesDirectory;
                m_gsfFolder = new StringCell(ISDB, "gsfFolder", appFilesDirectory, appFilesDirectory);
                // Making this group depend on the folder cell lets Update below run when the
                // folder changes.
                MakeDependentOn(m_gsfFolder);
                m_gsfFolder.Defaultable = false;
                m_gsfFolder.SaveSubsetMembership = SaveSubset.ApplicationSetup;
                AddChild(m_gsfFolder);

                m_defaultFormat = new EnumCell<ImageFileFormat>(ISDB, "defaultFormat", ImageFileFormat.Bmp, ImageFileFormat.Bmp);
                m_defaultFormat.Defaultable = false;
                m_defaultFormat.SaveSubsetMembership = SaveSubset.ApplicationSetup;
                AddChild(m_defaultFormat);

                // Left defaultable and outside the Setup subset, so a preset resets the intensity
                // gradient.
                m_icolor = new EnumCell<IntensityColor>(ISDB, "intensityColor", IntensityColor.Spectral, IntensityColor.Spectral);
                AddChild(m_icolor);

                m_hideSensitiveInfo = new BooleanCell(ISDB, "hideSecretInfo", false, false);
                // Never saved or recalled and not touchable, so the hide flag lasts only for the
                // running session.
                m_hideSensitiveInfo.Savable = false;
                m_hideSensitiveInfo.Touchable = false;
                AddChild(m_hideSensitiveInfo);

                m_scheme = new EnumCell<ColorSchemeSelection>(ISDB, "colorScheme", ColorSchemeSelection.Light, ColorSchemeSelection.Light);
                m_scheme.Defaultable = false;
                m_scheme.SaveSubsetMembership = SaveSubset.ApplicationSetup;
                AddChild(m_scheme);

                m_showReplayToolbar = new BooleanCell(ISDB, "showReplayToolbar", true, true);
                m_showReplayToolbar.Defaultable = false;
                m_showReplayToolbar.SaveSubsetMembership = SaveSubset.ApplicationSetup;
                AddChild(m_showReplayToolbar);

                m_saveDataTime = new EnumCell<SaveDataTimeSelection>(ISDB, "saveDataTime", SaveDataTimeSelection.EntireRecord, SaveDataTimeSelection.EntireRecord);
                m_saveDataTime.Defaultable = false;
                m_saveDataTime.SaveSubsetMembership = SaveSubset.ApplicationSetup;
                AddChild(m_saveDataTime);

                m_saveDataRecords = new EnumCell<SaveDataRecordSelection>(ISDB, "saveDataRecords", SaveDataRecordSelection.CurrentAcquisition, SaveDataRecordSelection.CurrentAcquisition);
                m_saveDataRecords.Defaultable = false;
                m_saveDataRecords.SaveSubsetMembership = SaveSubset.ApplicationSetup;
                AddChild(m_saveDataRecords);
            }
        }

        public override void Update()
        {            
            // Only a value change of the folder triggers the directory check, not other change
            // reasons.
            if (ISDB.CellChangeReasonIncludes(m_gsfFolder, ChangeReason.ValueChanged))
            {
                System.IO.DirectoryInfo folderInfo = new System.IO.DirectoryInfo(m_gsfFolder.Value);
                // A missing folder is created so later generated saves have a target.
                if (!folderInfo.Exists)
                {
                    try
                    {
                        // Any failure to create the folder is swallowed; the setting keeps the
                        // path even if it does not exist.
                        folderInfo.Create();
                    }
                    catch
                    {
                    }                    
                }
            }

            // Base update runs last, after the folder has been prepared.
            base.Update();
        }

        #region IGlobalHIParameters Members
        /// <summary>
        /// The on save action.
        /// </summary>
        /// <value>The default save action is SaveAction.SaveSetup.</value>
        public IEnumParameter<SaveAction> DefaultSaveAction
        {
            get { return m_defaultAction; }
        }

        /// <summary>
        /// The default save file extension.
        /// </summary>
        /// <value>The default save file extension is "tiq".</value>
        public IStringParameter DefaultSaveFileExtension
        {
            get { return m_defaultExtension; }
        }

        /// <summary>
        /// Specifies if the GSF is enabled or not.
        /// </summary>
        /// <value>The default value is "false".</value>
        public IBooleanParameter GeneratedSaveFilenameEnable
        {
            get { return m_gsfEnable; }
        }

        /// <summary>
        /// The base name of the generated save file.
        /// </summary>
        /// <value>The default GSF base is "SAVED".</value>
        public IStringParameter GeneratedSaveFilenameBase
        {
            get { return m_gsfBase; }
        }

        /// <summary>
        /// The target GSF folder.
        /// </summary>
        /// <value>
        /// The default GSF target folder is the application files directory.
        /// </value>
        public IStringParameter GeneratedSaveFilenameFolder
        {
            get { return m_gsfFolder; }
        }

        /// <summary>
        /// The default image file format to save.
        /// </summary>
        /// <value>The default image file format to save is "Bmp".</value>
        public IEnumParameter<ImageFileFormat> DefaultImageFileFormat
        {
            get { return m_defaultFormat; }
        }

        /// <summary>
        /// The setting for factory colors for intensity color gradient.
        /// </summary>
        public IEnumParameter<IntensityColor> IntensityColorGradient
        {
            get { return m_icolor; }
        }

        /// <summary>
        /// Hide the sensitive information from displaying.
        /// </summary>
        public IBooleanParameter HideSensitiveInformation
        {
            get { return m_hideSensitiveInfo; }
        }

        /// <summary>
        /// change the client color scheme.
        /// </summary>
        public IEnumParameter<ColorSchemeSelection> ColorScheme
        {
            get { return m_scheme; }
        }

        /// <summary>
        /// Show the replay toolbar.
        /// </summary>
        public IBooleanParameter ShowReplayToolbar
        {
            get { return m_showReplayToolbar; }
        }

        /// <summary>
        /// Save the data time along with data.
        /// </summary>
        public IEnumParameter<SaveDataTimeSelection> SaveDataTime
        {
            get { return m_saveDataTime; }
        }

        /// <summary>
        /// Save the data records along with data.
        /// </summary>
        public IEnumParameter<SaveDataRecordSelection> SaveDataRecords
        {
            get { return m_saveDataRecords; }
        }

        #endregion
    }
}
