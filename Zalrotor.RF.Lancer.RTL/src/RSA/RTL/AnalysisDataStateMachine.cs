/*
 * Runs the data side of one analysis as a state machine on its own thread. It connects to a single
 * data source and keeps the measurements keyed by identifier. When the source reports a new record
 * or a completed record set, the primary measurement processes the record and the other activated
 * measurements process the set. Measurement changes called from other threads raise the thread
 * priority, abort running measurements and pass the change to the state machine thread as
 * delegates, and source and parameter events are handed over the same way. ProcessDataRecords
 * folds each measurement's partial and full flags into one result, and MeasSync sends at most one
 * results-changed notice per pass. State entries and exits release record sets to the source,
 * switch settings-version checks on and off, and advance reanalysis one stored record per
 * processing step.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL
{
    /// <summary>
    /// Keeps the measurements and the one data source connection for an analysis. It passes itself
    /// as `this` to ProcessRecord and ProcessRecordSet, so measurements can query the current
    /// record through IRecordInformation.
    /// </summary>
    public class AnalysisDataStateMachine : DataStateMachine, IRecordInformation
    {
        /// <summary>
        /// Holds the parameter subscriptions made in ConnectIsdbNotify. Disposing it in
        /// DisconnectIsdbNotify drops them all.
        /// </summary>
        private IsdbNotifyHelper m_analysisIsdbNotify = new IsdbNotifyHelper();

        private IAnalysisInternal m_analysis;
        private AnalysisControlStateMachine m_analysisControlParent;
        /// <summary>
        /// The state machine thread idles at BelowNormal, and BoostThreadPriority lifts it to
        /// Normal for control calls. ResetThreadPriority returns it to m_threadPriority, the saved
        /// level that only SetThreadPriority changes.
        /// </summary>
        private readonly static ThreadPriority s_defaultThreadPriority = ThreadPriority.BelowNormal;
        private readonly static ThreadPriority s_higherThreadPriority = ThreadPriority.Normal;
        private ThreadPriority m_threadPriority = s_defaultThreadPriority;
        private delegate void MeasurementDelegate(IMeasurementInternal measurement);
        private delegate void SrcEventDel(object sender, EventArgs e);
        private delegate void VoidDelegate();

        /// <summary>
        /// Built once in Initialize and handed to Invoke or BlindInvoke, so measurement and source
        /// changes run on the state machine thread instead of the caller's.
        /// </summary>
        private MeasurementDelegate m_addMeasDelegate;
        private MeasurementDelegate m_removeMeasDelegate;
        private MeasurementDelegate m_deactivateMeasDelegate;
        private MeasurementDelegate m_setPrimaryMeasDelegate;
        private SrcEventDel m_srcDataReadyDelegate;
        private SrcEventDel m_srcActiveChangedDelegate;
        private VoidDelegate m_parentRun;
        private VoidDelegate m_parentStop;

        /// <summary>
        /// Maps MeasurementIdentifier to DataMeasurementInfo. Adds, removes and most scans lock
        /// SyncRoot. AbortMeasurements enumerates without the lock and retries if the collection
        /// changes under it.
        /// </summary>
        private ListDictionary m_measurements = new ListDictionary();

        /// <summary>
        /// Null until ConnectDataSource succeeds and again after DisconnectDataSource, which is why
        /// nearly every source call checks it first.
        /// </summary>
        private InternalDataSourceInfo m_dataSource;
        /// <summary>
        /// The m_measurements entry chosen as primary, and the only one that processes single
        /// records. When it is null, only record-set processing happens.
        /// </summary>
        private DataMeasurementInfo m_primaryMeasurement;

        /// <summary>
        /// Starts true so that MeasSync sends nothing before the first processing pass.
        /// ProcessDataRecords clears it, and MeasSync sets it again after its one
        /// ProducerHasChangedResults notice.
        /// </summary>
        private bool m_resultsCompleteSent = true;
        private IResultsCollectionParameter m_resultsParameter;

        private IBooleanParameter m_suspendParameter;

        private IReAnalyze m_reanalysis;

        private IStateDatabase m_isdb;
        /// <summary>
        /// The last accepted data-ready event, kept until SourceFinishedWithData releases its
        /// record set. Its reason bits decide what ProcessDataRecords runs.
        /// </summary>
        private SrcDataReadyEventArgs m_dataReadyArgs;
        /// <summary>
        /// The full-results verdict of the latest pass, sent with the next MeasSync notice and then
        /// cleared.
        /// </summary>
        private bool m_fullResults;
        /// <summary>
        /// Pause in milliseconds after each reanalysis step, set from the replay speed parameter. A
        /// value of 0 means no pause.
        /// </summary>
        private int m_replayDelay;

        // helper to prevent FullWidth from getting screwed up by long meas on last record
        private int m_aborted = AsInteger(false);
        /// <summary>
        /// True from an abort stop until Stopped is entered or a run message arrives. While it is
        /// set, leaving a state keeps the boosted priority, so the abort finishes at Normal.
        /// </summary>
        private bool m_aborting;
        private static string s_errorMessage = "Analysis Data State Machine error";

        /// <summary>
        /// The parent must be an AnalysisControlStateMachine, because the direct cast throws
        /// InvalidCastException for any other ControlStateMachine.
        /// </summary>
        public AnalysisDataStateMachine(IStateDatabase db, ControlStateMachine parent)
            : base(parent)
        {
            m_isdb = db;
            m_analysisControlParent = (AnalysisControlStateMachine)parent;
        }

        #region External Methods

        /// <summary>
        /// Only an abort stop interrupts measurements. m_aborting is set before the boost so that
        /// state exits during the abort do not drop the priority back, and the base message is sent
        /// only after the measurements were told to abort.
        /// </summary>
        internal override void SendStopMessage(StopWhen stopWhen, bool systemStop)
        {
            if (stopWhen == StopWhen.Abort)
            {
                m_aborting = true;
                BoostThreadPriority();
                AbortMeasurements();
            }
            base.SendStopMessage(stopWhen, systemStop);
        }

        /// <summary>
        /// A run message ends any pending abort, so the priority resets normally again on the next
        /// state exit.
        /// </summary>
        internal override void SendRunMessage(bool reAnalysisActive, ReanalysisSelection reanalyseWhat, int stopMessageId, bool controlRun)
        {
            m_aborting = false;
            BoostThreadPriority();
            base.SendRunMessage(reAnalysisActive, reanalyseWhat, stopMessageId, controlRun);
        }

        /// <summary>
        /// Control run/stop, exit and dispose all cut a measurement in progress short at raised
        /// priority before the base class handles the message.
        /// </summary>
        internal override void SendControlRunStopMessage(bool run)
        {
            BoostThreadPriority();
            AbortMeasurements();
            base.SendControlRunStopMessage(run);
        }

        protected override void SendExitMessage()
        {
            BoostThreadPriority();
            AbortMeasurements();
            base.SendExitMessage();
        }

        /// <summary>
        /// Once disposed, the boost and abort are skipped, but base.Dispose still runs.
        /// </summary>
        public override void Dispose()
        {
            if (!Disposed)
            {
                BoostThreadPriority();
                AbortMeasurements();
            }
            base.Dispose();
        }

        internal override void ControlMachineStopping()
        {
            base.ControlMachineStopping();
            // Already being Stopped means MeasOnEnterState will not run again, so the results
            // parameter is told directly. force=true makes ProducerHasStopped report stopped
            // whatever the single-shot and control-run flags are.
            if (CurState == (AnState)DataAnState.Stopped)
            {
                ProducerHasStopped(true, true);
            }
        }

        internal override void ControlMachineStarting()
        {
            base.ControlMachineStarting();
            // A starting control likewise clears the stopped report on the results parameter while
            // this machine sits in Stopped.
            if (CurState == (AnState)DataAnState.Stopped)
            {
                ProducerHasStopped(false, false);
            }
        }

        #endregion External Methods

        // Analysis specific methods that the Measurement can override

        public virtual IResultsCollectionParameter ResultsConsumedParameter { get { return m_resultsParameter; } }
        public virtual IStateDatabase ISDB { get { return m_isdb; } }
        /// <summary>
        /// Hooks for derived classes, and the base versions do nothing. AddingMeasurement,
        /// RemovingMeasurement and the SetPrimaryMeas call made on removal all run while
        /// m_measurements is locked.
        /// </summary>
        protected virtual void ConnectingToDataSource(InternalDataSourceInfo srcInfo) { }
        protected virtual void DisconnectingFromDataSource(InternalDataSourceInfo srcInfo) { }
        protected virtual void AddingMeasurement(IMeasurementInternal measurement) { }
        protected virtual void RemovingMeasurement(IMeasurementInternal measurement) { }
        protected virtual void SetPrimaryMeas(IMeasurementInternal measurement) { }
        /// <summary>
        /// By default every measurement gets the source's data set object, or null when no source
        /// is connected. ProcessData passes the result unchanged to ProcessRecord or
        /// ProcessRecordSet.
        /// </summary>
        protected virtual IRecordSetCollection GetRecordSets(IMeasurementInternal measurement)
        {
            if (m_dataSource != null)
            {
                return m_dataSource.DataSource.GetDataSetObject();
            }
            return null;
        }

        /// <summary>
        /// In live mode the result is the source's current record set and record ids. In
        /// reanalysis, a one-record set whose record is real time gives the set's ID and record 0.
        /// A one-record set of stored data, or a set of 3 records, gives ids 0 with
        /// reanalysisMultiAcq. Without a source, false is returned with cantGetRecordset, and
        /// first/last stay true.
        /// </summary>
        public bool GetRecordInformation(out int recordSetId, out int recordId, out bool reanalysisMultiAcq, out bool cantGetRecordset
            , out bool firstOfAnalysisSet, out bool lastOfAnalysisSet)
        {
            bool retVal = false;

            recordSetId = recordId = 0;
            reanalysisMultiAcq = false;
            cantGetRecordset = false;

            firstOfAnalysisSet = true;
            lastOfAnalysisSet = true;

            if (m_dataSource != null)
            {
                var reanalysisActive = ReanalysisActiveFlag;
                m_dataSource.GetRecordStatus(reanalysisActive, out firstOfAnalysisSet, out lastOfAnalysisSet);

                if (!reanalysisActive)
                {
                    recordSetId = m_dataSource.CurrentRecordSetId;
                    recordId = m_dataSource.CurrentRecordId;
                    retVal = true;
                }
                else
                {
                    IRecordSet recordSet = m_dataSource.CurrentReanalysisRecordSet;

                    // An empty reanalysis set or a null record still returns true, only with
                    // cantGetRecordset set, so callers must check that flag as well as the return
                    // value.
                    if (recordSet != null)
                    {
                        retVal = true;

                        if (recordSet.NumRecords == 1)
                        {
                            IRecord record = recordSet.GetRecord(0);

                            if (record == null)
                            {
                                cantGetRecordset = true;
                            }
                            else if (record.RealTime)
                            {
                                recordSetId = recordSet.ID;
                                recordId = 0;
                            }
                            else
                            {
                                reanalysisMultiAcq = true;
                            }
                        }
                        else if (recordSet.NumRecords > 1)
                        {
                            reanalysisMultiAcq = true;
                        }
                        else
                        {
                            cantGetRecordset = true;
                        }
                    }
                    else
                    {
                        cantGetRecordset = true;
                    }
                }
            }
            else
            {
                cantGetRecordset = true;
            }

            return retVal;
        }

        /// <summary>
        /// Same lookup as GetRecordInformation, with the record id and the first/last flags thrown
        /// away.
        /// </summary>
        public bool GetRecordSetInformation(out int recordSetId, out bool reanalysisMultiAcq, out bool cantGetRecordset)
        {
            int recordId;
            bool firstOfAnalysisSet, lastOfAnalysisSet;
            return GetRecordInformation(out recordSetId, out recordId,
                out reanalysisMultiAcq, out cantGetRecordset, out firstOfAnalysisSet, out lastOfAnalysisSet);
        }

        /// <summary>
        /// The parameter fields are set first because ConnectIsdbNotify, run from InitializeThread,
        /// subscribes to m_resultsParameter and m_suspendParameter. The return value is the base
        /// Initialize result. A failed source connection is fired as an error but does not change
        /// it.
        /// </summary>
        public bool Initialize(IDataSource dataSource, ISourceSettings sourceSettings, IAnalysisInternal parent, int index
            , IResultsCollectionParameter resultsParameter)
        {
            Index = index;
            m_analysis = parent;

            m_resultsParameter = resultsParameter;
            m_suspendParameter = parent.SystemParameters.Suspend;
            // The results parameter is reported stopped until the Run state is entered and
            // ProducerHasStopped(false, false) clears it.
            m_resultsParameter.ProducerHasStopped(true);

            SetMyIdentifier(parent.ID);

            m_addMeasDelegate = new MeasurementDelegate(OnAddMeasurement);
            m_removeMeasDelegate = new MeasurementDelegate(OnRemoveMeasurement);
            m_deactivateMeasDelegate = new MeasurementDelegate(OnDeactivateMeasurement);
            m_setPrimaryMeasDelegate = new MeasurementDelegate(OnSetPrimaryMeasurement);
            m_srcDataReadyDelegate = new SrcEventDel(OnDataReady);
            m_srcActiveChangedDelegate = new SrcEventDel(OnActiveChanged);
            m_parentRun = new VoidDelegate(OnParentSourceRun);
            m_parentStop = new VoidDelegate(OnParentSourceStopped);

            InitializationIsComplete();
            bool retVal = Initialize();

            // The source connects after the base initialisation. With a null dataSource nothing
            // connects, and RunnableFlag stays false.
            ConnectDataSource(dataSource, sourceSettings);
            return retVal;
        }

        /// <summary>
        /// Add, remove, deactivate and set-primary all follow the same pattern: boost, abort
        /// running measurements, then hand the change to the state machine thread. Any exception,
        /// including one from Invoke, is fired as a fatal error against the analysis instead of
        /// reaching the caller.
        /// </summary>
        public void AddMeasurement(IMeasurementInternal measurement)
        {
            try
            {
                BoostThreadPriority();
                AbortMeasurements();
                Invoke(m_addMeasDelegate, new object[] { measurement });
            }
            catch (Exception exc)
            {
                new Error(exc, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(Analysis.ID);
            }
        }

        public void RemoveMeasurement(IMeasurementInternal measurement)
        {
            try
            {
                BoostThreadPriority();
                AbortMeasurements();
                Invoke(m_removeMeasDelegate, new object[] { measurement });
            }
            catch (Exception exc)
            {
                new Error(exc, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(Analysis.ID);
            }
        }

        public void DeactivateMeasurementAndStop(IMeasurementInternal measurement)
        {
            try
            {
                // found starts true, so if reading the identifier throws, the deactivation still
                // goes ahead. The lookup is done without the lock, and a measurement known to be
                // absent is left alone.
                bool found = true;

                try
                {
                    found = m_measurements.Contains(measurement.Type.MeasurementIdentifier);
                }
                catch { }

                if (found)
                {
                    BoostThreadPriority();
                    AbortMeasurements();
                    Invoke(m_deactivateMeasDelegate, new object[] { measurement });
                }
            }
            catch (Exception exc)
            {
                new Error(exc, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(Analysis.ID);
            }
        }

        public void SetPrimaryMeasurement(IMeasurementInternal primaryMeasurement)
        {
            try
            {
                BoostThreadPriority();
                AbortMeasurements();
                Invoke(m_setPrimaryMeasDelegate, new object[] { primaryMeasurement });
            }
            catch (Exception exc)
            {
                new Error(exc, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(Analysis.ID);
            }
        }

        /// <summary>
        /// Sets Aborted, which MeasurementsProcessRecordSets checks between measurements, then
        /// calls Abort on each measurement. Nothing happens before initialisation or after
        /// disposal.
        /// </summary>
        private void AbortMeasurements()
        {
            if (Disposed || !Init)
            {
                return;
            }

            Aborted = true;

            // The scan is not locked. If another thread changes m_measurements, enumeration throws
            // InvalidOperationException and the whole pass repeats, so measurements already
            // visited get Abort again.
            bool complete = false;
            do
            {
                try
                {
                    foreach (System.Collections.DictionaryEntry entry in m_measurements)
                    {
                        DataMeasurementInfo meas = entry.Value as DataMeasurementInfo;
                        meas.Measurement.Abort();
                    }

                    complete = true;
                }
                catch (InvalidOperationException)
                {
                }
            }
            while (!complete);
        }

        /// <summary>
        /// Passes the reanalysis selection to the connected source, and returns false when there is
        /// no source.
        /// </summary>
        public virtual bool SetReanalysisRecordSetInformation(IReAnalyze reanalysis)
        {
            bool retval = false;

            if (m_dataSource != null)
            {
                retval = m_dataSource.SetReanalysisInformation(reanalysis);
            }

            return retval;
        }

        public int NumberMeasurements
        {
            get
            {
                // The count is read under SyncRoot so it agrees with adds and removes on the state
                // machine thread.
                int count = -1;
                lock (m_measurements.SyncRoot)
                {
                    count = m_measurements.Count;
                }
                return count;
            }
        }
        public IDataSource DataSource { get { return m_dataSource == null ? null : m_dataSource.DataSource; } }

        // Events handlers

        private void OnResultsConsumed(object sender, EventArgs e)
        {
            // The results cell notifies this machine's own thread at once, inside the transaction
            // that made the results; the notice is taken as a message, as from other threads, so
            // Sync waits for it and the queue (stop, pause) is read between replayed records.
            BlindInvoke(new VoidDelegate(ResultsConsumed), null);
        }

        /// <summary>
        /// Runs on the state machine thread once the results parameter reports that consumers took
        /// the results, then lets the state machine continue from Sync.
        /// </summary>
        private void ResultsConsumed()
        {
            OnResultConsumedNotify();
            RunStateMachine();
        }

        /// <summary>
        /// Reads the suspend value at the time of the event and passes it to the base before
        /// rerunning the state machine.
        /// </summary>
        private void OnSuspend(object sender, EventArgs e)
        {
            OnSuspendNotify(m_suspendParameter.Value);
            RunStateMachine();
        }

        /// <summary>
        /// Maps the replay speed to a delay in milliseconds, for example Slower500ms gives 500. A
        /// value not listed leaves the previous delay in place.
        /// </summary>
        private void OnReplaySpeedChanged(object sender, EventArgs e)
        {
            switch ((ReAnalysisReplaySpeed)m_reanalysis.ReplaySpeed.Value)
            {
                case ReAnalysisReplaySpeed.Off: m_replayDelay = 0; break;
                case ReAnalysisReplaySpeed.Slow100ms: m_replayDelay = 100; break;
                case ReAnalysisReplaySpeed.Slower200ms: m_replayDelay = 200; break;
                case ReAnalysisReplaySpeed.Slower500ms: m_replayDelay = 500; break;
                case ReAnalysisReplaySpeed.Slower1000ms: m_replayDelay = 1000; break;
            }
        }

        protected override void MeasStopped()
        {
            base.MeasStopped();
            // The abort request ends once measuring has stopped, so the next run starts with
            // Aborted false.
            Aborted = false;
        }

        protected override DataAnState MeasRunProcessData()
        {
            return ProcessDataRecords();
        }

        protected override void MeasSync()
        {
            base.MeasSync();

            // After the base sync step, one results-changed notice is sent per processing pass,
            // and only when consumers are to be waited for. If WaitForResultsConsumedFlag is
            // false, that pass sends no notice.
            if (WaitForResultsConsumedFlag && !m_resultsCompleteSent && ResultsConsumedParameter != null)
            {
                ResultsConsumedParameter.ProducerHasChangedResults(m_fullResults);
                m_fullResults = false;
                m_resultsCompleteSent = true;
            }
        }

        protected override void MeasExit()
        {
            // Measurements are removed while the source is still connected. DisconnectDataSource
            // then detaches the handlers and sets m_dataSource to null before the base exit.
            RemoveMeasurements();
            DisconnectDataSource();

            base.MeasExit();
        }

        protected override AnState OnEnterStoppedState(AnState prevState)
        {
            // On an abort stop, the source is told its reanalysis was aborted before the base
            // handles the Stopped entry.
            if (StopWhenFlag == StopWhen.Abort)
            {
                m_dataSource.ReanalysisAborted();
            }

            return base.OnEnterStoppedState(prevState);
        }

        protected override void MeasOnEnterState(AnState enteringState, AnState prevState)
        {
            DataAnState state = (DataAnState)enteringState;

            // m_aborting clears before the base runs, so entering Stopped ends the boosted phase
            // of an abort.
            if (state == DataAnState.Stopped)
            {
                m_aborting = false;
            }

            base.MeasOnEnterState(enteringState, prevState);

            switch (state)
            {
                case DataAnState.Stopped:
                    if (m_dataSource != null)
                    {
                        // No settings-version check while stopped. Leaving Stopped turns it back
                        // on for live runs.
                        m_dataSource.DoSettingsVersionCheck = false;
                    }

                    if (SystemStopFlag || StopWhenFlag != StopWhen.Abort)
                    {
                        //The check for StopWhenFlag is needed due to the fact that if the Measurement is stopped because of an
                        //Abort (control stop or meas only) the following lines could potentially clear the results.

                        if (SystemStopFlag && m_dataSource != null)
                        {
                            m_dataSource.DataSource.Stop(Analysis.ID, StopWhenFlag == StopWhen.Abort);      // order is important
                        }
                        // The system stop flag is consumed here, then the pending record set is
                        // released so the source is not left holding it.
                        SystemStopFlag = false;
                        SourceFinishedWithData();
                    }
                    break;

                case DataAnState.Run:
                    // Entering Run tells the results parameter that the producer is no longer
                    // stopped.
                    ProducerHasStopped(false, false);
                    break;

                case DataAnState.RunWaitData:
                    // Pending data is checked again against the current settings version, since
                    // the settings may have changed while it waited. Data that no longer matches
                    // clears DataReadyFlag.
                    if (DataReadyFlag)
                    {
                        DataReadyFlag = IsDataCurrent();
                    }

                    if (!ReanalysisActiveFlag && !DataReadyFlag)    // reanalysis and live use different mechanisms to exit RunProcessData
                    {
                        // Live mode with nothing usable releases the record set at once.
                        SourceFinishedWithData();
                    }
                    break;

                case DataAnState.Exit:
                    // On exit, the results parameter is marked both stopped and unavailable.
                    ProducerHasExited();
                    break;
            }
        }

        protected override void MeasOnExitState(AnState exitingState, AnState nextState)
        {
            base.MeasOnExitState(exitingState, nextState);

            // The priority drops back to the saved level on every state exit except during an
            // abort. There it stays raised until Stopped is entered.
            if (!m_aborting)
            {
                ResetThreadPriority();
            }

            DataAnState state = (DataAnState)exitingState;

            switch (state)
            {
                case DataAnState.Stopped:
                    if (m_dataSource != null)
                    {
                        // On leaving Stopped, settings-version checks are on only for live data,
                        // and reanalysis restarts from the chosen selection.
                        m_dataSource.DoSettingsVersionCheck = !ReanalysisActiveFlag;
                        m_dataSource.ResetReanalysis(ReanalyseWhat);
                    }

                    // if continuous (not reanalysis) and measurements and dataready then it must
                    // mean the measurements are running slow, one thing this could affect is the entire
                    // analysis watermark could have been set whereas the source would think it has been not set.
                    if (m_primaryMeasurement != null && DataReadyFlag)
                    {
                        SourceFinishedWithData();
                    }

                    break;

                case DataAnState.RunProcessData:
                    {
                        // Cleared after each processing step, so an abort aimed at one pass does
                        // not cut the next one short.
                        Aborted = false;
                        // Each processed reanalysis step moves to the next stored record. For
                        // AllOfSelected it then sleeps for the replay delay on this thread.
                        if (ReanalysisActiveFlag && m_dataSource != null)
                        {
                            m_dataSource.AdvanceReanalysis();
                            DelayReanalysis();
                        }
                    }
                    break;
            }
        }

        public IAnalysisInternal Analysis
        {
            get
            {
                return m_analysis;
            }
        }

        /// <summary>
        /// Copies the source's Active value into the cached one. On a change to inactive, results
        /// are cleared and the pending record set is released. On any change, availability is
        /// recomputed and the state machine rerun, where RunnableFlag now reflects the new value.
        /// </summary>
        private void OnActiveChanged()
        {
            if (m_dataSource != null)
            {
                bool sourceActive = m_dataSource.DataSource.Active;
                if (m_dataSource.Active != sourceActive)
                {
                    m_dataSource.Active = sourceActive;
                    if (!sourceActive)
                    {
                        ClearMeasurementResults();
                        SourceFinishedWithData();   // probably unnecessary
                    }

                    ProducerAvailableUpdate();
                    ScheduleRerunStateMachine();
                }
            }
        }

        /// <summary>
        /// Raises the saved level too, so from then on ResetThreadPriority returns to Normal
        /// instead of BelowNormal.
        /// </summary>
        protected void SetHigherThreadPriority()
        {
            SetThreadPriority(s_higherThreadPriority);
        }

        /////////
        /// Private Member Calls        
        /////////       

        private void ConnectDataSource(IDataSource dataSource, ISourceSettings sourceSettings)
        {
            // Connects only once: a null source, or a source already connected, leaves everything
            // as it is.
            if (dataSource == null)
            {
                return;
            }

            if (m_dataSource != null)
            {
                return;
            }

            try
            {
                // Register returns the events object that carries DataReady. DisconnectDataSource
                // fetches it again through GetEventsObject to unsubscribe.
                var srcEvents = dataSource.Register(m_analysis);

                m_dataSource = new InternalDataSourceInfo(dataSource, dataSource.GetDataSetObject(), sourceSettings, this);

                srcEvents.DataReady += OnSourceDataReady;
                dataSource.ActiveChanged += OnSourceActiveChanged;

                // Run start and stop of the parent acquisition source are followed only when such
                // a source exists.
                if (m_dataSource.ParentAcqSource != null)
                {
                    m_dataSource.ParentAcqSource.RunStarted += OnParentSourceRunStarted;
                    m_dataSource.ParentAcqSource.RunStopped += OnParentSourceRunStopped;
                }

                // ActiveClient is set after the handlers are in place, and the derived hook runs
                // last. If a step throws after m_dataSource was assigned, it stays set and later
                // connect calls return early.
                dataSource.ActiveClient.Value = true;

                ConnectingToDataSource(m_dataSource);
            }
            catch (Exception exc)
            {
                new Error(exc, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(Analysis.ID);
            }
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void CheckStoppedState()
        {
            // Checks that the machine is in a state where the measurement list may change. With
            // DEBUG undefined, calls to it are omitted.
            DataAnState state = (DataAnState)CurState;

            switch (state)
            {
                case DataAnState.None:
                case DataAnState.Init:
                case DataAnState.Exit:
                case DataAnState.Stopped:
                    break;
                default:
                    throw new InvalidOperationException("AddMeasurement not supported outside Stopped state");
            }
        }

        private void ClearMeasurementResults()
        {
            // Clears the results of every measurement, active or not, under the lock.
            lock (m_measurements.SyncRoot)
            {
                foreach (System.Collections.DictionaryEntry entry in m_measurements)
                {
                    DataMeasurementInfo meas = entry.Value as DataMeasurementInfo;
                    meas.Measurement.ClearResults();
                }
            }
        }

        private void DisconnectDataSource()
        {
            // Undoes ConnectDataSource in reverse order: the handlers go first, then the pending
            // record set is released, the hook runs, multi-acquisition status goes InActive, the
            // client flag clears and the analysis unregisters. If any step throws, m_dataSource
            // stays set.
            if (m_dataSource != null)
            {
                try
                {
                    IDataSourceEvents srcEvents = m_dataSource.DataSource.GetEventsObject(Analysis.ID);

                    if (srcEvents != null)
                    {
                        srcEvents.DataReady -= OnSourceDataReady;
                    }

                    m_dataSource.DataSource.ActiveChanged -= OnSourceActiveChanged;

                    if (m_dataSource.ParentAcqSource != null)
                    {
                        m_dataSource.ParentAcqSource.RunStarted -= OnParentSourceRunStarted;
                        m_dataSource.ParentAcqSource.RunStopped -= OnParentSourceRunStopped;
                    }

                    SourceFinishedWithData();
                    DisconnectingFromDataSource(m_dataSource);

                    if (m_dataSource.ParentSettings != null)
                    {
                        m_dataSource.DataSource.MultiAcqStatus.Value = MultipleAcquisitionStatus.InActive;
                    }

                    m_dataSource.DataSource.ActiveClient.Value = false;
                    m_dataSource.DataSource.UnRegister(m_analysis.ID);
                    m_dataSource = null;
                }
                catch (Exception exc)
                {
                    new Error(exc, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(Analysis.ID);
                }
            }
        }

        protected void OnAddMeasurement(IMeasurementInternal measurement)
        {
            if (measurement == null)
            {
                return;
            }

            bool addedMeasurement = false;
            DataMeasurementInfo info = null;

            lock (m_measurements.SyncRoot)
            {
                // Duplicates by MeasurementIdentifier are ignored and the first one is kept.
                // Availability is updated outside the lock, and only when something was added.
                addedMeasurement = !m_measurements.Contains(measurement.Type.MeasurementIdentifier);

                if (addedMeasurement)
                {
                    info = new DataMeasurementInfo(measurement);

                    m_measurements.Add(measurement.Type.MeasurementIdentifier, info);

                    AddingMeasurement(measurement);
                }
            }

            if (addedMeasurement)
            {
                ProducerAvailableUpdate();
            }
        }

        protected void OnRemoveMeasurement(IMeasurementInternal measurement)
        {
            if (measurement == null)
            {
                return;
            }

            lock (m_measurements.SyncRoot)
            {
                // Removing the primary measurement also clears m_primaryMeasurement and calls
                // SetPrimaryMeas(null). Availability is recomputed even when nothing was removed.
                if (m_measurements.Contains(measurement.Type.MeasurementIdentifier))
                {
                    m_measurements.Remove(measurement.Type.MeasurementIdentifier);

                    RemovingMeasurement(measurement);

                    if (m_primaryMeasurement != null && m_primaryMeasurement.Measurement == measurement)
                    {
                        m_primaryMeasurement = null;
                        SetPrimaryMeas(null);
                    }
                }
            }

            ProducerAvailableUpdate();
        }

        protected void OnDeactivateMeasurement(IMeasurementInternal measurement)
        {
            if (measurement == null)
            {
                return;
            }

            lock (m_measurements.SyncRoot)
            {
                // The measurement stays in the dictionary, but processing skips it from now on. A
                // machine that is not Stopped is asked to stop and rerun.
                if (m_measurements.Contains(measurement.Type.MeasurementIdentifier))
                {
                    DataMeasurementInfo info = m_measurements[measurement.Type.MeasurementIdentifier] as DataMeasurementInfo;

                    info.Activated = false;

                    if (CurState != (AnState)DataAnState.Stopped)
                    {
                        StopFlag = true;
                        ScheduleRerunStateMachine();
                    }
                }
            }
        }

        protected void OnSetPrimaryMeasurement(IMeasurementInternal primaryMeasurement)
        {
            // Does nothing when the same measurement is already primary. A measurement not found
            // in m_measurements leaves the primary null. A match opens a record set on the live
            // source for it.
            if (m_primaryMeasurement == null || m_primaryMeasurement.Measurement != primaryMeasurement)
            {
                m_primaryMeasurement = null;

                if (primaryMeasurement != null)
                {
                    foreach (System.Collections.DictionaryEntry entry in m_measurements)
                    {
                        DataMeasurementInfo info = entry.Value as DataMeasurementInfo;

                        if (info.Measurement == primaryMeasurement)
                        {
                            m_primaryMeasurement = info;
                            SourceBeginRecordSet();
                        }
                    }
                }

                // With no primary, the multi-acquisition status resets to None. A primary needing
                // more than one acquisition starts at MultipleAcqFirstRecord.
                SourceMultipleAcquisitionStatus(true);

                if (m_primaryMeasurement != null)
                {
                    SetPrimaryMeas(m_primaryMeasurement.Measurement);
                }
                else
                {
                    SetPrimaryMeas(null);
                }
            }
        }

        private int GetSourceSettingsVersion()
        {
            // we only check version of source settings object as this
            // is the mechanism that most acquisition sources use
            // to signal changes to their data.
            int sourceSettingsVersion = -1;

            // -1 stands for no known version, which DataSettingsVersionValid treats as current. It
            // is returned when there is no control parent or no source.
            if ((m_analysisControlParent != null) && (m_dataSource != null))
            {
                sourceSettingsVersion = m_analysisControlParent.GetSourceSettingsVersion(m_dataSource.DataSource.ParentSource as IAcquisitionSourceInternal);
            }

            return sourceSettingsVersion;
        }

        public void SourceFinishedWithData()
        {
            // Releases the record set of the pending data-ready event, if there is one.
            if (m_dataReadyArgs != null)
            {
                SourceFinishedWithData(m_dataReadyArgs.RecordSetId);
            }
        }

        private void SourceFinishedWithData(int recordSetId)
        {
            // corresponding SourceBeginRecordSet is allowed to happen multiple 
            // calls to this will return without calling source
            if (m_dataSource != null)
            {
                // The source's FinishedWithData is called once per fired data-ready event, with
                // DataReadyFired guarding against repeats. DataReadyFlag and the pending args are
                // cleared even when no call is made.
                if (m_dataSource.DataReadyFired)
                {
                    m_dataSource.DataSource.FinishedWithData(m_analysis.ID, recordSetId);
                    m_dataSource.DataReadyFired = false;
                }
                DataReadyFlag = false;
            }

            m_dataReadyArgs = null;
        }

        private bool SourceBeginRecordSet()
        {
            bool startedRecordSet = false;
            // Opens a record set for the primary measurement on the live source. During
            // reanalysis, or with no primary, nothing happens.
            if (m_primaryMeasurement != null)
            {
                // we aren't using reanalysis to drive the production of data at this point so this is okay
                if (!ReanalysisActiveFlag && m_dataSource != null)
                {
                    m_dataSource.DataSource.BeginRecordSet(this.Analysis.ID, m_primaryMeasurement.MeasurementId, 1);   // 1 is for all records                    
                }
            }

            return startedRecordSet;
        }

        public void SourceMultipleAcquisitionStatus(bool lastOfRecordSet)
        {
            // Only a source with parent settings gets a status. A primary needing 4 acquisitions
            // with lastOfRecordSet false gets MultipleAcqNotFirstRecord, and with true it gets
            // MultipleAcqFirstRecord, since the next record starts a new set. One acquisition
            // gives SingleAcq, and no primary gives InActive.
            if (m_dataSource != null && m_dataSource.ParentSettings != null)
            {
                MultipleAcquisitionStatus status = MultipleAcquisitionStatus.InActive;
                {
                    if (m_primaryMeasurement != null)
                    {
                        if (m_primaryMeasurement.Measurement.NumberAcquisitionsNeeded > 1)
                        {
                            status = lastOfRecordSet ? MultipleAcquisitionStatus.MultipleAcqFirstRecord : MultipleAcquisitionStatus.MultipleAcqNotFirstRecord;
                        }
                        else
                        {
                            status = MultipleAcquisitionStatus.SingleAcq;
                        }
                    }
                }

                m_dataSource.DataSource.MultiAcqStatus.Value = status;
            }
        }

        private void SourcesEndRecordSet()
        {
            // Tells the source this analysis is done with the current record set id.
            if (m_dataSource != null)
            {
                m_dataSource.DataSource.EndRecordSet(Analysis.ID, m_dataSource.CurrentRecordSetId);
            }
        }

        private DataAnState ProcessDataRecords()
        {
            // One processing pass, always ending in Sync. The folded flags set m_fullResults,
            // which drives SetMeasComplete and the next MeasSync notice, while waitForConsumers
            // sets WaitForResultsConsumedFlag.
            bool partialResultsReturned = false;
            bool fullResultsReturned = false;
            bool waitForConsumers = true;

            bool recordSetReady, recordReady;
            GetRecordSetStatus(out recordSetReady, out recordReady);

            // Check with the analysis for the overall status
            Analysis.SystemParameters.StatusManager.SourceMultipleAcquisitions = m_primaryMeasurement != null ? (m_primaryMeasurement.Measurement.NumberAcquisitionsNeeded > 1) : false;

            // This is a hack due to the backwards compatiblity of VSA.
            // VSA's main analysis is not really different from it's child analyses.
            // Some VSA functionality relies on the fact that the child analyses should
            // only relate to the data when the primary measurement is active even when other,
            // yet inactive, measurements may be active at a record or record set level. 
            // To simplify VSA's view of calling a Measurement's ProcessRecord() or ProcessRecordSet()
            // each measurement that is to have its ProcessRecord() or ProcessRecordSet() called
            // must set activate true. The call the 
            //      "Analysis.PrimaryAnalysis"
            // is how we know about this master analysis in VSA's case.
            if (!m_analysis.PrimaryAnalysis)
            {
                // A non-primary analysis gives the primary measurement no special role: it
                // processes all activated measurements, and only when a whole record set is
                // complete.
                if (recordSetReady)
                {
                    partialResultsReturned = false;
                    fullResultsReturned = true;
                    MeasurementsProcessRecordSets(null, out partialResultsReturned, out fullResultsReturned, out waitForConsumers);
                }
                else
                {
                    partialResultsReturned = false;
                    fullResultsReturned = false;
                }
            }
            else
            {
                bool measPartialResultsReturned = false;
                bool measFullResultsReturned = false;
                bool primaryPartialResultsReturned = false;
                bool primaryFullResultsReturned = false;
                bool lastOfRecordSet = false;
                bool primaryWaitForConsumers = true;

                // A new record goes to the primary. With only a completed set, the primary's
                // stored flags from its last record stand in.
                if (recordReady)
                {
                    primaryPartialResultsReturned = false;
                    primaryFullResultsReturned = true;
                    bool primaryWaitAborted;
                    PrimaryMeasurementProcessRecord(out primaryPartialResultsReturned, out primaryFullResultsReturned, out lastOfRecordSet, out primaryWaitAborted);
                    if (primaryWaitAborted)
                    {
                        primaryWaitForConsumers = false;
                    }
                }
                else if (recordSetReady)
                {
                    if (m_primaryMeasurement != null)
                    {
                        primaryPartialResultsReturned = m_primaryMeasurement.PartialResults;
                        primaryFullResultsReturned = m_primaryMeasurement.FullResultsComplete;
                        if (m_primaryMeasurement.WaitForConsumers)
                        {
                            primaryWaitForConsumers = false;
                        }
                    }
                }

                if (recordSetReady)
                {
                    measPartialResultsReturned = false;
                    measFullResultsReturned = true;
                    bool measWaitAborted;
                    MeasurementsProcessRecordSets(m_primaryMeasurement, out measPartialResultsReturned, out measFullResultsReturned, out measWaitAborted);
                    if (measWaitAborted)
                    {
                        primaryWaitForConsumers = false;
                    }
                }

                SourceBeginRecordSet();

                if (m_primaryMeasurement != null)
                {
                    // When the primary has finished, or has no results, and needs several
                    // acquisitions, the status manager is told the multi-acquisition run ended.
                    if (m_primaryMeasurement.FullResultsComplete || m_primaryMeasurement.NoResults)
                    {
                        if (m_primaryMeasurement.Measurement.NumberAcquisitionsNeeded > 1)
                        {
                            Analysis.SystemParameters.StatusManager.SourceMultipleAcquisitionsEnd(false);
                        }
                    }
                }

                // Suppose only a record is ready and the primary returns FullResultsComplete.
                // primaryFull is true, but measFull stays false because no set was processed, so
                // full is false. With the set also complete and every other measurement full, full
                // becomes true. Without a primary, full is simply measFull.
                fullResultsReturned = m_primaryMeasurement != null ? (!primaryFullResultsReturned ? false : measFullResultsReturned) : measFullResultsReturned;
                partialResultsReturned = primaryPartialResultsReturned || measPartialResultsReturned || measFullResultsReturned;
                // primaryWaitForConsumers ends true only if nothing asked to wait. For example,
                // the primary returning FullResultsComplete without NoConsumerWait sets it false,
                // so waitForConsumers is true.
                waitForConsumers = !primaryWaitForConsumers;
            }

            // note: partialResultsRetruned == true if there are consumers
            // do not throw away new results because measurements that do not preprocess the record will clear previous
            // results

            if (ReanalysisActiveFlag)
            {
                // Reanalysis decides completeness from the selection and the source instead of
                // from the measurements' flags.
                m_fullResults = ReanalysisFullResults();
            }
            else
            {
                m_fullResults = fullResultsReturned;
            }

            SetMeasurementComplete(m_fullResults);
            // Arms MeasSync to send exactly one notice for this pass.
            m_resultsCompleteSent = false;
            WaitForResultsConsumedFlag = waitForConsumers;

            return DataAnState.Sync;
        }

        private bool ReanalysisFullResults()
        {
            // Single-record reanalysis always counts as full. Other selections count as full once
            // the source reports the reanalysis complete, and no source counts as full.
            bool fullResults = true;

            if (ReanalyseWhat == ReanalysisSelection.SingleRecord)
            {
                fullResults = true;
            }
            else if (m_dataSource != null)
            {
                fullResults = m_dataSource.ReanalysisComplete;
            }

            return fullResults;
        }

        private void GetRecordSetStatus(out bool recordSetReady, out bool recordReady)
        {
            // Live mode takes the flags from the NewRecord and RecordSetComplete bits of the
            // pending event, and both are false when there is no event. An event carrying both
            // bits gives a record and a set in the same pass.
            recordSetReady = recordReady = false;

            if (!ReanalysisActiveFlag)
            {
                if (m_dataReadyArgs != null)
                {
                    if ((m_dataReadyArgs.ReasonForEvent & SrcDataReadyEventArgs.DataReadyReason.NewRecord) != 0)
                    {
                        recordReady = true;
                    }

                    if ((m_dataReadyArgs.ReasonForEvent & SrcDataReadyEventArgs.DataReadyReason.RecordSetComplete) != 0)
                    {
                        recordSetReady = true;
                    }
                }
            }
            else
            {
                // these are only intended to give the right state not to perform anything
                // there can be multiple diskrecordsets calls after first couple of analysis state machines already handle the data
                recordSetReady = recordReady = true;
            }
        }

        private void MeasurementsProcessRecordSets(DataMeasurementInfo skipThisMeasurement, out bool partialResults, out bool fullResults, out bool waitForConsumers)
        {
            // Runs ProcessRecordSet on each activated measurement except skipThisMeasurement and
            // folds their flags. ProcessData's third output is lastOfRecordSet, so measWaitAborted
            // receives the wait-for-consumers result. waitForConsumers comes out false only when
            // no measurement asked to wait, including when none ran.
            partialResults = false;
            fullResults = true;
            waitForConsumers = true;

            bool allMeasurementsRequestFullResults = true;

            lock (m_measurements.SyncRoot)
            {
                foreach (System.Collections.DictionaryEntry entry in m_measurements)
                {
                    // An abort ends the scan at once, keeping the flags folded so far and leaving
                    // waitForConsumers true.
                    if (Aborted)
                    {
                        return;
                    }

                    DataMeasurementInfo measInfo = entry.Value as DataMeasurementInfo;

                    if (measInfo.Activated && skipThisMeasurement != measInfo)
                    {
                        bool measWaitForConsumers;
                        bool measWaitAborted;
                        ProcessData(measInfo, false, out measWaitForConsumers, out measWaitAborted);
                        if (measWaitAborted)
                        {
                            allMeasurementsRequestFullResults = false;
                        }

                        GetProcessDataResult(measInfo, ref partialResults, ref fullResults);
                    }
                }
            }

            if (allMeasurementsRequestFullResults)
            {
                waitForConsumers = false;
            }
        }

        private void PrimaryMeasurementProcessRecord(out bool partialResults, out bool fullResults, out bool lastOfRecordSet, out bool waitForConsumers)
        {
            // With an activated primary, fullResults is reset to true after processing, then
            // lowered by GetProcessDataResult if the primary still waits for full results. A
            // deactivated or missing primary only refreshes the multi-acquisition status.
            partialResults = false;
            fullResults = m_primaryMeasurement != null;
            lastOfRecordSet = true;
            waitForConsumers = true;

            if (m_primaryMeasurement != null)
            {
                if (m_primaryMeasurement.Activated)
                {
                    ProcessData(m_primaryMeasurement, true, out lastOfRecordSet, out waitForConsumers);
                    fullResults = true;
                    GetProcessDataResult(m_primaryMeasurement, ref partialResults, ref fullResults);
                    SetupPrimaryMeasurementForNextMultiAcquisition(lastOfRecordSet);
                }
                else
                {
                    SourceMultipleAcquisitionStatus(lastOfRecordSet);
                }
            }
            else
            {
                SourceMultipleAcquisitionStatus(lastOfRecordSet);
            }
        }

        private ProcessDataResult ProcessData(DataMeasurementInfo measurementInfo, bool recordOnly, out bool lastOfRecordSet, out bool waitForConsumers)
        {
            // Runs one measurement and records the outcome on its info. A null info or a missing
            // source returns ErrorEncountered without touching the info.
            ProcessDataResult result = ProcessDataResult.ErrorEncountered;
            lastOfRecordSet = true;
            waitForConsumers = true;

            if (measurementInfo == null)
            {
                return result;
            }

            if (m_dataSource == null)
            {
                return result;
            }

            bool outOfMemory = false;
            try
            {
                try
                {
                    IRecordSetCollection recordSets = GetRecordSets(measurementInfo.Measurement);

                    if (recordOnly)
                    {
                        result = measurementInfo.Measurement.ProcessRecord(m_dataSource.DataSourceInformation.SourceType
                            , m_dataSource.DataSource.InstanceNumber, recordSets, this, SingleShotFlag, out lastOfRecordSet);
                    }
                    else
                    {
                        result = measurementInfo.Measurement.ProcessRecordSet(m_dataSource.DataSourceInformation.SourceType
                            , m_dataSource.DataSource.InstanceNumber, recordSets, this);
                    }
                }
                catch (System.OutOfMemoryException)
                {
                    // Running out of memory counts as an error. A collection is forced, and a
                    // status condition is raised further down.
                    result = ProcessDataResult.ErrorEncountered;
                    outOfMemory = true;
                    GC.Collect();
                }

                // The NoConsumerWait bit is split off: when it is set, waitForConsumers is false.
                // The rest of the value is then compared as a plain result.
                waitForConsumers = (result & ProcessDataResult.NoConsumerWait) == 0;
                result &= ~ProcessDataResult.NoConsumerWait;

                // A result other than full or partial complete clears results left from an earlier
                // pass, and clears any results after running out of memory.
                if (result != ProcessDataResult.FullResultsComplete && result != ProcessDataResult.PartialResultsComplete)
                {
                    if (outOfMemory || measurementInfo.FullResultsComplete || measurementInfo.PartialResults)
                    {
                        measurementInfo.Measurement.ClearResults();
                    }
                }
            }
            catch (Exception exc)
            {
                // Any other exception is fired as a fatal error and stops the machine.
                result = ProcessDataResult.ErrorEncountered;
                Error acqError = new Error(exc, (int)LancerPIErrors.FatalError);
                acqError.Fire(null);
                StopFlag = true;
            }

            // The out-of-memory condition is set or removed on every call that gets this far, so a
            // later success removes it.
            if (outOfMemory)
            {
                measurementInfo.MeasStatusConditions.AddStatusCondition((int)LancerPIErrors.OutOfMemory);
            }
            else
            {
                measurementInfo.MeasStatusConditions.RemoveStatusCondition((int)LancerPIErrors.OutOfMemory);
            }

            // A partial result sets WaitingForFullResults and PartialResults. A full result sets
            // PartialResults and FullResultsComplete. An error sets only NoResults. Any other
            // result value leaves the flags as they were.
            if (result == ProcessDataResult.PartialResultsComplete)
            {
                measurementInfo.WaitingForFullResults = true;
                measurementInfo.PartialResults = true;
                measurementInfo.FullResultsComplete = false;
                measurementInfo.NoResults = false;
                measurementInfo.WaitForConsumers = waitForConsumers;
            }
            else if (result == ProcessDataResult.FullResultsComplete)
            {
                measurementInfo.WaitingForFullResults = false;
                measurementInfo.PartialResults = true;
                measurementInfo.FullResultsComplete = true;
                measurementInfo.NoResults = false;
                measurementInfo.WaitForConsumers = waitForConsumers;
            }
            else if (result == ProcessDataResult.ErrorEncountered) // no data was processed or error
            {
                measurementInfo.WaitingForFullResults = false;
                measurementInfo.PartialResults = false;
                measurementInfo.FullResultsComplete = false;
                measurementInfo.NoResults = true;
                measurementInfo.WaitForConsumers = true; // don't wait for anything
            }

            return result;
        }

        private void GetOverallProcessDataResult(out bool partialResultsReturned, out bool fullResultsReturned)
        {
            // Folds the stored flags of all measurements by the same rules as
            // GetProcessDataResult.
            partialResultsReturned = false;
            fullResultsReturned = true;

            lock (m_measurements.SyncRoot)
            {
                foreach (System.Collections.DictionaryEntry entry in m_measurements)
                {
                    DataMeasurementInfo measInfo = entry.Value as DataMeasurementInfo;

                    GetProcessDataResult(measInfo, ref partialResultsReturned, ref fullResultsReturned);
                }
            }
        }

        private void GetProcessDataResult(DataMeasurementInfo measInfo, ref bool partialResultsReturned, ref bool fullResultsReturned)
        {
            // Inactive measurements don't count. With three active measurements and one still
            // waiting for full results, partial becomes true and full false.
            if (!measInfo.Activated)
            {
                return;
            }

            if (measInfo.PartialResults)
            {
                partialResultsReturned = true;
            }

            if (measInfo.WaitingForFullResults)
            {
                fullResultsReturned = false;
            }
        }

        private void SetMeasurementComplete(bool fullResults)
        {
            // Only a full result marks the measurement complete; partial results leave it open.
            if (fullResults)
            {
                SetMeasComplete();
            }
        }

        private void SetupPrimaryMeasurementForNextMultiAcquisition(bool lastOfRecordSet)
        {
            // A primary needing several acquisitions is prepared for the next one between
            // SourcesBeginChangingSettings and SourcesEndChangingSettings, and the finally block
            // always ends the change. Turning the settings check on makes OnDataReady release
            // records taken with the old settings without processing them.
            if (m_primaryMeasurement != null && m_primaryMeasurement.Measurement.NumberAcquisitionsNeeded > 1 && m_dataSource != null)
            {
                if (m_analysisControlParent != null)
                {
                    m_analysisControlParent.SourcesBeginChangingSettings(true);
                }

                try
                {
                    PreparePrimaryMeasurementForNextMultiAcquisition();

                    m_dataSource.DoSettingsVersionCheck = true;

                    SourceMultipleAcquisitionStatus(lastOfRecordSet);
                }
                finally
                {
                    if (m_analysisControlParent != null)
                    {
                        m_analysisControlParent.SourcesEndChangingSettings();
                    }
                }
            }
            else
            {
                SourceMultipleAcquisitionStatus(lastOfRecordSet);
            }
        }

        protected virtual void PreparePrimaryMeasurementForNextMultiAcquisition()
        {
            // The setup runs inside an ISDB transaction, which is disposed when the setup returns
            // or throws.
            using (ISDB.BeginTransaction())
            {
                m_primaryMeasurement.Measurement.SetupForNextMultiAcquisition();
            }
        }

        protected override bool InitializeThread()
        {
            // After the base thread set-up, applies the saved priority and subscribes to
            // parameters. A failure is fired as an error, the thread is closed, and false is
            // returned.
            bool retVal = false;

            if (base.InitializeThread())
            {
                try
                {
                    SetDefaultThreadPriority();
                    ConnectIsdbNotify();
                    retVal = true;
                }
                catch (Exception exc)
                {
                    new Error(exc, (int)LancerPIErrors.FatalError).Fire(Analysis.ID);
                    CloseAnalysisThread();
                }
            }

            return retVal;
        }

        protected override void CloseAnalysisThread()
        {
            base.CloseAnalysisThread();
            DisconnectIsdbNotify();
        }

        private void ConnectIsdbNotify()
        {
            // Results consumption, suspend and replay speed changes arrive through these
            // subscriptions. Replay speed is followed only when the system parameters implement
            // IReAnalyze, and RegisterForNotifies comes last.
            m_analysisIsdbNotify.Add(m_resultsParameter, "ResultsConsumed", new EventHandler(OnResultsConsumed), false);
            m_analysisIsdbNotify.Add(m_suspendParameter, new EventHandler(OnSuspend), false);

            m_reanalysis = Analysis.SystemParameters as IReAnalyze;
            if (m_reanalysis != null)
            {
                m_analysisIsdbNotify.Add(m_reanalysis.ReplaySpeed, new EventHandler(OnReplaySpeedChanged), true);
            }

            m_isdb.RegisterForNotifies();
        }

        private void DisconnectIsdbNotify()
        {
            // Drops the subscriptions, then unregisters from the database notifications.
            m_analysisIsdbNotify.Dispose();
            ISDB.UnregisterForNotifies();
        }

        private void RemoveMeasurements()
        {
            // The values are copied first because OnRemoveMeasurement changes m_measurements,
            // which would break an enumeration running over it.
            DataMeasurementInfo[] measurements = new DataMeasurementInfo[m_measurements.Values.Count];
            m_measurements.Values.CopyTo(measurements, 0);

            foreach (DataMeasurementInfo info in measurements)
            {
                OnRemoveMeasurement(info.Measurement);
            }
        }

        //////////
        // Thread Exit Event Method
        //////////

        private void Exit()
        {
            // The exit notice and one last state machine run happen before the thread exits.
            OnExitNotify();
            RunStateMachine();

            ExitThread();
        }

        private void BoostThreadPriority()
        {
            // Raises the running thread to Normal without changing m_threadPriority, so
            // ResetThreadPriority can return to the saved level.
            if (Disposed || !Init)
            {
                return;
            }

            if (StateMachineThread != null && StateMachineThread.Priority != s_higherThreadPriority)
            {
                StateMachineThread.Priority = s_higherThreadPriority;
            }
        }

        private void ResetThreadPriority()
        {
            // Restores the saved level, skipping the assignment when it already matches.
            if (Disposed)
            {
                return;
            }

            if (StateMachineThread.Priority != m_threadPriority)
            {
                StateMachineThread.Priority = m_threadPriority;
            }
        }

        private void SetThreadPriority(ThreadPriority priority)
        {
            // Saves the level and applies it if the thread exists. Before then only the saved
            // value changes, and InitializeThread applies it through SetDefaultThreadPriority.
            if (StateMachineThread != null)
            {
                if (StateMachineThread.Priority != priority || m_threadPriority != priority)
                {
                    m_threadPriority = priority;
                    StateMachineThread.Priority = priority;
                }
            }
            else
            {
                m_threadPriority = priority;
                // state machine thread doesn't exist yet so can't set priority
            }
        }

        private void SetDefaultThreadPriority()
        {
            SetThreadPriority(m_threadPriority);
        }

        public override bool RunnableFlag
        {
            get
            {
                bool sourceRunning = m_dataSource != null && m_dataSource.ParentAcqSource != null;
                // The machine can run only with at least one measurement and an active connected
                // source, and then the base value decides.
                if (m_measurements.Count == 0 || m_dataSource == null || !m_dataSource.Active)
                {
                    return false;
                }
                return base.RunnableFlag;
            }
            set
            {
                base.RunnableFlag = value;
            }
        }

        #region Generic Helper Methods

        private bool DataSettingsVersionValid(int currentSettingsVersion, int dataSettingsVersion)
        {
            // A current version of -1 accepts anything; otherwise data older than the current
            // version does not match. With checking off, such data is accepted as well. With
            // current 5 and checking on, data 4 gives false, while 5 or 6 give true.
            bool isCurrent = (currentSettingsVersion == -1) || !(dataSettingsVersion < currentSettingsVersion);
            return (m_dataSource != null) ? (!m_dataSource.DoSettingsVersionCheck || isCurrent) : isCurrent;
        }

        private bool IsDataCurrent()
        {
            // Uses the pending event's version, so it is called only while DataReadyFlag shows
            // pending data.
            return DataSettingsVersionValid(GetSourceSettingsVersion(), m_dataReadyArgs.SettingsVersion);
        }
        #endregion Generic Helper Methods

        #region Producer Methods

        private void ProducerHasExited()
        {
            // On exit, the consumers see the producer both stopped and unavailable.
            if (ResultsConsumedParameter != null)
            {
                ResultsConsumedParameter.ProducerHasStopped(true);
                ResultsConsumedParameter.ProducerAvailable = false;
            }
        }

        /// <summary>
        /// ProducerHasStopped method in DataStateMachine.
        /// </summary>
        /// <param name="stopped">If true, we can't wait for the consumer to change them, as they cant</param>
        private void ProducerHasStopped(bool stopped, bool force)
        {
            if (ResultsConsumedParameter != null)
            {
                // stopped=true reports stopped only when forced, in single shot, or while the
                // control is not running; otherwise nothing is sent. stopped=false always reports
                // running.
                if (stopped)
                {
                    if (force ||        // if caller wants it forced then do it regardless
                        SingleShotFlag ||  // for meas stop and single we force since we need to focus the analysis to remain available so and the consumer won't change this
                        !ControlRunFlag)    // if we aren't (the control is not) running then stopped analysis lets consumer change stopped changes
                    {
                        ResultsConsumedParameter.ProducerHasStopped(true);
                    }
                }

                if (!stopped)
                {
                    ResultsConsumedParameter.ProducerHasStopped(false);
                }
            }
        }

        private void ProducerAvailableUpdate()
        {
            // The producer is available only with at least one measurement and an active source.
            // For example, two measurements with an inactive source give false.
            if (ResultsConsumedParameter != null)
            {
                bool prev = ResultsConsumedParameter.ProducerAvailable;
                int measNum = m_measurements.Count;
                bool dataSourceActive = (m_dataSource != null) && m_dataSource.Active;
                bool prodAvail = measNum <= 0 ? false : dataSourceActive;
                ResultsConsumedParameter.ProducerAvailable = prodAvail;
            }
        }

        #endregion Producer Methods

        #region Source Methods

        private void OnSourceDataReady(object sender, EventArgs e)
        {
            // BlindInvoke moves the handling from whichever thread raised the event onto the state
            // machine thread.
            BlindInvoke(m_srcDataReadyDelegate, new object[] { sender, e });
        }

        private void OnDataReady(object sender, EventArgs e)
        {
            var args = e as SrcDataReadyEventArgs;

            // Ignores events from any other source. Accepted data has a valid settings version and
            // arrives while the machine is not stopped. It becomes the pending event and wakes the
            // state machine.
            if (args == null || args.DataSource == null)
            {
                return;
            }

            if (args == null || m_dataSource == null || args.DataSource != m_dataSource.DataSource)
            {
                return;
            }

            var sourceSettingsVersion = GetSourceSettingsVersion();

            var hasStopped = Stopped;
            if (DataSettingsVersionValid(sourceSettingsVersion, args.SettingsVersion) && !hasStopped)
            {
                // Fresh data has arrived, so checks stay off until the next multi-acquisition or
                // leaving Stopped turns them on again.
                m_dataSource.DoSettingsVersionCheck = false;

                if ((args.ReasonForEvent & SrcDataReadyEventArgs.DataReadyReason.NewRecord) != 0 ||
                    (args.ReasonForEvent & SrcDataReadyEventArgs.DataReadyReason.RecordSetComplete) != 0)
                {
                    // Either reason leaves a record set that must later be released through
                    // FinishedWithData.
                    m_dataSource.DataReadyFired = true;
                }

                if ((args.ReasonForEvent & SrcDataReadyEventArgs.DataReadyReason.NewRecord) != 0)
                {
                    m_dataSource.SetCurrentInformation(args.RecordSetId, args.RecordId);
                }

                m_dataReadyArgs = args;

                OnDataReadyNotify();
                RunStateMachine();
            }
            else if ((args.ReasonForEvent & SrcDataReadyEventArgs.DataReadyReason.NewRecord) != 0)
            {
                // A new record that fails the version check, or arrives while stopped, is marked
                // fired and released at once, so the source gets its FinishedWithData without
                // processing.
                m_dataSource.DataReadyFired = true;
                SourceFinishedWithData(args.RecordSetId);
            }
        }

        private void OnSourceActiveChanged(object sender, EventArgs e)
        {
            BlindInvoke(m_srcActiveChangedDelegate, new object[] { sender, e });
        }

        private void OnActiveChanged(object sender, EventArgs e)
        {
            OnActiveChanged();
        }

        private void OnParentSourceRunStarted(object sender, EventArgs e)
        {
            // Hands the parent run notice to the state machine thread, then asks for a rerun so
            // RunnableFlag is checked again.
            BlindInvoke(m_parentRun, null);
            ScheduleRerunStateMachine();
        }

        private void OnParentSourceRun()
        {
        }

        private void OnParentSourceRunStopped(object sender, EventArgs e)
        {
            BlindInvoke(m_parentStop, null);
            ScheduleRerunStateMachine();
        }

        private void OnParentSourceStopped()
        {
            // The parent source stopped, so pending data is dropped without calling
            // FinishedWithData.
            if (m_dataSource != null)
            {
                m_dataSource.DataReadyFired = false;
            }

            DataReadyFlag = false;
        }

        #endregion Source Methods

        #region Public properties

        private bool Aborted
        {
            get
            {
                // Backed by an int read and written through ThreadSafeGet and ThreadSafeSet. Other
                // threads set it while the state machine thread reads it.
                return ThreadSafeGet(ref m_aborted);
            }
            set
            {
                // value means to abort
                if (value && !RunningFlag)
                {
                    // not running anyway, and not worth the hassle trying to abort as we might mess up transition
                    // waiting signally for measurement thread to exit
                    return;
                }

                // A request to abort while not running is dropped. Clearing the flag always goes
                // through.
                ThreadSafeSet(ref m_aborted, value);
            }
        }
        #endregion

        private void DelayReanalysis()
        {
            // Only AllOfSelected pauses, so single-record reanalysis does not. The thread handles
            // nothing else during the sleep, which lasts up to 1000 ms.
            if(ReanalyseWhat == ReanalysisSelection.AllOfSelected)
            {
                System.Threading.Thread.Sleep(m_replayDelay);
            }
        }
    }
}
