using System;
using System.IO;

namespace Zalrotor.RF.RSA.Shared
{
    public static partial class FileNames
    {
        private const string s_generatedBase = "SAVED";

        /// <summary>
        /// What a save does when no other action is asked for: the global HI parameter.
        /// </summary>
        public static SaveAction DefaultSaveAction { get { return HI.DefaultSaveAction.Value; } set { HI.DefaultSaveAction.Value = value; } }

        /// <summary>
        /// Makes a file name in the folder last saved to (else the application files folder) from the
        /// base name, the measurement and result names given and, when unique, the first free number.
        /// </summary>
        public static string GenerateSaveFilename(Identifier analysisId, string measurementId, string resultName, string extension, bool unique)
        {
            string folder;
            lock (s_lastNames)
            {
                folder = s_lastFolder ?? ApplicationInformation.Info.AppFilesDirectory;
            }
            string name = s_generatedBase;
            if (!String.IsNullOrEmpty(measurementId))
                name += "_" + measurementId;
            if (!String.IsNullOrEmpty(resultName))
                name += "_" + resultName;
            string ext = String.IsNullOrEmpty(extension) ? string.Empty : "." + extension.TrimStart('.');
            string file = Path.Combine(folder, name + ext);
            for (int i = 1; unique && File.Exists(file); i++)
            {
                file = Path.Combine(folder, name + "_" + i.ToString("000") + ext);
            }
            return file;
        }

        /// <summary>
        /// The first free name with the extension of the default save action; a measurement named
        /// gives its own trace extension.
        /// </summary>
        public static string GenerateSaveFilename(Identifier analysisId, string measurementId)
        {
            string extension = String.IsNullOrEmpty(measurementId)
                ? FileExtensions.ConvertActionToExtension(RSASystem.System, analysisId, DefaultSaveAction, DefaultImageFormat)
                : RSASystem.System.Analyses.GetSaveTraceFileExtension(analysisId, measurementId);
            return GenerateSaveFilename(analysisId, measurementId, null, extension, true);
        }
    }
}
