/*
 * Translates between the main window's save actions, file extensions and dialog filter
 * descriptions, in both directions. Each public method first resolves the analysis through Active,
 * which falls back to the active analysis when none is given. The extensions and descriptions then
 * come from either of two places. The first is the trace extension of the chain's primary
 * measurement. The second is the information of the chain's first acquisition source. All name
 * comparisons go through Same, which ignores case and a leading dot and accepts any part of a
 * '|'-separated list.
 */
using System;
using System.IO;
using System.Text;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Maps the main window's save and recall actions to file extensions and dialog filters: the
    /// setup, results, settings and picture files, the analysis' trace files and the primary
    /// source's data files.
    /// </summary>
    public static partial class FileExtensions
    {
        private const string s_traceDescription = "Trace";

        /// <summary>
        /// Returns the extension without a leading dot. The result is null for an action not listed
        /// below, or for a data action when the chain has no primary source.
        /// </summary>
        public static string ConvertActionToExtension(IRSASystem system, Identifier analysisId, SaveAction action, ImageFileFormat imageFormat)
        {
            IAcquisitionSourceInformation source = PrimarySource(system, analysisId);
            switch (action)
            {
                case SaveAction.SaveSetup:
                    return "Setup";
                case SaveAction.ExportResults:
                    return "csv";
                case SaveAction.ExportSetup:
                    return "txt";
                case SaveAction.ExportScreenDump:
                    // The extension is the image format's enum name in lower case, so it follows
                    // whatever the enum member is called.
                    return imageFormat.ToString().ToLower();
                case SaveAction.SaveTrace:
                    return SaveTraceExtension(system, analysisId);
                case SaveAction.SaveAcquisitionData:
                    return (source == null) ? null : source.SavedDataFileExtension;
                case SaveAction.SaveAcquisitionDataExport:
                    return (source == null) ? null : source.ExportDataFileExtension;
            }
            // Any action not handled above ends here with null.
            return null;
        }

        /// <summary>
        /// Finds the action for a file from its extension; recall allows only what can be read back.
        /// </summary>
        public static bool ConvertExtensionToAction(IRSASystem system, Identifier analysisId, string fileName, bool recall, out SaveAction action)
        {
            // Path.GetExtension keeps the dot, for example ".csv", so it is trimmed to "csv". A
            // name with no extension gives "", which Same never matches.
            string ext = Path.GetExtension(fileName).TrimStart('.');
            IAcquisitionSourceInformation source = PrimarySource(system, analysisId);
            // The action is set before each test, so that a true result leaves the matched action
            // in the out value. The order of the tests sets precedence. For example, if a source's
            // saved extension is "txt", saving "a.txt" yields SaveAcquisitionData, not
            // ExportSetup.
            action = SaveAction.SaveSetup;
            if (Same(ext, "Setup"))
                return true;
            action = SaveAction.SaveTrace;
            // When recalling, the name is compared with the analyses' recall trace extension. When
            // saving, it is compared with the primary measurement's save extension.
            if (Same(ext, recall ? system.Analyses.GetRecallTraceFileExtension(Active(system, analysisId)) : SaveTraceExtension(system, analysisId)))
                return true;
            action = SaveAction.SaveAcquisitionData;
            if (source != null && Same(ext, recall ? source.RestoreDataFileExtension : source.SavedDataFileExtension))
                return true;
            // The export, results, setup-text and screen-dump formats are only tested when saving,
            // so recalling such a file returns false.
            if (!recall)
            {
                action = SaveAction.SaveAcquisitionDataExport;
                if (source != null && Same(ext, source.ExportDataFileExtension))
                    return true;
                action = SaveAction.ExportResults;
                if (Same(ext, "csv"))
                    return true;
                action = SaveAction.ExportSetup;
                if (Same(ext, "txt"))
                    return true;
                action = SaveAction.ExportScreenDump;
                // Only png, jpg and bmp are taken as screen dumps, in any letter case.
                if (Same(ext, "png") || Same(ext, "jpg") || Same(ext, "bmp"))
                    return true;
            }
            // On failure the out value is reset to SaveSetup, so the caller still gets a defined
            // value.
            action = SaveAction.SaveSetup;
            return false;
        }

        /// <summary>
        /// Sets action from a filter description added by GetSaveTraceFilter or
        /// GetPrimarySourceFilter; false when the description is none of those.
        /// </summary>
        public static bool ConvertFilterToAction(IRSASystem system, Identifier analysisId, string filterName, ref SaveAction action)
        {
            IAcquisitionSourceInformation source = PrimarySource(system, analysisId);
            // Trace is tested first, so it wins over a source whose description is also "Trace".
            // Same lets a combined description "A|B" match either part.
            if (Same(filterName, s_traceDescription))
                action = SaveAction.SaveTrace;
            else if (source != null && Same(filterName, source.SavedDataFileDescription))
                action = SaveAction.SaveAcquisitionData;
            else if (source != null && Same(filterName, source.ExportDataFileDescription))
                action = SaveAction.SaveAcquisitionDataExport;
            else
                return false;
            return true;
        }

        /// <summary>
        /// Only the trace and the two data actions have a description. The others, and a data
        /// action with no primary source, give null.
        /// </summary>
        public static string GetFilterDescription(IRSASystem system, Identifier analysisId, SaveAction action, string extension)
        {
            IAcquisitionSourceInformation source = PrimarySource(system, analysisId);
            switch (action)
            {
                case SaveAction.SaveTrace:
                    return s_traceDescription;
                case SaveAction.SaveAcquisitionData:
                    return (source == null) ? null : source.SavedDataFileDescription;
                case SaveAction.SaveAcquisitionDataExport:
                    return (source == null) ? null : source.ExportDataFileDescription;
            }
            return null;
        }

        public static string GetSaveTraceFilter(IRSASystem system, Identifier analysisId)
        {
            StringBuilder filter = new StringBuilder();
            // Append prefixes each entry with "|", giving for example "|Trace|*.ext". The result
            // is empty when the trace extension is null or empty.
            Append(filter, s_traceDescription, SaveTraceExtension(system, analysisId));
            return filter.ToString();
        }

        public static string GetRecallTraceFilter(IRSASystem system, Identifier analysisId)
        {
            StringBuilder filter = new StringBuilder();
            // Uses the analyses' recall extension for the resolved analysis rather than the save
            // extension of the primary measurement.
            Append(filter, s_traceDescription, system.Analyses.GetRecallTraceFileExtension(Active(system, analysisId)));
            return filter.ToString();
        }

        /// <summary>
        /// Trace extension of the chain's primary measurement (the active chain when none is given).
        /// </summary>
        private static string SaveTraceExtension(IRSASystem system, Identifier analysisId)
        {
            analysisId = Active(system, analysisId);
            IAnalysisChainParameter chain = (analysisId == null) ? null : system.AnalysisChains.GetAnalysisChain(analysisId);
            // There is no trace extension when the analysis cannot be resolved, has no chain, or
            // has no primary measurement view.
            if (chain == null || String.IsNullOrEmpty(chain.PrimaryMeasurementView))
                return null;
            // The measurement identifier is parsed out of the primary measurement view's name
            // before the save extension is looked up.
            return system.Analyses.GetSaveTraceFileExtension(analysisId, MeasurementViewParser.MeasurementIdentifier(chain.PrimaryMeasurementView));
        }

        private static Identifier Active(IRSASystem system, Identifier analysisId)
        {
            // The active analysis can itself be null, which is why the callers check the result
            // before using it.
            return analysisId ?? system.AnalysisChains.ActiveAnalysis;
        }

        private static IAcquisitionSourceInformation PrimarySource(IRSASystem system, Identifier analysisId)
        {
            analysisId = Active(system, analysisId);
            IAnalysisChainParameter chain = (analysisId == null) ? null : system.AnalysisChains.GetAnalysisChain(analysisId);
            // Only the chain's first source, Sources[0], counts as primary. A chain with no
            // sources gives null.
            if (chain == null || chain.Sources.Length == 0)
                return null;
            return system.Sources.GetSourceInformation(chain.Sources[0].AcquisitionSourceType);
        }

        /// <summary>
        /// True when a is b or, for a source's "ext|ext" or "desc|desc", one of its parts.
        /// </summary>
        private static bool Same(string a, string b)
        {
            // b is split on '|' and each part has its leading dot trimmed; a is compared as given.
            // For example, Same("DAT", ".dat|csv") is true. A null or empty b is always false.
            return !String.IsNullOrEmpty(b) && Array.Exists(b.Split('|'), x => String.Compare(a, x.TrimStart('.'), true) == 0);
        }
    }
}
