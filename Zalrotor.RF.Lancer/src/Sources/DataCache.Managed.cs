using System;
using System.IO;

namespace Zalrotor.RF.Lancer.Sources
{
    public partial class DataCache
    {
        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>
        /// Creates the cache file at full size without fsutil (where fsutil does not exist);
        /// returns the error number as CreateCacheFile does.
        /// </summary>
        private static int CreateCacheFileManaged(string filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.CreateNew, FileAccess.Write))
            {
                fs.SetLength(s_fileSize * 4);
            }
            return 0;
        }
    }
}
