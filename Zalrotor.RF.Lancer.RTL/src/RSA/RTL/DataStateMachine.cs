namespace Zalrotor.RF.RSA.RTL
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Analysis Chain state machine class.
    /// </summary>
    public partial class DataStateMachine : ThreadStateMachine, ITimeContext
    {
        /// <summary>
        /// Possible data Analysis Chain states.
        /// </summary>
        public enum DataAnState
        {
            /// <summary>
            /// An invalid state.
            /// </summary>
            None = 0,

            /// <summary>
            /// Default state.
            /// </summary>
            Init,

            /// <summary>
            /// Exit state.
            /// </summary>
            Exit,

            /// <summary>
            /// Stopped state.
            /// </summary>
            Stopped,
            
            /// <summary>
            /// Running state.
            /// </summary>
            Run,
            
            /// <summary>
            /// Running waiting for data state.
            /// </summary>
            RunWaitData,
            
            /// <summary>
            /// Running processing data state.
            /// </summary>
            RunProcessData,
            
            /// <summary>
            /// Synchronizing state.
            /// </summary>
            Sync,
        }

        /// <summary>
        /// When to stop running.
        /// </summary>
        public enum StopWhen
        {
            /// <summary>
            /// Stop when measurement is complete.
            /// </summary>
            MeasurementComplete,

            /// <summary>
            /// Stop when current record is complete.
            /// </summary>
            CurrentRecordComplete,

            /// <summary>
            /// Abort the current record.
            /// </summary>
            Abort,

            /// <summary>
            /// An invalid state.
            /// </summary>
            Invalid
        }
        
        /// <summary>
        /// Function to check for a valid upgrade of stop states.
        /// </summary>
        /// <param name="s1">The new desired stop state.</param>
        /// <param name="s2">The desired current stop state.</param>
        /// <returns>Indicator of success.</returns>
        public static bool IsUpgradedStop(StopWhen s1, StopWhen s2)
        {
            // The order is Invalid < MeasurementComplete < CurrentRecordComplete < Abort. The
            // result is true only when s1 is stricter than s2, or when s2 is Invalid, where any s1
            // passes, even Invalid. For example, s2 = MeasurementComplete with s1 = Abort gives
            // true, while s2 = Abort gives false for every s1.
            bool ret = false;
            switch (s2)
            {
                case StopWhen.CurrentRecordComplete:
                    ret = s1 == StopWhen.Abort;
                    break;
                case StopWhen.MeasurementComplete:
                    ret = (s1 == StopWhen.CurrentRecordComplete) ||
                          (s1 == StopWhen.Abort);
                    break;
                case StopWhen.Invalid:
                    ret = true;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Sets the measurement complete flag to true.
        /// </summary>
        public void SetMeasComplete()
        {
            this.MeasCompleteFlag = true;
        }
        
        /// <summary>
        /// Gets a value indicating whether we are in a stopped state.
        /// </summary>
        public bool Stopped
        {
            get
            {
                // None and Init also count as stopped, so a machine that has not finished
                // initializing reports Stopped.
                return this.CurState == (AnState)DataAnState.None ||
                       this.CurState == (AnState)DataAnState.Init ||
                       this.CurState == (AnState)DataAnState.Stopped;
            }
        }
        
        /// <summary>
        /// Gets a reference to the parent machine.
        /// </summary>
        public ControlStateMachine ParentMachine
        {
            get { return this.m_parentMachine; }
        }

        /// <summary>
        /// Send a run message to the state machine.
        /// </summary>
        ///
        /// <param name="reAnalysisActive">Indicates reanalysis active.</param>
        /// <param name="reanalyseWhat">Indicates what to reanalyze.</param>
        /// <param name="stopMessageId">A unique identifier for this message.</param>
        /// <param name="controlRun">indicates this control machine is running.</param>
        internal virtual void SendRunMessage(bool reAnalysisActive, ReanalysisSelection reanalyseWhat, int stopMessageId, bool controlRun)
        {
            // The array order must match the RunDelegate signature, because the arguments are
            // passed by position.
            this.BlindInvoke(this.m_runDelegate, new object[] { reAnalysisActive, reanalyseWhat, stopMessageId, controlRun });
        }

        /// <summary>
        /// Send a stop message to the state machine.
        /// </summary>
        /// <param name="stop">When to stop.</param>
        /// <param name="systemStop">
        /// Indicates whether or not the stop was caused by system stop.
        /// </param>
        internal virtual void SendStopMessage(StopWhen stop, bool systemStop)
        {
            this.BlindInvoke(this.m_stopDelegate, new object[] { stop, systemStop });
        }

        /// <summary>
        /// Send a single shot message to the state machine.
        /// </summary>
        /// <param name="singleShot">Whether or not this machine is single shot.</param>
        internal virtual void SendSingleShotMessage(bool singleShot)
        {
            this.BlindInvoke(this.m_singleShotDelegate, new object[] { singleShot });
        }

        /// <summary>
        /// Send a run/stop message to the data state machine.  Called by the control state
        /// machine after it receives a run/stop command.
        /// </summary>
        /// <param name="run">Whether or not this is a run or a stop.</param>
        internal virtual void SendControlRunStopMessage(bool run)
        {
            this.BlindInvoke(this.m_systemRunStopDelegate, new object[] { run });
        }

        /// <summary>
        /// Called when the ControlStateMachine is about to set the analysis of behavior
        /// to stopped state because we got Stop comand or error. 
        /// </summary>
        internal virtual void ControlMachineStopping()
        {
            // overwrite in child class
        }

        /// <summary>
        /// Called when the ControlStateMachine is about to start analysis.
        /// </summary>
        internal virtual void ControlMachineStarting()
        {
            // overwrite in child class
        }

        #region StateMachine override methods
        /// <summary>
        /// Gets the next init state.
        /// </summary>
        /// <returns>Next state.</returns>
        protected override AnState NextInitState()
        {
            // The machine stays in Init until initialization completes. Clearing m_stopNotRunnable
            // here makes the first entry into Stopped clear RunningFlag.
            if (this.InitializationCompleteFlag)
            {
                this.m_stopNotRunnable = false;
                return (AnState)DataAnState.Stopped;
            }
            else
            {
                return (AnState)DataAnState.Init;
            }
        }

        /// <summary>
        /// Gets or sets the current state.
        /// </summary>
        public override AnState CurState
        {
            get
            {
                // The casts rely on DataAnState and AnState sharing numeric values.
                return (AnState)this.m_curState;
            }

            set
            {
                this.m_curState = (DataAnState)value;
            }
        }

        /// <summary>
        /// Gets or sets the previous state.
        /// </summary>
        public override AnState PrevState
        {
            get
            {
                return (AnState)this.m_prevState;
            }

            set
            {
                this.m_prevState = (DataAnState)value;
            }
        }

        /// <summary>
        /// Looks up the state information in our state transition table.
        /// </summary>
        /// <param name="state">The state to look up.</param>
        /// <returns>The information about the state.</returns>
        protected override StateTbl StateTableEntry(AnState state)
        {
            // The table is indexed by the numeric state value, so it needs an entry at every index
            // from None (0) up to Sync.
            return this.m_stateTbl[(int)state];
        }

        /// <summary>
        /// Gets the current state name for printing.
        /// </summary>
        public override string CurStateName
        {
            get
            {
                return this.m_curState.ToString();
            }
        }

        /// <summary>
        /// Gets the previous state name for printing.
        /// </summary>
        public override string PrevStateName
        {
            get
            {
                return this.m_prevState.ToString();
            }
        }

        /// <summary>
        /// Tests if the given state is a "wait" state, where the machine can be
        /// forced to abort the transition.
        /// </summary>
        /// <param name="state">The state to test.</param>
        /// <returns>Indicator of wait status.</returns>
        public override bool IsWaitState(AnState state)
        {
            // Init is a wait state only while initialization is still pending.
            switch ((DataAnState)state)
            {
                case DataAnState.Init:
                    return !this.InitializationCompleteFlag;
                case DataAnState.Stopped:
                /* FALL THRU */
                case DataAnState.RunWaitData:
                /* FALL THRU */
                case DataAnState.Sync:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// We need to have a name that is different than the parent,
        /// so we'll make one from the parent's name + our index within
        /// the parent
        /// </summary>
        public override string Name
        {
            get
            {
                if (this.m_parentMachine != null)
                {
                    // With parent index 2 and own index 3, this gives "Data2.3".
                    return "Data" + this.m_parentMachine.Index + "." + this.Index.ToString();
                }
                else
                {
                    return "Data" + this.Index.ToString();
                }
            }
        }

        /// <summary>
        /// Called once when the client is initially activated.
        /// </summary>
        /// <returns>Returns the initial state.</returns>
        protected override AnState MeasInit()
        {
            base.MeasInit();

            // cache delegates for performance
            this.m_runDelegate = this.OnRunNotify;
            this.m_stopDelegate = this.OnStopNotify;
            this.m_singleShotDelegate = this.OnSingleShotNotify;
            this.m_systemRunStopDelegate = this.OnControlRunStop;

            return (AnState)DataAnState.Stopped;
        }

        /// <summary>
        /// Called when entering the MeasStopped State.
        /// </summary>
        protected virtual void MeasStopped()
        { 
        }

        /// <summary>
        /// Called when entering the Measure state.
        /// </summary>
        /// <returns>The next state.</returns>
        protected virtual DataAnState MeasRun()
        {
            return DataAnState.Run;
        }

        /// <summary>
        /// Called when entering the MeasWait state.
        /// </summary>
        /// <returns>The next state.</returns>
        protected virtual DataAnState MeasRunWaitData()
        {
            return DataAnState.RunWaitData;
        }

        /// <summary>
        /// Called when entering the MeasRunProcessData State.
        /// </summary>
        /// <returns>The next state.</returns>
        protected virtual DataAnState MeasRunProcessData()
        {
            return DataAnState.RunProcessData;
        }

        /// <summary>
        /// Called when entering the MeasSync state.
        /// </summary>
        protected virtual void MeasSync()
        {
        }

        /// <summary>
        /// Called while waiting in the MeasStopped state.
        /// </summary>
        /// <returns>The next state.</returns>
        protected virtual DataAnState _MeasStopped()
        {
            this.MeasStopped();
            return DataAnState.Stopped;
        }

        /// <summary>
        /// Called while waiting in the MeasRun state.
        /// </summary>
        /// <returns>The next state.</returns>
        protected virtual DataAnState _MeasRun()
        {
            return this.MeasRun();
        }

        /// <summary>
        /// Called while waiting in the RunWaitData state.
        /// </summary>
        /// <returns>The next state.</returns>
        protected virtual DataAnState _MeasRunWaitData()
        {
            return this.MeasRunWaitData();
        }

        /// <summary>
        /// Called while waiting in the _MeasRunProcessData state.
        /// </summary>
        /// <returns>The next state.</returns>
        protected virtual DataAnState _MeasRunProcessData()
        {
            return this.MeasRunProcessData();
        }

        /// <summary>
        /// Called while waiting in the MeasSync state.
        /// </summary>
        /// <returns>The next state.</returns>
        protected virtual DataAnState _MeasSync()
        {
            this.MeasSync();
            return DataAnState.Sync;
        }
        #endregion

        #region Methods used to control the data acq state machine via notifies or the parent
        /// <summary>
        /// Tell the module to go into single shot or continuous mode.
        /// </summary>
        /// <param name="val">
        /// Whether or not we set or unset single shot.
        /// </param>
        public void OnSingleShotNotify(bool val)
        {
            // RunStateMachine is called even when the value is unchanged, so the flags are
            // re-evaluated on every notify.
            if (val != this.SingleShotFlag)
            {
                this.SingleShotFlag = val;
            }

            this.RunStateMachine();
        }

        /// <summary>
        /// User has started or stopped the client with the red button.
        /// Propagate the getting of a stop to the data machines.
        /// </summary>
        /// <param name="run">Whether it's a run or stop message.</param>
        public void OnControlRunStop(bool run)
        {
            // Like the single-shot notify, this re-runs the machine at once instead of waiting for
            // the next notify.
            this.ControlRunFlag = run;

            this.RunStateMachine();
        }

        /// <summary>
        /// Tell the module the results have been consumed.
        /// </summary>
        public void OnResultConsumedNotify()
        {
            this.ResultConsumedFlag = true;
        }

        /// <summary>
        /// Suspend the data acq state machine so no more results are produced.
        /// </summary>
        /// <param name="suspend">
        /// Indicator.
        /// </param>
        public void OnSuspendNotify(bool suspend)
        {
            this.SuspendFlag = suspend;
        }

        /// <summary>
        /// Tell the module the data is ready.
        /// </summary>
        public void OnDataReadyNotify()
        {
            this.DataReadyFlag = true;
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Handles run notifys.
        /// </summary>
        /// <param name="reAnalysisActive">
        /// Indicates whether or not the analysis chain is in detected self reanalysis mode.
        /// </param>         
        /// <param name="reanalyseWhat">The components to reanalyze if reanalysis selector is activated.</param>                 
        /// <param name="stopMessageId">The identifier for the stop state machine message to this object's parent machine.</param>
        /// <param name="controlRun">Whether the control machine is indicating a run.</param>
        public void OnRunNotify(bool reAnalysisActive, ReanalysisSelection reanalyseWhat, int stopMessageId, bool controlRun)
        {
            // The message id is stored first, so the stopped report sent to the parent echoes the
            // id of this run request.
            this.m_stopMessageId = stopMessageId;
            this.ReanalysisActiveFlag = reAnalysisActive;
            this.ReanalyseWhat = reanalyseWhat;
            this.RunningFlag = true;
            this.ControlRunFlag = controlRun;
            this.RunStateMachine();
        }

        /// <summary>
        /// Handles stop notifies.
        /// </summary>
        /// <param name="stopWhen">When to stop.</param>
        /// <param name="systemStop">
        /// Indicates whether or not the stop was caused by system stop.
        /// </param>
        private void OnStopNotify(StopWhen stopWhen, bool systemStop)
        {
            this.SystemStopFlag = systemStop;
            // When already stopped, no state transition will happen. The parent is therefore told
            // here, because otherwise only OnEnterStoppedState would inform it.
            if (this.CurState == (AnState)DataAnState.Stopped)
            {
                // set stopping status directly here since it has no involve on logic
                this.InformParentWhileStopped(); // inform the control machine of the stop
                this.RunningFlag = false;
            }
            else
            {
                // The normal case
                this.StopFlag = true;
                // only update stop when to a higher degree
                if (DataStateMachine.IsUpgradedStop(stopWhen, this.StopWhenFlag))
                {
                   // Only a stricter stop replaces the pending one, and a weaker request is
                   // ignored. Entering Stopped resets the value to MeasurementComplete.
                   this.StopWhenFlag = stopWhen;
                }
            }

            this.RunStateMachine();
        }


        /// <summary>
        /// Inform our parent machine of the process control commands.
        /// </summary>
        /// <returns>True if the inform succeeds.</returns>
        private bool InformParentWhileStopped()
        {
            if (this.m_parentMachine != null)
            {
                this.m_parentMachine.SendDataMachineStoppedMessage(this.Index, this.m_stopMessageId);
            }

            return true;
        }

        /// <summary>
        /// Handle request to exit the data thread.
        /// </summary>
        public void OnExitNotify()
        {
            this.ExitRcvFlag = true;
        }
        #endregion
        
        #region Member Variable Properties
        /// <summary>
        /// Gets or sets a value indicating whether or not re-analysis mode is enabled.
        /// </summary>
        public bool ReAnalysisEnabledFlag
        {
            get
            {
                return this.ThreadSafeGet(ref m_reanalysisEnabled);
            }

            set
            {
                this.ThreadSafeSet(ref m_reanalysisEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not re-analysis mode is active.
        /// </summary>
        public bool ReanalysisActiveFlag
        {
            get
            {
                return this.ThreadSafeGet(ref m_reanalysisActive);
            }

            set
            {
                this.ThreadSafeSet(ref m_reanalysisActive, value);
            }
        }

        /// <summary>
        /// Gets or sets the components to reanalyze if reanalysis selector is activated.
        /// </summary>
        public ReanalysisSelection ReanalyseWhat
        {
            get
            {
                return this.m_reanalyseWhat;
            }

            set
            {
                this.m_reanalyseWhat = value;
            }
        }        

        /// <summary>
        /// Gets or sets a value indicating whether or not result consumed is true.
        /// </summary>
        public bool ResultConsumedFlag
        {
            get
            {
                return this.ThreadSafeGet(ref m_resultConsumed);
            }

            set
            {
                this.ThreadSafeSet(ref m_resultConsumed, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the client is waiting for results to be consumed.
        /// </summary>
        public bool WaitForResultsConsumedFlag
        {
            get
            {
                return this.ThreadSafeGet(ref m_waitResultConsumed);
            }

            set
            {
                this.ThreadSafeSet(ref m_waitResultConsumed, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to suspend the client.
        /// </summary>
        public bool SuspendFlag
        {
            get
            {
                return this.ThreadSafeGet(ref m_suspend);
            }

            set
            {
                this.ThreadSafeSet(ref m_suspend, value);
            }
        }

        /// <summary>
        /// Gets or sets the notify message id.
        /// </summary>
        public int NotifyMessageId
        {
            get
            {
                return this.m_notifyMsgId;
            }

            set
            {
                this.m_notifyMsgId = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we always perform a full 
        /// analysis on each acquisition.
        /// </summary>
        public bool SingleShotFlag
        {
            get
            {
                return this.ThreadSafeGet(ref m_singleShot);
            }

            set
            {
                this.ThreadSafeSet(ref m_singleShot, value);
            }
        }

        /// <summary>
        /// Gets or sets the control run/stop value for this data machine.  Is used
        /// to determine whether or not a change in single shot will cause the
        /// analysis thread to run.  
        /// </summary>
        public bool ControlRunFlag
        {
            get
            {
                return this.ThreadSafeGet(ref m_controlRun);
            }

            set
            {
                this.ThreadSafeSet(ref m_controlRun, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether measurement is compute complete.
        /// </summary>
        public bool MeasCompleteFlag
        {
            get
            {
                return this.m_measComplete;
            }

            set
            {
                this.m_measComplete = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether data is ready.
        /// </summary>
        public bool DataReadyFlag
        {
            get
            {
                return this.m_dataReady;
            }

            set
            {
                this.m_dataReady = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indictating whether we are actively running a client or not. 
        /// </summary>
        public bool RunningFlag
        {
            get
            {
                return this.ThreadSafeGet(ref m_running);
            }

            set
            {
                this.ThreadSafeSet(ref m_running, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indictating whether we are actively runnable or not. 
        /// </summary>
        public virtual bool RunnableFlag
        {
            get
            {
                return this.ThreadSafeGet(ref m_runnable);
            }

            set
            {
                this.ThreadSafeSet(ref m_runnable, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the analysis chain has a stop pending.
        /// </summary>
        public bool StopFlag
        {
            get
            {
                return this.ThreadSafeGet(ref m_stop);
            }

            set
            {
                this.ThreadSafeSet(ref m_stop, value);
            }
        }

        /// <summary>
        /// Gets or sets when to stop the analysis chain. 
        /// </summary>
        public DataStateMachine.StopWhen StopWhenFlag
        {
            get
            {
                return this.m_stopWhen;
            }

            set
            {
                this.m_stopWhen = value;
            }
        }        
        
        /// <summary>
        /// Gets or sets a value indicating whether to indicate that a system stop was performed.
        /// </summary>
        public bool SystemStopFlag
        {
            get
            {
                return this.m_systemStop;
            }

            set
            {
                this.m_systemStop = value;
            }
        }

        #endregion

        #region State Machine On State Events
        #region Stopped
        /// <summary>
        /// Called when the client enters the stopped state.
        /// </summary>
        /// <param name="prevState">The previous state.</param>
        /// <returns>The next state.</returns>
        protected virtual AnState OnEnterStoppedState(AnState prevState)
        {
            // The parent is notified on every entry, carrying the id of the last run message.
            if (this.m_parentMachine != null)
            {
                this.m_parentMachine.SendDataMachineStoppedMessage(this.Index, this.m_stopMessageId);
            }

            // RunningFlag survives only when the stop came from losing runnability with no
            // explicit stop pending. NextStoppedState then returns to Run as soon as RunnableFlag
            // is set again.
            if (!this.m_stopNotRunnable || this.StopFlag)
            {
                this.RunningFlag = false;
            }

            this.m_stopNotRunnable = false;

            // The stop request and its strictness are reset together, so the next stop is compared
            // against MeasurementComplete.
            this.StopFlag = false;
            this.StopWhenFlag = StopWhen.MeasurementComplete;
            this.ReanalysisActiveFlag = false;

            this.MeasOnEnterState((AnState)DataAnState.Stopped, prevState);
            return (AnState)DataAnState.Stopped;
        }

        /// <summary>
        /// Called iteratively while in the stopped state.
        /// </summary>
        /// <returns>The next state.</returns>
        private AnState OnWhileStoppedState()
        {
            // measurement-specific while processing logic
            this._MeasStopped();
            return this.NextStoppedState();
        }

        /// <summary>
        /// Called when the client exits the stopped state.
        /// </summary>
        /// <param name="nextState">The next state.</param>
        private void OnExitStoppedState(AnState nextState)
        {
            this.MeasOnExitState((AnState)DataAnState.Stopped, nextState);
        }

        /// <summary>
        /// Determines the next state from the stopped state.
        /// </summary>
        /// <returns>The next state.</returns>
        private AnState NextStoppedState()
        {
            // exit flag takes precedence
            if (this.ExitRcvFlag)
            {
                // Exit is reachable only from Stopped. The run states route an exit request here
                // first.
                return (AnState)DataAnState.Exit;
            }
            else if (this.RunnableFlag && this.RunningFlag)
            {
                return (AnState)DataAnState.Run;
            }
            else
            {
                return (AnState)DataAnState.Stopped;
            }
        }
        #endregion

        #region Run
        /// <summary>
        /// Called when the client enters the run state.
        /// </summary>
        /// <param name="prevState">The previous state.</param>
        /// <returns>The next state.</returns>
        private AnState OnEnterRunState(AnState prevState)
        {
            // Per-run flags are cleared so that a completion or consumption from the previous run
            // cannot end this one.
            this.MeasCompleteFlag = false;
            this.ResultConsumedFlag = false;

            this.MeasOnEnterState((AnState)DataAnState.Run, prevState);

            return (AnState)DataAnState.Run;
        }

        /// <summary>
        /// Called iteratively while in the run state.
        /// </summary>
        /// <returns>The next state.</returns>
        private AnState OnWhileRunState()
        {
            this.MeasCompleteFlag = false;

            // measurement-specific while processing logic
            DataAnState ret = this._MeasRun();
            // An override returning any other state bypasses the standard transition below.
            if (ret == DataAnState.Run)
            {
                return this.NextRunState();
            }

            return (AnState)ret;
        }

        /// <summary>
        /// Called when the client exits the run state.
        /// </summary>
        /// <param name="nextState">The next state.</param>
        private void OnExitRunState(AnState nextState)
        {
            this.MeasOnExitState((AnState)DataAnState.Run, nextState);
        }

        /// <summary>
        /// Determines the next state from the run state.
        /// </summary>
        /// <returns>The next state.</returns>
        private AnState NextRunState()
        {
            // A MeasurementComplete stop does not end the run here. It is honoured in Sync, once
            // MeasCompleteFlag is set.
            if (this.ExitRcvFlag ||
                (this.StopFlag && this.StopWhenFlag == StopWhen.Abort) ||
                (this.StopFlag && this.StopWhenFlag == StopWhen.CurrentRecordComplete))
            {
                this.m_stopNotRunnable = false;
                return (AnState)DataAnState.Stopped;
            }

            if (!this.RunnableFlag)
            {
                // This marks the stop as caused by lost runnability, so OnEnterStoppedState keeps
                // RunningFlag set.
                this.m_stopNotRunnable = true;
                return (AnState)DataAnState.Stopped;
            }

            return (AnState)DataAnState.RunWaitData;
        }
        #endregion

        #region Run Wait Data
        /// <summary>
        /// Called when the client enters the RunWaitData state.
        /// </summary>
        /// <param name="prevState">The previous state.</param>
        /// <returns>The next state.</returns>
        private AnState OnEnterRunWaitDataState(AnState prevState)
        {
            this.MeasOnEnterState((AnState)DataAnState.RunWaitData, prevState);
            return (AnState)DataAnState.RunWaitData;
        }

        /// <summary>
        /// Called iteratively while in the RunWaitData state.
        /// </summary>
        /// <returns>The next state.</returns>
        private AnState OnWhileRunWaitDataState()
        {
            DataAnState ret = this._MeasRunWaitData();
            if (ret == DataAnState.RunWaitData)
            {
                return this.NextRunWaitDataState();
            }

            return (AnState)ret;
        }

        /// <summary>
        /// Called when the client exits the RunWaitData state.
        /// </summary>
        /// <param name="nextState">The next state.</param>
        private void OnExitRunWaitDataState(AnState nextState)
        {
            // The data-ready flag is cleared on every exit, including to Stopped, so a stale ready
            // signal never carries into the next wait.
            this.DataReadyFlag = false;
            this.MeasOnExitState((AnState)DataAnState.RunWaitData, nextState);
        }

        /// <summary>
        /// Determines the next state from the run wait data state.
        /// </summary>
        /// <returns>The next state.</returns>
        private AnState NextRunWaitDataState()
        {
            if (this.ExitRcvFlag)
            {
                this.m_stopNotRunnable = false;
                return (AnState)DataAnState.Stopped;
            }

            if (!this.RunnableFlag)
            {
                this.m_stopNotRunnable = true;
                return (AnState)DataAnState.Stopped;
            }

            // Data ready trumps stopped and reanalysisActive.
            if (this.DataReadyFlag)
            {
               // Data ready flag indicates waiting to get new data,new data ready, now process it. 
                return (AnState)DataAnState.RunProcessData;
            }

            // if the acquisition is supposed to stop immediately, just stop.
            if (this.StopFlag && this.StopWhenFlag == StopWhen.Abort)
            {
                // This is reached only when no data is ready. Abort drops the wait, while
                // CurrentRecordComplete keeps waiting so the pending record is still processed.
                this.m_stopNotRunnable = false;
                return (AnState)DataAnState.Stopped;
            }
            else if (this.StopFlag && this.StopWhenFlag == StopWhen.CurrentRecordComplete)
            {
                // Still here because data not ready yet. Go back and wait some more.
                return (AnState)DataAnState.RunWaitData;
            }
            else if (this.ReanalysisActiveFlag)
            {
                // In reanalysis, processing proceeds without new data.
                return (AnState)DataAnState.RunProcessData;
            }

            return (AnState)DataAnState.RunWaitData;
        }
        #endregion

        #region Process Data
        /// <summary>
        /// Called when the client enters the ProcessData state.
        /// </summary>
        /// <param name="prevState">The previous state.</param>
        /// <returns>The next state.</returns>
        private AnState OnEnterRunProcessDataState(AnState prevState)
        {
            this.MeasOnEnterState((AnState)DataAnState.RunProcessData, prevState);
            return (AnState)DataAnState.RunProcessData;
        }

       
        /// <summary>
        /// Called iteratively while in the run process data state.
        /// </summary>
        /// <returns>The next state.</returns>
        private AnState OnWhileRunProcessDataState()
        {
            DataAnState ret;

            // ProcessData and SyncState are the same. No extra step between them.
            // The only difference is that ProcessData means new data is ready and is
            // NOT in reanalyze mode
            //
            // Sync state means new data is ready and is in reanalyze mode
            // OR
            // no new data AND in reanalyze mode
            ret = this._MeasRunProcessData();
            
            // An override returning any other state bypasses the standard transition below.
            if (ret == DataAnState.RunProcessData)
            {
                return this.NextRunProcessDataState();
            }

            return (AnState)ret;
        }

        /// <summary>
        /// Called when the client exits the RunProcessData state.
        /// </summary>
        /// <param name="nextState">The next state.</param>
        private void OnExitRunProcessDataState(AnState nextState)
        {
            this.MeasOnExitState((AnState)DataAnState.RunProcessData, nextState);
        }

        /// <summary>
        /// Determines the next state from the run process data state.
        /// </summary>
        /// <returns>The next state.</returns>
        private AnState NextRunProcessDataState()
        {
            return (AnState)DataAnState.Sync;
        }
        #endregion

        #region Sync
        /// <summary>
        /// Called when the client enters the SyncState.
        /// </summary>
        /// <param name="prevState">The previous state.</param>
        /// <returns>The next state.</returns>
        private AnState OnEnterSyncState(AnState prevState)
        {
            this.MeasOnEnterState((AnState)DataAnState.Sync, prevState);
            return (AnState)DataAnState.Sync;
        }

        /// <summary>
        /// Called iteratively while in the SyncState.
        /// </summary>
        /// <returns>The next state.</returns>
        private AnState OnWhileSyncState()
        {
            // An override returning any other state bypasses the standard transition below.
            DataAnState ret = this._MeasSync();
            if (ret == DataAnState.Sync)
            {
                return this.NextSyncState();
            }

            return (AnState)ret;
        }

        /// <summary>
        /// Called when the client exits the SyncState.
        /// </summary>
        /// <param name="nextState">The next state.</param>
        private void OnExitSyncState(AnState nextState)
        {
            // There is no measurement-specific on exit state logic
            this.MeasOnExitState((AnState)DataAnState.Sync, nextState);
        }

        /// <summary>
        /// Determines the next state from the SyncState.
        /// </summary>
        /// <returns>The next state.</returns>
        private AnState NextSyncState()
        {
            // exit flag takes precedence
            if (this.ExitRcvFlag)
            {
                this.m_stopNotRunnable = false;
                return (AnState)DataAnState.Stopped;
            }

            // if we are waiting on the measurements to be consumed and 
            // they just got consumed, we have to wait a bit.
            if (!this.WaitForResultsConsumedFlag || this.ResultConsumedFlag)
            {
                // if we aren't suspended
                if (!this.SuspendFlag)
                {
                    // A MeasurementComplete stop, single shot and reanalysis all end the run only
                    // once MeasCompleteFlag is set. Abort and CurrentRecordComplete stop here
                    // regardless.
                    if ((this.StopFlag && this.StopWhenFlag == StopWhen.Abort) ||
                        (this.StopFlag && this.StopWhenFlag == StopWhen.CurrentRecordComplete) || 
                        (this.StopFlag && this.StopWhenFlag == StopWhen.MeasurementComplete && this.MeasCompleteFlag) || 
                        (this.SingleShotFlag && this.MeasCompleteFlag) || 
                        (this.ReanalysisActiveFlag && this.MeasCompleteFlag))
                    {
				        this.m_stopNotRunnable = false;
                        return (AnState)DataAnState.Stopped;
                    }

                    if (!this.RunnableFlag)
                    {
                        this.m_stopNotRunnable = true;
                        return (AnState)DataAnState.Stopped;
                    }

                    // Looping back to Run clears MeasCompleteFlag and starts the next acquisition
                    // cycle.
                    return (AnState)DataAnState.Run;
                }
            }

            // The machine is held in Sync while suspended, or while results are awaited and not
            // yet consumed.
            return (AnState)DataAnState.Sync;
        }
        #endregion

        #endregion

        #region Private Data Members
        /// <summary>
        /// Delegate to a bool and int notification function.
        /// </summary>
        /// <param name="b">The bool value.</param>
        /// <param name="i">The int value.</param>
        private delegate void BoolIntNotifyDelegate(bool b, int i);

        /// <summary>
        /// Delegate to a bool notification function.
        /// </summary>
        /// <param name="b">The bool value.</param>
        private delegate void BoolNotifyDelegate(bool b);

        /// <summary>
        /// Delegate to an int notification function.
        /// </summary>
        /// <param name="i">The int value.</param>
        private delegate void IntNotifyDelegate(int i);

        /// <summary>
        /// Delegate to a stop notification function.
        /// </summary>
        /// <param name="stop">The stop when state.</param>
        /// <param name="systemStop">A value indicating whether the system should stop.</param>
        private delegate void StopNotifyDelegate(StopWhen stop, bool systemStop);

        /// <summary>
        /// Delegate to a run notification function.
        /// </summary>
        private delegate void RunDelegate(bool reAnalysisActive, ReanalysisSelection reanalyseWhat, int stopMessageId, bool controlRun);

        /// <summary>
        /// Delegate to a void notification function.
        /// </summary>
        private delegate void VoidNotifyDelegate();

        /// <summary>
        /// Member containing the current state of the chain.
        /// </summary>
        private DataAnState m_curState;

        /// <summary>
        /// Member containing the previous state of the chain.
        /// </summary>
        private DataAnState m_prevState;

        /// <summary>
        /// Table containing all the states and input/output function
        /// transitions as well as return state allowed for each state
        /// </summary>
        private StateMachineBase.StateTbl[] m_stateTbl;

        /// <summary>
        /// Reference to the state machine of which this data analysis
        /// thread is a member (may be null, if not assigned)
        /// </summary>
        private ControlStateMachine m_parentMachine;
        
        /// <summary>
        /// Member containing a value indicating whether or not the client is running.
        /// </summary>
        private int m_running;

        /// <summary>
        /// Member containing a value indicating whether or not the client is runnable.
        /// </summary>
        private int m_runnable;

        /// <summary>
        /// Member containing whether to stop the client.
        /// </summary>
        private int m_stop;

        /// <summary>
        /// Member containing when to stop the client.
        /// </summary>
        private volatile StopWhen m_stopWhen;

        /// <summary>
        /// Member containing whether or not a system stop was indicated.
        /// </summary>
        private volatile bool m_systemStop;

        /// <summary>
        /// A unique identifier for notify type messages from the parent.
        /// </summary>
        private volatile int m_notifyMsgId;

        /// <summary>
        /// Member containing whether or not results are consumed.
        /// </summary>
        private int m_resultConsumed;

        /// <summary>
        /// Member containing whether or not the client is waiting for results
        /// to be consumed.
        /// </summary>
        private int m_waitResultConsumed;

        /// <summary>
        /// Member containing a value indicating whether sample production
        /// is suspended.
        /// </summary>
        private int m_suspend;

        /// <summary>
        /// Member containing a value indicating single shot.
        /// </summary>
        private int m_singleShot;

        /// <summary>
        /// Member containing whether self re-analysis is enabled.
        /// </summary>
        private int m_reanalysisEnabled;

        /// <summary>
        /// Member containing whether self re-analysis is active.
        /// </summary>
        private int m_reanalysisActive;
        
        /// <summary>
        /// Member contains control run state.
        /// </summary>
        private int m_controlRun;
        
        /// <summary>
        /// Member containing the current identifier to pass backward to 
        /// the parent state machine in the stop messages.
        /// </summary>
        private int m_stopMessageId;
        
        /// <summary>
        /// Determines which components should be reanalyzed if m_reanalysisSelector is 
        /// active and m_reanalysisActive is FALSE.
        /// </summary>
        private ReanalysisSelection m_reanalyseWhat;

        /// <summary>
        /// Indicator of whether measurement is computed complete.
        /// </summary>
        private bool m_measComplete;

        /// <summary>
        /// Indicator of whether data is ready.
        /// </summary>
        private bool m_dataReady;

        /// <summary>
        /// Logic to handle indication from parent control machine that this machine should not be
        /// runnable at the end of the current run. 
        /// </summary>
        private bool m_stopNotRunnable;
        #endregion
        
        /// <summary>
        /// Delegate for run calls.
        /// </summary>
        private RunDelegate m_runDelegate;

        /// <summary>
        ///  Storage of the stop delegate.
        /// </summary>
        private StopNotifyDelegate m_stopDelegate;

        /// <summary>
        /// Storage of the single shot delegate.
        /// </summary>
        private BoolNotifyDelegate m_singleShotDelegate;

        /// <summary>
        /// Storage of the run/stop delegate.
        /// </summary>
        private BoolNotifyDelegate m_systemRunStopDelegate;

        #region ITimeContect members
        /// <summary>
        /// Gets the context id for this time.
        /// </summary>
        public int ContextId
        {
            // The context id follows the state counter, so it changes as the machine advances.
            get { return this.StateCounter; }
        }

        #endregion
    }
}
