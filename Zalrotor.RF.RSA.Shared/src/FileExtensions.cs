using System;
using System.Text;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// File dialog filters for the data formats of the acquisition sources.
    /// </summary>
    public static partial class FileExtensions
    {
        /// <summary>
        /// "|description|*.ext" entries for the data files of the analysis' primary source: the
        /// restore format when recalling, else the saved and the export formats.
        /// </summary>
        public static string GetPrimarySourceFilter(IRSASystem system, Identifier analysisId, bool recall)
        {
            StringBuilder filter = new StringBuilder();
            IAnalysisChainParameter chain = system.AnalysisChains.GetAnalysisChain(analysisId);
            if (chain != null && chain.Sources.Length > 0)
            {
                IAcquisitionSourceInformation info = system.Sources.GetSourceInformation(chain.Sources[0].AcquisitionSourceType);
                if (info != null)
                {
                    if (recall)
                    {
                        Append(filter, info.RestoreDataFileDescription, info.RestoreDataFileExtension);
                    }
                    else
                    {
                        Append(filter, info.SavedDataFileDescription, info.SavedDataFileExtension);
                        Append(filter, info.ExportDataFileDescription, info.ExportDataFileExtension);
                    }
                }
            }
            return filter.ToString();
        }

        /// <summary>
        /// A source names several formats as "ext|ext" with their descriptions as "desc|desc":
        /// one entry for each.
        /// </summary>
        private static void Append(StringBuilder filter, string description, string extension)
        {
            if (!String.IsNullOrEmpty(extension))
            {
                string[] descriptions = (description ?? String.Empty).Split('|');
                string[] extensions = extension.Split('|');
                for (int i = 0; i < extensions.Length; i++)
                {
                    filter.Append("|" + descriptions[Math.Min(i, descriptions.Length - 1)] + "|*." + extensions[i].TrimStart('.'));
                }
            }
        }
    }
}
