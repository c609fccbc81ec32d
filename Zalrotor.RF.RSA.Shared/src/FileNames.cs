using System;
using System.Collections.Generic;
using System.IO;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Remembers the file names last used for saving and recalling, per analysis and kind of
    /// content, and the folder they were in.
    /// </summary>
    public static partial class FileNames
    {
        private static readonly Dictionary<string, string> s_lastNames = new Dictionary<string, string>();
        private static string s_lastFolder;

        /// <summary>
        /// Records fileName as the last one used for this analysis and content.
        /// </summary>
        public static void SaveFilename(Identifier analysisId, string fileName, SaveSubset subset, bool export, bool save)
        {
            lock (s_lastNames)
            {
                s_lastNames[Key(analysisId, subset, export)] = fileName;
                s_lastFolder = Path.GetDirectoryName(fileName);
            }
        }

        private static string Key(Identifier analysisId, SaveSubset subset, bool export)
        {
            return (analysisId == null ? string.Empty : analysisId.ToString()) + "|" + subset + "|" + export;
        }
    }
}
