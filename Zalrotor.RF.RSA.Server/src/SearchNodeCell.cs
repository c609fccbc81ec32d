/*
 * Keeps one search operation bound to one measurement result, runs it on request and persists the
 * choice to XML. Construction records the source's measurement and result ids, looks the result up
 * through the search system, subscribes to its status and disposal events, and picks or clones a
 * matching operation. Every operation the node creates stays in a cache list that it owns and
 * disposes; switching output first reuses the current or a cached operation before cloning a new
 * one. Status events and enable-flag changes add or remove status conditions for the result's
 * measurement. Save writes the current operation before the cached ones so Restore can take the
 * first as current.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Encapsulates a search node with methods to get the next result and 
    /// capture the current result for future searching
    /// </summary>
    public class SearchNodeCell : Cell, ISearchNode
    {
        /// <summary>
        /// XML element names shared by Save, Restore, SaveOperation and RestoreOperation; the
        /// reader expects each element by name in exactly the order Save writes it, so renaming or
        /// reordering one stops existing archives from loading.
        /// </summary>
        private static string s_searchOpTypeElementName = "Type";
        private static string s_searchOpOutputElementName = "Output";
        private static string s_measNameElementName = "MeasurementName";
        private static string s_measIdElementName = "MeasurementId";
        private static string s_resultNameElementName = "ResultName";
        private static string s_resultIdElementName = "ResultId";

        /// <summary>
        /// Assigned to the base cell's m_cellType in Initialize.
        /// </summary>
        private static string s_cellType = "SearchNode";

        private static string s_operationsElementName = "SearchOperations";
        private static string s_operationElementName = "SearchOperation";

        private static string s_enabledElementName = "SearchEnabled";
                
        /// <summary>
        /// True exactly while a result is linked: the Result setter stores whether its new value is
        /// non-null.
        /// </summary>
        private BooleanCell m_resultAvailable;
        /// <summary>
        /// Node-level enable flag, created true; Search and OnStatusChanged act only while it is
        /// true, and OnStatusChanged also needs the search system's own flag.
        /// </summary>
        private BooleanCell m_searchEnabled;
        private ISearchOperationInternal m_operation;
        /// <summary>
        /// Output requested by SetSearchOperation while no result was linked; the operations on
        /// offer depend on the result, so the Result setter applies it once a non-null result
        /// arrives and then clears it.
        /// </summary>
        private string m_newOperationOutputPending;

        /// <summary>
        /// Operations owned by this node and disposed by DisposeCachedOperations. Every path that
        /// assigns a non-null m_operation takes it from this list or adds it first, so the current
        /// operation is always one of these entries.
        /// </summary>
        private List<ISearchOperationInternal> m_cachedOperations = new List<ISearchOperationInternal>();
        
        private IResult m_result;
        /// <summary>
        /// Measurement and result identity copied from the source; m_measurementId and m_resultId
        /// are the keys handed to GetResult, and all four are what Save persists.
        /// </summary>
        private string m_measurementName;
        private string m_measurementId;
        private string m_resultName;
        private int m_resultId;
        /// <summary>
        /// A copy made with new ResultLimitInformation(value) in the Source setter, not the
        /// caller's object.
        /// </summary>
        private ResultLimitInformation m_source;
        private ISearchSystemInternal m_search;
        /// <summary>
        /// Tokens returned by m_search.Subscribe, kept only to pass back to Unsubscribe.
        /// </summary>
        private Object m_statusChangedSubscription;
        private Object m_disposedSubscription;
        /// <summary>
        /// One delegate instance, created once in Initialize, handles both the status-changed and
        /// the disposed subscriptions.
        /// </summary>
        private EventHandler m_statusChangedDelegate;

        private IStatusConditionsManager m_statusManager;
        /// <summary>
        /// Status conditions for the linked result's measurement, fetched in the Result setter;
        /// stays null until a result with ResultInformation is linked while a status manager
        /// exists, and OnStatusChanged does nothing while it is null.
        /// </summary>
        private IStatusConditions m_statusConditions;

        public SearchNodeCell(InstrumentStateDatabase db, String name, ISearchSystemInternal search, ResultLimitInformation source, ISearchOperationInternal operation) : base(db, name)
        {
            Initialize(search, source, operation);
        }

        /// <summary>
        /// Disposes the owned enable and availability cells and every cached operation, which
        /// includes the current one, clears both search-node status conditions, then drops the
        /// result subscriptions; Unsubscribe only acts while m_result is still set.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (m_resultAvailable != null)
                m_resultAvailable.Dispose();
            if (m_searchEnabled != null)
                m_searchEnabled.Dispose();

            DisposeCachedOperations();

            if (m_statusConditions != null)
            {
                m_statusConditions.RemoveStatusCondition(StatusCondition.SearchNodeResultUnavailable);
                m_statusConditions.RemoveStatusCondition(StatusCondition.SearchNodeResultDisposed);
            }

            Unsubscribe();
        }

        public enum changeReason : int
        {
            NodeChanged = 32
        }     

        /// <summary>
        /// Writes the enable flag, the result identity and then a SearchOperations element holding
        /// the current operation first and every other cached operation after it; Restore depends
        /// on this order to tell which one is current.
        /// </summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);
            archive.Writer.WriteElementString(s_enabledElementName, System.Xml.XmlConvert.ToString(m_searchEnabled.Value));
            archive.Writer.WriteElementString(s_measIdElementName, m_measurementId);
            archive.Writer.WriteElementString(s_measNameElementName, m_measurementName);
            archive.Writer.WriteElementString(s_resultIdElementName, System.Xml.XmlConvert.ToString(m_resultId));
            archive.Writer.WriteElementString(s_resultNameElementName, m_resultName);
            archive.Writer.WriteStartElement(s_operationsElementName);

            SaveOperation(archive, saveWhat, m_operation);

            foreach (ISearchOperationInternal searchOp in m_cachedOperations)
            {
                if (searchOp != m_operation)
                {
                    SaveOperation(archive, saveWhat, searchOp);
                }
            }

            // Written whole even with no operation: Restore reads into it.
            archive.Writer.WriteFullEndElement();
        }

        /// <summary>
        /// Reads the elements back in Save's order. Old operations are disposed and m_operation
        /// cleared before the result is linked, so the Result setter does not hand the result to a
        /// disposed operation; if GetResult finds nothing for the saved ids, the node ends without
        /// a result and ResultAvailable is false.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            m_searchEnabled.Value = System.Xml.XmlConvert.ToBoolean(archive.Reader.ReadElementString(s_enabledElementName));
            m_measurementId = archive.Reader.ReadElementString(s_measIdElementName);
            m_measurementName = archive.Reader.ReadElementString(s_measNameElementName);
            m_resultId = System.Xml.XmlConvert.ToInt32(archive.Reader.ReadElementString(s_resultIdElementName));
            m_resultName = archive.Reader.ReadElementString(s_resultNameElementName);

            DisposeCachedOperations();
            m_operation = null;

            // Attempt to "link" the m_result to the result in the results list
            Result = m_search.GetResult(m_measurementId, m_resultId);

            archive.Reader.ReadStartElement(s_operationsElementName);

            ISearchOperationInternal operation = RestoreOperation(archive, restoreWhat);

            // The first restored operation becomes current and gets the result directly; the
            // remaining ones only refill the cache. RestoreOperation returns null both when no
            // SearchOperation child is left and when it cannot create the stored type, so reading
            // stops at the first such entry.
            if (operation != null)
            {
                m_cachedOperations.Add(operation);
                m_operation = operation;
                // These operations in particular have no way of knowing of the result because
                // all the search node only knows is the source of said result.
                m_operation.Result = m_result;

                while ((operation = RestoreOperation(archive, restoreWhat)) != null)
                {
                    m_cachedOperations.Add(operation);
                }
            }// end of "if (operation != null)"

            // Skips any entries not read above and consumes the closing SearchOperations tag so
            // the reader ends after this cell's data.
            archive.SkipToEndElement(s_operationsElementName);
            archive.Reader.ReadEndElement();
        }

        /// <summary>
        /// When either the system-wide or this node's enable flag changed value, re-evaluates the
        /// status conditions as if the result had raised a status event.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (ISDB.ParameterChangeReasonIncludes(m_search.SearchEnabled, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_searchEnabled, ChangeReason.ValueChanged))
            {
                OnStatusChanged(m_result, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Triggers the refresh of this source
        /// This gives this the chance to perform the search
        /// </summary>
        public void ValidateSource()
        {
            // The Result setter does nothing when GetResult returns the result already linked, so
            // repeated calls only take effect after the lookup's answer changes.
            Result = m_search.GetResult(m_measurementId, m_resultId);
        }

        /// <summary>
        /// Performs the search if it is enabled
        /// </summary>
        /// <returns></returns>
        public ISearchResult[] Search()
        {
            // Returns null unless an operation and a result exist, the result's status is
            // ValidComplete and this node's own enable flag is set; the search system's enable
            // flag is not consulted here.
            ISearchResult[] searchResults = null;

            using (ISDB.BeginImplicitTransaction())
            {
                if (m_operation != null && m_result != null && m_result.Status == ResultStatus.ValidComplete && m_searchEnabled.Value)
                {
                    searchResults = m_operation.Operation(m_result);
                }
            }
            return searchResults;
        }
        #region ISearchNode Members

        /// <summary>
        /// Like the other getters below, reads the field inside an implicit transaction of the
        /// state database rather than directly.
        /// </summary>
        public string MeasurementId
        {
            get
            {
                string id;

                using (ISDB.BeginImplicitTransaction())
                {
                    id = m_measurementId;
                }

                return id;
            }
        }

        public int ResultId
        {
            get
            {
                int id;

                using (ISDB.BeginImplicitTransaction())
                {
                    id = m_resultId; 
                }

                return id;
            }
        }

        public ResultLimitInformation Source
        {
            get
            {
                ResultLimitInformation source;

                using (ISDB.BeginImplicitTransaction())
                {
                    source = m_source; 
                }

                return source;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    if (m_source != value)
                    {
                        m_source = new ResultLimitInformation(value);
                        if (m_source != null)
                        {
                            m_measurementId = m_source.MeasurementId;
                            m_measurementName = m_source.MeasurementName;
                            m_resultId = m_source.Id;
                            m_resultName = m_source.Name;
                        }

                        if (m_operation != null)
                        {
                            // An operation that does not apply to the new source is replaced by a
                            // cached or freshly cloned applicable one; if none exists the current
                            // one is kept.
                            if (!m_operation.ApplicableToSource(m_source))
                            {
                                ChangeSearchOp(m_source);
                            }
                        }

                        // Relinks the result for the new ids. When this runs from inside the
                        // Result setter, m_result already holds the new result, so if the lookup
                        // returns that same result the setter's change check ends the round trip.
                        ValidateSource();
                    }


                }
            }
        }

        public string MeasurementName { 
            get{
                string name;

                using (ISDB.BeginImplicitTransaction())
                {
                    name = m_measurementName;
                }

                return name; 
            } 
        }

        public string ResultName 
        { 
            get
            {

                string name;
                using (ISDB.BeginImplicitTransaction())
                {
                    name = m_resultName;
                }

                return name;
            } 
        }

        public ISearchOperation SearchOperation
        {
            get
            {
                ISearchOperation op = null;

                using(ISDB.BeginImplicitTransaction())
                {
                    op = m_operation;
                }

                return op;
            }
        }

        /// <summary>
        /// Selects, by output name, one of the operations the search system offers for the linked
        /// result. Without a result the request is parked in m_newOperationOutputPending and
        /// applied later by the Result setter. A different output hands the match to ChangeSearchOp
        /// and raises Change1, which reaches NodeChanged subscribers; the same output as now
        /// changes nothing.
        /// </summary>
        public void SetSearchOperation(string searchOpOutput)
        {
            if (m_search == null)
            {
                return;
            }

            if (m_result == null)
            {
                m_newOperationOutputPending = searchOpOutput;
                return;
            }

            // Takes the first offered operation whose Output equals the request; for example, a
            // request for "B" with offers "A" and "B" selects the second.
            ISearchOperation[] ops = m_search.GetOperations(m_result.ResultInformation);
            ISearchOperation newOp = null;

            foreach (ISearchOperation searchOp in ops)
            {
                if (searchOp.Output == searchOpOutput)
                {
                    newOp = searchOp;
                    break;
                }
            }

            using (ISDB.BeginImplicitTransaction())
            {
                string curOutput = m_operation != null ? m_operation.Output : null;
                string newOutput = newOp != null ? newOp.Output : null;

                if (curOutput != newOutput)
                {
                    ChangeSearchOp(newOp as ISearchOperationInternal);
                    Changed(ChangeReason.Change1);
                }
            }
        }

        #endregion

        #region ISearchNode Members

        public IBooleanParameter ResultAvailable
        {
            get { return m_resultAvailable; }
        }

        public IBooleanParameter SearchEnabled
        {
            get { return m_searchEnabled; }
        }
        #endregion   

        /// <summary>
        /// Subscribers are notified through change reason Change1, the reason the Result setter and
        /// SetSearchOperation raise.
        /// </summary>
        public event System.EventHandler NodeChanged
        {
            add
            {
                addEvent(value, ChangeReason.Change1);
            }
            remove
            {
                removeEvent(value, ChangeReason.Change1);
            }
        }

        /// <summary>
        /// Order matters: m_search and the delegate must be set before Source is assigned, because
        /// the Source setter looks the result up through m_search and the Result setter subscribes
        /// with the delegate. search is dereferenced for its SearchEnabled parameter before the
        /// null check below, so it must be non-null.
        /// </summary>
        private void Initialize(ISearchSystemInternal search, ResultLimitInformation source, ISearchOperationInternal op)
        {
            m_cellType = s_cellType;

            m_resultAvailable = new BooleanCell(ISDB, "resultAvail", false, false);
            m_searchEnabled = new BooleanCell(ISDB, "enabled", true, true);

            // Registers both enable flags as dependencies; Update checks them for value changes.
            MakeDependentOn(search.SearchEnabled);
            MakeDependentOn(m_searchEnabled);

            m_statusChangedDelegate = new EventHandler(OnStatusChanged);

            m_search = search;

            if (m_search != null)
            {
                IAnalysis analysis = RSASystem.System.Analyses.GetAnalysisInstance(m_search.AnalysisId);

                if (analysis != null)
                {
                    m_statusManager = analysis.SystemParameters.StatusManager;
                }
            }

            Source = source;
            // Only the operation's output is passed on: SetSearchOperation picks the matching
            // operation offered for the result and ChangeSearchOp stores a clone of it, so op
            // itself is never kept. With no result yet, the output waits as pending.
            SetSearchOperation(op != null ? op.Output : null);
        }

        /// <summary>
        /// Subscribes to the result
        /// </summary>
        private void Subscribe()
        {
            // Clears any previous subscriptions first so their tokens are not overwritten; nothing
            // is subscribed without both a result and a search system.
            Unsubscribe();

            if (m_result != null && m_search != null)
            {
                m_statusChangedSubscription = m_search.Subscribe(m_result, "StatusChanged", m_statusChangedDelegate, true);
                m_disposedSubscription = m_search.Subscribe(m_result, "Disposed2", m_statusChangedDelegate, true);
            }
        }

        /// <summary>
        /// Unsubscribes from the result
        /// </summary>
        private void Unsubscribe()
        {
            // Acts only while m_result is set, which is why the Result setter calls this before
            // replacing m_result.
            if (m_result != null && m_search != null)
            {
                if (m_statusChangedSubscription != null)
                {
                    m_search.Unsubscribe(m_statusChangedSubscription);
                }
                if (m_disposedSubscription != null)
                {
                    m_search.Unsubscribe(m_disposedSubscription);
                }

                m_statusChangedSubscription = null;
                m_disposedSubscription = null;
            }
        }

        private IResult Result
        {
            get
            {
                IResult res; 
                using (ISDB.BeginImplicitTransaction())
                {res = m_result; }
                return res;
            }

            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    // Everything below runs only when the linked result actually changes, in this
                    // order: move subscriptions, update availability, adopt the result's own
                    // information as source, apply a pending output, tell the current operation,
                    // refresh the status conditions and raise Change1.
                    if (m_result != value)
                    {
                        Unsubscribe();
                        // m_result is assigned before Source is set below, so the nested
                        // ValidateSource call finds the new result already linked.
                        m_result = value;
                        Subscribe();
                        m_resultAvailable.Value = (value != null);

                        if (value != null)
                        {
                            Source = value.ResultInformation;

                            // Applied only now because SetSearchOperation needs m_result to ask
                            // which operations exist.
                            if (m_newOperationOutputPending != null)
                            {
                                SetSearchOperation(m_newOperationOutputPending);
                                m_newOperationOutputPending = null;
                            }
                        }

                        if (m_operation != null)
                        {
                            m_operation.Result = value;
                        }

                        // When the result becomes null the previously fetched conditions are kept.
                        if (m_statusManager != null && m_result != null && m_result.ResultInformation != null)
                        {
                            m_statusConditions = m_statusManager.GetInterfaceForMeasurementConditions(m_result.ResultInformation.MeasurementId);
                        }

                        Changed(ChangeReason.Change1);
                    }


                }
            }
        }

        /// <summary>
        /// Sets the two search-node status conditions from the linked result. The result is checked
        /// only while both the search system and this node are enabled: a disposed result is
        /// unlinked and marks SearchNodeResultDisposed, an Invalid one marks
        /// SearchNodeResultUnavailable. For example, disabling either flag leaves both local flags
        /// false, so both conditions are removed. With no status conditions or no result nothing
        /// changes.
        /// </summary>
        private void OnStatusChanged(object sender, EventArgs e)
        {
            if (m_statusConditions == null)
            {
                return;
            }

            if (m_result != null)
            {

                bool resultNotAvailable = false;
                bool resultDisposed = false;

                if (m_search.SearchEnabled.Value && m_searchEnabled.Value)
                {
                    if (m_result.Disposed)
                    {
                        resultDisposed = true;
                        // Unlinking also drops the subscriptions, clears ResultAvailable and
                        // raises Change1.
                        Result = null;
                    }
                    else if (m_result.Status == ResultStatus.Invalid)
                    {
                        resultNotAvailable = true;
                    }
                }

                if (resultNotAvailable)
                {
                    m_statusConditions.AddStatusCondition(StatusCondition.SearchNodeResultUnavailable);
                }
                else
                {
                    m_statusConditions.RemoveStatusCondition(StatusCondition.SearchNodeResultUnavailable);
                }

                if (resultDisposed)
                {
                    m_statusConditions.AddStatusCondition(StatusCondition.SearchNodeResultDisposed);
                }
                else
                {
                    m_statusConditions.RemoveStatusCondition(StatusCondition.SearchNodeResultDisposed);
                }

            }
        }

        /// <summary>
        /// Makes an operation with op's output current in three steps: ask the current operation to
        /// switch its output, else take the first other cached operation that can switch, else
        /// clone op. The return value is op only when a clone was made; it is null when op was null
        /// or an existing operation was reused. For example, if the current operation outputs "A"
        /// and accepts ChangeOutput("B"), it stays current and null is returned.
        /// </summary>
        private ISearchOperationInternal ChangeSearchOp(ISearchOperationInternal op)
        {
            ISearchOperationInternal newOp = op;

            if (op == null)
            {
                return null;
            }

            if (m_operation != null)
            {
                if (!m_operation.ChangeOutput(op.Output))
                {
                    // The current operation can't change to the desired one
                    // So search through the cache
                    ISearchOperationInternal moved = null;
                    foreach (ISearchOperationInternal cachedOp in m_cachedOperations)
                    {
                        if (cachedOp != m_operation && cachedOp.ChangeOutput(op.Output))
                        {
                            // We found a suitable search op, remove from the cache and assign it to the m_operation
                            moved = cachedOp;
                            m_operation = cachedOp;
                            // These operations in particular have no way of knowing of the result because
                            // all the search node only knows is the source of said result.
                            m_operation.Result = m_result;
                            // Here is the trick: since we found an operation that is suitable for use, it will be transfered and thus removed from the cache
                            // In order for the code to continue in a coherent way, we need to make sure that the newOp is NULL.  That's how the rest of the
                            // algorithm knows an operation was found.
                            newOp = null;
                            break;
                        }
                    }
                    // If we found an op for our need in the cache, notify the cache to bump the op we pulled at the front of the list.
                    if (moved != null)
                    {
                        // Moves the reused operation to the front so later scans of the cache
                        // reach it first.
                        m_cachedOperations.Remove(moved);
                        m_cachedOperations.Insert(0, moved);
                    }
                }
                else
                {
                    // We changed the outputs with no problem..
                    newOp = null;
                }
            }
            // If we didn't find an op that satisfies the requirements in the cache, then proceed to "clone" it
            if (newOp != null)
            {
                // Reached when there is no current operation or nothing could switch; the clone,
                // not op, is owned by this node and stored at the front of the cache.
                ISearchOperationInternal clone = newOp.Clone();

                m_cachedOperations.Insert(0, clone);

                m_operation = clone;
                // These operations in particular have no way of knowing of the result because
                // all the search node only knows is the source of said result.
                m_operation.Result = m_result;
            }

            return newOp;
        }

        /// <summary>
        /// Changes the search op depending on the result source
        /// </summary>
        /// <param name="source"></param>
        private ISearchOperationInternal ChangeSearchOp(ResultLimitInformation source)
        {
            // Prefers the first cached operation, other than the current one, that applies to the
            // source; otherwise clones the first operation the search system offers for m_source,
            // which equals source for the Source setter's call, and appends it to the cache. With
            // nothing offered, m_operation stays as it was and null is returned.
            ISearchOperationInternal newOp = null;
            foreach (ISearchOperationInternal op in m_cachedOperations)
            {
                if (op != m_operation && op.ApplicableToSource(source))
                {
                    newOp = op;
                    break;
                }
            }

            if (newOp == null)
            {
                ISearchOperation[] ops = m_search.GetOperations(m_source);
                if (ops != null && ops.Length > 0)
                {
                    ISearchOperationInternal clone = (ops[0] as ISearchOperationInternal).Clone();

                    m_cachedOperations.Add(clone);

                    newOp = clone;
                }
            }

            if (newOp != null)
            {
                m_operation = newOp;
            }

            return newOp;
        }

        /// <summary>
        /// Writes nothing for a null operation. The Type and Output values written here are what
        /// RestoreOperation passes to CreateSearchOperation to rebuild it, before the operation
        /// restores its own content.
        /// </summary>
        private void SaveOperation(CellArchive archive, SaveSubset saveWhat, ISearchOperationInternal op)
        {
            if (op != null)
            {
                archive.Writer.WriteStartElement(s_operationElementName);
                archive.Writer.WriteElementString(s_searchOpTypeElementName, op.GetType().ToString());
                archive.Writer.WriteElementString(s_searchOpOutputElementName, op.Output);
                op.Save(archive.Writer);
                archive.Writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Disposes every cached operation, which includes the current one, and empties the list;
        /// m_operation is left as is, so Restore clears it right after.
        /// </summary>
        private void DisposeCachedOperations()
        {
            foreach (ISearchOperationInternal op in m_cachedOperations)
            {
                op.Dispose();
            }
            m_cachedOperations.Clear();
        }

        /// <summary>
        /// Returns null when no further SearchOperation child remains under SearchOperations or
        /// when the search system cannot create the stored type. A created operation restores from
        /// the element that follows Output; for an unknown one a single Read moves past that
        /// position. Either way the reader ends past the SearchOperation end tag, ready for the
        /// next entry.
        /// </summary>
        private ISearchOperationInternal RestoreOperation(CellArchive archive, SaveSubset restoreWhat)
        {
            ISearchOperationInternal op = null;

            if (archive.SkipToNextChildInComplexElement(s_operationsElementName, s_operationElementName))
            {
                archive.Reader.ReadStartElement(s_operationElementName);
                string type = archive.Reader.ReadElementString(s_searchOpTypeElementName);
                string output = archive.Reader.ReadElementString(s_searchOpOutputElementName);

                op = m_search.CreateSearchOperation(type, output);

                if (op != null)
                {
                    // The name is captured before reading into the element so its matching end tag
                    // can be found after the operation has read what it needs.
                    string endElement = archive.Reader.Name;
                    archive.Reader.ReadStartElement();

                    op.Restore(archive.Reader);

                    archive.SkipToEndElement(endElement);
                    archive.Reader.ReadEndElement();
                }
                else
                {
                    // skip the element we don't know about
                    archive.Reader.Read();
                }

                archive.SkipToEndElement(s_operationElementName);
                archive.Reader.ReadEndElement();
            }

            return op;
        }
    }
}
