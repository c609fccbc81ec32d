/*
 * Remote-command handlers that read their arguments from the input list, act on the selected
 * analysis or the whole system, write any answer to the output list, and pass the parse status to
 * every call that can fail. Search commands share one static dictionary: matchFeed stores a result
 * name per feed, selectFeed turns that name into the single node of the current search, and the
 * operation, limit and result commands then work on that first node. File, export and
 * correction-table commands run their work through FileOperation, so exceptions become status
 * errors instead of escaping to the native caller. The error-queue commands copy native error
 * records into managed values.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using CA = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA;

/// <summary>
/// The command handlers of the basic command table that the numbered entry points call: search,
/// files (load, save, export), reanalysis, external corrections, the error queue and run control.
/// </summary>
internal partial class Module1
{
    /// <summary>Result names chosen per search feed (MEASurement name:result name).</summary>
    private static readonly Dictionary<FeedType, string> s_feeds = new Dictionary<FeedType, string>();

    /// <summary>
    /// Declared after s_feeds; static initializers run in textual order, so both fields exist
    /// before any handler runs.
    /// </summary>
    private static readonly EnumMappings s_mapFeeds = CreateFeedMap();

    /// <summary>
    /// Builds the map from command keyword to FeedType member name. selectFeed parses the mapped
    /// name with Enum.Parse, so each string on the right must spell a FeedType member exactly.
    /// </summary>
    private static EnumMappings CreateFeedMap()
    {
        EnumMappings map = new EnumMappings();
        // In SCPI style, the upper-case letters of a keyword such as "AUDio" form its short form.
        // There is one entry for each of the five FeedType members.
        map.Add("RF", "FEED_RF");
        map.Add("IF", "FEED_IF");
        map.Add("IQ", "FEED_IQ");
        map.Add("AUDio", "FEED_AUDIO");
        map.Add("OTHer", "FEED_OTHER_TD");
        // FinishedAdds is called after the last Add and before the map is returned for use.
        map.FinishedAdds();
        return map;
    }

    #region Helpers

    /// <summary>
    /// Returns null when the selected analysis parameters are absent or do not implement
    /// IReAnalyze, and every reanalysis handler then does nothing.
    /// </summary>
    internal static unsafe IReAnalyze GetReanalysis(ParseStatusSrun* status)
    {
        return CA.GetSelectedAnalysisParameters(status) as IReAnalyze;
    }

    /// <summary>
    /// Returns null when the system is not an ILancerSystem or has no global settings. In that case
    /// an ExecutionError is passed with the status first, so callers only need to skip their work.
    /// </summary>
    internal static unsafe IGlobalHIParameters GetGlobalHIParameters(ParseStatusSrun* status)
    {
        ILancerSystem system = CA.RsaSystem as ILancerSystem;
        if (system == null || system.GlobalHIParameters == null)
        {
            CA.SetError(status, ErrorCodeSrun.ExecutionError, "No global settings");
            return null;
        }
        return system.GlobalHIParameters;
    }

    /// <summary>The id of the earliest frame (fast frame record) held for the acquisition.</summary>
    internal static unsafe int GetEarliestFrameId(int acquisitionId, ParseStatusSrun* status)
    {
        IAnalysisParameters p = CA.GetSelectedAnalysisParameters(status);
        // A missing analysis or history provider yields -1 rather than an error.
        if (p == null || p.AcquisitionHistoryProvider == null)
        {
            return -1;
        }
        int frames, first, last, frame, acq;
        // Looks up the earliest valid record set of the acquisition, then reads its information.
        // Only the frame output is returned, and the frame count, first, last and acquisition
        // outputs are discarded.
        int recordSet = p.AcquisitionHistoryProvider.GetRecordSetId(acquisitionId, 0, WhichRecordSetId.EarliestValid);
        p.AcquisitionHistoryProvider.GetAcquisitionInformation(recordSet, out frames, out first, out last, out frame, out acq);
        return frame;
    }

    private static unsafe ISearchSystem GetSearch(ParseStatusSrun* status)
    {
        // Null means no selected Lancer analysis parameters; handlers that get null from here
        // write no answer.
        ILancerAnalysisParameters p = CA.GetSelectedLancerAnalysisParameters(status);
        return p == null ? null : p.SearchSystem;
    }

    private static unsafe ISearchNode GetSearchNode(ParseStatusSrun* status)
    {
        ISearchSystem search = GetSearch(status);
        // Null when there is no search or no current search, otherwise the node array of the
        // current search.
        ISearchNode[] nodes = search == null || search.CurrentSearch == null ? null : search.CurrentSearch.Nodes;
        // SettingsConflict is raised only when a search exists but has no nodes, that is, when no
        // feed has been selected yet. Without a search, null comes back with no error from this
        // method.
        if (search != null && (nodes == null || nodes.Length == 0))
        {
            CA.SetError(status, ErrorCodeSrun.SettingsConflict, "No search feed");
        }
        // Only the first node is used; selectFeed leaves exactly one node.
        return nodes == null || nodes.Length == 0 ? null : nodes[0];
    }

    /// <summary>Runs a file operation; a failure is reported with the PI error of the operation.</summary>
    private static unsafe void FileOperation(Action operation, LancerPIErrors error, ParseStatusSrun* status)
    {
        // Any exception from the operation is caught, so a failed load or save never propagates
        // out of a command handler.
        try
        {
            operation();
        }
        catch (Exception ex)
        {
            // The PI error passed by the caller chooses the queue number and description. The
            // exception message rides along as detail, for example the file path that loadIQ
            // throws.
            PIErrorAttribute info = AttributedPIError.ErrorInformation(error);
            CA.SetError(status, (ErrorCodeSrun)info.EventQueueErrorNumber, info.Description, ex.Message);
        }
    }

    /// <summary>
    /// Read fresh on each use, so a file command acts on whichever analysis chain is active when
    /// its lambda runs.
    /// </summary>
    private static Identifier ActiveAnalysis
    {
        get { return CA.RsaSystem.AnalysisChains.ActiveAnalysis; }
    }

    #endregion

    #region Search

    internal static unsafe void enableSearch(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // The argument is read before the search lookup, so the input list is consumed even when
        // there is no search to change.
        bool enabled = CA.InputBool(inputlist);
        ISearchSystem search = GetSearch(status);
        if (search != null)
        {
            CA.SetBooleanParameter(search.SearchEnabled, enabled, status);
        }
    }

    internal static unsafe void enableSearchQry(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        ISearchSystem search = GetSearch(status);
        if (search != null)
        {
            CA.OutputBooleanParameter(search.SearchEnabled, status, outputlist);
        }
    }

    /// <summary>Chooses the result (measurement name:result name) that the feed gives the search.</summary>
    internal static unsafe void matchFeed(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, FeedType feed)
    {
        // The string is stored as given, with no check against the search sources; a bad name only
        // shows up when selectFeed fails to find it.
        s_feeds[feed] = CA.InputString(inputlist);
    }

    internal static unsafe void matchFeedQry(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, FeedType feed)
    {
        string name;
        // A feed with nothing matched answers an empty string instead of an error.
        CA.OutputString(s_feeds.TryGetValue(feed, out name) ? name : string.Empty, status, outputlist);
    }

    /// <summary>Makes the result matched to the feed the search's source, with its first operation.</summary>
    internal static unsafe void selectFeed(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // A keyword goes through the map to a member name and then to the enum; for example
        // "AUDio" becomes "FEED_AUDIO" and then FeedType.FEED_AUDIO.
        FeedType feed = (FeedType)Enum.Parse(typeof(FeedType), s_mapFeeds.Map.GetItem(new string(CA.InputEnum(inputlist))));
        ISearchSystem search = GetSearch(status);
        string name;
        // selectFeed requires an earlier matchFeed for the same feed; without one, or without a
        // search, it raises SettingsConflict and leaves the nodes unchanged.
        if (search == null || !s_feeds.TryGetValue(feed, out name))
        {
            CA.SetError(status, ErrorCodeSrun.SettingsConflict, "No result matched to the feed");
            return;
        }
        foreach (ResultLimitInformation source in search.Sources)
        {
            // Sources are compared as "measurement name:result name" ignoring case, so
            // "Spectrum:Trace1" matches "SPECTRUM:trace1".
            if (string.Equals(source.MeasurementName + ":" + source.Name, name, StringComparison.OrdinalIgnoreCase))
            {
                // Existing nodes are removed first, so the search always holds one node, built
                // with the first operation the source offers.
                search.CurrentSearch.RemoveAllNodes();
                search.CurrentSearch.AddNode(source, search.GetOperations(source)[0]);
                // The reverse map turns the member name back into its command keyword;
                // selectFeedQry answers with this keyword.
                s_feeds[(FeedType)(-1)] = s_mapFeeds.Map.GetKey(feed.ToString(), true);
                return;
            }
        }
        // No source matched the stored name, and that name is the error text.
        CA.SetError(status, ErrorCodeSrun.IllegalParameterValue, name);
    }

    internal static unsafe void selectFeedQry(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string keyword;
        // Answers only while a node exists and a feed has been selected since startup; otherwise
        // nothing is written, apart from the SettingsConflict that GetSearchNode raises for an
        // empty search.
        if (GetSearchNode(status) != null && s_feeds.TryGetValue((FeedType)(-1), out keyword))
        {
            CA.OutputKeyword(keyword, s_mapFeeds.EnumList, status, outputlist);
        }
    }

    internal static unsafe void searchOperation(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // The keyword is mapped to an operation name before the node is looked up. An operation
        // change therefore needs a selected feed to land on.
        string operation = SearchGlobals.MapSearchScalarOperation.Map.GetItem(new string(CA.InputEnum(inputlist)));
        ISearchNode node = GetSearchNode(status);
        if (node != null)
        {
            node.SetSearchOperation(operation);
        }
    }

    internal static unsafe void searchOperationQry(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        ISearchNode node = GetSearchNode(status);
        if (node != null)
        {
            // The node's current operation name is mapped back to its command keyword for the
            // answer.
            CA.OutputKeyword(SearchGlobals.MapSearchScalarOperation.Map.GetKey(node.SearchOperation.Output, true), SearchGlobals.MapSearchScalarOperation.EnumList, status, outputlist);
        }
    }

    /// <summary>
    /// Loads the mask of the search's mask operation from a file (inside or outside the mask) and
    /// applies it, as the search panel's mask editor does.
    /// </summary>
    internal static unsafe void loadLimitMask(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, bool inside)
    {
        // Turns the node's operation into the inside or outside mask operation. The mask is taken
        // from that operation, so the file is loaded into the operation the command selected.
        string file = CA.InputString(inputlist);
        ISearchNode node = GetSearchNode(status);
        if (node != null)
        {
            // The operation must be switched before the cast below, because only a mask operation
            // has a limit mask.
            node.SetSearchOperation(SearchGlobals.MapSearchScalarOperation.Map.GetItem(inside ? "IMASk" : "OMASk"));
            ILimitMask mask = ((IMaskSearchOperation)node.SearchOperation).LimitValue;
            Table table;
            FileOperation(() =>
            {
                // Loads the file as CSV with the table rules of MaskTableInformation. Segments are
                // applied only when a table came back; a null table leaves the mask unchanged, and
                // an exception is reported as LoadError.
                LimitMaskLoader.Load(mask, file, new MaskTableInformation(mask), TableLoader.Format.CSV, out table);
                if (table != null)
                {
                    // The mask's own absolute-Y flag and units are kept; only the absolute flag
                    // and the segments come from the file.
                    mask.SetSegments(table.Absolute, mask.AbsoluteY, mask.XUnits, mask.YUnits,
                        Array.ConvertAll(table.Segments, s => new LimitMaskSegment(mask.XUnits, mask.YUnits, s)));
                }
            }, LancerPIErrors.LoadError, status);
        }
    }

    /// <summary>The table of a limit mask as the search panel's mask editor describes it.</summary>
    private class MaskTableInformation : ITableInformation
    {
        private readonly IValueInformation m_x;
        private readonly IValueInformation m_y;

        public MaskTableInformation(ILimitMask mask)
        {
            // Each axis gets the domain information of the mask, so loaded values are read in the
            // mask's X and Y domains.
            m_x = new ValueInformation(mask.XDomainInformation, false, true);
            m_y = new ValueInformation(mask.YDomainInformation, true, false);
        }

        public bool LimitSegments { get { return false; } }
        public bool SupportRelative { get { return true; } }
        public bool SupportInterpolation { get { return false; } }
        public int NumberColumns { get { return 2; } }
        public int MaxNumberPoints { get { return 100; } }
        public int MinNumberPoints { get { return 2; } }
        public int MaxNumberSegments { get { return 1; } }
        public IValueInformation Val1Information { get { return m_x; } }
        public IValueInformation Val2Information { get { return m_y; } }
        public IValueInformation Val3Information { get { return null; } }
    }

    internal static unsafe void setScalarLimit(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        double value = CA.InputDouble(inputlist);
        // The 'as' cast gives null when the node's operation is not scalar, for example after a
        // mask load, and the value is then ignored without an error.
        IScalarSearchOperation operation = GetSearchNode(status)?.SearchOperation as IScalarSearchOperation;
        if (operation != null)
        {
            CA.SetNumericParameter(operation.LimitValue, value, status);
        }
    }

    internal static unsafe void scalarLimitQry(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Same rule as setScalarLimit: nothing is answered unless the first node holds a scalar
        // operation.
        IScalarSearchOperation operation = GetSearchNode(status)?.SearchOperation as IScalarSearchOperation;
        if (operation != null)
        {
            CA.OutputNumericParameter(operation.LimitValue, status, outputlist);
        }
    }

    private static unsafe ISearchResult[] SearchResults(ParseStatusSrun* status)
    {
        ISearchSystem search = GetSearch(status);
        // Null means there is no search or no current search, and the result queries then answer
        // nothing. Missing latest results become an empty array, so the queries answer false, zero
        // or an empty list instead.
        return search == null || search.CurrentSearch == null ? null : search.CurrentSearch.LatestSearchResults ?? new ISearchResult[0];
    }

    /// <summary>1 when the latest search found a match (the limit test failed).</summary>
    internal static unsafe void failQry(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        ISearchResult[] results = SearchResults(status);
        if (results != null)
        {
            // True when any result has at least one match; results with no matches give false.
            CA.OutputBool(Array.Exists(results, r => r.Matches.Length > 0), status, outputlist);
        }
    }

    /// <summary>Every match of the latest search: its begin and end.</summary>
    internal static unsafe void reportQry(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        ISearchResult[] results = SearchResults(status);
        List<float> values = new List<float>();
        // Each match adds its begin and then its end. For example, matches (1.5, 2.0) and (3.0,
        // 4.0) give 1.5, 2.0, 3.0, 4.0.
        foreach (ISearchResult r in results ?? new ISearchResult[0])
        {
            foreach (ISearchContext c in r.Matches)
            {
                values.Add((float)c.Begin);
                values.Add((float)c.End);
            }
        }
        // An existing search with no matches still answers an empty list; only a missing search
        // answers nothing.
        if (results != null)
        {
            CA.OutputFloats(values.ToArray(), status, outputlist);
        }
    }

    internal static unsafe void pointsQry(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        ISearchResult[] results = SearchResults(status);
        if (results != null)
        {
            int n = 0;
            // Adds up the match counts of all results; results with 2 and 3 matches answer 5.
            Array.ForEach(results, r => n += r.Matches.Length);
            CA.OutputInteger(n, status, outputlist);
        }
    }

    internal static unsafe void selectAllActiveMeasurementQuery(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        List<string> views = new List<string>();
        // Collects the measurement view names of every analysis chain, not only the active one, in
        // chain order. A chain with null views adds nothing.
        foreach (Identifier id in CA.RsaSystem.AnalysisChains.AnalysisIdentifiers)
        {
            views.AddRange(CA.RsaSystem.AnalysisChains.GetAnalysisChain(id).MeasurementViews ?? new string[0]);
        }
        // The names are joined with commas and no spaces; with no views the answer is an empty
        // string.
        CA.OutputString(string.Join(",", views.ToArray()), status, outputlist);
    }

    #endregion

    #region Files

    internal static unsafe void loadIQ(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string file = CA.InputString(inputlist);
        FileOperation(() =>
        {
            // Files without a TIQ extension, or that do not exist, throw inside the lambda so that
            // FileOperation reports them as RestoreError with the file name as detail.
            if (!AppGlobals.RecallDataFileExtensionIsTIQ(file) || !System.IO.File.Exists(file))
            {
                throw new System.IO.FileNotFoundException(file);
            }
            CA.RsaSystem.RestoreData(file, false, false, DataFormat.DetermineFromFileExtension, ActiveAnalysis);
        }, LancerPIErrors.RestoreError, status);
    }

    internal static unsafe void loadSetup(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string file = CA.InputString(inputlist);
        // Restores every persistent setting into the active analysis; a failure is reported as
        // SetupRestoreError.
        FileOperation(() => CA.RsaSystem.Restore(file, SaveSubset.AllPersistent, ActiveAnalysis), LancerPIErrors.SetupRestoreError, status);
    }

    /// <summary>Recalls a trace into the trace the TRACe suffix (keyword 0) names.</summary>
    internal static unsafe void loadGenericTrace(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string file = CA.InputString(inputlist);
        FileOperation(() => CA.RsaSystem.Restore(file, SaveSubset.SelectedTrace, ActiveAnalysis), LancerPIErrors.RestoreError, status);
    }

    internal static unsafe void saveGenericTrace(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string file = CA.InputString(inputlist);
        // The TRACe suffix is 1-based and the trace index is 0-based; for example TRACe3 saves
        // trace 2.
        int trace = (int)GetKeywordValue(GetHeaderKeywordAt(header, 0)) - 1;
        FileOperation(() => CA.RsaSystem.Save(file, SaveSubset.SelectedTrace, ActiveAnalysis, trace), LancerPIErrors.SaveError, status);
    }

    internal static unsafe void saveIQ(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string file = CA.InputString(inputlist);
        // Saves the data in the internal format, with the setup included (true), into the active
        // analysis's file.
        FileOperation(() => CA.RsaSystem.SaveData(file, true, DataFormat.Internal, ActiveAnalysis), LancerPIErrors.SaveError, status);
    }

    internal static unsafe void saveSetup(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string file = CA.InputString(inputlist);
        FileOperation(() => CA.RsaSystem.Save(file, SaveSubset.AllPersistent, ActiveAnalysis), LancerPIErrors.SaveError, status);
    }

    internal static unsafe void setSaveDataTime(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // The enum keyword is copied into a managed string before the settings lookup. An unknown
        // keyword is handled through the AppGlobals.MapSaveDataTime map passed below.
        string keyword = new string(CA.InputEnum(inputlist));
        IGlobalHIParameters p = GetGlobalHIParameters(status);
        if (p != null)
        {
            CA.SetEnumParameter(p.SaveDataTime, keyword, AppGlobals.MapSaveDataTime, status);
        }
    }

    internal static unsafe void setSaveDataRecords(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string keyword = new string(CA.InputEnum(inputlist));
        IGlobalHIParameters p = GetGlobalHIParameters(status);
        if (p != null)
        {
            CA.SetEnumParameter(p.SaveDataRecords, keyword, AppGlobals.MapSaveDataRecords, status);
        }
    }

    /// <summary>Exports the acquisition data, with the setup when asked.</summary>
    internal static unsafe void exportAcqData(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, bool withSetup)
    {
        string file = CA.InputString(inputlist);
        // The caller's flag decides whether the setup goes into the export along with the
        // acquisition data.
        FileOperation(() => CA.RsaSystem.SaveData(file, withSetup, DataFormat.Export, ActiveAnalysis), LancerPIErrors.ExportError, status);
    }

    internal static unsafe void exportMeasurementSettings(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string file = CA.InputString(inputlist);
        // Format comes from the file extension; the same export call serves the settings, picture
        // and results commands, which differ only in the subset they pass.
        FileOperation(() => CA.RsaSystem.Export(file, SaveSubset.SelectedSetup, ExportFormat.DetermineFromFileExtension, ActiveAnalysis), LancerPIErrors.ExportError, status);
    }

    internal static unsafe void exportPicture(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string file = CA.InputString(inputlist);
        FileOperation(() => CA.RsaSystem.Export(file, SaveSubset.Screen, ExportFormat.DetermineFromFileExtension, ActiveAnalysis), LancerPIErrors.ExportError, status);
    }

    internal static unsafe void exportResults(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string file = CA.InputString(inputlist);
        FileOperation(() => CA.RsaSystem.Export(file, SaveSubset.SelectedResults, ExportFormat.DetermineFromFileExtension, ActiveAnalysis), LancerPIErrors.ExportError, status);
    }

    #endregion

    #region External corrections (the EDIT suffix selects the table)

    private static unsafe ICorrectionTable CorrectionTable(HeaderSrun* header, int position, ParseStatusSrun* status)
    {
        // The EDIT suffix at the given header position is 1-based, so EDIT2 selects table index 1.
        // Load and save commands pass position 5, the other table commands position 3, which
        // matches where the EDIT keyword sits in their headers.
        IExternalCorrections corrections = AppGlobals.GetExternalCorrections(status);
        return corrections == null ? null : corrections.CorrectionTables[(int)GetKeywordValue(GetHeaderKeywordAt(header, position)) - 1];
    }

    internal static unsafe void loadExtEditArray(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string file = CA.InputString(inputlist);
        ICorrectionTable table = CorrectionTable(header, 5, status);
        if (table != null)
        {
            // Only runs when external corrections exist; a failure to read the file is reported as
            // LoadError.
            FileOperation(() => table.LoadTable(file), LancerPIErrors.LoadError, status);
        }
    }

    internal static unsafe void saveExtEditArray(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string file = CA.InputString(inputlist);
        ICorrectionTable table = CorrectionTable(header, 5, status);
        if (table != null)
        {
            // A failure to write the table is reported as StoreError.
            FileOperation(() => table.StoreTable(file), LancerPIErrors.StoreError, status);
        }
    }

    internal static unsafe void setExtType(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string keyword = new string(CA.InputEnum(inputlist));
        IExternalCorrections corrections = AppGlobals.GetExternalCorrections(status);
        if (corrections != null)
        {
            // Sets the correction type shared by all tables, so this handler reads no EDIT suffix.
            CA.SetEnumParameter(corrections.CorrectionType, keyword, AppGlobals.MapExternalCorrectionType, status);
        }
    }

    internal static unsafe void setExtEditLabel(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string label = CA.InputString(inputlist);
        ICorrectionTable table = CorrectionTable(header, 3, status);
        if (table != null)
        {
            CA.SetStringParameter(table.Label, label, status);
        }
    }

    internal static unsafe void setExtEditInterpolation(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        string keyword = new string(CA.InputEnum(inputlist));
        ICorrectionTable table = CorrectionTable(header, 3, status);
        if (table != null)
        {
            CA.SetEnumParameter(table.Interpolation, keyword, AppGlobals.MapExternalCorrectionInterpolation, status);
        }
    }

    /// <summary>Sets the table's points from frequency, gain pairs.</summary>
    internal static unsafe void setExtEditArray(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        List<CorrectionTableElement> points = new List<CorrectionTableElement>();
        // Values are taken in pairs of frequency then gain; an odd last value is dropped. Five
        // values give i = 0 and 2, so two points are made and the fifth value is ignored.
        for (int i = 0; i + 1 < GetDtoListCount(inputlist); i += 2)
        {
            points.Add(new CorrectionTableElement(CA.InputDouble(inputlist, i), CA.InputDouble(inputlist, i + 1)));
        }
        ICorrectionTable table = CorrectionTable(header, 3, status);
        if (table != null)
        {
            // Points are sorted by the element's own ordering before being set, so pairs may
            // arrive in any order.
            points.Sort();
            // Assigns the whole array at once, replacing the table's points; the result of
            // SetValue is passed to Check with the status.
            CA.Check(table.Value.SetValue(points.ToArray()), status);
        }
    }

    #endregion

    #region Reanalysis

    /// <summary>Replays the selection; None pauses the replay.</summary>
    internal static unsafe void Reanalyze(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, ReanalysisSelection which)
    {
        // The parameters are fetched once and used in both branches; with no selected analysis the
        // command does nothing.
        IAnalysisParameters p = CA.GetSelectedAnalysisParameters(status);
        if (p != null && which == ReanalysisSelection.None)
        {
            // None does not replay anything; it sets Paused through the IReAnalyze view of the
            // same parameters.
            CA.SetBooleanParameter(((IReAnalyze)p).Paused, true, status);
        }
        else if (p != null)
        {
            // Any other selection starts the replay of that selection.
            p.ReAnalyze(which);
        }
    }

    internal static unsafe void setReanalyzePause(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        bool paused = CA.InputBool(inputlist);
        IReAnalyze r = GetReanalysis(status);
        if (r != null)
        {
            // Writing false resumes a paused replay; true pauses it.
            CA.SetBooleanParameter(r.Paused, paused, status);
        }
    }

    internal static unsafe void ReanalyzeStop(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        IReAnalyze r = GetReanalysis(status);
        if (r != null)
        {
            // Stop is set to true as a trigger; nothing here sets it back.
            CA.SetBooleanParameter(r.Stop, true, status);
        }
    }

    /// <summary>The selection: first and last acquisition, first and last frame.</summary>
    internal static unsafe void qryReanalyzeSettings(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        IReAnalyze r = GetReanalysis(status);
        if (r != null)
        {
            // The four values are written in a fixed order: first acquisition, last acquisition,
            // first frame, last frame.
            CA.OutputNumericParameter(r.AcquisitionStart, status, outputlist);
            CA.OutputNumericParameter(r.AcquisitionStop, status, outputlist);
            CA.OutputNumericParameter(r.FrameStart, status, outputlist);
            CA.OutputNumericParameter(r.FrameStop, status, outputlist);
        }
    }

    internal static unsafe void ReanalyzeDeleteData(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        IAnalysisParameters p = CA.GetSelectedAnalysisParameters(status);
        if (p != null && p.AcquisitionHistoryProvider != null)
        {
            // Clears the whole acquisition history, not just the reanalysis selection; does
            // nothing without a history provider.
            p.AcquisitionHistoryProvider.Clear();
        }
    }

    #endregion

    #region Error queue, options and run control

    /// <summary>
    /// Takes the next entry from the command processor's error queue as a code and message pair.
    /// </summary>
    private static unsafe KeyValuePair<int, string> NextError(CPSrun* cp, DriverSrun* driver)
    {
        // The native block is allocated, constructed, filled, read, destroyed and freed in that
        // order. The message is copied into a managed string before DestroyErrorInfo, so the
        // returned pair does not depend on the freed block.
        EEInfoSrun* info = (EEInfoSrun*)@new(PiNative.ErrorInfoSize);
        ConstructErrorInfo(info);
        ReportErrorInfo(GetStatusHandler(cp), info, driver);
        KeyValuePair<int, string> error = new KeyValuePair<int, string>((int)GetErrorCode(info), new string(GetErrorMessage(info)));
        DestroyErrorInfo(info);
        delete(info);
        return error;
    }

    internal static unsafe void querySystErr(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Answers one entry as two outputs: the integer code, then its message.
        KeyValuePair<int, string> e = NextError(cp, driver);
        CA.OutputInteger(e.Key, status, outputlist);
        CA.OutputString(e.Value, status, outputlist);
    }

    internal static unsafe void querySystErrAll(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // The do-while always answers at least one entry, even on an empty queue. The loop then
        // continues while the status handler's count is above zero, so it relies on each read
        // lowering that count.
        do
        {
            querySystErr(cp, inputlist, outputlist, driver, header, status);
        }
        while (GetStatusErrorCount(GetStatusHandler(cp)) > 0);
    }

    /// <summary>
    /// Like querySystErr, but only the code is answered; the message is read and dropped.
    /// </summary>
    internal static unsafe void querySystErrCode(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        CA.OutputInteger(NextError(cp, driver).Key, status, outputlist);
    }

    internal static unsafe void querySystErrCodeAll(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Same loop rule as querySystErrAll, with one code per pass.
        do
        {
            querySystErrCode(cp, inputlist, outputlist, driver, header, status);
        }
        while (GetStatusErrorCount(GetStatusHandler(cp)) > 0);
    }

    internal static unsafe void querySystErrCount(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Answers the count without removing any entries.
        CA.OutputInteger(GetStatusErrorCount(GetStatusHandler(cp)), status, outputlist);
    }

    internal static unsafe void queryOptions(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        IRSAOptions options = CA.RsaSystem.Options;
        // With no options object or enabled-option list, the answer is an empty string.
        string[] enabled = options == null || options.EnabledOptions == null ? null : options.EnabledOptions.EnabledOptionsShortStrings;
        CA.OutputString(string.Join(",", enabled ?? new string[0]), status, outputlist);
    }

    /// <summary>Runs one acquisition and analysis; with the wait, operation complete follows the results.</summary>
    internal static unsafe void setInitImmediate(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, bool wait)
    {
        // Without selected analysis parameters, nothing runs and no wait is started.
        IAnalysisParameters p = CA.GetSelectedAnalysisParameters(status);
        if (p != null)
        {
            if (wait)
            {
                // The wait is started before Run is set, so it is already in place when the run
                // starts producing results.
                new ResultsCompleteOverlappedCommand(CA.Trace).StartWait();
            }
            // Setting Run to true starts one acquisition and analysis of the selected analysis.
            CA.SetBooleanParameter(p.Run, true, status);
        }
    }

    #endregion
}

public partial class AppGlobals
{
    /// <summary>
    /// Null when there are no selected Lancer analysis parameters. The correction handlers check
    /// for null and then do nothing.
    /// </summary>
    public static unsafe IExternalCorrections GetExternalCorrections(ParseStatusSrun* status)
    {
        ILancerAnalysisParameters p = CA.GetSelectedLancerAnalysisParameters(status);
        return p == null ? null : p.ExternalCorrections;
    }
}
