using System;
using System.Collections.Specialized;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    // A cell that describes an analysis chain
    public class AnalysisChainCell : Cell, IAnalysisChainParameter, IAnalysisChainInternal
    {
        // Xml usage for saving and restoring of cell information
        private const string s_chainCellTypeName = "AnalysisChain";
        private const string s_analysisTypeElementName = "AnalysisType";

        private const string s_sourcesElementName = "Sources";
        private const string s_sourceElementName = "Source";
        private const string s_sourceIdAttributeName = "id";
        private const string s_sourceTypeElementName = "SourceType";
        private const string s_sourceInitParamElementName = "Init";

        private const string s_measurementsElementName = "Measurements";
        private const string s_measurementElementName = "Meas";
        private const string s_primaryMeasurementElementName = "ActiveMeas";

        private const string s_indexElementName = "Index";
        private const string s_initParamElementName = "Init";

        // TBA = To Be Added 
        private bool m_toBeAdded;
        // TBR = To Be Removed
        private bool m_toBeRemoved;
        // Marked to be removed after we've gotten confirmation
        private bool m_toBeDisposed;
        private bool m_isPrimaryAnalysis;
        private bool m_disposed;

        private bool m_diagnostics;

        private System.Collections.ArrayList m_sourcesToBeAdded = new System.Collections.ArrayList();
        private System.Collections.ArrayList m_sourcesToBeRemoved = new System.Collections.ArrayList();
        private List<MeasurementAddRemoveRequest> m_measViewsToBeAdded = new List<MeasurementAddRemoveRequest>();
        private List<MeasurementAddRemoveRequest> m_measViewsToBeRemoved = new List<MeasurementAddRemoveRequest>();
        private String m_measurementViewToBeMadePrimary = null;

        private Identifier m_id;
        private string m_type;
        private string m_initParam = string.Empty;
        private int m_index;

        private DateTime m_creationTime;
        private ListDictionary m_sources;
        private StringCollection m_measurements;
        private String m_primaryMeasurement;
        private String m_requestedPrimaryMeasurement;

        private enum boolAttributes
        {
            isAvailable,
            isRemoved,
            isDisposed,
            isPrimary,
            toBeAdded,
            toBeRemoved
        }

        private Clients m_waitForClients = new Clients();

        // Events -- see IAnalysisChainParameter interface for descriptions
        [Flags]
        public enum changeReason
        {
            /// <summary>
            /// The values are bit flags and can be combined.
            /// </summary>
            SourceAdded = 0x0020,
            SourceRemoved = 0x0040,
            IsAvailableChanged = 0x0080,
            MeasurementViewAdded = 0x0100,
            MeasurementViewRemoved = 0x0200,
            PrimaryMeasurementChanged = 0x0400,
            IsPrimaryAnalysisChanged = 0x0800,

            AllReasons = 0x0C80,

            SourceToBeAdded = 0x1000,
            SourceToBeRemoved = 0x2000,
            MeasurementViewToBeAdded = 0x4000,
            MeasurementViewToBeRemoved = 0x8000,
            PrimaryMeasurementViewToBeChanged = 0x10000,
            ToBeMadePrimaryAnalysis = 0x20000,
            AllPendingChangesComplete = 0x40000,
            RequestedPrimaryMeasurementChanged = 0x80000
        }

        private RestoreInstructions m_restoreInstructions;
        private SaveType m_typeOfSave;

        /// <summary>
        /// String to be used in xml when member variable CellType is retrieved
        /// from data file.
        /// </summary>
        public static string AnalysisTypeAttributeName
        {
            get { return s_analysisTypeElementName; }
        }

        /// <summary>
        /// Public constructor to create a new AnalysisChainCell with the specified parameters.
        /// </summary>
        /// <param name="db">The database for which this cell will store the information</param>
        /// <param name="identifier">The ID for the cell</param>
        /// <param name="analysisType">The type of analysis</param>
        /// <param name="initParam">Initialization parameter</param>
        /// <param name="sourceToConnect">The acquision source for the analysis</param>
        /// <param name="priority">Priority on notification</param>
        public AnalysisChainCell(InstrumentStateDatabase db, Zalrotor.RF.RSA.Shared.Identifier identifier,
            string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect, NotifyPriority priority)
            : base(db, identifier.ToString())
        {
            initialize(identifier, analysisType, initParam, sourceToConnect, priority);
        }

        public AnalysisChainCell(InstrumentStateDatabase db, Zalrotor.RF.RSA.Shared.Identifier identifier,
            string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect)
            : base(db, identifier.ToString())
        {
            initialize(identifier, analysisType, initParam, sourceToConnect, NotifyPriority.StatePriority);
        }

        public bool PendingChangesComplete
        {
            get
            {
                // Every queue must be empty, both flags must be clear, and no client
                // acknowledgement may be outstanding. A single registered client that has not
                // acknowledged an added view keeps this false.
                return (!m_toBeAdded &&
                    !m_toBeRemoved &&
                    m_sourcesToBeAdded.Count == 0 &&
                    m_sourcesToBeRemoved.Count == 0 &&
                    m_measViewsToBeAdded.Count == 0 &&
                    m_measViewsToBeRemoved.Count == 0 &&
                    m_measurementViewToBeMadePrimary == null &&
                    !m_waitForClients.PendingWaits);
            }
        }

        /// <summary>
        /// This is a shortcut for retrieving the information for a single source.  It will base
        /// the lookup of a single identifier.
        /// </summary>
        /// <param name="identifier">Identifer of source of interest</param>
        /// <returns>Return the acquisition source information for identifier specified.</returns>
        public AcquisitionSourceInformation GetSourceInformation(Zalrotor.RF.RSA.Shared.Identifier identifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // A copy is returned, so callers cannot change the stored entry. Null is returned
                // for an unknown identifier.
                AcquisitionSourceInformation si = (AcquisitionSourceInformation)m_sources[identifier];

                AcquisitionSourceInformation retVal = null;
                if (si != null)
                {
                    retVal = new AcquisitionSourceInformation(si);
                }

                return retVal;
            }
        }

        public void MarkToBeAdded(RestoreType restoreType, Zalrotor.RF.RSA.Shared.Identifier cloneAnalysisId)
        {
            m_restoreInstructions.TypeOfRestore = restoreType;
            m_restoreInstructions.CloneAnalysisId = cloneAnalysisId;
            boolSet(boolAttributes.toBeAdded, true);
        }

        /// <summary>
        /// Marks the analysis to be removed, saving with the given SaveType
        /// </summary>
        public void MarkToBeRemoved(SaveType saveType)
        {
            m_typeOfSave = saveType;
            boolSet(boolAttributes.toBeRemoved, true);
        }

        /// <summary>
        /// Simply marks all "pending" changes as complete. This is done by essentially sending
        /// an event that tells the caller that the pending change was completed
        /// without issue.
        /// </summary>
        public void MarkAllChangesCompleted()
        {
            foreach (MeasurementAddRemoveRequest request in MeasurementViewsToBeAdded)
            {
                // The loops run over array snapshots, because each confirmation removes its entry
                // from the live queue. Views are confirmed with a null measurement identifier.
                MeasurementViewIsAdded(request.MeasurementView, null);
            }

            foreach (MeasurementAddRemoveRequest request in MeasurementViewsToBeRemoved)
            {
                MeasurementViewIsRemoved(request.MeasurementView, null);
            }

            foreach (AcquisitionSourceInformation sourceInfo in SourcesToBeAdded)
            {
                // Every queued source is confirmed as successful.
                SourceIsAdded(sourceInfo.Identifier, true);
            }

            foreach (AcquisitionSourceInformation sourceInfo in SourcesToBeRemoved)
            {
                SourceIsRemoved(sourceInfo.Identifier);
            }
        }

        public void RequestAddMeasurementViews(string[] measurementViews)
        {
            using (ITransaction trans = ISDB.BeginImplicitTransaction())
            {
                foreach (string measurementView in measurementViews)
                {
                    RequestAddMeasurementView(measurementView, false);
                }
            }
        }

        public SetVal RequestAddSource(ref AcquisitionSourceInformation srcInfo)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return InternalRequestAddSource(ref srcInfo, false);
            }
        }

        /// <summary>
        /// Disposes the cell and marks it as disposed.
        /// </summary>
        public void Dispose()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                base.Dispose();

                m_disposed = true;
            }
        }

        #region IAnalysisChainParameter

        public Zalrotor.RF.RSA.Shared.Identifier AnalysisIdentifier
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_id;
                }
            }
        }

        public string AnalysisType
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_type;
                }
            }
        }

        public int Index
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_index;
                }
            }
        }

        public AcquisitionSourceInformation[] Sources
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    AcquisitionSourceInformation[] retSources = new AcquisitionSourceInformation[m_sources.Count];
                    m_sources.Values.CopyTo(retSources, 0);
                    return retSources;
                }
            }
        }
 
        /// <summary>
        /// Returns the loaded measurement view identifiers
        /// </summary>
        /// <returns>Loaded measurement views</returns>
        public string[] MeasurementViews
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    string[] retMeasViews = new string[m_measurements.Count];
                    m_measurements.CopyTo(retMeasViews, 0);
                    return retMeasViews;
                }
            }
        }

        public string PrimaryMeasurementView
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_primaryMeasurement;
                }
            }
            set
            {
                RequestSetPrimaryMeasurementView(value);
            }
        }

        public string RequestedPrimaryMeasurementView
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_requestedPrimaryMeasurement;
                }
            }
        }

        public bool IsPrimaryAnalysis
        {
            get
            {
                return boolGet(boolAttributes.isPrimary);
            }
        }

        public bool IsAvailable
        {
            get
            {
                return boolGet(boolAttributes.isAvailable);
            }
        }

        public bool IsRemoved
        {
            get
            {
                return boolGet(boolAttributes.isRemoved);
            }
        }

        public bool IsDisposed
        {
            get
            {
                return boolGet(boolAttributes.isDisposed);
            }
        }

        public DateTime CreationTime
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_creationTime;
                }
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_creationTime = value;
                }
            }
        }

        public event EventHandler SourceAdded
        {
            add { addEvent(value, ChangeReason.Change1); }
            remove { removeEvent(value, ChangeReason.Change1); }
        }

        public event EventHandler SourceRemoved
        {
            add { addEvent(value, ChangeReason.Change2); }
            remove { removeEvent(value, ChangeReason.Change2); }
        }

        public event EventHandler IsAvailableChanged
        {
            add { addEvent(value, ChangeReason.Change3); }
            remove { removeEvent(value, ChangeReason.Change3); }
        }

        public event EventHandler MeasurementViewAdded
        {
            add { addEvent(value, ChangeReason.Change4); }
            remove { removeEvent(value, ChangeReason.Change4); }
        }

        public event EventHandler MeasurementViewRemoved
        {
            add { addEvent(value, ChangeReason.Change5); }
            remove { removeEvent(value, ChangeReason.Change5); }
        }

        public event EventHandler PrimaryMeasurementViewChanged
        {
            add { addEvent(value, ChangeReason.Change6); }
            remove { removeEvent(value, ChangeReason.Change6); }
        }

        public event EventHandler RequestedPrimaryMeasurementViewChanged
        {
            add { addEvent(value, ChangeReason.Change15); }
            remove { removeEvent(value, ChangeReason.Change15); }
        }

        public event EventHandler IsPrimaryAnalysisChanged
        {
            add { addEvent(value, ChangeReason.Change7); }
            remove { removeEvent(value, ChangeReason.Change7); }
        }

        public SetVal RequestPrimaryAnalysis()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return InternalRequestPrimaryAnalysis(true);
            }
        }

        public SetVal RequestAddSource(AcquisitionSourceInformation srcInfo)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return InternalRequestAddSource(ref srcInfo, false);
            }
        }

        public SetVal RequestRemoveSource(Zalrotor.RF.RSA.Shared.Identifier identifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return InternalRequestRemoveSource(identifier, false);
            }
        }

        public SetVal RequestAddMeasurementView(string measurementViewIdentifier, bool defaulting)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                MeasurementAddRemoveRequest request = 
                    new MeasurementAddRemoveRequest(measurementViewIdentifier, defaulting);
                return InternalRequestAddMeasurementView(request);
            }
        }

        public SetVal RequestRemoveMeasurementView(string measurementViewIdentifier, bool defaulting)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                MeasurementAddRemoveRequest request = 
                        new MeasurementAddRemoveRequest(measurementViewIdentifier, defaulting);
                return InternalRequestRemoveMeasurementView(request);
            }
        }

        public SetVal RequestSetPrimaryMeasurementView(string measurementViewIdentifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return InternalRequestPrimaryMeasurementView(measurementViewIdentifier);
            }
        }

        public void RegisterClient()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_waitForClients.Register();
            }
        }

        public void UnregisterClient()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_waitForClients.Unregister();
            }
        }

        /// <summary>
        /// Mark the measurement as having been created.  Usually the 'measurementAdded'
        /// method is called because the server knows the measurement has been aquired.
        /// This method is provided for redundancy purposes only.  This should not need to
        /// be called by clients.
        /// </summary>
        /// <param name="measurementViewId">Measurement View identifer that is considered "add"</param>
        /// <param name="measId">Identifier of the measurement</param>
        public void MeasurementViewAddedByClient(string measurementViewId, Zalrotor.RF.RSA.Shared.Identifier measId)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_waitForClients.ClientAdded(measurementViewId, measId);
                CheckAllChangesCompleted();
            }
        }

        /// <summary>
        /// Mark the measurement as having been removed.  Usually the 'measurementRemoved'
        /// method is called because the server knows the measurement has been removed.
        /// This method is provided for redundancy purposes only.  This should not need to
        /// be called by clients.
        /// </summary>
        /// <param name="measurementViewId">Measurement View identifier that is considered "removed"</param>
        /// <param name="measId">Identifier of the measurement</param>
        public void MeasurementViewRemovedByClient(string measurementViewId, Zalrotor.RF.RSA.Shared.Identifier measId)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_waitForClients.ClientRemoved(measurementViewId, measId);
                CheckAllChangesCompleted();
            }
        }

        /// <summary>
        /// Event indicating changes from a "TBA" request are now complete
        /// </summary>
        public event EventHandler PendingChangesCompleteChanged
        {
            add { addEvent(value, ChangeReason.Change14); }
            remove { removeEvent(value, ChangeReason.Change14); }
        }

        #endregion

        #region IAnalysisChainInternal,IAnalysisChainBase

        /// <summary>
        /// Clear the TBA flag and notify interested client that the request
        /// is complete.
        /// </summary>
        public void AddComplete()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                boolSet(boolAttributes.toBeAdded, false);
            }
        }

        /// <summary>
        /// Clear the TBR flag and notify interested client that the request
        /// is complete
        /// </summary>
        public void RemoveComplete()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // m_toBeDisposed is set before clearing the remove flag. Availability therefore
                // stays false and IsRemoved stays true after removal completes.
                m_toBeDisposed = true;
                // The save type reverts to Normal once the removal it applied to is done.
                m_typeOfSave = SaveType.None;
                boolSet(boolAttributes.toBeRemoved, false); // this will allow the notify to work				
            }
        }

        /// <summary>
        /// Specify whether this is the primary analysis
        /// </summary>
        /// <param name="primary">True if the primary</param>
        public void SetPrimaryAnalysis(bool primary)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                boolSet(boolAttributes.isPrimary, primary);
            }
        }

        /// <summary>
        /// Command by an active view to set the primary measurement 
        /// </summary>
        /// <param name="measurementViewIdentifier">Measurement view identifier of the primary</param>
        public void SetPrimaryMeasurementView(string measurementViewIdentifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_primaryMeasurement != measurementViewIdentifier)
                {
                    m_primaryMeasurement = measurementViewIdentifier;
                    Changed(ChangeReason.Change6);
                }

                // The requested primary follows the pending value, which may be null. The pending
                // value is then cleared, so PendingChangesComplete can become true.
                if (m_requestedPrimaryMeasurement != m_measurementViewToBeMadePrimary)
                {
                    m_requestedPrimaryMeasurement = m_measurementViewToBeMadePrimary;
                    Changed(ChangeReason.Change15);
                }

                // This must be cleared before the completion check below, or the check would still
                // see a pending primary change.
                m_measurementViewToBeMadePrimary = null;

                CheckAllChangesCompleted();
            }
        }

        /// <summary>
        /// Set the index.  This should be used only by the system to inform the child that
        /// the order of the analyses has changed.
        /// </summary>
        /// <param name="index">Index</param>
        public void SetIndex(int index)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_index = index;
            }
        }

        public void SetDiagnostics(bool diags)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_diagnostics = diags;
                if (diags)
                {
                    // Override the Savable setting to make sure that 
                    // this cell will never be restored
                    Savable = false;
                }
            }
        }

        /// <summary>
        /// Indicate that the sources have been added
        /// </summary>
        /// <param name="sourceIdentifier">Source identifier</param>
        public void SourceIsAdded(Zalrotor.RF.RSA.Shared.Identifier sourceIdentifier, bool succesful)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // A confirmation for a source that was never queued is ignored entirely.
                AcquisitionSourceInformation sourceInfo = QueuedToBeAdded(sourceIdentifier);
                if (sourceInfo != null)
                {
                    if (succesful)
                    {
                        // The source is stored under the identifier it was queued with. A
                        // duplicate key here would throw from ListDictionary.Add.
                        m_sources.Add(sourceIdentifier, sourceInfo);

                        // Move all pre-select sources to the front of the dictionary
                        if (sourceInfo.AcquisitionSourceType == "RFInputSource")
                        {
                            // ListDictionary keeps insertion order. The dictionary is rebuilt so
                            // that every RFInputSource entry comes first, and relative order is
                            // kept within each group. For example, sources A (other) and B (RF),
                            // plus a newly added C (RF), become B, C, A.
                            ListDictionary sortedDict = new ListDictionary();

                            // Copy over the pre-select sources first
                            foreach (DictionaryEntry kvp in m_sources)
                            {
                                if (((AcquisitionSourceInformation)kvp.Value).AcquisitionSourceType == "RFInputSource")
                                {
                                    sortedDict.Add(kvp.Key, kvp.Value);
                                }
                            }

                            // Now copy over the rest of the sources
                            foreach (DictionaryEntry kvp in m_sources)
                            {
                                if (((AcquisitionSourceInformation)kvp.Value).AcquisitionSourceType != "RFInputSource")
                                {
                                    sortedDict.Add(kvp.Key, kvp.Value);
                                }
                            }
                            m_sources.Clear();
                            foreach (DictionaryEntry kvp in sortedDict)
                            {
                                m_sources.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }

                    // The queued entry is dropped whether or not the add succeeded. A failed add
                    // raises no SourceAdded event but still counts toward completing the pending
                    // changes.
                    m_sourcesToBeAdded.Remove(sourceInfo);

                    if (succesful)
                    {
                        Changed(ChangeReason.Change1);
                    }

                    CheckAllChangesCompleted();
                }
            }
        }

        /// <summary>
        /// Indicate that the sources have been removed
        /// </summary>
        /// <param name="sourceIdentifier">Source identifier</param>
        public void SourceIsRemoved(Zalrotor.RF.RSA.Shared.Identifier sourceIdentifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                foreach (AcquisitionSourceInformation sourceToBeRemoved in m_sourcesToBeRemoved)
                {
                    if (sourceToBeRemoved.Identifier == sourceIdentifier)
                    {
                        m_sources.Remove(sourceToBeRemoved.Identifier);
                        m_sourcesToBeRemoved.Remove(sourceToBeRemoved);
                        Changed(ChangeReason.Change2);
                        CheckAllChangesCompleted();

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Indicate to interested parties that the server has added the measurement, this 
        /// sends the notification to all interested parties, and will clear the To!Be!Added 
        /// flag 
        /// </summary>
        /// <param name="measurementViewIdentifier">Measurement view identifier</param>
        /// <param name="measId">Measurement identifier</param>
        public void MeasurementViewIsAdded(String measurementViewIdentifier, Identifier measId)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Removing from the list inside the foreach is allowed only because the loop
                // breaks right after. Advancing the enumerator after a change would throw.
                foreach (MeasurementAddRemoveRequest req in m_measViewsToBeAdded)
                {
                    // Only the first matching request is consumed. A view queued twice needs two
                    // confirmations.
                    if (req.MeasurementView == measurementViewIdentifier)
                    {
                        m_measViewsToBeAdded.Remove(req);
                        if (!m_measurements.Contains(measurementViewIdentifier))
                        {
                            m_measurements.Add(measurementViewIdentifier);
                        }

                        // One wait is recorded for every client registered at this moment. Clients
                        // that register later are never waited for.
                        m_waitForClients.WaitForAdd(measurementViewIdentifier, measId);

                        MeasurementsNotifyArgs args = new MeasurementsNotifyArgs(measurementViewIdentifier, measId);
                        Changed(args, ChangeReason.Change4);
                        CheckAllChangesCompleted();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Indicate to interested parties that the server has removed the measurement, this 
        /// sends the notification to all interested parties, and will clear the To!Be!Removed 
        /// flag 
        /// </summary>
        /// <param name="measurementViewIdentifier">Measurement view identifier</param>
        /// <param name="measId">Measurement identifier</param>
        public void MeasurementViewIsRemoved(string measurementViewIdentifier, Identifier measId)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                foreach (MeasurementAddRemoveRequest req in m_measViewsToBeRemoved)
                {
                    if (req.MeasurementView == measurementViewIdentifier)
                    {
                        m_measViewsToBeRemoved.Remove(req);
                        if (m_measurements.Contains(measurementViewIdentifier))
                        {
                            m_measurements.Remove(measurementViewIdentifier);
                        }

                        m_waitForClients.WaitForRemove(measurementViewIdentifier, measId);

                        MeasurementsNotifyArgs args = new MeasurementsNotifyArgs(measurementViewIdentifier, measId);
                        Changed(args, ChangeReason.Change5);
                        CheckAllChangesCompleted();
                        break;
                    }
                }

                // The primary fallback runs even when the view was not queued for removal, and for
                // a view still pending as primary (removed with the others, it was the only one
                // left to pick). The first remaining loaded view is requested, or an empty string
                // once none are left.
                if (measurementViewIdentifier == m_primaryMeasurement || measurementViewIdentifier == m_measurementViewToBeMadePrimary)
                {
                    if (m_measurements.Count > 0)
                    {
                        RequestSetPrimaryMeasurementView(m_measurements[0]);
                    }
                    else
                    {
                        RequestSetPrimaryMeasurementView(String.Empty);
                    }
                }
            }
        }

        #endregion

        #region IAnalysisChainServer

        public bool ToBeAdded
        {
            get
            {
                return boolGet(boolAttributes.toBeAdded);
            }
        }

        public bool ToBeRemoved
        {
            get
            {
                return boolGet(boolAttributes.toBeRemoved);
            }
        }

        public SaveType TypeOfSave
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_typeOfSave;
                }
            }
        }

        public RestoreInstructions RestoreInstructions
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_restoreInstructions;
                }
            }
        }

        public bool Diagnostics
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_diagnostics;
                }
            }
        }

        public string InitParam
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_initParam;
                }
            }
        }

        public AcquisitionSourceInformation[] SourcesToBeAdded
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    AcquisitionSourceInformation[] retSources = new AcquisitionSourceInformation[m_sourcesToBeAdded.Count];
                    m_sourcesToBeAdded.CopyTo(retSources, 0);
                    return retSources;
                }
            }
        }

        public AcquisitionSourceInformation[] SourcesToBeRemoved
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    AcquisitionSourceInformation[] retSources = new AcquisitionSourceInformation[m_sourcesToBeRemoved.Count];
                    m_sourcesToBeRemoved.CopyTo(retSources, 0);
                    return retSources;
                }
            }
        }

        public MeasurementAddRemoveRequest[] MeasurementViewsToBeAdded
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_measViewsToBeAdded.ToArray();
                }
            }
        }

        public MeasurementAddRemoveRequest[] MeasurementViewsToBeRemoved
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_measViewsToBeRemoved.ToArray();
                }
            }
        }

        public string MeasurementViewToBeMadePrimary
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_measurementViewToBeMadePrimary;
                }
            }
        }

        public event EventHandler SourceToBeAdded
        {
            add { addEvent(value, ChangeReason.Change8); }
            remove { removeEvent(value, ChangeReason.Change8); }
        }

        public event EventHandler SourceToBeRemoved
        {
            add { addEvent(value, ChangeReason.Change9); }
            remove { removeEvent(value, ChangeReason.Change9); }
        }

        public event EventHandler MeasurementViewToBeAdded
        {
            add { addEvent(value, ChangeReason.Change10); }
            remove { removeEvent(value, ChangeReason.Change10); }
        }

        public event EventHandler MeasurementViewToBeRemoved
        {
            add { addEvent(value, ChangeReason.Change11); }
            remove { removeEvent(value, ChangeReason.Change11); }
        }

        public event EventHandler PrimaryMeasurementViewToBeChanged
        {
            add { addEvent(value, ChangeReason.Change12); }
            remove { removeEvent(value, ChangeReason.Change12); }
        }

        public event EventHandler ToBeMadePrimaryAnalysis
        {
            add { addEvent(value, ChangeReason.Change13); }
            remove { removeEvent(value, ChangeReason.Change13); }
        }

        #endregion

        #region ICell Implementation

        public override void Touch()
        {
            base.Touch();
            // Touch re-raises availability, primary measurement and primary analysis so that
            // listeners can resynchronize.
            Changed(ChangeReason.Change3 | ChangeReason.Change6 | ChangeReason.Change7);
        }

        /// <summary>
        /// Save cell information to provided archive
        /// </summary>
        /// <param name="saveWhat">Subset of the state to save</param>
        /// <param name="archive">Archive to use to save</param>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            // Save and Restore must use the same element order: AnalysisType, ActiveMeas, Index,
            // Init, Measurements, Sources.
            base.Save(archive, saveWhat, new StringTuple(s_analysisTypeElementName, m_type));
            archive.Writer.WriteElementString(s_analysisTypeElementName, m_type);

            archive.Writer.WriteElementString(s_primaryMeasurementElementName, m_primaryMeasurement);

            archive.Writer.WriteElementString(s_indexElementName, XmlConvert.ToString(m_index));

            archive.Writer.WriteElementString("Init", m_initParam);

            SaveMeasurementViews(archive);
            SaveSources(archive);
        }

        /// <summary>
        /// Restore cell information from archive
        /// </summary>
        /// <param name="restoreWhat">Subset of the state to restore</param>
        /// <param name="archive">Archive to use to restore</param>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // The elements are read strictly in the order Save writes them. A reordered file fails
            // on ReadElementString.
            m_type = archive.Reader.ReadElementString(s_analysisTypeElementName);
            string primaryMeasurement = archive.Reader.ReadElementString(s_primaryMeasurementElementName);
            m_index = XmlConvert.ToInt32(archive.Reader.ReadElementString(s_indexElementName));
            m_initParam = archive.Reader.ReadElementString("Init");

            RestoreMeasurementViews(archive);
            RestoreSources(archive);

            // The primary is requested after the views are queued, so a view that is queued for
            // adding qualifies under the acceptance rules.
            InternalRequestPrimaryMeasurementView(primaryMeasurement);
        }

        #endregion

        /// <summary>
        /// Initialization routine
        /// </summary>
        private void initialize( Zalrotor.RF.RSA.Shared.Identifier identifier, string analysisType, string initParam,
            AcquisitionSourceInformation sourceToConnect, NotifyPriority priority)
        {
            m_cellType = s_chainCellTypeName;

            // A new cell starts as pending add, so it is unavailable until AddComplete clears the
            // flag.
            m_toBeAdded = true;
            m_toBeRemoved = false;
            m_toBeDisposed = false;
            m_isPrimaryAnalysis = false;
            m_disposed = false;
            m_id = identifier;
            m_type = analysisType;
            if (initParam != null)
            {
                m_initParam = initParam;
            }
            m_index = 0;
            m_sources = new ListDictionary();
            m_measurements = new StringCollection();
            m_primaryMeasurement = string.Empty;

            m_restoreInstructions.CloneAnalysisId = null;
            m_restoreInstructions.TypeOfRestore = RestoreType.None;

            m_typeOfSave = SaveType.None;

            SaveSubsetMembership = SaveSubset.All;

            ConstraintPriority = priority;

            if (sourceToConnect != null)
            {
                // The initial source only enters the add queue here, and m_sources stays empty
                // until SourceIsAdded.
                InternalRequestAddSource(ref sourceToConnect, false);
            }
        }

        private bool boolGet(boolAttributes which)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                switch (which)
                {
                    case boolAttributes.isAvailable:
                        return isAvailable();
                    case boolAttributes.isDisposed:
                        return m_disposed;
                    case boolAttributes.isRemoved:
                        // A chain already reads as removed while removal is still pending.
                        return m_toBeRemoved || m_toBeDisposed || m_disposed;
                    case boolAttributes.toBeAdded:
                        return m_toBeAdded;
                    case boolAttributes.toBeRemoved:
                        return m_toBeRemoved;
                    case boolAttributes.isPrimary:
                        return m_isPrimaryAnalysis;
                    default:
                        return false;
                }
            }
        }

        private SetVal boolSet(boolAttributes which, bool val)
        {
            SetVal retVal = SetVal.NoChange;
            using (ISDB.BeginImplicitTransaction())
            {
                switch (which)
                {
                    case boolAttributes.toBeAdded:
                        if (m_toBeAdded != val)
                        {
                            // Availability is sampled before the flag changes, so
                            // IsAvailableChanged fires only on an actual transition.
                            bool availableChanged = isAvailable();

                            m_toBeAdded = val;
                            retVal = SetVal.OK;

                            if (availableChanged != isAvailable())
                            {
                                isAvailableChanged(isAvailable());
                            }

                            CheckAllChangesCompleted();
                        }
                        break;

                    case boolAttributes.toBeRemoved:
                        if (m_toBeRemoved != val)
                        {
                            bool availableChanged = isAvailable();

                            m_toBeRemoved = val;
                            retVal = SetVal.OK;

                            if (availableChanged != isAvailable())
                            {
                                isAvailableChanged(isAvailable());
                            }

                            CheckAllChangesCompleted();
                        }
                        break;

                    case boolAttributes.isPrimary:
                        if (m_isPrimaryAnalysis != val)
                        {
                            m_isPrimaryAnalysis = val;
                            retVal = SetVal.OK;
                            Changed(ChangeReason.Change7);
                        }
                        break;
                }
            }
            return retVal;
        }

        private void isAvailableChanged(bool newValue)
        {
            Changed(ChangeReason.Change3);
        }

        private bool isAvailable()
        {
            // A chain is available only when it is neither pending add, pending removal, removed
            // nor disposed.
            return !m_toBeAdded && !m_toBeRemoved && !m_toBeDisposed && !m_disposed;
        }

        /// <summary>
        /// The internal implementation for requesting a Meas View.  This is used by the interface for requesting
        /// a Meas View and for defaulting.
        /// </summary>
        /// <param name="request">Meas View to load</param>
        /// <returns>SetVal</returns>
        private SetVal InternalRequestAddMeasurementView(MeasurementAddRemoveRequest request)
        {
            // NotLicensed is the result whenever nothing was queued, including a duplicate
            // request.
            SetVal retVal = SetVal.NotLicensed;

            // Note, if the measurement view is already (or queued to be) added to the analysis
            // chain we can ignore it, the server will update the primary accordingly.
            if (m_measurements.Contains(request.MeasurementView))
            {
                // A loaded view is re-queued for adding only if it is currently queued for
                // removal. Otherwise the request is a no-op.
                if (IsMeasurementInList(request.MeasurementView, m_measViewsToBeRemoved))
                {
                    retVal = SetVal.OK;
                    m_measViewsToBeAdded.Add(request);
                    Changed(ChangeReason.Change10);
                }
            }
            else if (!IsMeasurementInList(request.MeasurementView, m_measViewsToBeAdded))
            {
                retVal = SetVal.OK;
                m_measViewsToBeAdded.Add(request);
                Changed(ChangeReason.Change10);
            }

            string primaryMeasId = MeasurementViewParser.MeasurementIdentifier(m_primaryMeasurement);
            string requestedMeasId = MeasurementViewParser.MeasurementIdentifier(m_measurementViewToBeMadePrimary);
            
            // A primary is picked only when there is neither a current one nor a requested one.
            // Adding the first view therefore makes it the pending primary.
            if (primaryMeasId == string.Empty && requestedMeasId == string.Empty)
            {                
                PickNewPrimaryMeasurement();
            }

            return retVal;
        }

        /// <summary>
        /// The internal implementation for requesting removal of a Meas View.  This is used by
        /// the interface for removing a Meas View and for defaulting.
        /// </summary>
        /// <param name="request">Meas View to remove</param>
        /// <returns>SetVal</returns>
        private SetVal InternalRequestRemoveMeasurementView(MeasurementAddRemoveRequest request)
        {
            SetVal retVal = SetVal.NotLicensed;

            // A view that is not loaded is queued for removal without checking for an earlier
            // removal request.
            if (!m_measurements.Contains(request.MeasurementView))
            {
                retVal = SetVal.OK;
                m_measViewsToBeRemoved.Add(request);
                this.Changed(ChangeReason.Change11);
            }
            else if (!IsMeasurementInList(request.MeasurementView, m_measViewsToBeRemoved))
            {
                retVal = SetVal.OK;
                m_measViewsToBeRemoved.Add(request);
                this.Changed(ChangeReason.Change11);
            }

            // If we are removing the primary, assign a new one.
            if (m_primaryMeasurement == request.MeasurementView ||
                m_measurementViewToBeMadePrimary == request.MeasurementView)
            {
                PickNewPrimaryMeasurement();
            }

            return retVal;
        }

        /// <summary>
        /// The internal implementation for requesting to add an acquisition source.  This is used by the interface
        /// for adding an acquisition source and for defaulting.
        /// </summary>
        /// <param name="srcInfo">Source to add</param>
        /// <param name="internalOnly">internalOnly or not flag, only set if "true"</param>
        /// <returns>SetVal</returns>
        private SetVal InternalRequestAddSource(ref AcquisitionSourceInformation srcInfo, bool internalOnly)
        {
            SetVal retVal = SetVal.NotLicensed;

            // Do we have a source of the same type that already exists?
            AcquisitionSourceInformation existingSrcInfo = FindEquivelantSource(srcInfo, internalOnly);

            // See if it already exists
            if (existingSrcInfo != null)
            {
                // Reset the source information to the existing.  This is used to set the value coming back
                // from the request.
                srcInfo = existingSrcInfo;

                // Check if its queued up to be removed, if so pull it off of that list.
                AcquisitionSourceInformation queuedSource = QueuedToBeRemoved(existingSrcInfo.Identifier);
                // An add cancels out a pending remove of an existing source, which stays where it
                // is. srcInfo is replaced with the existing entry either way.
                if (queuedSource != null)
                {
                    m_sourcesToBeRemoved.Remove(queuedSource);
                    this.Changed(ChangeReason.Change9);
                    retVal = SetVal.OK;
                }
            }
            else
            {
                // Its a new one to set it up with the information passed.
                AcquisitionSourceInformation si = new AcquisitionSourceInformation(srcInfo, internalOnly);

                // Check to make sure it isn't already queued to be added
                AcquisitionSourceInformation queuedSource = QueuedToBeAdded(srcInfo.Identifier);
                // A repeat request for an identifier already queued adds nothing and returns
                // NotLicensed.
                if (queuedSource == null)
                {
                    m_sourcesToBeAdded.Add(si);
                    this.Changed(ChangeReason.Change8);
                    retVal = SetVal.OK;
                }
            }

            return retVal;
        }

        /// <summary>
        /// The internal implementation for requesting to remove an acquisition source.  This is used by
        /// the interface for remove an acquisition source and for defaulting.
        /// </summary>
        /// <param name="identifier">Identifier of the source to remove</param>
        /// <param name="internallyAdded">True if the request comes from an internal caller</param>
        /// <returns>SetVal</returns>
        private SetVal InternalRequestRemoveSource(Identifier identifier, bool internallyAdded)
        {
            SetVal retVal = SetVal.NotLicensed;

            AcquisitionSourceInformation sourceInfo = (AcquisitionSourceInformation)m_sources[identifier];

            // Check to see if this is an internal requesting to remove an externally added source
            bool attemptedInternalRemoved = (
                sourceInfo != null &&
                sourceInfo.InternalOnly &&
                !internallyAdded);

            if (!attemptedInternalRemoved)
            {
                if (sourceInfo == null)
                {
                    // Check to see if it is still waiting to be added
                    AcquisitionSourceInformation queuedSource = QueuedToBeAdded(identifier);
                    // A source not yet added can be queued for removal. It then sits in both the
                    // add and remove queues.
                    if (queuedSource != null)
                    {
                        m_sourcesToBeRemoved.Add(queuedSource);
                        this.Changed(ChangeReason.Change9);
                        retVal = SetVal.OK;
                    }
                }
                else
                {
                    // Be sure it isn't already queued up to be removed
                    AcquisitionSourceInformation queuedSource = QueuedToBeRemoved(identifier);
                    // A source already queued for removal is not queued again.
                    if (queuedSource == null)
                    {
                        m_sourcesToBeRemoved.Add(sourceInfo);
                        this.Changed(ChangeReason.Change9);
                        retVal = SetVal.OK;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The internal implementation for requesting to make a certain Meas View the primary for the analaysis chain.  
        /// This is used by the interface for setting the primary and for defaulting.
        /// </summary>
        /// <param name="mvId">Meas View to make primary</param>
        /// <returns>SetVal</returns>
        private SetVal InternalRequestPrimaryMeasurementView(string mvId)
        {
            SetVal retVal = SetVal.NotLicensed;

            // A primary is accepted if it is loaded and not being removed, or is queued for
            // adding, or is an empty string when no views are loaded. Anything else returns
            // NotLicensed.
            if ((m_measurements.Contains(mvId) && !IsMeasurementInList(mvId, m_measViewsToBeRemoved)) ||
                ((m_measurements.Count == 0) && mvId == string.Empty) ||
				IsMeasurementInList(mvId, m_measViewsToBeAdded))
            {
                retVal = SetVal.NoChange;
                // If the view is already primary, only the requested primary is synchronized and
                // NoChange is returned.
                if (m_primaryMeasurement != mvId)
                {
                    retVal = SetVal.OK;
                    m_measurementViewToBeMadePrimary = mvId;
                    Changed(ChangeReason.Change12);
                }
                else if (m_requestedPrimaryMeasurement != mvId)
                {
                    m_requestedPrimaryMeasurement = mvId;
                    Changed(ChangeReason.Change15);
                }
            }

            return retVal;
        }

        /// <summary>
        /// This private method is used to pick a new primary measurement view when the
        /// current primary view is removed.
        /// </summary>
        private void PickNewPrimaryMeasurement()
        {
            // Loaded views that are not being removed are preferred, then queued additions, in
            // list order. If neither exists, null is passed on.
            string newPrimary = null;

            foreach (string measurementView in m_measurements)
            {
                if (!IsMeasurementInList(measurementView, m_measViewsToBeRemoved))
                {
                    newPrimary = measurementView;
                    break;
                }
            }

            if (newPrimary == null)
            {
                foreach (MeasurementAddRemoveRequest request in m_measViewsToBeAdded)
                {
                    if (!IsMeasurementInList(request.MeasurementView, m_measViewsToBeRemoved))
                    {
                        newPrimary = request.MeasurementView;
                        break;
                    }
                }
            }

            InternalRequestPrimaryMeasurementView(newPrimary);
        }

        /// <summary>
        /// The internal implementation for requesting the primary analysis.  This is used by the interface for
        /// requesting the primary analysis and for defaulting.
        /// </summary>
        private SetVal InternalRequestPrimaryAnalysis(bool primary)
        {
            // The flag itself is not changed here. Only the request event is raised, and
            // SetPrimaryAnalysis applies the result later.
            if (primary != m_isPrimaryAnalysis)
            {
                this.Changed(ChangeReason.Change13);
                return SetVal.OK;
            }
            return SetVal.NoChange;
        }

        private void SaveMeasurementViews(CellArchive archive)
        {
            archive.Writer.WriteStartElement(s_measurementsElementName);
            foreach (string measurementView in m_measurements)
            {
                archive.Writer.WriteElementString(s_measurementElementName, measurementView);
            }
            archive.Writer.WriteEndElement();
        }

        private void RestoreMeasurementViews(CellArchive archive)
        {
            // Make a bunch of copies so we can manipulate things as we restore...
            System.Collections.ArrayList measurementsToDelete = new System.Collections.ArrayList(m_measurements);

            archive.SkipToElement(s_measurementsElementName);
            while (archive.SkipToNextChildInComplexElement(s_measurementsElementName, s_measurementElementName))
            {
                string measView = archive.Reader.ReadElementString(s_measurementElementName);

                // If the measurement is already in the chain, keep it by removing it
                // from the list of measurements to delete.
                if (RequestAddMeasurementView(measView, false) != SetVal.OK)
                {
                    measurementsToDelete.Remove(measView);
                }
            }
            // The closing tag is consumed only if the reader is positioned on it.
            if (archive.AtEndElement(s_measurementsElementName))
            {
                archive.Reader.ReadEndElement();
            }

            // Remove any measuments that were in the chain but were not loaded from file.  This can happen
            // if the analysis chain was created by load/recall state from file.
            foreach (string measPlugin in measurementsToDelete)
            {
                RequestRemoveMeasurementView(measPlugin, false);
            }
        }

        private void SaveSources(CellArchive archive)
        {
            archive.Writer.WriteStartElement(s_sourcesElementName);

            foreach (System.Collections.DictionaryEntry kvp in m_sources)
            {
                Identifier id = kvp.Key as Identifier;
                AcquisitionSourceInformation sourceInfo = kvp.Value as AcquisitionSourceInformation;
                // Internal-only sources and entries with unexpected key or value types are not
                // written. They are never restored from the file.
                if (id != null && sourceInfo != null && !sourceInfo.InternalOnly)
                {
                    archive.Writer.WriteStartElement(s_sourceElementName);
                    archive.Writer.WriteAttributeString(s_sourceIdAttributeName, id.ToString());
                    archive.Writer.WriteElementString(s_sourceTypeElementName, sourceInfo.AcquisitionSourceType);
                    archive.Writer.WriteElementString(s_sourceInitParamElementName, sourceInfo.InitializationParameter);
                    archive.Writer.WriteEndElement();
                }
            }
            archive.Writer.WriteEndElement();
        }

        private void RestoreSources(CellArchive archive)
        {
            System.Collections.Generic.List<AcquisitionSourceInformation> sourcesFromFile = new System.Collections.Generic.List<AcquisitionSourceInformation>();

            // Read all of the sources from the file
            archive.SkipToElement(s_sourcesElementName);
            while (archive.SkipToNextChildInComplexElement(s_sourcesElementName, s_sourceElementName))
            {
                // The id attribute must be read before ReadStartElement moves the reader past the
                // start tag.
                Identifier srcId = new Identifier(archive.Reader.GetAttribute(s_sourceIdAttributeName));
                archive.Reader.ReadStartElement(s_sourceElementName);
                string srcType = archive.Reader.ReadElementString(s_sourceTypeElementName);
                string srcInit = archive.Reader.ReadElementString(s_sourceInitParamElementName);
                AcquisitionSourceInformation sourceInfo = new AcquisitionSourceInformation(srcId, srcType);
                sourceInfo.InitializationParameter = srcInit;
                sourcesFromFile.Add(sourceInfo);
            }
                // The closing Sources tag is consumed only if the reader is positioned on it.
                if (archive.AtEndElement(s_sourcesElementName))
                {
                    archive.Reader.ReadEndElement();
                }

            // Add any needed sources to the list from file restored
            AddNeededSources(archive, sourcesFromFile);

            // Build a list of sources that we need to add (that we dont already have)
            List<AcquisitionSourceInformation> sourcesWeNeedToAdd = new List<AcquisitionSourceInformation>();
            foreach (AcquisitionSourceInformation sourceInfo in sourcesFromFile)
            {
                if (this.FindEquivelantSource(sourceInfo, false) == null)
                {
                    sourcesWeNeedToAdd.Add(sourceInfo);
                }
            }

            // Find sources that should not be in the list, and remove them
            List<AcquisitionSourceInformation> sourcesToRemove = new List<AcquisitionSourceInformation>();
            foreach (DictionaryEntry machineOne in m_sources)
            {
                bool foundMachine = false;

                AcquisitionSourceInformation si1 = machineOne.Value as AcquisitionSourceInformation;

                foreach (AcquisitionSourceInformation si2 in sourcesFromFile)
                {
                    // A current source is kept if the file has the same identifier or an
                    // equivalent type and parameter.
                    if (si2.Identifier == si1.Identifier ||
                        Equivelant(si2, si1))
                    {
                        foundMachine = true;
                        break;
                    }
                }

                if (!foundMachine)
                {
                    sourcesToRemove.Add(si1);
                }
            }

            //
            // Get rid of the ones that we need to
            //
            foreach (AcquisitionSourceInformation si in sourcesToRemove)
            {
                this.InternalRequestRemoveSource(si.Identifier, false);
            }

            // Add the ones we need to add.
            foreach (AcquisitionSourceInformation src in sourcesWeNeedToAdd)
            {
                // A copy is passed so that the ref parameter cannot swap the entry held in the
                // file list.
                AcquisitionSourceInformation src2 = new AcquisitionSourceInformation(src);
                this.InternalRequestAddSource(ref src2, false);
            }
        }

        /// <summary>
        /// This method is used by restore to make sure that all the sources needed are added, it
        /// will add all "extra" source types that are needed. 
        /// </summary>
        /// <param name="sourcesWeNeed">A list of the sources that we "need" to be added</param>
        private void AddNeededSources(CellArchive archive, System.Collections.Generic.List<AcquisitionSourceInformation> sourcesWeNeed)
        {
            // Get a list of the needed sources
            IAnalysisMeasurementsInformation analysisInfo =
                ISDB.System.Analyses.GetAnalysisInformation(this.AnalysisType);

            // A source type already present in the list counts as satisfied regardless of its
            // parameter.
            foreach (string sourceType in ((IAnalysisInformation)analysisInfo).CompatibleSourceTypes)
            {
                bool typeNeeded = false;

                foreach (AcquisitionSourceInformation source in sourcesWeNeed)
                {
                    if (source.AcquisitionSourceType == sourceType)
                    {
                        typeNeeded = true;
                        break;
                    }
                }

                if (!typeNeeded)
                {
                    sourcesWeNeed.Add(new AcquisitionSourceInformation(Identifier.NewIdentifier(),
                        sourceType));
                }
            }
        }

        /// <summary>
        /// Helper routine to determine if an acquisition source type of a specified type is connected.
        /// </summary>
        /// <param name="sourceType">Acquistion source type of interest</param>
        /// <returns>boolean indicating whether the source type is connected</returns>
        private bool IsSourceTypeConnected(String sourceType)
        {
            bool retVal = false;

            // Every value is assumed to be AcquisitionSourceInformation. Any other value would
            // make the cast yield null.
            foreach (DictionaryEntry kvp in m_sources)
            {
                AcquisitionSourceInformation sourceInfo = kvp.Value as AcquisitionSourceInformation;
                if (sourceInfo.AcquisitionSourceType == sourceType)
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Helper to find a measurement plugin with the specified type name.
        /// </summary>
        /// <returns>Return a Measurement Plugin</returns>
        private IMeasurementViewInformation GetMeasViewInformation(string measurementId)
        {
            IMeasurementViewInformation retVal = null;
            IAnalysisMeasurementsInformation analysisInfo = ISDB.System.Analyses.GetAnalysisInformation(m_type);
            if (analysisInfo != null)
            {
                foreach (IMeasurementViewInformation measView in analysisInfo.MeasurementViews)
                {
                    if (measView.MeasurementIdentifier == measurementId)
                    {
                        retVal = measView;
                        break;
                    }
                }
            }
            return retVal;
        }


        /// <summary>
        /// This is a helper routine to circumvent the Identifier in the acquisition source information
        /// that is passed when attempting to add it.  This is used if a source is connected at creation
        /// time.
        /// </summary>
        /// <param name="sourceType">sourceType to connect</param>
        private void AddSourceType(string sourceType, bool internallyAdded)
        {
            AcquisitionSourceInformation sourceInfo = new AcquisitionSourceInformation
                (Identifier.NewIdentifier(), sourceType);

            this.InternalRequestAddSource(ref sourceInfo, internallyAdded);
        }

        /// <summary>
        /// Helper routine to remove a source, this checks to make the sure the 
        /// id is non-null.
        /// </summary>
        /// <param name="sourceId">Identifier of source</param>
        private void RemoveSource(Identifier sourceId, bool internallyAdded)
        {
            // A null identifier is ignored rather than looked up.
            if (sourceId != null)
            {
                this.InternalRequestRemoveSource(sourceId, internallyAdded);
            }
        }

        /// <summary>
        /// This method checks to see if a specified source is queued up to be added.
        /// </summary>
        /// <param name="sourceId">Identifier of source</param>
        /// <returns>Acquisition source information</returns>
        private AcquisitionSourceInformation QueuedToBeAdded(Identifier sourceId)
        {
            AcquisitionSourceInformation retVal = null;

            // The search is by identifier only and returns the first match.
            foreach (AcquisitionSourceInformation si in m_sourcesToBeAdded)
            {
                if (si.Identifier == sourceId)
                {
                    retVal = si;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// This method is used to find out if a specified source is queued up to be removed.
        /// </summary>
        /// <param name="sourceId">Identifier of source</param>
        /// <returns>Acquisition source information</returns>
        private AcquisitionSourceInformation QueuedToBeRemoved(Identifier sourceId)
        {
            AcquisitionSourceInformation retVal = null;

            foreach (AcquisitionSourceInformation si in m_sourcesToBeRemoved)
            {
                if (si.Identifier == sourceId)
                {
                    retVal = si;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Find an equivelant existing source information object associated with another instance of  
        /// Acquisition Source Information.  Equivelants means the source type and initialization 
        /// parameters are the same.  It can also be used to find an existing source based on the 
        /// unique identifier.
        /// </summary>
        /// <param name="srcInfo">Acquisition source information to compare equivelants with</param>
        /// <returns>Acquisition source information, null if the source was not equivelant.</returns>
        private AcquisitionSourceInformation FindEquivelantSource(AcquisitionSourceInformation srcInfo, bool internalOnly)
        {
            AcquisitionSourceInformation retSi = null;

            // First check the unique identifier to see if it already exists
            if (m_sources.Contains(srcInfo.Identifier))
            {
                // Create a source information object with the specified InternalOnly flag
                retSi = new AcquisitionSourceInformation(srcInfo, internalOnly);
            }
            else
            {
                // Check all existing sources for equivelance
                foreach (DictionaryEntry kvp in m_sources)
                {
                    AcquisitionSourceInformation existingSi = kvp.Value as AcquisitionSourceInformation;
                    if (existingSi != null)
                    {
                        if (Equivelant(existingSi, srcInfo))
                        {
                            // Create a source information object with the specified InternalOnly flag
                            retSi = new AcquisitionSourceInformation(existingSi, internalOnly);
                            break;
                        }
                    }
                }
            }

            return retSi;
        }

        /// <summary>
        /// This method is used to find out if two sources are equivelant. 
        /// </summary>
        /// <param name="src1">Acquisition source information on one object</param>
        /// <param name="src2">Acquisition source information on another object</param>
        /// <returns>boolean indicating whether sources are equivelant</returns>
        private bool Equivelant(AcquisitionSourceInformation src1, AcquisitionSourceInformation src2)
        {
            // A source with no type never matches anything, not even another source with no type.
            if (src1 == null || src1.AcquisitionSourceType == null ||
                src2 == null || src2.AcquisitionSourceType == null)
            {
                return false;
            }

            // Check Source Types
            // The source plugin may have been loaded into the client through a different path.
            // Only remove the path and do the comparison on the actual type & version strings
            string[] src1Split = src1.AcquisitionSourceType.Split(new char[] { '.' });
            string[] src2Split = src2.AcquisitionSourceType.Split(new char[] { '.' });

            // Only the text after the last dot is compared, so "X.Y.RFInputSource" and
            // "RFInputSource" count as the same type. Any leading path segments are ignored.
            bool sameTypes = (src1Split[src1Split.Length - 1] == src2Split[src2Split.Length - 1]);

            // Check Init Params
            bool sameParamsByString = (src1.InitializationParameter == src2.InitializationParameter);
            // A null initialization parameter and an empty one are treated as equal, in either
            // order. Any other pair must match exactly.
            bool sameParamsByNull = (src1.InitializationParameter == null) && (src2.InitializationParameter == string.Empty);
            bool sameParamsByEmptyString = (src1.InitializationParameter == string.Empty) && (src2.InitializationParameter == null);

            bool sameParams = sameParamsByString || sameParamsByEmptyString || sameParamsByNull;

            return sameTypes && sameParams;
        }

        /// <summary>
        /// After any changes have been made, this private method should be called
        /// to blow out the pending changes complete event if there are no longer any 
        /// pending changes.
        /// </summary>
        private void CheckAllChangesCompleted()
        {
            // The completion event fires every time this runs while nothing is pending, not only
            // on the transition. Handlers may therefore see it repeatedly.
            if (PendingChangesComplete)
            {
                Changed(ChangeReason.Change14);
            }
        }

        /// <summary>
        /// Helper to see if a measurement view is in the add/remove list
        /// </summary>
        /// <param name="measurementView">Measurement view</param>
        /// <param name="list">List to check</param>
        /// <returns>true=yes false=no</returns>
        private bool IsMeasurementInList(string measurementView, List<MeasurementAddRemoveRequest> list)
        {
            bool retVal = false;
            foreach (MeasurementAddRemoveRequest request in list)
            {
                if (request.MeasurementView == measurementView)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }


        private class Clients
        {
            private ArrayList m_waiting = new ArrayList();
            private ArrayList m_registered = new ArrayList();

            public void Register()
            {
                // Clients are keyed by ClientContext.ClientID, and registering twice has no extra
                // effect.
                object client = ClientContext.ClientID;
                if (!m_registered.Contains(client))
                {
                    m_registered.Add(client);
                }
            }

            public void Unregister()
            {
                object client = ClientContext.ClientID;
                // Unregistering also drops every wait owned by that client, which can unblock
                // PendingChangesComplete.
                if (m_registered.Contains(client))
                {
                    m_registered.Remove(client);

                    // A snapshot is iterated because entries are removed from m_waiting inside the
                    // loop.
                    ArrayList removeWaits = new ArrayList(m_waiting);

                    foreach (ClientWait c in removeWaits)
                    {
                        if (c.Client == client)
                        {
                            m_waiting.Remove(c);
                        }
                    }
                }
            }

            /// <summary>
            /// With no registered clients, no wait is created and the add completes immediately.
            /// </summary>
            public void WaitForAdd(string measViewId, Identifier id)
            {
                foreach (object client in m_registered)
                {
                    m_waiting.Add(new ClientWait(client, measViewId, id, true));
                }
            }

            public void WaitForRemove(string measViewId, Identifier id)
            {
                foreach (object client in m_registered)
                {
                    m_waiting.Add(new ClientWait(client, measViewId, id, false));
                }
            }

            public void ClientAdded(string measViewId, Zalrotor.RF.RSA.Shared.Identifier id)
            {
                object client = ClientContext.ClientID;

                foreach (ClientWait w in m_waiting)
                {
                    if (w.Match(client, measViewId, id, true))
                    {
                        // Only one wait is cleared per acknowledgement. Breaking right after the
                        // removal keeps the foreach valid.
                        m_waiting.Remove(w);
                        break;
                    }
                }
            }

            public void ClientRemoved(string measViewId, Zalrotor.RF.RSA.Shared.Identifier id)
            {
                object client = ClientContext.ClientID;

                foreach (ClientWait w in m_waiting)
                {
                    if (w.Match(client, measViewId, id, false))
                    {
                        m_waiting.Remove(w);
                        break;
                    }
                }
            }

            public bool PendingWaits
            {
                get
                {
                    return (m_waiting.Count != 0);
                }
            }
        }

        private class ClientWait
        {
            private object clientContext;
            private string measViewId;
            private Identifier id;
            private bool add;

            public ClientWait(object clientContext, string measViewId, Identifier id, bool add)
            {
                this.clientContext = clientContext;
                this.measViewId = measViewId;
                this.id = id;
                this.add = add;
            }

            public object Client
            {
                get
                {
                    return clientContext;
                }
            }

            public bool Match(object clientContext, string measViewId, Identifier id, bool add)
            {
                // A wait clears only when client, view, measurement identifier and direction all
                // match. An add acknowledgement never clears a remove wait.
                return (
                    this.clientContext.Equals(clientContext) &&
                    this.measViewId == measViewId && 
                    this.id == id &&
                    this.add == add);
            }
        }
    }
}
