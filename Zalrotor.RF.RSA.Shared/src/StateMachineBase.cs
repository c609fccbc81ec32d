using System;
using Zalrotor.RF.RSA.Shared;
using System.Runtime.Remoting;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Base for table-driven analysis state machines. Derived classes supply the state table, the
    /// state names, which states are wait states and how a rerun is scheduled, while this class
    /// drives the enter/while/exit/next sequence.
    /// </summary>
    public abstract partial class StateMachineBase : RemotableObject, IDisposable
    {
        #region AnState enumeration

        /// <summary>
        /// Type safe, limited range, enumeration for analysis state machine states.
        /// Used for setting/getting the current state
        /// </summary>
        public enum AnState
        {
            /// <summary>
            /// Base value for On_XXXX calls.  Not a valid state.
            /// </summary>
            None,

            /// <summary> Analysis state: init </summary>
            Init,

            /// <summary> Analysis state: exit </summary>
            Exit,

            /// <summary> Analysis state: Derived0 </summary>
            State0,

            /// <summary> Analysis state: Derived1 </summary>
            State1,

            /// <summary> Analysis state: Derived2 </summary>
            State2,

            /// <summary> Analysis state: Derived3 </summary>
            State3,

            /// <summary> Analysis state: Derived4 </summary>
            State4,

            /// <summary> Analysis state: Derived5 </summary>
            State5,

            /// <summary> Analysis state: Derived6 </summary>
            State6,

            /// <summary> Analysis state: Derived7 </summary>
            State7,

            /// <summary> Analysis state: Derived8 </summary>
            State8,

            /// <summary> Analysis state: Derived9 </summary>
            State9
        }

        #endregion

        #region State table

        // Places to be filled in for implementations
        // 1) The members of the AnState enum (above)
        // 2) The "m_stateTable[10]" - should be sized (# of states) + 1
        //                           - if different in order than the enum, indexed by the On_GetNextState
        //                             either implemented in the derived class, or,
        //                             if the states are in the same order as the enum,
        //                             remove m_stateTable[] and On_GetNextState from the derived class
        // 3) Add a new On_XXXX derived function for each new state
        // 4) Add the On_XXXX function to the switch in the RunCurState
        //      to use these OnEnter, OnWhile, OnExit functions
        // 5) Modify the m_stateTable to use the new functions for each new state
        // 6) Modify the On_GetNext() function as necessary for implementation
        // 7) Modify the "StateName()" function to return a proper running state name

        /// <summary>
        /// Delegate for the OnWhileXXX functions in the state table
        /// </summary>
        /// <returns>the possibly new state</returns>
        public delegate AnState OnWhileDelegate();

        /// <summary>
        /// Delegate for the OnExitXXX functions in the state table
        /// </summary>
        /// <param name="nextState">the state being entered next</param>
        public delegate void OnExitDelegate(AnState nextState);
        
        /// <summary>
        /// Delegate for the OnEnterXXX functions in the state table.
        /// </summary>
        /// <param name="prevState">input: full state for the previous state</param>
        /// <returns>The new state runnable state
        /// to be called via the OnWhile function from the RunCurState above.
        /// If prevState is passed back, the OnEnter will be called again on the next run
        /// through RunStateMachine; permitting transitions into "wait" states
        /// for specified events to occur.</returns>
        public delegate AnState OnEnterDelegate(AnState prevState);

        /// <summary>
        /// Delegate for the OnNextXXX function in the state table.  Called if the current state
        /// is passed into the GotoNextState().
        /// </summary>
        /// <returns>The new wait state or runnable state
        /// to be called via the OnEnter function from the RunCurState above.
        /// Returning the passed in state will cause another call to On_GetNext on the next
        /// invocation.</returns>
        public delegate AnState NextStateDelegate();

        /// <summary>
        /// One row of the state table. Any delegate except onWhile and nextState may be null, since
        /// GotoNextState checks onExit and onEnter before calling them. onWhile and nextState are
        /// always called without a check.
        /// </summary>
        protected partial struct StateTbl
        {
            public OnEnterDelegate onEnter;
            public OnWhileDelegate onWhile;
            public OnExitDelegate onExit;
            public NextStateDelegate nextState;

            public void Init(OnEnterDelegate enterDelegate,
                             OnWhileDelegate whileDelegate,
                             OnExitDelegate exitDelegate,
                             NextStateDelegate nextStateDelegate)
            {
                onEnter = enterDelegate;
                onWhile = whileDelegate;
                onExit = exitDelegate;
                nextState = nextStateDelegate;
            }
        }

        protected abstract AnState NextInitState();

        /// <summary>
        /// The current state
        /// </summary>
        public abstract AnState CurState { get; set; }

        /// <summary>
        /// The previous state
        /// </summary>
        public abstract AnState PrevState { get; set; }

        /// <summary>
        /// Must return an entry for every state the machine can reach, including None, because the
        /// constructor starts the machine at None.
        /// </summary>
        protected abstract StateTbl StateTableEntry(AnState state);

        public abstract string Name { get; }
        public abstract string CurStateName { get; }
        public abstract string PrevStateName { get; }
        public abstract string StateName(AnState state);
        public abstract bool IsWaitState(AnState state);

        #endregion

        #region constructor

        /// <summary>
        /// Construction for StateMachineBase object
        /// </summary>
        public StateMachineBase()
        {
            // The counter is static and incremented without a lock, so ids are unique only while
            // machines are constructed on one thread at a time.
            m_aUniqueId = s_nextUniqueId++;

            // make sure the state table starts executing at "None"
            CurState = AnState.None;
        }
        #endregion

        #region Abstract methods
        // IMPLEMENTATION NOTE
        // Derived state machines decide how a rerun of the state machine is scheduled.
        public abstract void ScheduleRerunStateMachine();
        #endregion

        #region Common Methods

        // IMPLEMENTATION NOTE
        // This common state machine execution code has no knowledge of how a rerun is
        // scheduled.  That difference is expressed by a call to ScheduleRerunStateMachine
        // which is abstract and performs different activities for each subclass.
        public void RunStateMachine()
        {
            // Caps the number of back-to-back transitions in one call at 50, so a machine that
            // keeps changing state cannot hold the calling thread indefinitely.
            int forcedTransitionCounter = 0;
            const int MAX_FORCED_TRANSITIONS = 50;
            AnState lastState, nextState;
            nextState = lastState = CurState;

            // if we're at state exit, then we're done running the
            // state machine, no need to schedule us to run again
            if (lastState == AnState.Exit)
            {
                return;
            }

            // Any exception from a state delegate is wrapped with the state being run, so the
            // caller sees where the machine stopped.
            try
            {
                do
                {
                    // Call the next state function then
                    // Call the next while function which
                    // will return the newState
                    nextState = GotoNextState(nextState);

                    // If the while function returns the state just entered, the machine has
                    // settled for now. Otherwise the loop goes around and transitions to the
                    // returned state.
                    AnState newState = RunCurState();

                    // If we're in a long loop and chewing up CPU time, then let's
                    // give someone else a chance to execute (i.e. the measuring analyses)
                    // otherwise, if we have forced a state transition, then send us off
                    // to the queue and see when we feel like running again
                    if (nextState == newState)
                    {
                        // if we're in a waitstate, then yield to someone else
                        // and we don't need to reschedule ourselves to run;
                        // it is expected that the wait-state will take care of that for us
                        // or that a "data-driven" event will occur.
                        if (IsWaitState(nextState)
                            || (CurState == AnState.Exit))
                        {
                            // Wait states and Exit are not rescheduled here. Something outside
                            // this loop has to run the machine again, such as a data event or the
                            // wait state itself.
                            return;
                        }
                        // leave this loop, we're scheduled to run again
                        ScheduleRerunStateMachine();

                        return;
                    }
                    // stuff the new state as the "nextState" in the next iteration of this loop
                    nextState = newState;

                    // keep track of how many times we've checked state in the state machine
                    m_stateCounter++;

                    // we've "run" the state machine - leave it yet?
                    forcedTransitionCounter++;

                    // check this state to see if it wants to yield to someone else
                    // then let the external caller decide when this state machine wants to "run" again
                } while (forcedTransitionCounter < MAX_FORCED_TRANSITIONS);

                // we've looped too many times, reschedule this state machine to run again
                ScheduleRerunStateMachine();
            }
            catch (Exception e)
            {
                throw new System.InvalidOperationException
                    ("Analysis State Machine aborted in state :" + nextState, e);
            }
        }

        /// <summary>
        /// RunCurState tells the engine to update the state machine.  This routine
        /// is typically called by the system to allow the analysis to update the state machine.
        /// </summary>
        /// <returns>The new state from the On_While function.</returns>
        public AnState RunCurState()
        {
            // run the new state's "OnWhile" function
            StateMachineBase.AnState newState = StateTableEntry(CurState).onWhile();
            return newState;
        }

        /// <summary>
        /// Advance to the passed-in state.  If it's different than the current state, run
        /// the old state's "OnExit" function, advance to the next state, then run the
        /// new state's "OnEnter" function.
        /// </summary>
        /// <param name="state">the state to advance to</param>
        /// <returns>the resulting current state</returns>
        public AnState GotoNextState(AnState state)
        {
            // PrevState is recorded on every call, even when no transition follows, so it can
            // equal CurState afterwards.
            PrevState = CurState;
            AnState lastState = CurState;
            StateTbl stateTbl = StateTableEntry(CurState);

            // Asking for the current state means "advance": the state's nextState delegate picks
            // the target. For example, NextNoneState turns None into Init.
            if (state == CurState)
                state = stateTbl.nextState();

            // This keeps looping while onEnter redirects to a different state, and each redirect
            // runs another exit/enter pair. If onEnter returns the state it was entered from, that
            // state is re-entered, which lets a state bounce back into a wait state.
            while (state != CurState)
            {
                stateTbl = StateTableEntry(CurState);
                if (stateTbl.onExit != null)
                    stateTbl.onExit(state);

                lastState = CurState;

                // change the state value
                CurState = state;

                // The table entry is fetched again after CurState changes, so onEnter comes from
                // the new state and not the old one.
                stateTbl = StateTableEntry(CurState);
                if (stateTbl.onEnter != null)
                    state = stateTbl.onEnter(lastState);
            }

            return CurState;
        }
        #endregion

        public override void Dispose()
        {
                base.Dispose();
           
            return;
        }
        #region overridable state functions

        /// <summary>
        /// State machine Init state
        /// </summary>
        protected virtual AnState MeasInit()
        {
            return StateMachineBase.AnState.Init;
        }

        /// <summary>
        /// State machine Exit state
        /// </summary>
        protected virtual void MeasExit()
        {
        }

        /// <summary>
        /// Called upon entry into every state.  By default, it does
        /// nothing.  Override it to do something.
        /// </summary>
        /// <param name="enteringState">The state you are entering</param>
        /// <param name="prevState">The state you came from</param>
        protected virtual void MeasOnEnterState(
                        StateMachineBase.AnState enteringState,
                        StateMachineBase.AnState prevState)
        { }

        /// <summary>
        /// Called upon exit from every state.  By default, it does
        /// nothing.  Override it to do something.
        /// </summary>
        /// <param name="exitingState">The state you're exiting from</param>
        /// <param name="nextState">The state you are going to</param>
        protected virtual void MeasOnExitState(
                        StateMachineBase.AnState exitingState,
                        StateMachineBase.AnState nextState)
        { }

        /// <summary>
        /// Override this function to control initialization specific for
        /// the derived (MeasXXX) state machine
        /// </summary>
        protected virtual AnState _MeasInit()
        {
            return MeasInit();
        }
        #endregion

        #region Index
        private int m_index;

        public int Index
        {
            set { m_index = value; }
            get { return m_index; }
        }
        #endregion

        #region ExitStateMachine
        private bool m_exitRcv;
        //
        // m_exitRcv indicates that a AnState.Exit is received and is being
        // processed.  State machine will not move through the state
        // machine and can be deleted at any time after this
        //
        /// <summary>
        /// Exit Receive Flag;  state machine will not run after this flag is set, i.e. during shutdown
        /// </summary>
        public bool ExitRcvFlag
        {
            get { return m_exitRcv; }
            set { m_exitRcv = value; }
        }
        #endregion

        #region InitializarionCompleteFlag
        private bool m_initComplete;
        //
        // m_initComplete indicates that the analysis has been initialized
        // Do not run the state machine before this is done
        //
        /// <summary>
        /// Initialization Complete Flag;  state machine will not run until this flag is set;
        /// set this flag in the bottom of the OnEnterInit() or OnWhileInit().
        /// </summary>
        public bool InitializationCompleteFlag
        {
            get { return m_initComplete; }
            set { m_initComplete = value; }
        }


        // Sets the initialization complete flag;
        // remember to call this in the OnEnterInit or OnWhileInit functions
        protected void InitializationIsComplete()
        {
            InitializationCompleteFlag = true;
        }
        #endregion

        #region any_NONE_state
        /// <summary>
        /// None has only a while function and no enter, and it always leads to Init. This is how a
        /// freshly constructed machine starts.
        /// </summary>
        protected virtual AnState OnWhileNoneState()
        {
            this.Trace(TraceName + "->MeasNone");
            return AnState.Init;
        }

        protected virtual AnState NextNoneState()
        {
            return AnState.Init;
        }

        protected virtual void OnExitNoneState(AnState nextState)
        {
            MeasOnExitState(AnState.None, nextState);
        }
        #endregion

        #region any_INIT_state
        protected virtual AnState OnEnterInitState(AnState prevState)
        {
            MeasOnEnterState(AnState.Init, prevState);
            return AnState.Init;
        }

        /// <summary>
        /// The result of _MeasInit becomes the next state, so returning Init keeps the machine in
        /// Init.
        /// </summary>
        protected virtual AnState OnWhileInitState()
        {
            this.Trace(TraceName + "->MeasInit");
            return _MeasInit();
        }

        protected virtual void OnExitInitState(AnState nextState)
        {
            MeasOnExitState(AnState.Init, nextState);
        }
        #endregion

        #region any_EXIT_state
        protected virtual AnState OnEnterExitState(AnState prevState)
        {
            MeasOnEnterState(AnState.Exit, prevState);
            return AnState.Exit;
        }

        /// <summary>
        /// MeasExit runs each time the Exit while function runs. It returns Exit, so the machine
        /// stays there, and RunStateMachine does nothing more once Exit is current.
        /// </summary>
        protected virtual AnState OnWhileExitState()
        {
            this.Trace(TraceName + "->MeasExit");

            MeasExit();
            return AnState.Exit;
        }

        protected virtual void OnExitExitState(AnState nextState)
        {
            MeasOnExitState(AnState.Exit, nextState);
        }

        protected virtual AnState NextExitState()
        {
            return AnState.Exit;
        }
        #endregion

        #region Accessors

        /// <summary>
        /// Booleans are stored as ints so they can be passed by ref. Any nonzero value counts as
        /// true in AsBoolean, but only exactly 1 counts in ThreadSafeGet.
        /// </summary>
        protected bool ThreadSafeGet(ref int prop)
        {
            return (prop == _true);
        }

        protected void ThreadSafeSet(ref int prop, bool newVal)
        {
            prop = (newVal == true) ? _true : _false;
        }

        protected static bool AsBoolean(int i)
        {
            return (i != _false) ? true : false;
        }

        protected static int AsInteger(bool b)
        {
            return (b == false) ? _false : _true;
        }

        protected Identifier MyIdentifier
        {
            get
            {
                return m_myId;
            }
        }

        /// <summary>
        /// Represents a "short" name for the object.  Always the same as the "Name", used by the 
        /// Trace method.
        /// </summary>
        protected string TraceName
        {
            get
            {
                return this.Name;
            }
        }

        protected void SetMyIdentifier(Identifier id)
        {
            m_myId = id;
        }

        private const int _true = 1;
        private const int _false = 0;

        #endregion

        #region DelayedStateChange
        /// <summary>
        /// Debug trace hook.  Does nothing by default.
        /// </summary>
        /// <param name="msg"></param>
        protected void DebugTrace(string msg)
        {
        }
        #endregion

        #region Miscellaneous

        // Count the number of times we enter the function that checks the state transition
        // (really just an indicator of when the analysis thread kicks off, and the number of transitions
        // attempted.  Some state transitions may not be valid (dependency-wise) and are rejected
        protected int StateCounter
        {
            get
            {
                return m_stateCounter;
            }
        }
        #endregion

        #region Trace

        /// <summary>
        /// Attempts to send the specified trace message to the RSA trace browser.  By default,
        /// no such messages are sent.  Override this function if you want to send trace messages
        /// to the RSA trace browser.
        /// </summary>
        /// <param name="msg">The message to send.  Cannot be null.</param>
        protected virtual void Trace(string msg)
        {
        }

        #endregion

        #region private data members

        private int m_stateCounter;

        // manage identifying each state machine instance
        private int m_aUniqueId = 0;

        // Adds object id to each instance
        private Identifier m_myId = Identifier.Empty;       // lightweight object id; serializable 

        // the most recent ID given out
        private static int s_nextUniqueId = 0;
        #endregion
    }
}
