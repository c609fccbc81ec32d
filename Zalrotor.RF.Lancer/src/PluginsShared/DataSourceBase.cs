/*
 * Base for acquisition data sources that serve one registered analysis at a time. Status
 * conditions raised before registration go into a pending list that Register walks, while per-data
 * conditions live in a locked list that derived classes read as a snapshot. The state-machine
 * callbacks create a fresh record-set collection at each MeasInit, hook instrument-state
 * notifications when the analysis thread starts, and unhook them when it closes. An optional
 * background thread waits on a data-available event and signals the state machine each time,
 * optionally held back until ReleaseDataAvailable is called.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public abstract class DataSourceBase : DataSourceStateMachine, IDataSource
    {
        #region Construction and Initialization

        /// <summary>
        /// The parent goes both to the state-machine base and into ParentSource.
        /// </summary>
        public DataSourceBase(AcquisitionSourceBase parent, List<SourceStatusConditionInformation> startupConditions)
            : base(parent)
        {
            m_parentSource = parent;
            m_id = Identifier.NewIdentifier();
            // Startup data conditions are applied to the data list right away, because that list
            // needs no registered analysis. The other startup entries wait in the pending list
            // until Register.
            m_pendingStatusConditions = new SourceStatusConditionInformationList(startupConditions);

            // Queue up what parameters to be streamed
            foreach (SourceStatusConditionInformation condition in m_pendingStatusConditions)
            {
                if (condition.DataCondition == true)
                    StatusConditionForData(condition.StatusID, true, condition.AdditionalMsg);
            }
        }

        #endregion

        #region IDataSource Members

        #region Properties

        public abstract IDataSourceInformation Info
        {
            get;
        }

        public abstract IEnumSetting<MultipleAcquisitionStatus> MultiAcqStatus
        {
            get;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The first caller becomes the registered analysis and gets a new events object. Any later
        /// caller, whatever its ID, gets that same events object and only raises the reference
        /// count. Each Register needs a matching UnRegister from the registered ID before the
        /// analysis is released.
        /// </summary>
        public IDataSourceEvents Register(IAnalysisInternal analysis)
        {
            if (analysis == null)
            {
                throw new ArgumentException("analysis must not be null");
            }
            
            if (m_analysis == null)
            {
                m_analysis = analysis;
                m_eventObject = new DataSourceEvents(this, analysis.ID);
                // The status-condition interface is obtained per source ID; until it exists,
                // StatusCondition queues instead of reporting.
                m_statusConditions = m_analysis.SystemParameters.StatusManager.GetInterfaceForSourceConditions(ID);

                // Process any pending status conditions now that this object is ready
                foreach (SourceStatusConditionInformation condition in m_pendingStatusConditions)
                {
                    // Only non-data entries are replayed here, each as an addition carrying its
                    // stored message, multi-acquisition flag and destination; data entries were
                    // applied in the constructor. Clearing afterwards keeps a later
                    // re-registration from replaying them again.
                    if (condition.DataCondition == false)
                        StatusCondition(condition.StatusID, true, condition.AdditionalMsg, condition.RetainForMultiAcq, condition.Destination);
                }
                m_pendingStatusConditions.Clear();
            }

            if (m_eventObject != null)
            {
                // keep track of number of times registration is requested
                m_registrationReferenceCount++;
            }
            
            return m_eventObject;
        }

        /// <summary>
        /// Calls with any ID other than the registered analysis are ignored. When the count reaches
        /// zero, the analysis and events object are dropped and the status interface is disposed,
        /// so later StatusCondition calls queue again. Example: after two Register calls, the
        /// second UnRegister releases.
        /// </summary>
        public void UnRegister(Identifier id)
        {
            if ((CheckRegistration(id)) == true)
            {
                m_registrationReferenceCount--;
                if (m_registrationReferenceCount <= 0)
                {
                    m_analysis = null;
                    m_eventObject = null;
                    if (m_statusConditions != null)
                    {
                        m_statusConditions.Dispose();
                        m_statusConditions = null;
                    }
                }
            }
        }

        public IRecordSetCollection GetDataSetObject()
        {
            return m_recordSets;
        }

        /// <summary>
        /// Forwarded only for the registered analysis; OnFinishedWithData then filters out stale
        /// record-set IDs.
        /// </summary>
        public void FinishedWithData(Identifier id, int recordSetId)
        {
            if (CheckRegistration(id) == true)
            {
                this.SendFinishedWithDataMessage(recordSetId);
            }
        }

        /// <summary>
        /// This call and EndRecordSet are ignored before the first MeasInit creates the collection,
        /// or when the ID is not registered.
        /// </summary>
        public void BeginRecordSet(Identifier id, string measurementId, int recordSetSize)
        {
            if ((m_recordSets != null) && (CheckRegistration(id)))
            {
                m_recordSets.BeginRecordSet(recordSetSize, measurementId);
            }
        }

        public void EndRecordSet(Identifier id, int recordSetNumber)
        {
            if ((m_recordSets != null) && (CheckRegistration(id)))
            {
                m_recordSets.EndRecordSet(recordSetNumber);
            }
        }
        
        /// <summary>
        /// Yields null for any ID but the registered analysis.
        /// </summary>
        public IDataSourceEvents GetEventsObject(Identifier id)
        {
            IDataSourceEvents events = null;

            if (CheckRegistration(id) == true)
            {
                events = m_eventObject;
            }

            return events;
        }

        /// <summary>
        /// The result says whether the stop was requested for a registered ID, not whether
        /// acquisition has already stopped.
        /// </summary>
        public bool Stop(Identifier id, bool abort)
        {
            bool stopped = false;
            if (CheckRegistration(id))
            {
                SendStopMessage(abort == true ? StopWhen.Abort : StopWhen.Normally);
                stopped = true;
            }
            return stopped;
        }

        public bool Active
        {
            get
            {
                return ActiveFlag;
            }
        }

        public Identifier ID
        {
            get
            {
                return m_id;
            }
        }

        public IAcquisitionSource ParentSource
        {
            get
            {
                return m_parentSource;
            }
        }

        public int InstanceNumber
        {
            get
            {
                return 0;
            }
        }

        public int ReanalysisCount
        {
            get
            {
                return m_reanalysisCount;
            }
            set
            {
                m_reanalysisCount = value;
            }
        }

        #endregion

        #region Events

        public event EventHandler ActiveChanged
        {
            // Both accessors are Synchronized, so concurrent subscribers cannot lose each other's
            // changes to the delegate field.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_activeChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_activeChanged -= value;
            }
        }

        #endregion
        #endregion

        #region State Machine Callbacks

        protected override AnState MeasInit()
        {
            AnState retVal = base.MeasInit();

            // A new collection is made at every measurement initialization. The previous one is
            // disposed unless the factory returned the same instance, because disposing that would
            // dispose the live collection.
            IRecordSetCollectionInternal previousRecordSets = m_recordSets;
            m_recordSets = this.CreateRecordSetCollection();
            if ((previousRecordSets != null) && (previousRecordSets != m_recordSets))
            {
                previousRecordSets.Dispose();
            }

            return retVal;
        }

        protected override void Disposing()
        {
            // Record sets are disposed first; StopDataAvailableThread then joins the
            // data-available thread, so Disposing blocks until that thread exits.
            base.Disposing();
            if (m_recordSets != null)
            {
                m_recordSets.Dispose();            
            }

            StopDataAvailableThread();
        }

        protected override void OnFinishedWithData(int recordSetId)
        {
            // Acknowledgements for record sets older than the latest one are dropped. Example:
            // with LatestRecordSetId 5, id 3 is ignored while 5, 6 or -1 reach the base. With no
            // events object, every id is forwarded.
            if ((recordSetId < 0) ||
                (m_eventObject == null) ||
                (recordSetId >= m_eventObject.LatestRecordSetId))
            {
                base.OnFinishedWithData(recordSetId);
            }
        }

        protected override bool InitializeThread()
        {
            bool success = false;

            // Notifications are connected only after the base thread initializes. If connecting
            // throws, an Error is created with the FatalError code and the analysis thread is
            // closed, which also disconnects, and false is returned.
            if (base.InitializeThread())
            {
                try
                {
                    ConnectIsdbNotify();
                    success = true;
                }
                catch (Exception ex)
                {
                    new Error(ex, (int)LancerPIErrors.FatalError);
                    CloseAnalysisThread();
                }
            }

            return success;
        }

        protected override void CloseAnalysisThread()
        {
            base.CloseAnalysisThread();
            // Pairs with ConnectIsdbNotify in InitializeThread.
            DisconnectIsdbNotify();
        }


        #endregion

        #region Status Conditions

        /// <summary>
        /// Adds status conditions.  May be called from outside the state machine thread.
        /// </summary>
        /// <param name="errorNum">Lancer status condition number to add</param>
        /// <param name="add">Determines whether to add or remove</param>
        public void StatusCondition(int errorNum, bool add, string additionalMsg, bool retainForMultiAcq)
        {
            // A null destination makes DestinedForMe use the destination attributed to the error
            // number.
            StatusCondition(errorNum, add, additionalMsg, retainForMultiAcq, null);
        }
        
        /// <summary>
        /// Adds status conditions.  May be called from outside the state machine thread.
        /// </summary>
        /// <param name="errorNum">Lancer status condition number to add</param>
        /// <param name="add">Determines whether to add or remove</param>
        public void StatusCondition(int errorNum, 
            bool add,
            string additionalMsg,
            bool retainForMultiAcq,
            SourceDestination? destination)
        {
            // Before Register creates the status interface, additions and removals alike are
            // stored in the pending list that Register walks.
            if (m_statusConditions != null)
            {
                // Need to check for destination of information
                if (add)
                {
                    // Only additions are filtered by destination; a removal goes through for any
                    // error number.
                    if (DestinedForMe(errorNum, destination))
                    {
                        StatusConditionInformation condition = new StatusConditionInformation(errorNum);
                        condition.RetainForMultiAcq = retainForMultiAcq;
                        m_statusConditions.AddStatusCondition(condition, additionalMsg);
                    }
                }
                else
                {
                    m_statusConditions.RemoveStatusCondition(errorNum);
                }
            }
            else
            {
                QueueStatusCondition(errorNum, add, additionalMsg, retainForMultiAcq, destination);
            }
        }

        private class PendingStatusCondition
        {
            public int ErrorNumber;
            public string AdditionalMsg;
            public bool RetainForMultiacq;
           
            public PendingStatusCondition(int errorNum, string additionalMsg, bool retainForMultiAcq)
            {
                ErrorNumber = errorNum;
                AdditionalMsg = additionalMsg;
                RetainForMultiacq = retainForMultiAcq;
            }
        }
        
        /// <summary>
        /// Adds status conditions that will appear with each data acquisition.  May be called from
        /// outside the state machine thread.
        /// </summary>
        /// <param name="errorNum">Lancer status condition number to add</param>
        /// <param name="add">Determines whether to add or remove</param>
        public void StatusConditionForData(int errorNum, bool add, string additionalMsg)
        {
            // No destination is passed, so the error number's attributed destination decides; an
            // error number without that attribute is never added.
            if (add)
            {
                if (DestinedForMe(errorNum, null))
                {
                    AddToDataList(errorNum, additionalMsg);
                }
            }
            else
            {
                RemoveFromDataList(errorNum);
            }
        }


        /// <summary>
        /// Clears active status conditions.  May be called from outside the state machine thread.
        /// </summary>
        public void ClearStatusConditions()
        {
            // Clears the reported conditions when registered, and always clears the data list;
            // entries still waiting in the pending list are kept.
            if (m_statusConditions != null)
            {
                m_statusConditions.RemoveAllStatusConditions();
            }

            lock (m_dataStatusConditionList)
            {
                m_dataStatusConditionList.Clear();
            }
        }
        #endregion

        #region Public Properties

        protected InstrumentStateDatabase ISDB
        {
            get
            {
                // Looked up lazily and cached. The as-cast yields null if the system database is
                // not an InstrumentStateDatabase, and a null result is looked up again on the next
                // access.
                if (m_isdb == null)
                {
                    m_isdb = (RSASystem.System.ISDB as InstrumentStateDatabase);
                }
                return m_isdb;
            }
        }

        protected IAnalysis RegisteredAnalysis
        {
            get
            {
                return m_analysis;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Fires the data ready event.  The DataSourceEvent object must be created already
        /// </summary>
        protected void FireDataReady(RecordSet recordSet, int settingVersion, IRecord record, SrcDataReadyEventArgs.DataReadyReason reason)
        {
            // Does nothing before Register. recordSet must be non-null, since both branches read
            // its ID.
            if (m_eventObject != null)
            {
                SrcDataReadyEventArgs args;
                if (record != null)
                {
                    args = new SrcDataReadyEventArgs(this,
                                                     settingVersion,
                                                     recordSet.ID,
                                                     record.ID,
                                                     reason,
                                                     record.Length,
                                                     record.PreAcquisitionLength,
                                                     record.PostAcquisitionLength,
                                                     record.TriggerPosition,
                                                     record.Timestamp);
                }
                else // No record - only recordset data ready
                {
                    // A record-set-only event uses -1 as the record ID, zero lengths and trigger
                    // position, and a zero timestamp.
                    args = new SrcDataReadyEventArgs(this,
                                                     settingVersion,
                                                     recordSet.ID,
                                                     -1, // No record
                                                     reason,
                                                     0, 0, 0, 0,
                                                     new TimeStamp(0));
                }

                m_eventObject.FireDataReady(args);

                // The reason is a flag set. The record set is marked as fired whenever
                // RecordSetComplete is among the flags, after listeners have run.
                if ((reason & SrcDataReadyEventArgs.DataReadyReason.RecordSetComplete) != 0)
                {
                    recordSet.RecordSetReadyFired = true;
                }
            }
        }

        /// <summary>
        /// These shorthand overloads pass no message and retain the condition for multiple
        /// acquisitions.
        /// </summary>
        protected void StatusCondition(int errorNum, bool add, SourceDestination destination)
        {
            StatusCondition(errorNum, add, null, true, destination);
        }

        protected void StatusCondition(int errorNum, bool add)
        {
            StatusCondition(errorNum, add, null, true, null);
        }

        protected void StatusConditionForData(int errorNum, bool add)
        {
            StatusConditionForData(errorNum, add, null);
        }
        
        // Returns null if there are no data status conditions
        protected IStatusCondition[] StatusConditionsForData
        {
            get
            {
                IStatusCondition[] statusConditions;

                // The copy is taken under the lock, so callers can iterate it while other threads
                // add or remove conditions.
                lock (m_dataStatusConditionList)
                {
                    statusConditions = null;
                    if (m_dataStatusConditionList.Count > 0)
                    {
                        statusConditions = m_dataStatusConditionList.ToArray();
                    }
                }
                return statusConditions;
            }
        }

        protected bool InitializeDataAvailableEventHandling(EventWaitHandle dataAvailableEvent, bool synchronous)
        {
            // Stores the event and the mode before starting the thread, because the thread reads
            // both. The call returns only after the thread has signalled that it is running. With
            // a null event, only the ReleaseDataAvailable gate, when synchronous, paces the
            // thread.
            m_dataAvailableEvent = dataAvailableEvent;
            m_synchronousDataAvailable = synchronous;
            return StartDataAvailableThread();
        }

        protected void ReleaseDataAvailable()
        {
            // In synchronous mode, each release lets the thread handle one more data event.
            // Because this is an AutoResetEvent, releases do not accumulate: two releases before
            // the thread waits count as one.
            m_continueForDataAvailable.Set();
        }
        
        #endregion

        #region ProcessMessages
        // NOTE - Since these messages are handled by base routines, they should
        // not be overridden unless you know what you're doing.

        protected override void ActiveFlagChanged(bool active)
        {
            // Copying the delegate first means a handler removed concurrently cannot turn the
            // field null between the check and the call.
            EventHandler handler = m_activeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Accesses here lock on the list object itself; derived classes touching this protected
        /// list need the same lock.
        /// </summary>
        protected List<IStatusCondition> m_dataStatusConditionList = new List<IStatusCondition>();
        
        // Helper to manage master lifetime of these components for us>
        private IsdbNotifyHelper m_helper = new IsdbNotifyHelper();

        #region .Net Events
        private EventHandler m_activeChanged;
        #endregion

        #region Properties
        private IRecordSetCollectionInternal m_recordSets;
        private Identifier m_id;
        private AcquisitionSourceBase m_parentSource;
        private int m_reanalysisCount;
        /// <summary>
        /// Number of Register calls not yet matched by an UnRegister from the registered analysis.
        /// </summary>
        private int m_registrationReferenceCount;
        #endregion

        private List<int> m_suspendReasons = new List<int>();

        /// <summary>
        /// Set once by the new thread, so StartDataAvailableThread returns only after the thread is
        /// running.
        /// </summary>
        private AutoResetEvent m_dataAvailableEventThreadStarted = new AutoResetEvent(false);
        /// <summary>
        /// Gate opened by ReleaseDataAvailable in synchronous mode, and by StopDataAvailableThread
        /// so the thread can exit.
        /// </summary>
        private AutoResetEvent m_continueForDataAvailable = new AutoResetEvent(false);

        private IAnalysis m_analysis;
        private DataSourceEvents m_eventObject;
        private IStatusConditions m_statusConditions;
        private InstrumentStateDatabase m_isdb;
        private EventWaitHandle m_dataAvailableEvent;
        private Thread m_dataAvailableEventThread;

        private bool m_synchronousDataAvailable;
        private bool m_exitDataAvailableThread;
        private SourceStatusConditionInformationList m_pendingStatusConditions;
        #endregion

        #region Private Methods

        #region Methods for Data source list
        private void ConnectIsdbNotify()
        {
            // Hooks the two abstract Boolean parameters so their changes reach OnActiveClient and
            // OnActive; the helper is initialized only after both handlers are added.
            ISDB.RegisterForNotifies();
            m_helper.Add(ActiveClient, OnActiveClientChanged, true);
            m_helper.Add(ActiveParameter, OnActiveChanged, true);
            m_helper.Initialize();
        }

        private void DisconnectIsdbNotify()
        {
            // Undoes ConnectIsdbNotify and disposes the helper holding the parameter
            // subscriptions.
            ISDB.UnregisterForNotifies();
            m_helper.Dispose();
        }

        // Returns true if the passed id is the current registered id
        private bool CheckRegistration(Identifier id)
        {
            // False whenever no analysis is registered, so every ID-checked call does nothing
            // before Register and after the last UnRegister.
            if ((m_analysis != null) &&
                (m_analysis.ID == id))
            {
                return true;
            }
            return false;
        }

        private void AddToDataList(int errorNumber, string additionalMessage)
        {
            // If a condition with the same error number is already listed, it is kept and the new
            // message is dropped.
            if (FindInDataList(errorNumber) == null)
            {
                StatusCondition condition = new StatusCondition();
                StatusConditionInformation info = new StatusConditionInformation(errorNumber);
                info.Message = additionalMessage;
                condition.SetDataCondition(info, string.Empty, additionalMessage);
                lock (m_dataStatusConditionList)
                {
                    m_dataStatusConditionList.Add(condition);
                }
            }
        }

        private void RemoveFromDataList(int errorNum)
        {
            IStatusCondition condition = FindInDataList(errorNum);
            if (condition != null)
            {
                lock (m_dataStatusConditionList)
                {
                    m_dataStatusConditionList.Remove(condition);
                }
            }
        }

        private IStatusCondition FindInDataList(int errorNum)
        {
            IStatusCondition condition = null;
            lock (m_dataStatusConditionList)
            {
                foreach (IStatusCondition cond in m_dataStatusConditionList)
                {
                    if (cond.ErrorInformation.ErrorNumber == errorNum)
                    {
                        condition = cond;
                        break;
                    }
                }
            }
            return condition;
        }

        private void ClearDataList()
        {
            if (m_dataStatusConditionList.Count > 0)
            {
                IStatusCondition[] statusConditions = new IStatusCondition[m_dataStatusConditionList.Count];
                lock (m_dataStatusConditionList)
                {
                    m_dataStatusConditionList.CopyTo(statusConditions, 0);
                }
                foreach (IStatusCondition condition in statusConditions)
                {
                    this.StatusConditionForData(condition.ErrorInformation.ErrorNumber, false);
                }
            }
        }

        /// <summary>
        /// Checks whether the status condition described should be passed to the analysis or not.
        /// </summary>
        /// <param name="errorNum">Error number of the condition</param>
        /// <param name="destination">Destination passed in from caller.  If null, the
        /// destination attributed to the error number will be used.</param>
        /// <returns></returns>
        private bool DestinedForMe(int errorNum, SourceDestination? destination)
        {
            // Destinations are flags combined with a bitwise AND: a condition reaches this source
            // when its destination shares at least one flag with MyStatusConditionsDestination. An
            // explicit destination overrides the attributed one, and an error number with no
            // attribute yields the zero default and is rejected.
            SourceDestination dest = default(SourceDestination);
            if (!destination.HasValue)
            {
                SourceConditionDestinationAttribute dstInfo = AttributedPIError.SourceDestinationInformation((LancerPIErrors)errorNum);
                if (dstInfo != null)
                {
                    dest = dstInfo.Destination;
                }
            }
            else
            {
                dest = destination.Value;
            }
            
            return ((dest & MyStatusConditionsDestination) != 0);
        }

        private void AddSuspendReason(int reason)
        {
            lock (m_suspendReasons)
            {
                if (!m_suspendReasons.Contains(reason))
                {
                    m_suspendReasons.Add(reason);
                }
            }
        }

        private void RemoveSuspendReason(int reason)
        {
            lock (m_suspendReasons)
            {
                if (m_suspendReasons.Contains(reason))
                {
                    m_suspendReasons.Remove(reason);
                }
            }
        }

        private bool StartDataAvailableThread()
        {
            m_dataAvailableEventThread = new Thread(new ThreadStart(DataAvailableThreadProc));
            m_dataAvailableEventThread.Start();

            // Wait here for the thread to start to allow the thread's handles to be referenced
            m_dataAvailableEventThreadStarted.WaitOne();
            return true;   // Already assured of success
        }

        private void StopDataAvailableThread()
        {
            // The exit flag is set before both events are signalled, so a thread blocked on either
            // wait wakes, sees the flag and leaves; Join then waits for it. If the thread was
            // never started, nothing is joined.
            m_exitDataAvailableThread = true;
            m_continueForDataAvailable.Set();               // Free for exit if necessary
            if (m_dataAvailableEvent != null)
            {
                m_dataAvailableEvent.Set();
            }
            if (m_dataAvailableEventThread != null)
            {
                m_dataAvailableEventThread.Join();    // Wait for thread to exit
            }
        }

        private void DataAvailableThreadProc()
        {
            Thread.CurrentThread.Name = "DA_" + ThreadNamePrefix;

            // Signal indicating thread is running
            m_dataAvailableEventThreadStarted.Set();

            // Each pass runs in this order: in synchronous mode, wait for a release; check the
            // exit flag again; wait for the data event if there is one and reset it; then send one
            // data-available message.
            while (m_exitDataAvailableThread == false)
            {
                if (m_synchronousDataAvailable == true)
                {
                    m_continueForDataAvailable.WaitOne();
                }

                if (m_exitDataAvailableThread == false)
                {
                    // Wait for an event, which doesn't exist in all types of sources
                    if (m_dataAvailableEvent != null)
                    {
                        m_dataAvailableEvent.WaitOne();
                        // Resetting after the wait clears the event even if it is manual-reset, so
                        // the next pass waits for a new signal.
                        m_dataAvailableEvent.Reset();
                    }

                    this.SendDataAvailableMessage();
                }
            }
        }
#endregion        

        /// <summary>
        /// Both handlers forward the parameter's new Boolean value to the state-machine handlers.
        /// </summary>
        private void OnActiveClientChanged(object sender, EventArgs e)
        {
            OnActiveClient(ActiveClient.Value);
        }

        private void OnActiveChanged(object sender, EventArgs e)
        {
            OnActive(ActiveParameter.Value);
        }

        private void QueueStatusCondition(int errorNum, 
            bool add, 
            string additionalMsg, 
            bool retainForMultiAcq, 
            SourceDestination? destination)
        {
            // Stored in the pending list that Register walks once the status interface exists.
            m_pendingStatusConditions.StatusCondition(errorNum, add, additionalMsg, retainForMultiAcq, false, destination);
        }

        #endregion

        #region Abstract members

        /// <summary>
        /// Called at every MeasInit; returning the current collection is allowed and keeps it from
        /// being disposed.
        /// </summary>
        protected abstract IRecordSetCollectionInternal CreateRecordSetCollection();

        /// <summary>
        /// The flag set that DestinedForMe compares each condition's destination against.
        /// </summary>
        protected abstract SourceDestination MyStatusConditionsDestination { get; }

        public abstract IBooleanParameter ActiveClient { get; }

        public abstract IBooleanParameter ActiveParameter { get; }
        #endregion
    }
}
