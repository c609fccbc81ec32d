using System;
using System.IO;

using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The save settings of the global HI parameters, and file names generated from them.
    /// </summary>
    public static partial class FileNames
    {
        private static IGlobalHIParameters HI
        {
            get { return ((ILancerSystem)RSASystem.System).GlobalHIParameters; }
        }

        public static bool GeneratedSaveFilenameEnable
        {
            get { return HI.GeneratedSaveFilenameEnable.Value; }
        }

        public static string GeneratedSaveFilenameFolder
        {
            get
            {
                string folder = HI.GeneratedSaveFilenameFolder.Value;
                return String.IsNullOrEmpty(folder) ? ApplicationInformation.Info.AppFilesDirectory : folder;
            }
        }

        public static string DefaultSaveExtension
        {
            get { return HI.DefaultSaveFileExtension.Value; }
        }

        public static ImageFileFormat DefaultImageFormat
        {
            get { return HI.DefaultImageFileFormat.Value; }
        }

        /// <summary>
        /// Base name and the first free number, in the generated-name folder, with the extension
        /// of the default save action.
        /// </summary>
        public static string GenerateSaveFilename(Identifier analysisId)
        {
            string ext = FileExtensions.ConvertActionToExtension(RSASystem.System, analysisId, DefaultSaveAction, DefaultImageFormat);
            ext = String.IsNullOrEmpty(ext) ? string.Empty : "." + ext;
            string name = HI.GeneratedSaveFilenameBase.Value;
            string file;
            int i = 0;
            do
            {
                file = Path.Combine(GeneratedSaveFilenameFolder, name + "_" + (i++).ToString("000") + ext);
            }
            while (File.Exists(file));
            return file;
        }
    }
}
