using System;
using System.Threading;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class AcquisitionSourceStateMachine : ThreadStateMachine
    {
        #region Member variables
        /// <summary>
        /// Backing field for CurState; StateTableEntry uses the enum's numeric value to pick a row
        /// of m_stateTbl.
        /// </summary>
        private AcquisitionSourceState m_curState;
        private AcquisitionSourceState m_prevState;
        /// <summary>
        /// Indexed by the AcquisitionSourceState numeric value, so row 5 belongs to Run and row 6
        /// to WaitForDataSources.
        /// </summary>
        private StateTbl[] m_stateTbl;
        private IActionPerformer m_actionPerformer;
        private DataSourceMachinesInfoList m_dataSourceMachines;
        private IntIntDelegate m_dataSourceMachineStoppedDelegate;
        /// <summary>
        /// The stop kind last broadcast while in WaitForDataSources. OnWhileWaitForDataSourcesState
        /// compares against it to decide whether to send a stronger stop, and leaving that state
        /// resets it to Invalid.
        /// </summary>
        private DataSourceStateMachine.StopWhen m_dataSourceStateMachineLatestStopSent;
        /// <summary>
        /// One AutoResetEvent for each blocking SuspendAll caller; DequeueWaitingForSuspend sets
        /// them all once the machine is suspended in Stopped.
        /// </summary>
        private List<AutoResetEvent> m_waitingForSuspendEvents;
        private bool m_initiallySuspended;
        /// <summary>
        /// Set when a resume arrived while stopped. The next SendRunToDataSourceStateMachines
        /// flushes m_pendingResumeReasons to the data sources before sending run.
        /// </summary>
        private bool m_needToSendResume;
        /// <summary>
        /// Active suspend reasons, with no duplicates (AddSuspendReason checks Contains). Every
        /// access locks the list itself.
        /// </summary>
        private List<int> m_suspendReasons;
        /// <summary>
        /// Reasons accepted by SuspendAll that have not yet reached the data sources.
        /// DoPendingSuspends drains them in one batch and marks the machine Suspended.
        /// </summary>
        private List<int> m_pendingSuspendReasons;
        private List<int> m_pendingResumeReasons;
        private int m_settingsVersion;
        /// <summary>
        /// Incremented before every run broadcast and passed to each data source. MachineStopped
        /// only accepts stop reports that carry the current value.
        /// </summary>
        private int m_stopMessageId;
        private bool m_running;
        private bool m_abort;
        private bool m_settingsChange;
        private bool m_suspendSources;
        private bool m_resumeSources;
        private bool m_suspended;
        private bool m_syncDataMachines;
        private bool m_syncDataMachinesChanged;
        private bool m_enableAction;
        private bool m_enableActionChanged;
        private BoolBoolDelegate m_runStopDelegate;
        private VoidDelegate m_suspendDelegate;
        private VoidDelegate m_resumeDelegate;
        private VoidDelegate m_settingsChangedDelegate;
        private VoidDelegate m_actionCompleteDelegate;
        private EventHandler m_actionPerformEnabledChanged;
        #endregion

        #region Events
        public event EventHandler Stopped;
        #endregion

        #region DataSourceMachine management and notification
        public void AddDataMachine(DataSourceStateMachine machine)
        {
            // Duplicates are ignored by the list, and a new entry starts out marked Stopped.
            m_dataSourceMachines.AddMachine(machine);
        }

        public void RemoveDataMachine(DataSourceStateMachine machine)
        {
            // The machine is disposed before its entry is removed, so it is no longer usable once
            // this returns, even if it was never in the list.
            machine.Dispose();
            m_dataSourceMachines.RemoveMachine(machine);
        }

        internal void SendDataSourceMachineStoppedMessage(int machineId, int stopMessageId)
        {
            // Routes through BlindInvoke to OnDataSourceMachineStopped. That delegate is bound in
            // MeasInit, as are the others used by the Send methods below.
            BlindInvoke(m_dataSourceMachineStoppedDelegate, new object[] { machineId, stopMessageId });
        }
        #endregion

        #region Overridden messages
        public void SendRunMessage(bool run, bool abortOnStop)
        {
            // Hands run and abort to OnRunStopNotify, which only acts when the request changes
            // Running or changes Abort while stopping.
            BlindInvoke(m_runStopDelegate, new object[] { run, abortOnStop });
        }

        private void SendSuspendMessage(bool blocking)
        {
            // Blocking callers wait on their own event, which is queued before the suspend is
            // posted so that the Stopped pass that sets it cannot run before the event exists.
            AutoResetEvent ev = null;

            if (blocking)
            {
                ev = EnqueueWaitingForSuspend();
            }

            BlindInvoke(m_suspendDelegate, null);

            if (blocking)
            {
                // Returns once OnWhileStoppedState sees Suspended and calls
                // DequeueWaitingForSuspend; the caller then closes its own event, which the list
                // has already dropped.
                ev.WaitOne();
                ev.Close();
            }
        }

        private void SendResumeMessage()
        {
            BlindInvoke(m_resumeDelegate, null);
        }

        protected void SendSettingsChangedMessage()
        {
            BlindInvoke(m_settingsChangedDelegate, null);
        }

        public void SendActionCompleteMessage()
        {
            BlindInvoke(m_actionCompleteDelegate, null);
        }

        public override string Name { get { return "AcqSrc"; } }

        protected override AnState NextInitState()
        {
            // Once initialization has completed, the init step resumes at Stopped instead of going
            // through Init again.
            if (InitializationCompleteFlag)
                return (AnState)AcquisitionSourceState.Stopped; //last state
            else
                return (AnState)AcquisitionSourceState.Init;
        }

        public override AnState CurState
        {
            get { return (AnState)m_curState; }
            set { m_curState = (AcquisitionSourceState)value; }
        }

        public override AnState PrevState
        {
            get { return (AnState)m_prevState; }
            set { m_prevState = (AcquisitionSourceState)value; }
        }

        protected override StateTbl StateTableEntry(AnState state)
        {
            // Relies on the enum values 0 to 6 lining up with the rows of m_stateTbl; any state
            // value outside the table throws.
            return m_stateTbl[(int)state];
        }

        public override string CurStateName
        {
            get { return m_curState.ToString(); }
        }

        public override string PrevStateName
        {
            get { return m_prevState.ToString(); }
        }

        public override bool IsWaitState(AnState state)
        {
            switch ((AcquisitionSourceState)state)
            {
                // Init is a wait state only until initialization completes; after that it is
                // passed through without waiting.
                case AcquisitionSourceState.Init:
                    if (InitializationCompleteFlag)
                        return false;
                    else
                        return true;
                // Stopped, Run and WaitForDataSources wait for the next RunStateMachine call or
                // message. SetupHardware, Exit and None do not wait.
                case AcquisitionSourceState.Stopped:
                case AcquisitionSourceState.Run:
                case AcquisitionSourceState.WaitForDataSources:
                    return true;
                default:
                    return false;
            }
        }
        #endregion

        #region Suspend/resume actions
        /// <summary>
        /// Example: a blocking reason A arrives when nothing is suspended. A is added, placed in
        /// the pending list and posted, and the caller waits. If reason B arrives while that caller
        /// still waits and A is still pending, B joins the pending list. If the pending list has
        /// already been drained, or the machine is already Suspended, B goes directly to the data
        /// sources. ShouldSuspend returning false drops the reason entirely.
        /// </summary>
        public void SuspendAll(int suspendReason, bool blocking)
        {
            if (ShouldSuspend(suspendReason) == true)
            {
                // This is read before the reason is added. While a blocking suspend is still
                // waiting to be handled, a new reason joins the pending list if it has not been
                // taken yet, or else goes directly to the data sources.
                bool suspendDataSourceMachines = AnyWaitingForSuspend;
                bool suspendReasonAdded = AddSuspendReason(suspendReason);

                // This branch is taken whenever the machine is not yet Suspended and no blocking
                // caller is waiting, even when the reason was already held.
                if (Suspended == false && suspendDataSourceMachines == false && AnySuspendReasons == true)
                {
                    // Only do this once, when the first suspend reason is received.
                    lock(m_pendingSuspendReasons)
                    {
                        m_pendingSuspendReasons.Add(suspendReason);
                    }
                    SendSuspendMessage(blocking);
                }
                else if (suspendReasonAdded == true)
                {
                    bool queued = false;
                    if (suspendDataSourceMachines == true)
                    {
                        lock (m_pendingSuspendReasons)
                        {
                            if (m_pendingSuspendReasons.Count > 0)
                            {
                                m_pendingSuspendReasons.Add(suspendReason);
                                queued = true;
                            }
                        }
                    }
                    // Pass along for all but the first suspend reason received.
                    if (queued == false)
                        m_dataSourceMachines.SendSuspend(suspendReason);
                }
            }
        }

        public virtual void ResumeAll(int suspendReason)
        {
            // The result is true only if the reason was actually held, so resuming a reason that
            // was never added sends nothing in the else branch.
            bool resumeDataSourceMachines = RemoveSuspendReason(suspendReason);

            // Only do this when there are no more suspend reasons
            if (Suspended == true && AnySuspendReasons == false)
            {
                lock (m_pendingResumeReasons)
                {
                    m_pendingResumeReasons.Add(suspendReason);
                }
                SendResumeMessage();
            }
            else if (resumeDataSourceMachines == true)
            {
                m_dataSourceMachines.SendResume(suspendReason);
            }
        }

        // Public decrimental for situations where suspend reason shouldn't suspend acquisition.
        public virtual void RemoveSuspendReasonAll(int suspendReason)
        {
            // Drops the reason from the set without notifying the data sources or the state
            // machine. As a result, a later ResumeAll for the same reason does nothing.
            RemoveSuspendReason(suspendReason);
        }

        protected virtual bool ShouldSuspend(int suspendReason)
        {
            // The default accepts every reason. An override that returns false makes SuspendAll
            // ignore that reason without touching the set or the data sources.
            return true;
        }
        #endregion

        #region State machine handlers
        protected override void MeasOnEnterState(AnState enteringState, AnState prevState)
        {
            // The base handling runs first; entering Exit then disposes every data-source machine.
            base.MeasOnEnterState(enteringState, prevState);
            if (enteringState == (AnState)AcquisitionSourceState.Exit)
                SendExitToDataSourceMachines();
        }

        protected override void MeasExit()
        {
            // Data sources are disposed and the list is emptied before the base exit handling
            // runs.
            DisposeDataSourceMachines();
            m_dataSourceMachines.Clear();
            base.MeasExit();
        }

        /// <summary>
        /// An empty override, so calls to Trace on this machine produce no output.
        /// </summary>
        protected override void Trace(string msg) { }
        #endregion

        #region State actions etc.
        protected override AnState MeasInit()
        {
            base.MeasInit();

            // Every delegate that the Send methods and the ActionPerformer setter depend on is
            // bound here, so those calls rely on MeasInit having run.
            m_dataSourceMachineStoppedDelegate = OnDataSourceMachineStopped;
            m_runStopDelegate = OnRunStopNotify;
            m_suspendDelegate = OnSuspendDataSources;
            m_resumeDelegate = OnResumeDataSources;
            m_settingsChangedDelegate = OnSettingsChangedNotify;
            m_actionCompleteDelegate = OnActionComplete;
            m_actionPerformEnabledChanged = OnActionPerformerDisabled;

            // After setup, the machine starts in Stopped.
            return (AnState)AcquisitionSourceState.Stopped;
        }

        protected virtual void MeasStopped()
        {
            // Each data source is told that the acquisition source stopped only while not running.
            // SendAcqSourceStopped sends this once per machine until the next Run entry resets the
            // flag.
            if (Running == false)
            {
                m_dataSourceMachines.SendAcqSourceStopped();
            }
        }

        protected virtual AcquisitionSourceState MeasSetupHardware()
        {
            // The default goes straight on to Run. An override can return another state, which
            // OnWhileSetupHardwareState passes on unchanged.
            return AcquisitionSourceState.Run;
        }

        protected virtual void MeasRun()
        {
        }

        protected virtual void MeasWaitForDataSources()
        {
        }

        protected virtual AcquisitionSourceState _MeasStopped()
        {
            MeasStopped();
            return AcquisitionSourceState.Stopped;
        }

        protected virtual AcquisitionSourceState _MeasSetupHardware()
        {
            return MeasSetupHardware();
        }

        protected virtual AcquisitionSourceState _MeasRun()
        {
            // The Run state's while step always reports Run itself, so leaving Run is decided only
            // by NextRunState.
            MeasRun();
            return AcquisitionSourceState.Run;
        }

        protected virtual AcquisitionSourceState _MeasWaitForDataSources()
        {
            MeasWaitForDataSources();
            return AcquisitionSourceState.WaitForDataSources;
        }
        #endregion

        #region Action handlers passed to state machine
        protected void OnRunStopNotify(bool run, bool abort)
        {
            // Example: while running, a stop request with abortOnStop true sets Running false and
            // Abort true. A second stop request with abortOnStop false then differs only in abort
            // and sets Abort false.
            if (run != Running || (run == false && abort != Abort))
            {
                Running = run;
                if (true == run)
                {
                    // Starting sets Abort; OnExitStoppedState clears it as the machine leaves
                    // Stopped for SetupHardware.
                    Abort = true;
                }
                else
                {
                    Abort = abort;
                }
                RunStateMachine();
            }
        }

        protected void OnSettingsChangedNotify()
        {
            SettingsChanged = true;
            // Abort is set, but ShouldStopWhen only turns it into an abort stop when Running is
            // false, so a settings change while running stops the data sources normally and the
            // machine restarts through SetupHardware.
            Abort = true;
            RunStateMachine(); // do not allow this state machine to idle
        }

        protected void OnSuspendDataSources()
        {
            // The Run state leaves for WaitForDataSources, where DoPendingSuspends moves the
            // pending reasons to the data sources before everything reaches Stopped.
            SuspendDataSources = true;
            Abort = true;
            RunStateMachine();
        }

        protected void OnResumeDataSources()
        {
            // Consumed once by OnWhileStoppedState, which clears the flag on every pass.
            ResumeDataSources = true;
            RunStateMachine();
        }

        protected void OnSyncDataMachines(bool syncThem)
        {
            // Only an actual change sets the changed flag and forces a restart. The new value
            // reaches the data sources in SendRunToDataSourceStateMachines on the next Run entry.
            if (syncThem != SyncDataMachines)
            {
                SyncDataMachines = syncThem;
                SyncDataMachinesChanged = true;
                ImpersonateSettingsChangeNotify();
            }
        }

        protected void OnEnableActions(bool enable)
        {
            // Same pattern as OnSyncDataMachines: the change forces a restart, and EnableAction is
            // forwarded on the next Run entry.
            if (enable != EnableAction)
            {
                EnableAction = enable;
                EnableActionChanged = true;
                ImpersonateSettingsChangeNotify();
            }
        }

        protected void OnDataSourceMachineStopped(int dataMachineIndex, int stopMessageId)
        {
            // Reports that carry an older stop message id leave the machine marked as running.
            // Running the state machine afterwards lets WaitForDataSources re-check whether all
            // sources have stopped.
            m_dataSourceMachines.MachineStopped(dataMachineIndex, stopMessageId, m_stopMessageId);
            RunStateMachine();
        }

        protected virtual void OnActionComplete()
        {
            // Forwards the completion to every data source machine under the list lock.
            m_dataSourceMachines.SendActionComplete();
        }
        #endregion

        #region State variables
        protected bool Running
        {
            get { return m_running; }
            set { m_running = value; }
        }

        protected bool Abort
        {
            get { return m_abort; }
            set { m_abort = value; }
        }

        protected bool SettingsChanged
        {
            get { return m_settingsChange; }
            set { m_settingsChange = value; }
        }

        protected bool SuspendDataSources
        {
            get { return m_suspendSources; }
            set { m_suspendSources = value; }
        }

        // ResumeDataSources is a confusing name.  It is intentional to distinguish from Suspended, which indicates that the
        // machine is fully suspended (SuspendAll() is called).  ResumeDataSources (evaluated in OnWhileStoppedState()) 
        // means that DataSourceMachines are recovering from a specific suspend reason, though might still be suspended
        // with other reasons.
        protected bool ResumeDataSources
        {
            get { return m_resumeSources; }
            set { m_resumeSources = value; }
        }

        public virtual bool Suspended
        {
            get { return m_suspended; }
            set { m_suspended = value; }
        }

        protected bool SyncDataMachines
        {
            get { return m_syncDataMachines; }
            set { m_syncDataMachines = value; }
        }

        protected bool SyncDataMachinesChanged
        {
            get { return m_syncDataMachinesChanged; }
            set { m_syncDataMachinesChanged = value; }
        }

        protected bool EnableAction
        {
            get { return m_enableAction; }
            set { m_enableAction = value; }
        }

        protected bool EnableActionChanged
        {
            get { return m_enableActionChanged; }
            set { m_enableActionChanged = value; }
        }

        // This just enqueues so it doesn't have to add itself to the state machine's loop
        // state machine can access the queue for enqueued requests outside the i/o loop
        protected AutoResetEvent EnqueueWaitingForSuspend()
        {
            // Each blocking caller gets its own unset event, so a single Set releases exactly that
            // caller.
            AutoResetEvent ev;

            lock (m_waitingForSuspendEvents)
            {
                ev = new AutoResetEvent(false);
                m_waitingForSuspendEvents.Add(ev);
            }

            return ev;
        }

        protected void DequeueWaitingForSuspend()
        {
            // Releases every blocking SuspendAll caller at once and empties the list; each caller
            // then closes its own event.
            lock (m_waitingForSuspendEvents)
            {
                if (m_waitingForSuspendEvents.Count > 0)
                {
                    for (int i = 0; i < m_waitingForSuspendEvents.Count; ++i)
                    {
                        m_waitingForSuspendEvents[i].Set();
                    }
                    m_waitingForSuspendEvents.Clear();
                }
            }
        }

        protected bool AnyWaitingForSuspend
        {
            get
            {
                bool any;
                lock(m_waitingForSuspendEvents)
                {
                    any = m_waitingForSuspendEvents.Count > 0;
                }
                return any;
            }
        }

        /// <summary>
        /// Holds the last non-negative value returned by SetupHardware and is left unchanged when
        /// SetupHardware returns a negative number.
        /// </summary>
        public int HardwareSettingsVersion { get { return m_settingsVersion; } }

        #endregion

        #region State handling methods
        protected override void OnExitInitState(AnState nextState)
        {
            base.OnExitInitState(nextState);
            // An initially suspended machine leaves Init with Suspended set, so NextStoppedState
            // holds it in Stopped until resumed.
            if (m_initiallySuspended)
                Suspended = true;
        }
        #region Stopped state
        private AnState OnEnterStoppedState(AnState prevState)
        {
            if (Running == false) // having this logic allows us to stop 1 frame early (at the last valid trace point), but doesn't have to be
            {
                m_dataSourceMachines.SendAcqSourceStopped();
            }
            // Calls the base handler directly, which skips this class's Exit check; that check
            // only matters when entering Exit.
            base.MeasOnEnterState((AnState)AcquisitionSourceState.Stopped, prevState);
            return (AnState)AcquisitionSourceState.Stopped;
        }

        private AnState OnWhileStoppedState()
        {
            // A suspend posted while stopped is handed to the data sources here, which sets
            // Suspended before the waiters are released below.
            DoPendingSuspends();

            if (Suspended == true)
            {
                DequeueWaitingForSuspend(); // unblocks us if we need to be blocked
            }

            // if we are resuming from a specific reason, but still suspended for other reasons, we want
            // to flag to send a resume to the data sources (when we wait for them), though want to be stopped
            // (so we don't change settings/configuration/hardware and so that other reasons can be added).
            if (ResumeDataSources == true)
            {
                Suspended = false; // This ensures it stops here on the next pass
                m_needToSendResume = true;
            }
            ResumeDataSources = false;

            // Runs MeasStopped, which sends the stopped notice to each data source that has not
            // had it since the last Run entry.
            _MeasStopped();
            return NextStoppedState();
        }

        private void OnExitStoppedState(AnState nextState)
        {
            Abort = false; // Reset abort flag here so we don't have to reset it in the data machines (probably not needed now)
            MeasOnExitState((AnState)AcquisitionSourceState.Stopped, nextState);
        }

        private AnState NextStoppedState()
        {
            // Exit takes priority. Starting needs both Running and not Suspended, so a suspended
            // machine stays in Stopped even when run is requested.
            if (ExitRcvFlag == true)
                return (AnState)AcquisitionSourceState.Exit;
            else if (Suspended == false && Running == true)
                return (AnState)AcquisitionSourceState.SetupHardware;
            else
                return (AnState)AcquisitionSourceState.Stopped;
        }
        #endregion

        #region Setup Hardware state
        private AnState OnEnterSetupHardwareState(AnState prevState)
        {
            // Cleared before the hardware is set up, so a settings change that arrives during
            // setup sets it again and NextRunState sends the machine round once more.
            SettingsChanged = false; // Set in OnSettingsChangedNotify

            // Setup to let setup the hardware (and calling _MeasSetupHardware will allow for expansion).
            MeasOnEnterState((AnState)AcquisitionSourceState.SetupHardware, prevState);

            // The default returns -1, which leaves HardwareSettingsVersion unchanged. For example,
            // a return of 7 becomes the new version.
            int newHardwareVersion = SetupHardware();

            // Update our settings version to match the hardware's updated version
            if (newHardwareVersion >= 0)
            {
                m_settingsVersion = newHardwareVersion;
            }

            return (AnState)AcquisitionSourceState.SetupHardware;
        }

        private AnState OnWhileSetupHardwareState()
        {
            AcquisitionSourceState state = _MeasSetupHardware();

            // Both the default Run result and an explicit SetupHardware result lead to Run; any
            // other returned state is passed on as is.
            if (state == AcquisitionSourceState.SetupHardware)
            {
                return NextSetupHardwareState();
            }

            return (AnState)state;
        }

        private void OnExitSetupHardwareState(AnState nextState)
        {
            MeasOnExitState((AnState)AcquisitionSourceState.SetupHardware, nextState);
        }

        private AnState NextSetupHardwareState()
        {
            return (AnState)AcquisitionSourceState.Run;
        }
        #endregion

        #region Run state
        private AnState OnEnterRunState(AnState prevState)
        {
            // The run broadcast goes first. The stop-notified flags are reset afterwards so that
            // the next Stopped entry tells every data source again.
            SendRunToDataSourceStateMachines();
            m_dataSourceMachines.ResetAcqSrcRunStop();

            MeasOnEnterState((AnState)AcquisitionSourceState.Run, prevState);

            return (AnState)AcquisitionSourceState.Run;
        }

        private AnState OnWhileRunState()
        {
            AcquisitionSourceState state = _MeasRun();

            if (state == AcquisitionSourceState.Run)
                return NextRunState();
            else
                return (AnState)state; //return the exception state
        }

        private void OnExitRunState(AnState nextState)
        {
            MeasOnExitState((AnState)AcquisitionSourceState.Run, nextState);
        }

        private AnState NextRunState()
        {
            // Any of a settings change, a pending suspend, a stop request or an exit ends the run,
            // and all of them first wait for the data sources to stop.
            if (SettingsChanged == true || SuspendDataSources == true || Running == false || ExitRcvFlag == true)
                return (AnState)AcquisitionSourceState.WaitForDataSources;
            else
                return (AnState)AcquisitionSourceState.Run;
        }
        #endregion

        #region Wait for data sources state
        private AnState OnEnterWaitForDataSourcesState(AnState prevState)
        {
            // Passing along ExitRcvFlag and Abort here as abort in case exit wasn't received by state machines yet.
            // This does not take SettingsChanged into account as restarting is handled differently than just stopping.

            m_dataSourceStateMachineLatestStopSent = ShouldStopWhen();
            m_dataSourceMachines.SendStop(m_dataSourceStateMachineLatestStopSent);

            MeasOnEnterState((AnState)AcquisitionSourceState.WaitForDataSources, prevState);

            return (AnState)AcquisitionSourceState.WaitForDataSources;
        }

        private AnState OnWhileWaitForDataSourcesState()
        {
            AcquisitionSourceState state = _MeasWaitForDataSources();

            // Pending suspend reasons are handed over while waiting, so the machine arrives in
            // Stopped already Suspended.
            DoPendingSuspends();

            // SettingsChanged is no longer needed at this point as it's still instructed to stop data machines.
            // Whatever changed will be applied next time the acqSrc runs.
            DataSourceStateMachine.StopWhen moreAppropriateStopWhen;
            // Recomputes the stop kind from the current flags. If IsUpgradedStop judges it
            // stronger than the last one sent (for example, an exit arriving after a normal stop
            // was sent), the stronger stop is broadcast again.
            if (NeedToUpgradeStop(out moreAppropriateStopWhen) == true)
            {
                m_dataSourceStateMachineLatestStopSent = moreAppropriateStopWhen;
                SendStopToDataSourceStateMachines(m_dataSourceStateMachineLatestStopSent);
            }

            if (state == AcquisitionSourceState.WaitForDataSources)
                return NextWaitForDataSourcesState();
            else
                return (AnState)state; // return the exception state
        }

        private void OnExitWaitForDataSourcesState(AnState nextState)
        {
            // Resetting to Invalid means the next WaitForDataSources entry compares against a
            // fresh stop kind.
            m_dataSourceStateMachineLatestStopSent = DataSourceStateMachine.StopWhen.Invalid;
            MeasOnExitState((AnState)AcquisitionSourceState.WaitForDataSources, nextState);
        }

        private AnState NextWaitForDataSourcesState()
        {
            // True when the list is empty, and true at once after an exit is received, whatever
            // the machines report.
            bool allMachinesStopped = AllDataSourceStateMachinesStopped();

            if (allMachinesStopped == true)
                return (AnState)AcquisitionSourceState.Stopped;
            else
                return (AnState)AcquisitionSourceState.WaitForDataSources; // Keep waiting.
        }

        // Returns whether to stop normally, exit or abort machines
        private DataSourceStateMachine.StopWhen ShouldStopWhen()
        {
            // Priority is Exit, then Abort (only when not running), then Normally. For example,
            // Abort set by a settings change while Running is still true yields Normally.
            if (ExitRcvFlag == true)
                return DataSourceStateMachine.StopWhen.Exit;
            else if (Abort == true && Running == false)
                return DataSourceStateMachine.StopWhen.Abort;
            else
                return DataSourceStateMachine.StopWhen.Normally;
        }

        private bool NeedToUpgradeStop(out DataSourceStateMachine.StopWhen upgradedStop)
        {
            upgradedStop = ShouldStopWhen();
            // Only the computed kind is written out; the caller decides whether to store and send
            // it.
            return DataSourceStateMachine.IsUpgradedStop(upgradedStop, m_dataSourceStateMachineLatestStopSent);
        }
        #endregion
        #endregion

        #region Data sync methods
        internal void DataSourceMachineSynced(int machineIndex)
        {
            bool sendComplete = false;

            // there may be a race condition here
            lock(m_dataSourceMachines)
            {
                m_dataSourceMachines.SetSynced(machineIndex);

                // Only machines that are running, active and sync-enabled count. For example, with
                // three machines of which one is stopped, the two others must both report synced.
                sendComplete = m_dataSourceMachines.AllSynced;
            }

            if(sendComplete == true)
            {
                // SendDataSyncComplete resets every Synced flag before notifying, so the next sync
                // round starts from none synced.
                m_dataSourceMachines.SendDataSyncComplete();
            }
        }
        #endregion

        #region Action methods
        public IActionPerformer ActionPerformer
        {
            get { return m_actionPerformer; }
            set
            {
                // The handler moves with the performer: it is detached from the old performer and
                // attached to the new one. The handler itself is bound in MeasInit.
                if (m_actionPerformer != null)
                    m_actionPerformer.Disabled -= m_actionPerformEnabledChanged;
                m_actionPerformer = value;
                if (m_actionPerformer != null)
                    m_actionPerformer.Disabled += m_actionPerformEnabledChanged;
            }
        }

        private void OnActionPerformerDisabled(object sender, EventArgs e)
        {
            // Disabled events only reach the data sources while a performer is set.
            if (m_actionPerformer != null)
            {
                m_dataSourceMachines.SendActionPerformerDisabled();
            }
        }
        #endregion

        #region Overridable methods
        protected virtual void ImpersonateSettingsChangeNotify()
        {
            // By default a sync or action change is handled as a settings change, called directly
            // rather than through BlindInvoke.
            OnSettingsChangedNotify();
        }

        protected virtual void CallOnAllDataMachines(DataMachineInvokeDelegate d, params object[] args)
        {
            // A null delegate is ignored, and the delegate runs on a snapshot of the list without
            // the list lock held.
            m_dataSourceMachines.CallOnAll(d, args);
        }

        protected virtual int SetupHardware()
        {
            // The default -1 means no new hardware version, so HardwareSettingsVersion stays as it
            // was.
            return -1;
        }
        #endregion

        #region Private methods
        protected bool AnySuspendReasons
        {
            get
            {
                bool any;
                lock(m_suspendReasons)
                {
                    any = m_suspendReasons.Count > 0;
                }
                return any;
            }
        }

        protected bool SuspendReasonsInclude(int reason)
        {
            bool include;
            lock(m_suspendReasons)
            {
                include = m_suspendReasons.Contains(reason);
            }
            return include;
        }

        protected virtual bool AllDataSourceStateMachinesStopped()
        {
            // ExitRcvFlag is passed so that an exit ends the wait without stop reports.
            return m_dataSourceMachines.AllStopped(ExitRcvFlag);
        }

        private void DisposeDataSourceMachines()
        {
            m_dataSourceMachines.DisposeMachines();
        }

        private bool AddSuspendReason(int reason)
        {
            bool suspendReasonAdded = false;
            lock (m_suspendReasons)
            {
                if (m_suspendReasons.Contains(reason) == false)
                {
                    suspendReasonAdded = true;
                    m_suspendReasons.Add(reason);
                }
            }
            return suspendReasonAdded;
        }

        /// <summary>
        /// Returns whether the reason was held. ResumeAll only notifies the data sources directly
        /// when this is true.
        /// </summary>
        private bool RemoveSuspendReason(int reason)
        {
            bool suspendReasonRemoved = false;
            lock(m_suspendReasons)
            {
                if(m_suspendReasons.Contains(reason) == true)
                {
                    suspendReasonRemoved = true;
                    m_suspendReasons.Remove(reason);
                }
            }
            return suspendReasonRemoved;
        }

        private void DoPendingSuspends()
        {
            // Runs only when a suspend message set SuspendDataSources. If the pending list is
            // empty, the flag stays set and the next pass checks again.
            if (SuspendDataSources == true)
            {
                // Just duplicate the list so we can use it after pending is cleared
                // without having to lock it any longer
                List<int> dupReasons = null;
                lock (m_pendingSuspendReasons)
                {
                    if (m_pendingSuspendReasons.Count > 0)
                    {
                        // A copy is taken so that the data sources are notified after the lock is
                        // released, while reasons that arrive later start a new pending list.
                        dupReasons = new List<int>(m_pendingSuspendReasons);
                        m_pendingSuspendReasons.Clear();
                        // Suspended and the cleared flag are set together with the drain, under
                        // the same lock that SuspendAll uses to decide whether to queue.
                        Suspended = true;
                        SuspendDataSources = false;
                    }
                }

                if (dupReasons != null)
                {
                    foreach (int reason in dupReasons)
                    {
                        m_dataSourceMachines.SendSuspend(reason);
                    }
                }
            }
        }

        private void SendRunToDataSourceStateMachines()
        {
            // Each changed flag is forwarded once per run and then cleared, so an unchanged
            // setting is not re-sent.
            if (m_syncDataMachinesChanged == true)
            {
                SyncDataMachinesChanged = false;
                m_dataSourceMachines.SendDataSyncEnabled(SyncDataMachines);
            }

            if (m_enableActionChanged == true)
            {
                EnableActionChanged = false;
                m_dataSourceMachines.SendActionEnabled(EnableAction);
            }

            // Resumes go out before the run message, so data sources have dropped those reasons by
            // the time they start.
            if (m_needToSendResume == true)
            {
                // Just duplicate the list so we can use it after pending is cleared
                // without having to lock it any longer
                List<int> dupReasons = null;
                lock (m_pendingResumeReasons)
                {
                    dupReasons = new List<int>(m_pendingResumeReasons);
                    m_pendingResumeReasons.Clear();
                    m_needToSendResume = false;
                }

                foreach (int reason in dupReasons)
                {
                    m_dataSourceMachines.SendResume(reason);
                }
            }

            // For example, the second run sends id 2, and a stop report still carrying id 1 is
            // then ignored by MachineStopped.
            m_stopMessageId++;
            m_dataSourceMachines.SendRunToMachines(m_stopMessageId, Running);
        }

        private void SendStopToDataSourceStateMachines(DataSourceStateMachine.StopWhen stopWhen)
        {
            m_dataSourceMachines.SendStop(stopWhen);
        }

        private void SendExitToDataSourceMachines()
        {
            // Exit disposes every data-source machine but leaves the list entries in place until
            // MeasExit clears them.
            m_dataSourceMachines.DisposeMachines();
        }
        #endregion

        #region Data source machine private classes
        /// <summary>
        /// Holds the coordinator's view of one data-source machine: whether it has reported stopped
        /// for the current run, whether it has been told the acquisition source stopped, and
        /// whether it has synced.
        /// </summary>
        protected class DataSourceMachinesInfo
        {
            public DataSourceStateMachine Machine;
            public bool Stopped;
            public bool AcqSrcRunStopSent;
            public bool Synced;

            public DataSourceMachinesInfo(DataSourceStateMachine machine)
            {
                Machine = machine;
                // A new machine starts out stopped, so adding one does not hold WaitForDataSources
                // open until a run is sent.
                Stopped = true;
            }
        }

        /// <summary>
        /// Every method takes the list's own monitor. The outer class's lock in
        /// DataSourceMachineSynced uses the same object, and because the monitor is reentrant,
        /// nested calls on one thread do not block.
        /// </summary>
        private class DataSourceMachinesInfoList : List<DataSourceMachinesInfo>
        {
            #region Send methods and delegates
            public void MachineStopped(int dataMachineIndex, int stopMessageId, int requiredStopMessageId)
            {
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        // Machines are matched by their Index. A report with a mismatched id ends
                        // the search without marking the machine stopped.
                        if (info.Machine.Index == dataMachineIndex)
                        {
                            if (stopMessageId != requiredStopMessageId)
                            {
                                break;
                            }
                            info.Stopped = true;
                            break;
                        }
                    }
                }
            }
            #endregion

            #region List control methods
            public void AddMachine(DataSourceStateMachine machine)
            {
                lock (this)
                {
                    // Matches by reference, so the same machine object is added only once.
                    if (HaveMachine(machine) < 0) // Do not add it again if we already have it
                        Add(new DataSourceMachinesInfo(machine));
                }
            }

            public void RemoveMachine(DataSourceStateMachine machine)
            {
                lock (this)
                {
                    int index = HaveMachine(machine);

                    if (index >= 0)
                        RemoveAt(index);
                }
            }

            public void SendRunToMachines(int stopMsgId, bool running)
            {
                // Synced flags are cleared before the run goes out, so a sync round only counts
                // reports from this run.
                ResetSynced();
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        // Every machine is marked running before its run message, so
                        // WaitForDataSources will need a stop report from each.
                        info.Stopped = false;
                        info.Machine.SendRunMessage(stopMsgId, running);
                    }
                }
            }

            public void SendDataSyncEnabled(bool enable)
            {
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        info.Machine.SendEnableDataSync(enable);
                    }
                }
            }

            public void SendActionEnabled(bool enable)
            {
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        info.Machine.SendEnableAction(enable);
                    }
                }
            }

            public void SendStop(DataSourceStateMachine.StopWhen stopWhen)
            {
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        // Clears Stopped for every machine, which also applies to repeat stops
                        // sent by OnWhileWaitForDataSourcesState.
                        info.Stopped = false;
                        info.Machine.SendStopMessage(stopWhen);
                    }
                }
            }

            public void SendSuspend(int suspendReason)
            {
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        info.Machine.SendSuspend(suspendReason);
                    }
                }
            }

            public void SendResume(int suspendReason)
            {
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        info.Machine.SendResume(suspendReason);
                    }
                }
            }

            public void SendAcqSourceStopped()
            {
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        // Each machine gets the stopped notice at most once between
                        // ResetAcqSrcRunStop calls, even though Stopped passes repeat.
                        if (info.AcqSrcRunStopSent == false)
                        {
                            info.Machine.SendAcqSrcRunStopMessage(false);
                            info.AcqSrcRunStopSent = true;
                        }
                    }
                }
            }

            public void ResetAcqSrcRunStop()
            {
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        info.AcqSrcRunStopSent = false;
                    }
                }
            }

            public bool AllStopped(bool exit)
            {
                bool stopped = true;

                lock (this)
                {
                    // With exit set, the loop is skipped and the result is true whatever the
                    // machines report.
                    if (!exit)
                    {
                        foreach (DataSourceMachinesInfo info in this)
                        {
                            if (!info.Stopped)
                            {
                                stopped = false;
                                break;
                            }
                        }
                    }
                }

                return stopped;
            }

            /// <summary>
            /// This runs over a copy of the list taken under the list lock, so a change to the
            /// list during the loop does not skip any machine.
            /// </summary>
            public void DisposeMachines()
            {
                DataSourceMachinesInfo[] infos;
                lock (this)
                {
                    infos = ToArray();
                }
                // Workaround for a concurrent modification problem: the error is ignored.
                try
                {
                    foreach (DataSourceMachinesInfo info in infos)
                    {
                        // Entries or machines that are null are skipped. The list itself is not
                        // emptied here.
                        if (info != null && info.Machine != null)
                        {
                            info.Machine.Dispose();
                        }
                    }
                }
                catch (System.InvalidOperationException)
                {
                }
            }

            public bool AllSynced
            {
                get
                {
                    bool synced = true;

                    lock (this)
                    {
                        foreach (DataSourceMachinesInfo info in this)
                        {
                            // A machine holds up the sync only while it is running, active, has
                            // sync enabled and has not reported. An empty list counts as synced.
                            if (!info.Stopped && info.Machine.ActiveFlag && info.Machine.DataSyncEnabled && !info.Synced)
                            {
                                synced = false;
                                break;
                            }
                        }
                    }

                    return synced;
                }
            }

            public void ResetSynced()
            {
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        info.Synced = false;
                    }
                }
            }

            public void SetSynced(int machineIndex)
            {
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        // The first entry with a matching Index is marked; an unknown index
                        // changes nothing.
                        if (info.Machine.Index == machineIndex)
                        {
                            info.Synced = true;
                            break;
                        }
                    }
                }
            }

            public void SendDataSyncComplete()
            {
                lock (this)
                {
                    // Clearing happens under the same lock and before the notifications, so a sync
                    // report arriving during them starts the next round.
                    ResetSynced();

                    foreach (DataSourceMachinesInfo info in this)
                    {
                        info.Machine.SendDataSyncComplete();
                    }
                }
            }

            public void SendActionComplete()
            {
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        info.Machine.SendActionCompleteMessage();
                    }
                }
            }

            public void SendActionPerformerDisabled()
            {
                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        info.Machine.SendActionPerformerDisabled();
                    }
                }
            }

            /// <summary>
            /// This loop runs over a copy of the list taken under the list lock, so a change to
            /// the list mid-loop does not skip the remaining machines.
            /// </summary>
            public void CallOnAll(DataMachineInvokeDelegate d, params object[] args)
            {
                if (d != null)
                {
                    DataSourceMachinesInfo[] infos;
                    lock (this)
                    {
                        infos = ToArray();
                    }
                    {
                        try // help mitigate the race condition
                        {
                            foreach (DataSourceMachinesInfo info in infos)
                            {
                                // Each call receives the same args array.
                                d(info.Machine, args);
                            }
                        }
                        catch (System.InvalidOperationException) { }
                    }
                }
            }

            /// <summary>
            /// Returns the position of the first entry holding this exact object, or -1 when there
            /// is none; AddMachine and RemoveMachine rely on -1 meaning absent.
            /// </summary>
            public int HaveMachine(DataSourceStateMachine machine)
            {
                int index = -1;
                int i = 0;

                lock (this)
                {
                    foreach (DataSourceMachinesInfo info in this)
                    {
                        if (info.Machine == machine)
                        {
                            index = i;
                            break;
                        }
                        ++i;
                    }
                }

                return index;
            }
            #endregion
        }
        #endregion

        #region Delegates
        /// <summary>
        /// Matches OnDataSourceMachineStopped: a machine Index and the stop message id it reports.
        /// </summary>
        private delegate void IntIntDelegate(int i1, int i2);
        /// <summary>
        /// Matches OnRunStopNotify: the run flag and the abort-on-stop flag.
        /// </summary>
        private delegate void BoolBoolDelegate(bool b1, bool b2);
        /// <summary>
        /// The callback type used by CallOnAllDataMachines, invoked once per data-source machine
        /// with the shared arguments.
        /// </summary>
        protected delegate void DataMachineInvokeDelegate(DataSourceStateMachine machine, params object[] args);
        #endregion

        #region State types
        /// <summary>
        /// The numeric values double as row indexes into m_stateTbl, so they must stay in step with
        /// the table.
        /// </summary>
        public enum AcquisitionSourceState
        {
            None = 0,
            Init = 1,
            Exit = 2,
            Stopped = 3,
            SetupHardware = 4,
            Run = 5,
            WaitForDataSources = 6,
        }
        #endregion

        #region Action performer interface
        public interface IActionPerformer
        {
            bool Enabled { get; }
            /// <summary>
            /// ActionPerformer subscribes OnActionPerformerDisabled here, which broadcasts the
            /// disabled notice to every data-source machine.
            /// </summary>
            event EventHandler Disabled;
        }
        #endregion
    }
}
