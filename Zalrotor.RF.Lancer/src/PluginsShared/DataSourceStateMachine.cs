/*
 * Runs one data source as a thread state machine that goes Init, WaitForDigitizerStop, Stopped,
 * WaitForAcquisition, GetData, WaitForFinishedWithData, WaitForSync, WaitForAction and then back
 * to WaitForAcquisition. When a stop, suspend or exit is pending, it returns through
 * WaitForDigitizerStop to Stopped instead. Callers use the Send… methods, which hand delegates to
 * BlindInvoke, and the On… handlers set or clear flags and call RunStateMachine. Each state's
 * Next… method then reads those flags to choose the following state. Derived classes supply
 * hardware work through the virtual StartAcquisition, GetData and StopDigitizer hooks and the
 * Meas… methods. An optional parent AcquisitionSourceStateMachine is told when this machine stops
 * or synchronizes, and its Suspended value and action performer feed the decisions here.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Implements the required methods for a DataSourceStateMachine so that derived classes can
    /// be created for specific acquisition integration.
    /// </summary>
    public partial class DataSourceStateMachine : ThreadStateMachine
    {
        #region Private members

        /// <summary>
        /// This object represents the current state of the state machine, and must be synchronized with the spectrum itself.
        /// </summary>
        private DataSourceState m_curState;

        /// <summary>
        /// This object is used as a short-term memory of the immediately previous state of the state machine.
        /// It is not synchronized with the spectrum itself, but is only a local means of communication among the threads.
        /// </summary>
        private DataSourceState m_prevState;

        /// <summary>
        /// This variable contains the table for all the states, and their entry and exit methods.  It is initialized in 
        /// the constructor.
        /// </summary>
        private StateTbl[] m_stateTbl;

        /// <summary>
        /// The parent to this object
        /// </summary>
        private AcquisitionSourceStateMachine m_parentMachine;

        /// <summary>
        /// Becomes true the first time Stopped is entered and stays true; from then on, entering
        /// WaitForDigitizerStop calls StopDigitizer.
        /// </summary>
        private bool m_initialized;

        /// <summary>
        /// Signalled once, on the first entry to Stopped; Initialize blocks on it so callers do not
        /// return before the machine has reached Stopped.
        /// </summary>
        private AutoResetEvent m_initializedEvent;

        /// <summary>
        /// Set of distinct suspend reason codes shared across threads, so every access locks on the
        /// list itself; the machine is asked to resume only when it becomes empty.
        /// </summary>
        private List<Int32> m_suspendReasons;

        /// <summary>
        /// Id taken from the last run message and passed back to the parent with every stopped
        /// notification.
        /// </summary>
        private Int32 m_stopMessageId;

        private bool m_running;

        private bool m_acqSrcRunning;

        private bool m_stop;

        /// <summary>
        /// Holds the strongest stop mode requested during the current run; Normally is the default
        /// value of the enum and is restored whenever Stopped is left.
        /// </summary>
        private StopWhen m_stopWhen;

        private bool m_digitizerRunning;

        private bool m_requestSuspend;

        private bool m_requestResume;

        private bool m_suspended;

        /// <summary>
        /// When set, entering Stopped leaves Running true unless StopFlag is also set; every entry
        /// to Stopped and every stop, exit or dead-digitizer exit from WaitForAcquisition clears
        /// it.
        /// </summary>
        private bool m_stopNotRunnable;

        private bool m_finishedWithData;

        private bool m_dataAvailable;

        /// <summary>
        /// Result of the last GetData call; NextGetDataState uses it to choose between
        /// WaitForFinishedWithData and WaitForDigitizerStop.
        /// </summary>
        private bool m_getDataSuccess;

        private bool m_dataSyncComplete;

        private bool m_actionComplete;

        private bool m_dataSyncEnabled;

        private bool m_actionEnabled;

        private bool m_waitingForSuspend;

        private bool m_activeClient;

        private bool m_active;
        #endregion

        #region Delegates
        // To synchronize, we need to have the methods execute within the context of the created state machine thread
        // So we define a set of delegates that operate in the context of the created thread, yet allows for a notification
        // method to be called from any thread.

        private delegate void BoolIntNotifyDelegate(bool b, Int32 i);

        private delegate void BoolNotifyDelegate(bool b);

        private delegate void VoidNotifyDelegate();

        private delegate void IntNotifyDelegate(Int32 i);

        private delegate void StopNotifyDelegate(StopWhen stop);

        /// <summary>
        /// The argument array built by SendRunMessage must follow this delegate's order, bool first
        /// and then the int, which is the reverse of SendRunMessage's own parameter order.
        /// </summary>
        private BoolIntNotifyDelegate m_runDelegate;

        private StopNotifyDelegate m_stopDelegate;

        private BoolNotifyDelegate m_acqSrcRunStopDelegate;

        private VoidNotifyDelegate m_dataSyncCompleteDelegate;

        private BoolNotifyDelegate m_dataSyncEnableDelegate;

        private BoolNotifyDelegate m_actionEnableDelegate;

        private VoidNotifyDelegate m_suspendDelegate;

        private VoidNotifyDelegate m_resumeDelegate;

        private VoidNotifyDelegate m_digitizerStoppedDelegate;

        private VoidNotifyDelegate m_dataAvailableDelegate;

        private VoidNotifyDelegate m_actionCompleteDelegate;

        private IntNotifyDelegate m_finishedWithDataDelegate;
        #endregion

        /// <summary>
        /// Version of this StopWhen that determines whether abortableStop is an upgraded version of stoppableStop.
        /// </summary>
        /// <param name="newStop"></param>
        /// <param name="recordedStop"></param>
        /// <returns></returns>
        public static bool IsUpgradedStop(StopWhen newStop, StopWhen recordedStop)
        {
            // Returns true when newStop should replace recordedStop as the recorded stop mode. Invalid is
            // replaced by anything, Normally is replaced only by Abort or Exit, Abort only by
            // Exit, and Exit is never replaced. For example, (Abort, Normally) gives true and
            // (Normally, Abort) gives false.
            bool isUpgraded = false;
            switch (recordedStop)
            {
                case StopWhen.Invalid:
                    isUpgraded = true;
                    break;

                case StopWhen.Normally:
                    isUpgraded = (newStop == StopWhen.Abort || newStop == StopWhen.Exit);
                    break;

                case StopWhen.Abort:
                    isUpgraded = newStop == StopWhen.Exit;
                    break;
            }
            return isUpgraded;
        } // IsUpgradedStop

        /// <summary>
        /// True in None, Init or Stopped; WaitForDigitizerStop still counts as running because the
        /// digitizer may not have halted yet.
        /// </summary>
        public bool Stopped
        {
            get
            {
                return CurState == (AnState)DataSourceState.None || CurState == (AnState)DataSourceState.Init || CurState == (AnState)DataSourceState.Stopped;
            }
        }

        /// <summary>
        /// The array is { acqSrcRun, stopMessageId } so that it matches BoolIntNotifyDelegate and
        /// OnRunNotify(bool, int), even though callers pass the id first.
        /// </summary>
        public virtual void SendRunMessage(Int32 stopMessageId, bool acqSrcRun) { this.BlindInvoke(m_runDelegate, new object[] { acqSrcRun, stopMessageId }); }

        internal virtual void SendStopMessage(StopWhen stopWhen) { this.BlindInvoke(m_stopDelegate, new object[] { stopWhen }); }

        internal virtual void SendAcqSrcRunStopMessage(bool run) { this.BlindInvoke(m_acqSrcRunStopDelegate, new object[] { run }); }

        internal virtual void SendEnableDataSync(bool enable) { this.BlindInvoke(m_dataSyncEnableDelegate, new object[] { enable }); }

        internal virtual void SendEnableAction(bool enable) { this.BlindInvoke(m_actionEnableDelegate, new object[] { enable }); }

        internal virtual void SendDataSyncComplete() { this.BlindInvoke(m_dataSyncCompleteDelegate, null); }

        /// <summary>
        /// The reason is recorded on the calling thread under the lock. The suspend delegate is
        /// invoked only while WaitingForSuspend is not set. Adding a code that is already present
        /// changes nothing, but it can still send another suspend request.
        /// </summary>
        public virtual void SendSuspend(Int32 suspendReason)
        {
            AddSuspendReason(suspendReason);
            if (!WaitingForSuspend && AnySuspendReasons)
            {
                this.BlindInvoke(m_suspendDelegate, null);
            }
        }

        /// <summary>
        /// Resume is requested only when the last reason has been removed. For example, with
        /// reasons {1, 2}, SendResume(1) leaves {2} and sends nothing, and SendResume(2) empties
        /// the set and sends the resume. Removing a code that is not present is ignored.
        /// </summary>
        public virtual void SendResume(Int32 suspendReason)
        {
            RemoveSuspendReason(suspendReason);
            if (!AnySuspendReasons)
            {
                this.BlindInvoke(m_resumeDelegate, null);
            }
        }

        // Thread-safe way for another thread to tell the acq srouce that it is disabled and so will never perform an action.
        internal virtual void SendActionPerformerDisabled()
        {
            // No flag is stored, because NextWaitForActionState reads ActionPerformerEnabled from
            // the parent on every pass; rerunning the machine is enough for WaitForAction to see
            // that the performer is disabled.
            ScheduleRerunStateMachine();
        }

        public void SendDigitizerStoppedMessage() { this.BlindInvoke(m_digitizerStoppedDelegate, null); }

        public void SendDataAvailableMessage() { this.BlindInvoke(m_dataAvailableDelegate, null); }

        public void SendActionCompleteMessage() { this.BlindInvoke(m_actionCompleteDelegate, null); }

        /// <summary>
        /// The recordSetId is passed through to OnFinishedWithData, but the base handler only sets
        /// FinishedWithDataFlag; derived classes can override it to use the id.
        /// </summary>
        public void SendFinishedWithDataMessage(Int32 recordSetId) { this.BlindInvoke(m_finishedWithDataDelegate, new object[] { recordSetId }); }

        // Since deriving classes may set their own StateTableEntry, their initial transitionState can be
        // different.  This returned Init state is chosen in the RunStateMachine method.
        protected override AnState NextInitState()
        {
            // Once initialization has completed, a restart begins at WaitForDigitizerStop and
            // skips the Init wait.
            if (InitializationCompleteFlag)
            {
                return (AnState) DataSourceState.WaitForDigitizerStop;
            }
            else
            {
                return (AnState) DataSourceState.Init;
            }
        }

        public override AnState CurState
        {
            get
            {
                return (AnState)m_curState;
            }
            set
            {
                m_curState = (DataSourceState)value;
            }
        }


        public override AnState PrevState
        {
            get
            {
                return (AnState)m_prevState;
            }
            set
            {
                m_prevState = (DataSourceState)value;
            }
        }

        protected override StateTbl StateTableEntry(AnState state)
        {
            // The table is indexed by the enum's integer value, so its entries must be in
            // DataSourceState order: None is 0 and WaitForAction is 9. For example, WaitForSync
            // looks up entry 8.
            return m_stateTbl[(int)state];
        }

        public override string CurStateName
        {
            get
            {
                return m_curState.ToString();
            }
        }

        public override string PrevStateName
        {
            get
            {
                return m_prevState.ToString();
            }
        }

        public override bool IsWaitState(AnState state)
        {
            switch ((DataSourceState)state)
            {
                // Init waits only until InitializationCompleteFlag is set; after that it is
                // treated as a pass-through state.
                case DataSourceState.Init:
                    if (InitializationCompleteFlag)
                        return false;
                    else
                        return true;
                
                case DataSourceState.WaitForDigitizerStop:
                case DataSourceState.Stopped:
                case DataSourceState.WaitForAcquisition:
                case DataSourceState.WaitForFinishedWithData:
                case DataSourceState.WaitForSync:
                case DataSourceState.WaitForAction:
                    return true;
            }
            // None, Exit and GetData fall through to here and are not wait states; GetData does
            // its work in its entry method.
            return false;
        }

        public override string Name
        {
            get
            {
                // The machine's name is the thread name prefix, "DataSrc" unless a derived class
                // overrides ThreadNamePrefix.
                return ThreadNamePrefix;
            }
        }

        /// <summary>
        /// The empty body means trace messages sent through this override produce no output from
        /// this class.
        /// </summary>
        protected override void Trace(string msg)
        {
        }

        /// <summary>
        /// The top level application processing operates in the context of the controlling process.
        /// Initialize() allows for initialization of the analyzer
        /// </summary>
        public override bool Initialize()
        {
            bool ret = base.Initialize();
            // Blocks the caller until OnEnterStoppedState signals the event on the first entry to
            // Stopped, which happens after Init has passed through WaitForDigitizerStop.
            m_initializedEvent.WaitOne();
            return ret;
        }

        protected override AnState MeasInit()
        {
            base.MeasInit();
            // Init always moves on to WaitForDigitizerStop. On this first pass m_initialized is
            // false, so StopDigitizer is not called, and DigitizerRunning still holds its default
            // false value, so the machine goes straight on to Stopped.
            return (AnState)DataSourceState.WaitForDigitizerStop;
        }

        protected virtual DataSourceState MeasWaitForDigitizerStop()
        {
            // Use this method to do things in the WaitFoDigitizerStop state after the DigitizerRunning flag
            // is set to false.  A call will be made to this method after the state transtion to emulate while
            // methods in the fow class.
            return DataSourceState.WaitForDigitizerStop;
        }

        protected virtual void MeasStopped()
        {
        }

        protected virtual DataSourceState MeasWaitForAcquisition()
        {
            // Use this method to do things in the WaitForAcquisition state while waiting for the digitizer to complete.
            // It can also be overridden to emulate a WhileXxx method, except for the transition back to a prior state.
            return DataSourceState.WaitForAcquisition;
        }

        protected virtual void MeasGetData()
        {
        }

        protected virtual DataSourceState MeasWaitForFinishedWithData()
        {
            // Use this method to do things in the FinishedWithDataState after the FinishedWithDataFlag is set
            // to true.  The next state will be WaitForSyncState.
            return DataSourceState.WaitForFinishedWithData;
        }

        protected virtual DataSourceState MeasWaitForSync()
        {
            return DataSourceState.WaitForSync;
        }

        protected virtual DataSourceState MeasWaitForAction()
        {
            return DataSourceState.WaitForAction;
        }

        protected virtual void OnRunNotify(bool acqSrcRun, Int32 stopMessageId)
        {
            // The id is kept so that the later stopped notification to the parent can echo it
            // back.
            m_stopMessageId = stopMessageId;
            Running = true;
            AcqSrcRunning = acqSrcRun;
            RunStateMachine();
        }

        protected void OnStopNotify(StopWhen stopWhen)
        {
            // Stopped's entry method does not run again while the machine stays in Stopped, so the
            // parent is informed here directly and Running is cleared to keep NextStoppedState
            // from starting an acquisition.
            if (CurState == (AnState)DataSourceState.Stopped)
            {
                InformParentWhileStopped();
                Running = false;
            }
            else
            {
                // In any other state the stop is only recorded. The Next… methods then take the
                // machine back through WaitForDigitizerStop to Stopped, where the parent is
                // informed on entry.
                StopFlag = true;
                // Establish how stopped (Normally, Abort, Exit)
                if (IsUpgradedStop(stopWhen, StopWhenFlag))
                {
                    StopWhenFlag = stopWhen;
                }
            }
            // This check reads the recorded mode rather than the argument, so it also fires when
            // an Exit was recorded by an earlier stop.
            if (StopWhenFlag == StopWhen.Exit)
            {
                ExitRcvFlag = true;
            }
            RunStateMachine();
        }

        protected void OnAcqSourceRunStop(bool run)
        {
            AcqSrcRunning = run;
            RunStateMachine();
        }

        protected void OnRequestSuspend()
        {
            RequestSuspend = true;
            RunStateMachine();
        }

        protected void OnRequestResume()
        {
            RequestResume = true;
            RunStateMachine();
        }

        protected void OnDigitizerStopped()
        {
            DigitizerRunning = false;
            RunStateMachine();
        }

        protected void OnDataAvailable()
        {
            DataAvailable = true;
            RunStateMachine();
        }

        protected virtual void OnFinishedWithData(Int32 recordSetId)
        {
            FinishedWithDataFlag = true;
            RunStateMachine();
        }

        protected void OnDataSyncEnabled(bool enable)
        {
            DataSyncEnabled = enable;
            RunStateMachine();
        }

        protected void OnActionEnabled(bool enable)
        {
            ActionEnabled = enable;
            RunStateMachine();
        }

        protected void OnDataSyncComplete()
        {
            DataSyncComplete = true;
            RunStateMachine();
        }

        protected void OnActionComplete()
        {
            // Completions that arrive outside WaitForAction are dropped, so a late completion
            // cannot carry over into the next acquisition cycle.
            if (CurState == (AnState)DataSourceState.WaitForAction)
            {
                ActionComplete = true;
                RunStateMachine();
            }
        }

        protected void OnActiveClient(bool active)
        {
            ActiveClientFlag = active;
            RunStateMachine();
        }

        protected void OnActive(bool active)
        {
            // Only real changes are acted on. ActiveFlagChanged runs before the rerun, so a
            // derived class can react before NextStoppedState reads ActiveFlag.
            if (active != ActiveFlag)
            {
                ActiveFlag = active;
                ActiveFlagChanged(active);
                RunStateMachine();
            }
        }

        public bool Running
        {
            get
            {
                return m_running;
            }
            set
            {
                m_running = value;
            }
        }

        public bool AcqSrcRunning
        {
            get
            {
                return m_acqSrcRunning;
            }
            set
            {
                m_acqSrcRunning = value;
            }
        }

        public bool StopFlag
        {
            get
            {
                return m_stop;
            }
            set
            {
                m_stop = value;
            }
        }

        public StopWhen StopWhenFlag
        {
            get
            {
                return m_stopWhen;
            }
            set
            {
                m_stopWhen = value;
            }
        }

        public bool DigitizerRunning
        {
            get
            {
                return m_digitizerRunning;
            }
            set
            {
                m_digitizerRunning = value;
            }
        }

        public virtual bool Suspended
        {
            get { return m_suspended; }
            set { m_suspended = value; }
        }

        public bool RequestSuspend
        {
            get
            {
                return m_requestSuspend;
            }
            set
            {
                m_requestSuspend = value;
            }
        }

        public bool RequestResume
        {
            get
            {
                return m_requestResume;
            }
            set
            {
                m_requestResume = value;
            }
        }

        public virtual bool DataAvailable
        {
            get { return m_dataAvailable; }
            set { m_dataAvailable = value; }
        }

        public bool FinishedWithDataFlag
        {
            get
            {
                return m_finishedWithData;
            }
            set
            {
                m_finishedWithData = value;
            }
        }

        public bool DataSyncComplete
        {
            get
            {
                return m_dataSyncComplete;
            }
            set
            {
                m_dataSyncComplete = value;
            }
        }

        public bool ActionComplete
        {
            get
            {
                return m_actionComplete;
            }
            set
            {
                m_actionComplete = value;
            }
        }

        public bool DataSyncEnabled
        {
            get
            {
                return m_dataSyncEnabled;
            }
            set
            {
                m_dataSyncEnabled = value;
            }
        }

        public bool ActionEnabled
        {
            get
            {
                return m_actionEnabled;
            }
            set
            {
                m_actionEnabled = value;
            }
        }

        protected bool WaitingForSuspend
        {
            get
            {
                return m_waitingForSuspend;
            }
            set
            {
                m_waitingForSuspend = value;
            }
        }

        public bool ActiveClientFlag
        {
            get
            {
                return m_activeClient;
            }
            set
            {
                m_activeClient = value;
            }
        }

        public bool ActiveFlag
        {
            get
            {
                return m_active;
            }
            set
            {
                m_active = value;
            }
        }

        protected override void OnExitInitState(AnState nextState)
        {
            base.OnExitInitState(nextState);
            // Inherits a suspension already in effect on the parent. As a result, the first pass
            // through Stopped does not start an acquisition until a resume arrives.
            if (m_parentMachine != null && m_parentMachine.Suspended)
            {
                Suspended = true;
            }
        } // OnExitInitState

        /// <summary>
        /// On entry, for now, just return WaitForDigitizer.
        /// </summary>
        /// <param name="prevState">The prevState</param>
        /// <returns>WaitForDigitizerState</returns>
        protected virtual AnState OnEnterWaitForDigitizerStopState(AnState prevState)
        {
            // Until the first entry to Stopped there is nothing to stop, so the StopDigitizer hook
            // is skipped during start-up.
            if (m_initialized)
            {
                StopDigitizer();
            }
            MeasOnEnterState((AnState)DataSourceState.WaitForDigitizerStop, prevState);
            return (AnState)(DataSourceState.WaitForDigitizerStop);
        }
        /// <summary>
        /// On the While to the WaitForDigitizerStop state, we just wait until the DigitizerRunning flag is false or the
        /// ExitRcvFlagg is true.
        /// </summary>
        /// <returns></returns>
        private AnState OnWhileWaitForDigitizerStopState()
        {
            // A Meas override that returns a different state takes that path directly; only when
            // it returns WaitForDigitizerStop are the built-in flag checks applied.
            DataSourceState ret = MeasWaitForDigitizerStop();
            if (ret == DataSourceState.WaitForDigitizerStop)
            {
                return NextWaitForDigitizerStopState();
            }
            else
            {
                return (AnState)ret;
            }
        }

        /// <summary>
        /// On Exit, just return
        /// </summary>
        /// <param name="nextState"></param>
        private void OnExitWaitForDigitizerStopState(AnState nextState)
        {
            MeasOnExitState((AnState)DataSourceState.WaitForDigitizerStop, nextState);
        }

        /// <summary>
        /// Based on the current flags decide where to go next
        /// </summary>
        /// <returns>The next state</returns>
        private AnState NextWaitForDigitizerStopState()
        {
            // An exit does not wait for the digitizer. Otherwise the state holds until
            // OnDigitizerStopped clears DigitizerRunning.
            if (ExitRcvFlag || !DigitizerRunning)
            {
                return (AnState)DataSourceState.Stopped;
            }
            {
                return (AnState)DataSourceState.WaitForDigitizerStop;
            }
        }

        protected virtual AnState OnEnterStoppedState(AnState prevState)
        {
            // Runs only once: it marks the machine initialized, releases the thread blocked in
            // Initialize, and then calls DoSafeInitialization.
            if (!m_initialized)
            {
                m_initialized = true;
                m_initializedEvent.Set();
                DoSafeInitialization();
            }
            // The parent is told on every entry to Stopped, with this machine's Index and the stop
            // message id of the current run.
            if (m_parentMachine != null)
            {
                m_parentMachine.SendDataSourceMachineStoppedMessage(Index, m_stopMessageId);
            }

            // Running is cleared unless m_stopNotRunnable is set with no stop pending, so a later
            // run message is needed before another acquisition starts.
            if (!m_stopNotRunnable || StopFlag)
            {
                Running = false;
            }
            m_stopNotRunnable = false;
            // Clears per-run flags so that they do not carry into the next run.
            DigitizerRunning = false;
            DataSyncComplete = false;
            MeasOnEnterState((AnState)DataSourceState.Stopped, prevState);
            return (AnState)(DataSourceState.Stopped);
        }

        private AnState OnWhileStoppedState()
        {
            // Suspend and resume requests are applied and consumed only here, in Stopped. If both
            // arrive before one pass, resume is applied second and wins. The other states only see
            // RequestSuspend as a reason to head back to Stopped.
            if (RequestSuspend)
            {
                Suspended = true;
            }
            RequestSuspend = false;
            if (RequestResume)
            {
                Suspended = false;
            }
            RequestResume = false;
            DataSyncComplete = false;
            MeasStopped();
            return NextStoppedState();
        }

        private void OnExitStoppedState(AnState nextState)
        {
            // Resets the stop record for the next run, so that IsUpgradedStop compares against
            // Normally again.
            StopFlag = false;
            StopWhenFlag = StopWhen.Normally;
            MeasOnExitState((AnState)DataSourceState.Stopped, nextState);
        }

        private AnState NextStoppedState()
        {
            // This is the normal waiting state once the analyzer has been initialized
            if (ExitRcvFlag)
            {
                // Exit takes priority over any pending run.
                return (AnState)(DataSourceState.Exit);
            }
            else if (Running && !Suspended && ActiveFlag)
            {
                // An acquisition starts only when a run is pending, the machine is not suspended
                // and the source is active; if any of these is missing, the machine stays in
                // Stopped.
                return (AnState)(DataSourceState.WaitForAcquisition);
            }
            return (AnState)(DataSourceState.Stopped);
        }

        private AnState OnEnterWaitForAcquisitionState(AnState prevState)
        {
            // The StartAcquisition result decides whether the next check waits for data. If it
            // returns false, NextWaitForAcquisitionState goes back to WaitForDigitizerStop, which
            // moves on at once to Stopped.
            DigitizerRunning = StartAcquisition();
            // The flag starts true so that nothing waits on it before data is retrieved; GetData
            // entry clears it for the new record set.
            FinishedWithDataFlag = true;
            DataAvailable = false;
            MeasOnEnterState((AnState)DataSourceState.WaitForAcquisition, prevState);
            return (AnState)(DataSourceState.WaitForAcquisition);
        }

        /// <summary>
        /// On the While to the WaitForDigitizerState, we just wait until the DigitizerDone flag is true or the
        /// ExitRcvFlag is true.  To make this more efficient, we should consider blocking instead of polling.
        /// </summary>
        /// <returns></returns>
        private AnState OnWhileWaitForAcquisitionState()
        {
            DataSourceState ret = MeasWaitForAcquisition();
            if (ret == DataSourceState.WaitForAcquisition)
            {
                return NextWaitForAcquisitionState();
            }
            else
            {
                return (AnState)ret;
            }
        }

        private void OnExitWaitForAcquisitionState(AnState nextState)
        {
            MeasOnExitState((AnState)DataSourceState.WaitForAcquisition, nextState);
        }

        private AnState NextWaitForAcquisitionState()
        {
            // Stop, exit and suspend requests are checked before data, so a pending request wins
            // even when data is ready.
            if (ExitRcvFlag || StopFlag || RequestSuspend)
            {
                m_stopNotRunnable = false;
                return (AnState)(DataSourceState.WaitForDigitizerStop);
            }
            // A digitizer that stopped without delivering data ends the cycle through
            // WaitForDigitizerStop, which then passes straight to Stopped.
            if (!DigitizerRunning)
            {
                m_stopNotRunnable = false;
                return (AnState)(DataSourceState.WaitForDigitizerStop);
            }
            else if (DataAvailable)
            {
                return (AnState)(DataSourceState.GetData);
            }
            return (AnState)(DataSourceState.WaitForAcquisition);
        }

        private AnState OnEnterGetDataState(AnState prevState)
        {
            MeasOnEnterState((AnState)DataSourceState.GetData, prevState);
            // Cleared before fetching, so WaitForFinishedWithData holds until a consumer calls
            // SendFinishedWithDataMessage for this data.
            FinishedWithDataFlag = false;
            // The fetch runs once, on entry; the while step only calls MeasGetData and then
            // applies this result.
            m_getDataSuccess = GetData();
            return (AnState)(DataSourceState.GetData);
        }

        private AnState OnWhileGetDataState()
        {
            MeasGetData();
            return NextGetDataState();
        }

        private void OnExitGetDataState(AnState nextState)
        {
            MeasOnExitState((AnState)DataSourceState.GetData, nextState);
        }

        private AnState NextGetDataState()
        {
            // A failed fetch drops the data and returns through WaitForDigitizerStop, where
            // StopDigitizer is called.
            if (m_getDataSuccess)
            {
                return (AnState)(DataSourceState.WaitForFinishedWithData);
            }
            else
            {
                // Probably timeout in retrieving data.
                return (AnState)DataSourceState.WaitForDigitizerStop;
            }
        }

        private AnState OnEnterWaitForFinishedWithDataState(AnState prevState)
        {
            MeasOnEnterState((AnState)DataSourceState.WaitForFinishedWithData, prevState);
            return (AnState)(DataSourceState.WaitForFinishedWithData);
        }

        private AnState OnWhileWaitForFinishedWithDataState()
        {
            DataSourceState ret = MeasWaitForFinishedWithData();
            if (ret == DataSourceState.WaitForFinishedWithData)
            {
                return NextWaitForFinishedWithDataState();
            }
            else
            {
                return (AnState)ret;
            }
        }

        private void OnExitWaitForFinishedWithDataState(AnState nextState)
        {
            MeasOnExitState((AnState)DataSourceState.WaitForFinishedWithData, nextState);
        }

        private AnState NextWaitForFinishedWithDataState()
        {
            // The machine stops waiting for the consumer once it has finished, or on exit, an
            // Abort-level stop or a suspend request, or when there is no active client. A Normally
            // stop still waits for the consumer.
            if (FinishedWithDataFlag || ExitRcvFlag || StopWhenFlag == StopWhen.Abort || RequestSuspend || !ActiveClientFlag)
            {
                return (AnState)(DataSourceState.WaitForSync);
            }
            else
            {
                return (AnState)(DataSourceState.WaitForFinishedWithData);
            }
        }

        private AnState OnEnterWaitForSyncState(AnState prevState)
        {
            // The parent is told on entry, and only when data sync is enabled; with sync disabled,
            // NextWaitForSyncState passes straight through.
            InformParentSynchronized();
            MeasOnEnterState((AnState)DataSourceState.WaitForSync, prevState);
            return (AnState)(DataSourceState.WaitForSync);
        }

        private AnState OnWhileWaitForSyncState()
        {
            DataSourceState ret = MeasWaitForSync();
            if (ret == DataSourceState.WaitForSync)
            {
                return NextWaitForSyncState();
            }
            else
            {
                return (AnState)ret;
            }
        }

        private void OnExitWaitForSyncState(AnState nextState)
        {
            // Cleared on exit so that a completion from this cycle cannot satisfy the next cycle's
            // sync wait.
            DataSyncComplete = false;
            MeasOnExitState((AnState)DataSourceState.WaitForSync, nextState);
        }

        private AnState NextWaitForSyncState()
        {
            // Any stop, exit or suspend also ends the sync wait, so the machine never blocks here
            // while heading back to Stopped.
            if (!DataSyncEnabled || DataSyncComplete || ExitRcvFlag || StopFlag || RequestSuspend)
            {
                return (AnState)DataSourceState.WaitForAction;
            }
            else
            {
                return (AnState)DataSourceState.WaitForSync;
            }
        }

        private AnState OnEnterWaitForActionState(AnState prevState)
        {
            MeasOnEnterState((AnState)DataSourceState.WaitForAction, prevState);
            return (AnState)(DataSourceState.WaitForAction);
        }

        private AnState OnWhileWaitForActionState()
        {
            DataSourceState ret = MeasWaitForAction();
            if (ret == DataSourceState.WaitForAction)
            {
                return NextWaitForActionState();
            }
            else
            {
                return (AnState)ret;
            }
        }

        private void OnExitWaitForActionState(AnState nextState)
        {
            // Cleared on exit so that the next cycle waits for a new completion.
            ActionComplete = false;
            MeasOnExitState((AnState)DataSourceState.WaitForAction, nextState);
        }

        private AnState NextWaitForActionState()
        {
            // The action counts as done when it has completed, when actions are disabled here,
            // when the parent has no enabled action performer, or when a derived class ignores
            // actions.
            bool doneWithAction = ActionComplete || !ActionEnabled || !ActionPerformerEnabled || IgnoreActions;
            // A Normally stop or a suspend waits for the action to finish. An exit, checked next,
            // leaves even when the action is unfinished.
            bool wantToStop = StopFlag || RequestSuspend;
            // For example, with StopFlag set and ActionComplete still false, the machine stays
            // here; once the completion arrives, doneWithAction and wantToStop are both true and
            // the machine goes to WaitForDigitizerStop.
            if (ExitRcvFlag || (doneWithAction && wantToStop))
            {
                return (AnState)(DataSourceState.WaitForDigitizerStop);
            }
            else  if (doneWithAction)
            {
                return (AnState)(DataSourceState.WaitForAcquisition);
            }
            else
            {
                return (AnState)DataSourceState.WaitForAction;
            }
        }

        protected virtual void StopDigitizer()
        {
        }

        protected virtual bool StartAcquisition()
        {
            // The default reports the digitizer as running, so the base class waits in
            // WaitForAcquisition for SendDataAvailableMessage or SendDigitizerStoppedMessage.
            return true;
        }

        protected virtual bool GetData()
        {
            // The default reports success, which sends the machine to WaitForFinishedWithData.
            return true;
        }

        protected virtual String ThreadNamePrefix
        {
            get
            {
                return "DataSrc";
            }
        }

        protected virtual void ActiveFlagChanged(bool active)
        {
        }

        protected virtual bool IgnoreActions
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the same stopped notification that OnEnterStoppedState sends; OnStopNotify ignores
        /// the returned value.
        /// </summary>
        protected virtual bool InformParentWhileStopped()
        {
            if (m_parentMachine != null)
            {
                m_parentMachine.SendDataSourceMachineStoppedMessage(Index, m_stopMessageId);
            }
            return true;
        }

        protected void InformParentSynchronized()
        {
            // Without a parent, or with sync disabled, nothing is sent and the sync wait is passed
            // through.
            if (DataSyncEnabled && m_parentMachine != null)
            {
                m_parentMachine.DataSourceMachineSynced(Index);
            }
        }

        protected bool AnySuspendReasons
        {
            get
            {
                bool ret;
                // Readers also take the lock because Send… callers change the list from other
                // threads.
                lock (m_suspendReasons)
                {
                    ret = ( m_suspendReasons.Count > 0 );
                }
                return ret;
            }
        }

        protected bool SuspendReasonsInclude(Int32 reason)
        {
            bool ret;
            lock (m_suspendReasons)
            {
                ret = m_suspendReasons.Contains(reason);
            }
            return ret;
        }

        protected bool Initialized
        {
            get { return m_initialized; }
        }

        protected virtual void DoSafeInitialization()
        {
        }

        private void AddSuspendReason(Int32 reason)
        {
            lock ( m_suspendReasons )
            {
                // Duplicate reasons are ignored, so one resume per code is enough to clear that
                // code.
                if (!m_suspendReasons.Contains(reason))
                {
                    m_suspendReasons.Add(reason);
                }
            }
        }

        private void RemoveSuspendReason(Int32 reason)
        {
            lock ( m_suspendReasons )
            {
                if ( m_suspendReasons.Contains(reason) )
                {
                    m_suspendReasons.Remove(reason);
                }
            }
        }

        private bool ActionPerformerEnabled
        {
            get
            {
                // Evaluated on each read, so it reflects the parent's current performer; a missing
                // parent or performer counts as disabled, which lets WaitForAction finish at once.
                return (m_parentMachine != null && m_parentMachine.ActionPerformer != null && m_parentMachine.ActionPerformer.Enabled);
            }
        }

        /// <summary>
        /// The integer values, None = 0 through WaitForAction = 9, index m_stateTbl, so adding or
        /// reordering members also changes the table lookup.
        /// </summary>
        public enum DataSourceState
        {
            None,
            Init,
            Exit,
            WaitForDigitizerStop,
            Stopped,
            WaitForAcquisition,
            GetData,
            WaitForFinishedWithData,
            WaitForSync,
            WaitForAction,
        }

        /// <summary>
        /// The structure that defines how to stop.
        /// </summary>
        public enum StopWhen
        {
            /// <summary>
            /// Normally is value 0 and so is the default of m_stopWhen. Invalid is listed last but
            /// is the weakest mode for IsUpgradedStop, since any new mode replaces it.
            /// </summary>
            Normally,
            Abort,
            Exit,
            Invalid,
        }
    }
}
